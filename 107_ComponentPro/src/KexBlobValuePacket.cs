/*
 * Extends KexValuePacket under type i with a blob that comes before the value.
 */
using System;



using ComponentPro;


internal class KexBlobValuePacket : KexValuePacket
{
    private byte[] blob;

    public KexBlobValuePacket(c_dq reader) : base(reader, c_cr.i)
    {
    }

    /// <summary>
    /// The base constructor calls this override, so the blob is read first and base.ReadPayload
    /// then reads the value. WritePayload keeps the same order.
    /// </summary>
    protected override void ReadPayload(c_dq reader)
    {
        try {
            this.blob = reader.c_c3ea32ad();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
        base.ReadPayload(reader);
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_daf67898(this.blob);
        base.WritePayload(writer);
    }

    public byte[] Blob
    {
        get {
            return this.blob;
        }
    }
}
