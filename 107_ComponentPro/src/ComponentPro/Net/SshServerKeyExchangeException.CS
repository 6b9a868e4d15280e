using System;

namespace ComponentPro.Net {
	internal class SshServerKeyExchangeException : Exception
	{
		public SshServerKeyExchangeException(SshServerKeyExchangeException other)
			: this(other.sendDisconnect, other.status, other.Message, other)
		{
			authenticationFailed = other.AuthenticationFailed;
		}

		public SshServerKeyExchangeException(bool sendDisconnect, SecureShellStatus status, string message)
			: this(sendDisconnect, status, message, null)
		{
		}

		public SshServerKeyExchangeException(bool sendDisconnect, bool authenticationFailed,
			SecureShellStatus status, string message)
			: this(sendDisconnect, status, message, null)
		{
			this.authenticationFailed = authenticationFailed;
		}

		public SshServerKeyExchangeException(bool sendDisconnect, SecureShellStatus status,
			string message, Exception innerException)
			: base(message, innerException)
		{
			this.sendDisconnect = sendDisconnect;
			this.status = status;
		}

		public bool SendDisconnect
		{
			get { return sendDisconnect; }
		}

		public bool AuthenticationFailed
		{
			get { return authenticationFailed; }
		}

		public SecureShellStatus Status
		{
			get { return status; }
		}

		#region Members.

		private readonly bool authenticationFailed;
		private readonly bool sendDisconnect;
		private readonly SecureShellStatus status;

		#endregion
	}
}
