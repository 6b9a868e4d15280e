using System;
using System.Net;
using System.Runtime.CompilerServices;
using ComponentPro.IO.FileSystem;
using ComponentPro.Net.Servers.Core;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Allows you to use SSH servers for file servers (SFTP, SCP and SSH shell). 
    /// </summary>
    public class SftpSshServer : SshServerCore
    {
        private EventHandler<FileTransferredEventArgs> fileDownloaded;
        private EventHandler<FileTransferredEventArgs> fileUploaded;
        private EventHandler<PathAccessAuthorizationEventArgs> pathAccessAuthorization;
        private EventHandler<ShellCommandEventArgs> shellCommand;
        private EventHandler<TunnelRequestedEventArgs> tunnelRequested;

        private readonly SftpSshServerConfig config;
        private readonly UserList users;

        /// <summary>
        /// Opens a file server port for the specified protocol, using the default port number and any IP address.
        /// </summary>
        /// <param name="module">A value that specifies the protocol which will be served through the port.</param>
        public void OpenPort(FileServerProtocol module)
        {
            // Each overload builds a fresh module, so opening two ports creates two independent
            // module instances.
            OpenPort(CreateModule(module));
        }

        /// <summary>
        /// Opens a file server port for the specified protocol and port number, using any IP address.
        /// </summary>
        /// <param name="port">The port number to be opened.</param>
        /// <param name="module">A value that specifies the protocol which will be served through the port.</param>
        public void OpenPort(int port, FileServerProtocol module)
        {
            OpenPort(port, CreateModule(module));
        }

        /// <summary>
        /// Opens a specified file server port for the specified protocol.
        /// </summary>
        /// <param name="endPoint">The network endpoint for the port to be opened.</param>
        /// <param name="module">A value that specifies the protocol which will be served through the port.</param>
        public void OpenPort(IPEndPoint endPoint, FileServerProtocol module)
        {
            OpenPort(endPoint, CreateModule(module));
        }

        private static ServerModule CreateModule(FileServerProtocol module)
        {
            // Only the four listed protocols map to modules; any other value, including a combined
            // flag value, throws.
            switch (module)
            {
                case FileServerProtocol.Sftp:
                    return new SftpModule();

                case FileServerProtocol.Scp:
                    return new ScpModule();

                case FileServerProtocol.Shell:
                    return new ShellModule();

                case FileServerProtocol.Tunneling:
                    return new TunnelingModule();
            }

            throw new ArgumentOutOfRangeException("module", "Invalid module.");
        }

        /// <summary>
        /// Pushes the current SSH settings and DH cache to every open SSH host so a config change
        /// applies to ports already open, not only to new ones.
        /// </summary>
        internal void OnConfigChanged()
        {
            SecureShellConfig secureShellConfig = config.SecureShellConfig;
            DiffieHellmanParametersCache dhParametersCache = config.DiffieHellmanParametersCache;
            foreach (ServerModuleHost moduleHost in ServerModuleHosts)
            {
                // Non-SSH hosts are skipped because they have no SSH settings to receive.
                SshServerModuleHost hostBase = moduleHost as SshServerModuleHost;
                if (hostBase != null)
                {
                    hostBase.SecureShellConfig = secureShellConfig;
                    hostBase.DiffieHellmanParametersCache = dhParametersCache;
                }
            }
        }

        internal virtual bool OnPathAccessAuthorization(ServerSession session, FileServerUser user, VirtualPath path, FileSystemOperation operation, FileServerAction action)
        {
            // The delegate is copied to a local so a concurrent unsubscribe cannot null it between
            // the check and the call.
            EventHandler<PathAccessAuthorizationEventArgs> handler = this.pathAccessAuthorization;
            if (handler != null)
            {
                PathAccessAuthorizationEventArgs e = new PathAccessAuthorizationEventArgs(session, user, path, operation, action);
                using (session.CreateHandlerScope())
                {
                    handler(this, e);
                }
                // The handler's final Allow or Deny decides; with no handler every path access is
                // allowed.
                return e.IsAllowed;
            }

            // No subscriber means no per-path restriction is applied by this event.
            return true;
        }

        internal virtual void OnFileDownloaded(ServerSession session, FileServerUser user, VirtualPath path, long bytesTransferred)
        {
            EventHandler<FileTransferredEventArgs> handler = this.fileDownloaded;
            if (handler != null)
            {
                FileTransferredEventArgs e = new FileTransferredEventArgs(session, user, path, bytesTransferred);
                using (session.CreateHandlerScope())
                {
                    handler(this, e);
                }
            }
        }

        internal virtual void OnFileUploaded(ServerSession session, FileServerUser user, VirtualPath path, long bytesTransferred)
        {
            EventHandler<FileTransferredEventArgs> handler = this.fileUploaded;
            if (handler != null)
            {
                FileTransferredEventArgs e = new FileTransferredEventArgs(session, user, path, bytesTransferred);
                using (session.CreateHandlerScope())
                {
                    handler(this, e);
                }
            }
        }

        internal virtual void OnShellCommand(ServerSession session, ShellCommandEventArgs e)
        {
            EventHandler<ShellCommandEventArgs> handler = this.shellCommand;
            if (handler != null)
            {
                using (session.CreateHandlerScope())
                {
                    handler(this, e);
                }
            }
        }

        internal void OnTunnelRequested(ServerSession session, TunnelRequestedEventArgs e)
        {
            EventHandler<TunnelRequestedEventArgs> handler = this.tunnelRequested;
            if (handler != null)
            {
                using (session.CreateHandlerScope())
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Gets the configuration for the SFTP Server for .NET CF.
        /// </summary>
        /// <value>The configuration for the SFTP Server for .NET CF.</value>
        public SftpSshServerConfig Config
        {
            get { return this.config; }
        }

        /// <summary>
        /// Gets a list of user accounts.
        /// </summary>
        /// <value>The user accounts.</value>
        public UserList Users
        {
            get { return this.users; }
        }

        /// <summary>
        /// Called for a single host, so the same settings reach a newly added host as
        /// OnConfigChanged gives existing ones.
        /// </summary>
        internal override void OnServerConfigChanged(ServerModuleHost module)
        {
            SshServerModuleHost hostBase = module as SshServerModuleHost;
            if (hostBase == null)
                return;

            hostBase.SecureShellConfig = this.config.SecureShellConfig;
            hostBase.DiffieHellmanParametersCache = this.config.DiffieHellmanParametersCache;
        }

        /// <summary>
        /// Lets callers skip building event data when nobody listens.
        /// </summary>
        internal bool HasPathAccessAuthorizationHandler
        {
            get { return this.pathAccessAuthorization != null; }
        }

        internal bool HasFileUploadedHandler
        {
            get { return this.fileUploaded != null; }
        }

        /// <summary>
        /// Occurs after a successful file download.
        /// </summary>
        public event EventHandler<FileTransferredEventArgs> FileDownloaded
        {
            // Synchronized accessors lock the instance so concurrent add and remove cannot lose a
            // delegate in the read-modify-write.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.fileDownloaded += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.fileDownloaded -= value; }
        }

        /// <summary>
        /// Occurs after a successful file upload.
        /// </summary>
        public event EventHandler<FileTransferredEventArgs> FileUploaded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.fileUploaded += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.fileUploaded -= value; }
        }

        /// <summary>
        /// Occurs when accepting or verifying authorization to access a path.
        /// </summary>
        public event EventHandler<PathAccessAuthorizationEventArgs> PathAccessAuthorization
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.pathAccessAuthorization += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.pathAccessAuthorization -= value; }
        }

        /// <summary>
        /// Occurs when a command is received from an SSH client.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Possible scenario:
        /// </para>
        /// <list type="bullet">
        /// <item>Event handler processes the command and writes the output to the client (or not).</item>
        /// <item>Event handler closes the session (optional).</item>
        /// </list>
        /// </remarks>
        public event EventHandler<ShellCommandEventArgs> ShellCommand
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.shellCommand += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.shellCommand -= value; }
        }

        /// <summary>
        /// Occurs when a tunnel connection is requested by an SSH client.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Possible scenario:
        /// </para>
        /// <list type="bullet">
        /// <item>Event handler processes the request and sets the connection established flag (or not).</item>
        /// <item>Event handler uses the provided stream to read and write data from and to the client.</item>
        /// </list>
        /// </remarks>
        public event EventHandler<TunnelRequestedEventArgs> TunnelRequested
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.tunnelRequested += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.tunnelRequested -= value; }
        }
    }
}
