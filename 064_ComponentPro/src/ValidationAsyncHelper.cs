/*
 * Declares the DNS query type and response code values, and the ValidationWorker delegate, which
 * takes an AsyncOperation.
 */
using System.ComponentModel;

internal enum DnsQueryType : int {
  MailExchange = 15
}

internal enum DnsResponseCode : int {
	NoError = 0,
	FormatError,
	ServerFailure,
	NameError,
	NotImplemented,
	Refused,
	NameExists,
	RecordSetExists,
	RecordSetMissing,
	NotAuthoritative,
	NotInZone,
	/// <summary>
	/// Numbering starts again at 16, so BadKey is 17 and BadTruncation is 22.
	/// </summary>
	BadVersion = 16,
	BadKey,
	BadTime,
	BadMode,
	BadName,
	BadAlgorithm,
	BadTruncation
}

internal delegate void ValidationWorker (int value, string address, bool flag, AsyncOperation asyncOperation);
