using System.Net;
using System.Net.Sockets;

namespace ComponentPro.Net
{
	// The readable socket contract (ISocket, ISocketFactory) that the terminal's channels call is the one the proxy
	// and TLS sockets hold as IStreamSocket, IStreamSocketFactory: their members implement both under the same
	// names, and only the factory, whose type differs, is mapped here.
	internal partial class ProxySocket
	{
		ISocketFactory ISocket.Factory { get { return proxy; } }
	}

	internal partial class TlsSocket : ISocket
	{
		ISocketFactory ISocket.Factory { get { return null; } }
	}
}
