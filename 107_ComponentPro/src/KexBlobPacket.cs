/*
 * Wraps a single byte blob under type j. The blob is either given directly or read with
 * c_c3ea32ad, and it is written back with c_daf67898. Any read failure becomes a c_cu.
 */
using System;



using ComponentPro;


internal class KexBlobPacket : SshPacket
{
    private readonly byte[] data;

    public KexBlobPacket(byte[] data) : base(c_cr.j)
    {
        this.data = data;
    }

    public KexBlobPacket(c_dq reader) : base(c_cr.j)
    {
        try {
            this.data = reader.c_c3ea32ad();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_daf67898(this.data);
    }

    public byte[] Data
    {
        get {
            return this.data;
        }
    }
}
