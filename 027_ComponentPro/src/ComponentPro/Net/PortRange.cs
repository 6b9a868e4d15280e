using System;
using System.Net;
using System.Net.Sockets;

namespace ComponentPro.Net
{
	/// <summary>
	/// The local ports a socket may bind to; Any leaves the choice to the system.
	/// </summary>
	public class PortRange
	{
		public static readonly PortRange Any = new PortRange(0, 0);

		private readonly int minPort;
		private readonly int maxPort;

		public PortRange(int minPort, int maxPort)
		{
			if (minPort < 0 || maxPort > 65535 || minPort > maxPort)
				throw new ArgumentOutOfRangeException("minPort");
			this.minPort = minPort;
			this.maxPort = maxPort;
		}

		public int MinPort { get { return minPort; } }

		public int MaxPort { get { return maxPort; } }

		public bool IsAny { get { return minPort == 0 && maxPort == 0; } }

		/// <summary>
		/// Binds the socket to the address on the first free port of the range.
		/// </summary>
		internal void Bind(Socket socket, IPAddress address)
		{
			if (IsAny)
			{
				socket.Bind(new IPEndPoint(address, 0));
				return;
			}
			SocketException lastError = null;
			for (int port = minPort; port <= maxPort; port++)
			{
				try
				{
					socket.Bind(new IPEndPoint(address, port));
					return;
				}
				catch (SocketException ex)
				{
					lastError = ex;
				}
			}
			throw lastError;
		}
	}
}
