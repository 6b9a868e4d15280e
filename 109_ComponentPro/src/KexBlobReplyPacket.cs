/*
 * Carries the server's key-exchange reply under SshMessageType.KexDhReply as three binary fields:
 * host key blob, server value and signature. One constructor parses them from a buffer and the
 * other takes them ready-made for sending. Getters expose each field unchanged.
 */
using System;

class KexBlobReplyPacket : SshPacket
{
    private byte[] hostKey;
    private byte[] serverValue;
    private byte[] signature;
    public KexBlobReplyPacket(SshDataBuffer reader) : base(SshMessageType.KexDhReply)
    {
        try
        {
            hostKey = reader.ReadBinary();
            serverValue = reader.ReadBinary();
            signature = reader.ReadBinary();
        }
        catch (Exception exception)
        {
            // Any read failure is turned into a SshServerKeyExchangeException exception with DisconnectReason.ProtocolError, so a short or
            // malformed packet never escapes as a raw exception.
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }
    public KexBlobReplyPacket(byte[] hostKey, byte[] serverValue, byte[] signature) : base(SshMessageType.KexDhReply)
    {
        this.hostKey = hostKey;
        this.serverValue = serverValue;
        this.signature = signature;
    }
    public byte[] GetValue()
    {
        return serverValue;
    }
    public byte[] GetSignature()
    {
        return signature;
    }
    public byte[] GetHostKey()
    {
        return hostKey;
    }
    /// <summary>
    /// Writes the fields in the same order the reading constructor consumes them, so a written
    /// reply parses back into the same three arrays; changing one order without the other breaks
    /// the round trip.
    /// </summary>
    protected override void WriteFields(SshDataBuffer writer)
    {
        writer.WriteBinary(hostKey);
        writer.WriteBinary(serverValue);
        writer.WriteBinary(signature);
    }
}
