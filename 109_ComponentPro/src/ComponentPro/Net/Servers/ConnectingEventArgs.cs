/*
 * Lets a handler inspect an incoming client's endpoint and veto it by setting Accept to false.
 * Accept starts as true and stays true unless a handler changes it.
 */
using System.Net;

namespace ComponentPro.Net.Servers
{
	public class ConnectingEventArgs: System.EventArgs
	{
		private bool accept;

		private readonly System.Net.EndPoint clientEndPoint;

		internal ConnectingEventArgs(System.Net.EndPoint clientEndPoint)
		{
			this.clientEndPoint = clientEndPoint;
			accept = true;
		}

		public bool Accept
		{
			get
			{
				return accept;
			}
			set
			{
				accept = value;
			}
		}

		public System.Net.IPAddress ClientAddress
		{
			get
			{
				System.Net.IPEndPoint ipEndPoint = clientEndPoint as System.Net.IPEndPoint;
				// Non-IP endpoints give IPAddress.None rather than null.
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
	}
}
