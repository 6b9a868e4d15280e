/*
 * Base for packets whose payload is one value, read with c_19bbef13 and written with c_c5f4a398;
 * subclasses fix the packet type.
 */
using System;



using ComponentPro;

using ComponentPro.Net;


internal abstract class KexValuePacket : SshPacket
{
    private byte[] value;

    public KexValuePacket(c_dq reader, c_cr packetType) : base(packetType)
    {
        // This is a virtual call from a constructor, so an override such as
        // KexBlobValuePacket.ReadPayload runs before the subclass constructor body.
        this.ReadPayload(reader);
    }

    public KexValuePacket(byte[] value, c_cr packetType) : base(packetType)
    {
        this.value = value;
    }

    protected virtual void ReadPayload(c_dq reader)
    {
        try {
            this.value = reader.c_19bbef13();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_c5f4a398(this.value);
    }

    public byte[] Value
    {
        get {
            return this.value;
        }
    }
}
