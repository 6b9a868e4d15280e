using System;
using System.ComponentModel;
using System.Windows.Forms;
using ComponentPro.Net;

namespace ComponentPro.Net.Terminal {
	// the control's async starter (TerminalControlModel.cs)
	using AsyncHelper = AsyncHelpers;
	public class SshTerminalControl : TerminalControl, ISecureShellClient {

		private SshClient m_sshClient;
		private bool m_autoCreated;

		#region Construction and finalization

		public SshTerminalControl() {
			m_sshClient = new SshClient();
			Initialize();
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (disposing) {
				m_sshClient.Dispose();
			}
		}

		#endregion

		#region ITerminal methods implementation

		protected internal override void OnStateChanged(object sender, ShellSessionStateChangedEventArgs e) {
			if (e.State == ShellSessionState.Inactive) {
				m_sshClient.Disconnect();
			}
			base.OnStateChanged(sender, e);
		}

		#endregion

		#region IActionsSite Members

		internal override AsyncOperation AsyncOperationContext {
			get { return m_sshClient.AsyncOperation; }
			set { m_sshClient.AsyncOperation = value; }
		}

		#endregion

		#region Public asynchronous methods and events

		// Actual implementations of families of async methods common to all objects implementing TerminalControl are
		//  inherited from the base class. We need to implement methods that cannot be implemented there, such as
		//  methods inherited from ISecureShellClient interface.

		private enum AsyncMethod {
			Authenticate, // Authenticate
			AuthenticateGssApi, // Authenticate (gssapi)
			Connect, // Connect
			Disconnect, // Disconnect
		}

		// HELPER
		private static object DispatchAsyncMethod(object target, AsyncOperation operation, int methodId, params object[] args) {
			SshTerminalControl control = (SshTerminalControl)target;
			switch ((AsyncMethod)methodId) {
				case AsyncMethod.Authenticate:
					control.AuthenticateAndAttach((string)args[0], (string)args[1], (SecureShellPrivateKey)args[2], (KeyboardInteractiveAuthenticationEventHandler)args[3], operation); return null;
#if TERMINAL_GSSAPI
				case AsyncMethod.AuthenticateGssApi:
					control.AuthenticateAndAttach((GssApiAuthenticationSettings)args[0], operation); return null;
#endif
				case AsyncMethod.Connect:
					control.m_sshClient.ConnectInternal((string)args[0], (int)args[1], null, operation); return null;
				case AsyncMethod.Disconnect:
					control.Disconnect(); return null;
				default:
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "SshTerminalControl"));
			}
		}

		public override System.Threading.Tasks.Task AttachAsync(IShellConnection connection, AsyncCompletedEventHandler callback, object userState = null) {
			if (connection == null) throw new ArgumentNullException("connection");
			SshClient sshClient = connection as SshClient;
			if (sshClient == null) throw new ArgumentException(string.Format("The connection object must be an instance of {0}.", "SshClient"), "connection");
			return base.AttachAsync(connection, callback, userState);
		}

		/// <summary>
		/// Occurs after a ChangePasswordAsync operation completes.
		/// </summary>
		[Category("Asynchronous Events"), Description("Occurs after a ChangePasswordAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> ChangePasswordCompleted;

		/// <summary>
		/// Sends a notification of completion of an asynchronous ChangePassword operation.
		/// </summary>
		/// <param name="sender"> An object representing the event sender.
		///		This parameter is normally set the object which raises the event. </param>
		/// <param name="e"> A <see cref="ExtendedAsyncCompletedEventArgs"/> that provides information describing the event. </param>
		protected virtual void OnChangePasswordCompleted(object sender, ExtendedAsyncCompletedEventArgs<SecureShellChangePasswordResult> e) {
			var handler = ChangePasswordCompleted;
			if (handler != null) handler(sender, e);
		}

		public System.Threading.Tasks.Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword, ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> callback, object userState = null) {
			return m_sshClient.ChangePasswordAsync(userName, oldPassword, newPassword, callback, userState);
		}

		public System.Threading.Tasks.Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword, object userState = null) {
			return ChangePasswordAsync(userName, oldPassword, newPassword, new ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>(OnChangePasswordCompleted), userState);
		}

		/// <summary>
		/// Occurs after a AuthenticateAsync operation completes.
		/// </summary>
		[Category("Asynchronous Events"), Description("Occurs after a AuthenticateAsync operation completes.")]
		public event AsyncCompletedEventHandler AuthenticateCompleted;

		/// <summary>
		/// Sends a notification of completion of an asynchronous Authenticate operation.
		/// </summary>
		/// <param name="sender"> An object representing the event sender.
		///		This parameter is normally set the object which raises the event. </param>
		/// <param name="e"> A <see cref="AsyncCompletedEventArgs"/> that provides information describing the event. </param>
		protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e) {
			var handler = AuthenticateCompleted;
			if (handler != null) handler(sender, e);
		}

#if TERMINAL_GSSAPI
		public System.Threading.Tasks.Task AuthenticateAsync(GssApiAuthenticationSettings gssApiAuthenticationSettings, AsyncCompletedEventHandler callback, object userState = null) {
			if (gssApiAuthenticationSettings == null) throw new ArgumentNullException("gssApiAuthenticationSettings");
			return AsyncHelper.Run(this, callback, userState, DispatchAsyncMethod, (int)AsyncMethod.AuthenticateGssApi, new object[] { gssApiAuthenticationSettings });
		}

		public System.Threading.Tasks.Task AuthenticateAsync(GssApiAuthenticationSettings gssApiAuthenticationSettings, object userState = null) {
			return AuthenticateAsync(gssApiAuthenticationSettings, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}
#endif

		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState = null) {
			if (userName == null) throw new ArgumentNullException("userName");
			if (userName.Length == 0) throw new ArgumentException("Argument cannot be empty.", "userName");
			if (keyboardInteractiveAuthenticationHandler == null) throw new ArgumentNullException("keyboardInteractiveAuthenticationHandler");
			return AsyncHelper.Run(this, callback, userState, DispatchAsyncMethod, (int)AsyncMethod.Authenticate, new object[] { userName, password, null, keyboardInteractiveAuthenticationHandler });
		}

		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState = null) {
			return AuthenticateAsync(userName, password, keyboardInteractiveAuthenticationHandler, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		public System.Threading.Tasks.Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState = null) {
			return AuthenticateAsync(userName, (string)null, keyboardInteractiveAuthenticationHandler, callback, userState);
		}

		public System.Threading.Tasks.Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState = null) {
			return AuthenticateAsync(userName, keyboardInteractiveAuthenticationHandler, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState = null) {
			if (userName == null) throw new ArgumentNullException("userName");
			if (userName.Length == 0) throw new ArgumentException("Argument cannot be empty.", "userName");
			if (password == null && privateKey == null) throw new ArgumentException("Either private key or password must be specified.");
			return AsyncHelper.Run(this, callback, userState, DispatchAsyncMethod, (int)AsyncMethod.Authenticate, new object[] { userName, password, privateKey, null });
		}

		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey, object userState = null) {
			return AuthenticateAsync(userName, password, privateKey, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		public System.Threading.Tasks.Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState = null) {
			if (privateKey == null) throw new ArgumentNullException("privateKey");
			return AsyncHelper.Run(this, callback, userState, DispatchAsyncMethod, (int)AsyncMethod.Authenticate, new object[] { userName, null, privateKey, null });
		}

		public System.Threading.Tasks.Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, object userState = null) {
			return AuthenticateAsync(userName, privateKey, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, AsyncCompletedEventHandler callback, object userState = null) {
			if (password == null) throw new ArgumentNullException("password");
			return AsyncHelper.Run(this, callback, userState, DispatchAsyncMethod, (int)AsyncMethod.Authenticate, new object[] { userName, password, null, null });
		}

		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, object userState = null) {
			return AuthenticateAsync(userName, password, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Occurs after a ConnectAsync operation completes.
		/// </summary>
		[Category("Asynchronous Events"), Description("Occurs after a ConnectAsync operation completes.")]
		public event AsyncCompletedEventHandler ConnectCompleted;

		/// <summary>
		/// Sends a notification of completion of an asynchronous Connect operation.
		/// </summary>
		/// <param name="sender"> An object representing the event sender.
		///		This parameter is normally set the object which raises the event. </param>
		/// <param name="e"> A <see cref="AsyncCompletedEventArgs"/> that provides information describing the event. </param>
		protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e) {
			var handler = ConnectCompleted;
			if (handler != null) handler(sender, e);
		}

		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, AsyncCompletedEventHandler callback, object userState = null) {
			SshClient.NormalizeServerName(ref serverName, serverPort);
			return AsyncHelper.Run(this, callback, userState, DispatchAsyncMethod, (int)AsyncMethod.Connect, new object[] { serverName, serverPort });
		}

		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, object userState = null) {
			return ConnectAsync(serverName, serverPort, new AsyncCompletedEventHandler(OnConnectCompleted), userState);
		}

		/// <summary>
		/// Occurs after a DisconnectAsync operation completes.
		/// </summary>
		[Category("Asynchronous Events"), Description("Occurs after a DisconnectAsync operation completes.")]
		public event AsyncCompletedEventHandler DisconnectCompleted;

		/// <summary>
		/// Sends a notification of completion of an asynchronous Disconnect operation.
		/// </summary>
		/// <param name="sender"> An object representing the event sender.
		///		This parameter is normally set the object which raises the event. </param>
		/// <param name="e"> A <see cref="AsyncCompletedEventArgs"/> that provides information describing the event. </param>
		protected virtual void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs e) {
			var handler = DisconnectCompleted;
			if (handler != null) handler(sender, e);
		}

		public System.Threading.Tasks.Task DisconnectAsync(AsyncCompletedEventHandler callback, object userState = null) {
			return AsyncHelper.Run(this, callback, userState, DispatchAsyncMethod, (int)AsyncMethod.Disconnect, new object[0]);
		}

		public System.Threading.Tasks.Task DisconnectAsync(object userState = null) {
			return DisconnectAsync(new AsyncCompletedEventHandler(OnDisconnectCompleted), userState);
		}

		/// <summary>
		/// Occurs after a KeepAliveAsync operation completes.
		/// </summary>
		[Category("Asynchronous Events"), Description("Occurs after a KeepAliveAsync operation completes.")]
		public event AsyncCompletedEventHandler KeepAliveCompleted;

		/// <summary>
		/// Sends a notification of completion of an asynchronous KeepAlive operation.
		/// </summary>
		/// <param name="sender"> An object representing the event sender.
		///		This parameter is normally set the object which raises the event. </param>
		/// <param name="e"> A <see cref="AsyncCompletedEventArgs"/> that provides information describing the event. </param>
		protected virtual void OnKeepAliveCompleted(object sender, AsyncCompletedEventArgs e) {
			var handler = KeepAliveCompleted;
			if (handler != null) handler(sender, e);
		}

		public System.Threading.Tasks.Task KeepAliveAsync(AsyncCompletedEventHandler callback, object userState = null) {
			return m_sshClient.KeepAliveAsync(callback, userState);
		}

		public System.Threading.Tasks.Task KeepAliveAsync(object userState = null) {
			return KeepAliveAsync(new AsyncCompletedEventHandler(OnKeepAliveCompleted), userState);
		}

		/// <summary>
		/// Occurs after a ReuseConnectionAsync operation completes.
		/// </summary>
		[Category("Asynchronous Events"), Description("Occurs after a ReuseConnectionAsync operation completes.")]
		public event AsyncCompletedEventHandler ReuseConnectionCompleted;

		/// <summary>
		/// Sends a notification of completion of an asynchronous ReuseConnection operation.
		/// </summary>
		/// <param name="sender"> An object representing the event sender.
		///		This parameter is normally set the object which raises the event. </param>
		/// <param name="e"> A <see cref="AsyncCompletedEventArgs"/> that provides information describing the event. </param>
		protected virtual void OnReuseConnectionCompleted(object sender, AsyncCompletedEventArgs e) {
			var handler = ReuseConnectionCompleted;
			if (handler != null) handler(sender, e);
		}

		public System.Threading.Tasks.Task ReuseConnectionAsync(SecureShellConnection connection, AsyncCompletedEventHandler callback, object userState = null) {
			return m_sshClient.ReuseConnectionAsync(connection, callback, userState);
		}

		public System.Threading.Tasks.Task ReuseConnectionAsync(SecureShellConnection connection, object userState = null) {
			return ReuseConnectionAsync(connection, new AsyncCompletedEventHandler(OnReuseConnectionCompleted), userState);
		}

		public System.Threading.Tasks.Task ReuseConnectionAsync(ISecureShellClient sshClient, AsyncCompletedEventHandler callback, object userState = null) {
			return m_sshClient.ReuseConnectionAsync(sshClient, callback, userState);
		}

		public System.Threading.Tasks.Task ReuseConnectionAsync(ISecureShellClient sshClient, object userState = null) {
			return ReuseConnectionAsync(sshClient, new AsyncCompletedEventHandler(OnReuseConnectionCompleted), userState);
		}



		#endregion

		#region Public events

		/// <summary>
		/// Occurs when a banner message is received from the server.
		/// </summary>
		[Category("Behavior"), Description("Occurs when a banner message is received from the server.")]
		public event EventHandler<BannerEventArgs> Banner {
			add { m_sshClient.Banner += value; }
			remove { m_sshClient.Banner -= value; }
		}

		/// <summary>
		/// Handles the Banner event of the underlying client.
		/// </summary>
		/// <param name="sender"> An object representing the event sender.
		///		This parameter is normally set the object which raises the event. </param>
		/// <param name="e"> A <see cref="BannerEventArgs"/> that provides information describing the event. </param>
		protected virtual void OnBanner(object sender, BannerEventArgs e) {
		}

		/// <summary>
		/// Occurs when a fingerprint is received from the server and needs to be validated.
		/// </summary>
		[Category("Behavior"), Description("Occurs when a fingerprint is received from the server and needs to be validated.")]
		public event EventHandler<HostKeyVerifyingEventArgs> HostKeyVerifying {
			add { m_sshClient.HostKeyVerifying += value; }
			remove { m_sshClient.HostKeyVerifying -= value; }
		}

		/// <summary>
		/// Handles the HostKeyVerifying event of the underlying client; the host key is accepted only by a
		/// <see cref="HostKeyVerifying"/> handler that sets <see cref="HostKeyVerifyingEventArgs.Accept"/>.
		/// </summary>
		/// <param name="sender"> An object representing the event sender.
		///		This parameter is normally set the object which raises the event. </param>
		/// <param name="e"> A <see cref="HostKeyVerifyingEventArgs"/> that provides information describing the event. </param>
		protected virtual void OnHostKeyVerifying(object sender, HostKeyVerifyingEventArgs e) {
		}

		/// <summary>
		/// Occurs when an authentication request is received from the server that cannot be answered programatically.
		/// </summary>
		[Category("Behavior"), Description("Occurs when an authentication request is received from the server that cannot be answered programatically.")]
		public event KeyboardInteractiveAuthenticationEventHandler KeyboardInteractiveAuthentication {
			add { m_sshClient.KeyboardInteractiveAuthentication += value; }
			remove { m_sshClient.KeyboardInteractiveAuthentication -= value; }
		}

		/// <summary>
		/// Handles the KeyboardInteractiveAuthentication event of the underlying client.
		/// </summary>
		/// <param name="sender"> An object representing the event sender.
		///		This parameter is normally set the object which raises the event. </param>
		/// <param name="e"> A <see cref="KeyboardInteractiveAuthenticationEventArgs"/> that provides information describing the event. </param>
		protected virtual void OnKeyboardInteractiveAuthentication(object sender, KeyboardInteractiveAuthenticationEventArgs e) {
		}

		/// <summary>
		/// Occurs when user's password need to be changed.
		/// </summary>
		[Category("Behavior"), Description("Occurs when user's password need to be changed.")]
		public event EventHandler<PasswordChangeRequestEventArgs> PasswordChangeRequest {
			add { m_sshClient.PasswordChangeRequest += value; }
			remove { m_sshClient.PasswordChangeRequest -= value; }
		}

		/// <summary>
		/// Handles the PasswordChangeRequest event of the underlying client.
		/// </summary>
		/// <param name="sender"> An object representing the event sender.
		///		This parameter is normally set the object which raises the event. </param>
		/// <param name="e"> A <see cref="PasswordChangeRequestEventArgs"/> that provides information describing the event. </param>
		protected virtual void OnPasswordChangeRequest(object sender, PasswordChangeRequestEventArgs e) {
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets proxy host through which this client will connect.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public WebProxyEx Proxy {
			get { return m_sshClient.Proxy; }
			set { m_sshClient.Proxy = value; }
		}

		/// <summary>
		/// Gets host identification data. 
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HostKey {
			get { return m_sshClient.HostKey; }
		}

		/// <summary>
		/// Specifies the length of time before the operation times out.
		/// </summary>
		[Category("Behavior"), Description("Specifies the length of time before the operation times out."), DefaultValue(60000)]
		public int Timeout {
			get { return m_sshClient.Timeout; }
			set { m_sshClient.Timeout = value; }
		}

		/// <summary>
		/// Gets port number of server this client is connected to.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int ServerPort {
			get { return m_sshClient.ServerPort; }
		}

		/// <summary>
		/// Gets authenticated user name.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string UserName {
			get { return m_sshClient.UserName; }
		}

		/// <summary>
		/// Gets name of server this client is connected to.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ServerName {
			get { return m_sshClient.ServerName; }
		}

		/// <summary>
		/// Gets a value indicating whether underlying socket is connected to server.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool IsConnected {
			get { return fCurrentState != ShellSessionState.Inactive && m_sshClient.IsConnected; }
		}

		/// <summary>
		/// Gets a value indicating whether user has been authenticated or not.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsAuthenticated {
			get { return m_sshClient.IsAuthenticated; }
		}

		/// <summary>
		/// Gets or sets the secure shell used by this client.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SecureShellConnection Connection {
			get { return m_sshClient.Connection; }
			set { m_sshClient.Connection = value; }
		}

		/// <summary>
		/// Gets or sets the text associated with this control.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text {
			get { return base.Text; }
			set { base.Text = value; }
		}

		/// <summary>
		/// Gets the server identification string.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ServerId {
			get { return m_sshClient.ServerId; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Initializes a new SSH connection to specified server at standard SSH port (22).
		/// </summary>
		/// <param name="serverName"> Server to connect to. May be passed as IP address or DNS name. </param>
		public void Connect(string serverName) {
			Connect(serverName, 22);
		}

		/// <summary>
		/// Initializes a new SSH connection to specified server.
		/// </summary>
		/// <param name="serverName"> Server to connect to. May be passed as IP address or DNS name. </param>
		/// <param name="serverPort"> The port number that server is listening on. </param>
		public void Connect(string serverName, int serverPort) {
			m_sshClient.Connect(serverName, serverPort);
		}

		private void Initialize() {
			m_sshClient.Banner += OnBanner;
			m_sshClient.HostKeyVerifying += OnHostKeyVerifying;
			m_sshClient.KeyboardInteractiveAuthentication += OnKeyboardInteractiveAuthentication;
			m_sshClient.PasswordChangeRequest += OnPasswordChangeRequest;
		}

		private void Deinitialize() {
			m_sshClient.Banner -= OnBanner;
			m_sshClient.HostKeyVerifying -= OnHostKeyVerifying;
			m_sshClient.KeyboardInteractiveAuthentication -= OnKeyboardInteractiveAuthentication;
			m_sshClient.PasswordChangeRequest -= OnPasswordChangeRequest;
		}

		/// <summary>
		/// Detaches this control and disconnects its own client.
		/// </summary>
		public void Disconnect() {
			Detach();
			if (!m_autoCreated) m_sshClient.Disconnect();
		}

		/// <overloads>
		/// Authenticates user.
		/// </overloads>
		/// <summary>
		/// Authenticates current user using password.
		/// </summary>
		public void Authenticate(string userName, string password) {
			if (password == null) throw new ArgumentNullException("password");
			AuthenticateAndAttach(userName, password, null, null, m_sshClient.TimeoutOperation);
		}

		/// <summary>
		/// Authenticates a current user using keyboard-interactive authentication method.
		/// </summary>
		/// <param name="userName"> A string that contains user name. </param>
		/// <param name="keyboardInteractiveAuthenticationHandler"> Delegate for the challenge/response algorithm for this authentication. </param>
		public void Authenticate(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler) {
			Authenticate(userName, (string)null, keyboardInteractiveAuthenticationHandler);
		}

		/// <summary>
		/// Authenticates a current user using keyboard-interactive authentication method.
		/// </summary>
		/// <param name="userName"> A string that contains user name. </param>
		/// <param name="password"> A string that contains user password. Passed to keyboardInteractiveAuthenticationHandler. </param>
		/// <param name="keyboardInteractiveAuthenticationHandler"> Delegate for the challenge/response algorithm for this authentication. </param>
		public void Authenticate(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler) {
			if (userName == null) throw new ArgumentNullException("userName");
			if (userName.Length == 0) throw new ArgumentException("Argument cannot be empty.", "userName");
			if (keyboardInteractiveAuthenticationHandler == null) throw new ArgumentNullException("keyboardInteractiveAuthenticationHandler");
			AuthenticateAndAttach(userName, password, null, keyboardInteractiveAuthenticationHandler, m_sshClient.TimeoutOperation);
		}

		/// <summary>
		/// Authenticates a current user using publickey authentication method.
		/// </summary>
		/// <param name="userName"> A string that contains user name. </param>
		/// <param name="privateKey"> A private key containing keys used for authenication. </param>
		public void Authenticate(string userName, SecureShellPrivateKey privateKey) {
			if (privateKey == null) throw new ArgumentNullException("privateKey");
			AuthenticateAndAttach(userName, null, privateKey, null, m_sshClient.TimeoutOperation);
		}

		/// <summary>
		/// Authenticates a current user using either password based or publickey authentication method.
		/// </summary>
		/// <param name="userName"> A string that contains user name. </param>
		/// <param name="password"> A string that contains user password. If password is null then login doesn't use password authentication. </param>
		/// <param name="publicKeyAuthenticationData"> A <see cref="SecureShellPrivateKey"/> instance containing keys used for authenication or null if user does not use publickey authentication method. </param>
		public void Authenticate(string userName, string password, SecureShellPrivateKey publicKeyAuthenticationData) {
			if (userName == null) throw new ArgumentNullException("userName");
			if (userName.Length == 0) throw new ArgumentException("Argument cannot be empty.", "userName");
			if (password == null && publicKeyAuthenticationData == null) throw new ArgumentException("Either private key or password must be specified.");
			AuthenticateAndAttach(userName, password, publicKeyAuthenticationData, null, m_sshClient.TimeoutOperation);
		}

#if TERMINAL_GSSAPI
		/// <summary>
		/// Authenticates using GSSAPI-with-mic authentication method.
		/// </summary>
		/// <param name="gssApiAuthenticationSettings"> GssApiAuthenticationSettings instance holding parameters of authentication. </param>
		public void Authenticate(GssApiAuthenticationSettings gssApiAuthenticationSettings) {
			if (gssApiAuthenticationSettings == null) throw new ArgumentNullException("gssApiAuthenticationSettings");
			AuthenticateAndAttach(gssApiAuthenticationSettings, m_sshClient.TimeoutOperation);
		}

		private void AuthenticateAndAttach(GssApiAuthenticationSettings settings, AsyncOperation operation) {
			bool success = false;
			try {
				m_sshClient.AuthenticateInternal(settings, operation);
				success = true;
			} finally {
				if (!success && !m_sshClient.IsAuthenticated) m_sshClient.Disconnect();
			}
			Attach(m_sshClient);
		}
#endif

		private void AuthenticateAndAttach(string userName, string password, SecureShellPrivateKey privateKey, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveHandler, AsyncOperation operation) {
			bool success = false;
			try {
				m_sshClient.AuthenticateInternal(userName, password, privateKey, keyboardInteractiveHandler, operation);
				success = true;
			} finally {
				if (!success && !m_sshClient.IsAuthenticated) m_sshClient.Disconnect();
			}
			Attach(m_sshClient);
		}

		/// <summary>
		/// Binds this control to another SSH client.
		/// </summary>
		/// <param name="connection"> The secure shell to bind to. </param>
		public override void Attach(IShellConnection connection) {
			if (connection == null) throw new ArgumentNullException("connection");
			SshClient sshClient = connection as SshClient;
			if (sshClient == null) throw new ArgumentException(string.Format("The connection object must be an instance of {0}.", "SshClient"), "connection");
			base.Attach(connection);

			if (sshClient != m_sshClient) {
				m_sshClient.Dispose();
				m_sshClient = sshClient;
				Initialize();
				m_autoCreated = true;
			}
		}

		/// <summary>
		/// Unbinds this control from currently attached SSH client.
		/// </summary>
		public override void Detach() {
			base.Detach();

			if (m_autoCreated) {
				Deinitialize();
				m_sshClient = new SshClient();
				Initialize();
				m_autoCreated = false;
			}
		}

		/// <summary>
		/// Reuses specified authentication and data transfer channel for this client. 
		/// </summary>
		/// <param name="connection"> SecureShellConnection instance to reuse.</param>
		public void ReuseConnection(SecureShellConnection connection) {
			m_sshClient.ReuseConnection(connection);
			if (!IsBound) Attach(m_sshClient);
		}

		/// <summary>
		/// Reuses specified authentication and data transfer channel for this client. 
		/// </summary>
		/// <param name="sshClient"> Existing <see cref="ISecureShellClient"/> instance.</param>
		public void ReuseConnection(ISecureShellClient sshClient) {
			m_sshClient.ReuseConnection(sshClient);
			if (!IsBound) Attach(m_sshClient);
		}

		/// <summary>
		/// Sends a keep-alive message to the server to keep SSH connection alive.
		/// </summary>
		public void KeepAlive() {
			m_sshClient.KeepAlive();
		}

		/// <summary>
		/// Changes password of specified user.
		/// </summary>
		/// <param name="userName"> Name of the user to change password for. </param>
		/// <param name="oldPassword"> Old password of the user. </param>
		/// <param name="newPassword"> New password of the user. </param>
		/// <returns> Result of ChangePassword operation. </returns>
		public SecureShellChangePasswordResult ChangePassword(string userName, string oldPassword, string newPassword) {
			return m_sshClient.ChangePassword(userName, oldPassword, newPassword);
		}

		#endregion
	}
}
