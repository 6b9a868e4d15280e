using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using ComponentPro.Net;
using System.Net;
using System.Xml.Serialization;
using System.Reflection;
using System.IO;
using System.Net.Sockets;
using ComponentPro.Net.WhoIs;

namespace ComponentPro.Net
{
	/// <summary>
    /// UltimateDomainWhoIs provides convenience methods to perform 
	/// domain registration, user, mailbox and related lookups against 
	/// Whois databases.
	/// </summary>
    [ToolboxBitmap(typeof(WhoIsClient), "WhoIsClient.bmp"),
	Description("UltimateDomainWhoIs provides convenience methods to perform domain registration, user, mailbox and " +
                "related lookups against Whois databases."), ToolboxItem(true)]
    public class WhoIsClient : System.ComponentModel.Component, IAsyncOperationOwner
    {
		AsyncOperation IAsyncOperationOwner.CurrentOperation { get; set; }
		ProxyType					proxyType;
		ProxyHttpConnectAuthMethod	proxyHttpConnectAuthMethod;
		string						proxyHost;
		string						proxyUserName;
		string						proxyPassword;
        string                      proxyDomain;
        bool                        invokeFromCurrentThreads;

		/// <summary>
		/// Milliseconds; the value is handed to the proxy socket on every connection.
		/// </summary>
		int							timeout = 10000;
		/// <summary>
		/// Starts empty; the first lookup loads the built-in list when it is null or empty.
		/// </summary>
		List<WhoIsServer>		whoIsServers=new List<WhoIsServer>();
		int							proxyPort = 1080;


		/// <summary>
		/// Loads whois servers from the embedded whois servers definition file.
		/// </summary>
		public void LoadWhoIsServersFromResource()
		{
			// The resource name must match the embedded file's namespace and name, or the stream
			// is null and reading fails.
			TextReader reader=new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(
				"ComponentPro.Net.WhoIsServers.xml"));
			XmlSerializer serializer = new XmlSerializer(typeof(WhoIsServerDefinition));
			WhoIsServerDefinition definition =  (WhoIsServerDefinition)serializer.Deserialize(reader);
			reader.Close();

			// The whole list is replaced; cached endpoints on the old servers are dropped with it.
			WhoIsServers = definition.Servers;
		}

		/// <summary>
		/// Loads whois servers from a given whois server definition file.
		/// </summary>
		/// <param name="fileName">A filename of an whois server definition file in xml format.</param>
		public void LoadWhoIsServersFromXml (string fileName)
		{
            // Throws before opening so that a missing file gives FileNotFoundException, not an
            // error from the reader.
            if (!File.Exists(fileName))
                throw new FileNotFoundException();

			TextReader reader=new StreamReader(fileName);
			XmlSerializer serializer = new XmlSerializer(typeof(WhoIsServerDefinition));
			WhoIsServerDefinition definition =  (WhoIsServerDefinition)serializer.Deserialize(reader);
			reader.Close();

			WhoIsServers = definition.Servers;
		}


		#region Public Constructors
		/// <summary>
		/// Creates an instance of WhoIsClient.
		/// </summary>
		public WhoIsClient () : base ()
		{
			Init();
		}

		/// <summary>
		/// Creates an instance of WhoIsClient using the container int the designer.
		/// </summary>
		/// <param name="container">The container to hold the client instance.</param>
		public WhoIsClient(IContainer container) : base ()
		{
            if (container == null)
                throw new ArgumentNullException("container");

			Init();

			// The container is added only after Init, so the designer never holds an instance that
			// has not been set up.
			container.Add (this);
		}

		void Init()
		{
			ComponentPro.Licensing.Common.LicenseManager.CheckLicense("ComponentPro.Netkit");
		}


        /// <summary>
		/// Initializes an instance of WhoIsClient with the specified proxy type, proxy authentication method, proxy host, 
		/// proxy port, proxy user name, proxy password, and proxy domain.
		/// </summary>
		/// <param name="proxyType">Type of proxy.</param>
        /// <param name="proxyAuthenticationMethod">Authentication method.</param>
        /// <param name="proxyHost">Proxy server host.</param>
		/// <param name="proxyPort">Port of proxy server.</param>
		/// <param name="proxyUserName">User name to authenticate the proxy server.</param>
		/// <param name="proxyPassword">Password to authenticate the proxy server.</param>
		/// <param name="domain">Domain to authenticate the proxy server.</param>
        public WhoIsClient(ProxyType proxyType, ProxyHttpConnectAuthMethod proxyAuthenticationMethod, 
            string proxyHost, int proxyPort, string proxyUserName, string proxyPassword, string domain) : this()
        {
			this.proxyType				= proxyType;
			this.proxyHttpConnectAuthMethod		= proxyAuthenticationMethod;
            this.proxyHost              = proxyHost;
            this.proxyPort              = proxyPort;
			this.proxyUserName			= proxyUserName;
			this.proxyPassword			= proxyPassword;
            this.proxyDomain            = domain;
		}
		#endregion


		#region Interal Methods
		/// <summary>
		/// Sends a single query to a single server and reads the reply until the server closes the
		/// connection.
		/// </summary>
		DomainLookupResult LookupCore (WhoIsServer whoIsServer, string domainToQuery, bool isSecondLookUp)
		{
			// The resolved endpoint is cached on the server object and is reset only when Host or
			// Port is set.
			if (whoIsServer.ResolvedEndPoint == null)
			{
				IPAddress ipAddress;
				try
				{
					ipAddress = IPAddress.Parse (whoIsServer.Host);
				}
				catch (FormatException)
				{
					// Host is not an IP literal, so it is resolved through DNS and the first
					// address returned is used.
					ipAddress = Dns.GetHostEntry (whoIsServer.Host).AddressList [0];
				}

				whoIsServer.ResolvedEndPoint = new IPEndPoint (ipAddress, whoIsServer.Port);
			}

			string result;
			ProxySocket proxySocket = new ProxySocket (proxyType, proxyHttpConnectAuthMethod, proxyHost, proxyPort, proxyUserName,
				proxyPassword, proxyDomain);
			NetworkStream stream =null;
			proxySocket.Timeout = timeout;
			try
			{
				proxySocket.Connect(whoIsServer.ResolvedEndPoint);

				// The stream owns the socket, so closing the stream closes the socket too.
				stream=new NetworkStream(proxySocket.Socket, true);
				StreamWriter writer=new StreamWriter(stream) { NewLine = "\r\n" }; // RFC 3912 ends the query with CR LF
				// A referral-capable first query is sent as "=domain" and does not use the
				// server's Syntax template.
				if (isSecondLookUp)
					writer.WriteLine("="+domainToQuery);
				else
				{
					if (whoIsServer.Syntax != null)
						domainToQuery = whoIsServer.Syntax.Replace("{domain}", domainToQuery);

					writer.WriteLine(domainToQuery);
				}
				writer.Flush();

				StringBuilder sb = new StringBuilder();
				StreamReader reader = new StreamReader(stream);
				string line;
				// Every line ends with Environment.NewLine whatever the server sent, so a result
				// holds no bare "\r".
				while ((line=reader.ReadLine())!=null)
				{
					sb.Append(line);
					sb.Append(Environment.NewLine);
				}
				result=sb.ToString();
			}
			finally
			{
				if (stream!=null)
					stream.Close ();
				// Runs even when Connect throws, at which point stream is still null.
				proxySocket.Close();
			}

			return new DomainLookupResult(result, whoIsServer);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Sends the whois query for the specifed domain and receive the result synchronously.
		/// A WhoisClient can only have one LookupAsync operation at a time.
		/// </summary>
		/// <param name="domainToQuery">Domain to query.</param>
		/// <returns>The result of the look up.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "input"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId="result")]
		public DomainLookupResult Lookup (string domainToQuery)
		{
            if (domainToQuery == null)
                throw new ArgumentNullException("domainToQuery");

            if (domainToQuery.Length == 0)
                throw new ArgumentException (string.Format ("Parameter '{0}' cannot be empty.", "domainToQuery"), "domainToQuery");

            return LookupCore (domainToQuery, null);
		}

        /// <summary>
        /// Queries the first server in list order whose pattern matches, so more specific patterns
        /// must come before broad ones; returns null when none match.
        /// </summary>
        DomainLookupResult LookupCore (string domainToQuery, AsyncOperation asyncOp)
        {
			if (whoIsServers==null || whoIsServers.Count==0)
				LoadWhoIsServersFromResource ();
					
			for(int n=0;n<whoIsServers.Count;n++)
			{
				WhoIsServer whoIsServer = whoIsServers [n];

				if(whoIsServer.MatchesDomain(domainToQuery)) 
				{
					// Only this one host is treated as a referral server whose reply names the
					// registrar's server.
					bool is_recursive = whoIsServer.Host == "whois.internic.net";
					DomainLookupResult result = LookupCore (whoIsServer, domainToQuery, is_recursive);

                    if (is_recursive)
                    {
                        // The referral is looked for only after the upper-cased domain's "Domain
                        // Name:" line, so other records in the reply are skipped.
                        int idx=result.Result.IndexOf("Domain Name: "+domainToQuery.ToUpper());
                        if (idx != -1)
                        {
                            idx = result.Result.IndexOf("Whois Server:", idx, StringComparison.InvariantCultureIgnoreCase);
                            if (idx != -1)
                            {
                                // Assumes a newline follows the referral line; endidx is -1
                                // without one and Substring throws.
                                int endidx = result.Result.IndexOf("\n", idx);
                                string recWhoIsServer = result.Result.Substring(idx + "Whois Server:".Length, endidx - idx - "Whois Server:".Length).Trim();

                                // The registrar's server is queried on port 43 with the same
                                // domain pattern; its reply replaces the first one.
                                result = LookupCore(new WhoIsServer(recWhoIsServer, 43, whoIsServer.Domain), domainToQuery, false);

                            }
                        }
                    }


					return result;
				}
			}

			return null;
        }

        /// <summary>
		/// Returns all the servers available for a given domain.
		/// </summary>
		/// <param name="domainName">Domain name to retrieve the available whois servers.</param>
        /// <returns>Available whois servers for the specified domain.</returns>
		public WhoIsServer [] GetWhoIsServerForDomain (string domainName)
		{
			// Like the lookup, this loads the built-in list when none has been set.
			if (whoIsServers==null || whoIsServers.Count==0)
				LoadWhoIsServersFromResource();

			List<WhoIsServer> servers = new List<WhoIsServer>();
			for(int n=0;n<whoIsServers.Count;n++)
			{
				WhoIsServer whoIsServer = whoIsServers [n];
				if (whoIsServer.MatchesDomain (domainName))
				{
					servers.Add(whoIsServer);
				}
			}

			return servers.ToArray();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The number of milliseconds to wait before the socket times out. 
		/// </summary>
		[DefaultValue(10000), Category("Behavior"), Description("Specifies the number of milliseconds to " +
			"wait for the response from the server. The default is 10 seconds.")]
		public int Timeout
		{
			get {return timeout;}
			set {timeout=value;}
		}

		/// <summary>
		/// Whois Servers 
		/// </summary>
		[Browsable (false), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public List<WhoIsServer> WhoIsServers
		{
			get {return this.whoIsServers;}
			// Setting null is allowed; the next lookup then reloads the built-in list.
			set {this.whoIsServers=value;}
		}


		/// <summary>
		/// Proxy Type
		/// </summary>
		[Category("Proxy"), Description("Specifies the proxy type."), DefaultValue(ProxyType.None)]
		public ProxyType ProxyType
		{
			get {return this.proxyType;}
			set {this.proxyType = value;}
		}


		/// <summary>
		/// Proxy Authentication Method
		/// </summary>
		[Category("Proxy"), Description("Specifies the authentication method."), DefaultValue(ProxyHttpConnectAuthMethod.Basic)]
		public ProxyHttpConnectAuthMethod ProxyHttpConnectAuthMethodMethod
		{
			get {return this.proxyHttpConnectAuthMethod;}
			set {this.proxyHttpConnectAuthMethod = value;}
		}


		/// <summary>
		/// Proxy Host
		/// </summary>
		[Category("Proxy"), Description("Specifies the hostname of the proxy server."), DefaultValue ("")]
		public string ProxyHost
		{
			get {return proxyHost;}
			set {proxyHost = value;}
		}


		/// <summary>
		/// Proxy Port
		/// </summary>
		[Category("Proxy"), Description("Specifies the port of the proxy server."), DefaultValue (1080)]
		public int ProxyPort
		{
			get {return this.proxyPort;}
			set {this.proxyPort = value;}
		}


		/// <summary>
		/// Proxy username
		/// </summary>
		[Category("Proxy"), Description("Specifies the user name to submit to the proxy server for authentication."), DefaultValue ("")]
		public string ProxyUserName
		{
			get {return proxyUserName;}
			set {proxyUserName = value;}
		}


		/// <summary>
		/// Proxy password
		/// </summary>
		[Category("Proxy"), Description("Specifies the password to submit to the proxy server for authentication."), DefaultValue ("")]
		public string ProxyPassword
		{
			get {return proxyPassword;}
			set {proxyPassword = value;}
		}


        /// <summary>
        /// Proxy Domain
        /// </summary>
        [DefaultValue (null), Category("Proxy"), Description ("Specifies the domain to submit to the proxy server for authentication.")]
        public string ProxyDomain
        {
            get {return proxyDomain;}
            set {proxyDomain = value;}
        }
		#endregion
        #region Asynchronous Methods

        /// <summary>
        /// Occurs when an asynchronous WhoIs lookup operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous WhoIs lookup operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<DomainLookupResult> LookupCompleted;

        enum MethodId
        {
            Lookup = 0,
        }


        // This method is the delegate passed to the AsyncOperation. Executed on a separate thread.
        internal static Object Worker (Object o, AsyncOperation asyncOp, int methodId, params object [] args)
        {
            WhoIsClient instance = (WhoIsClient) o;

            switch ((MethodId) methodId)
            {
            case MethodId.Lookup:
                // asyncOp is passed through but not used by the lookup.
                return instance.LookupCore ((string) args [0], asyncOp);
            default:
                throw new ArgumentException (string.Format ("Unexpected async method id: {0} of {1}.", methodId, "WhoIsClient"));
            }
        }

        /// <summary>
        /// Gets or sets whether events are invoked from the current thread.
        /// </summary>
        public bool InvokeFromCurrentThreads
        {
            get {return invokeFromCurrentThreads;}
            set {invokeFromCurrentThreads = value;}
        }

        /// <summary>
        /// This method allows the derived classes to add more functionalities on the LookupCompleted event.
        /// </summary>
        /// <param name="sender">owner object</param>
        /// <param name="e">Event arguments</param>
		[EditorBrowsable (EditorBrowsableState.Never), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden), Browsable (false)]
        protected virtual void OnLookupCompleted (object sender, ExtendedAsyncCompletedEventArgs<DomainLookupResult> e)
        {
			ExtendedAsyncCompletedEventHandler<DomainLookupResult>
				handler = LookupCompleted;

			// The handler is copied to a local first so that it cannot become null between the
			// check and the call.
			if (handler != null)
				handler (sender, e);
        }

        /// <summary>
        /// Sends the whois query for the specifed domain and receive the result asynchronously.
        /// </summary>
		/// <param name="domainToQuery">Domain to query.</param>
        /// <param name="callback">A delegate that will be invoked when the async operation completes.</param>
		/// <param name="userState">A user-supplied object that will be passed to the delegate.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "async")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public System.Threading.Tasks.Task<DomainLookupResult> LookupAsync (string domainToQuery, ExtendedAsyncCompletedEventHandler<DomainLookupResult> callback, object userState)
        {
            if (domainToQuery == null)
                throw new ArgumentNullException("domainToQuery");
            if (domainToQuery.Length == 0)
                throw new ArgumentException (string.Format ("Parameter '{0}' cannot be empty.", "domainToQuery") , "domainToQuery");

            WhoIsClient me = this;
			AsyncMethod caller = new AsyncMethod (Worker);
			// Runs the lookup on a thread-pool thread; the callback receives the result or the
			// error.
			return AsyncHelper.RunAsync<DomainLookupResult> (me, callback, userState, caller, (int) MethodId.Lookup, domainToQuery);
        }

		/// <summary>
		/// Sends the whois query for the specifed domain and receive the result asynchronously.
		/// </summary>
		/// <param name="domainToQuery">Domain to query.</param>
		/// <param name="userState">A user-supplied object that will be passed to the delegate where the result of the look up is replied.</param>
        public System.Threading.Tasks.Task<DomainLookupResult> LookupAsync (string domainToQuery, object userState = null)
        {

			// Routes completion through OnLookupCompleted so that derived classes and
			// LookupCompleted subscribers see it.
			return LookupAsync (domainToQuery, new ExtendedAsyncCompletedEventHandler<DomainLookupResult> (OnLookupCompleted), userState);
        }

			#endregion

    }
}
