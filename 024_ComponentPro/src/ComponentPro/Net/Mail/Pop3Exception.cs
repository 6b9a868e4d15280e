/*
 * Represents a POP3 failure that carries a mail-specific status next to the inherited network
 * status. The mail status is kept in the exception's Data dictionary rather than in a field. Each
 * assignment to it is translated into a base NetworkExceptionStatus, so callers that only know
 * NetworkException still see a matching category. Most constructors funnel into the overload that
 * takes a message, an inner exception and a status.
 */
using System;

using ComponentPro.Diagnostics;

namespace ComponentPro.Net.Mail {
	public class Pop3Exception : NetworkException {
		/// <summary>
		/// Key for the mail status in Data. The getter falls back to UnknownError when the entry is
		/// absent or holds another type.
		/// </summary>
		private const string Pop3TempStatusKey = "Pop3Status";
		public MailClientExceptionStatus Status {
			get {
				object status = Data[Pop3TempStatusKey];
				return status is MailClientExceptionStatus ? (MailClientExceptionStatus)status : MailClientExceptionStatus.UnknownError;
			}
			private set {
				Data[Pop3TempStatusKey] = value;
				UpdateNetworkStatus();
			}
		}
		public Pop3Exception() : this("Unclassifiable error.", null, MailClientExceptionStatus.UnknownError) { }
		public Pop3Exception(string message) : this(message, null, MailClientExceptionStatus.UnknownError) { }
		public Pop3Exception(string message, MailClientExceptionStatus status) : this(message, null, status) { }
		/// <summary>
		/// Wraps an existing Pop3Exception as the inner exception. Setting Status first derives a
		/// network status from the mapping. The next line then overwrites it with the wrapped
		/// exception's own network status, so that exact value survives even when it differs from
		/// the mapping.
		/// </summary>
		internal Pop3Exception(Pop3Exception exception) : base(exception.Message, exception) {
			Status = exception.Status;
			base.Status = ((NetworkException)exception).Status;
		}
		public Pop3Exception(string message, Exception innerException) : this(message, innerException, MailClientExceptionStatus.UnknownError) { }
		public Pop3Exception(string message, Exception innerException, MailClientExceptionStatus status) : base(message, innerException) {
			Status = status;
		}
		internal Pop3Exception(System.Net.Sockets.SocketException inner, MailClientExceptionStatus status) : this(Utils.GetSocketErrorMessage(inner), inner, status) { }
		/// <summary>
		/// Both unknown-host variants become UnknownHost, and NotFinished, LoginRequired and
		/// OperationFailure all collapse to Failure.
		/// </summary>
		private void UpdateNetworkStatus() {
			switch (Status) {
			case MailClientExceptionStatus.ConnectionFailed: {
				base.Status = NetworkExceptionStatus.ConnectionFailed;
				break;
			}
			case MailClientExceptionStatus.ConnectionClosed: {
				base.Status = NetworkExceptionStatus.ConnectionClosed;
				break;
			}
			case MailClientExceptionStatus.SocketError: {
				base.Status = NetworkExceptionStatus.SocketError;
				break;
			}
			case MailClientExceptionStatus.UnknownHost:
			case MailClientExceptionStatus.UnknownProxyHost: {
				base.Status = NetworkExceptionStatus.UnknownHost;
				break;
			}
			case MailClientExceptionStatus.ProtocolError: {
				base.Status = NetworkExceptionStatus.ProtocolError;
				break;
			}
			case MailClientExceptionStatus.OperationCancelled: {
				base.Status = NetworkExceptionStatus.OperationCancelled;
				break;
			}
			case MailClientExceptionStatus.UnknownError: {
				base.Status = NetworkExceptionStatus.Success;
				break;
			}
			case MailClientExceptionStatus.InvalidResponse: {
				base.Status = NetworkExceptionStatus.InvalidResponse;
				break;
			}
			case MailClientExceptionStatus.Timeout: {
				base.Status = NetworkExceptionStatus.Timeout;
				break;
			}
			case MailClientExceptionStatus.NotFinished:
			case MailClientExceptionStatus.LoginRequired:
			case MailClientExceptionStatus.OperationFailure: {
				base.Status = NetworkExceptionStatus.Failure;
				break;
			}
			default: {
				base.Status = NetworkExceptionStatus.Success;
				break;
			}
			}
		}
	}
}
