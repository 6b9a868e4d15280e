using System.Net;
using System.Net.Sockets;

namespace ComponentPro.Net
{
	// The readable socket contract (ISocket, ISocketFactory) that the terminal's channels call is the one the proxy
	// and TLS sockets hold under their obfuscated names (c_SA, c_RA); these map one onto the other.
	internal partial class ProxySocket
	{
		ISocketFactory ISocket.Factory { get { return proxy; } }
		int ISocket.Timeout { get { return c_Q7A; } set { c_Q7A = value; } }
		bool ISocket.Connected { get { return c_BEB; } }
		EndPoint ISocket.LocalEndPoint { get { return c_CEB; } }
		EndPoint ISocket.RemoteEndPoint { get { return c_DEB; } }
		bool ISocket.Poll(int microSeconds, SelectMode mode) { return c_ODB(microSeconds, mode); }
		void ISocket.Connect(EndPoint remoteEndPoint) { c_QDB(remoteEndPoint); }
		void ISocket.Connect(string host, int port) { c_QDB(host, port); }
		int ISocket.Receive(byte[] buffer, int offset, int count, SocketFlags flags) { return c_WDB(buffer, offset, count, flags); }
		int ISocket.Send(byte[] buffer, int offset, int count, SocketFlags flags) { return c_UDB(buffer, offset, count, flags); }
		void ISocket.Shutdown(SocketShutdown how) { c_XDB(how); }
		void ISocket.Close() { c_ZDB(); }
	}

	internal partial class TlsSocket : ISocket
	{
		ISocketFactory ISocket.Factory { get { return null; } }
		int ISocket.Timeout { get { return Timeout; } set { Timeout = value; } }
		bool ISocket.Connected { get { return c_BEB; } }
		EndPoint ISocket.LocalEndPoint { get { return c_CEB; } }
		EndPoint ISocket.RemoteEndPoint { get { return c_DEB; } }
		bool ISocket.Poll(int microSeconds, SelectMode mode) { return c_ODB(microSeconds, mode); }
		void ISocket.Connect(EndPoint remoteEndPoint) { c_QDB(remoteEndPoint); }
		void ISocket.Connect(string host, int port) { c_QDB(host, port); }
		int ISocket.Receive(byte[] buffer, int offset, int count, SocketFlags flags) { return c_WDB(buffer, offset, count, flags); }
		int ISocket.Send(byte[] buffer, int offset, int count, SocketFlags flags) { return c_UDB(buffer, offset, count, flags); }
		void ISocket.Shutdown(SocketShutdown how) { c_XDB(how); }
		void ISocket.Close() { c_ZDB(); }
	}
}
