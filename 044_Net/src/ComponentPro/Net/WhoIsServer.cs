using System;
using System.Net;
using System.Xml.Serialization;

namespace ComponentPro.Net
{
	/// <summary>
	/// Whois server.
	/// </summary>
	[Serializable()]
	public class WhoIsServer
	{
		#region Private Fields and Methods

		/// <summary>
		/// Cached resolved endpoint; the Host and Port setters clear it so the next query resolves
		/// again.
		/// </summary>
		internal IPEndPoint hostEndPoint;

        string domain;
        string host;
        string noMatchSignature;
		string syntax;
		int port;

        /// <summary>
        /// Every constructor goes through here; port 43 is used when none is given.
        /// </summary>
        void Initialize(string host, int port, string domain, string noMatchSignature)
        {
            this.host = host;
            this.port = port;
            this.domain = domain;
            this.noMatchSignature = noMatchSignature;
        }

		internal bool Match (string domainToQuery)
		{
            // Domain is the wildcard pattern such as "*.com"; a null Domain matches every domain,
            // because Glob returns true on a null pattern.
            return Wildcard.Glob (Domain, domainToQuery, true);
		}

		#endregion


		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the WhoIsServer class.
		/// </summary>
		public WhoIsServer()
		{	
            // Needed for XML deserialization; the empty Domain matches only an empty query.
            Initialize(string.Empty, 43, string.Empty, string.Empty);
		}

		/// <summary>
		/// Initializes a new instance of the WhoIsServer class.
		/// </summary>
		public WhoIsServer(string host)
		{
            Initialize(host, 43, string.Empty, string.Empty);
		}

		/// <summary>
		/// Initializes a new instance of the WhoIsServer class with specified host and port.
		/// </summary>
		public WhoIsServer(string host, int port)
		{
            Initialize(host, port, string.Empty, string.Empty);
		}

		/// <summary>
		/// Initializes a new instance of the WhoIsServer class with specified host and domain.
		/// </summary>
		public WhoIsServer(string host, string domain)
		{
            Initialize(host, 43, domain, string.Empty);
		}

		/// <summary>
		/// Initializes a new instance of the WhoIsServer class with specified host, port and domain.
		/// </summary>
		public WhoIsServer(string host, int port, string domain)
		{
            Initialize(host, port, domain, string.Empty);
		}

		/// <summary>
		/// Initializes a new instance of the WhoIsServer class with specified host, domain and no match signature.
		/// </summary>
		public WhoIsServer(string host, string domain, string noMatch)
		{
            Initialize(host, 43, domain, noMatch);
		}


		/// <summary>
		/// Initializes a new instance of the WhoIsServer class with specified host, port, domain and no match signature.
		/// </summary>
		public WhoIsServer(string host, int port, string domain, string noMatch)
		{
            Initialize(host, port, domain, noMatch);
		}
		#endregion


		#region Public Properties
        /// <summary>
        /// Domain.
        /// </summary>
        [XmlElement("domain", DataType="string")]
        public string Domain
        {
            get {return domain;}
            set {domain = value;}
        }

		/// <summary>
		/// Host name.
		/// </summary>
        [XmlElement("host", DataType = "string")]
        public string Host
		{
            get { return host; }
			// Clears the cached endpoint so that a changed host is resolved again.
			set {host = value; hostEndPoint=null;}
		}


		/// <summary>
		/// No Match Signature.
		/// </summary>
        [XmlElement("nomatchsignature", DataType = "string")]
        public string NoMatchSignature
        {
            get { return noMatchSignature; }
            set { noMatchSignature = value; }
        }
		
		/// <summary>
		/// Port number.
		/// </summary>
        [XmlElement("port", DataType = "int")]
        public int Port
		{
			get {return port;}
			set {port=value;hostEndPoint=null;}
		}

		/// <summary>
		/// Syntax.
		/// </summary>
        [XmlElement("syntax", DataType = "string")]
        public string Syntax
		{
			get {return this.syntax;}
			set {this.syntax = value;}
		}

		#endregion
	}

	/// <summary>
	/// Whois server definition.
	/// </summary>
	[XmlRoot("whoisserverdefinition", IsNullable = false)]
	public class WhoIsServerDefinition
	{
		/// <summary>
		/// Servers that are available.
		/// </summary>
		[XmlArray("whoisservers"), XmlArrayItem("whoisserver", typeof(WhoIsServer))]
		public System.Collections.Generic.List<WhoIsServer> Servers
		{
			get {return servers;}
			set {servers = value;}
		}
		/// <summary>
		/// Starts as an empty list so that a file without servers gives an empty list rather than
		/// null.
		/// </summary>
		System.Collections.Generic.List<WhoIsServer> servers=new System.Collections.Generic.List<WhoIsServer>();
	}
}
