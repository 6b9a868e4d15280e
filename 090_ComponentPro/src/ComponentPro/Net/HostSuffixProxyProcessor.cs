/*
 * Always appends '@' plus the target address to the user name. It talks to the proxy only for
 * DoubleLogin, which it hands to the base class. For every other type, Authenticate sends nothing
 * and returns null.
 */
using ComponentPro;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    class HostSuffixProxyProcessor : FtpProxyProcessor
    {
        private string serverAddress;

        public override string Authenticate(string welcome, AsyncOperation asyncOp)
        {
            FtpProxyType proxyType;

            proxyType = Proxy.ProxyType;

            // Filled here and read by OnSendingUserCommand, so Authenticate must run before the
            // user command is sent.
            serverAddress = Client.ServerName;
            if (Client.ServerPort != 21)
                serverAddress += ":" + Client.ServerPort;

            switch (proxyType)
            {
                case FtpProxyType.DoubleLogin:
                    return base.Authenticate(welcome, asyncOp);

                case FtpProxyType.Open:
                case FtpProxyType.Site:
                default:
                    return null;
            }
        }

        public override bool OnSendingUserCommand(ref string user, AsyncOperation asyncOp)
        {
            user += '@' + serverAddress;
            return true;
        }
    }
}
