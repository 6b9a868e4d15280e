/*
 * Terminal shell whose base TerminalShell runs over a c_D5HA built from the socket factory, Telnet
 * client and SSL settings, taking its Timeout from the client.
 */
using ComponentPro.Net.Terminal;
using ComponentPro.Net;
namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Terminal shell over a Telnet connection.
    /// </summary>
    internal class TelnetTerminalShell : TerminalShell
    {
        internal TelnetTerminalShell(ISocketFactory socketFactory, TelnetClient client, SslSecurityMode securityMode, SslConfigBase sslConfig)
            : base(new c_D5HA(socketFactory, client, securityMode, sslConfig))
        {
            Timeout = client.Timeout;
        }
    }
}
