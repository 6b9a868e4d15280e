/*
 * Holds the settings for reaching a server through an HTTP CONNECT, SOCKS4, SOCKS4A or SOCKS5
 * proxy and answers IWebProxy questions about them. Type, host and port live in fields and are
 * turned into a proxy URI on a private WebProxy only when IsBypassed runs; that WebProxy also
 * keeps the bypass list and the local-bypass flag. Credentials are held both as a
 * NetworkCredential and as three mirrored strings, which the credential setters update together.
 * Setters check ranges and enum values, and the constructors and Clone assign through them, so the
 * same checks apply there.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;

using ComponentPro.Net.Mail;

internal class ProxySettings : IWebProxy
{
    /// <summary>
    /// Kept out of serialization by the attribute; the user name, domain and password are also held
    /// in the three string fields below, which the credential setters update along with it.
    /// </summary>
    [NonSerialized]
    private NetworkCredential m_credentials;

    private string m_userName;
    private string m_domain;
    private string m_password;
    private ProxyType m_proxyType;

    /// <summary>
    /// Used as the proxy port for every proxy type, not only SOCKS; ToString and CreateAddress read
    /// it, and Port keeps it within 1..65535.
    /// </summary>
    private int m_socksPort = 1080;
    private PortRange m_allowConnectingToPorts = PortRange.Any;
    /// <summary>
    /// Only its bypass settings are set directly; its Address is rebuilt by CreateAddress from
    /// type, host and port each time IsBypassed runs.
    /// </summary>
    private readonly WebProxy m_webProxy = new WebProxy();
    private Encoding m_encoding = EncodingHelper.DefaultEncoding;
    private ProxyHttpConnectAuthMethod m_authMethod;
    private string m_host;
    /// <summary>
    /// Stays 0 until TimeOut is set; the setter itself stores only -1 or values of 1000 and up.
    /// </summary>
    private int m_timeOut;

    public override string ToString()
    {
        string proxyType;
        switch (this.m_proxyType)
        {
            case ProxyType.None:
                return "none";
            case ProxyType.HttpConnect:
                proxyType = "HTTP CONNECT";
                break;
            case ProxyType.Socks4:
                proxyType = "SOCKS4";
                break;
            case ProxyType.Socks4A:
                proxyType = "SOCKS4A";
                break;
            case ProxyType.Socks5:
                proxyType = "SOCKS5";
                break;
            default:
                proxyType = "UNKNOWN";
                break;
        }
        return string.Format("{0} {1}:{2}", proxyType, this.m_host, this.m_socksPort);
    }
    public ProxySettings Clone()
    {
        // Every value goes through the public setters, so validation and normalisation run again:
        // a TimeOut never set (0) comes back as -1. Credentials hands over the same
        // NetworkCredential instance, so changing UserName on the copy changes the object that
        // both copies hold.
        return new ProxySettings()
        {
            Address = this.Address,
            Port = this.Port,
            BypassList = this.BypassList,
            BypassProxyOnLocal = this.BypassProxyOnLocal,
            Credentials = this.Credentials,
            AuthMethod = this.AuthMethod,
            Encoding = this.Encoding,
            ProxyType = this.ProxyType,
            AllowedPortRange = this.AllowedPortRange,
            TimeOut = this.TimeOut

        };
    }

    public string Address
    {
        get
        {
            return this.m_host;
        }
        set
        {
            this.m_host = value;
        }
    }

    public int Port
    {
        get
        {
            return this.m_socksPort;
        }
        set
        {
            // Ports outside 1..65535 throw, so m_socksPort always holds a valid TCP port number.
            if (value < 1 || value > 65535)
            {
                throw new ArgumentOutOfRangeException("value");
            }
            this.m_socksPort = value;
        }
    }

    public ProxyType ProxyType
    {
        get
        {
            return this.m_proxyType;
        }
        set
        {
            // Enum.IsDefined rejects integers cast to the enum that match no named member.
            if (!Enum.IsDefined(typeof(ProxyType), value))
            {
                throw new ArgumentOutOfRangeException("value");
            }
            this.m_proxyType = value;
        }
    }

    public ProxyHttpConnectAuthMethod AuthMethod
    {
        get
        {
            return this.m_authMethod;
        }
        set
        {
            if (!Enum.IsDefined(typeof(ProxyHttpConnectAuthMethod), value))
            {
                throw new ArgumentOutOfRangeException("value");
            }
            this.m_authMethod = value;
        }
    }

    public ICredentials Credentials
    {
        get
        {
            return this.m_credentials;
        }
        set
        {
            // Null clears the credential object and all three mirrored strings together.
            if (value == null)
            {
                this.m_credentials = null;
                this.m_userName = null;
                this.m_domain = null;
                this.m_password = null;
                return;
            }

            // Only NetworkCredential is accepted, because the user name, domain and password are
            // read out of it into the mirror fields.
            if (!(value is NetworkCredential))
            {
                throw new NotSupportedException("Unsupported credential type.");
            }

            // The caller's object is stored by reference, so the UserName, Password and Domain
            // setters later change that same instance.
            this.m_credentials = (NetworkCredential)value;
            this.m_userName = this.m_credentials.UserName;
            this.m_domain = this.m_credentials.Domain;
            this.m_password = this.m_credentials.Password;
        }
    }

    public string UserName
    {
        get
        {
            return this.m_userName;
        }
        set
        {
            // Creates an empty NetworkCredential on first use, so setting UserName, Password and
            // Domain one after another builds up a single credential.
            if (this.m_credentials == null)
            {
                this.m_credentials = new NetworkCredential();
            }
            this.m_credentials.UserName = value;
            this.m_userName = value;
        }
    }

    public string Password
    {
        get
        {
            return this.m_password;
        }
        set
        {
            if (this.m_credentials == null)
            {
                this.m_credentials = new NetworkCredential();
            }
            this.m_credentials.Password = value;
            this.m_password = value;
        }
    }

    public string Domain
    {
        get
        {
            return this.m_domain;
        }
        set
        {
            if (this.m_credentials == null)
            {
                this.m_credentials = new NetworkCredential();
            }
            this.m_credentials.Domain = value;
            this.m_domain = value;
        }
    }

    public PortRange AllowedPortRange
    {
        get
        {
            return m_allowConnectingToPorts;
        }
        set
        {
            // Null is replaced by PortRange.Any, so the getter never returns null.
            if (value == null)
            {
                value = PortRange.Any;
            }
            m_allowConnectingToPorts = value;
        }
    }

    /// <summary>
    /// Rebuilds m_webProxy.Address from the current type, host and port; any type without a scheme
    /// here, including None, leaves the address null, which IsBypassed reads as no proxy.
    /// </summary>
    private void CreateAddress()
    {
        string scheme;
        switch (this.m_proxyType)
        {
            case ProxyType.Socks4:
                scheme = "socks4";
                break;
            case ProxyType.Socks4A:
                scheme = "socks4a";
                break;
            case ProxyType.Socks5:
                scheme = "socks5";
                break;
            case ProxyType.HttpConnect:
                scheme = "http";
                break;
            default:
                m_webProxy.Address = null;
                return;
        }

        System.Net.IPEndPoint ep = IPAddrUtil.ParseHost(m_host, m_socksPort);

        if (ep == null || ep.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
        {
            m_webProxy.Address = new Uri(scheme + "://" + this.m_host + ":" + this.m_socksPort);
        }
        else
        {
            m_webProxy.Address = new Uri(scheme + "://[" + this.m_host + "]:" + this.m_socksPort);
        }
    }

    public Uri GetProxy(Uri destination)
    {
        if (destination == null)
        {
            throw new ArgumentNullException("destination");
        }

        // Follows the IWebProxy rule of returning the destination itself when no proxy is used;
        // IsBypassed has just rebuilt m_webProxy.Address, so the address read below is current.
        if (IsBypassed(destination))
        {
            return destination;
        }

        return m_webProxy.Address;
    }

    public bool IsBypassed(Uri host)
    {
        if (host == null)
        {
            throw new ArgumentNullException("host");
        }

        // Must run before the checks below, so they see the address for the current type, host and
        // port rather than an earlier one.
        this.CreateAddress();

        if (m_webProxy.Address == null)
        {
            return true;
        }

        // When both the proxy and the destination are loopback, the BypassProxyOnLocal flag alone
        // decides; otherwise WebProxy applies its bypass list and local rule.
        if (m_webProxy.Address != null && m_webProxy.Address.IsLoopback && host.IsLoopback)
        {
            return m_webProxy.BypassProxyOnLocal;
        }

        return m_webProxy.IsBypassed(host);
    }

    public bool IsBypassed(string host, int port)
    {
        Uri destination;
        System.Net.IPEndPoint ep = IPAddrUtil.ParseHost(host, port);
        if (ep == null || ep.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
        {
            destination = new Uri("smtp://" + host + ":" + port);
        }
        else
        {
            destination = new Uri("smtp://[" + host + "]:" + port);
        }

        return this.IsBypassed(destination);
    }

    public bool BypassProxyOnLocal
    {
        get
        {
            return m_webProxy.BypassProxyOnLocal;
        }
        set
        {
            m_webProxy.BypassProxyOnLocal = value;
        }
    }

    public ArrayList BypassArrayList
    {
        get
        {
            return m_webProxy.BypassArrayList;
        }
    }

    public string[] BypassList
    {
        get
        {
            return m_webProxy.BypassList;
        }
        set
        {
            // Null throws instead of clearing the list.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            m_webProxy.BypassList = value;
        }
    }

    public Encoding Encoding
    {
        get
        {
            return this.m_encoding;
        }
        set
        {
            this.m_encoding = value;
        }
    }

    /// <summary>
    /// Milliseconds that ProxySocket.Send keeps retrying a partly sent block; 0 or less uses the socket's timeout.
    /// </summary>
    public int SendRetryTimeout { get; set; }

    public int TimeOut
    {
        get
        {
            return this.m_timeOut;
        }
        set
        {
            // Only -1 is allowed below zero. Both 0 and -1 are stored as -1, and 1..999 are raised
            // to 1000, so 250 becomes 1000 while 5000 is kept.
            if (value < -1)
            {
                throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
            }

            if (value < 1)
            {
                value = -1;
            }
            else if (value < 1000)
            {
                value = 1000; // minimal value is 1 second
            }

            this.m_timeOut = value;
        }
    }
#region Construction
    public ProxySettings()
    {
    }

    public ProxySettings(ProxyType proxyType, string host, int port)
    {
        // Constructors assign through the public properties, so the same range, enum and
        // credential checks apply as for later changes.
        this.ProxyType = proxyType;
        this.Address = host;
        this.Port = port;
    }

    public ProxySettings(ProxyType proxyType, string host, int port, string userName)
    {
        this.ProxyType = proxyType;
        this.Address = host;
        this.Port = port;
        // The user name is wrapped in a NetworkCredential with an empty password.
        this.Credentials = new NetworkCredential(userName, "");
    }

    public ProxySettings(ProxyType proxyType, ProxyHttpConnectAuthMethod authMethod, string host, int port, NetworkCredential credentials)
    {
        this.ProxyType = proxyType;
        this.AuthMethod = authMethod;
        this.Address = host;
        this.Port = port;
        // A null credentials argument clears any user name, password and domain.
        this.Credentials = credentials;
    }

    public ProxySettings(ProxyType proxyType, ProxyHttpConnectAuthMethod authMethod, string host, int port, bool bypassProxyOnLocal, NetworkCredential credentials)
    {
        this.ProxyType = proxyType;
        this.AuthMethod = authMethod;
        this.Address = host;
        this.Port = port;
        this.BypassProxyOnLocal = bypassProxyOnLocal;
        this.Credentials = credentials;
    }

    public ProxySettings(ProxyType proxyType, ProxyHttpConnectAuthMethod authMethod, string host, int port, bool bypassProxyOnLocal,
        string[] bypassList, NetworkCredential credentials)
    {
        this.ProxyType = proxyType;
        this.AuthMethod = authMethod;
        this.Address = host;
        this.Port = port;
        this.BypassProxyOnLocal = bypassProxyOnLocal;
        this.BypassList = bypassList;
        this.Credentials = credentials;
    }

    public ProxySettings(ProxyType proxyType, ProxyHttpConnectAuthMethod authMethod, string host, int port,
        string userName, string password, string domain)
    {
        this.ProxyType = proxyType;
        this.AuthMethod = authMethod;
        this.Address = host;
        this.Port = port;
        // The first of these three setters creates the NetworkCredential, and the next two fill in
        // that same object.
        this.UserName = userName;
        this.Password = password;
        this.Domain = domain;
    }

    public ProxySettings(ProxyType proxyType, ProxyHttpConnectAuthMethod authMethod, string host, int port, bool bypassProxyOnLocal, 
        string userName, string password, string domain)
    {
        this.ProxyType = proxyType;
        this.AuthMethod = authMethod;
        this.Address = host;
        this.Port = port;
        this.BypassProxyOnLocal = bypassProxyOnLocal;
        this.UserName = userName;
        this.Password = password;
        this.Domain = domain;
    }

    public ProxySettings(ProxyType proxyType, ProxyHttpConnectAuthMethod authMethod, string host, int port, bool bypassProxyOnLocal, 
        string[] bypassList, string userName, string password, string domain)
    {
        this.ProxyType = proxyType;
        this.AuthMethod = authMethod;
        this.Address = host;
        this.Port = port;
        this.BypassProxyOnLocal = bypassProxyOnLocal;
        this.BypassList = bypassList;
        this.UserName = userName;
        this.Password = password;
        this.Domain = domain;
    }
#endregion
}
