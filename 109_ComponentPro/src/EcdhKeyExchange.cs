partial class EcdhKeyExchange : KeyExchange
{
    private readonly IAlgorithmProvider provider;
    private readonly int keySize;
    protected readonly ServerTransport session;
    protected readonly HostKey hostKey;
    private byte[] sharedSecret;
    private byte[] exchangeHash;
    private readonly string curveName;
    public EcdhKeyExchange(ServerTransport session, IAlgorithmProvider group, HostKey hostKey, string name, int size)
    {
        this.session = session;
        provider = group;
        this.hostKey = hostKey;
        curveName = name;
        keySize = size;
    }
    public override bool HandlePacket(SshMessageType messageType, SshDataBuffer reader)
    {
        // Parsing the client's value can throw SshServerKeyExchangeException with
        // DisconnectReason.ProtocolError, which leaves this method before any reply is sent.
        KexBlobPacket request = new KexBlobPacket(reader);
        byte[] clientValue;
        byte[] serverValue;
        // ComputeSharedSecret yields the client value and the server's own value; both feed the
        // exchange hash, and the server value is also sent back in the reply.
        ComputeSharedSecret(request, out clientValue, out serverValue);
        byte[] hostKeyData = hostKey.GetPublicKeyBlob();
        // The exchange hash must be computed before signing, since signing reads ExchangeHash.
        ComputeExchangeHash(hostKeyData, clientValue, serverValue);
        // The host key signs only the exchange hash, and the reply then carries the host key blob,
        // the server value and that signature.
        byte[] signature = hostKey.Sign(ExchangeHash);
        KexBlobReplyPacket reply = new KexBlobReplyPacket(hostKeyData, serverValue, signature);
        session.SendPacket(reply);
        return false;
    }
    /// <summary>
    /// Fields go in a fixed order: the two versions, the two key-exchange init payloads, the host
    /// key, the client value, the server value and then the secret. The peer must hash the same
    /// sequence, so any reordering makes its signature check fail.
    /// </summary>
    protected void ComputeExchangeHash(byte[] hostKeyData, byte[] clientValue, byte[] serverValue)
    {
        SshDataBuffer writer = new SshDataBuffer();
        writer.WriteBinary(clientVersion);
        writer.WriteBinary(serverVersion);
        writer.WriteBinary(clientKexInit);
        writer.WriteBinary(serverKexInit);
        writer.WriteBinary(hostKeyData);
        writer.WriteBinary(clientValue);
        writer.WriteBinary(serverValue);
        // The shared secret is written with a different writer call from the byte-string fields above it.
        writer.WriteMpint(sharedSecret);
        // Hashes every byte written so far with the inherited hash; the result is what
        // ExchangeHash returns and what the host key signs.
        exchangeHash = hash.ComputeHash(writer.GetUnreadBytes());
    }
    public override byte[] SharedSecret
    {
        get
        {
            return sharedSecret;
        }
    }
    /// <summary>
    /// ExchangeHash stays null until ComputeExchangeHash has run.
    /// </summary>
    public override byte[] ExchangeHash
    {
        get
        {
            return exchangeHash;
        }
    }
}
