/*
 * Adds a receive timeout, in milliseconds, to UdpClient, doing nothing when no underlying socket
 * exists.
 */
using System.Net.Sockets;

namespace ComponentPro.Net {
	internal class TimeoutUdpClient : UdpClient {
		internal void SetReceiveTimeout (int timeout)
		{
			if (Client != null) {
				Client.SetSocketOption (SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeout);
			}
		}
	}
}
