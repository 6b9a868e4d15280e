/*
 * Message texts for exceptions raised across the validator, grouped by area as constants so they
 * are compiled into each use. Several are composite format strings whose placeholders the caller
 * fills through string.Format, so the argument count must match the highest placeholder index.
 */
using System;

namespace ComponentPro.Net
{
	internal static class ErrorMessages
	{
		#region Exception Messages

		// Generic async operation error messages
		internal const string AsyncCallException = "Asynchronous call exception.";
		/// <summary>
		/// The placeholder completes the method name, so passing "Send" yields "EndSend can only be
		/// called once for each asynchronous operation."
		/// </summary>
		internal const string EndCalledMoreThanOnce = "End{0} can only be called once for each asynchronous operation.";
		internal const string NonExistentAsyncMethod = "Unable to asynchronously call non-existant method {0}.";
		/// <summary>
		/// The placeholder appears twice and both uses receive the same single argument.
		/// </summary>
		internal const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";

		// General exception messages
		internal const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
		internal const string GeneralFailure = "General failure.";

		// Specific Dns exception messages
		internal const string UnableToDetermineDnsServers = "Unable to determine DNS servers.";
		/// <summary>
		/// These Dns texts take no arguments and can be used directly.
		/// </summary>
		internal const string NoDnsServersAvailable = "No DNS servers available.";
		internal const string UnableToConnectToDnsServers = "Unable to connect to all the DNS servers.";
		internal const string OperationAborted = "The operation was aborted.";
		internal const string OperationTimeout = "The operation has timed out.";


		internal const string AdapterInfoError = "Error getting adapter info.";
		internal const string NetworkParametersError = "Error getting Network Parameters.";

		// Dns answer exception messages
		internal const string DnsMxInvalidPointer = "DNS MX record contains invalid pointer.";
		internal const string DnsMxEndsPrematurely = "DNS MX record ends prematurely.";
		internal const string DnsMxTimeout = "DNS MX query timed out.";
		internal const string DnsInvalidAnswer = "Invalid answer for DNS MX query.";

		// Smtp Connection messages
		internal const string InvalidDomain = "Invalid domain.";

		// Other error messages
		internal const string MailExchangeRecordRequired = "A MailExchangeRecord object is required for comparison.";
		/// <summary>
		/// The {0:X} specifier prints the error code in uppercase hexadecimal, so 255 gives "An
		/// error 0xFF has occurred in NTLM interop."
		/// </summary>
		internal const string NtlmInteropError = "An error 0x{0:X} has occurred in NTLM interop.";
		internal const string UnsupportedAuthenticationMethod = "Unsupported Smtp Authentication Method.";
		internal const string BadDigestMd5Response = "Bad Digest-MD5 Response.";
		internal const string AnotherValidationProcessStarted = "Another validation process is already started.";

		/// <summary>
		/// Receives the rejected address text as its only argument.
		/// </summary>
		internal const string InvalidEmailSyntax = "Invalid email address syntax '{0}'.";
		/// <summary>
		/// Receives the missing field name; the next text has no placeholder and is used when the
		/// reader exposes no fields.
		/// </summary>
		internal const string DataReaderFieldNotFound = "The given DataReader does not contains field '{0}'.";
		internal const string DataReaderNoFields = "The given IDataReader interface does not contain any field.";
		/// <summary>
		/// The DataSet and DataTable texts follow the same pattern: the "not found" forms take the
		/// table or column name, the "no" forms take nothing.
		/// </summary>
		internal const string DataSetDataTableNotFound = "Unable to find DataTable '{0}' in the given DataSet object.";
		internal const string DataSetNoDataTable = "The given DataSet object does not contain any Table.";
		internal const string DataTableColumnNotFound = "Unable to find Column '{0}' in the given DataTable object.";
		internal const string DataTableNoDataColumn = "The given DataTable does not contain any Column.";
		
		/// <summary>
		/// Neither Smtp text has a placeholder, so any argument given with them does not appear in
		/// the message.
		/// </summary>
		internal const string InvalidSmtpCode = "Invalid Smtp Code.";
		internal const string InvalidSmtpResponse = "Invalid Smtp Response.";

		#endregion
	}
}
