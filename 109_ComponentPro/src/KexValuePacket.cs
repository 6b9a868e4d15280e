using System;

/// <summary>
/// Base class for messages whose whole payload is one byte field.
/// </summary>
internal abstract class KexValuePacket : SshPacket 
{
    // Fields
    private byte[] data;

    // Methods
    public KexValuePacket(SshDataBuffer reader, SshMessageType packetType) : base(packetType)
    {
        // This calls a virtual method from the constructor, so an override runs before the
        // subclass fields are initialised.
        this.c_4a9bcaae(reader);
    }

    public KexValuePacket(byte[] data, SshMessageType packetType) : base(packetType)
    {
        this.data = data;
    }

    protected virtual void c_4a9bcaae(SshDataBuffer reader)
    {
        try
        {
            this.data = reader.ReadMpint();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    protected override void c_759a07c9(SshDataBuffer writer)
    {
        writer.WriteMpint(this.data);
    }

    public byte[] SeldaniaByte__
    {
        get
        {
            return this.data;
        }
    }
}
