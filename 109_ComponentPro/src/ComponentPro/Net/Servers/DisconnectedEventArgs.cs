/*
 * Describes a session to disconnect handlers. It captures the client endpoint once at construction
 * and reads the user from the session each time User is accessed.
 */
using System.Net;

namespace ComponentPro.Net.Servers
{
	public class DisconnectedEventArgs: System.EventArgs
	{
		private readonly System.Net.EndPoint clientEndPoint;

		private readonly ServerSession session;

		internal DisconnectedEventArgs(ServerSession session)
		{
			// The session must not be null, because its endpoint is read right here.
			clientEndPoint = session.ClientEndPoint;
			this.session = session;
		}

		public System.Net.IPAddress ClientAddress
		{
			get
			{
				System.Net.IPEndPoint ipEndPoint = clientEndPoint as System.Net.IPEndPoint;
				if(ipEndPoint == null)
					return System.Net.IPAddress.None;
				return ipEndPoint.Address;
			}
		}

		public System.Net.EndPoint ClientEndPoint
		{
			get
			{
				return clientEndPoint;
			}
		}

		public ServerSession Session
		{
			get
			{
				return session;
			}
		}

		public ServerUser User
		{
			get
			{
				if(session != null)
					return session.User;
				return null;
			}
		}
	}
}
