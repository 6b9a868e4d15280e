/*
 * Wraps a single byte blob under type n. The blob is either given directly or read with
 * c_c3ea32ad, and it is written back with c_daf67898. Any read failure becomes a c_cu.
 */
using System;



using ComponentPro;


internal class KexBlobReplyPacket : SshPacket
{
    private byte[] data;

    public KexBlobReplyPacket(c_dq reader) : base(c_cr.n)
    {
        try {
            this.data = reader.c_c3ea32ad();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public KexBlobReplyPacket(byte[] data) : base(c_cr.n)
    {
        this.data = data;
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
