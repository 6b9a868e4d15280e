/*
 * Message templates for EmailValidatorException: GetStatusMessage picks one per status and passes
 * it to String.Format with the constructor's parameters, so {0} takes the first parameter and
 * templates without a format item ignore any arguments. Because every template goes through
 * String.Format, a literal brace added to a text must be doubled as {{ or }}, or formatting throws
 * FormatException.
 */
#region Using directives
using System;
#endregion Using directives

namespace ComponentPro
{
	static internal class ErrorMessages
	{
		/// <summary>
		/// {0} completes the method name after End.
		/// </summary>
		internal const string EndCalledMoreThanOnce = "End{0} can only be called once for each asynchronous operation.";
		internal const string AsyncMethodNotFound = "Unable to asynchronously call non-existant method {0}.";
		/// <summary>
		/// {0} appears twice, so a single argument fills both places.
		/// </summary>
		internal const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
		/// <summary>
		/// The default branch fills this with the status as an int, so an unknown value 9999 gives
		/// "Unrecognized Exception Status ('9999')."
		/// </summary>
		internal const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
		internal const string AnotherValidationProcessIsAlreadyStarted = "Another validation process is already started.";
		internal const string AsyncError = "Asynchronous call exception.";
		internal const string BadDigestMd5Response = "Bad Digest-MD5 Response.";
		/// <summary>
		/// {0} is the field name that was not found.
		/// </summary>
		internal const string DataReaderFieldNotFound = "The given DataReader does not contains field '{0}'.";
		internal const string DataReaderNoFields = "The given IDataReader interface does not contain any field.";
		internal const string DataSetDataTableNotFound = "Unable to find DataTable '{0}' in the given DataSet object.";
		internal const string DataSetNoDataTable = "The given DataSet object does not contain any Table.";
		internal const string DataTableColumnNotFound = "Unable to find Column '{0}' in the given DataTable object.";
		internal const string DataTableNoDataColumn = "The given DataTable does not contain any Column.";
		internal const string ErrorGettingNetworkParameters = "Error getting Network Parameters.";
		internal const string ErrorGettingAdapterInfo = "Error getting adapter info.";
		internal const string GeneralFailure = "General failure.";
		internal const string InvalidDomain = "Invalid domain.";
		internal const string InvalidEmailSyntax = "Invalid email address syntax '{0}'.";
		/// <summary>
		/// {0} receives the whole response line whose first three characters did not parse as a
		/// number.
		/// </summary>
		internal const string InvalidSmtpCode = "Invalid Smtp Code. Received response: {0}";
		internal const string InvalidSmtpResponse = "Invalid Smtp Response.";
		internal const string MailExchangeRecordRequired = "A MailExchangeRecord object is required for comparison.";
		/// <summary>
		/// {0:X} prints the value in uppercase hexadecimal, so 255 gives "An error 0xFF has
		/// occurred in NTLM interop."
		/// </summary>
		internal const string NtlmInteropError = "An error 0x{0:X} has occurred in NTLM interop.";
		internal const string UnsupportedAuthenticationMethod = "Unsupported Smtp Authentication Method.";
		internal const string DnsInvalidAnswer = "Invalid answer for DNS MX query.";
		internal const string OperationAborted = "The operation was aborted.";
		internal const string OperationTimeout = "The operation has timed out.";
		internal const string DnsUnableToDetermineDnsServers = "Unable to determine DNS servers.";
		internal const string DnsNoAvailableServers = "No DNS servers available.";
		internal const string DnsUnableToConnectToServers = "Unable to connect to all the DNS servers.";
		internal const string DnsMxRecordContainsInvalidPointer = "DNS MX record contains invalid pointer.";
		internal const string DnsMxRecordIsInvalid = "DNS MX record ends prematurely.";
		internal const string DnsMxTimeout = "DNS MX query timed out.";
	}
}
