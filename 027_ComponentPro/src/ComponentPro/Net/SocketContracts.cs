using System.Net;
using System.Net.Sockets;

namespace ComponentPro.Net
{
	// The readable socket contract (ISocket, ISocketFactory) that the terminal's channels call is the one the proxy
	// and TLS sockets hold as IStreamSocket, IStreamSocketFactory; these map one onto the other.
	internal partial class ProxySocket
	{
		ISocketFactory ISocket.Factory { get { return proxy; } }
		int ISocket.Timeout { get { return Timeout; } set { Timeout = value; } }
		bool ISocket.Connected { get { return Connected; } }
		EndPoint ISocket.LocalEndPoint { get { return LocalEndPoint; } }
		EndPoint ISocket.RemoteEndPoint { get { return RemoteEndPoint; } }
		bool ISocket.Poll(int microSeconds, SelectMode mode) { return Poll(microSeconds, mode); }
		void ISocket.Connect(EndPoint remoteEndPoint) { Connect(remoteEndPoint); }
		void ISocket.Connect(string host, int port) { Connect(host, port); }
		int ISocket.Receive(byte[] buffer, int offset, int count, SocketFlags flags) { return Receive(buffer, offset, count, flags); }
		int ISocket.Send(byte[] buffer, int offset, int count, SocketFlags flags) { return Send(buffer, offset, count, flags); }
		void ISocket.Shutdown(SocketShutdown how) { Shutdown(how); }
		void ISocket.Close() { Close(); }
	}

	internal partial class TlsSocket : ISocket
	{
		ISocketFactory ISocket.Factory { get { return null; } }
		int ISocket.Timeout { get { return Timeout; } set { Timeout = value; } }
		bool ISocket.Connected { get { return Connected; } }
		EndPoint ISocket.LocalEndPoint { get { return LocalEndPoint; } }
		EndPoint ISocket.RemoteEndPoint { get { return RemoteEndPoint; } }
		bool ISocket.Poll(int microSeconds, SelectMode mode) { return Poll(microSeconds, mode); }
		void ISocket.Connect(EndPoint remoteEndPoint) { Connect(remoteEndPoint); }
		void ISocket.Connect(string host, int port) { Connect(host, port); }
		int ISocket.Receive(byte[] buffer, int offset, int count, SocketFlags flags) { return Receive(buffer, offset, count, flags); }
		int ISocket.Send(byte[] buffer, int offset, int count, SocketFlags flags) { return Send(buffer, offset, count, flags); }
		void ISocket.Shutdown(SocketShutdown how) { Shutdown(how); }
		void ISocket.Close() { Close(); }
	}
}
