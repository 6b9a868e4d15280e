/*
 * Carries a POP3-level status alongside the network-level status inherited from NetworkException.
 * The POP3 status lives in the exception's Data dictionary under "Pop3Status". Every write to it
 * also converts it into a NetworkExceptionStatus through SetStatus, so the two statuses stay in
 * step. The public constructors without a status default to UnknownError. The internal
 * constructors wrap an existing Pop3Exception or a SocketException.
 */
using System;

using ComponentPro.Globalization;


using System.Net.Sockets;

namespace ComponentPro.Net.Mail {

	/// <summary>
	/// Represents the exceptions that are thrown by <see cref="Pop3"/> class.
	/// </summary>
	public class Pop3Exception : NetworkException {

		/// <summary>
		/// Constructs a <b>Pop3Exception</b> object.
		/// </summary>
		public Pop3Exception() : this("Unclassifiable POP3 error.", null, MailClientExceptionStatus.UnknownError) {}

		/// <summary>
		/// Constructs a <b>Pop3Exception</b> object.
		/// </summary>
		/// <param name="message">argument</param>
		public Pop3Exception(string message) : this(message, null, MailClientExceptionStatus.UnknownError) {}

		/// <summary>
		/// Setting Status first also sets a mapped base status. The next line then overwrites that
		/// with the wrapped exception's own network status, so the copy keeps both values exactly
		/// as they were.
		/// </summary>
		internal Pop3Exception(Pop3Exception e) : base(e.Message, e) {
			Status = e.Status;
			base.Status = ((NetworkException)e).Status;
		}

		/// <summary>
		/// Constructs a <b>Pop3Exception</b> object.
		/// </summary>
		/// <param name="message">argument</param>
		/// <param name="status">argument</param>
		public Pop3Exception(string message, MailClientExceptionStatus status) : this(message, null, status) {}

		/// <summary>
		/// Constructs a <b>Pop3Exception</b> object.
		/// </summary>
		/// <param name="message">argument</param>
		/// <param name="innerException">argument</param>
		public Pop3Exception(string message, Exception innerException) : this(message, innerException, MailClientExceptionStatus.UnknownError) {}

		/// <summary>
		/// The message text comes from NetworkUtil for the socket error, and the socket exception
		/// is kept as the inner exception.
		/// </summary>
		internal Pop3Exception(SocketException innerException, MailClientExceptionStatus status) 
			: this(NetworkUtil.GetSocketExceptionMessage(innerException), innerException, status) {}


		/// <summary>
		/// Constructs a <b>Pop3Exception</b> object.
		/// </summary>
		/// <param name="message">argument</param>
		/// <param name="innerException">argument</param>
		/// <param name="status">argument</param>
		public Pop3Exception(string message, Exception innerException, MailClientExceptionStatus status) : base(message, innerException) {
			// This runs after the base constructor, so Data exists when the setter stores the
			// value and maps it.
			Status = status;
		}

		/// <summary>
		/// Several mail statuses collapse into one network status. For example, UnknownProxyHost
		/// maps to UnknownHost, and LoginRequired or NotFinished map to OperationFailed. Any value
		/// not listed falls to UnknownError.
		/// </summary>
		private void SetStatus() {
			switch (Status) {
				case MailClientExceptionStatus.InvalidResponse: base.Status = NetworkExceptionStatus.InvalidResponse; break;
				case MailClientExceptionStatus.ConnectionFailed: base.Status = NetworkExceptionStatus.ConnectionFailed; break;
				case MailClientExceptionStatus.ConnectionClosed: base.Status = NetworkExceptionStatus.ConnectionClosed; break;
				case MailClientExceptionStatus.UnknownHost: case MailClientExceptionStatus.UnknownProxyHost: base.Status = NetworkExceptionStatus.UnknownHost; break;
				case MailClientExceptionStatus.LoginRequired: case MailClientExceptionStatus.OperationFailed: case MailClientExceptionStatus.NotFinished: base.Status = NetworkExceptionStatus.OperationFailed; break;
				case MailClientExceptionStatus.ProtocolError: base.Status = NetworkExceptionStatus.ProtocolError; break;
				case MailClientExceptionStatus.OperationCanceled: base.Status = NetworkExceptionStatus.OperationCanceled; break;
				case MailClientExceptionStatus.Timeout: base.Status = NetworkExceptionStatus.Timeout; break;
				case MailClientExceptionStatus.SocketError: base.Status = NetworkExceptionStatus.SocketError; break;
				case MailClientExceptionStatus.UnknownError: base.Status = NetworkExceptionStatus.UnknownError; break;
				default: base.Status = NetworkExceptionStatus.UnknownError; break;
			}
		}

		/// <summary>
		/// Gets status of exception.
		/// </summary>
		public new MailClientExceptionStatus Status {
			get {
				// If the key is missing or holds another type, the getter reports UnknownError
				// instead of throwing.
				object s = this.Data["Pop3Status"];
                if (s is MailClientExceptionStatus)
					return (MailClientExceptionStatus) s;
				else return MailClientExceptionStatus.UnknownError;
            }
			private set {
                // Storing the value must come before SetStatus, because SetStatus reads it back
                // through the getter.
                this.Data["Pop3Status"] = value;
				SetStatus();
            }
		}

	}

}
