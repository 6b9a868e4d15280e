/*
 * Represents an IMAP client error that stores its mail-level status and the server response in the
 * inherited Data dictionary. Each time the status is set, UpdateNetworkStatus maps it onto the
 * coarser status of the base NetworkException.
 */
using System;
namespace ComponentPro.Net.Mail {
	public class ImapException : NetworkException {
		/// <summary>
		/// Data keys under which the status and the response are stored.
		/// </summary>
		private const string StatusKey = "ImapStatus";
		private const string ResponseKey = "ImapResponse";
		public MailClientExceptionStatus Status {
			get {
				// When no status has been stored, the getter reports UnknownError.
				object item = Data[StatusKey];
				if (item is MailClientExceptionStatus)
					return (MailClientExceptionStatus) item;
				return MailClientExceptionStatus.UnknownError;
			}
			// Setting the status also refreshes base.Status through the mapping.
			private set {
				Data[StatusKey] = value;
				UpdateNetworkStatus();
			}
		}

		public ImapResponse Response {
			get { return Data[ResponseKey] as ImapResponse; }
			private set { Data[ResponseKey] = value; }
		}

		public ImapException()
			: this("Unclassifiable error.", null, MailClientExceptionStatus.UnknownError) {
		}

		public ImapException(string message)
			: this(message, null, MailClientExceptionStatus.UnknownError) {
		}

		public ImapException(string message, MailClientExceptionStatus status)
			: this(message, null, status) {
		}

		/// <summary>
		/// Copying Status goes through the setter and maps it, and the direct assignment of
		/// base.Status afterwards replaces that mapped value with the source's own network status.
		/// </summary>
		internal ImapException(ImapException exception)
			: base(exception.Message, exception) {
			Status = exception.Status;
			Response = exception.Response;
			base.Status = ((NetworkException) exception).Status;
		}

		public ImapException(string message, Exception innerException)
			: this(message, innerException, MailClientExceptionStatus.UnknownError) {
		}

		public ImapException(string message, Exception innerException, MailClientExceptionStatus status)
			: base(message, innerException) {
			Status = status;
		}

		/// <summary>
		/// The message is the description trimmed of spaces and dots, followed by the status text
		/// in parentheses. For example, "Mailbox not found." with "NO" gives "Mailbox not found
		/// (NO)."; the null guard is there because the base call runs before the check below.
		/// </summary>
		public ImapException(ImapResponse response)
			: base(response == null ? "" : response.Description.Trim(' ', '.') + " (" + response.StatusText + ").") {
			if (response == null)
				throw new ArgumentNullException("response");
			SetResponse(response);
			Status = MailClientExceptionStatus.ProtocolError;
		}

		/// <summary>
		/// Copies the response code and description into the base protocol fields as well as
		/// storing the whole response.
		/// </summary>
		private void SetResponse(ImapResponse response) {
			ProtocolCode = response.Code.ToString();
			ProtocolMessage = response.Description;
			Response = response;
		}

		internal ImapException(System.Net.Sockets.SocketException socketException, MailClientExceptionStatus status)
			: this(socketException.Message, socketException, status) {
		}

		/// <summary>
		/// Several mail statuses collapse into one network status: both unknown-host kinds become
		/// UnknownHost, parsing errors become InvalidResponse, and NotFinished, LoginRequired and
		/// OperationFailure become OperationFailed.
		/// </summary>
		private void UpdateNetworkStatus() {
			NetworkExceptionStatus status;
			switch (Status) {
				case MailClientExceptionStatus.ConnectionFailed:
					status = NetworkExceptionStatus.ConnectionFailed;
					break;
				case MailClientExceptionStatus.ConnectionClosed:
					status = NetworkExceptionStatus.ConnectionClosed;
					break;
				case MailClientExceptionStatus.SocketError:
					status = NetworkExceptionStatus.SocketError;
					break;
				case MailClientExceptionStatus.UnknownHost:
				case MailClientExceptionStatus.UnknownProxyHost:
					status = NetworkExceptionStatus.UnknownHost;
					break;
				case MailClientExceptionStatus.ProtocolError:
					status = NetworkExceptionStatus.ProtocolError;
					break;
				case MailClientExceptionStatus.OperationCancelled:
					status = NetworkExceptionStatus.OperationCancelled;
					break;
				case MailClientExceptionStatus.InvalidResponse:
				case MailClientExceptionStatus.ParsingError:
					status = NetworkExceptionStatus.InvalidResponse;
					break;
				case MailClientExceptionStatus.Timeout:
					status = NetworkExceptionStatus.Timeout;
					break;
				case MailClientExceptionStatus.NotFinished:
				case MailClientExceptionStatus.LoginRequired:
				case MailClientExceptionStatus.OperationFailure:
					status = NetworkExceptionStatus.OperationFailed;
					break;
				default:
					status = NetworkExceptionStatus.UnknownError;
					break;
			}
			base.Status = status;
		}
	}
}
