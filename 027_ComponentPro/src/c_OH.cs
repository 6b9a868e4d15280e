/*
 * SOCKS4 client variant that sends target host names for the proxy to resolve.
 */
using System.Net.Sockets;

internal class c_OH: c_PH {
    public c_OH(): base(true) {
    }
}
