/// <summary>
/// SOCKS4 socket whose target host names are resolved locally through DNS.
/// </summary>
internal class Socks4ProxySocket : Socks4ProxySocketBase {
    public Socks4ProxySocket() : base(false) {
    }
}
