/*
 * Diffie-Hellman key exchange that also keeps the SSPI authentication object from the given
 * context; its two constructors mirror the base ones, without and with a fixed group number.
 */
using ComponentPro.Security.Authentication;

internal class GssKeyExchange : DiffieHellmanKeyExchange
{
    private byte[] firstBuffer;
    private byte[] secondBuffer;
    private byte[] thirdBuffer;
    private SspiAuthentication sspi;

    public GssKeyExchange(ServerTransport server, SspiContext gssContext, IAlgorithmProvider keyStore, HostKey hostKey) : base(server, keyStore, hostKey)
    {
        this.sspi = gssContext.GetAuthentication();
    }

    public GssKeyExchange(ServerTransport server, SspiContext gssContext, IAlgorithmProvider keyStore, HostKey hostKey, int group) : base(server, keyStore, hostKey, group)
    {
        this.sspi = gssContext.GetAuthentication();
    }
}
