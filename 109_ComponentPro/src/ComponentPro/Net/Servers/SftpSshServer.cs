/*
 * Extends the core SSH server for file transfer, shell and tunneling. It maps a FileServerProtocol
 * value to a new module instance when opening a port. It keeps the SSH settings and Diffie-Hellman
 * cache from its config on every SSH module host. It also raises the public file,
 * path-authorization, shell and tunnel events. Each internal raiser does nothing when no handler
 * is attached and otherwise runs the handlers inside the scope returned by session.Attach.
 */
using System;

using ComponentPro.Net.Servers;
using ComponentPro.Net.Servers.Core;

namespace ComponentPro.Net.Servers
{
	public class SftpSshServer: SshServerCore
	{
		public event EventHandler<FileTransferredEventArgs> FileDownloaded;

		public event EventHandler<FileTransferredEventArgs> FileUploaded;

		public event EventHandler<PathAccessAuthorizationEventArgs> PathAccessAuthorization;

		public event EventHandler<ShellCommandEventArgs> ShellCommand;

		public event EventHandler<TunnelRequestedEventArgs> TunnelRequested;

		private readonly SftpSshServerConfig config;

		private readonly UserList users;

		public SftpSshServer()
		{
			config = new SftpSshServerConfig(this);
			// The user list is built over the base class's UserMap, and the config is created
			// first and handed to the base class last.
			users = new UserList(UserMap);
			base.Config = config;
		}

		public void OpenPort(FileServerProtocol module)
		{
			OpenPort(CreateModule(module));
		}

		public void OpenPort(int port, FileServerProtocol module)
		{
			OpenPort(port, CreateModule(module));
		}

		public void OpenPort(System.Net.IPEndPoint endPoint, FileServerProtocol module)
		{
			OpenPort(endPoint, CreateModule(module));
		}

		/// <summary>
		/// Creates a new module on each call, so every OpenPort gets its own instance. Any unlisted
		/// enum value throws ArgumentOutOfRangeException.
		/// </summary>
		private static ServerModule CreateModule(FileServerProtocol protocol)
		{
			switch(protocol)
			{
				case FileServerProtocol.Sftp:
					return new SftpModule();
				case FileServerProtocol.Scp:
					return new ScpModule();
				case FileServerProtocol.Shell:
					return new ShellModule();
				case FileServerProtocol.Tunneling:
					return new TunnelingModule();
				default:
					throw new ArgumentOutOfRangeException("module", protocol, "Invalid module.");
			}
		}

		/// <summary>
		/// Pushes the current SSH config and parameter cache to every existing SSH host and skips
		/// non-SSH hosts. OnHostAdded does the same for hosts added later, so a new shared setting
		/// has to be added in both places.
		/// </summary>
		internal void ApplyConfig()
		{
			SecureShellConfig secureShellConfig = config.SecureShellConfig;
			DiffieHellmanParametersCache parametersCache = config.DiffieHellmanParametersCache;
			foreach(ServerModuleHost host in ServerModuleHosts)
			{
				SshModuleHost sshHost = host as SshModuleHost;
				if(sshHost != null)
				{
					sshHost.SecureShellConfig = secureShellConfig;
					sshHost.DiffieHellmanParametersCache = parametersCache;
				}
			}
		}

		/// <summary>
		/// Copying the event to a local before the null check means the delegate that was tested is
		/// the one invoked. With no handler, access is allowed and true is returned. Otherwise the
		/// result is whatever IsAllowed holds after the handlers run.
		/// </summary>
		internal virtual bool OnPathAccessAuthorization(ServerSession session, FileServerUser user, RootedPath path, FileSystemOperation operation, FileServerAction action)
		{
			EventHandler<PathAccessAuthorizationEventArgs> handler = PathAccessAuthorization;
			if(handler != null)
			{
				PathAccessAuthorizationEventArgs e = new PathAccessAuthorizationEventArgs(session, user, path, operation, action);
				// Every handler here runs inside the scope session.Attach returns, which is
				// disposed when the handler returns or throws.
				using(session.Attach())
				{
					handler(this, e);
				}
				return e.IsAllowed;
			}
			return true;
		}

		internal virtual void OnFileDownloaded(ServerSession session, FileServerUser user, RootedPath path, long bytesTransferred)
		{
			EventHandler<FileTransferredEventArgs> handler = FileDownloaded;
			if(handler != null)
			{
				FileTransferredEventArgs e = new FileTransferredEventArgs(session, user, path, bytesTransferred);
				using(session.Attach())
				{
					handler(this, e);
				}
			}
		}

		internal virtual void OnFileUploaded(ServerSession session, FileServerUser user, RootedPath path, long bytesTransferred)
		{
			EventHandler<FileTransferredEventArgs> handler = FileUploaded;
			if(handler != null)
			{
				FileTransferredEventArgs e = new FileTransferredEventArgs(session, user, path, bytesTransferred);
				using(session.Attach())
				{
					handler(this, e);
				}
			}
		}

		/// <summary>
		/// Unlike the file events, the args arrive already built from the caller, which still holds
		/// the same instance after the handler returns.
		/// </summary>
		internal virtual void OnShellCommand(ServerSession session, ShellCommandEventArgs e)
		{
			EventHandler<ShellCommandEventArgs> handler = ShellCommand;
			if(handler != null)
			{
				using(session.Attach())
				{
					handler(this, e);
				}
			}
		}

		internal void OnTunnelRequested(ServerSession session, TunnelRequestedEventArgs e)
		{
			EventHandler<TunnelRequestedEventArgs> handler = TunnelRequested;
			if(handler != null)
			{
				using(session.Attach())
				{
					handler(this, e);
				}
			}
		}

		/// <summary>
		/// Gives a newly added SSH host the same settings ApplyConfig sets, and ignores hosts of
		/// any other type.
		/// </summary>
		internal override void OnHostAdded(ServerModuleHost host)
		{
			SshModuleHost sshHost = host as SshModuleHost;
			if(sshHost == null)
				return;
			sshHost.SecureShellConfig = config.SecureShellConfig;
			sshHost.DiffieHellmanParametersCache = config.DiffieHellmanParametersCache;
		}

		/// <summary>
		/// Lets internal code test for subscribers without raising the event.
		/// </summary>
		internal bool get_HasPathAccessAuthorizationHandler()
		{
			return PathAccessAuthorization != null;
		}

		internal bool get_HasFileUploadedHandler()
		{
			return FileUploaded != null;
		}

		public SftpSshServerConfig Config
		{
			get
			{
				return config;
			}
		}

		public UserList Users
		{
			get
			{
				return users;
			}
		}
	}
}
