/*
 * Holds the library's user-facing error and status texts as compile-time string constants,
 * covering asynchronous calls, data readers and data sets, network adapter queries, SMTP, NTLM and
 * DNS MX lookups. Some contain composite-format placeholders and need an argument through
 * string.Format, while the rest are complete sentences used as they are.
 */
namespace ComponentPro.Net
{
    /// <summary>
    /// Holds the error and status messages used by the library.
    /// </summary>
    internal static class Messages
    {
        /// <summary>
        /// The placeholder completes a method name, so the argument is only the suffix after End:
        /// formatting with "Send" yields "EndSend can only be called once for each asynchronous
        /// operation."
        /// </summary>
        internal const string EndCalledMultipleTimes = "End{0} can only be called once for each asynchronous operation.";
        internal const string AsyncMethodNotFound = "Unable to asynchronously call non-existant method {0}.";
        /// <summary>
        /// Both placeholders refer to argument zero, so the single value passed to string.Format
        /// appears twice in the text.
        /// </summary>
        internal const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
        internal const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
        internal const string ValidationAlreadyStarted = "Another validation process is already started.";
        internal const string AsyncCallException = "Asynchronous call exception.";
        internal const string BadDigestMd5Response = "Bad Digest-MD5 Response.";
        internal const string DataReaderFieldNotFound = "The given DataReader does not contains field '{0}'.";
        internal const string DataReaderNoFields = "The given IDataReader interface does not contain any field.";
        internal const string DataTableNotFound = "Unable to find DataTable '{0}' in the given DataSet object.";
        internal const string DataSetNoTables = "The given DataSet object does not contain any Table.";
        internal const string DataColumnNotFound = "Unable to find Column '{0}' in the given DataTable object.";
        internal const string DataTableNoColumns = "The given DataTable does not contain any Column.";
        internal const string NetworkParamsError = "Error getting Network Parameters.";
        internal const string AdapterInfoError = "Error getting adapter info.";
        internal const string GeneralFailure = "General failure.";
        internal const string InvalidDomain = "Invalid domain.";
        internal const string InvalidEmailSyntax = "Invalid email address syntax '{0}'.";
        /// <summary>
        /// The placeholder receives the response text, so the message carries what was actually
        /// received.
        /// </summary>
        internal const string InvalidSmtpCode = "Invalid Smtp Code. Received response: {0}";
        internal const string InvalidSmtpResponse = "Invalid Smtp Response.";
        internal const string MailExchangeRecordRequired = "A MailExchangeRecord object is required for comparison.";
        /// <summary>
        /// The {0:X} item prints the argument as uppercase hexadecimal after the literal 0x, so 255
        /// gives "An error 0xFF has occurred in NTLM interop."; the argument must be an integral
        /// type, because the X format is not valid for other types.
        /// </summary>
        internal const string NtlmInteropError = "An error 0x{0:X} has occurred in NTLM interop.";
        internal const string UnsupportedSmtpAuthMethod = "Unsupported Smtp Authentication Method.";
        internal const string InvalidMxAnswer = "Invalid answer for DNS MX query.";
        internal const string OperationAborted = "The operation was aborted.";
        internal const string OperationTimedOut = "The operation has timed out.";
        internal const string DnsServersUndetermined = "Unable to determine DNS servers.";
        internal const string NoDnsServers = "No DNS servers available.";
        internal const string DnsServersUnreachable = "Unable to connect to all the DNS servers.";
        internal const string MxInvalidPointer = "DNS MX record contains invalid pointer.";
        internal const string MxEndsPrematurely = "DNS MX record ends prematurely.";
        internal const string MxQueryTimedOut = "DNS MX query timed out.";
    }
}
