/*
 * Immutable pair of an address and a port. The constructor is internal, so only code in this
 * assembly creates instances, and it checks neither value.
 */
using ComponentPro.Net;
namespace ComponentPro.Net
{
    public class TcpIpForwardingRule
    {

        private readonly string address;
        private readonly int port;


        public string Address { get { return address; } }
        public int Port { get { return port; } }

        internal TcpIpForwardingRule(string address, int port)
        {
            this.address = address;
            this.port = port;
        }
    }
}
