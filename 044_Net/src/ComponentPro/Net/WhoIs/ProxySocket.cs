extern alias network;
using System.Net;
using System.Net.Sockets;
using ProxyClient = network::ComponentPro.Net.ProxyClient;

namespace ComponentPro.Net.WhoIs
{
	/// <summary>
	/// The connection that WhoIsClient opens to a WHOIS server, directly or through a SOCKS4/4a/5 or HTTP CONNECT
	/// proxy. The proxy protocols are the Network unit's: its ProxyClient connects, and this class hands the
	/// client the connected socket.
	/// </summary>
	internal class ProxySocket
	{
		readonly ProxyClient client;

		public ProxySocket(ProxyType proxyType, ProxyHttpConnectAuthMethod authMethod, string proxyHost, int proxyPort,
			string userName, string password, string domain)
		{
			// Both enum pairs hold the same members in the same order.
			client = new ProxyClient((network::ComponentPro.Net.ProxyType)proxyType,
				(network::ComponentPro.Net.ProxyHttpConnectAuthMethod)authMethod, proxyHost, proxyPort, userName, password, domain);
		}

		/// <summary>
		/// Milliseconds.
		/// </summary>
		public int Timeout
		{
			get { return client.Timeout; }
			set { client.Timeout = value; }
		}

		public Socket Socket
		{
			get { return client.ClientSocket; }
		}

		public void Connect(IPEndPoint endPoint)
		{
			client.Connect(endPoint);
		}

		public void Close()
		{
			client.Close();
		}
	}
}
