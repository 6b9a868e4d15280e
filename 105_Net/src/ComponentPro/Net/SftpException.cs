using System;
using System.Globalization;
using System.Net.Sockets;

namespace ComponentPro.Net
{
    /// <summary>The exception that is thrown when an SFTP error occurs.</summary>
    public class SftpException : NetworkException
    {
        /// <summary>Provides the reason why the exception was thrown.</summary>
        public SftpExceptionStatus Status
        {
            get
            {
                // The Data entry may be missing or hold another type; in both cases the result is
                // UnknownError.
                object value = Data["SftpStatus"];
                return value is SftpExceptionStatus ? (SftpExceptionStatus)value
                    : SftpExceptionStatus.UnknownError;
            }
        }

        /// <summary>Provides the protocol-specific status code.</summary>
        public SftpErrorCode Code
        {
            get
            {
                object value = Data["SftpCode"];
                return value is SftpErrorCode ? (SftpErrorCode)value : SftpErrorCode.UnknownError;
            }
        }

        /// <summary>Indicates the bytes transferred until the exception was thrown.</summary>
        public long Transferred
        {
            get
            {
                object value = Data["Transferred"];
                // Bytes transferred; this falls back to 0 when the entry was never stored.
                return value is long ? (long)value : 0L;
            }
        }

        /// <summary>
        /// Initializes a new instance of this type. 
        /// </summary>
        public SftpException() : this("Unclassifiable error", null, SftpExceptionStatus.UnknownError) { }

        /// <summary>
        /// Initializes a new instance of this type. 
        /// </summary>
        public SftpException(string message) : this(message, null, SftpExceptionStatus.UnknownError) { }

        /// <summary>
        /// Initializes a new instance of this type. 
        /// </summary>
        public SftpException(string message, SftpExceptionStatus status) : this(message, null, status) { }
        
        /// <summary>
        /// Wraps an earlier SFTP failure and carries its protocol details forward, while status and
        /// transferred bytes come from the new call.
        /// </summary>
        internal SftpException(string p, SftpException p_2, SftpExceptionStatus status, long transferred)
            : base(p, p_2)
        {
            // With no inner exception, only Transferred and SftpStatus are set, so Code falls back
            // to UnknownError.
            if (p_2 != null)
            {
                Data["ProtocolCode"] = p_2.Data["ProtocolCode"];
                Data["ProtocolMessage"] = p_2.Data["ProtocolMessage"];
                Data["SftpCode"] = p_2.Data["SftpCode"];
                Data["RemotePath"] = p_2.Data["RemotePath"];
                Data["LocalPath"] = p_2.Data["LocalPath"];
                Data["ProblemType"] = p_2.Data["ProblemType"];
            }
            Data["Transferred"] = transferred;
            Data["SftpStatus"] = status;
            // Must come after SftpStatus is stored, because the network status is derived from
            // Status.
            UpdateNetworkStatus();
        }

        /// <summary>
        /// Only connection failure, timeout and connection closed have direct equivalents; every
        /// other SSH status becomes UnknownError.
        /// </summary>
        internal SftpException(SecureShellException error) : base(error.Message, error)
        {
            SftpExceptionStatus status;
            switch (error.Status)
            {
                case SecureShellExceptionStatus.ConnectionFailed: status = SftpExceptionStatus.ConnectionFailed; break;
                case SecureShellExceptionStatus.Timeout: status = SftpExceptionStatus.Timeout; break;
                case SecureShellExceptionStatus.ConnectionClosed: status = SftpExceptionStatus.ConnectionClosed; break;
                default: status = SftpExceptionStatus.UnknownError; break;
            }
            Data["SftpStatus"] = status;
            UpdateNetworkStatus();
        }

        /// <summary>
        /// Initializes a new instance of this type. 
        /// </summary>
        public SftpException(string message, Exception innerException) : this(message, innerException, SftpExceptionStatus.UnknownError) { }

        /// <summary>
        /// Initializes a new instance of this type. 
        /// </summary>
        public SftpException(string message, Exception innerException, SftpExceptionStatus status)
            : base(message, innerException)
        {
            Data["SftpStatus"] = status;
            UpdateNetworkStatus();
        }

        internal SftpException(SocketException se, SftpExceptionStatus status)
            : this(SocketErrors.GetMessage(se), se, status)
        {
        }

        /// <summary>
        /// Builds the exception from a status reply, using its numeric code and message.
        /// </summary>
        internal SftpException(SftpStatusResponse packet)
            : this(packet.Code, packet.Message)
        {
        }

        /// <summary>
        /// p is the raw protocol status code, and p_2 is the server's message, which may be null or
        /// empty.
        /// </summary>
        internal SftpException(uint p, string p_2)
            : base(FormatMessage(p, p_2))
        {
            Data["SftpStatus"] = SftpExceptionStatus.ProtocolError;
            // Code holds the folded enum value, while ProtocolCode keeps the exact number received
            // as invariant-culture text.
            Data["SftpCode"] = GetErrorCode(p);
            Data["ProtocolCode"] = p.ToString(CultureInfo.InvariantCulture);
            Data["ProtocolMessage"] = p_2;
            UpdateNetworkStatus();
        }


        /// <summary>
        /// Mirrors Status onto the base NetworkExceptionStatus: UnknownProxyHost maps to
        /// UnknownHost and InvalidResponse maps to ProtocolError.
        /// </summary>
        void UpdateNetworkStatus()
        {
            NetworkExceptionStatus exceptionStatus;
            switch (Status)
            {
                case SftpExceptionStatus.ConnectionFailed: exceptionStatus = NetworkExceptionStatus.ConnectionFailed; break;
                case SftpExceptionStatus.ConnectionClosed: exceptionStatus = NetworkExceptionStatus.ConnectionClosed; break;
                case SftpExceptionStatus.SocketError: exceptionStatus = NetworkExceptionStatus.SocketError; break;
                case SftpExceptionStatus.UnknownProxyHost:
                case SftpExceptionStatus.UnknownHost: exceptionStatus = NetworkExceptionStatus.UnknownHost; break;
                case SftpExceptionStatus.ProtocolError: exceptionStatus = NetworkExceptionStatus.ProtocolError; break;
                case SftpExceptionStatus.UnknownError: exceptionStatus = NetworkExceptionStatus.UnknownError; break;
                case SftpExceptionStatus.InvalidResponse: exceptionStatus = NetworkExceptionStatus.ProtocolError; break;
                case SftpExceptionStatus.Timeout: exceptionStatus = NetworkExceptionStatus.Timeout; break;
                case SftpExceptionStatus.OperationFailed: exceptionStatus = NetworkExceptionStatus.OperationFailed; break;
                default: exceptionStatus = NetworkExceptionStatus.UnknownError; break;
            }
            Data["Status"] = exceptionStatus;
        }

        /// <summary>
        /// For example, (3, "Access denied.") gives "Permission denied; Access denied." and (99,
        /// null) gives "Error 99.".
        /// </summary>
        static string FormatMessage(uint p, string p_2)
        {
            string message;
            switch (p)
            {
                case 1: message = "End of file"; break;
                case 2: message = "No such file"; break;
                case 3: message = "Permission denied"; break;
                case 4: message = "Failure"; break;
                case 5: message = "Bad message"; break;
                case 6: message = "No connection"; break;
                case 7: message = "Connection lost"; break;
                case 8: message = "Unsupported operation"; break;
                case 9: message = "Invalid handle"; break;
                case 10: message = "No such path"; break;
                case 11: message = "File already exists"; break;
                case 12: message = "Write protected"; break;
                case 13: message = "No media"; break;
                default: message = "Error " + p; break;
            }
            if (p_2 == null || p_2.Length == 0)
                return message + ".";
            else
                return string.Format(CultureInfo.InvariantCulture, "{0}; {1}.", message, p_2.TrimEnd('.'));
        }

        /// <summary>
        /// Codes above 8 have no enum member: 10 becomes NoSuchFile, and 9, 11, 12 and 13 become
        /// Failure.
        /// </summary>
        static SftpErrorCode GetErrorCode(uint statusCode)
        {
            if (statusCode == 10) statusCode = 2;
            else if (statusCode == 9 || statusCode == 11 || statusCode == 12 || statusCode == 13) statusCode = 4;

            // Values above Int32.MaxValue would wrap to negative numbers when cast to int, so they
            // become UnknownError before IsDefined is called.
            return statusCode <= Int32.MaxValue && Enum.IsDefined(typeof(SftpErrorCode), (int)statusCode) ?
                (SftpErrorCode)statusCode : SftpErrorCode.UnknownError;
        }
    }

    /// <summary>The reason why an <see cref="SftpException"/> exception was thrown.</summary>
    public enum SftpExceptionStatus
    {
        /// <summary>Connection establishment failed because of a network error.</summary>
        ConnectionFailed,
        /// <summary>Connection has been closed because of a network error.</summary>
        ConnectionClosed,
        /// <summary>Connection establishment failed because of a socket-level error.</summary>
        SocketError,
        /// <summary>The destination host name was not found.</summary>
        UnknownHost,
        /// <summary>Protocol violation or incorrect protocol command usage.</summary>
        ProtocolError,
        /// <summary>The proxy host name was not found.</summary>
        UnknownProxyHost,
        /// <summary>An unknown error occurred.</summary>
        UnknownError,
        /// <summary>The remote host returned invalid data.</summary>
        InvalidResponse,
        /// <summary>The operation timed out.</summary>
        Timeout,
        /// <summary>The operation failed.</summary>
        OperationFailed,
        /// <summary>The operation is not supported by the current configuration.</summary>
        Unsupported,
    }

    /// <summary>Describes an SFTP response code.</summary>
    public enum SftpErrorCode : int
    {
        /// <summary>SSH_FX_OK An undefined error</summary>
        UnknownError = 0,
        /// <summary>SSH_FX_EOF Somebody tried to read past the end of the file.
        /// This is a pretty normal return code.</summary>
        EndOfFile = 1,
        /// <summary>SSH_FX_NO_SUCH_FILE No such path: something tried to access a file
        /// that does not exist.</summary>
        NoSuchFile = 2,
        /// <summary>SSH_FX_PERMISSION_DENIED Client got permission denied.</summary>
        PermissionDenied = 3,
        /// <summary>SSH_FX_FAILURE Request failed.</summary>
        Failure = 4,
        /// <summary>SSH_FX_BAD_MESSAGE Something was wrong with the message (usually a packet encoding error).</summary>
        BadMessage = 5,
        /// <summary>SSH_FX_NO_CONNECTION Client tried a function that requires a connection</summary>
        NoConnection = 6,
        /// <summary>SSH_FX_CONNECTION_LOST Connection lost</summary>
        ConnectionLost = 7,
        /// <summary>SSH_FX_OP_UNSUPPORTED The operation is not supported</summary>
        UnsupportedOperation = 8,
    }
}
