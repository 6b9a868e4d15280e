/*
 * Immutable pairing of a raw WHOIS reply with the server that produced it; the constructor is
 * internal, so only code in this assembly creates results.
 */
using System.Net.Sockets;
using System.Xml.Serialization;
using ComponentPro.Threading;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a DomainLookupResult.
    /// </summary>
    public class DomainLookupResult
    {
        private readonly string _result;
        private readonly WhoIsServer _whoIsServer;

        /// <summary>
        /// Result holds the whole reply, every line ending in CRLF.
        /// </summary>
        internal DomainLookupResult(string result, WhoIsServer whoIsServer)
        {
            this._result = result;
            this._whoIsServer = whoIsServer;
        }

        public string Result
        {
            get { return _result; }
        }

        public WhoIsServer WhoIsServer
        {
            get { return _whoIsServer; }
        }
    }
}
