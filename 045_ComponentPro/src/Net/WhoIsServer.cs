/*
 * Describes one WhoIs server: host, port, the domain wildcard it serves, an optional query
 * template and a no-match signature. Each constructor defaults the port to 43 and leaves Syntax
 * null. The XmlElement names map the fields to the server definition XML. The cached endpoint is
 * reset whenever the host or port changes.
 */
using System;
using System.Net;
using System.Xml.Serialization;

namespace ComponentPro.Net
{
    [Serializable]
    public class WhoIsServer
    {
        /// <summary>
        /// Filled in lazily by WhoIsClient.QueryServer and cleared by the Host and Port setters.
        /// </summary>
        internal IPEndPoint endPoint;
        private string domain;
        private string host;
        private string noMatchSignature;
        private string syntax;
        private int port;

        /// <summary>
        /// A public parameterless constructor is required by XmlSerializer to create entries while
        /// reading the definition XML.
        /// </summary>
        public WhoIsServer()
        {
            Initialize(String.Empty, 43, String.Empty, String.Empty);
        }

        public WhoIsServer(string host)
        {
            Initialize(host, 43, String.Empty, String.Empty);
        }

        public WhoIsServer(string host, int port)
        {
            Initialize(host, port, String.Empty, String.Empty);
        }

        public WhoIsServer(string host, string domain)
        {
            Initialize(host, 43, domain, String.Empty);
        }

        public WhoIsServer(string host, int port, string domain)
        {
            Initialize(host, port, domain, String.Empty);
        }

        public WhoIsServer(string host, string domain, string noMatch)
        {
            Initialize(host, 43, domain, noMatch);
        }

        public WhoIsServer(string host, int port, string domain, string noMatch)
        {
            Initialize(host, port, domain, noMatch);
        }

        private void Initialize(string serverHost, int serverPort, string serverDomain, string noMatch)
        {
            host = serverHost;
            port = serverPort;
            domain = serverDomain;
            noMatchSignature = noMatch;
        }

        /// <summary>
        /// Matches Domain as a case-insensitive wildcard, so a Domain of "*.com" matches
        /// "Example.COM", and a null Domain matches every name.
        /// </summary>
        internal bool MatchesDomain(string domainName)
        {
            return Wildcard.IsMatch(Domain, domainName, true);
        }

        [XmlElement("domain", DataType = "string")]
        public string Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        [XmlElement("host", DataType = "string")]
        public string Host
        {
            get { return host; }
            set
            {
                host = value;
                endPoint = null;
            }
        }

        [XmlElement("nomatchsignature", DataType = "string")]
        public string NoMatchSignature
        {
            get { return noMatchSignature; }
            set { noMatchSignature = value; }
        }

        [XmlElement("port", DataType = "int")]
        public int Port
        {
            get { return port; }
            set
            {
                port = value;
                endPoint = null;
            }
        }

        [XmlElement("syntax", DataType = "string")]
        public string Syntax
        {
            get { return syntax; }
            set { syntax = value; }
        }
    }
}
