using System.Text;

namespace ComponentPro.Net
{
	/// <summary>
	/// Proxy settings (type, server, credentials) that make proxy sockets for them.
	/// </summary>
	public class WebProxyEx : IStreamSocketFactory, ISocketFactory
	{
		private PortRange localPortRange = PortRange.Any;

		public WebProxyEx() { }

		// The constructors and the clone 094's FtpProxy calls.
		public WebProxyEx(ProxyType proxyType, string host, int port) { ProxyType = proxyType; Server = host; Port = port; }

		public WebProxyEx(ProxyType proxyType, string host, int port, string userName) : this(proxyType, host, port) { UserName = userName; }

		public WebProxyEx(ProxyType proxyType, ProxyHttpConnectAuthMethod authenticationMethod, string host, int port, System.Net.NetworkCredential credentials)
			: this(proxyType, authenticationMethod, host, port, false, credentials) { }

		public WebProxyEx(ProxyType proxyType, ProxyHttpConnectAuthMethod authenticationMethod, string host, int port, bool bypassOnLocal, System.Net.NetworkCredential credentials)
			: this(proxyType, host, port)
		{
			AuthenticationMethod = authenticationMethod;
			if (credentials != null) { UserName = credentials.UserName; Password = credentials.Password; Domain = credentials.Domain; }
		}

		public virtual WebProxyEx Clone()
		{
			WebProxyEx clone = CreateClone();
			clone.ProxyType = ProxyType; clone.AuthenticationMethod = AuthenticationMethod; clone.Server = Server; clone.Port = Port;
			clone.UserName = UserName; clone.Password = Password; clone.Domain = Domain; clone.Encoding = Encoding;
			clone.SendRetryTimeout = SendRetryTimeout; clone.LocalPortRange = LocalPortRange;
			return clone;
		}

		protected virtual WebProxyEx CreateClone() { return new WebProxyEx(); }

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

		IStreamSocket IStreamSocketFactory.CreateSocket()
		{
			return new ProxySocket(this);
		}

		ISocket ISocketFactory.CreateSocket()
		{
			return new ProxySocket(this);
		}
	}
}
