using System.Net.Sockets;

internal class Socks4ProxySocket: Socks4ProxySocketBase {
    public Socks4ProxySocket(): base(false) {
    }
}
