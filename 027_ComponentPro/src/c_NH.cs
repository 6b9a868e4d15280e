/*
 * SOCKS4 client variant that resolves target host names locally.
 */
using System.Net.Sockets;

internal class c_NH: c_PH {
    public c_NH(): base(false) {
    }
}
