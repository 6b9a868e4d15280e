using System;
using System.Threading;
using ComponentPro;
using System.Threading.Tasks;
using System.ComponentModel;


namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Provides support for client-server access via the Telnet protocol. Supports both active communications and a pure event-driven communications model.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///        Do not try to use a <b>TelnetClient</b> instance as a terminal session to a remote Telnet sever. 
    ///        You should use a <see cref="TerminalShell" /> instance to represret a terminal session.
    ///     </para>
    /// <para>
    /// Namespace: <see cref="ComponentPro.Net.Terminal">ComponentPro.Net.Terminal</see>
    /// </para>
    /// <para>
    /// Telnet servers usually listen on port 23. Call the <see cref="CreateShell" /> method to create a <see cref="TerminalShell" /> instance
    /// that represents a session to the remote Telnet server.
    /// </para>
    /// </remarks>
    public class TelnetClient : AsyncComponentBase, IShellConnection,
         IShellChannelFactory
    {
        private const int DefaultTerminalWidth = 80;
        /// <summary>
        /// The default server port number.
        /// </summary>
        public const int DefaultPort = 23;
        private const int DefaultTerminalHeight = 25;
        private enum AsyncMethod : int
        {
            CreateShell = 0,
        }
        internal const string
            ProtocolName = "Telnet";

        private SessionState sessionState;
        private bool sessionActive;
        private readonly object syncRoot = new object();

        private readonly string hostName;
        private readonly int port;

        private int timeout = 60000;

        private TelnetConfig config;

        private readonly SslSecurityMode securityMode;
        private ISocketFactory socketFactory;

        private bool invokeFromCurrentThread;

        /// <summary>
        /// Initiates a <see cref="TelnetClient" /> to connect to the Telnet service on a target remote server.
        /// </summary>
        /// <param name="serverName">The target server name to which this <see cref="TelnetClient"/> will connects to.
        /// The <see langword="null"/> or the empty string leads to an exception being thrown.</param>
        /// <exception cref="ArgumentNullException">The value of <paramref name="serverName" /> is null.</exception>
        /// <exception cref="ArgumentException">The value of <paramref name="serverName" /> is illegal.Maybe it's empty or not a valid hostname or ip address.</exception>
        public TelnetClient(string serverName)
            : this(serverName, DefaultPort, SslSecurityMode.None)
        {
        }
        /// <summary>
        /// Initiates a <see cref="TelnetClient" /> to connect to the Telnet service on the specified remote server and port.
        /// </summary>
        /// <param name="serverName">A <see langword="string" /> that contains the Internet Protocol (IP) address or host name of the remote server.</param>
        /// <param name="serverPort">The port number on the remote server to connect to.</param>
        /// <exception cref="ArgumentNullException">The value of <paramref name="serverName" /> is null.</exception>
        /// <exception cref="ArgumentException">The value of <paramref name="serverName" /> is illegal.Maybe it's empty or not a valid hostname or ip address.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The value of <paramref name="serverPort" /> is out of range of valid port values.</exception>
        public TelnetClient(string serverName, int serverPort)
            : this(serverName, serverPort, SslSecurityMode.None)
        {
        }
        /// <summary>
        /// Initiates a <see cref="TelnetClient" /> to connect to the Telnet service on a target remote server.
        /// </summary>
        /// <param name="serverName">The target server name to which this <see cref="TelnetClient"/> will connects to.The <see langword="null"/> or the empty string leads to an exception being thrown.</param>
        /// <param name="security">Specifies the parameters used for defining a SSL/TLS-secured connection.</param>
        /// <exception cref="ArgumentNullException">The value of <paramref name="serverName" /> is null.</exception>
        /// <exception cref="ArgumentException">The value of <paramref name="serverName" /> is illegal.Maybe it's empty or not a valid hostname or ip address.</exception>
        public TelnetClient(string serverName, SslSecurityMode security)
            : this(serverName, DefaultPort, security)
        {
        }
        /// <summary>
        /// Initiates a <see cref="TelnetClient" /> to connect to the Telnet service on a target remote server.
        /// </summary>
        /// <param name="serverName">The target server name to which this <see cref="TelnetClient"/> will connects to.The <see langword="null"/> or the empty string leads to an exception being thrown.</param>
        /// <param name="security">Specifies the parameters used for defining a SSL/TLS-secured connection.</param>
        /// <param name="serverPort">The port number on the remote server to connect to.</param>
        /// <exception cref="ArgumentNullException">The value of <paramref name="serverName" /> is null.</exception>
        /// <exception cref="ArgumentException">The value of <paramref name="serverName" /> is illegal.Maybe it's empty or not a valid hostname or ip address.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The value of <paramref name="serverPort" /> is out of range of valid port values.</exception>
        public TelnetClient(string serverName, int serverPort, SslSecurityMode security)
        {
            // License validation runs before any argument check, so an unlicensed caller gets that
            // failure even when the host name or port is also bad.
            LicenseValidator.Validate();
            if (serverName == null)
            {
                throw new ArgumentNullException("serverName",
                    "Hostname cannot be null.");
            }
            // The name is trimmed before the empty check, so a value of only spaces is rejected as
            // empty rather than as invalid, and the trimmed form is what HostName returns.
            serverName = serverName.Trim();
            if (serverName.Length == 0)
            {
                throw new ArgumentException("Hostname cannot be empty.",
                    "serverName");
            }

            if (!ProxySocket.IsValidHostName(serverName))
            {
                throw new ArgumentException("Hostname is invalid.",
                    "serverName");
            }

            // Port 0 and anything above 65535 are rejected; the range 1 to 65535 is the full set
            // of usable TCP ports.
            if (serverPort < 1 || serverPort > 65535)
            {
                throw new ArgumentOutOfRangeException("serverPort",
                    serverPort, "Port is out of range of valid values.");
            }

            // Only None and the two numeric modes 1 and 2 are accepted; any other cast enum value
            // throws, so fields are assigned only after every check has passed.
            switch (security)
            {
                case SslSecurityMode.None:
                case (SslSecurityMode)1:
                case (SslSecurityMode)2:
                    this.hostName = serverName;
                    this.port = serverPort;
                    this.securityMode = security;
                    // Each client starts with its own TelnetConfig, so Config is never null unless
                    // replaced, and the setter forbids null.
                    this.config = new TelnetConfig();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("security", security,
                        "Invalid enum value.");
            }
        }

        // a VirtualTerminal on this client; built with the emulator
#if TERMINAL_EMULATOR
        /// <summary>
        /// Builds a terminal whose size always matches the requested width and height, even when
        /// the supplied settings carry other values.
        /// </summary>
        private VirtualTerminal CreateTerminal(
            TerminalSettings terminalSettings,
            int terminalWidth,
            int terminalHeight)
        {
            VirtualTerminal terminal = new VirtualTerminal(terminalWidth, terminalHeight);
            if (terminalSettings != null)
            {
                // The settings are cloned so later changes by the caller do not alter this
                // terminal; with null settings the terminal keeps its own default config.
                terminal.TerminalConfig = terminalSettings.Clone();
            }
            terminal.TerminalConfig.TerminalWidth = terminalWidth;
            terminal.TerminalConfig.TerminalHeight = terminalHeight;

            bool valid = false;

            // If Attach throws, the finally block disposes the half-built terminal; on success the
            // flag is set first, so the returned terminal stays alive.
            try
            {
                terminal.Attach(this);
                valid = true;
                return terminal;
            }
            finally
            {
                if (!valid)
                {
                    terminal.Dispose();
                }
            }
        }
#endif

        /// <summary>
        /// Returns null when no security is requested; otherwise the config must supply SSL
        /// settings or a TelnetException is thrown.
        /// </summary>
        private SslConfigBase GetSslConfig()
        {
            if (securityMode == SslSecurityMode.None)
            {
                return null;
            }
            var sslConfig = config.GetSslConfig();
            
            ExceptionHelper.ThrowIfNull<TelnetException>(sslConfig, (NetworkExceptionStatus)1);

            // An empty or missing common name falls back to the host name, so certificate checks
            // compare against the server actually contacted.
            if (sslConfig.CommonName == null || sslConfig.CommonName.Length == 0)
            {
                sslConfig.CommonName = HostName;
            }
            
            return sslConfig;
        }

        #region IShellChannelFactory implements

        ShellChannel IShellChannelFactory.CreateChannel(
            TerminalSettings terminalSettings,
            int terminalWidth,
            int terminalHeight)
        {
            // The lock keeps the socket factory read here consistent with a concurrent
            // SetSocketFactory or Proxy set.
            Monitor.Enter(syncRoot);
            try
            {
                // The SSL config is read under the same lock, so a channel gets the factory and
                // SSL settings from one consistent moment.
                return new TelnetShellChannel(socketFactory, this, terminalSettings, terminalWidth, terminalHeight, securityMode, 
                    GetSslConfig());
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        #endregion

        /// <summary>
        /// Sets the custom socket factory object.
        /// </summary>
        /// <param name="factory">The custom socket factory object.</param>
        /// <remarks>
        /// <para>
        /// The factory is used by shells created afterwards.
        /// </para>
        /// </remarks>
        public void SetSocketFactory(ISocketFactory factory)
        {
            // The new factory affects only shells created afterwards; existing shells keep the
            // factory they were built with.
            Monitor.Enter(syncRoot);
            try
            {
                socketFactory = factory;
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Creates a shell to the target Telnet server on the specified port.
        /// </summary>
        /// <returns>A <see cref="TerminalShell"/> object created with the default terminal settings.</returns>
        /// <remarks>
        /// The created shell uses the socket factory, security mode and timeout of this client.
        /// </remarks>
        public TerminalShell CreateShell()
        {
            // Unlike CreateChannel, this reads socketFactory without the lock, so a factory set
            // concurrently from another thread may or may not be seen.
            return new TelnetTerminalShell(socketFactory, this, securityMode, GetSslConfig());
        }

        /// <summary>
        /// Gets the name of the host to which the <see cref="TelnetClient" /> is connected. 
        /// </summary>
        /// <remarks>
        /// You can use this property to retrive the name of the host to which a <see cref="TelnetClient" />
        /// instance is connected. This property is read-only.
        /// </remarks>
        public string HostName
        {
            get { return this.hostName; }
        }

        /// <summary>
        /// Gets the port number to which the <see cref="TelnetClient" /> is connected. 
        /// </summary>
        /// <remarks>
        /// You can use this property to retrieve the port number to which a <see cref="TelnetClient" />
        /// instance is connected. This property is read-only.
        /// </remarks>
        public int Port
        {
            get { return this.port; }
        }

        /// <summary>
        /// Gets or sets the proxy configuration to be used by the client to connect to a remote telnet server through a firewall.
        /// </summary>
        /// <returns>
        /// A <see cref="WebProxyEx" /> object specifying the proxy information to be used by the client 
        /// when trying to connect to a remote Telnet server.
        /// </returns>
        /// <remarks>
        /// 	<para>
        /// If no socket factory has been set, getting this property creates a new <see cref="WebProxyEx"/> instance.
        /// If a socket factory that is not a <see cref="WebProxyEx"/> has been set, this property returns null.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">The value is null.</exception>
        public WebProxyEx Proxy
        {
            get
            {
                Monitor.Enter(syncRoot);
                try
                {
                    // Reading the property lazily installs a WebProxyEx, so after the first get,
                    // CreateShell uses that proxy object as its socket factory.
                    if (socketFactory == null)
                    {
                        socketFactory = new WebProxyEx();
                    }
                    // When a custom non-proxy factory is set, the cast yields null rather than
                    // replacing that factory.
                    return socketFactory as WebProxyEx;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
            set
            {
                // Null is rejected here; SetSocketFactory is the only way to clear the factory.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                Monitor.Enter(syncRoot);
                try
                {
                    socketFactory = value;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

        }

        /// <summary>
        /// Configuration object for Telnet trasnactions.
        /// </summary>
        public TelnetConfig Config
        {
            get { return config; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value",
                         "Value cannot be null.");
                }
                config = value;
            }
        }

        /// <summary>
        /// Gets and sets the amount of time in milliseconds that shells created by <see cref="TelnetClient.CreateShell()" /> use as their timeout.
        /// Default, this property returns 60000.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Values less than 1 mean no timeout and are stored as -1. Values between 1 and 999 are raised to 1000.
        /// </para>
        /// </remarks>
		/// <exception cref="ArgumentOutOfRangeException">The value of the <paramref name="value"/> parameter is less than -1.</exception>
        public int Timeout
        {
            get
            {
                // A stored int.MaxValue is reported as -1, so callers see one value for no
                // timeout.
                if (this.timeout == int.MaxValue)
                {
                    return -1;
                }
                return this.timeout;
            }
            set
            {
                if (value < -1)
                {
                    throw new ArgumentOutOfRangeException("value",
                        value, "Timeout is out of range of valid values.");
                }
                // Zero and -1 both become -1 meaning no timeout; for example 500 becomes 1000, and
                // 1500 is kept.
                if (value < 1)
                {
                    this.timeout = -1;
                }
                else if (value < 1000)
                {
                    this.timeout = 1000;
                }
                else
                {
                    this.timeout = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the event handlers are invoked from the current thread.
        /// </summary>
        /// <remarks>
        /// The default value is false.
        /// </remarks>
        public bool InvokeFromCurrentThreads
        {
            get
            {
                return this.invokeFromCurrentThread;
            }
            set
            {
                this.invokeFromCurrentThread = value;
            }
        }

        /// <summary>
        /// Dispatch target for AsyncHelper: maps the numeric method id back to the synchronous
        /// call, so a new AsyncMethod member needs a case here.
        /// </summary>
        private static
    object
            InvokeAsyncMethod(
                object target,
                AsyncOperation asyncOperation,
                int methodId,
                params object[] args)
        {
            TelnetClient obj = (TelnetClient)target;
            switch (((AsyncMethod)methodId))
            {
                case AsyncMethod.CreateShell:
                    return obj.CreateShell();
                default:
                    throw new ArgumentException(
                            "Unexpected async method id: " + methodId + " of " + ProtocolName + ".");
            }
        }

        /// <summary>
        /// Occurs after a CreateShellAsync call has been completed.
        /// </summary>
        [Description("Occurs after a CreateShellAsync call has been completed.")]
        public event
            ExtendedAsyncCompletedEventHandler<TerminalShell>
            CreateShellCompleted;
        /// <summary>
        /// Raises the <see cref="CreateShellCompleted"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Hidden)]
        protected virtual void OnCreateShellCompleted(
            object sender, ExtendedAsyncCompletedEventArgs<TerminalShell> e)
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // cannot leave a null delegate between the check and the call.
            ExtendedAsyncCompletedEventHandler<TerminalShell> handler =
              this.CreateShellCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Sets up and begins asynchronous execution of the CreateShell method.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="userState">The user state.</param>
        /// <returns>A task that returns the created shell.</returns>
        public Task<TerminalShell> CreateShellAsync(
            ExtendedAsyncCompletedEventHandler<TerminalShell> callback,
            object userState)
        {
            // The empty argument array matches CreateShell taking no parameters; the callback
            // receives the shell or the error when the task finishes.
            return AsyncTaskHelper.Start<TerminalShell>(this, callback, userState, 
                new AsyncMethodInvoker(InvokeAsyncMethod), (int)AsyncMethod.CreateShell, new object[0]);
        }

        /// <summary>
        /// Sets up and begins asynchronous execution of the CreateShell method.
        /// </summary>
        /// <param name="userState">The user state.</param>
        /// <returns>A task that returns the created shell.</returns>
        public Task<TerminalShell> CreateShellAsync(object userState)
        {
            // Routing through OnCreateShellCompleted is what raises the CreateShellCompleted event
            // for callers who pass no callback.
            return CreateShellAsync(
                new ExtendedAsyncCompletedEventHandler<TerminalShell>(
                    this.OnCreateShellCompleted), userState);
        }

        /// <summary>
        /// Sets up and begins asynchronous execution of the CreateShell method.
        /// </summary>
        /// <returns>A task that returns the created shell.</returns>
        public Task<TerminalShell> CreateShellAsync()
        {
            return CreateShellAsync(new ExtendedAsyncCompletedEventHandler<TerminalShell>(
                this.OnCreateShellCompleted), null);
        }
    }
}
