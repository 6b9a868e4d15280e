/*
 * Wraps a Telnet shell channel, built from the client's socket factory, security mode and SSL
 * settings, in a terminal shell that uses the client's timeout.
 */
using System.Net.Sockets;
using System.Threading;

namespace ComponentPro.Net.Terminal
{
    internal class TelnetTerminalShell : TerminalShell
    {
        internal TelnetTerminalShell(ISocketFactory socketFactory, TelnetClient client, SslSecurityMode securityMode, SslConfigBase sslConfig)
            : base(new TelnetShellChannel(socketFactory, client, securityMode, sslConfig))
        {
            // The client reports no timeout as -1, so that is the value the shell receives in that
            // case.
            this.Timeout = client.Timeout;
        }
    }
}
