using System;
using System.ComponentModel;
using System.Threading.Tasks;

// Written from its callers in TelnetTerminalControl.cs (Connect, ConnectAsync): the check of the connect arguments
// and the async connect that the part does not hold.
namespace ComponentPro.Net.Terminal
{
    public partial class TelnetTerminalControl
    {
        /// <summary>The server name is trimmed and must be a host name or address; the port 1 to 65535.</summary>
        private static void ValidateConnectParameters(ref string serverName, int serverPort)
        {
            SshClient.NormalizeServerName(ref serverName, serverPort);
        }

        /// <summary>Connects to the Telnet server and attaches to it on a worker; the callback gets the outcome.</summary>
        public Task ConnectAsync(string serverName, int serverPort, AsyncCompletedEventHandler callback, object userState)
        {
            ValidateConnectParameters(ref serverName, serverPort);
            return AsyncHelpers.StartTask(this, callback, userState, InvokeMethod, (int)AsyncOperationID.ConnectAsync, serverName, serverPort);
        }
    }
}
