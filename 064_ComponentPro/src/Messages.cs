/*
 * Holds the text for this library's exceptions and status reports as constants. The ones
 * containing {0} are format strings that take one argument through String.Format; the rest contain
 * no placeholder.
 */
using System;

internal static class Messages {
	/// <summary>
	/// The argument completes the method name, so passing "Validate" gives "EndValidate can only be
	/// called once for each asynchronous operation."
	/// </summary>
	internal const string EndCalledMultipleTimes = "End{0} can only be called once for each asynchronous operation.";
	internal const string MethodNotFound = "Unable to asynchronously call non-existant method {0}.";
	/// <summary>
	/// Both placeholders refer to the same single argument, so one name fills both positions.
	/// </summary>
	internal const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
	/// <summary>
	/// The status is shown inside quotes and parentheses; for example, 7 gives "Unrecognized
	/// Exception Status ('7')."
	/// </summary>
	internal const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
	internal const string ValidationAlreadyStarted = "Another validation process is already started.";
	internal const string AsyncCallException = "Asynchronous call exception.";
	internal const string BadDigestMd5Response = "Bad Digest-MD5 Response.";
	/// <summary>
	/// The field name goes inside the quotes, and the DataSet and DataTable messages below take a
	/// table or column name the same way.
	/// </summary>
	internal const string DataReaderFieldNotFound = "The given DataReader does not contains field '{0}'.";
	internal const string DataReaderNoFields = "The given IDataReader interface does not contain any field.";
	internal const string DataSetTableNotFound = "Unable to find DataTable '{0}' in the given DataSet object.";
	internal const string DataSetNoTable = "The given DataSet object does not contain any Table.";
	internal const string DataTableColumnNotFound = "Unable to find Column '{0}' in the given DataTable object.";
	internal const string DataTableNoColumn = "The given DataTable does not contain any Column.";

	internal const string NetworkParamsError = "Error getting Network Parameters.";
	internal const string AdapterInfoError = "Error getting adapter info.";
	internal const string GeneralFailure = "General failure.";
	internal const string InvalidDomain = "Invalid domain.";
	internal const string InvalidEmailSyntax = "Invalid email address syntax '{0}'.";
	/// <summary>
	/// The response received from the server is appended after the colon.
	/// </summary>
	internal const string InvalidSmtpCode = "Invalid Smtp Code. Received response: {0}";
	internal const string InvalidSmtpResponse = "Invalid Smtp Response.";
	internal const string MailExchangeRecordRequired = "A MailExchangeRecord object is required for comparison.";
	/// <summary>
	/// The X specifier writes the error code in hexadecimal after the literal 0x, so 255 gives
	/// "0xFF".
	/// </summary>
	internal const string NtlmInteropError = "An error 0x{0:X} has occurred in NTLM interop.";
	internal const string UnsupportedAuthMethod = "Unsupported Smtp Authentication Method.";
	internal const string DnsInvalidAnswer = "Invalid answer for DNS MX query.";
	internal const string OperationAborted = "The operation was aborted.";
	internal const string OperationTimeout = "The operation has timed out.";
	internal const string DnsServersUndetermined = "Unable to determine DNS servers.";
	internal const string NoDnsServers = "No DNS servers available.";
	internal const string DnsServersUnreachable = "Unable to connect to all the DNS servers.";
	internal const string DnsMxInvalidPointer = "DNS MX record contains invalid pointer.";
	internal const string DnsMxPrematureEnd = "DNS MX record ends prematurely.";
	internal const string DnsMxTimeout = "DNS MX query timed out.";
}
