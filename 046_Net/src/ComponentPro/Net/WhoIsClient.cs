/*
 * Performs WHOIS queries over TCP, optionally through a proxy. Lookup and LookupAsync check the
 * domain name, then the private string-based QueryWhoIsServer picks the first server in the
 * WhoIsServers list whose Domain wildcard matches. It loads the embedded server list first when
 * the list is null or empty. The endpoint-based overload resolves and caches the server's
 * IPEndPoint, sends one query line and reads the whole reply. A reply from whois.internic.net is
 * scanned for a "Whois Server:" referral and, when one is found, the query is repeated against
 * that host. Proxy settings and Timeout are read on every query, so a change applies from the next
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using ComponentPro.Threading;

namespace ComponentPro.Net
{
	/// <summary>
	/// WhoIsClient help to query WHOIS host about domain name.
	/// </summary>
	public class WhoIsClient : Async
	{
        /// <summary>
        /// These ids travel through BeginInvokeMethod as plain integers, so LookupAsync and
        /// InvokeAsyncMethodWithArgArray must agree on each value.
        /// </summary>
        private enum AsyncMethodIds : int
        {
            Lookup = 0,
        }

		/// <summary>
		/// Constructs a new <see cref="WhoIsClient"/> instance.
		/// </summary>
		public WhoIsClient()
		{
			DoEarlyEvaluation();
		}

		/// <summary>
		/// Constructs a new <see cref="WhoIsClient"/> instance.
		/// </summary>
		public WhoIsClient(ProxyType proxyType, ProxyHttpConnectAuthMethod proxyAuthenticationMethod, string proxyHost, int proxyPort, string proxyUserName, string proxyPassword, string domain)
		{
			// Stores the proxy settings that every later ProxySocket is built from; the server
			// list keeps its empty initial value, so the first lookup loads the embedded list.
			_proxyType = proxyType;
			_proxyAuthMethod = proxyAuthenticationMethod;
			_proxyHost = proxyHost;
			_proxyPort = proxyPort;
			_proxyUserName = proxyUserName;
			_proxyPassword = proxyPassword;
			_proxyDomain = domain;
		}

		void DoEarlyEvaluation()
		{
			ComponentPro.Licensing.Common.LicenseManager.c_HC("ComponentPro.Netkit");
		}

		/// <summary>
		/// Queries one server. It connects through a ProxySocket built from the current proxy
		/// settings and Timeout, writes one query line and returns everything the server sends
		/// until it closes the connection. isInternicServer selects the "=" query form in place of
		/// the server's Syntax template.
		/// </summary>
		private DomainLookupResult QueryWhoIsServer(WhoIsServer whoIsServer, string domainToQuery, bool isInternicServer)
		{
			// The resolved endpoint is cached on the WhoIsServer, and setting Host or Port clears
			// it, so only the first query after such a change pays for parsing or DNS.
			if (whoIsServer.EndPoint == null)
			{
				IPAddress ipAddress;

				// Host is ipv4 or ipv6? create ip end point
				try 
				{
					// A literal IPv4 or IPv6 address parses directly; a host name makes Parse
					// throw FormatException, and the fallback takes the first address DNS returns.
					ipAddress = IPAddress.Parse(whoIsServer.Host);
				}
				catch (FormatException)
				{
					// Must be host name. resolve
					ipAddress = Dns.GetHostEntry(whoIsServer.Host).AddressList[0];
				}

				whoIsServer.EndPoint = new IPEndPoint(ipAddress, whoIsServer.Port);
			}

			string whoIsResult;

			ProxySocket client = new ProxySocket(ProxyType, ProxyHttpConnectAuthMethodMethod, ProxyHost, ProxyPort, ProxyUserName, ProxyPassword, ProxyDomain);
			// Stays null until the connection succeeds, so the finally block closes a stream only
			// if one was created.
			NetworkStream clientNetStream = null;
			client.Timeout = Timeout;

			try
			{
				client.Connect(whoIsServer.EndPoint);
				// Passing true gives the stream ownership of the socket, so closing the stream
				// also closes the socket.
				clientNetStream = new NetworkStream(client.Socket, true);

				string line;
				StreamWriter writer = new StreamWriter(clientNetStream);
				if (isInternicServer)
				{
					// Internic queries are prefixed with '=', e.g. "=example.com"; the server's
					// Syntax is ignored on this path.
					writer.WriteLine("=" + domainToQuery);
				}
				else
				{
					if (whoIsServer.Syntax != null)
					{
						// Syntax is a template whose {domain} placeholder takes the name, e.g.
						// "domain {domain}" with example.com sends "domain example.com"; with no
						// Syntax the bare name is sent.
						domainToQuery = whoIsServer.Syntax.Replace("{domain}", domainToQuery);
					}
					writer.WriteLine(domainToQuery);
				}
				// StreamWriter holds the query in its buffer until Flush, so reading before this
				// would wait on a server that has received nothing.
				writer.Flush();

				StringBuilder builder = new StringBuilder();
				StreamReader reader = new StreamReader(clientNetStream);
				// ReadLine returns null only once the server closes the connection, so the loop
				// gathers the complete reply and re-terminates every line with CRLF whatever
				// ending the server used.
				while ((line = reader.ReadLine()) != null)
				{
					builder.Append(line);
					builder.Append("\r\n");
				}
				whoIsResult = builder.ToString();
			}
			finally
			{
				if (clientNetStream != null)
				{
					clientNetStream.Close();
				}
				// Also closes the ProxySocket itself, which covers the case where Connect failed
				// and no stream exists.
				client.Close();
			}

			return new DomainLookupResult(whoIsResult, whoIsServer);
		}

		/// <summary>
		/// Look up the domain name.
		/// </summary>
		public DomainLookupResult Lookup(string domainToQuery)
		{
			// Null and empty names are rejected up front; otherwise the query runs synchronously
			// with no AsyncOperation and returns null when no server pattern matches.
			if (domainToQuery == null)
			{
                throw new ArgumentNullException("domainToQuery");
			}

            if (domainToQuery.Length == 0)
			{
				throw new ArgumentException(string.Format(Resources.StringParameterCannotBeEmpty, "domainToQuery"), "domainToQuery");
			}

            return QueryWhoIsServer(domainToQuery, null);
		}

        /// <summary>
        /// Shared by Lookup and the async dispatcher. Servers are tried strictly in list order and
        /// only the first match is queried, so more specific patterns must come before broad ones
        /// such as "*".
        /// </summary>
        private DomainLookupResult QueryWhoIsServer(string domainToQuery, AsyncOperation asyncOper)
        {
            // A null or empty list, including one assigned through WhoIsServers, triggers a reload
            // from the embedded resource that replaces the list.
            if (_whoIsServers == null || _whoIsServers.Count == 0)
            {
                LoadWhoIsServersFromResource();
            }

            int count = _whoIsServers.Count;
            for (int i = 0; i < count; ++i)
            {
                WhoIsServer whoIsServer = _whoIsServers[i];
                if (whoIsServer.IsMatch(domainToQuery))
                {
                    // Only an exact, case-sensitive host value of whois.internic.net turns on the
                    // referral handling below.
                    bool internicChainResult = whoIsServer.Host == "whois.internic.net";
                    DomainLookupResult result = QueryWhoIsServer(whoIsServer, domainToQuery, internicChainResult);

                    if (internicChainResult)
                    {
                        // The record is located by "Domain Name: " plus the upper-cased name, e.g.
                        // "Domain Name: EXAMPLE.COM". The referral search starts from there, so a
                        // "Whois Server:" line earlier in the reply is not picked up.
                        int pos = result.Result.IndexOf("Domain Name: " + domainToQuery.ToUpper());

                        if (pos != -1)
                        {
                            pos = result.Result.IndexOf("Whois Server:", pos, StringComparison.InvariantCultureIgnoreCase);

                            if (pos != -1)
                            {
                                int end = result.Result.IndexOf("\n", pos);
                                // 13 is the length of "Whois Server:", so the substring starts
                                // just after the label and ends before the newline. Trim drops the
                                // leading space and the CR, e.g. "Whois Server:
                                // whois.example.net\r\n" gives "whois.example.net".
                                string host = result.Result.Substring(pos + 13, end - pos - 13).Trim();
                                // The referred host is queried on port 43 with the plain query
                                // form. It is built anew each time, so its endpoint is resolved on
                                // every referral and it is never added to the list; its result
                                // replaces the registry reply.
                                result = QueryWhoIsServer(new WhoIsServer(host, 43, whoIsServer.Domain), domainToQuery, false);
                            }
                        }
                    }

                    return result;
                }
            }

            // No server pattern matched the name.
            return null;
        }

		/// <summary>
		/// Gets WHOIS servers which will process the specified domain.
		/// </summary>
		public WhoIsServer[] GetWhoIsServerForDomain(string domainName)
		{
			if (_whoIsServers == null || _whoIsServers.Count == 0)
			{
				LoadWhoIsServersFromResource();
			}

			List<WhoIsServer> whoIsServers = new List<WhoIsServer>();

			int count = _whoIsServers.Count;
			for (int i = 0; i < count; ++i)
			{
				WhoIsServer whoIsServer = _whoIsServers[i];
				if (whoIsServer.IsMatch(domainName))
				{
					whoIsServers.Add(whoIsServer);
				}
			}

			return whoIsServers.ToArray();
		}

		/// <summary>
		/// Load WhoIs server from embedded xml file.
		/// </summary>
		public void LoadWhoIsServersFromResource()
		{
			// Reads the definition embedded in this assembly under the fixed manifest name and
			// replaces the whole server list, discarding entries added before.
			TextReader textReader = new StreamReader(Assembly.GetExecutingAssembly()
                .GetManifestResourceStream("ComponentPro.Net.WhoIsServers.xml"));
			XmlSerializer serializer = new XmlSerializer(typeof(WhoIsServerDefinition));
			WhoIsServerDefinition definition = (WhoIsServerDefinition)serializer.Deserialize(textReader);
			textReader.Close();
			_whoIsServers = definition.Servers;
		}

		/// <summary>
		/// Load WhoIs servers definition from specified file
		/// </summary>
		public void LoadWhoIsServersFromXml(string fileName)
		{
			// A missing file fails before any reader is opened; on success the parsed list
			// replaces the current one.
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException();
			}
			TextReader textReader = new StreamReader(fileName);
			XmlReaderSettings settings = new XmlReaderSettings();
			// With DTD processing prohibited, a file that contains a DOCTYPE makes deserialization
			// throw.
			settings.ProhibitDtd = true;
			XmlReader xmlReader = XmlReader.Create(textReader, settings);
			XmlSerializer serializer = new XmlSerializer(typeof(WhoIsServerDefinition));
			WhoIsServerDefinition definition = (WhoIsServerDefinition)serializer.Deserialize(xmlReader);
			xmlReader.Close();
			textReader.Close();
			_whoIsServers = definition.Servers;
		}

		/// <summary>
		/// Gets or sets operation time out
		/// </summary>
		public int Timeout
		{
			// Copied into each ProxySocket just before it connects, so a change affects the next
			// query only.
			get { return _timeout; }
			set
			{
				_timeout = value;
			}
		}

		/// <summary>
		/// Gets or sets WhoIs Servers
		/// </summary>
		public List<WhoIsServer> WhoIsServers
		{
			// Setting null or an empty list makes the next lookup reload the embedded servers.
			set
			{
				_whoIsServers = value;
			}
			get
			{
				return _whoIsServers;
			}
		}

		/// <summary>
		/// Gets or sets ProxyType
		/// </summary>
		public ProxyType ProxyType
		{
			set
			{
				_proxyType = value;
			}
			get
			{
				return _proxyType;
			}
		}

		/// <summary>
		/// Gets or sets the Authentication Method of HTTP CONNECT Proxy. 
		/// </summary>
		/// <value>
		/// Even though setting this property, the ProxyType must be set as Http.
		/// </value>
		public ProxyHttpConnectAuthMethod ProxyHttpConnectAuthMethodMethod
		{
			set
			{
				_proxyAuthMethod = value;
			}
			get
			{
				return _proxyAuthMethod;
			}
		}

		/// <summary>
		/// Gets or sets the host name or IP address of the proxy server.
		/// </summary>
		public string ProxyHost
		{
			set
			{
				_proxyHost = value;
			}
			get
			{
				return _proxyHost;
			}
		}

		/// <summary>
		/// Gets or sets the port number of the proxy server.
		/// </summary>
		public int ProxyPort
		{
			set
			{
				_proxyPort = value;
			}
			get
			{
				return _proxyPort;
			}
		}

		/// <summary>
		/// Gets or sets the user's user name which is used to authenticate to the proxy server.
		/// </summary>
		public string ProxyUserName
		{
			set
			{
				_proxyUserName = value;
			}
			get
			{
				return _proxyUserName;
			}
		}

		/// <summary>
		/// Gets or sets the user's password which is used to authenticate to the proxy server.
		/// </summary>
		public string ProxyPassword
		{
			set
			{
				_proxyPassword = value;
			}
			get
			{
				return _proxyPassword;
			}
		}

		/// <summary>
		/// Gets or sets the domain to which the user belongs.
		/// </summary>
		public string ProxyDomain
		{
			set
			{
				_proxyDomain = value;
			}
			get
			{
				return _proxyDomain;
			}
		}

        /// <summary>
        /// Static dispatcher handed to BeginInvokeMethod. It casts the instance back to
        /// WhoIsClient, maps the integer id to AsyncMethodIds and runs the synchronous query, where
        /// args[0] is the domain passed by LookupAsync. Unknown ids throw ArgumentException.
        /// </summary>
        internal static object InvokeAsyncMethodWithArgArray(object instance, AsyncOperation asyncOperation, int methodId, params object[] args)
        {
            WhoIsClient client = (WhoIsClient)instance;
            AsyncMethodIds id = (AsyncMethodIds)methodId;

            switch (id)
            {
                case AsyncMethodIds.Lookup: return client.QueryWhoIsServer((string)args[0], asyncOperation);

                default: throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "WhoIsClient"));
            }
        }

        /// <summary>
        /// Gets or sets whether to raise event in the current thread using the current execution context.
        /// </summary>
        public bool InvokeFromCurrentThreads
        {
            get { return _invokeFromCurrentThread; }
            set { _invokeFromCurrentThread = value; }
        }        

        /// <summary>
        /// Occurs when an asynchronous lookup completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<DomainLookupResult> LookupCompleted;

        /// <summary>
        /// Raises the <see cref="LookupCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="ExtendedAsyncCompletedEventArgs{T}"/> that contains the event data.</param>
        protected virtual void OnLookupCompleted(object sender, ExtendedAsyncCompletedEventArgs<DomainLookupResult> e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot lead to invoking null.
            ExtendedAsyncCompletedEventHandler<DomainLookupResult> temp = LookupCompleted;
            if (temp != null)
            {
                temp(sender, e);
            }
        }

        /// <summary>
        /// Begins an asynchronous lookup of the domain name.
        /// </summary>
        public ExtendedAsyncResult<DomainLookupResult> LookupAsync(string domainToQuery, ExtendedAsyncCompletedEventHandler<DomainLookupResult> callback, object userState)
        {
            // The same checks as Lookup, made before anything is queued, so bad input throws on
            // the caller's thread.
            if (domainToQuery == null)
            {
                throw new ArgumentNullException("domainToQuery");
            }

            if (domainToQuery.Length == 0)
            {
                throw new ArgumentException(string.Format(Resources.StringParameterCannotBeEmpty, "domainToQuery"), "domainToQuery");
            }

            return this.BeginInvokeMethod<DomainLookupResult>(callback, userState, new InvokeAsyncMethodHandler(WhoIsClient.InvokeAsyncMethodWithArgArray), (int)AsyncMethodIds.Lookup, domainToQuery);
        }

        /// <summary>
        /// Begins an asynchronous lookup of the domain name.
        /// </summary>
        public ExtendedAsyncResult<DomainLookupResult> LookupAsync(string domainToQuery, object userState)
        {
            // Without an explicit callback, completion goes through OnLookupCompleted, which
            // raises LookupCompleted.
            return LookupAsync(domainToQuery, new ExtendedAsyncCompletedEventHandler<DomainLookupResult>(OnLookupCompleted), userState);
        }

        /// <summary>
        /// Begins an asynchronous lookup of the domain name.
        /// </summary>
        public ExtendedAsyncResult<DomainLookupResult> LookupAsync(string domainToQuery)
        {
            return LookupAsync(domainToQuery, new ExtendedAsyncCompletedEventHandler<DomainLookupResult>(OnLookupCompleted), null);
        }

		/// <summary>
		/// Default timeout, copied into every ProxySocket.
		/// </summary>
		private int _timeout = 10000;
		/// <summary>
		/// Starts empty, so the first lookup loads the embedded list.
		/// </summary>
		private List<WhoIsServer> _whoIsServers = new List<WhoIsServer>();
		private ProxyType _proxyType;
		private ProxyHttpConnectAuthMethod _proxyAuthMethod;
		private string _proxyHost;
		/// <summary>
		/// Default proxy port, used unless the constructor or ProxyPort sets another.
		/// </summary>
		private int _proxyPort = 1080;
		private string _proxyUserName;
		private string _proxyPassword;
		private string _proxyDomain;
        private bool _invokeFromCurrentThread;
    }
}
