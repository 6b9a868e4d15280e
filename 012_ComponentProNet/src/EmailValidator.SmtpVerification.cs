/*
 * Checks whether a mail server accepts a recipient by holding an SMTP conversation over a direct
 * or proxied connection. InitClient connects and reads the greeting, returning an open client only
 * when the greeting is 2xx or 3xx. CheckResponseMessage then sends HELO, MAIL FROM, RCPT TO and,
 * optionally, DATA on that client, stopping at the first rejected or missing reply. Each network
 * step is started asynchronously and polled by WaitForResult, which throws once the validator's
 * CancelRequested is set. SmtpResponse turns each reply line into a code and a message.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace ComponentPro.Net {

    /// <summary>
    /// Message templates. Those containing {0} are filled in through string.Format with one
    /// argument.
    /// </summary>
    internal static class ExceptionMessages
    {
        internal const string EndNotCalled = "End{0} can only be called once for each asynchronous operation.";
        internal const string MethodNotFound = "Unable to asynchronously call non-existant method {0}.";
        internal const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
        internal const string UnrecognizedException = "Unrecognized Exception Status ('{0}').";
        internal const string OperationInProgress = "Another validation process is already started.";
        internal const string AsyncCallException = "Asynchronous call exception.";
        internal const string BadDigestMD5Response = "Bad Digest-MD5 Response.";
        internal const string DataReaderFieldNotFound = "The given DataReader does not contains field '{0}'.";
        internal const string DataReaderNoFields = "The given IDataReader interface does not contain any field.";
        internal const string DataTableNotFound = "Unable to find DataTable '{0}' in the given DataSet object.";
        internal const string DataSetNoTables = "The given DataSet object does not contain any Table.";
        internal const string ColumnNotFound = "Unable to find Column '{0}' in the given DataTable object.";
        internal const string DataTableNoColumns = "The given DataTable does not contain any Column.";
        internal const string ErrorNetworkParameters = "Error getting Network Parameters.";
        internal const string ErrorAdapterInfo = "Error getting adapter info.";
        internal const string WinError = "General failure.";
        internal const string InvalidDomain = "Invalid domain.";
        internal const string InvalidEmailSyntax = "Invalid email address syntax '{0}'.";
        internal const string InvalidSmtpCode = "Invalid Smtp Code.";
        internal const string InvalidSmtpResponse = "Invalid Smtp Response.";
        internal const string MailExchangeRecordRequired = "A MailExchangeRecord object is required for comparison.";
        internal const string NtlmInteropError = "An error 0x{0:X} has occurred in NTLM interop.";
        internal const string SmtpAuthenticationNotSupported = "Unsupported Smtp Authentication Method.";
        internal const string GetMXRecordsInvalidAnswer = "Invalid answer for DNS MX query.";
        internal const string OperationAborted = "The operation was aborted.";
        internal const string OperationTimeout = "The operation has timed out.";
        internal const string ErrorRetrievingDnsServers = "Unable to determine DNS servers.";
        internal const string GetMXRecordsBadPointer = "DNS MX record contains invalid pointer.";
        internal const string GetMXRecordsTruncatedNameMessage = "DNS MX record ends prematurely.";
        internal const string GetMXRecordsTimeoutMessage = "DNS MX query timed out.";
    }

    /// <summary>
    /// Looks up the validator's methods once, when this class is first used, by name and exact
    /// parameter types. A field is null if no public method matches.
    /// </summary>
    internal static class EmailValidatorMethods
    {
        public static readonly MethodInfo ValidateMethod;

        public static readonly MethodInfo ValidateTextFileMethodEx;

        public static readonly MethodInfo ValidateTextFileMethod;

        public static readonly MethodInfo ValidateEmailsMethodList;

        public static readonly MethodInfo ValidateEmailsMethodStringEx;

        public static readonly MethodInfo ValidateEmailsMethodString;

        public static readonly MethodInfo ValidateEmailsMethodDataSetEx;

        public static readonly MethodInfo ValidateEmailsMethodDataSet;

        public static readonly MethodInfo ValidateEmailsMethodDataTableEx;

        public static readonly MethodInfo ValidateEmailsMethodDataTable;

        public static readonly MethodInfo ValidateEmailsMethodExtEx;

        public static readonly MethodInfo ValidateEmailsMethodExt;

        public static readonly MethodInfo GetMailExchangeRecordsMethod;

        static EmailValidatorMethods()
        {
            Type type = typeof(EmailValidator);

            ValidateMethod                  = type.GetMethod("Validate", new Type[] { typeof(string) });
            ValidateTextFileMethodEx        = type.GetMethod("ValidateTextFile", new Type[] { typeof(string), typeof(char[]) });
            ValidateTextFileMethod          = type.GetMethod("ValidateTextFile", new Type[] { typeof(string) });
            ValidateEmailsMethodList        = type.GetMethod("ValidateEmails", new Type[] { typeof(IList) });
            ValidateEmailsMethodStringEx    = type.GetMethod("ValidateEmails", new Type[] { typeof(string), typeof(char[]) });
            ValidateEmailsMethodString      = type.GetMethod("ValidateEmails", new Type[] { typeof(string) });
            ValidateEmailsMethodDataSetEx   = type.GetMethod("ValidateEmails", new Type[] { typeof(DataSet), typeof(string), typeof(string) });
            ValidateEmailsMethodDataSet     = type.GetMethod("ValidateEmails", new Type[] { typeof(DataSet) });
            ValidateEmailsMethodDataTableEx = type.GetMethod("ValidateEmails", new Type[] { typeof(DataTable), typeof(string) });
            ValidateEmailsMethodDataTable   = type.GetMethod("ValidateEmails", new Type[] { typeof(DataTable) });
            ValidateEmailsMethodExtEx       = type.GetMethod("ValidateEmails", new Type[] { typeof(IDataReader), typeof(string) });
            ValidateEmailsMethodExt         = type.GetMethod("ValidateEmails", new Type[] { typeof(IDataReader) });
            GetMailExchangeRecordsMethod    = type.GetMethod("GetMailExchangeRecords", new Type[] { typeof(string) });
        }
    }

    /// <summary>
    /// Holds the settings for one verification setup. Connection state lives in the client, so
    /// InitClient must return a client before CheckResponseMessage can use it.
    /// </summary>
    internal class SmtpMailboxVerifier
    {
        private readonly int _timeout;
        private string _domainSender;
        private string _loginSender;
        private bool _sendData;
        private readonly int _smtpPort;
        private readonly EmailValidator _validator;
        /// <summary>
        /// ASCII is used for both commands and replies, so characters outside ASCII are encoded as
        /// '?'.
        /// </summary>
        Encoding _encoding = Encoding.ASCII;        

        public SmtpMailboxVerifier(
            EmailValidator validator,
            string loginSender,
            string domainSender,
            int smtpPort,
            int timeout,
            bool sendData) {
            // Reset blanks both sender strings, and the assignments below then overwrite them.
            Reset();

            _validator      = validator;
            _loginSender    = loginSender;
            _domainSender   = domainSender;
            _smtpPort       = smtpPort;
            _timeout        = timeout;
            _sendData       = sendData;
        }

        private void Reset() {
            _loginSender        = "";
            _domainSender       = "";
        }

        /// <summary>
        /// A null reply (from a short or empty read) and any code outside 2xx and 3xx both count as
        /// failure.
        /// </summary>
        private static bool ValidateSmtpResponse(SmtpResponse response) {
            return response != null && response.Valid;
        }

        /// <summary>
        /// Opens the client connection and reads the server greeting.
        /// </summary>
        public ProxyClient InitClient(int thread, string host, SendCommandDelegate du) {
            SmtpResponse response;
            ProxyClient client = null;

            // Cancellation is checked before any client is created, so an aborted run opens
            // nothing.
            if (_validator.CancelRequested) {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
            }

            // A host that the proxy settings bypass gets a direct client. Otherwise the client
            // goes through the configured proxy using IPv4 addressing.
            if (_validator.Proxy.IsBypassed(host, _smtpPort)) {
                client = new ProxyClient();
            } else {
                client  = new ProxyClient(
                    AddressFamily.InterNetwork,
                    _validator.Proxy.ProxyType,
                    _validator.Proxy.AuthenticationMethod,
                    _validator.Proxy.Server,
                    _validator.Proxy.Port,
                    _validator.Proxy.UserName,
                    _validator.Proxy.Password,
                    _validator.Proxy.Domain);
            }
            // The socket timeouts come from the constructor's timeout, while each asynchronous
            // wait below uses the validator's SmtpTimeout.
            client.SendTimeout      = _timeout;
            client.ReceiveTimeout   = _timeout;

            // greeted becomes true only for a valid greeting. The finally block therefore closes
            // the client on a timeout, an exception, or a rejected or too-short greeting, and only
            // a returned client stays open.
            bool greeted = false;
            try {
            IAsyncResult result = client.BeginConnect(host, _smtpPort);

            bool success        = WaitForResult(result, _validator.SmtpTimeout);

            if (!success)
            {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
            }

            client.EndConnect(result);

            MyNetworkStream stream  = client.NetworkStream;

            byte[]  buffer  = new byte[2000];
            int length      = 0;

            // Appends into one 2000-byte buffer until no more bytes are pending or the buffer is
            // full. A multi-line greeting is collected as long as its next piece has already
            // arrived.
            do {
                result          = stream.BeginRead(buffer, length, 2000 - length, SocketFlags.None, null, null);
                success         = WaitForResult(result, _validator.SmtpTimeout);
                if (!success) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
                }

                int read        = stream.EndRead(result);
                if (read > 0)
                {
                    length      += read;
                }
            } while (stream.Available > 0 && length < 2000);
            // length - 2 drops the closing CRLF, so at least 3 bytes are needed. For example, "220
            // ready\r\n" is 11 bytes and is parsed as "220 ready".
            if (length > 2) {
                response    = new SmtpResponse(_encoding.GetString(buffer, 0, length - 2));

                du(thread, response.Response, false);

                if (ValidateSmtpResponse(response)) {
                    greeted = true;
                    return client;
                }
            }
            return null;
            } finally {
                if (!greeted) {
                    client.Close();
                }
            }
        }

        /// <summary>
        /// Returns false at the first step whose reply is missing or not 2xx/3xx. HELO carries the
        /// loginSender value, while MAIL FROM and RCPT TO wrap domainSender and the recipient in
        /// angle brackets. DATA is sent only when sendData was true, and its 354 reply is 3xx, so
        /// it passes.
        /// </summary>
        public bool CheckResponseMessage(
            ProxyClient client,
            string recipient,
            SendCommandDelegate du,
            int thread) {
            MyNetworkStream stream      = client.NetworkStream;
           
            // HELO
            if (!ValidateSmtpResponse(SendSmtpCommand(thread, _encoding, stream, du, "HELO " + _loginSender))) {
                return false;
            }
            
            // MAIL FROM
            if (!ValidateSmtpResponse(SendSmtpCommand(thread, _encoding, stream, du, "MAIL FROM: <{0}>", _domainSender))) {
                return false;
            }
            // RCPT TO
            if (!ValidateSmtpResponse(SendSmtpCommand(thread, _encoding, stream, du, "RCPT TO: <{0}>", recipient))) {
                return false;
            }

            if (_sendData && !ValidateSmtpResponse(SendSmtpCommand(thread, _encoding, stream, du, "DATA"))) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends one command and reads one reply. Removing CR and LF ensures the text goes out as a
        /// single line with exactly one CRLF appended. The callback sees the command before the
        /// write and the reply after parsing. The reply is taken from a single read of at most 2000
        /// bytes.
        /// </summary>
        private SmtpResponse SendSmtpCommand(
            int thread,
            Encoding encoding,
            MyNetworkStream stream,
            SendCommandDelegate du,
            string request) {

            if (_validator.CancelRequested) {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
            }

            request     = StripLineBreaks(request);

            du(thread, request, false);

            byte[]  buffer  = encoding.GetBytes(request + "\r\n");

            IAsyncResult result = stream.BeginWrite(buffer, 0, buffer.Length, SocketFlags.None, null, null);
            bool success        = WaitForResult(result, _validator.SmtpTimeout);
            if (!success) {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
            }
            stream.EndWrite(result);
            
            buffer  = new byte[2000];
            result  = stream.BeginRead(buffer, 0, 2000, SocketFlags.None, null, null);
            success = WaitForResult(result, _validator.SmtpTimeout);
            if (!success)
            {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
            }
            int length          = stream.EndRead(result);            
            // length - 2 drops the CRLF. A closed connection (0 bytes) or a reply shorter than the
            // CRLF counts as a failure.
            if (length < 2)
                return null;
            SmtpResponse response    = new SmtpResponse(encoding.GetString(buffer, 0, length - 2));

            du(thread, response.Response, false);

            return response;
        }

        /// <summary>
        /// Formats the template with a null provider before delegating. Because the arguments are
        /// substituted first, any line breaks inside them are stripped too.
        /// </summary>
        private SmtpResponse SendSmtpCommand(
            int thread,
            Encoding encoding,
            MyNetworkStream stream,
            SendCommandDelegate du,
            string request,
            params string[] args) {

            request     = string.Format(null, request, args);

            return SendSmtpCommand(thread, encoding, stream, du, request);
        }

        private static string StripLineBreaks(string value) {
            return value == null ? null : value.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        /// <summary>
        /// Polls every millisecond instead of blocking, so a cancel request is noticed between
        /// sleeps. A timeout of zero or less waits without limit. Elapsed time is a TickCount
        /// difference in milliseconds: with start 1000 and timeout 5000, the method returns false
        /// once TickCount passes 6000. The caller still calls the matching End method to collect
        /// the result.
        /// </summary>
        public bool WaitForResult(IAsyncResult result, int timeout) {
            int start   = Environment.TickCount;
            while (!result.IsCompleted) {
                if (_validator.CancelRequested) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                }

                if (timeout > 0 && Environment.TickCount - start > timeout) {
                    return false;
                }

                Thread.Sleep(1);
            }
            return true;
        }
    }

    /// <summary>
    /// One parsed SMTP reply: the numeric code, the text after it, and the raw line as received.
    /// </summary>
    [Serializable]
    internal class SmtpResponse
    {
        private int _code;
        private string _message;
        private string _response;

        internal SmtpResponse() {
        }

        internal SmtpResponse(string response) {
            Parse(response);
        }

        /// <summary>
        /// Removes a leading enhanced status code when its first digit matches the reply class. For
        /// example, "250 2.1.0 Sender OK" starts with message "2.1.0 Sender OK". The first space is
        /// at position 5, message[1] is '.', '2' matches class 2, and "1.0" splits into two parts,
        /// so the message becomes "Sender OK". The code token must be 5 to 9 characters long. A
        /// reply like "550 2.1.0 ..." is left unchanged.
        /// </summary>
        internal void StripEnhancedStatusCode() {
            int end     = _message.IndexOf(' ');
            if (end < 0) {
                end     = _message.Length;
            }

            if (end >= 5 && end <= 9 && _message[1] == '.') {
                switch (_message[0]) {
                    case '2':
                    case '4':
                    case '5':
                        if (CodeClass == _message[0] - '0') {
                            string[] parts  = _message.Substring(2, end - 2).Split('.');
                            if (parts.Length == 2) {
                                try {
                                    _message    = _message.Substring(Math.Min(end + 1, _message.Length));
                                } catch (FormatException) {
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The code is parsed with the invariant culture. Non-digits raise InvalidSmtpCode carrying
        /// the three characters, and a value outside 100 to 599 raises InvalidSmtpResponse. The
        /// message starts at index 4, so the space or dash after the code is skipped.
        /// </summary>
        internal void Parse(string response) {
            // The reply needs 3 code digits; the separator and text after them may be missing.
            string code     = response.Substring(0, 3);
            try {
                _code       = int.Parse(code, CultureInfo.InvariantCulture);
                _message    = response.Length > 4 ? response.Substring(4).Trim() : string.Empty;
                _response   = response;
                StripEnhancedStatusCode();
            } catch (FormatException ex) {
                throw new EmailValidatorException(ex, EmailValidatorExceptionStatus.InvalidSmtpCode, code);
            }

            if (_code < 100 || _code >= 600) {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.InvalidSmtpResponse);
            }
        }

        /// <summary>
        /// Hundreds digit of the code; for example, 354 gives 3.
        /// </summary>
        public int CodeClass {
            get {
                return _code / 100;
            }
        }

        /// <summary>
        /// Returns the line given to Parse. Only a response that was never parsed rebuilds a line
        /// from the code and message with a trailing CRLF.
        /// </summary>
        public string Response {
            get {
                if (_response == null) {
                    _response   = _code + " " + _message + "\r\n";
                }
                return _response;
            }
        }

        /// <summary>
        /// 2xx completion and 3xx intermediate replies pass; 4xx and 5xx replies fail.
        /// </summary>
        public bool Valid {
            get {
                return CodeClass == 2 || CodeClass == 3;
            }
        }
    }
}
