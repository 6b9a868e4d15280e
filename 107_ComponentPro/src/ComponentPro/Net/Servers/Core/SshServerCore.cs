/*
 * Central state and event surface of an SSH server: it holds bindings, modules, module hosts,
 * users, the host key store and the configuration, opens and closes listening ports, and raises
 * connection, pre-authentication, authentication, disconnection and error events. Each
 * port-closing overload first selects the matching bindings by module, endpoint, address or port,
 * then passes them to the ClosePort(BindingCollection) overload. Session listings come from
 * EnumerateInternal, which walks every module host's sessions and skips closed ones. The session
 * event raisers run their handlers inside a session.Attach() scope.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net.Servers.Core
{
    public partial class SshServerCore : IDisposable, ITraceSource
    {
        #region Events

        #region Public Events

        public event EventHandler<AuthenticationEventArgs> Authentication;
        public event EventHandler<ConnectingEventArgs> Connecting;
        public event EventHandler<DisconnectedEventArgs> Disconnected;
        public event EventHandler<Net.Servers.ErrorEventArgs> ErrorOccurred;
        public event EventHandler<PreAuthenticationEventArgs> PreAuthentication;

        #endregion

        #endregion Events

        #region Fields

        #region Private Fields

        private readonly BindingCollection bindings;
        private readonly int instanceId;
        private bool isDisposed;
        private bool isRunning;
        private readonly ISecureShellHostKeyStore keyStore;
        private readonly List<ServerModuleHost> moduleHosts;
        private readonly List<ServerModule> modules;
        private readonly IEnumerable<ServerSession> sessions;
        private ServerConfig config;
        /// <summary>
        /// Static, so one counter is shared by all server instances; instanceId is what ToString
        /// and InstanceId report.
        /// </summary>
        private static int instanceIdCounter;
        /// <summary>
        /// Guards isRunning; IsRunning reads the flag under this lock.
        /// </summary>
        private readonly object lockObject = new object();
        private readonly UserListCore users;
        /// <summary>
        /// Name-keyed user map, exposed as UserMap in the IDictionary&lt;string, ServerUser&gt;
        /// shape that UserCollection is built over.
        /// </summary>
        private readonly Dictionary<string, ServerUser> usersMap;

        #endregion

        #endregion Fields
        #region Methods
        #region Public Methods

        /// <summary>
        /// Binds the module on all IPv4 interfaces (IPAddress.Any) at the port the module reports
        /// from GetDefaultPort.
        /// </summary>
        public void OpenPort(ServerModule module)
        {
            if (module == null)
                throw new ArgumentNullException("module");
            this.OpenPort(new IPEndPoint(IPAddress.Any, module.GetDefaultPort()), module);
        }

        /// <summary>
        /// The port is not range-checked here. IPEndPoint rejects values outside 0..65535 with
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void OpenPort(int port, ServerModule module)
        {
            if (module == null)
                throw new ArgumentNullException("module");
            this.OpenPort(new IPEndPoint(IPAddress.Any, port), module);
        }

        /// <summary>
        /// Closes every binding by passing a Clone of the collection rather than the live one. It
        /// does nothing when there are none, unlike the filtered overloads below, which throw
        /// InvalidOperationException when nothing matches.
        /// </summary>
        public void ClosePort()
        {
            BindingCollection bindings = this.bindings.Clone();
            if (bindings.Count > 0)
                this.ClosePort(bindings);
        }

        public void ClosePort(ServerModule module)
        {
            if (module == null)
                throw new ArgumentNullException("module");
            BindingCollection bindings = this.bindings.GetBindings(module);
            if (bindings.Count == 0)
                throw new InvalidOperationException("Module is not bound.");
            this.ClosePort(bindings);
        }

        public void ClosePort(IPEndPoint endPoint)
        {
            if (endPoint == null)
                throw new ArgumentNullException("endPoint");
            BindingCollection bindings = this.bindings.GetBindings(endPoint);
            if (bindings.Count == 0)
                throw new InvalidOperationException("Endpoint is not bound.");
            this.ClosePort(bindings);
        }

        public void ClosePort(IPAddress address)
        {
            if (address == null)
                throw new ArgumentNullException("address");
            BindingCollection bindings = this.bindings.GetBindings(address);
            if (bindings.Count == 0)
                throw new InvalidOperationException("Address is not bound.");
            this.ClosePort(bindings);
        }

        public void ClosePort(int port)
        {
            // Valid ports are 1 to 65535: 0, -1 and 65536 throw before any lookup.
            if (port <= 0 || port > 0xffff)
                throw new ArgumentOutOfRangeException("port", port, "Invalid port.");
            BindingCollection bindings = this.bindings.GetBindings(port);
            if (bindings.Count == 0)
                throw new InvalidOperationException("Port is not bound.");
            this.ClosePort(bindings);
        }

        #endregion
        #region Private Methods

        private void CreateDefaultTraceListenerManager()
        {
            // Points tracing at the shared XTrace.Default manager.
            this.TraceListenerManager = XTrace.Default;
        }

        #endregion
        #region Internal Methods

        /// <summary>
        /// Returns whether the connection from endPoint should be accepted: true when nobody
        /// subscribes to Connecting, otherwise whatever the handlers leave in Accept. With several
        /// handlers, all share one args object, so the last write wins.
        /// </summary>
        internal bool OnConnecting(EndPoint endPoint)
        {
            // Copying the event into a local means the null check and the call use the same
            // delegate even if a handler is removed in between; the other raisers do the same.
            EventHandler<ConnectingEventArgs> eh = this.Connecting;
            if (eh != null)
            {
                var ea = new ConnectingEventArgs(endPoint);
                eh(this, ea);
                return ea.Accept;
            }
            return true;
        }

        internal void ThrowIfDisposed()
        {
            if (this.isDisposed) throw new ObjectDisposedException("Server");
        }

        internal AuthenticationMethods OnPreAuthentication(ServerSession session, string userName)
        {
            // Starts from the configured AllowedAuthenticationMethods. If PreAuthentication has
            // handlers, they receive the user name, session, user list and those methods, and
            // whatever they leave in AcceptedMethods is returned instead.
            AuthenticationMethods methods = this.config.AllowedAuthenticationMethods;
            EventHandler<PreAuthenticationEventArgs> eh = this.PreAuthentication;
            if (eh != null)
            {
                var ea = new PreAuthenticationEventArgs(userName, session, this.users, methods);
                // The handler runs inside the session's Attach scope, which the using block
                // disposes right after the handler returns, even if it throws.
                using (session.Attach())
                {
                    eh(this, ea);
                }
                methods = ea.AcceptedMethods;
            }
            return methods;
        }

        #endregion
        /// <summary>
        /// Lazy iterator: nothing is walked until enumeration starts. Each enumeration re-reads
        /// moduleHosts and every host's sessions, yielding only sessions whose State is not Closed.
        /// </summary>
        internal IEnumerable<ServerSession> EnumerateInternal()
        {
            foreach (ServerModuleHost moduleHost in this.moduleHosts)
            {
                foreach (ServerSession session in moduleHost.EnumerateInternal())
                {
                    if (session.State != SessionState.Closed)
                        yield return session;
                }
            }
        }

        /// <summary>
        /// Raises Disconnected with args that capture the session and its client endpoint, inside
        /// the session's Attach scope.
        /// </summary>
        internal void OnDisconnected(ServerSession session)
        {
            EventHandler<DisconnectedEventArgs> eh = this.Disconnected;
            if (eh != null)
            {
                var ea = new DisconnectedEventArgs(session);
                using (session.Attach())
                {
                    eh(this, ea);
                }
            }
        }

        #region Virtual Methods
        #region Internal Virtual Methods

        /// <summary>
        /// Empty hooks here; a derived server can override them to react when a host is added or
        /// removed.
        /// </summary>
        internal virtual void RegisterModuleHost(ServerModuleHost moduleHost)
        {
        }

        internal virtual void UnregisterModuleHost(ServerModuleHost moduleHost)
        {
        }

        #endregion
        #endregion
        #endregion Methods
        #region Properties

        #region Public Properties
        [Category("Behavior")]
        [Description("Gets the bindings that determine IP(s)/Port(s) that which modules listen to.")]
        public BindingCollection Bindings
        {
            get
            {
                return this.bindings;
            }
        }

        #region From SftpServer

        [Category("Information")]
        [Description("Returns the unique identifier for the instance of the object.")]
        internal int InstanceId
        {
            get
            {
                return this.instanceId;
            }
        }

        [Category("Behavior")]
        [Description("Indicates whether the server is running or not.")]
        public bool IsRunning
        {
            get
            {
                bool isRunning;
                lock (this.lockObject)
                {
                    isRunning = this.isRunning;
                }
                return isRunning;
            }
        }

        [Category("(other)")]
        [Description("Gets the user-provided or automatically created host keys.")]
        public ICollection<SecureShellPrivateKey> HostKeyStorage
        {
            get
            {
                // Returns the key store typed as a collection of private keys, the same object
                // rather than a separate list.
                return this.keyStore;
            }
        }

        [Category("Information")]
        [Description("Gets the collection of supported modules.")]
        public IEnumerable<ServerModule> Modules
        {
            get
            {
                // Returns the live list typed only as IEnumerable, so callers see later additions
                // but get no Add through this type.
                return this.modules;
            }
        }

        [Category("Information")]
        [Description("Gets the collection of module hosts on which the normal ServerModule instances reside.")]
        internal IEnumerable<ServerModuleHost> ServerModuleHosts
        {
            get
            {
                return this.moduleHosts;
            }
        }

        [Category("Information")]
        [Description("Gets an enumeration of active connections.")]
        public IEnumerable<ServerSession> Sessions
        {
            get
            {
                // Returns the stored sessions enumerable. ServerUserListEnumerable has this shape
                // and calls EnumerateInternal on every enumeration.
                return this.sessions;
            }
        }

        #endregion

        #region From Server

        [Category("Behavior")]
        [Description("Gets the server's configuration.")]
        public ServerConfig Config
        {
            get
            {
                return this.config;
            }
            internal set
            {
                // Only internal code can replace the configuration, and null is rejected here.
                if (value == null)
                    throw new ArgumentNullException("value");
                this.config = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal IDictionary<string, ServerUser> UserMap
        {
            get
            {
                return this.usersMap;
            }
        }

        [Category("Behavior")]
        [Description("Gets the user list.")]
        public UserListCore Users
        {
            get
            {
                return (this.users);
            }
        }
        #endregion

        #region From ITraceSource

        private object traceSource;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual object TraceSource
        {
            get { return this.traceSource; }
            set { this.traceSource = value; }
        }

        private ComponentPro.Diagnostics.XTrace traceListenerManager;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual ComponentPro.Diagnostics.XTrace TraceListenerManager
        {
            get { return this.traceListenerManager; }
            set { this.traceListenerManager = value; }
        }

        #endregion
        #endregion

        #endregion Properties
        #region Overridden Methods

        #region From SftpServer

        public override string ToString()
        {
            // Formats as "SftpServer: " plus the instance id, for example "SftpServer: 3" for id
            // 3.
            return string.Format("SftpServer: {0}", this.instanceId);
        }

        #endregion
        #endregion
    }
}
