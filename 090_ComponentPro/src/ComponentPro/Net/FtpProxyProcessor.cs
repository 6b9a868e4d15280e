/*
 * Logs in through an FTP proxy in the way chosen by Proxy.ProxyType. Authenticate runs first and
 * reads Proxy and Client, so both must be set before it is called. For Site and Open it can log in
 * to the proxy, then names the target with a SITE or OPEN command. For DoubleLogin it logs in once
 * with the proxy user joined to the target. For User it sends nothing and only stores suffixes,
 * which the OnSending hooks later append to the user name and password the client sends.
 */
using System;
using ComponentPro;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    class FtpProxyProcessor : IFtpProxyProcessor
    {
        private string userSuffix;
        private string passwordSuffix;
        private FtpProxy proxy;
        private Ftp client;

        public virtual string Authenticate(string welcome, AsyncOperation asyncOp)
        {
            FtpResponse response;
            FtpProxyType proxyType = Proxy.ProxyType;

            // The target is the host name, with ':port' added only when the port is not 21. For
            // example, host 'h' on port 2121 gives 'h:2121', and on port 21 gives just 'h'.
            string serverAddress = Client.ServerName;
            if (Client.ServerPort != 21)
                serverAddress += ":" + Client.ServerPort;

            switch (proxyType)
            {
                case FtpProxyType.Site:
                case FtpProxyType.Open:
                    if (!string.IsNullOrEmpty(Proxy.UserName))
                        LoginToProxy(Proxy.UserName, asyncOp);

                    if (proxyType == FtpProxyType.Site)
                        Client.SendCommand("SITE " + serverAddress, asyncOp);
                    else
                        Client.SendCommand("OPEN " + serverAddress, asyncOp);
                    response = Client.ReadResponse(2, asyncOp);
                    break;

                case FtpProxyType.User:
                    userSuffix = "@" + serverAddress;
                    if (!string.IsNullOrEmpty(Proxy.UserName))
                    {
                        // Say the user is 'u', the target is 'h:2121' and the proxy user is 'p'.
                        // Normally the user becomes 'u@p@h:2121' and the password gets '@' plus
                        // the proxy password. When the welcome text holds the marker string, the
                        // user becomes 'u@h:2121 p' and no password suffix is set.
                        if (welcome.IndexOf("Blue Coat", StringComparison.Ordinal) != -1)
                        {
                            userSuffix = "@" + serverAddress + " " + Proxy.UserName;
                        }
                        else
                        {
                            userSuffix = "@" + Proxy.UserName + userSuffix;
                            if (!string.IsNullOrEmpty(Proxy.Password))
                                passwordSuffix = "@" + Proxy.Password;
                        }
                    }
                    return welcome;

                case FtpProxyType.DoubleLogin:
                    response = LoginToProxy(Proxy.UserName + "@" + serverAddress, asyncOp);
                    break;

                default:
                    throw new InvalidOperationException("Invalid FTP Proxy type");
            }

            return response.RawResponse;
        }

        /// <summary>
        /// Sends PASS only when the USER reply is in the 3xx group, which in FTP asks for a
        /// password. Any final reply outside the 2xx group throws FtpException, so returning means
        /// the proxy accepted the login.
        /// </summary>
        private FtpResponse LoginToProxy(string user, AsyncOperation asyncOp)
        {
            Client.SendCommand("USER " + user, asyncOp);
            FtpResponse response = Client.ReadResponse(0, asyncOp);
            if (response.Group == 3)
            {
                string passCommand = "PASS " + Proxy.Password;
                // The second text swaps the password for asterisks of the same length, so 'PASS
                // abc' pairs with 'PASS ***'.
                Client.SendCommand(passCommand, "PASS ".PadRight(passCommand.Length, '*'), asyncOp);
                response = Client.ReadResponse(0, asyncOp);
            }
            if (response.Group != 2)
                throw new FtpException(response);
            return response;
        }

        public virtual bool OnSendingUserCommand(ref string user, AsyncOperation asyncOp)
        {
            // Unless Authenticate ran the User case, userSuffix is null, and C# concatenation with
            // null leaves the name unchanged.
            user = user + userSuffix;
            return true;
        }

        public virtual FtpResponse OnUserCommandSent(string user, AsyncOperation asyncOp)
        {
            return null;
        }

        public virtual bool OnSendingPasswordCommand(ref string password, AsyncOperation asyncOp)
        {
            password = password + passwordSuffix;
            return true;
        }

        public virtual FtpResponse OnPasswordCommandSent(string password, AsyncOperation asyncOp)
        {
            return null;
        }

        public virtual FtpProxy Proxy
        {
            get
            {
                return proxy;
            }
            set
            {
                proxy = value;
            }
        }

        public virtual Ftp Client
        {
            get
            {
                return client;
            }
            set
            {
                client = value;
            }
        }
    }
}
