using System.Text;

namespace ComponentPro.Net
{
	/// <summary>
	/// Proxy settings (type, server, credentials) that make proxy sockets for them.
	/// </summary>
	public class WebProxyEx : c_RA, ISocketFactory
	{
		private PortRange localPortRange = PortRange.Any;

		public ProxyType ProxyType { get; set; }

		public ProxyHttpConnectAuthMethod AuthenticationMethod { get; set; }

		public string Server { get; set; }

		public int Port { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		public string Domain { get; set; }

		public Encoding Encoding { get; set; }

		/// <summary>
		/// Milliseconds a send of one block may keep retrying; 0 or less uses the socket timeout.
		/// </summary>
		public int SendRetryTimeout { get; set; }

		/// <summary>
		/// Null falls back to PortRange.Any.
		/// </summary>
		public PortRange LocalPortRange
		{
			get { return localPortRange; }
			set { localPortRange = value ?? PortRange.Any; }
		}

		/// <summary>
		/// A destination is bypassed (connected to directly) when no proxy is set.
		/// </summary>
		public bool IsBypassed(string host, int port)
		{
			return ProxyType == ProxyType.None || string.IsNullOrEmpty(Server);
		}

		c_SA c_RA.c_NDB()
		{
			return new ProxySocket(this);
		}

		ISocket ISocketFactory.CreateSocket()
		{
			return new ProxySocket(this);
		}
	}
}
