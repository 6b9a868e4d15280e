/*
 * Carries the client's key-exchange value as one length-prefixed binary field under
 * SshMessageType.KexDhInit; it is either read from a buffer or wrapped from a given array, and
 * WriteFields writes it back out.
 */
using System;

class KexBlobPacket : SshPacket
{
    private byte[] clientValue;
    public KexBlobPacket(SshDataBuffer reader) : base(SshMessageType.KexDhInit)
    {
        try
        {
            clientValue = reader.ReadBinary();
        }
        catch (Exception exception)
        {
            // A short or malformed buffer surfaces as a protocol-error key-exchange exception that
            // keeps the original as its inner exception.
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }
    public KexBlobPacket(byte[] clientValue) : base(SshMessageType.KexDhInit)
    {
        this.clientValue = clientValue;
    }
    public byte[] GetValue()
    {
        return clientValue;
    }
    protected override void WriteFields(SshDataBuffer writer)
    {
        writer.WriteBinary(clientValue);
    }
}
