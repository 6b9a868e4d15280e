/*
 * Abstract base for key exchange replies that carry a host key blob, a public value as a
 * multiple-precision integer and a signature blob. These are in that order both when parsing and
 * when writing. The concrete message code comes from the derived class through either constructor.
 */
using System;

/// <summary>
/// Key exchange reply.
/// </summary>
internal abstract class KeyExchangeReplyPacket : Packet
{
    private byte[] signature;
    private byte[] hostKey;
    private byte[] publicValue;


    public KeyExchangeReplyPacket(SshDataBuffer data, SshMessageType messageCode) : base(messageCode)
    {
        try
        {
            hostKey = data.ReadBinary();
            // Only the public value uses the mpint encoding; the host key and signature are plain
            // binary strings. Swapping the read or write calls would therefore misparse the
            // payload.
            publicValue = data.ReadMpint();
            signature = data.ReadBinary();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public KeyExchangeReplyPacket(byte[] hostKey, byte[] publicValue, byte[] signature, SshMessageType messageCode) : base(messageCode)
    {
        this.hostKey = hostKey;
        this.publicValue = publicValue;
        this.signature = signature;
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.WriteBinary(hostKey);
        data.WriteMpint(publicValue);
        data.WriteBinary(signature);
    }

    public byte[] HostKey { get { return hostKey; } }

    public byte[] PublicValue { get { return publicValue; } }

    public byte[] Signature { get { return signature; } }
}
