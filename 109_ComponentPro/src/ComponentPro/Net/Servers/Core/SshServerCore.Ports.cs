using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.Net;

namespace ComponentPro.Net.Servers.Core
{
    /// <summary>
    /// The other half of 107's partial SshServerCore, written from its callers (SftpSshServer, program 135,
    /// DefaultSshExtensionHandler): construction, the listening ports, start and stop, and the user checks.
    /// </summary>
    public partial class SshServerCore
    {
        private readonly Dictionary<EndPoint, Listener> listeners = new Dictionary<EndPoint, Listener>();

        public SshServerCore()
        {
            instanceId = Interlocked.Increment(ref instanceIdCounter);
            bindings = new BindingCollection();
            keyStore = new HostKeyStore();
            moduleHosts = new List<ServerModuleHost>();
            modules = new List<ServerModule>();
            usersMap = new Dictionary<string, ServerUser>();
            users = new UserListCore(usersMap);
            config = new ServerConfig();
            sessions = EnumerateInternal();
            CreateDefaultTraceListenerManager();
        }

        /// <summary>Binds the module to the endpoint: one SSH host serves every module of an endpoint.</summary>
        public void OpenPort(IPEndPoint endPoint, ServerModule module)
        {
            if (endPoint == null)
                throw new ArgumentNullException("endPoint");
            if (module == null)
                throw new ArgumentNullException("module");
            ThrowIfDisposed();
            lock (lockObject)
            {
                Listener listener;
                if (!listeners.TryGetValue(endPoint, out listener))
                {
                    SshModuleHost host = new SshModuleHost(this);
                    listener = new Listener(endPoint, host);
                    listeners.Add(endPoint, listener);
                    moduleHosts.Add(host);
                    RegisterModuleHost(host);
                    OnHostAdded(host);
                    if (isRunning)
                        listener.Start();
                }
                listener.Host.Add(module);
                modules.Add(module);
                bindings.AddBinding(endPoint, module);
            }
        }

        /// <summary>
        /// Unbinds these bindings; an endpoint left with no module stops listening. Its host stays in moduleHosts, so its
        /// sessions still count and a later Stop closes them.
        /// </summary>
        private void ClosePort(BindingCollection closing)
        {
            lock (lockObject)
            {
                foreach (Binding binding in closing)
                {
                    bindings.RemoveBinding(binding);
                    modules.Remove(binding.Module);
                    Listener listener;
                    if (!listeners.TryGetValue(binding.EndPoint, out listener))
                        continue;
                    listener.Host.Remove(binding.Module);
                    if (!listener.Host.HasModules)
                    {
                        listener.Stop();
                        listeners.Remove(binding.EndPoint);
                        UnregisterModuleHost(listener.Host);
                    }
                }
            }
        }

        /// <summary>Starts listening on every bound endpoint.</summary>
        public void Start()
        {
            ThrowIfDisposed();
            lock (lockObject)
            {
                if (isRunning)
                    return;
                foreach (Listener listener in listeners.Values)
                    listener.Start();
                isRunning = true;
            }
        }

        /// <summary>Stops listening and closes every session.</summary>
        public void Stop()
        {
            List<ServerModuleHost> hosts;
            lock (lockObject)
            {
                foreach (Listener listener in listeners.Values)
                    listener.Stop();
                isRunning = false;
                hosts = new List<ServerModuleHost>(moduleHosts);
            }
            foreach (ServerModuleHost host in hosts)
                ((SshModuleHost)host).CloseAllSessions();
        }

        public void Dispose()
        {
            if (isDisposed)
                return;
            Stop();
            isDisposed = true;
        }

        /// <summary>
        /// A login: the Authentication event decides where a handler is attached, else the user's password is
        /// checked (a key is then refused). Null for a refused login.
        /// </summary>
        internal ServerUser AuthenticateUser(ServerSession session, string userName, string password, SecureShellPublicKey key)
        {
            ServerUser user;
            usersMap.TryGetValue(userName, out user);
            EventHandler<AuthenticationEventArgs> handler = Authentication;
            if (handler == null)
                return user != null && password != null && user.CheckPassword(password) ? user : null;
            AuthenticationEventArgs e = new AuthenticationEventArgs(userName, session, users, password, key);
            if (user != null && password != null && user.CheckPassword(password))
                e.Accept(user);
            using (session.Attach())
                handler(this, e);
            if (e.get_User() != null)
                session.Context = e.get_Context();
            return e.get_User();
        }

        /// <summary>The methods offered to a user name (after the PreAuthentication event).</summary>
        internal AuthenticationMethods PreAuthenticate(ServerSession session, string userName)
        {
            return OnPreAuthentication(session, userName);
        }

        /// <summary>A session's connection failed (a protocol error, a bad packet): ErrorOccurred is raised.</summary>
        internal void OnErrorOccurred(ServerSession session, Type moduleType, Exception error)
        {
            EventHandler<Net.Servers.ErrorEventArgs> handler = ErrorOccurred;
            if (handler != null)
                handler(this, new Net.Servers.ErrorEventArgs(session, moduleType, error));
        }

        /// <summary>Called for each new module host, before it serves.</summary>
        internal virtual void OnHostAdded(ServerModuleHost host)
        {
        }

        /// <summary>One listening socket and the host of its sessions.</summary>
        private class Listener
        {
            private readonly IPEndPoint endPoint;
            public readonly SshModuleHost Host;
            private Socket socket;

            public Listener(IPEndPoint endPoint, SshModuleHost host)
            {
                this.endPoint = endPoint;
                Host = host;
            }

            public void Start()
            {
                socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                socket.Bind(endPoint);
                socket.Listen(32);
                Socket listening = socket;
                new Thread(delegate()
                {
                    try
                    {
                        while (true)
                            ((IAcceptSocket)Host).OnAccepted(listening.Accept());
                    }
                    catch (SocketException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }) { IsBackground = true, Name = "SSH listener " + endPoint }.Start();
            }

            public void Stop()
            {
                if (socket != null)
                    socket.Close();
                socket = null;
            }
        }
    }
}
