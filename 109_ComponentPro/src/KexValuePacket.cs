/*
 * Base for key-exchange messages whose payload is a single mpint, with the message type chosen by
 * the subclass.
 */
using System;

internal abstract class KexValuePacket : SshPacket 
{
    // Fields
    private byte[] data;

    // Methods
    public KexValuePacket(SshDataBuffer reader, SshMessageType packetType) : base(packetType)
    {
        // This is a virtual call from the constructor: an override runs before the subclass
        // constructor body, so it cannot rely on fields set there.
        this.ReadPayload(reader);
    }

    public KexValuePacket(byte[] data, SshMessageType packetType) : base(packetType)
    {
        this.data = data;
    }

    protected virtual void ReadPayload(SshDataBuffer reader)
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

    protected override void WriteFields(SshDataBuffer writer)
    {
        writer.WriteMpint(this.data);
    }

    public byte[] Value
    {
        get
        {
            return this.data;
        }
    }
}
