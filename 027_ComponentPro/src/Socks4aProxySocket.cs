using System.Net.Sockets;

internal class Socks4aProxySocket: Socks4ProxySocketBase {
    public Socks4aProxySocket(): base(true) {
    }
}
