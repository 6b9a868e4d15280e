/// <summary>
/// SOCKS4a socket that sends host names to the proxy to resolve.
/// </summary>
internal class Socks4aProxySocket : Socks4ProxySocketBase {
    public Socks4aProxySocket() : base(true) {
    }
}
