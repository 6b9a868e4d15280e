/*
 * Describes one WHOIS server entry: the host and port to contact, a wildcard Domain pattern that
 * picks the names it serves, an optional query Syntax template and a no-match signature. Entries
 * come from the constructors or from XmlSerializer, which uses the parameterless constructor and
 * the XmlElement-mapped properties. WhoIsClient caches the resolved endpoint in EndPoint.
 */
using System;
using System.Net;
using System.Xml.Serialization;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a whois server.
    /// </summary>
    [Serializable]
    public class WhoIsServer
    {
        /// <summary>
        /// Internal, so XmlSerializer skips it; the Host and Port setters reset it to null to force
        /// a fresh resolve.
        /// </summary>
        internal IPEndPoint EndPoint;
        private string _domain;
        private string _host;
        private string _noMatchSignature;
        private string _syntax;
        private int _port;

        /// <summary>
        /// Every constructor funnels here and leaves Syntax null, so the bare domain name is sent
        /// unless Syntax is set.
        /// </summary>
        private void Initialize(string host, int port, string
            domain, string noMatch)
        {
            _host = host;
            _port = port;
            _domain = domain;
            _noMatchSignature = noMatch;
        }
        /// <summary>
        /// Case-insensitive wildcard test of the name against Domain, e.g. "*.com" matches
        /// "Example.COM". A null Domain matches every name, while an empty Domain has no wildcards
        /// and matches only an empty name.
        /// </summary>
        internal bool IsMatch(string domainName)
        {
            return WildcardMatch.IsMatch(Domain, domainName, true);
        }
        /// <summary>
        /// Contructs a new whois server instance.
        /// </summary>
        public WhoIsServer()
        {
            // Needed by XmlSerializer; port 43 is the default whenever no port is given.
            Initialize(string.Empty, 43, string.Empty, string.Empty);
        }
        /// <summary>
        /// Contructs a new whois server instance.
        /// </summary>
        public WhoIsServer(string host)
        {
            Initialize(host, 43, string.Empty, string.Empty);
        }
        /// <summary>
        /// Contructs a new whois server instance.
        /// </summary>
        public WhoIsServer(string host, int port)
        {
            Initialize(host, port, string.Empty, string.Empty);
        }
        /// <summary>
        /// Contructs a new whois server instance.
        /// </summary>
        public WhoIsServer(string host, string domain)
        {
            Initialize(host, 43, domain, string.Empty);
        }
        /// <summary>
        /// Contructs a new whois server instance.
        /// </summary>
        public WhoIsServer(string host, int port, string domain)
        {
            Initialize(host, port, domain, string.Empty);
        }
        /// <summary>
        /// Contructs a new whois server instance.
        /// </summary>
        public WhoIsServer(string host, string domain, string noMatch)
        {
            Initialize(host, 43, domain, noMatch);
        }
        /// <summary>
        /// Contructs a new whois server instance.
        /// </summary>
        public WhoIsServer(string host, int port, string domain, string noMatch)
        {
            Initialize(host, port, domain, noMatch);

        }
        /// <summary>
        /// Gets or sets domain which will be processed by the WHOIS server
        /// </summary>
        [XmlElement("domain", DataType = "string")]
        public string Domain
        {
            set
            {
                // The pattern uses '*' and '?', and because servers are tried in list order it
                // decides which entry answers a name.
                _domain = value;
            }
            get
            {
                return _domain;
            }
        }
        /// <summary>
        /// Gets or sets host of the WhoIs server
        /// </summary>
        [XmlElement("host", DataType = "string")]
        public string Host
        {
            set
            {
                _host = value;
                EndPoint = null;
            }
            get
            {
                return _host;
            }
        }
        /// <summary>
        /// Gets or sets signature which indicate the requested domain is not find.
        /// </summary>
        [XmlElement("nomatchsignature", DataType = "string")]
        public string NoMatchSignature
        {
            set
            {
                _noMatchSignature = value;
            }
            get
            {
                return _noMatchSignature;
            }
        }
        /// <summary>
        /// Gets or sets port of the WhoIs server
        /// </summary>
        [XmlElement("port", DataType = "int")]
        public int Port
        {
            set
            {
                _port = value;
                EndPoint = null;
            }
            get
            {
                return _port;
            }
        }
        /// <summary>
        /// Gets or sets syntax for domain query.
        /// </summary>
        [XmlElement("syntax", DataType = "string")]
        public string Syntax
        {
            set
            {
                _syntax = value;
            }
            get
            {
                return _syntax;
            }
        }
    }
}
