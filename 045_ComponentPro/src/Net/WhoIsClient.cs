/*
 * Looks up domain registration text over the WhoIs protocol, optionally through a proxy. A
 * WhoIsClient holds a list of WhoIsServer entries. The list is loaded from an embedded XML
 * resource whenever it is null or empty, or it can be loaded from an XML file or assigned
 * directly. Lookup and LookupAsync validate the name, then LookupCore picks the first server whose
 * Domain wildcard matches, and QueryServer sends one query line and reads the reply until the
 * connection closes. A reply from whois.internic.net is searched for a referral host, which is
 * then queried instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    /// <summary>
    /// Pairs the raw reply text with the server that produced it; after an internic referral this
    /// is the referred server, not the list entry.
    /// </summary>
    public class DomainLookupResult
    {
        private readonly string result;
        private readonly WhoIsServer whoIsServer;

        internal DomainLookupResult(string result, WhoIsServer server)
        {
            this.result = result;
            whoIsServer = server;
        }

        public string Result
        {
            get { return result; }
        }

        public WhoIsServer WhoIsServer
        {
            get { return whoIsServer; }
        }
    }

    public class WhoIsClient : c_DM
    {
        /// <summary>
        /// Copied into each ProxySocket's Timeout before it connects; default 10000.
        /// </summary>
        private int timeout = 10000;
        /// <summary>
        /// Searched in order by LookupCore and GetWhoIsServerForDomain, so earlier entries take
        /// priority over later ones that match the same name.
        /// </summary>
        private List<WhoIsServer> whoIsServers = new List<WhoIsServer>();
        private ProxyType proxyType;
        private ProxyHttpConnectAuthMethod proxyAuthMethod;
        private string proxyHost;
        /// <summary>
        /// Proxy settings default to port 1080 until a constructor or property changes them.
        /// </summary>
        private int proxyPort = 1080;
        private string proxyUserName;
        private string proxyPassword;
        private string proxyDomain;
		private bool invokeFromCurrentThreads = false;

        /// <summary>
        /// Replaces the whole server list with the definition embedded in the assembly; called
        /// automatically when the list is null or empty.
        /// </summary>
        public void LoadWhoIsServersFromResource()
        {
            TextReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("ComponentPro.Net.WhoIsServers.xml"));
            XmlSerializer serializer = new XmlSerializer(typeof(WhoIsServerDefinition));
            WhoIsServerDefinition definition = (WhoIsServerDefinition)serializer.Deserialize(reader);

            reader.Close();

            WhoIsServers = definition.Servers;
        }

        /// <summary>
        /// Replaces the whole server list with one read from a file, and throws
        /// FileNotFoundException first if the path does not exist.
        /// </summary>
        public void LoadWhoIsServersFromXml(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException();

            TextReader reader = new StreamReader(fileName);
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are ignored and no resolver is set, so the file cannot pull in external
            // entities or documents during deserialization.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            XmlSerializer serializer = new XmlSerializer(typeof(WhoIsServerDefinition));
            WhoIsServerDefinition definition = (WhoIsServerDefinition)serializer.Deserialize(XmlReader.Create(reader, settings));

            reader.Close();

            WhoIsServers = definition.Servers;
        }

        private void CheckLicense()
        {
            ComponentPro.Licensing.Common.LicenseManager.c_K5( "ComponentPro.Netkit" );
        }

        public WhoIsClient()
        {
			CheckLicense();
        }

        /// <summary>
        /// These proxy settings are passed to every ProxySocket that QueryServer creates.
        /// </summary>
        public WhoIsClient( ProxyType proxyType, ProxyHttpConnectAuthMethod proxyAuthenticationMethod, string proxyHost, int proxyPort, string proxyUserName, string proxyPassword, string domain )
        {
            this.proxyType = proxyType;
            proxyAuthMethod = proxyAuthenticationMethod;
            this.proxyHost = proxyHost;
            this.proxyPort = proxyPort;
            this.proxyUserName = proxyUserName;
            this.proxyPassword = proxyPassword;
            proxyDomain = domain;
        }

        /// <summary>
        /// Sends one query to one server and returns everything the server writes before closing
        /// the connection, with each line ended by Environment.NewLine.
        /// </summary>
        private DomainLookupResult QueryServer(WhoIsServer server, string query, bool exactMatchQuery)
        {
            IPAddress address;

            // The resolved endpoint is cached on the server object; the Host and Port setters
            // clear it so the next query resolves again.
            if (server.endPoint == null)
            {
                try
                {
                    address = IPAddress.Parse(server.Host);
                }
                catch (FormatException)
                {
                    // A host that is not an IP literal goes through DNS, and only the first
                    // returned address is used.
                    address = Dns.GetHostEntry(server.Host).AddressList[0];
                }

                server.endPoint = new IPEndPoint(address, server.Port);
            }

            ProxySocket socket = new ProxySocket(proxyType, proxyAuthMethod, proxyHost, proxyPort, proxyUserName, proxyPassword, proxyDomain);
            NetworkStream stream = null;

            string result;
            socket.Timeout = timeout;

            try
            {
                socket.Connect(server.endPoint);
                // The stream is given ownership of the socket, so closing the stream in the
                // finally block also closes the socket.
                stream = new NetworkStream(socket.Socket, true);

                string line;
                StreamWriter writer = new StreamWriter(stream);

                if (exactMatchQuery)
                {
                    // Exact-match queries are sent as "=" plus the name, for example
                    // "=example.com", and any Syntax template is bypassed.
                    writer.WriteLine("=" + query);
                }
                else
                {
                    if (server.Syntax != null)
                    {
                        // The template wraps the name, so a Syntax of "domain {domain}" with
                        // "example.com" sends "domain example.com".
                        query = server.Syntax.Replace("{domain}", query);
                    }

                    writer.WriteLine(query);
                }

                writer.Flush();
                StringBuilder sb = new StringBuilder();
                StreamReader reader = new StreamReader(stream);

                // ReadLine returns null only when the server closes the stream, so the loop ends
                // at connection close or when the socket's timeout makes a read fail.
                while ((line = reader.ReadLine()) != null)
                {
                    sb.Append(line);
                    sb.Append(Environment.NewLine);
                }

                result = sb.ToString();
            }
            finally
            {
                // The stream is null if Connect threw, so only the socket is closed in that case.
                if (stream != null)
                {
                    stream.Close();
                }

                socket.Close();
            }

            return new DomainLookupResult(result, server);
        }

        public DomainLookupResult Lookup(string domainToQuery)
        {
            if (domainToQuery == null)
            {
                throw new ArgumentNullException("domainToQuery");
            }

            if (domainToQuery.Length == 0)
            {
                throw new ArgumentException(string.Format(Messages.ParameterCannotBeEmpty, "domainToQuery"), "domainToQuery");
            }

            return LookupCore(domainToQuery, null);
        }

        /// <summary>
        /// Returns null when no server in the list matches the name.
        /// </summary>
        private DomainLookupResult LookupCore(string domain, AsyncOperation asyncOperation)
        {
            bool exactMatchQuery;
            DomainLookupResult result;

            if (WhoIsServers == null || WhoIsServers.Count == 0)
                LoadWhoIsServersFromResource();

            for (int i = 0; i < WhoIsServers.Count; i++)
            {
                WhoIsServer server = WhoIsServers[i];

                // The first matching server wins; later matches are never queried.
                if (server.MatchesDomain(domain))
                {
                    // Only this exact host gets the exact-match query and the referral handling
                    // below.
                    exactMatchQuery = server.Host == "whois.internic.net";
                    result = QueryServer(server, domain, exactMatchQuery);

                    if (exactMatchQuery)
                    {
                        // The name is upper-cased for this search, so "example.com" looks for
                        // "Domain Name: EXAMPLE.COM".
                        int index = result.Result.IndexOf("Domain Name: " + domain.ToUpper());

                        if (index != -1)
                        {
                            // The referral search starts at the domain's own record and ignores
                            // case.
                            index = result.Result.IndexOf("Whois Server:", index, StringComparison.InvariantCultureIgnoreCase);
                            if (index != -1)
                            {
                                int indexStart = result.Result.IndexOf("\n", index);
                                // The label "Whois Server:" is 13 characters long, so the host is
                                // the trimmed text between the label and the next newline. For
                                // example, "Whois Server: whois.example.net" yields
                                // "whois.example.net".
                                string whoIsServer = result.Result.Substring(index + 13, indexStart - index - 13).Trim();
                                // The referral is queried on port 43 with no Syntax template. Its
                                // result replaces the first one, so the caller sees only the
                                // referred server's reply.
                                result = QueryServer(new WhoIsServer(whoIsServer, 43, server.Domain), domain, false);
                            }
                        }
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns every matching server in list order, or an empty array when none match.
        /// </summary>
        public WhoIsServer[] GetWhoIsServerForDomain(string domainName)
        {
            if (WhoIsServers == null || WhoIsServers.Count == 0)
                LoadWhoIsServersFromResource();

            List<WhoIsServer> servers = new List<WhoIsServer>();

            for (int i = 0; i < WhoIsServers.Count; i++)
            {
                WhoIsServer server = WhoIsServers[i];

                if (server.MatchesDomain(domainName))
                {
                    servers.Add(server);
                }
            }

            return servers.ToArray();
        }

        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        public List<WhoIsServer> WhoIsServers
        {
            get { return whoIsServers; }
            set { whoIsServers = value; }
        }

        public ProxyType ProxyType
        {
            get { return proxyType; }
            set { proxyType = value; }
        }

        public ProxyHttpConnectAuthMethod ProxyHttpConnectAuthMethodMethod
        {
            get { return proxyAuthMethod; }
            set { proxyAuthMethod = value; }
        }

        public string ProxyHost
        {
            get { return proxyHost; }
            set { proxyHost = value; }
        }

        public int ProxyPort
        {
            get { return proxyPort; }
            set { proxyPort = value; }
        }

        public string ProxyUserName
        {
            get { return proxyUserName; }
            set { proxyUserName = value; }
        }

        public string ProxyPassword
        {
            get { return proxyPassword; }
            set { proxyPassword = value; }
        }

        public string ProxyDomain
        {
            get { return proxyDomain; }
            set { proxyDomain = value; }
        }

        /// <summary>
        /// Dispatcher used by LookupAsync: the method id selects the operation, and args carry its
        /// arguments in order.
        /// </summary>
        internal static object InvokeAsyncMethod(object instance, AsyncOperation asyncOperation, int methodId, params object[] args)
        {

        WhoIsClient client=(WhoIsClient) instance;
            AsyncMethod method=(AsyncMethod)methodId;
            switch( method ) {
case AsyncMethod.LookupDomain:
return client.LookupCore( (string) args[ 0 ], asyncOperation );
// Any id other than LookupDomain (0) is rejected.
default: throw new ArgumentException( string.Format( "Unexpected async method id: {0} of {1}.", (int) method, "WhoIsClient" ) );            }
        }

		public bool InvokeFromCurrentThreads {
			get {
				return invokeFromCurrentThreads; 
			} 
			set { 
				invokeFromCurrentThreads = value; 
			}
		}

        private enum AsyncMethod
        {
            LookupDomain = 0,
        }

        /// <summary>
        /// Occurs when an asynchronous WhoIs lookup operation completes.
        /// </summary>
        [DescriptionAttribute("Occurs when an asynchronous WhoIs lookup operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<DomainLookupResult> LookupCompleted;

        /// <summary>
        /// Raises the Lookup Completed event.
        /// </summary>
        /// <param name="e">Event parameters.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnLookupCompleted(object sender, ExtendedAsyncCompletedEventArgs<DomainLookupResult> e)
        {
            if (LookupCompleted != null)
                LookupCompleted.Invoke(sender, e);
        }
		
		/// <summary>
		/// The argument checks run before the task is created, so bad input throws to the caller
		/// instead of surfacing through the task or callback.
		/// </summary>
		public Task<DomainLookupResult> LookupAsync(string domainToQuery, ExtendedAsyncCompletedEventHandler<DomainLookupResult> callback, Object userState = null) {

			if (domainToQuery == null)
			{
				throw new ArgumentNullException("domainToQuery");
			}

			if (domainToQuery.Length == 0)
			{
				throw new ArgumentException(string.Format(Messages.ParameterCannotBeEmpty, "domainToQuery"), "domainToQuery");
			}

			// The 0 here is AsyncMethod.LookupDomain, which InvokeAsyncMethod maps to LookupCore
			// with domainToQuery as its argument.
			return c_EM.c_HM<DomainLookupResult>(this, callback, userState, new c_QYH(InvokeAsyncMethod), 0, new Object[] { domainToQuery });
			   
            }

		/// <summary>
		/// Routes completion through OnLookupCompleted, so subscribers to LookupCompleted are
		/// notified.
		/// </summary>
		public Task<DomainLookupResult> LookupAsync(string domainToQuery, Object userState = null) {
				return this.LookupAsync(domainToQuery, OnLookupCompleted, userState);
		}
    }
}
