/*
 * Abstract base for hosts that accept sockets and keep a list of modules for an SshServerCore.
 * Subclasses supply session enumeration, socket handling and subsystem resolution. The base keeps
 * the module list and adapts two of those abstract calls to channel-handler shapes.
 */
using System.Collections.Generic;
using System.Net.Sockets;

namespace ComponentPro.Net.Servers.Core
{
	public abstract class ServerModuleHost : IAcceptSocket
	{
		private readonly List<ServerModule> modules;
		private readonly SshServerCore server;

		protected ServerModuleHost(SshServerCore server)
		{
			this.server = server;
			this.modules = new List<ServerModule>();
		}

		internal abstract IEnumerable<ServerSession> EnumerateInternal();

		void IAcceptSocket.OnAccepted(Socket socket)
		{
			// The explicit IAcceptSocket entry point forwards to the protected OnAccepted that
			// subclasses override.
			this.OnAccepted(socket);
		}

		protected internal abstract void OnAccepted(Socket socket);

		internal abstract SshSubsystem ResolveRequest(ServerUser user, ServerSession session, string subsystemName, out string errorMessage);

		internal abstract bool StartSubsystemAsync(ServerUser user, ServerSession session, string requestPath, int channelId, System.Action<SshSubsystem> callback);

		// The names DefaultSshExtensionHandler (109) calls them by.
		internal bool TryOpenForwarding(ServerUser user, ServerSession session, string host, int port, System.Action<IChannelHandler> callback)
		{
			// The lambda passes the resulting subsystem to the callback as an IChannelHandler;
			// host and port go in as the request path and channel id arguments.
			return StartSubsystemAsync(user, session, host, port, subsystem => callback(subsystem));
		}

		internal IChannelHandler OpenSubsystem(ServerUser user, ServerSession session, string name, out string errorMessage)
		{
			return ResolveRequest(user, session, name, out errorMessage);
		}

		protected internal virtual void Add(ServerModule module)
		{
			this.modules.Add(module);
		}

		protected internal virtual bool Remove(ServerModule module)
		{
			return this.modules.Remove(module);
		}

		/// <summary>
		/// Does nothing in the base; hosts that track idle sessions can override it.
		/// </summary>
		internal virtual void ClearIdleSessions()
		{
		}

		internal bool HasModules
		{
			get
			{
				return modules.Count > 0;
			}
		}
	}
}
