/*
 * Server side of the SSH transport, building the authentication subsystem, the one supported
 * service, the key-exchange negotiator and the key exchange for a negotiated algorithm name. The
 * configuration provider supplies the algorithm set and the host keys. CreateKeyExchange also sets
 * gssContext, to a new SSPI context for gss- names and to null otherwise. CreateAuthentication
 * passes whatever value the latest call left, so the order of those two calls decides whether
 * authentication sees a GSS context.
 */
using System;
using System.Net.Sockets;

internal class ServerTransport : SshTransport 
{
    private string banner;
    private int maxAuthenticationAttempts;
    private readonly IServerConfiguration provider;
    private SspiContext gssContext;

    /// <summary>
    /// Both arguments are checked here, after the base constructor has already received the socket.
    /// </summary>
    internal ServerTransport(Socket socket, Type sessionType, int number1, int number2, IServerConfiguration provider) : base(socket, sessionType, number1, number2, ConnectionSide.Server)
    {
        if (socket == null)
        {
            throw new ArgumentNullException("socket");
        }
        if (provider == null)
        {
            throw new ArgumentNullException("provider");
        }
        this.provider = provider;
    }

    internal override AuthSubsystemBase CreateAuthentication()
    {
        ServerAuthentication authentication = new ServerAuthentication(this, this.provider, this.gssContext);
        // The banner string is handed over at creation, so assigning Banner afterwards does not
        // reach an authentication object that already exists.
        authentication.SetBanner(this.banner);
        return authentication;
    }

    internal SshService CreateService(string serviceName, IUserSession context)
    {
        // Only ssh-connection is served; any other name, compared exactly, ends the connection
        // with ServiceNotAvailable.
        if (serviceName != "ssh-connection")
        {
            throw new SshServerKeyExchangeException(true, DisconnectReason.ServiceNotAvailable, "Service not supported by the server.");
        }
        return new ConnectionService(context);
    }

    internal override KeyExchange CreateKeyExchange(string algorithm, string hostKeyAlgorithm)
    {
        IAlgorithmProvider keyStore = this.provider.GetAlgorithms();
        // The host key is looked up before the algorithm name is matched, so a missing key fails
        // even for names that would return null below.
        HostKey hostKey = keyStore.GetHostKey(hostKeyAlgorithm);
        if (hostKey == null)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ByApplication, "Server key not found.");
        }
        // Ordinal prefix test; every gss- exchange gets a fresh context.
        if (algorithm.StartsWith("gss-", StringComparison.Ordinal))
        {
            this.gssContext = new SspiContext("Kerberos", "host/sshhost.corp.example");
        }
        else
        {
            this.gssContext = null;
        }
        switch (algorithm)
        {
            // The last argument is the key size in bits matching the name: 0x100 = 256, 0x180 =
            // 384 and 0x209 = 521, and curve25519 also passes 256.
            case "ecdh-sha2-nistp256":
                return new EcdhKeyExchange(this, keyStore, hostKey, "1.2.840.10045.3.1.7", 0x100);

            case "ecdh-sha2-nistp384":
                return new EcdhKeyExchange(this, keyStore, hostKey, "1.3.132.0.34", 0x180);

            case "ecdh-sha2-nistp521":
                return new EcdhKeyExchange(this, keyStore, hostKey, "1.3.132.0.35", 0x209);

            case "curve25519-sha256":
            case "curve25519-sha256@libssh.org":
                return new EcdhKeyExchange(this, keyStore, hostKey, "curve25519", 0x100);

            // Group-exchange names use the constructor without a group number, for either hash.
            case "diffie-hellman-group-exchange-sha256":
            case "diffie-hellman-group-exchange-sha1":
                return new DiffieHellmanKeyExchange(this, keyStore, hostKey);

            case "diffie-hellman-group1-sha1":
                return new DiffieHellmanKeyExchange(this, keyStore, hostKey, 2);

            case "diffie-hellman-group14-sha256":
            case "diffie-hellman-group14-sha1":
                return new DiffieHellmanKeyExchange(this, keyStore, hostKey, 14);

            case "diffie-hellman-group15-sha512":
                return new DiffieHellmanKeyExchange(this, keyStore, hostKey, 15);

            // 0x10, 0x11 and 0x12 are 16, 17 and 18, the number in each name.
            case "diffie-hellman-group16-sha512":
                return new DiffieHellmanKeyExchange(this, keyStore, hostKey, 0x10);

            case "diffie-hellman-group17-sha512":
                return new DiffieHellmanKeyExchange(this, keyStore, hostKey, 0x11);

            case "diffie-hellman-group18-sha512":
                return new DiffieHellmanKeyExchange(this, keyStore, hostKey, 0x12);

            // The gss- names share one fixed suffix and use the same group numbers as their plain
            // counterparts, plus the context set above.
            case "gss-gex-sha256-toWM5Slw5Ew8Mqkay+al2g==":
            case "gss-gex-sha1-toWM5Slw5Ew8Mqkay+al2g==":
                return new GssKeyExchange(this, this.gssContext, keyStore, hostKey);

            case "gss-group1-sha1-toWM5Slw5Ew8Mqkay+al2g==":
                return new GssKeyExchange(this, this.gssContext, keyStore, hostKey, 2);

            case "gss-group14-sha256-toWM5Slw5Ew8Mqkay+al2g==":
            case "gss-group14-sha1-toWM5Slw5Ew8Mqkay+al2g==":
                return new GssKeyExchange(this, this.gssContext, keyStore, hostKey, 14);

            case "gss-group15-sha512-toWM5Slw5Ew8Mqkay+al2g==":
                return new GssKeyExchange(this, this.gssContext, keyStore, hostKey, 15);

            case "gss-group16-sha512-toWM5Slw5Ew8Mqkay+al2g==":
                return new GssKeyExchange(this, this.gssContext, keyStore, hostKey, 0x10);

            case "gss-group17-sha512-toWM5Slw5Ew8Mqkay+al2g==":
                return new GssKeyExchange(this, this.gssContext, keyStore, hostKey, 0x11);

            case "gss-group18-sha512-toWM5Slw5Ew8Mqkay+al2g==":
                return new GssKeyExchange(this, this.gssContext, keyStore, hostKey, 0x12);
        }
        // An unmatched name, including one that passed the host-key lookup, yields null for the
        // caller to handle.
        return null;
    }

    internal override KeyExchangeNegotiator CreateNegotiator()
    {
        // The negotiator gets the configured algorithm set and is told this is the server side.
        return new KeyExchangeNegotiator(this.provider.GetAlgorithms(), this, ConnectionSide.Server);
    }

    public string Banner
    {
        get
        {
            return this.banner;
        }
        set
        {
            this.banner = value;
        }
    }

    public int MaxAuthenticationAttempts
    {
        get
        {
            return this.maxAuthenticationAttempts;
        }
        set
        {
            this.maxAuthenticationAttempts = value;
        }
    }
}
