/*
 * Runs proxy login steps for the FTP client. Authenticate runs once after the welcome. Depending
 * on the proxy type it either logs in to the proxy and names the target, or only stores suffixes
 * that the OnSending hooks later append to the user name and password the client sends. Proxy and
 * Client must be set before Authenticate, because it reads ProxyType, ServerName and ServerPort
 * through them. The host-dependent subclass handles only DoubleLogin and always appends "@host" to
 * the user.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;

namespace ComponentPro.Net
{
    // 
    // Base class of Proxies
    // 
    class FtpProxyProcessor : IFtpProxyProcessor
    {
        /// <summary>
        /// Appended to every user name by OnSendingUserCommand. Only the User case sets it, and
        /// while it is null the concatenation adds nothing.
        /// </summary>
        string userSuffix;
        /// <summary>
        /// Set only in the User case when a proxy password is present. Otherwise it is null and the
        /// password goes out unchanged.
        /// </summary>
        string passSuffix;
        FtpProxy proxy;
        Ftp client;

        public virtual string Authenticate(string welcome, AsyncOperation asyncOp)
        {
            FtpResponse reply;

            FtpProxyType type = this.Proxy.ProxyType;
            string serverName = this.Client.ServerName;
            // Port 21 is left implicit. Any other port is appended, so port 2121 gives
            // "host:2121".
            if (this.Client.ServerPort != 21)
                serverName += ":" + this.Client.ServerPort;

            switch (type)
            {
                case FtpProxyType.Site:
                case FtpProxyType.Open:
                    if (!string.IsNullOrEmpty (this.Proxy.UserName))
                    {
                        this.Client.SendCommand("USER " + this.Proxy.UserName, asyncOp);
                        reply = this.Client.ReadResponse (0, asyncOp);
                        // PASS is sent only when USER draws a 3xx-group reply. A 2xx reply skips
                        // it.
                        if (reply.Group == FtpReplyGroup.CommandOk3)
                        {
                            string cmd = "PASS " + this.Proxy.Password;
                            // Same-length masked copy, so "PASS abc" becomes "PASS ***". It is
                            // passed to SendCommand next to the real command.
                            string secretCmd = "PASS ".PadRight (cmd.Length, '*');
                            this.Client.SendCommand (cmd, secretCmd, asyncOp);
                            reply = this.Client.ReadResponse (0, asyncOp);
                        }
                        // Whichever reply came last, from USER or from PASS, must be in the 2xx
                        // group.
                        if (reply.Group != FtpReplyGroup.CommandOk2)
                            throw new FtpException (reply);
                    }

                    if (type == FtpProxyType.Site)
                        this.Client.SendCommand ("SITE " + serverName, asyncOp);
                    else
                        this.Client.SendCommand ("OPEN " + serverName, asyncOp);
                    // This reply to SITE or OPEN is the response Authenticate returns.
                    reply = this.Client.ReadResponse(FtpReplyGroup.CommandOk2, asyncOp);
                    break;

                case FtpProxyType.User:
                    // By default the target is joined to the login name, so user "bob" is later
                    // sent as "bob@host:2121".
                    this.userSuffix = "@" + serverName;

                    if (!string.IsNullOrEmpty (this.Proxy.UserName))
                    {
                        // FtpProxyType.User is used with multiple proxy servers. The BlueCoat one
                        // is different from others.
                        if (welcome.IndexOf ("Blue Coat") != -1)
                        {
                            this.userSuffix = "@" + serverName + " " + this.Proxy.UserName;
                        }
                        else
                        {
                            this.userSuffix = "@" + this.Proxy.UserName + this.userSuffix;
                            if (!string.IsNullOrEmpty (this.Proxy.Password))
                                this.passSuffix = "@" + this.Proxy.Password;
                        }
                    }
                    // We don't need to read reply from the firewall here, since after a successful connection,
                    // the info prompt user for naming and password will be received later.
                    return welcome;

                case FtpProxyType.DoubleLogin:
                    //  ProxyUser@TheTarget
                    string user = "USER " + this.Proxy.UserName + "@" +  serverName;
                    this.Client.SendCommand (user, asyncOp);
                    reply = this.Client.ReadResponse (0, asyncOp);
                    if (reply.Group == FtpReplyGroup.CommandOk3)
                    {
                        string cmd = "PASS " + this.Proxy.Password;
                        string secretCmd = "PASS ".PadRight (cmd.Length, '*');
                        this.Client.SendCommand (cmd, secretCmd, asyncOp);
                        reply = this.Client.ReadResponse (0, asyncOp);
                    }
                    if (reply.Group != FtpReplyGroup.CommandOk2)
                        throw new FtpException (reply);
                    break;

                default:
                    throw new InvalidOperationException ("Invalid FTP Proxy type");
            }

            // The last reply read is returned as the login response text.
            return reply.RawResponse;
        }

        public virtual bool OnSendingUserCommand(ref string user, AsyncOperation asyncOp)
        {
            // Appends whatever suffix Authenticate stored and always lets the USER command go out.
            user += this.userSuffix;
            return true;
        }

        public virtual FtpResponse OnUserCommandSent(string user, AsyncOperation asyncOp)
        {
            // Returning null keeps the server's reply unchanged.
            return null;
        }

        public virtual bool OnSendingPasswordCommand(ref string password, AsyncOperation asyncOp)
        {
            password += this.passSuffix;
            return true;
        }

        public virtual FtpResponse OnPasswordCommandSent(string password, AsyncOperation asyncOp)
        {
            return null;
        }

        public virtual FtpProxy Proxy
        {
            get { return this.proxy; }
            set { this.proxy = value; }
        }

        public virtual Ftp Client
        {
            get { return this.client; }
            set { this.client = value; }
        }
    }

    /// <summary>
    /// Overrides only the user hook. The password hook is inherited, and its suffix stays null
    /// because the User case never runs here.
    /// </summary>
    class FtpHostDependentProxyProcessor : FtpProxyProcessor
    {
        string host;

        public override string Authenticate(string welcome, AsyncOperation asyncOp)
        {
            FtpProxyType type = this.Proxy.ProxyType;
            // Built the same way as the base's server name, with the port shown only when it is
            // not 21.
            host = this.Client.ServerName;
            if (this.Client.ServerPort != 21)
                host += ":" + this.Client.ServerPort;

            switch(type)
            {
                case FtpProxyType.DoubleLogin:
                    return base.Authenticate (welcome, asyncOp);
                default:
                    // Every proxy type except DoubleLogin returns null without sending anything.
                    return null;
            }
        }

        public override bool OnSendingUserCommand (ref string user, AsyncOperation asyncOp)
        {
            // TheUserName@TheTarget
            user += '@' + host;
            return true;
        }
    }

}
