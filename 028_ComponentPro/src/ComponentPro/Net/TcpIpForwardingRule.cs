namespace ComponentPro.Net
{
    /// <summary>
    /// Immutable, and it can only be created from within this assembly.
    /// </summary>
    public class TcpIpForwardingRule
    {
        private readonly string _address;
        private readonly int _port;

        /// <summary>
        /// Gets the forwarded address.
        /// </summary>
        public string Address
        {
            get { return _address; }
        }

        /// <summary>
        /// Gets the forwarded port.
        /// </summary>
        public int Port
        {
            get { return _port; }
        }

        internal TcpIpForwardingRule(string address, int port)
        {
            _address = address;
            _port = port;
        }
    }
}
