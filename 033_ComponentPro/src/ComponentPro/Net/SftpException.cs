/*
 * Represents SFTP failures and keeps all its details in the Exception.Data dictionary rather than
 * in fields. Constructors write keys such as "SftpStatus", "SftpCode", "ProtocolCode" and
 * "Transferred", and the Status, Code and Transferred properties read them back with type checks
 * and fallbacks. Every constructor except the serialization one ends in ConfigureException, which
 * maps the SFTP status to a NetworkExceptionStatus stored under "Status". Raw protocol codes pass
 * through GetExceptionMessage for the text and GetErrorCode for the public code.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Globalization;

namespace ComponentPro.Net {
    [Serializable]
    public class SftpException : NetworkException {
        /// <summary>
        /// Falls back to UnknownError when the key is missing or holds a value of another type.
        /// </summary>
        public SftpExceptionStatus Status {
            get {
                object status = this.Data["SftpStatus"];
                if (status is SftpExceptionStatus) return (SftpExceptionStatus)status;
                return SftpExceptionStatus.UnknownError;
            }
        }

        /// <summary>
        /// Set only by the protocol-code constructor or copied from an inner SftpException;
        /// otherwise reads UnknownError.
        /// </summary>
        public SftpErrorCode Code {
            get {
                object status = this.Data["SftpCode"];
                if (status is SftpErrorCode) return (SftpErrorCode)status;
                return SftpErrorCode.UnknownError;
            }
        }

        /// <summary>
        /// Only the internal four-argument constructor stores this value; in every other case the
        /// property returns 0.
        /// </summary>
        public long Transferred {
            get {
                object status = this.Data["Transferred"];
                if (status is long) return (long)status;
                return 0;
            }
        }

        protected SftpException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        public SftpException() : this("Unclassifiable error", null, SftpExceptionStatus.UnknownError) {
        }

        public SftpException(string message) : this(message, null, SftpExceptionStatus.UnknownError) {
        }

        public SftpException(string message, SftpExceptionStatus status) : this(message, null, status) {
        }

        /// <summary>
        /// When wrapping another SftpException, copies its protocol details and paths into this
        /// instance's Data, so they stay readable on the outer exception. Transferred and
        /// SftpStatus then come from the arguments, not from the inner exception.
        /// </summary>
        internal SftpException(string message, SftpException inner, SftpExceptionStatus status,
            long transferred) : base(message, inner) {
            if (inner != null) {
                this.Data["ProtocolCode"] = inner.Data["ProtocolCode"];
                this.Data["ProtocolMessage"] = inner.Data["ProtocolMessage"];
                this.Data["SftpCode"] = inner.Data["SftpCode"];
                this.Data["RemotePath"] = inner.Data["RemotePath"];
                this.Data["LocalPath"] = inner.Data["LocalPath"];
                this.Data["ProblemType"] = inner.Data["ProblemType"];
            }

            this.Data["Transferred"] = transferred;
            this.Data["SftpStatus"] = status;

            this.ConfigureException();
        }

        /// <summary>
        /// Translates a secure-shell failure. Only ConnectionFailed, Timeout and ConnectionClosed
        /// keep their meaning; every other status becomes UnknownError. No SftpCode or Transferred
        /// value is stored.
        /// </summary>
        internal SftpException(SecureShellException exp) : base(exp.Message, exp) {
            SftpExceptionStatus status;

            switch (exp.Status) {
                case SecureShellExceptionStatus.ConnectionFailed:
                    status = SftpExceptionStatus.ConnectionFailed;
                    break;
                case SecureShellExceptionStatus.Timeout:
                    status = SftpExceptionStatus.Timeout;
                    break;
                case SecureShellExceptionStatus.ConnectionClosed:
                    status = SftpExceptionStatus.ConnectionClosed;
                    break;
                default:
                    status = SftpExceptionStatus.UnknownError;
                    break;
            }

            this.Data["SftpStatus"] = status;

            this.ConfigureException();
        }

        public SftpException(string message, Exception innerException) : this(message, innerException, SftpExceptionStatus.UnknownError) {
        }

        /// <summary>
        /// Status must be stored before ConfigureException runs, because that method reads it back
        /// through the Status property.
        /// </summary>
        public SftpException(string message, Exception innerException, SftpExceptionStatus status) : base(message, innerException) {
            this.Data["SftpStatus"] = status;
            this.ConfigureException();
        }

        internal SftpException(SftpPacket packet) : this(packet.Code, packet.Message) {
        }

        /// <summary>
        /// Used for server status codes. The message text is built from the code, and the code is
        /// kept both as the mapped SftpErrorCode and as invariant decimal text. The status is
        /// always ProtocolError.
        /// </summary>
        internal SftpException(uint code, string message) : base(GetExceptionMessage(code, message)) {
            this.Data["SftpStatus"] = SftpExceptionStatus.ProtocolError;
            this.Data["SftpCode"] = GetErrorCode(code);
            this.Data["ProtocolCode"] = code.ToString(CultureInfo.InvariantCulture);
            this.Data["ProtocolMessage"] = message;

            this.ConfigureException();
        }

        /// <summary>
        /// Maps to the general network status. ProtocolError and InvalidResponse both become
        /// InvalidResponse, UnknownHost and UnknownProxyHost both become UnknownHost, and
        /// Unsupported falls to UnknownError.
        /// </summary>
        private void ConfigureException() {
            NetworkExceptionStatus status;

            switch (this.Status) {
                case SftpExceptionStatus.ConnectionFailed:
                    status = NetworkExceptionStatus.ConnectionFailed;
                    break;
                case SftpExceptionStatus.ConnectionClosed:
                    status = NetworkExceptionStatus.ConnectionClosed;
                    break;
                case SftpExceptionStatus.SocketError:
                    status = NetworkExceptionStatus.SocketError;
                    break;
                case SftpExceptionStatus.UnknownHost:
                case SftpExceptionStatus.UnknownProxyHost:
                    status = NetworkExceptionStatus.UnknownHost;
                    break;
                case SftpExceptionStatus.ProtocolError:
                    status = NetworkExceptionStatus.InvalidResponse;
                    break;
                case SftpExceptionStatus.UnknownError:
                    status = NetworkExceptionStatus.UnknownError;
                    break;
                case SftpExceptionStatus.InvalidResponse:
                    status = NetworkExceptionStatus.InvalidResponse;
                    break;
                case SftpExceptionStatus.Timeout:
                    status = NetworkExceptionStatus.Timeout;
                    break;
                case SftpExceptionStatus.OperationFailed:
                    status = NetworkExceptionStatus.OperationFailed;
                    break;
                default:
                    status = NetworkExceptionStatus.UnknownError;
                    break;
            }

            this.Data["Status"] = status;
        }

        /// <summary>
        /// Joins a fixed description of the code with the server's text. Code 2 with "No such file
        /// or directory." gives "No such file; No such file or directory." because trailing dots
        /// are trimmed before one is added. Code 42 with no text gives "Error 42.".
        /// </summary>
        private static string GetExceptionMessage(uint code, string message) {
            string result;
            switch (code) {
                case ((int)SshFxStatus.Eof):
                    result = "End of file";
                    break;
                case ((int)SshFxStatus.NoSuchFile):
                    result = "No such file";
                    break;
                case ((int)SshFxStatus.PermissionDenied):
                    result = "Permission denied";
                    break;
                case ((int)SshFxStatus.Failure):
                    result = "Failure";
                    break;
                case ((int)SshFxStatus.BadMessage):
                    result = "Bad message";
                    break;
                case ((int)SshFxStatus.NoConnection):
                    result = "No connection";
                    break;
                case ((int)SshFxStatus.ConnectionLost):
                    result = "Connection lost";
                    break;
                case ((int)SshFxStatus.OpUnsupported):
                    result = "Unsupported operation";
                    break;
                case ((int)SshFxStatus.InvalidHandle):
                    result = "Invalid handle";
                    break;
                case ((int)SshFxStatus.NoSuchPath):
                    result = "No such path";
                    break;
                case ((int)SshFxStatus.FileAlreadyExists):
                    result = "File already exists";
                    break;
                case ((int)SshFxStatus.WriteProtect):
                    result = "Write protected";
                    break;
                case ((int)SshFxStatus.NoMedia):
                    result = "No media";
                    break;
                default:
                    result = "Error " + code;
                    break;
            }

            return (message == null || message.Length == 0)
                ? result + "."
                : string.Format(CultureInfo.InvariantCulture, "{0}; {1}.", result, message.TrimEnd('.'));
        }

        /// <summary>
        /// Folds codes 9 to 13 into the first nine: 10 becomes NoSuchFile (2), and 9, 11, 12 and 13
        /// become Failure (4). The result is then cast by number, which works because SftpErrorCode
        /// members 1–8 line up with status codes 1–8.
        /// </summary>
        private static SftpErrorCode GetErrorCode(uint code) {
            switch (code) {
                case ((int)SshFxStatus.NoSuchPath):
                    code = ((int)SshFxStatus.NoSuchFile);
                    break;
                case ((int)SshFxStatus.InvalidHandle):
                case ((int)SshFxStatus.FileAlreadyExists):
                case ((int)SshFxStatus.WriteProtect):
                case ((int)SshFxStatus.NoMedia):
                    code = ((int)SshFxStatus.Failure);
                    break;
                default:
                    break;
            }

            // The range check keeps the (int) cast from turning a large uint into a negative
            // number. Unmapped codes such as 20 give UnknownError, and code 0 also yields
            // UnknownError because that member is 0.
            if (code > int.MaxValue || !Enum.IsDefined(typeof(SftpErrorCode), (int)code))
                return SftpErrorCode.UnknownError;

            return (SftpErrorCode)code;
        }
    }
}
