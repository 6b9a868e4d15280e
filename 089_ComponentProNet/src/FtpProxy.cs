using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents an FTP proxy server.
	/// The FtpProxy class implements the <see cref="System.Net.IWebProxy"/> interface so that an instance of this class
	/// can be specified in the Ftp.Proxy property to specify an HTTP CONNECT proxy server to be used for
	/// passing through the FTP requests.
	/// </summary>
	public class FtpProxy : System.Net.IWebProxy
	{
		/// <summary>
		/// Not written by serialization; the user name, domain and password below are kept as
		/// separate copies so they survive it.
		/// </summary>
		[NonSerialized]
		NetworkCredential credentials;
		/// <summary>
		/// Mirrors of the credential parts; the Credentials setter and the UserName, Password and
		/// Domain setters keep them in step with the credentials object.
		/// </summary>
		string username;
		string domain;
		string password;

		/// <summary>
		/// Default of 21 is only the starting value; the Port setter accepts 1 to 65535.
		/// </summary>
		int port = 21;
		FtpProxyType proxyType;
		FtpProxyHttpConnectAuthMethod authType;

		/// <summary>
		/// Host name or IP address as given; not validated here, and UpdateWebProxy builds a URI
		/// from it on every bypass check.
		/// </summary>
		string FtpProxyServer;
		/// <summary>
		/// Holds the bypass list, the local-bypass flag and the proxy address, which UpdateWebProxy
		/// rebuilds from the type, server and port.
		/// </summary>
		WebProxy webProxy = new WebProxy();
		Encoding m_encoding = StringEncodingUtilities.DefaultAnsiEncoding;

		/// <summary>Returns a System.String that represents the current System.Object.</summary>
		/// <returns>A System.String that represents the current System.Object.</returns>
		public override string ToString()
		{
			string typeName;
			switch (proxyType)
			{
				case FtpProxyType.DoubleLogin:
					typeName = "FTP DOUBLE LOGIN";
					break;
				case FtpProxyType.Open:
					typeName = "FTP OPEN";
					break;
				case FtpProxyType.Site:
					typeName = "FTP SITE";
					break;
				case FtpProxyType.User:
					typeName = "FTP USER";
					break;
				case FtpProxyType.None:
					return "none";
				case FtpProxyType.HttpConnect:
					typeName = "HTTP CONNECT";
					break;
				case FtpProxyType.Socks4:
					typeName = "SOCKS4";
					break;
				case FtpProxyType.Socks4A:
					typeName = "SOCKS4A";
					break;
				case FtpProxyType.Socks5:
					typeName = "SOCKS5";
					break;
				default:
					typeName = "UNKNOWN";
					break;
			}
			// Example: an HTTP CONNECT proxy on host p and port 8080 gives "HTTP CONNECT p:8080".
			return string.Format("{0} {1}:{2}", typeName, FtpProxyServer, port);
		}

		/// <summary>
		/// The copy shares the same bypass array and credentials object rather than duplicating
		/// them. Encoding is not copied, so the clone falls back to the default ANSI encoding.
		/// </summary>
		internal FtpProxy Clone()
		{
			return new FtpProxy()
			{
				ProxyType = this.ProxyType,
				AuthenticationMethod = this.AuthenticationMethod,
				Server = this.Server,
				Port = this.Port,
				BypassProxyOnLocal = this.BypassProxyOnLocal,
				BypassList = this.BypassList,
				Credentials = this.Credentials
			};
		}

		/// <summary>
		/// Gets or sets the host name or IP address of the proxy.
		/// </summary>
		public string Server
		{
			get { return FtpProxyServer; }
			set { FtpProxyServer = value; }
		}

		/// <summary>
		/// Gets or sets the port number to connect to on the proxy server.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">The value is less than 1.</exception>
		public int Port
		{
			get { return port; }
			set
			{
				// The upper bound is also checked even though the exception text mentions only the
				// lower one.
				if (value < 1 || value > 65535)
				{
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
				}
				port = value;
			}
		}

		public FtpProxyType ProxyType
		{
			get { return proxyType; }
			set
			{
				// Rejects casts of integers that are not named members, so the switches elsewhere
				// see only known types.
				if (!Enum.IsDefined(typeof(FtpProxyType), value))
				{
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
				}
				proxyType = value;
			}
		}

		/// <summary>Gets or sets authentiation method type.</summary>
		public FtpProxyHttpConnectAuthMethod AuthenticationMethod
		{
			get { return authType; }
			set
			{
				// The value is later cast directly to ProxyHttpConnectAuthMethod in GetSocket, so
				// only defined members may be stored.
				if (!Enum.IsDefined(typeof(FtpProxyHttpConnectAuthMethod), value))
				{
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
				}
				authType = value;
			}
		}

		/// <summary>Gets or sets the credentials to submit to the proxy server for authentication.</summary>
		/// <value>An <see cref="NetworkCredential"/> instance object.</value>
		/// <exception cref="NotSupportedException">The object set is not an NetworkCredential instance.</exception>
		public ICredentials Credentials
		{
			get { return credentials; }
			set 
			{
				// Null clears every mirrored part as well, so UserName, Password and Domain read
				// back null.
				if (value == null)
				{
					credentials = null;
					username = null;
					domain = null;
					password = null;
					return;
				}
				// Only NetworkCredential is accepted because its parts are copied out into the
				// mirror fields.
				if (!(value is NetworkCredential))
				{
					throw new NotSupportedException("Unsupported credential type.");
				}
				credentials = (NetworkCredential)value;
				username = credentials.UserName;
				domain = credentials.Domain;
				password = credentials.Password;
			}
		}

		/// <summary>Gets or sets the user name associated with the credentials.</summary>
		public string UserName
		{
			get { return username; }
			set
			{
				// A credentials object is created on demand, so setting a single part leaves the
				// other parts at the NetworkCredential defaults.
				if (credentials == null)
				{
					credentials = new NetworkCredential();
				}
				credentials.UserName = value;
				username = value;
			}
		}

		/// <summary>Gets or sets the password for the user name associated with the credentials.</summary>
		public string Password
		{
			get { return password; }
			set
			{
				if (credentials == null)
				{
					credentials = new NetworkCredential();
				}
				credentials.Password = value;
				password = value;
			}
		}

		/// <summary>Gets or sets the domain or computer name that verifies the credentials.</summary>
		public string Domain
		{
			get { return domain; }
			set 
			{
				if (credentials == null)
				{
					credentials = new NetworkCredential();
				}
				credentials.Domain = value;
				domain = value;
			}
		}

		/// <summary>
		/// Rebuilds webProxy.Address from the current type, server and port. Every proxy type other
		/// than None and SOCKS/HTTP CONNECT uses the "ftp" scheme.
		/// </summary>
		private void UpdateWebProxy()
		{
			string proxyAddress;
			IPEndPoint endPoint;

			switch (proxyType)
			{
				case FtpProxyType.None:
					webProxy.Address = null;
					return;
				case FtpProxyType.Socks4:
					proxyAddress = "socks4";
					break;
				case FtpProxyType.Socks4A:
					proxyAddress = "socks4a";
					break;
				case FtpProxyType.Socks5:
					proxyAddress = "socks5";
					break;
				case FtpProxyType.HttpConnect:
					proxyAddress = "http";
					break;
				default:
					proxyAddress = "ftp";
					break;
			}

			// A parsed non-IPv4 address, which in practice means IPv6, must be bracketed in a URI.
			// An unparsable host name is used unbracketed.
			endPoint = DirectSocket.ParseEndPoint(FtpProxyServer, port);
			if (endPoint == null || endPoint.AddressFamily == AddressFamily.InterNetwork)
			{
				webProxy.Address = new Uri(proxyAddress + "://" + FtpProxyServer + ":" + port);
			}
			else
			{
				webProxy.Address = new Uri(proxyAddress + "://[" + FtpProxyServer + "]:" + port);
			}
		}

		/// <summary>
		/// Returns the URI of a proxy.
		/// </summary>
		/// <param name="destination">A System.Uri that specifies the requested Internet resource.</param>
		/// <returns>A System.Uri instance that contains the URI of the proxy used to contact destination.</returns>
		public Uri GetProxy(Uri destination)
		{
			if (destination == null)
			{
				throw new ArgumentNullException("destination");
			}
			// When the proxy is bypassed, the destination itself is returned, following the
			// IWebProxy convention for a direct connection.
			if (IsBypassed(destination))
			{
				return destination;
			}
			else
			{
				return webProxy.Address;
			}
		}

		/// <summary>
		/// Indicates that the proxy should not be used for the specified host.
		/// </summary>
		/// <param name="host">The System.Uri of the host to check.</param>
		/// <returns>true if the proxy server should not be used for host; otherwise, false.</returns>
		public bool IsBypassed(Uri host)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}

			// Refreshed on every call, so changes to Server, Port or ProxyType take effect without
			// an explicit update step.
			UpdateWebProxy();

			if (webProxy.Address == null)
			{
				// A null address means the type is None, so every host goes direct.
				return true;
			}
			// Handled here so that BypassProxyOnLocal alone decides loopback targets when the
			// proxy itself is on loopback.
			if (webProxy.Address.IsLoopback && host.IsLoopback)
			{
				return webProxy.BypassProxyOnLocal;
			}
			return webProxy.IsBypassed(host);
		}

		/// <summary>
		/// Indicates that the proxy should not be used for the specified host.
		/// </summary>
		/// <param name="hostName">The host to be check.</param>
		/// <param name="port">The port to be check.</param>
		/// <returns>true if the proxy server should not be used for host; otherwise, false.</returns>
		public bool IsBypassed(string hostName, int port)
		{
			// Builds an ftp URI using the same bracket rule as UpdateWebProxy, then defers to the
			// Uri overload.
			IPEndPoint endPoint = DirectSocket.ParseEndPoint(hostName, port);
			Uri uri;
			if (endPoint == null || endPoint.AddressFamily == AddressFamily.InterNetwork)
			{
				uri = new Uri("ftp://" + hostName + ":" + port);
			}
			else
			{
				uri = new Uri("ftp://[" + hostName + "]:" + port);
			}
			return IsBypassed(uri);
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use the proxy server for
		/// local addresses.
		/// </summary>
		public bool BypassProxyOnLocal
		{
			get { return webProxy.BypassProxyOnLocal; }
			set { webProxy.BypassProxyOnLocal = value; }
		}

		/// <summary>Gets the addresses of servers whose traffic does not pass through the proxy server.</summary>
		public ArrayList BypassArrayList
		{
			get { return webProxy.BypassArrayList; }
		}

		/// <summary>Gets or sets a list of addresses that do not use the proxy server.</summary>
		public string[] BypassList
		{
			get
			{
				return webProxy.BypassList;
			}
			set
			{
				// Null is refused here, so an existing bypass list can only be replaced with an
				// array, possibly an empty one.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				webProxy.BypassList = value;
			}
		}

		internal bool IsHttpConnect
		{
			get { return proxyType == FtpProxyType.HttpConnect; }
		}

		/// <summary>
		/// Gets or sets the text encoding to be used for encoding or decoding of respones send from the server.
		/// The default is ANSI encoding.
		/// </summary>
		public Encoding Encoding
		{
			get { return m_encoding; }
			set { m_encoding = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class.
		/// </summary>
		public FtpProxy()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class.
		/// </summary>
		/// <param name="proxyType">The type of the proxy to be used when connecting to the server.</param>
		/// <param name="host">The host of the proxy.</param>
		/// <param name="port">The port of the proxy.</param>
		public FtpProxy(FtpProxyType proxyType, string host, int port)
		{
			ProxyType = proxyType;
			Server = host;
			Port = port;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class.
		/// </summary>
		/// <param name="proxyType">The type of the proxy to be used when connecting to the server.</param>
		/// <param name="host">The host of the proxy.</param>
		/// <param name="port">The port of the proxy.</param>
		/// <param name="username">The username to be used for authenticating the user with the proxy.</param>
		public FtpProxy(FtpProxyType proxyType, string host, int port, string username)
		{
			ProxyType = proxyType;
			Server = host;
			Port = port;
			// An empty password is stored rather than null.
			Credentials = new NetworkCredential(username, "");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class.
		/// </summary>
		/// <param name="proxyType">The type of the proxy to be used when connecting to the server.</param>
		/// <param name="host">The host of the proxy.</param>
		/// <param name="port">The port of the proxy.</param>
		/// <param name="credentials">The credentials to be used for authenticating the user with the proxy.</param>
		public FtpProxy(FtpProxyType proxyType, string host, int port, NetworkCredential credentials)
		{
			ProxyType = proxyType;
			Server = host;
			Port = port;
			Credentials = credentials;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class.
		/// </summary>
		/// <param name="proxyType">The type of the proxy to be used when connecting to the server.</param>
		/// <param name="host">The host of the proxy.</param>
		/// <param name="port">The port of the proxy.</param>
		/// <param name="bypassOnLocal">Specifies whether the proxy should not be used when in-network is determined.</param>
		/// <param name="credentials">The credentials to be used for authenticating the user with the proxy.</param>
		public FtpProxy(FtpProxyType proxyType, string host, int port, bool bypassOnLocal, NetworkCredential credentials)
		{
			ProxyType = proxyType;
			Server = host;
			Port = port;
			BypassProxyOnLocal = bypassOnLocal;
			Credentials = credentials;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class.
		/// </summary>
		/// <param name="proxyType">The type of the proxy to be used when connecting to the server.</param>
		/// <param name="authenticationMethod">Authentication method for SOCKS5 or HTTP CONNECT proxy.</param>
		/// <param name="host">The host of the proxy.</param>
		/// <param name="port">The port of the proxy.</param>
		/// <param name="bypassOnLocal">Specifies whether the proxy should not be used when in-network is determined.</param>
		/// <param name="credentials">The credentials to be used for authenticating the user with the proxy.</param>
		public FtpProxy(FtpProxyType proxyType, FtpProxyHttpConnectAuthMethod authenticationMethod, string host, int port, bool bypassOnLocal, NetworkCredential credentials)
		{
			ProxyType = proxyType;
			AuthenticationMethod = authenticationMethod;
			Server = host;
			Port = port;
			BypassProxyOnLocal = bypassOnLocal;
			Credentials = credentials;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class.
		/// </summary>
		/// <param name="proxyType">The type of the proxy to be used when connecting to the server.</param>
		/// <param name="host">The host of the proxy.</param>
		/// <param name="port">The port of the proxy.</param>
		/// <param name="bypassOnLocal">Specifies whether the proxy should not be used when in-network is determined.</param>
		/// <param name="bypassList">An array of servers can connect to without using the proxy. A server may be specified
		/// as a regular expression match.</param>
		/// <param name="credentials">The credentials to be used for authenticating the user with the proxy.</param>
		public FtpProxy(FtpProxyType proxyType, string host, int port, bool bypassOnLocal, string[] bypassList, NetworkCredential credentials)
		{
			ProxyType = proxyType;
			Server = host;
			Port = port;
			BypassProxyOnLocal = bypassOnLocal;
			BypassList = bypassList;
			Credentials = credentials;
		}

		/// <summary>
		/// Builds a fresh socket that connects through this proxy. Every FTP-level proxy type maps
		/// to None here, so those connect directly.
		/// </summary>
		internal SocketAdapter GetSocket(PortRange portRange)
		{
			ProxyType type;
			switch (proxyType)
			{
				case FtpProxyType.Socks4:
					type = ComponentPro.Net.ProxyType.Socks4;
					break;
				case FtpProxyType.Socks4A:
					type = ComponentPro.Net.ProxyType.Socks4A;
					break;
				case FtpProxyType.Socks5:
					type = ComponentPro.Net.ProxyType.Socks5;
					break;
				case FtpProxyType.HttpConnect:
					type = ComponentPro.Net.ProxyType.HttpConnect;
					break;
				default:
					type = ComponentPro.Net.ProxyType.None;
					break;
			}

			string username = null;
			string password = null;
			string domain = null;
			// Credentials are sent only to a SOCKS or HTTP CONNECT proxy, never when connecting
			// directly.
			if (type != ComponentPro.Net.ProxyType.None && credentials != null)
			{
				username = credentials.UserName;
				password = credentials.Password;
				domain = credentials.Domain;
			}

			// Relies on the two enums sharing their numeric values; the setter has already ensured
			// authType is a defined member.
			ProxyHttpConnectAuthMethod connectType = (ProxyHttpConnectAuthMethod)authType;
			IProxy proxy = new WebProxyEx(type, connectType, FtpProxyServer, port,
				username, password, domain);
			proxy.LocalPortRange = portRange;
			proxy.Encoding = m_encoding;
			return proxy.GetSocket();
		}
	}
}
