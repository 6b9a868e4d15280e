/*
 * A terminal shell over a c_dk built from the client's settings, which takes over the client's
 * timeout.
 */
using ComponentPro.Net;
using ComponentPro.Net.Terminal;

internal class TelnetTerminalShell : TerminalShell
{
    internal TelnetTerminalShell(ISocketFactory socketFactory, TelnetClient client, SslSecurityMode securityMode, SslConfigBase config)
        : base(new c_dk(socketFactory, client, securityMode, config))
    {
        Timeout = client.Timeout;
    }
}
