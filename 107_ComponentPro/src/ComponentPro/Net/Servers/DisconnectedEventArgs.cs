/*
 * Event data for a closed session: it takes the session's client endpoint at construction and
 * offers the session, its user and the client IP address.
 */
using System;
using System.Net;

namespace ComponentPro.Net.Servers
{
	public class DisconnectedEventArgs : EventArgs
	{
		private readonly EndPoint clientEndPoint;
		private readonly ServerSession session;

		internal DisconnectedEventArgs(ServerSession session)
		{
			this.clientEndPoint = session.ClientEndPoint;
			this.session = session;
		}

		public IPAddress ClientAddress
		{
			get
			{
				// Any endpoint that is not an IPEndPoint, including null, gives IPAddress.None
				// rather than throwing.
				var ipEndPoint = clientEndPoint as IPEndPoint;
				if (ipEndPoint == null)
					return IPAddress.None;

				return ipEndPoint.Address;
			}
		}

		public EndPoint ClientEndPoint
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
				if (session != null)
					return session.User;
				return null;
			}
		}
	}
}
