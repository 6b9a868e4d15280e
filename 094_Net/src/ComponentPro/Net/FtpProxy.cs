/*
 * Describes a proxy for FTP sessions on top of WebProxyEx. Each FtpProxyType set here is stored in
 * its own field and is also translated into the base ProxyType, which drives socket-level
 * tunnelling. Only the SOCKS and HTTP CONNECT kinds translate to a base type; None and the FTP
 * command-level kinds (Site, User, Open, DoubleLogin) become None at the base, so any handling
 * they need lies outside the socket layer. Clone copies both FTP-specific settings, and
 * CreateSocket works on such a clone so that setting a local port range never alters this
 * instance.
 */
namespace ComponentPro.Net
{
    using ComponentPro;
    using System;
    using System.Net;

    public class FtpProxy : WebProxyEx
    {
        ProxyHttpConnectAuthMethod authenticationMethod;
        FtpProxyType proxyType;

        /// <summary>
        /// The default FTP proxy port is 21 (0x15), and the proxy type keeps its default value
        /// until set.
        /// </summary>
        public FtpProxy()
        {
            base.Port = 0x15;
        }

        public FtpProxy(FtpProxyType proxyType, string host, int port) : base(convertFtpProxyType(proxyType), host, port)
        {
            this.ProxyType = proxyType;
        }

        public FtpProxy(FtpProxyType proxyType, string host, int port, string username) : base(convertFtpProxyType(proxyType), host, port, username)
        {
            this.ProxyType = proxyType;
        }

        /// <summary>
        /// Credential overloads without an explicit method pass ProxyHttpConnectAuthMethod.Any to
        /// the base.
        /// </summary>
        public FtpProxy(FtpProxyType proxyType, string host, int port, NetworkCredential credentials) : base(convertFtpProxyType(proxyType), ProxyHttpConnectAuthMethod.Any, host, port, credentials)
        {
            this.ProxyType = proxyType;
        }

        public FtpProxy(FtpProxyType proxyType, string host, int port, bool bypassOnLocal, NetworkCredential credentials) : base(convertFtpProxyType(proxyType), ProxyHttpConnectAuthMethod.Any, host, port, bypassOnLocal, credentials)
        {
            this.ProxyType = proxyType;
        }

        /// <summary>
        /// Setting AuthenticationMethod after the base call validates the value and keeps the field
        /// in step with the base setting.
        /// </summary>
        public FtpProxy(FtpProxyType proxyType, ProxyHttpConnectAuthMethod authenticationMethod, string host, int port, bool bypassOnLocal, NetworkCredential credentials) : base(convertFtpProxyType(proxyType), authenticationMethod, host, port, bypassOnLocal, credentials)
        {
            this.ProxyType = proxyType;
            this.AuthenticationMethod = authenticationMethod;
        }

        /// <summary>
        /// The cast expects the base clone to be an FtpProxy. The two FTP-specific properties are
        /// reassigned through their setters, which also re-sync the mirrored base values.
        /// </summary>
        public override WebProxyEx Clone()
        {
            var proxy = (FtpProxy) base.Clone();
            proxy.ProxyType = this.ProxyType;
            proxy.AuthenticationMethod = this.AuthenticationMethod;
            return proxy;
        }

        /// <summary>
        /// Supplies the fresh FtpProxy instance that the cloning path fills in.
        /// </summary>
        protected override WebProxyEx CreateClone()
        {
            return new FtpProxy();
        }

        /// <summary>
        /// Works on a copy so that assigning LocalPortRange for a data connection leaves this
        /// proxy's settings untouched; the copy then acts as the socket factory.
        /// </summary>
        internal ISocket CreateSocket(PortRange portRange)
        {
            WebProxyEx proxy = this.Clone();
            proxy.LocalPortRange = portRange;
            return ((ISocketFactory) proxy).CreateSocket();
        }

        /// <summary>
        /// Any value outside the four socket-level kinds, including the FTP command-level ones,
        /// yields ProxyType.None.
        /// </summary>
        static ProxyType convertFtpProxyType(FtpProxyType ftpProxyType)
        {
            switch (ftpProxyType)
            {
                case FtpProxyType.Socks4:
                    return ComponentPro.Net.ProxyType.Socks4;

                case FtpProxyType.Socks4A:
                    return ComponentPro.Net.ProxyType.Socks4A;

                case FtpProxyType.Socks5:
                    return ComponentPro.Net.ProxyType.Socks5;

                case FtpProxyType.HttpConnect:
                    return ComponentPro.Net.ProxyType.HttpConnect;
            }
            return ComponentPro.Net.ProxyType.None;
        }
        /// <summary>
        /// Produces, for example, "SOCKS5 host:1080" from the type, server and port. The None case
        /// returns just "none", without the address.
        /// </summary>
        public override string ToString()
        {
            string text;
            switch (this.proxyType)
            {
                case FtpProxyType.None:
                    return "none";

                case FtpProxyType.Socks4:
                    text="SOCKS4";
                    break;

                case FtpProxyType.Socks4A:
                    text="SOCKS4A";
                    break;

                case FtpProxyType.Socks5:
                    text="SOCKS5";
                    break;

                case FtpProxyType.HttpConnect:
                    text="HTTP CONNECT";
                    break;

                case FtpProxyType.Site:
                    text="FTP SITE";
                    break;

                case FtpProxyType.User:
                    text="FTP USER";
                    break;

                case FtpProxyType.Open:
                    text="FTP OPEN";
                    break;

                case FtpProxyType.DoubleLogin:
                    text="FTP DOUBLE LOGIN";
                    break;

                default:
                    text="UNKNOWN";
                    break;
            }
            return string.Format("{0} {1}:{2}", text, base.Server, base.Port);;
        }

        public ProxyHttpConnectAuthMethod AuthenticationMethod
        {
            get
            {
                return this.authenticationMethod;
            }
            set
            {
                // Rejects values not declared in the enum, such as an arbitrary cast integer,
                // before any state changes.
                if (!Enum.IsDefined(typeof(ProxyHttpConnectAuthMethod), value))
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                this.authenticationMethod = value;
                base.AuthenticationMethod = this.authenticationMethod;
            }
        }

        /// <summary>
        /// Only the HTTP CONNECT kind forces passive transfers; every other type, None included,
        /// reports false.
        /// </summary>
        internal bool PassiveOnly
        {
            get
            {
                return (this.proxyType == FtpProxyType.HttpConnect);
            }
        }

        public FtpProxyType ProxyType
        {
            get
            {
                return this.proxyType;
            }
            set
            {
                // Validation runs before both the field and the mirrored base ProxyType change, so
                // a bad value leaves both as they were.
                if (!Enum.IsDefined(typeof(FtpProxyType), value))
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                this.proxyType = value;
                base.ProxyType = convertFtpProxyType(this.proxyType);
            }
        }
    }
}
