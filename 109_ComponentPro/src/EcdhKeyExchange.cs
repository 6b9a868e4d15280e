partial class EcdhKeyExchange : KeyExchange
{
    private readonly IAlgorithmProvider a;
    private readonly int eu;
    protected readonly ServerTransport ev;
    protected readonly HostKey ew;
    private byte[] ex;
    private byte[] b;
    private readonly string ey;
    public EcdhKeyExchange(ServerTransport session, IAlgorithmProvider group, HostKey hostKey, string name, int size)
    {
        ev = session;
        a = group;
        ew = hostKey;
        ey = name;
        eu = size;
    }
    public override bool HandlePacket(SshMessageType messageType, SshDataBuffer reader)
    {
        // The request is parsed before any server value exists; a bad packet throws here and
        // nothing is sent.
        KexBlobPacket request = new KexBlobPacket(reader);
        byte[] clientValue;
        byte[] serverValue;
        ComputeSharedSecret(request, out clientValue, out serverValue);
        byte[] hostKeyData = ew.GetPublicKeyBlob();
        // The exchange hash must be computed before signing, since signing reads CproByte__1.
        ComputeExchangeHash(hostKeyData, clientValue, serverValue);
        byte[] signature = ew.Sign(CproByte__1);
        KexBlobReplyPacket reply = new KexBlobReplyPacket(hostKeyData, serverValue, signature);
        ev.SendPacket(reply);
        // Returns false after the reply is sent.
        return false;
    }
    protected void ComputeExchangeHash(byte[] hostKeyData, byte[] clientValue, byte[] serverValue)
    {
        SshDataBuffer writer = new SshDataBuffer();
        // The hash input order is fixed and must be the same on both sides; changing it breaks the
        // signature check.
        writer.WriteBinary(pf);
        writer.WriteBinary(pg);
        writer.WriteBinary(ph);
        writer.WriteBinary(d);
        writer.WriteBinary(hostKeyData);
        writer.WriteBinary(clientValue);
        writer.WriteBinary(serverValue);
        // ex is written with a different writer call from the byte-string fields above it.
        writer.WriteMpint(ex);
        b = pi.ComputeHash(writer.GetUnreadBytes());
    }
    public override byte[] CproByte__
    {
        get
        {
            return ex;
        }
    }
    public override byte[] CproByte__1
    {
        get
        {
            return b;
        }
    }
}
