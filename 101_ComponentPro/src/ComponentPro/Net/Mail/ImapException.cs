using System;
using System.Net.Sockets;

namespace ComponentPro.Net.Mail
{
    /// <summary>Represents an error when doing IMAP operations.</summary>
    public class ImapException : NetworkException
    {
        /// <summary>Initializes an instance of the ImapException class.</summary>
        public ImapException() : this("Unclassifiable IMAP error.", null, MailClientExceptionStatus.UnknownError)
        {
        }

        /// <summary>Initializes an instance of the ImapException class with a specified error message.</summary>
        /// <param name="message">A message that specifies the error.</param>
        public ImapException(string message)
            : this(message, null, MailClientExceptionStatus.UnknownError)
        {
        }

        /// <summary>
        /// Wraps another ImapException while keeping its IMAP status and response; the
        /// NetworkException status is copied last because setting Status recomputes it from the
        /// mail status.
        /// </summary>
        internal ImapException(ImapException exception)
            : base(exception.Message, exception)
        {
            Status = exception.Status;
            Response = exception.Response;
            base.Status = ((NetworkException)exception).Status;
        }

        /// <summary>Initializes an instance of the ImapException class with a specified response to an operation.</summary>
        /// <param name="response">A message receipt with information about operation failure.</param>
        /// <remarks>Description from <i>response</i> parameter is used as an error message.</remarks>
        public ImapException(ImapResponse response)
            : base(response == null
                       ? ""
                       : (response.Description.Trim(' ', '.') + " (" + response.StatusText + ")."))
        {
            // The base constructor has already run with an empty message, so the null check can
            // only happen here.
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }
            // FromResponse must run before Status is set so that Response is stored when the
            // status mapping runs.
            FromResponse(response);
            Status = MailClientExceptionStatus.ProtocolError;
        }

        /// <summary>Initializes an instance of the ImapException class with a specified error message and a status of operation data.</summary>
        /// <param name="message">A message that specifies the error.</param>
        /// <param name="status">An enumerated value that specifies the status of an operation.</param>
        public ImapException(string message, MailClientExceptionStatus status)
            : this(message, null, status)
        {
        }

        /// <summary>Initializes an instance of the ImapException class with a specified error message and a inner exception.
        /// </summary>
        /// <param name="message">A message that specifies the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic)
        /// if no inner exception is specified.</param>
        public ImapException(string message, Exception innerException)
            : this(message, innerException, MailClientExceptionStatus.UnknownError)
        {
        }

        internal ImapException(SocketException exception, MailClientExceptionStatus socketStatus)
            : this(NetworkException.GetExceptionMessage(exception), exception, socketStatus)
        {
        }

        /// <summary>Initializes an instance of the ImapException class with a specified error message, a inner exception and an
        /// error status value.</summary>
        /// <param name="message">A message that specifies the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic)
        /// if no inner exception is specified.</param>
        /// <param name="status">An enumerated value that specifies the status of an operation.</param>
        public ImapException(string message, Exception innerException, MailClientExceptionStatus status)
            : base(message, innerException)
        {
            Status = status;
        }

        private void FromResponse(ImapResponse response)
        {
            ProtocolCode = response.Code.ToString();
            ProtocolMessage = response.Description;
            Response = response;
        }

        /// <summary>Gets a mail client response to the operation that caused the exception.</summary>
        public ImapResponse Response
        {
            // Response and Status live in the exception's Data dictionary rather than in fields.
            get { return Data["ImapResponse"] as ImapResponse; }
            private set { Data["ImapResponse"] = value; }
        }

        /// <summary>Gets a status of an IMAP operation.</summary>
        public new MailClientExceptionStatus Status
        {
            get
            {
                // A missing or foreign value in Data falls back to UnknownError.
                var status = Data["ImapStatus"];
                if (status is MailClientExceptionStatus)
                {
                    return (MailClientExceptionStatus)status;
                }
                return MailClientExceptionStatus.UnknownError;
            }
            private set
            {
                Data["ImapStatus"] = value;
                // Update network exception status
                OnUpdateStatus();
            }
        }

        /// <summary>
        /// Keeps the inherited NetworkException status in step with the IMAP status; several mail
        /// statuses collapse onto one network status, for example ParsingError and InvalidResponse
        /// both become DataExchangeError.
        /// </summary>
        private void OnUpdateStatus()
        {
            NetworkExceptionStatus status;
            switch (Status)
            {
                case MailClientExceptionStatus.ConnectionFailed:
                    status = NetworkExceptionStatus.ConnectionError;
                    break;
                case MailClientExceptionStatus.ConnectionClosed:
                    status = NetworkExceptionStatus.ConnectionClosedError;
                    break;
                case MailClientExceptionStatus.SocketError:
                    status = NetworkExceptionStatus.CommunicationError;
                    break;
                case MailClientExceptionStatus.UnknownHost:
                case MailClientExceptionStatus.UnknownProxyHost:
                    status = NetworkExceptionStatus.UnknownHost;
                    break;
                case MailClientExceptionStatus.NotFinished:
                case MailClientExceptionStatus.LoginRequired:
                case MailClientExceptionStatus.OperationFailed:
                    status = NetworkExceptionStatus.NeededInformationNotAvailable;
                    break;
                case MailClientExceptionStatus.ProtocolError:
                    status = NetworkExceptionStatus.ProtocolError;
                    break;
                case MailClientExceptionStatus.OperationCanceled:
                    status = NetworkExceptionStatus.OperationAborted;
                    break;
                case MailClientExceptionStatus.UnknownError:
                    status = NetworkExceptionStatus.UnknownError;
                    break;
                case MailClientExceptionStatus.InvalidResponse:
                case MailClientExceptionStatus.ParsingError:
                    status = NetworkExceptionStatus.DataExchangeError;
                    break;
                case MailClientExceptionStatus.Timeout:
                    status = NetworkExceptionStatus.TimedOut;
                    break;
                default:
                    status = NetworkExceptionStatus.UnknownError;
                    break;
            }
            base.Status = status;
        }
    }
}
