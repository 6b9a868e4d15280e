/*
 * Public-key-OK message holding a string and a binary blob. The reading constructor takes them in
 * the same order WriteFields emits them, and any read failure becomes a protocol-error exception.
 */
using System;

internal class PublicKeyOkPacket : SshPacket
{
    // Fields
    private string name;
    private byte[] data;
    
    // Methods
    public PublicKeyOkPacket(SshDataBuffer reader) : base(SshMessageType.UserAuthPublicKeyOk)
    {
        try
        {
            this.name = reader.ReadString();
            this.data = reader.ReadBinary();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public PublicKeyOkPacket(string name, byte[] data) : base(SshMessageType.UserAuthPublicKeyOk)
    {
        this.name = name;
        this.data = data;
    }

    protected override void WriteFields(SshDataBuffer writer)
    {
        writer.Write(this.name);
        writer.WriteBinary(this.data);
    }
}
