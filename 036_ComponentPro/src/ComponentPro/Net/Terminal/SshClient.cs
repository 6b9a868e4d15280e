using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using ComponentPro.Diagnostics;
using ComponentPro.Net;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// A client side implementation of Secure Shell (SSH) protocol.
	/// </summary>
	public partial class SshClient : IDisposable, IShellConnection,
#if TERMINAL_V63
		ITerminalShellFactory,
#endif
		ISecureShellClient, IAsyncOperation
	{
#pragma warning disable

		/// <summary>
		/// The default Secure Shell port.
		/// </summary>
		public const int DefaultPort = 22;

		internal const string ClassName = "Ssh";

		private SecureShellConfig _config;
		private ProxyBase _proxy;
		private bool _disposed;
		private bool _connecting;
		private bool _authSucceeded;
		private SecureShellConnection _connection;
		private TerminalTransport _connectedSslStream;
		private bool _ownsConnection;
		private string _serverName;
		private int _serverPort;
		private string _userName;
		internal AsyncOperation _asyncOperation;

		private int _uniqueId;
		private static int _uniqueIdCounter;

		private Encoding _encoding = EncodingTools.DefaultEncoding;
		private int _timeout = 60000;
		private object _syncRoot = new object();

		#region Helpers

		private void CheckConnected()
		{
			if( _disposed)
				throw new ObjectDisposedException( ClassName );
			if( _connection == null)
				throw new InvalidOperationException( "Not connected to the server.");
		}

		private void CheckAuthenticated()
		{
			CheckConnected();

			if( !_authSucceeded)
				throw new InvalidOperationException( "Not authenticated to the server.");
		}

		private void ShutDownConnection( bool gracefully)
		{
			// Only a connection this client opened is closed. A connection taken over through
			// ReuseConnection belongs to someone else and is just dropped from the state.
			if( _ownsConnection)
			{
				try
				{
					SecureShellConnection connection = _connection;
					if( connection != null)
					{
						if( gracefully)
							connection.Disconnect();
						connection.Dispose();
					}
				}
				catch( Exception exc)
				{
					// Shutdown errors are logged and swallowed, so cleanup never masks the
					// exception that triggered it.
					Trace( TraceEventType.Error, TraceEventCode.SecureShell, "Error while shutting down the SSH session: {0}", exc);
				}
			}

			// reset open connection:
			ResetState();
		}

		private Exception NormalizeException( ProxySocketException ex)
		{
			// Logs first, and may throw instead of returning if the client was disposed
			// mid-operation.
			NormalizeException( (Exception) ex);

			SecureShellExceptionStatus status;
			// Only timeout and connection errors keep a specific status; every other proxy status
			// maps to Unknown.
			switch( ex.Status)
			{
				case ComponentPro.Net.ProxySocketExceptionStatus.Timeout: status = SecureShellExceptionStatus.Timeout; break;
				case ComponentPro.Net.ProxySocketExceptionStatus.ConnectionFailed  : status = SecureShellExceptionStatus.ConnectionError; break;
				default                                     : status = SecureShellExceptionStatus.Unknown; break;
			}

			return new SecureShellException( ex.Message, ex, status);
		}

		private Exception NormalizeException( SocketException ex)
		{
			NormalizeException( (Exception) ex);
			
			// A socket error means the transport is unusable, so the session is dropped without a
			// graceful disconnect.
			ShutDownConnection( false);

			return new SecureShellException( SocketErrors.GetMessage( ex), ex);
		}

		private void NormalizeException( Exception ex)
		{
			Trace( TraceEventType.Error, TraceEventCode.SecureShell, ex.ToString());
			// When Dispose ran during the operation, the failure is rewrapped as a
			// SecureShellException that names the disposal. ObjectDisposedException passes through
			// unchanged.
			if( _disposed && !(ex is ObjectDisposedException))
				throw new SecureShellException( "Ssh object was disposed while an operation was in progress.", ex);
		}

		/// <summary>
		/// Clears every per-session field together under the lock, so readers never see a
		/// half-reset state.
		/// </summary>
		private void ResetState()
		{
			lock( _syncRoot)
			{
				_connection = null;
				_connectedSslStream = null;
				_ownsConnection = false;

				_connecting = false;
				_authSucceeded = false;

				_serverName = null;
				_serverPort = 0;
				_userName = null;
			}
		}

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public SshClient()
		{
			ComponentPro.Licensing.Ssh.UltimateLicenseManager.CheckLicense();
			TerminalResources.Init();
			_config = new SecureShellConfig();
			// Ids are shared across all instances and increment atomically. The first client gets
			// 1 and the next gets 2, even when created on different threads.
			_uniqueId = Interlocked.Increment( ref _uniqueIdCounter);

			ResetState();
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		~SshClient()
		{
			Dispose( false);
		}

		#endregion
		#region Methods

		// Validates the server name and port.
		internal static void InitStaticProperties( ref string serverName, int serverPort)
		{
			if( serverName == null)
				throw new ArgumentNullException( "serverName");
			// The trimmed name is written back through ref, so callers connect with the same
			// string that was validated.
			serverName = serverName.Trim();
			if( serverName.Length == 0)
				throw new ArgumentException( "Argument cannot be empty.", "serverName");
			if( !ProxySocketStream.IsHostnameString( serverName))
				throw new ArgumentException( "Hostname is invalid.", "serverName");
			// TCP port range; 0 and 65536 are both rejected.
			if( serverPort < 1 || serverPort > 65535)
				throw new ArgumentOutOfRangeException( "serverPort", serverPort, string.Format( "Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, 65535));
		}

		// Performs the main connect logic.
		internal void ConnectCore( string serverName, int serverPort, SecureShellConfig serverConfig)
		{
			InitStaticProperties( ref serverName, serverPort);
			ConnectCoreCore( serverName, serverPort, serverConfig, _asyncOperation);
		}

		// Performs the main connect logic.
		internal void ConnectCoreCore( string serverName, int serverPort, SecureShellConfig serverConfig, AsyncOperation asyncOperation)
		{
			lock( _syncRoot)
			{
				// The flag is tested and set under the lock, so two concurrent Connect calls
				// cannot both pass. The second gets an InvalidOperationException.
				if( _connecting)
					throw new InvalidOperationException( "Already connecting to the server.");
				if( _connection != null)
					throw new InvalidOperationException( "Already connected to the server.");
				_connecting = true;
			}
			try
			{
				ProxyBase proxy = _proxy;
				// With no proxy configured, a default WebProxyEx is used for this attempt only.
				// The _proxy field is left null.
				if( proxy == null)
					proxy = new WebProxyEx();
				// A null config falls back to the client's own Config.
				if( serverConfig == null)
					serverConfig = _config;

				// The log reads "NONE" when no proxy was set explicitly, even though a default one
				// is used.
				string proxyInfo = _proxy != null ? _proxy.ToString() : "NONE";
				Trace( TraceEventType.Information, TraceEventCode.SecureShell, "Connecting to {0}:{1} through proxy {4} [{2} v{3} (Evaluation Version)].",
					serverName, serverPort, "UltimateSsh", GetType().Assembly.GetName().Version, proxyInfo);

				TerminalTransport stream = proxy.CreateTransport();
				// The transport is stored before the blocking Connect. This lets DisconnectCore
				// find it and abort a connect that is still in progress.
				_connectedSslStream = stream;
				stream.Timeout = _timeout;
				stream.Connect( serverName, serverPort);

				SecureShellConnection connection = new SecureShellConnection( stream);
				connection.AsyncOperation = _asyncOperation;
				connection.Banner += new EventHandler<BannerEventArgs>( OnBanner);
				connection.HostKeyVerifying += new EventHandler<HostKeyVerifyingEventArgs>( OnHostKeyVerifying);
				connection.KeyboardInteractiveAuthentication += new KeyboardInteractiveAuthenticationEventHandler( OnKeyboardInteractiveAuthentication);
				connection.PasswordChangeRequest += new EventHandler<PasswordChangeRequestEventArgs>( OnPasswordChangeRequest);
				connection.Timeout = _timeout;
				connection.Parameters = serverConfig;
				connection.Encoding = _encoding;

				connection.Negotiate();

				// The connection is published only after Negotiate succeeds. A failed handshake
				// therefore leaves _connection null, and ownership is never claimed.
				_connection = connection;
				_ownsConnection = true;
				_serverName = serverName;
				_serverPort = serverPort;

				Trace( TraceEventType.Information, TraceEventCode.SecureShell, "Server: {0}", connection.ServerIdentification);
				Trace( TraceEventType.Information, TraceEventCode.SecureShell, "Hostkey: {0}", connection.Fingerprint);
			}
			catch( ProxySocketException exc)
			{
				throw NormalizeException( exc);
			}
			catch( SocketException exc)
			{
				throw NormalizeException( exc);
			}
			catch( Exception exc)
			{
				// Any other failure tears down the partial session without a graceful disconnect.
				// NormalizeException may then replace the error if the client was disposed
				// meanwhile. "throw;" keeps the original stack trace.
				ShutDownConnection( false);
				NormalizeException( exc);
				throw;
			}
			finally
			{
				// Always cleared, success or failure, so a later Connect is not blocked by a stale
				// flag.
				lock( _syncRoot)
					_connecting = false;
			}
		}

		// Performs the main disconnect logic.
		internal void DisconnectCore( AsyncOperation asyncOperation)
		{
			lock( _syncRoot)
			{
				// While a connect is still running, the transport is closed first. This unblocks
				// the pending Connect or Negotiate on the other thread.
				if( _connecting)
				{
					if( _connectedSslStream != null)
						_connectedSslStream.Disconnect();
				}
				ShutDownConnection( true);
			}
		}

		// Performs the autentication.
		internal void AuthenticateCore( string userName, string password, SecureShellPrivateKey privateKey, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncOperation asyncOperation)
		{
			lock( _syncRoot)
			{
				CheckConnected();
				if( _connection == null )
					throw new InvalidOperationException( "Not connected to the server.");
				if( _authSucceeded)
					throw new InvalidOperationException( "Already authenticated to the server.");
				try
				{
					_connection.Authenticate( userName, password, privateKey, false, keyboardInteractiveAuthenticationHandler, asyncOperation);

					// The user name is taken from the connection rather than from the argument.
					_userName = _connection.UserName;
					_authSucceeded = true;
				}
				catch( SocketException exc)
				{
					throw NormalizeException( exc);
				}
				catch( Exception exc)
				{
					// A failed login closes the session entirely, so the caller must connect again
					// before retrying.
					ShutDownConnection( false);
					NormalizeException( exc);
					throw;
				}
			}
		}

		// Performs the autentication.
#if TERMINAL_GSSAPI
		internal void AuthenticateCore( GssApiAuthenticationSettings gssApiAuthenticationSettings, AsyncOperation asyncOperation)
		{
			lock( _syncRoot)
			{
				CheckConnected();
				if( _connection == null )
					throw new InvalidOperationException( "Not connected to the server.");
				if( _authSucceeded)
					throw new InvalidOperationException( "Already authenticated to the server.");
				try
				{
					// Works on a clone, so filling in TargetName never changes the caller's
					// settings object.
					gssApiAuthenticationSettings = gssApiAuthenticationSettings.Clone();
					if( gssApiAuthenticationSettings.TargetName == null)
					{
						// Without an explicit target, the name of the connected server is used. A
						// reused connection supplies that name from its own ServerName.
						if( _serverName == null)
							throw new InvalidOperationException( "Target host name needs to be specified for GSSAPI authentication.");
						gssApiAuthenticationSettings.TargetName = _serverName;
					}
					_connection.Authenticate( gssApiAuthenticationSettings);

					_userName = _connection.UserName;
					_authSucceeded = true;
				}
				catch( SocketException exc)
				{
					throw NormalizeException( exc);
				}
				catch( Exception exc)
				{
					ShutDownConnection( false);
					NormalizeException( exc);
					throw;
				}
			}
		}
#endif

		// Detects connection error.
		private SocketException GetLastSocketException()
		{
			SecureShellConnection sshConnection = _connection;
			CheckConnected();

			TerminalTransport terminalTransport = sshConnection.Socket as TerminalTransport;
			ProxySocketStream proxySocketStream = terminalTransport as ProxySocketStream;
			if (proxySocketStream == null)
				return terminalTransport != null && terminalTransport.GetState() != ProxyState.DoneOk ? new SocketException((int)SocketError.ConnectionReset) : null;
			
			Socket socket = proxySocketStream.Socket;
			// No socket to probe; treat it as no error.
			if( socket == null)
				return null;
				
			// Probes the live socket with a zero-byte send in the mode it is in: the SSH reader thread
			// reads it meanwhile (in non-blocking mode a read with no data failed and ended the connection).
			// WouldBlock means the connection is still up. Any other socket error means it is gone, and the
			// session is torn down.
			try
			{
				socket.Send( new byte[1], 0, SocketFlags.None);
			}
			catch( SocketException exc)
			{
				int nativeErrorCode = exc.NativeErrorCode;
				if(nativeErrorCode != (int)SocketError.WouldBlock)
				{
					ShutDownConnection(false);
					return exc;
				}
			}
			return null;
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose( true);
			GC.SuppressFinalize( this);
		}

		/// <summary>
		/// Releases the resources used by this instance.
		/// </summary>
		protected virtual void Dispose( bool disposing)
		{
			// The flag is set first, so operations still running on other threads see it when they
			// fail and report disposal.
			_disposed = true;
			// From the finalizer (disposing false), the connection object is not touched, because
			// it may already have been finalized.
			if( disposing && _ownsConnection)
			{
				SecureShellConnection connection = _connection;
				if( connection != null)
					connection.Dispose();
			}
			ResetState();
		}

		/// <summary>
		/// Connects to the server on the default port.
		/// </summary>
		public void Connect( string serverName)
		{
			ConnectCore( serverName, DefaultPort, null);
		}

		/// <summary>
		/// Connects to the server on the given port.
		/// </summary>
		public void Connect( string serverName, int serverPort)
		{
			ConnectCore( serverName, serverPort, null);
		}

		/// <summary>
		/// Disconnects from the server.
		/// </summary>
		public void Disconnect()
		{
			DisconnectCore( _asyncOperation);
		}

		/// <summary>
		/// Authenticates using the given password.
		/// </summary>
		public void Authenticate( string userName, string password)
		{
			if( password == null)
				throw new ArgumentNullException( "password");

			AuthenticateCore( userName, password, null, null, _asyncOperation);
		}

		/// <summary>
		/// Authenticates using keyboard-interactive authentication.
		/// </summary>
		public void Authenticate( string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
		{
			// The cast picks the password and keyboard-interactive overload, with no password.
			Authenticate( userName, (string) null, keyboardInteractiveAuthenticationHandler);
		}

		/// <summary>
		/// Authenticates using the given password and keyboard-interactive authentication.
		/// </summary>
		public void Authenticate( string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
		{
			if( userName == null)
				throw new ArgumentNullException( "userName");
			if( userName.Length == 0)
				throw new ArgumentException( "Argument cannot be empty.", "userName");
			if( keyboardInteractiveAuthenticationHandler == null)
				throw new ArgumentNullException( "keyboardInteractiveAuthenticationHandler");

			AuthenticateCore( userName, password, null, keyboardInteractiveAuthenticationHandler, _asyncOperation);
		}

		/// <summary>
		/// Authenticates using the given private key.
		/// </summary>
		public void Authenticate( string userName, SecureShellPrivateKey privateKey)
		{
			if( privateKey == null)
				throw new ArgumentNullException( "privateKey");

			AuthenticateCore( userName, null, privateKey, null, _asyncOperation);
		}

		/// <summary>
		/// Authenticates using the given password and/or private key.
		/// </summary>
		public void Authenticate( string userName, string password, SecureShellPrivateKey privateKey)
		{
			if( userName == null)
				throw new ArgumentNullException( "userName");
			if( userName.Length == 0)
				throw new ArgumentException( "Argument cannot be empty.", "userName");
			// At least one credential is required; both may be given.
			if( password == null && privateKey == null)
				throw new ArgumentException( "Either private key or password must be specified.");

			AuthenticateCore( userName, password, privateKey, null, _asyncOperation);
		}

#if TERMINAL_GSSAPI
		/// <summary>
		/// Authenticates using GSSAPI authentication.
		/// </summary>
		public void Authenticate( GssApiAuthenticationSettings gssApiAuthenticationSettings)
		{
			if( gssApiAuthenticationSettings == null)
				throw new ArgumentNullException( "gssApiAuthenticationSettings");

			AuthenticateCore( gssApiAuthenticationSettings, _asyncOperation);
		}
#endif

		/// <summary>
		/// Reuses an already authenticated connection.
		/// </summary>
		public void ReuseConnection( SecureShellConnection connection)
		{
			if( connection == null)
				throw new ArgumentNullException( "connection");
			if( !connection.IsAuthenticated)
				throw new InvalidOperationException( "Not authenticated to the server.");

			ReuseConnectionInternal( connection);
		}

		/// <summary>
		/// Reuses the authenticated connection of another client.
		/// </summary>
		public void ReuseConnection( ISecureShellClient sshClient)
		{
			if( sshClient == null)
				throw new ArgumentNullException( "sshClient");
			if( !sshClient.Connection.IsAuthenticated)
				throw new InvalidOperationException( "Not authenticated to the server.");

			ReuseConnectionInternal( sshClient.Connection);
		}

		// Takes over an authenticated connection without owning it.
		private void ReuseConnectionInternal( SecureShellConnection connection)
		{
			lock( _syncRoot)
			{
				if( _disposed)
					throw new ObjectDisposedException( ClassName);
				// A client that is connected or mid-connect cannot take over another connection.
				if( _connecting || _connection != null)
					throw new InvalidOperationException( "Already connected to the server.");

				_connection = connection;
				// The client is marked as not owning the connection. Disconnect and Dispose then
				// leave it open for its real owner, while shells can still be created because it
				// is already authenticated.
				_ownsConnection = false;
				_authSucceeded = true;
				_serverName = connection.ServerName;
				_serverPort = connection.ServerPort;
				_userName = connection.UserName;
			}
		}

		/// <summary>
		/// Sends a keep-alive message to the server.
		/// </summary>
		public void KeepAlive()
		{
			KeepAliveCore( _asyncOperation);
		}

		// Performs the keep-alive logic.
		private void KeepAliveCore( AsyncOperation asyncOperation)
		{
			// The connection is captured under the lock, and the network round trip runs outside
			// it. A slow keep-alive therefore does not block other members that take the lock.
			SecureShellConnection connection;
			lock( _syncRoot)
			{
				CheckConnected();
				connection = _connection;
			}
			if( connection != null)
				connection.KeepAlive();
		}

		/// <summary>
		/// Changes the user's password.
		/// </summary>
		public SecureShellChangePasswordResult ChangePassword( string userName, string oldPassword, string newPassword)
		{
			CheckConnected();
			return _connection.ChangePassword( userName, oldPassword, newPassword);
		}

		// Opens a session that executes the given command.
		private TerminalShell CreateShellCore( string command)
		{
			try
			{
				CheckAuthenticated();
				SecureShellChannel channel = _connection.OpenSession();
				channel.RequestExec( command);
				// Exec sessions get the client's encoding; interactive shells created below are
				// not given one here.
				SshTerminalShell shell = new SshTerminalShell( this, channel, ShellChannelOptions.RemoteExecute);
				shell.Timeout = _timeout;
				shell.Encoding = _encoding;
				return shell;
			}
			catch( SocketException exc)
			{
				throw NormalizeException( exc);
			}
			catch( Exception exc)
			{
				NormalizeException( exc);
				throw;
			}
		}

		/// <summary>
		/// Creates a shell that executes the given command.
		/// </summary>
		public TerminalShell CreateShell( string command)
		{
			if( command == null)
				throw new ArgumentNullException( "command");
			if( command.Length == 0)
				throw new ArgumentException( "Argument cannot be empty.", "command");

			return CreateShellCore( command);
		}

		/// <summary>
		/// Creates an interactive shell.
		/// </summary>
		public TerminalShell CreateShell( bool autoProcessing)
		{
			return CreateShellCore( autoProcessing);
		}

		// Opens an interactive shell session.
		private TerminalShell CreateShellCore( bool autoProcessing)
		{
			try
			{
				CheckAuthenticated();
				SecureShellChannel channel = _connection.OpenSession();
				ShellChannelOptions flags = ShellChannelOptions.Shell | ShellChannelOptions.AwaitingPrompt;
				// Without auto-processing, the caller drives the session, so a vt100
				// pseudo-terminal of 80 columns by 25 rows is requested before the shell starts.
				if( !autoProcessing)
				{
					flags |= ShellChannelOptions.Terminal;
					channel.RequestPseudoTerminal( "vt100", 80, 25);
				}
				channel.RequestShell();
				SshTerminalShell shell = new SshTerminalShell( this, channel, flags);
				shell.Timeout = _timeout;
				// Auto-processing shells start reading immediately after creation.
				if( autoProcessing)
					shell.DetectShell();
				return shell;
			}
			catch( SocketException exc)
			{
				throw NormalizeException( exc);
			}
			catch( Exception exc)
			{
				NormalizeException( exc);
				throw;
			}
		}

		/// <summary>
		/// Returns a string that describes this instance.
		/// </summary>
		public override string ToString()
		{
			return string.Format( "{0} - UniqueId: {1}", ClassName, UniqueId);
		}

#if TERMINAL_V63
		ITerminalSession ITerminalShellFactory.CreateTerminalShell( TerminalOptions options, int columns, int rows)
		{
			try
			{
				CheckAuthenticated();
				SecureShellChannel channel = _connection.OpenSession();
				// Terminal type and size come from the caller's options. The pseudo-terminal must
				// be requested before the shell request.
				channel.RequestPseudoTerminal( options.TerminalType, columns, rows);
				channel.RequestShell();
				return new SshTerminalSession( this, channel, ShellFlags.Shell | ShellFlags.PseudoTerminal | ShellFlags.Interactive, options);
			}
			catch( SocketException exc)
			{
				throw NormalizeException( exc);
			}
			catch( Exception exc)
			{
				NormalizeException( exc);
				throw;
			}
		}

#endif
		#endregion
		#region Async Methods

		AsyncOperation IAsyncOperation.AsyncOperation
		{
			get { return _asyncOperation; }
			// The new value is pushed to a live connection as well as stored, so later operations
			// on that connection use it.
			set { if( _connection != null) _connection.AsyncOperation = value; _asyncOperation = value; }
		}

		private enum AsyncMethodId
		{
			ChangePassword = 0,
			Authenticate,
			AuthenticateGss,
			ConnectWithServerName,
			DisconnectCompleted,
			ReuseConnection,
			KeepAlive,
			CreateShell,
			CreateExecuteShell,
		}

		/// <summary>
		/// The async wrappers pass these ids as plain numbers (0 to 8), so the numbers must follow
		/// the enum order. Reordering or inserting members breaks every wrapper. Authenticate
		/// expects args as user name, password, private key, then keyboard-interactive handler,
		/// with unused slots null.
		/// </summary>
		private static object AsyncMethodDispatcher( object sender, AsyncOperation asyncOperationToUse, int methodId, params object[] args)
		{
			SshClient client = (SshClient)sender;
			switch( (AsyncMethodId)methodId)
			{
				case AsyncMethodId.ChangePassword          : return client.ChangePassword( (string) args[0], (string) args[1], (string) args[2]);
				case AsyncMethodId.Authenticate            : client.AuthenticateCore( (string) args[0], (string) args[1], (SecureShellPrivateKey) args[2], (KeyboardInteractiveAuthenticationEventHandler) args[3], asyncOperationToUse); return null;
#if TERMINAL_GSSAPI
				case AsyncMethodId.AuthenticateGss         : client.AuthenticateCore( (GssApiAuthenticationSettings) args[0], asyncOperationToUse); return null;
#endif
				case AsyncMethodId.ConnectWithServerName   : client.ConnectCoreCore( (string) args[0], (int) args[1], null, asyncOperationToUse); return null;
				case AsyncMethodId.DisconnectCompleted     : client.DisconnectCore( asyncOperationToUse); return null;
				case AsyncMethodId.ReuseConnection         : client.ReuseConnectionInternal( (SecureShellConnection) args[0]); return null;
				case AsyncMethodId.KeepAlive               : client.KeepAliveCore( asyncOperationToUse); return null;
				case AsyncMethodId.CreateShell             : return client.CreateShellCore( (bool) args[0]);
				case AsyncMethodId.CreateExecuteShell      : return client.CreateShellCore( (string) args[0]);
				default: throw new ArgumentException( string.Format( "Unexpected async method id: {0} of {1}.", methodId, "SshClient"));
			}
		}

		/// <summary>Occurs after a ChangePasswordAsync operation completes.</summary>
		[Description( "Occurs after a ChangePasswordAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> ChangePasswordCompleted;
		/// <summary>Raises the <see cref='ChangePasswordCompleted'/> event.</summary>
		protected virtual void OnChangePasswordCompleted( object sender, ExtendedAsyncCompletedEventArgs<SecureShellChangePasswordResult> e)
		{
			if( ChangePasswordCompleted != null)
				ChangePasswordCompleted( sender, e);
		}

		/// <summary>Asynchronously changes the user's password.</summary>
		public Task<SecureShellChangePasswordResult> ChangePasswordAsync( string userName, string oldPassword, string newPassword, ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> callback, object userState = null)
		{
			// 0 is ChangePassword; the result of the task is the change-password outcome.
			return TaskFactory.RunAsyncOperation<SecureShellChangePasswordResult>( this, callback, userState, AsyncMethodDispatcher, 0, new object[] { userName, oldPassword, newPassword });
		}
		/// <summary>Asynchronously changes the user's password.</summary>
		public Task<SecureShellChangePasswordResult> ChangePasswordAsync( string userName, string oldPassword, string newPassword, object userState = null)
		{
			return ChangePasswordAsync( userName, oldPassword, newPassword, OnChangePasswordCompleted, userState);
		}

		/// <summary>Occurs after an AuthenticateAsync operation completes.</summary>
		[Description( "Occurs after a AuthenticateAsync operation completes.")]
		public event AsyncCompletedEventHandler AuthenticateCompleted;
		/// <summary>Raises the <see cref='AuthenticateCompleted'/> event.</summary>
		protected virtual void OnAuthenticateCompleted( object sender, AsyncCompletedEventArgs e)
		{
			if( AuthenticateCompleted != null)
				AuthenticateCompleted( sender, e);
		}

#if TERMINAL_GSSAPI
		/// <summary>Asynchronously authenticates using GSSAPI authentication.</summary>
		public Task AuthenticateAsync( GssApiAuthenticationSettings gssApiAuthenticationSettings, AsyncCompletedEventHandler callback, object userState = null)
		{
			if( gssApiAuthenticationSettings == null)
				throw new ArgumentNullException( "gssApiAuthenticationSettings");

			// 2 is AuthenticateGss. Arguments are checked before queuing, so a null value throws
			// on the calling thread and not in the task.
			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 2, new object[] { gssApiAuthenticationSettings });
		}
#endif
#if TERMINAL_GSSAPI
		/// <summary>Asynchronously authenticates using GSSAPI authentication.</summary>
		public Task AuthenticateAsync( GssApiAuthenticationSettings gssApiAuthenticationSettings, object userState = null)
		{
			return AuthenticateAsync( gssApiAuthenticationSettings, OnAuthenticateCompleted, userState);
		}
#endif
		/// <summary>Asynchronously authenticates using the given password and keyboard-interactive authentication.</summary>
		public Task AuthenticateAsync( string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState = null)
		{
			if( userName == null)
				throw new ArgumentNullException( "userName");
			if( userName.Length == 0)
				throw new ArgumentException( "Argument cannot be empty.", "userName");
			if( keyboardInteractiveAuthenticationHandler == null)
				throw new ArgumentNullException( "keyboardInteractiveAuthenticationHandler");

			// 1 is Authenticate. The private key slot is null for keyboard-interactive login.
			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 1, new object[] { userName, password, null, keyboardInteractiveAuthenticationHandler });
		}
		/// <summary>Asynchronously authenticates using the given password and keyboard-interactive authentication.</summary>
		public Task AuthenticateAsync( string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState = null)
		{
			return AuthenticateAsync( userName, password, keyboardInteractiveAuthenticationHandler, OnAuthenticateCompleted, userState);
		}

		/// <summary>Asynchronously authenticates using keyboard-interactive authentication.</summary>
		public Task AuthenticateAsync( string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState = null)
		{
			return AuthenticateAsync( userName, (string) null, keyboardInteractiveAuthenticationHandler, callback, userState);
		}
		/// <summary>Asynchronously authenticates using keyboard-interactive authentication.</summary>
		public Task AuthenticateAsync( string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState = null)
		{
			return AuthenticateAsync( userName, keyboardInteractiveAuthenticationHandler, OnAuthenticateCompleted, userState);
		}
		/// <summary>Asynchronously authenticates using the given password and/or private key.</summary>
		public Task AuthenticateAsync( string userName, string password, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState = null)
		{
			if( userName == null)
				throw new ArgumentNullException( "userName");
			if( userName.Length == 0)
				throw new ArgumentException( "Argument cannot be empty.", "userName");
			if( password == null && privateKey == null)
				throw new ArgumentException( "Either private key or password must be specified.");

			// Same Authenticate id. The handler slot is null, so no keyboard-interactive handler
			// is passed.
			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 1, new object[] { userName, password, privateKey, null });
		}
		/// <summary>Asynchronously authenticates using the given password and/or private key.</summary>
		public Task AuthenticateAsync( string userName, string password, SecureShellPrivateKey privateKey, object userState = null)
		{
			return AuthenticateAsync( userName, password, privateKey, OnAuthenticateCompleted, userState);
		}

		/// <summary>Asynchronously authenticates using the given private key.</summary>
		public Task AuthenticateAsync( string userName, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState = null)
		{
			if( privateKey == null)
				throw new ArgumentNullException( "privateKey");

			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 1, new object[] { userName, null, privateKey, null });
		}
		/// <summary>Asynchronously authenticates using the given private key.</summary>
		public Task AuthenticateAsync( string userName, SecureShellPrivateKey privateKey, object userState = null)
		{
			return AuthenticateAsync( userName, privateKey, OnAuthenticateCompleted, userState);
		}
		/// <summary>Asynchronously authenticates using the given password.</summary>
		public Task AuthenticateAsync( string userName, string password, AsyncCompletedEventHandler callback, object userState = null)
		{
			if( password == null)
				throw new ArgumentNullException( "password");

			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 1, new object[] { userName, password, null, null });
		}
		/// <summary>Asynchronously authenticates using the given password.</summary>
		public Task AuthenticateAsync( string userName, string password, object userState = null)
		{
			return AuthenticateAsync( userName, password, OnAuthenticateCompleted, userState);
		}

		/// <summary>Occurs after a ConnectAsync operation completes.</summary>
		[Description( "Occurs after a ConnectAsync operation completes.")]
		public event AsyncCompletedEventHandler ConnectCompleted;
		/// <summary>Raises the <see cref='ConnectCompleted'/> event.</summary>
		protected virtual void OnConnectCompleted( object sender, AsyncCompletedEventArgs e)
		{
			if( ConnectCompleted != null)
				ConnectCompleted( sender, e);
		}

		/// <summary>Asynchronously connects to the server on the default port.</summary>
		public Task ConnectAsync( string serverName, AsyncCompletedEventHandler callback, object userState = null)
		{
			return ConnectAsync( serverName, DefaultPort, callback, userState);
		}
		/// <summary>Asynchronously connects to the server on the default port.</summary>
		public Task ConnectAsync( string serverName, object userState = null)
		{
			return ConnectAsync( serverName, OnConnectCompleted, userState);
		}
		
		/// <summary>Asynchronously connects to the server on the given port.</summary>
		public Task ConnectAsync( string serverName, int serverPort, AsyncCompletedEventHandler callback, object userState = null)
		{
			InitStaticProperties( ref serverName, serverPort);

			// The server name and port are validated and trimmed on the calling thread. Bad input
			// throws immediately instead of failing the task. 3 is ConnectWithServerName.
			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 3, new object[] { serverName, serverPort });
		}
		/// <summary>Asynchronously connects to the server on the given port.</summary>
		public Task ConnectAsync( string serverName, int serverPort, object userState = null)
		{
			return ConnectAsync( serverName, serverPort, OnConnectCompleted, userState);
		}

		/// <summary>Occurs after a DisconnectAsync operation completes.</summary>
		[Description( "Occurs after a DisconnectAsync operation completes.")]
		public event AsyncCompletedEventHandler DisconnectCompleted;
		/// <summary>Raises the <see cref='DisconnectCompleted'/> event.</summary>
		protected virtual void OnDisconnectCompleted( object sender, AsyncCompletedEventArgs e)
		{
			if( DisconnectCompleted != null)
				DisconnectCompleted( sender, e);
		}

		/// <summary>Asynchronously disconnects from the server.</summary>
		public Task DisconnectAsync( AsyncCompletedEventHandler callback, object userState = null)
		{
			// 4 is DisconnectCompleted.
			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 4, new object[0]);
		}
		/// <summary>Asynchronously disconnects from the server.</summary>
		public Task DisconnectAsync( object userState = null)
		{
			return DisconnectAsync( OnDisconnectCompleted, userState);
		}

		/// <summary>Occurs after a KeepAliveAsync operation completes.</summary>
		[Description( "Occurs after a KeepAliveAsync operation completes.")]
		public event AsyncCompletedEventHandler KeepAliveCompleted;
		/// <summary>Raises the <see cref='KeepAliveCompleted'/> event.</summary>
		protected virtual void OnKeepAliveCompleted( object sender, AsyncCompletedEventArgs e)
		{
			if( KeepAliveCompleted != null)
				KeepAliveCompleted( sender, e);
		}

		/// <summary>Asynchronously sends a keep-alive message to the server.</summary>
		public Task KeepAliveAsync( AsyncCompletedEventHandler callback, object userState = null)
		{
			// 6 is KeepAlive.
			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 6, new object[0]);
		}
		/// <summary>Asynchronously sends a keep-alive message to the server.</summary>
		public Task KeepAliveAsync( object userState = null)
		{
			return KeepAliveAsync( OnKeepAliveCompleted, userState);
		}

		/// <summary>Occurs after a CreateShellAsync operation completes.</summary>
		[Description( "Occurs after a CreateShellAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<TerminalShell> CreateShellCompleted;
		/// <summary>Raises the <see cref='CreateShellCompleted'/> event.</summary>
		protected virtual void OnCreateShellCompleted( object sender, ExtendedAsyncCompletedEventArgs<TerminalShell> e)
		{
			if( CreateShellCompleted != null)
				CreateShellCompleted( sender, e);
		}

		/// <summary>Asynchronously creates an interactive shell.</summary>
		public Task<TerminalShell> CreateShellAsync( bool autoProcessing, ExtendedAsyncCompletedEventHandler<TerminalShell> callback, object userState = null)
		{
			// 7 is the interactive CreateShell.
			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 7, new object[] { autoProcessing });
		}
		/// <summary>Asynchronously creates an interactive shell.</summary>
		public Task<TerminalShell> CreateShellAsync( bool autoProcessing, object userState = null)
		{
			return CreateShellAsync( autoProcessing, OnCreateShellCompleted, userState);
		}

		/// <summary>Asynchronously creates a shell that executes the given command.</summary>
		public Task<TerminalShell> CreateShellAsync( string command, ExtendedAsyncCompletedEventHandler<TerminalShell> callback, object userState = null)
		{
			if( command == null)
				throw new ArgumentNullException( "command");
			if( command.Length == 0)
				throw new ArgumentException( "Argument cannot be empty.", "command");

			// 8 is CreateExecuteShell.
			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 8, new object[] { command });
		}
		/// <summary>Asynchronously creates a shell that executes the given command.</summary>
		public Task<TerminalShell> CreateShellAsync( string command, object userState = null)
		{
			return CreateShellAsync( command, OnCreateShellCompleted, userState);
		}

		/// <summary>Occurs after a ReuseConnectionAsync operation completes.</summary>
		[Description( "Occurs after a ReuseConnectionAsync operation completes.")]
		public event AsyncCompletedEventHandler ReuseConnectionCompleted;
		/// <summary>Raises the <see cref='ReuseConnectionCompleted'/> event.</summary>
		protected virtual void OnReuseConnectionCompleted( object sender, AsyncCompletedEventArgs e)
		{
			if( ReuseConnectionCompleted != null)
				ReuseConnectionCompleted( sender, e);
		}

		/// <summary>Asynchronously reuses an already authenticated connection.</summary>
		public Task ReuseConnectionAsync( SecureShellConnection connection, AsyncCompletedEventHandler callback, object userState = null)
		{
			if( connection == null)
				throw new ArgumentNullException( "connection");
			if( !connection.IsAuthenticated)
				throw new InvalidOperationException( "Not authenticated to the server.");

			// 5 is ReuseConnection. Authentication is checked now, when the call is made, not when
			// the task runs.
			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 5, new object[] { connection });
		}
		/// <summary>Asynchronously reuses an already authenticated connection.</summary>
		public Task ReuseConnectionAsync( SecureShellConnection connection, object userState = null)
		{
			return ReuseConnectionAsync( connection, OnReuseConnectionCompleted, userState);
		}

		/// <summary>Asynchronously reuses the authenticated connection of another client.</summary>
		public Task ReuseConnectionAsync( ISecureShellClient sshClient, AsyncCompletedEventHandler callback, object userState = null)
		{
			if( sshClient == null)
				throw new ArgumentNullException( "sshClient");
			if( !sshClient.Connection.IsAuthenticated)
				throw new InvalidOperationException( "Not authenticated to the server.");

			// The other client's connection is read at call time, so a later change on that client
			// does not affect this request.
			return TaskFactory.RunAsyncOperation( this, callback, userState, AsyncMethodDispatcher, 5, new object[] { sshClient.Connection });
		}
		/// <summary>Asynchronously reuses the authenticated connection of another client.</summary>
		public Task ReuseConnectionAsync( ISecureShellClient sshClient, object userState = null)
		{
			return ReuseConnectionAsync( sshClient, OnReuseConnectionCompleted, userState);
		}

		#endregion
		#region Events

		/// <summary>Occurs when a banner message is received from the server.</summary>
		[Description( "Occurs when a banner message is received from the server.")]
		public event EventHandler<BannerEventArgs> Banner;

		/// <summary>Raises the <see cref='Banner'/> event.</summary>
		protected virtual void OnBanner( object sender, BannerEventArgs e)
		{
			if (this.Banner != null)
				this.Banner( this, e);
		}

		/// <summary>Occurs when a fingerprint is received from the server and needs to be validated.</summary>
		[Description( "Occurs when a fingerprint is received from the server and needs to be validated.")]
		public event EventHandler<HostKeyVerifyingEventArgs> HostKeyVerifying;

		/// <summary>Raises the <see cref='HostKeyVerifying'/> event.</summary>
		protected virtual void OnHostKeyVerifying( object sender, HostKeyVerifyingEventArgs e)
		{
			if (this.HostKeyVerifying != null)
				this.HostKeyVerifying( this, e);
		}

		/// <summary>Occurs when an authentication request is received from the server that cannot be answered programatically.</summary>
		[Description( "Occurs when an authentication request is received from the server that cannot be answered programatically.")]
		public event KeyboardInteractiveAuthenticationEventHandler KeyboardInteractiveAuthentication;

		/// <summary>Raises the <see cref='KeyboardInteractiveAuthentication'/> event.</summary>
		protected virtual void OnKeyboardInteractiveAuthentication( object sender, KeyboardInteractiveAuthenticationEventArgs e)
		{
			// Copied to a local, so an unsubscribe on another thread between the check and the
			// call cannot leave a null delegate.
			KeyboardInteractiveAuthenticationEventHandler ev = KeyboardInteractiveAuthentication;
			if( ev != null)
				ev( this, e);
		}

		/// <summary>Occurs when user's password need to be changed.</summary>
		[Description( "Occurs when user's password need to be changed.")]
		public event EventHandler<PasswordChangeRequestEventArgs> PasswordChangeRequest;

		/// <summary>Raises the <see cref='PasswordChangeRequest'/> event.</summary>
		protected virtual void OnPasswordChangeRequest( object sender, PasswordChangeRequestEventArgs e)
		{
			if( this.PasswordChangeRequest != null)
				this.PasswordChangeRequest( this, e);
		}

		#endregion
		#region Trace Methods

		internal void Trace( TraceEventType type, TraceEventCode code, string message)
		{
			XTrace.Default.WriteLine( this, type, code.ToString(), message);
		}

		internal void Trace( TraceEventType type, TraceEventCode code, string format, params object[] args)
		{
			XTrace.Default.WriteLine( this, type, code.ToString(), format, args);
		}

		internal void Trace( TraceEventType type, TraceEventCode code, string message, byte[] data, int offset, int size)
		{
			XTrace.Default.WriteLine( this, type, code.ToString(), message, data, offset, size);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the proxy used to connect to the server.
		/// </summary>
		public WebProxyEx Proxy
		{
			get
			{
				lock( _syncRoot)
				{
					// Created on first read, so callers can configure the proxy in place. Once
					// created it is always used for Connect.
					if( _proxy == null)
						_proxy = new WebProxyEx();
					return _proxy as WebProxyEx;
				}
			}
			set
			{
				if( value == null)
					throw new ArgumentNullException( "value");
				lock( _syncRoot)
					_proxy = value;
			}
		}

		/// <summary>
		/// Gets the port of the server.
		/// </summary>
		public int ServerPort { get { return _serverPort; } }

		/// <summary>
		/// Gets the name of the authenticated user.
		/// </summary>
		public string UserName { get { return _userName; } }

		/// <summary>
		/// Gets the name of the server.
		/// </summary>
		public string ServerName { get { return _serverName; } }

		/// <summary>
		/// Gets the unique identifier of this instance.
		/// </summary>
		public int UniqueId { get { return _uniqueId; } internal set { _uniqueId = value; } }

		/// <summary>
		/// Gets a value indicating whether this instance has been disposed.
		/// </summary>
		public bool IsDisposed { get { return _disposed; } }

		/// <summary>
		/// Gets a value indicating whether this instance is connected to the server.
		/// </summary>
		public bool IsConnected { get { return _connection != null && GetLastSocketException() == null; } }

		/// <summary>
		/// Gets a value indicating whether this instance is authenticated to the server.
		/// </summary>
		public bool IsAuthenticated { get { return _authSucceeded; } }

		/// <summary>
		/// Gets or sets the text encoding.
		/// </summary>
		public Encoding Encoding
		{
			get { return _encoding; }
			set
			{
				if( value == null)
					throw new ArgumentNullException( "value");
				// Setting the same encoding again does nothing.
				if( _encoding == value)
					return;
				_encoding = value;
				// Applied to an open connection immediately, not only to the next one.
				SecureShellConnection connection = _connection;
				if( connection != null)
					connection.Encoding = value;
			}
		}

		/// <summary>
		/// Gets or sets the timeout in milliseconds; -1 means no timeout.
		/// </summary>
		public int Timeout
		{
			get
			{
				// int.MaxValue is reported as -1, the same as no timeout.
				if( _timeout == int.MaxValue)
					return -1;
				return _timeout;
			}
			set
			{
				if( value < -1)
					throw new ArgumentOutOfRangeException( "value", value, "Argument is out of range of valid values.");
				// Values below 1 (only 0 and -1 get here) mean no timeout. Values of 1 to 999 are
				// raised to 1000, so 250 becomes 1000 and 5000 stays 5000.
				if( value < 1)
					_timeout = -1;
				else if( value < 1000)
					_timeout = 1000;
				else
					_timeout = value;
			}
		}

		/// <summary>
		/// Gets the host key fingerprint of the server.
		/// </summary>
		public string HostKey
		{
			get
			{
				lock( _syncRoot)
				{
					if( _connection == null)
						throw new InvalidOperationException( "Not connected to the server.");
					return _connection.Fingerprint.ToString();
				}
			}
		}

		/// <summary>
		/// Gets or sets the underlying Secure Shell connection.
		/// </summary>
		public SecureShellConnection Connection
		{
			get
			{
				lock( _syncRoot)
				{
					if( _connection == null)
						throw new InvalidOperationException( "Not connected to the server.");
					return _connection;
				}
			}
			set
			{
				if( value == null)
					throw new ArgumentNullException( "value");
				if( !value.IsAuthenticated)
					throw new InvalidOperationException( "Not authenticated to the server.");
				// Setting the connection is the same as ReuseConnection: the client does not own
				// it, and the call fails if this client is already connected.
				ReuseConnection( value);
			}
		}

		/// <summary>
		/// Gets the local endpoint socket used to connect to the server.
		/// </summary>
		public EndPoint LocalEndPoint
		{
			get
			{
				lock( _syncRoot)
				{
					if( _connection == null)
						throw new InvalidOperationException( "Not connected to the server.");
					return ((TerminalTransport)_connection.Socket).LocalEndPoint;
				}
			}
		}

		/// <summary>
		/// Gets the remote endpoint socket used to connect to the server.
		/// </summary>
		public EndPoint RemoteEndPoint
		{
			get
			{
				lock( _syncRoot)
				{
					if( _connection == null)
						throw new InvalidOperationException( "Not connected to the server.");
					return ((TerminalTransport)_connection.Socket).RemoteEndPoint;
				}
			}
		}

		/// <summary>
		/// Gets or sets the Secure Shell (SHH) protocol config for this instance.
		/// </summary>
		public SecureShellConfig Config { get { return _config; } set { if (value == null) throw new ArgumentNullException( "value"); _config = value; } }
		/// <summary>
		/// Gets the Server Identification string received from the server.
		/// </summary>
		public string ServerId { get { return _connection.ServerIdentification; } }

		#endregion
#pragma warning restore
	}
}
