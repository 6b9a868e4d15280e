#region Using Directives

using ComponentPro.Diagnostics;
using ComponentPro.Net.Terminal;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

#endregion

namespace ComponentPro.Net {

	internal sealed class Ssh : IDisposable {

		#region Constants

		public const int SshPort = 22;

		internal const string ProductName = "Ssh";

		#endregion

		internal delegate void ConnectionClosedHandler(ShellSessionState state);

		#region IDisposable members

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		internal void Dispose(bool disposing) {
			m_disposed = true;

			if (disposing)
				this.CloseInternal();
			else
				this.Reset();
		}

		#endregion

		#region Public events

		public event BannerEventHandler Banner;

		private void OnBanner(object sender, BannerEventArgs e) {
			if (this.Banner != null)
				this.Banner(this, e);
		}

		public event HostKeyVerifyingEventHandler HostKeyVerifying;

		private void OnHostKeyVerifying(object sender, HostKeyVerifyingEventArgs e) {
			if (this.HostKeyVerifying != null)
				this.HostKeyVerifying(this, e);
			else
				e.Accept = true;		// accept by default
		}

		public event PasswordChangeRequestEventHandler PasswordChangeRequest;

		private void OnPasswordChangeRequest(object sender, PasswordChangeRequestEventArgs e) {
			if (this.PasswordChangeRequest != null)
				this.PasswordChangeRequest(this, e);
		}

		public event SshAuthenticationRequestEventHandler AuthenticationRequest;

		private void OnAuthenticationRequest(object sender, SshAuthenticationRequestEventArgs e) {
			if (this.AuthenticationRequest != null)
				this.AuthenticationRequest(this, e);
		}

		#endregion

		#region Tracing

		internal void Trace(TraceEventType eventType, TraceCategory id, String message, byte[] data, int offset, int count) {
			XTrace.WriteLine(null, this, eventType, 0, message, id.ToString(), data, offset, count);
		}

		internal void Trace(TraceEventType eventType, TraceCategory id, string message, params object[] args) {
			XTrace.WriteLine(null, this, eventType, id.ToString(), 0, message, args);
		}

		internal void Trace(TraceEventType eventType, TraceCategory id, String message) {
			XTrace.WriteLine(null, this, eventType, 0, message, id.ToString());
		}

		#endregion

		#region Private Methods

		private void ValidateDisposed() {
			if (m_disposed)
				throw new ObjectDisposedException(Ssh.ProductName);
			if (m_session == null)
				throw new InvalidOperationException("Not connected to the server.");
		}

		private void ValidatedDisposedAndAuthenticated() {
			this.ValidateDisposed();
			if (!m_authenticated)
				throw new InvalidOperationException("Not authenticated to the server.");
		}

		private void CloseInternal() {
			if (m_ownsSocket) {
				try {
					SshSession session = m_session;
					if (session != null)
						session.Shutdown();
				} catch (Exception ex) {
					this.Trace(TraceEventType.Error, TraceCategory.Info, "Error while shutting down the SSH session: {0}", ex);
				}
			}
			if (!m_disposed) {
				this.Reset();
				m_connectionClosedHandler(default(ShellSessionState));
			}
		}

		internal Exception ConvertException(SocketException ex) {
			this.ConvertException((Exception)ex);
			this.CloseInternal();
			return new SshException(ProxySocketException.GetSocketExceptionMessage(ex), ex);
		}

		internal void ConvertException(Exception ex) {
			this.Trace(TraceEventType.Error, TraceCategory.Info, ex.ToString());
			if (m_disposed && !(ex is ObjectDisposedException))
				throw new SshException("Ssh object was disposed while an operation was in progress.", ex);
		}

		private void Reset() {
			lock (m_instanceLock) {
				m_session = null;
				m_ownsSocket = false;
				m_connectionStarted = false;
				m_authenticated = false;
				m_host = null;
				m_port = 0;
				m_account = null;
			}
		}

		#endregion

		#region Object state

		private Proxy m_proxy;
		private bool m_disposed;
		private bool m_connectionStarted;
		private bool m_ownsSocket;
		internal bool m_authenticated;
		internal SshSession m_session;
		private readonly ConnectionClosedHandler m_connectionClosedHandler;
		private string m_host;
		private int m_port;
		private string m_account;
		private bool m_packetTracing;
		private Encoding m_encoding = Encoding.Default;
		private int m_timeout = 60 * 1000;		// 60 seconds

		private readonly object m_instanceLock = new object();
		private readonly SshSettings m_shellSettings = new SshSettings();

		#endregion

		#region Properties

		public bool Disposed {
			get { return m_disposed; }
		}

		internal bool Connected {
			get { return m_session != null; }
		}

		#endregion

		#region Constructor, Finalizer

		public Ssh(int port, ConnectionClosedHandler connectionClosedHandler) {
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
				throw new NotSupportedException("This version of ComponentPro SSH Shell does not support .NET Compact Framework. Please use the CF version.");
			this.Reset();
			m_port = port;
			m_connectionClosedHandler = connectionClosedHandler;
		}

		~Ssh() {
			this.Dispose(false);
		}

		#endregion

		#region Public Methods

		public void Connect(String serverName, int serverPort) {
			this.Connect(serverName, serverPort, m_shellSettings);
		}

		internal void Connect(String serverName, int serverPort, SshSettings shellSettings) {
			// validate args
			if (serverName == null)
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");
			serverName = serverName.Trim();
			if (serverName.Length == 0)
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			if (!MyTcpSocket.IsValidHostName(serverName))
				throw new ArgumentException("Hostname is invalid.", "serverName");
			if (serverPort < 1 || serverPort > 65535)
				throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");

			// validated state
			lock (m_instanceLock) {
				if (m_connectionStarted)
					throw new InvalidOperationException("Already connecting to the server.");
				if (m_session != null)
					throw new InvalidOperationException("Already connected to the server.");
				m_connectionStarted = true;
			}

			try {
				// prepare to connect
				Proxy proxy = m_proxy;
				if (proxy == null)
					proxy = new WebProxyEx();		// use the default proxy

				// trace
				this.Trace(TraceEventType.Verbose, TraceCategory.Info, "Connecting to {0}:{1} using {2} {3}.",
					serverName, serverPort, ProductName, this.GetType().Assembly.GetName().Version);
				if (m_proxy != null)
					this.Trace(TraceEventType.Verbose, TraceCategory.Info, "Using proxy {0}.", m_proxy);

				// connect
				ProxySocket socket;
				{
					ProxySocket socket2 = proxy.CreateSocket();
					socket2.Timeout = m_timeout;
					socket2.Connect(serverName, serverPort);
					socket = socket2;
				}

				// create and attach SSH session
				SshSession session = new SshSession(socket);
				session.Banner += this.OnBanner;
				session.HostKeyVerifying += this.OnHostKeyVerifying;
				session.PasswordChangeRequest += this.OnPasswordChangeRequest;
				session.AuthenticationRequest += this.OnAuthenticationRequest;
				session.Timeout = m_timeout;
				session.Settings = shellSettings;
				session.Encoding = m_encoding;
				session.Negotiate();

				// set client state
				m_session = session;
				m_ownsSocket = true;
				this.m_host = serverName;
				m_port = serverPort;
				this.Trace(TraceEventType.Verbose, TraceCategory.Info, "Server: {0}", session.ServerId);
				this.Trace(TraceEventType.Verbose, TraceCategory.Info, "Fingerprint: {0}", session.Fingerprint);
				this.Trace(TraceEventType.Verbose, TraceCategory.Info, "Cipher info: {0}", session.CipherInfo);

			} catch (SocketException ex) {
				throw this.ConvertException(ex);
			} catch (Exception ex) {
				this.CloseInternal();
				this.ConvertException(ex);
				throw;
			} finally {
				// clear inner-connecting flag (connected or failed)
				lock (m_instanceLock) {
					m_connectionStarted = false;
				}
			}
		}

		/// <summary>
		/// Closes the connection to the SSH server and clears any credentials previously set.
		/// </summary>
		/// <remarks>
		/// After calling this method, you can reuse the same object to connect to other SSH
		/// servers.
		/// </remarks>
		public void Close() {
			lock (m_instanceLock) {
				this.CloseInternal();
			}
		}

		/// <summary>
		/// Changes the specified password to a new one.
		/// </summary>
		public SshPasswordChangeResult ChangePassword(string account, string oldPassword, string newPassword) {
			this.ValidateDisposed();

			return m_session.ChangePassword(account, oldPassword, newPassword);
		}

		/// <summary>
		/// Authenticates to the server using the specified settings.
		/// </summary>
		/// <param name="userName">User name to authenticate with.</param>
		/// <param name="password">Password to authenticate with.</param>
		internal void Authenticate(String userName, String password, String privateKey, Stream privateKeyStream, string passphrase) {
			// validate args
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (password == null && privateKey == null && privateKeyStream == null)
				throw new ArgumentException("Either private key or password must be specified.");

			// lock
			lock (m_instanceLock) {
				this.ValidateDisposed();
				if (m_session == null)
					throw new InvalidOperationException("Not connected to the server.");
				if (m_authenticated)
					throw new InvalidOperationException("Already authenticated to the server.");
				try {
					SecureShellKey key = privateKey != null? new SecureShellKey(privateKey, passphrase):
						privateKeyStream != null? new SecureShellKey(privateKeyStream, passphrase): null;

					// authenticate
					m_session.Authenticate(userName, password, key);

					// set client state
					this.m_account = ((IRemoteSession)m_session).Account;
					m_authenticated = true;

				} catch (SocketException ex) {
					throw this.ConvertException(ex);
				} catch (Exception ex) {
					this.CloseInternal();
					this.ConvertException(ex);
					throw;
				}
			}
		}

		public void AuthenticateWithGssapi(string userName, string password, string domain) {
			GssapiAuthenticationSettings authSettings = new GssapiAuthenticationSettings(userName, password, domain);

			// lock
			lock (m_instanceLock) {
				this.ValidateDisposed();
				if (m_session == null)
					throw new InvalidOperationException("Not connected to the server.");
				if (m_authenticated)
					throw new InvalidOperationException("Already authenticated to the server.");
				try {
					authSettings = authSettings.Clone();
					if (authSettings.TargetHost == null) {
						if (m_host == null)
							throw new InvalidOperationException("Target host name needs to be specified for GSSAPI authentication.");
						authSettings.TargetHost = m_host;
					}
					// authenticate
					m_session.Authenticate(authSettings);

					// set client state
					this.m_account = ((IRemoteSession)this.m_session).Account;
					m_authenticated = true;

				} catch (SocketException ex) {
					throw this.ConvertException(ex);
				} catch (Exception ex) {
					this.CloseInternal();
					this.ConvertException(ex);
					throw;
				}
			}
		}

		// called externally to assign existing SSH session
		internal void Assign(SshSession assignSession) {
			if (assignSession == null)
				throw new ArgumentNullException("session");
			if (!assignSession.IsAuthenticated)
				throw new InvalidOperationException("Not authenticated to the server.");

			// lock
			lock (m_instanceLock) {
				if (m_disposed)
					throw new ObjectDisposedException(Ssh.ProductName);
				if (m_connectionStarted || m_session != null)
					throw new InvalidOperationException("Already connected to the server.");

				m_session = assignSession;
				m_ownsSocket = false;		// because we do not own the session
				m_authenticated = true;
				this.m_host = ((IRemoteSession)assignSession).Host;
				m_port = ((IRemoteSession)assignSession).Port;
				this.m_account = ((IRemoteSession)assignSession).Account;
			}
		}

		internal void Connect(String serverName, int serverPort, SshSettings shellSettings, String userName, String password, String privateKey, Stream privateKeyStream, string passPhrase) {
			this.Connect(serverName, serverPort, shellSettings);
			this.Authenticate(userName, password, privateKey, privateKeyStream, passPhrase);
		}

		private SocketException TestConnection() {
			SshSession session = m_session;
			this.ValidateDisposed();

			ProxySocket transport = session.Socket;
			MyTcpSocket socket = transport as MyTcpSocket;

			// not a plain TCP socket
			if (socket == null) {
				if (transport.GetConnectionState() != ProxySocketState.Connected)
					return new SocketException((int)SocketError.ConnectionReset);
				return null;		// assume ok
			}

			// probe the socket with an empty non-blocking send
			Socket sock = socket.Socket;
			bool blocking = sock.Blocking;
			try {
				sock.Blocking = false;
				sock.Send(new byte[1], 0, SocketFlags.None);

			} catch (SocketException ex) {
				int errorCode = ex.NativeErrorCode;
				if (errorCode != 10035) {		// 10035 means would block (blocking mode is off)
					this.CloseInternal();
					return ex;
				}
			}
			sock.Blocking = blocking;
			return null;		// assume ok
		}

		public void VerifyConnection() {
			SocketException ex = this.TestConnection();
			if (ex == null)
				return;		// ok
			throw new SshException(ProxySocketException.GetSocketExceptionMessage(ex), ex);
		}

		public ConnectionState GetConnectionState() {
			if (m_disposed)
				throw new ObjectDisposedException(Ssh.ProductName);

			// not connected
			if (m_session == null)
				return new ConnectionState(false, 0);

			// test actual
			SocketException ex = this.TestConnection();
			if (ex == null)
				return ConnectionState.Verified;

			// failed
			return new ConnectionState(false, ex.NativeErrorCode);
		}


		#endregion


		public WebProxyEx Proxy {
			get {
				lock (m_instanceLock) {
					if (m_proxy == null)
						m_proxy = new WebProxyEx();		// default proxy
					return m_proxy as WebProxyEx;	// support WebProxy only
				}
			}
			set {
				if (value == null)
					throw new ArgumentNullException("value");
				lock (m_instanceLock) {
					m_proxy = value;
				}
			}
		}

		public void SetProxy(Proxy proxy) {
			lock (m_instanceLock) {
				m_proxy = proxy;
			}
		}

		/// <summary>
		/// Gets or sets a value that determines the encoding method to be used when
		/// exchanging character encoded data.
		/// </summary>
		/// <value>
		/// Default: an Encoding object initialized with its default values.
		/// </value>
		/// <remarks>
		/// <para>
		/// This property specifies the encoding that the client uses when sending
		/// character encoded data and also the encoding that the client expects the
		/// server to use when sending character encoded data.
		/// </para>
		/// </remarks>
		public Encoding Encoding {
			get { return m_encoding; }
			set {
				if (value == null)
					throw new ArgumentNullException("value");
				if (m_encoding == value)
					return;
				m_encoding = value;
				SshSession session = m_session;
				if (session != null) {
					session.Encoding = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets an <see cref="T:System.Int32"/> value that specifies the amount of time in
		/// milliseconds to wait for sending or receiving data before throwing an exception.
		/// </summary>
		/// <value>
		/// The number of milliseconds to wait for sending or receiving data. The default value is 60,000
		/// (60 seconds). Specify -1 to indicate an infinite timeout.
		/// </value>
		public int Timeout {
			get { return m_timeout == Int32.MaxValue? -1: m_timeout; }
			set {
				if (value < -1)
					throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
				if (value < 1)
					m_timeout = -1;
				else if (value < 1000) 
					m_timeout = 1000;
				else
					m_timeout = value;
			}
		}

		/// <summary>
		/// Returns the fingerprint of the SSH server.
		/// </summary>
		public string Fingerprint {
			get {
				lock (m_instanceLock) {
					if (m_session == null)
						throw new InvalidOperationException("Not connected to the server.");
					return m_session.Fingerprint.ToString();
				}
			}
		}

		public SshSession Session {
			get {
				lock (m_instanceLock) {
					if (m_session == null)
						throw new InvalidOperationException("Not connected to the server.");
					return m_session;
				}
			}
		}

		/// <summary>
		/// Returns the IP address and port number of the local server to the currently connected
		/// client instance.
		/// </summary>
		public EndPoint LocalEndPoint {
			get {
				lock (m_instanceLock) {
					if (m_session == null)
						throw new InvalidOperationException("Not connected to the server.");
					return m_session.LocalEndPoint;
				}
			}
		}

		/// <summary>
		/// Returns the IP address and port number of the remote server to which the client instance
		/// is currently connected.
		/// </summary>
		public EndPoint RemoteEndPoint {
			get {
				lock (m_instanceLock) {
					if (m_session == null)
						throw new InvalidOperationException("Not connected to the server.");
					return m_session.RemoteEndPoint;
				}
			}
		}

		/// <summary>
		/// Returns the host name of the remote server.
		/// </summary>
		public string Host {
			get { return m_host; }
		}

		/// <summary>
		/// Returns the port on the remote SSH server to which the client is connected.
		/// </summary>
		public int Port {
			get { return m_port; }
		}

		/// <summary>
		/// Returns the account that has been authenticated on the SSH server. This is the one that
		/// can be effective (resolved on the server side) accounts.
		/// </summary>
		public string Account {
			get { return m_account; }
		}

		/// <summary>
		/// Enables detailed tracing of data packets sent and received over SSH.
		/// </summary>
		public bool PacketTracing {
			get { return m_packetTracing; }
			set { m_packetTracing = value; }
		}

		/// <summary>
		/// Gets or sets the preferred MAC algorithm.
		/// </summary>
		public SshMacAlgorithm PreferredMac {
			get { return m_shellSettings.PreferredMac; }
			set { m_shellSettings.PreferredMac = value; }
		}

		/// <summary>
		/// Gets or sets the preferred encryption algorithm.
		/// </summary>
		public SshEncryptionAlgorithm PreferredEncryption {
			get { return m_shellSettings.PreferredEncryption; }
			set { m_shellSettings.PreferredEncryption = value; }
		}

		/// <summary>
		/// Gets or sets the preferred mode used by encryption algorithm.
		/// </summary>
		public SshEncryptionMode PreferredEncryptionMode {
			get { return m_shellSettings.PreferredEncryptionMode; }
			set { m_shellSettings.PreferredEncryptionMode = value; }
		}

		/// <summary>
		/// Gets or sets the preferred authentication method.
		/// </summary>
		public SshAuthenticationMethod PreferredAuthentication {
			get { return m_shellSettings.PreferredAuthentication; }
			set { m_shellSettings.PreferredAuthentication = value; }
		}

		/// <summary>
		/// Gets or sets the preferred key exchange algorithm.
		/// </summary>
		public SshKeyExchangeAlgorithm PreferredKeyExchange {
			get { return m_shellSettings.PreferredKeyExchange; }
			set { m_shellSettings.PreferredKeyExchange = value; }
		}

		/// <summary>
		/// Gets or sets the preferred host key algorithm.
		/// </summary>
		public SshHostKeyAlgorithm PreferredPublicKey {
			get { return m_shellSettings.PreferredPublicKey; }
			set { m_shellSettings.PreferredPublicKey = value; }
		}

		public bool UsingDhe {
			get { return m_shellSettings.EnableDhe; }
			set { m_shellSettings.EnableDhe = value; }
		}


		#region Implementation

		#region Sending and receiving

		public void KeepAlive() {
			m_session.Send(new SshIgnoreMessage(null), true);
		}

		#endregion

		#endregion
	}

}
