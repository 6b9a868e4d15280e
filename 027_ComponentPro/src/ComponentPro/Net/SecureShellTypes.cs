using System;
using System.ComponentModel;

namespace ComponentPro.Net
{
	/// <summary>
	/// What went wrong in the SSH layer.
	/// </summary>
	public enum SecureShellExceptionStatus
	{
		Unknown,
		ConnectionFailed,
		ConnectionClosed,
		ConnectionError,
		SocketError,
		Timeout,
		ProtocolError,
		NegotiationFailed,
		HostKeyRejected,
		AuthenticationFailed,
		OpenChannelFailed,
		CommandFailed,
	}

	/// <summary>
	/// An error of the SSH client core. Data["SshRemote"] tells whether the server reported it; ProtocolCode holds the
	/// SSH disconnect or failure code as text.
	/// </summary>
	[Serializable]
	public class SecureShellException : NetworkException
	{
		private readonly string serverMessage;

		public SecureShellException(string message) : this(message, null, SecureShellExceptionStatus.Unknown) { }

		public SecureShellException(string message, Exception innerException) : this(message, innerException, SecureShellExceptionStatus.Unknown) { }

		public SecureShellException(string message, SecureShellExceptionStatus status) : this(message, null, status) { }

		public SecureShellException(string message, Exception innerException, SecureShellExceptionStatus status)
			: base(message, innerException)
		{
			Status = status;
			Data["SshRemote"] = false;
			if (status == SecureShellExceptionStatus.ConnectionClosed)
				base.Status = NetworkExceptionStatus.ConnectionClosed;
			else if (status == SecureShellExceptionStatus.ProtocolError)
				base.Status = NetworkExceptionStatus.ProtocolError;
			else
				base.Status = NetworkExceptionStatus.OperationFailed;
		}

		internal SecureShellException(string message, SecureShellExceptionStatus status, int code, string serverMessage, bool remote)
			: this(message, null, status)
		{
			ProtocolCode = code.ToString(System.Globalization.CultureInfo.InvariantCulture);
			ProtocolMessage = serverMessage;
			this.serverMessage = serverMessage;
			Data["SshRemote"] = remote;
		}

		public new SecureShellExceptionStatus Status { get; private set; }

		/// <summary>Whether the connection is lost with the error (a client may reconnect).</summary>
		public bool Fatal
		{
			get
			{
				return Status == SecureShellExceptionStatus.ConnectionFailed || Status == SecureShellExceptionStatus.ConnectionClosed
					|| Status == SecureShellExceptionStatus.ConnectionError || Status == SecureShellExceptionStatus.SocketError
					|| Status == SecureShellExceptionStatus.Timeout;
			}
		}

		/// <summary>
		/// The server's own text for the error, or the message when the server sent none.
		/// </summary>
		public string GetServerMessage()
		{
			return string.IsNullOrEmpty(serverMessage) ? Message : serverMessage;
		}
	}

	public enum SecureShellChangePasswordResult
	{
		Changed,
		PartiallyChanged,
		Rejected,
	}

	public enum SecureShellChannelType
	{
		Session,
		DirectTcpip,
	}

	/// <summary>Where a channel's extended data (the error output) goes.</summary>
	public enum SecureShellChannelExtendedDataMode
	{
		StdError,
		Normal,
		/// <summary>Read as data too (a forwarded port's channel).</summary>
		Both,
	}

	public enum SecureShellChannelState
	{
		None,
		Opened,
		Ready,
		Transmit,
		Connected,
		ShuttingDown,
		Closed,
		Broken,
	}

	/// <summary>
	/// Options of a connection's data exchange, set from the configuration of the client that uses it.
	/// </summary>
	[Flags]
	public enum SecureShellConnectionOptions
	{
		None = 0,
		/// <summary>Send no keyboard-interactive request when a password is given.</summary>
		DisableKeyboardInteractiveWithPassword = 1,
	}

	public delegate void KeyboardInteractiveAuthenticationEventHandler(object sender, KeyboardInteractiveAuthenticationEventArgs e);

	/// <summary>
	/// A client that holds an SSH connection other clients can reuse.
	/// </summary>
	public interface ISecureShellClient
	{
		SecureShellConnection Connection { get; }

		bool IsAuthenticated { get; }
	}

	/// <summary>The SSH login methods.</summary>
	[Flags]
	public enum SecureShellAuthenticationMethod
	{
		Password = 1,
		PublicKey = 2,
		KeyboardInteractive = 4,
		All = Password | PublicKey | KeyboardInteractive
	}

	/// <summary>
	/// The algorithms a connection offers, each list in the order of preference (names as SSH writes them), and its
	/// timeout.
	/// </summary>
	public class SecureShellConfig
	{
		public SecureShellConfig()
		{
			KeyExchangeAlgorithms = new[] { "curve25519-sha256", "curve25519-sha256@libssh.org", "ecdh-sha2-nistp256", "diffie-hellman-group14-sha256" };
			HostKeyAlgorithms = new[] { "ssh-ed25519", "ecdsa-sha2-nistp256", "rsa-sha2-512", "rsa-sha2-256" };
			EncryptionAlgorithms = new[] { "aes256-gcm@openssh.com", "aes128-gcm@openssh.com", "aes256-ctr", "aes192-ctr", "aes128-ctr" };
			MacAlgorithms = new[] { "hmac-sha2-256", "hmac-sha2-512", "hmac-sha1" };
		}

		public string[] KeyExchangeAlgorithms { get; set; }

		public string[] HostKeyAlgorithms { get; set; }

		public string[] EncryptionAlgorithms { get; set; }

		public string[] MacAlgorithms { get; set; }

		/// <summary>The login methods a server offers (the SSH server's DefaultSshExtensionHandler reads it).</summary>
		public SecureShellAuthenticationMethod AuthenticationMethods { get; set; } = SecureShellAuthenticationMethod.All;

		public virtual SecureShellConnectionOptions GetSecureShellConnectionOptions()
		{
			return SecureShellConnectionOptions.None;
		}
	}
}
