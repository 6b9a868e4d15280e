/*
 * Holds a value, a blob and an optional second blob under packet type m. It has no reader
 * constructor. The value is written with c_c5f4a398 and the blobs with c_daf67898.
 */
using ComponentPro;


internal class ExtendedKexInitPacket : SshPacket
{
    private byte[] value;

    private byte[] blob;

    private byte[] optionalBlob;

    public ExtendedKexInitPacket(byte[] value, byte[] blob, byte[] optionalBlob) : base(c_cr.m)
    {
        this.value = value;
        this.blob = blob;
        this.optionalBlob = optionalBlob;
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_c5f4a398(this.value);
        writer.c_daf67898(this.blob);
        // A boolean flag precedes the optional blob: true followed by the blob when it is present,
        // or a lone false when it is null, so a reader can tell the two layouts apart.
        if (this.optionalBlob != null)
        {
            writer.c_759a07c9(true);
            writer.c_daf67898(this.optionalBlob);
            return;
        }

        writer.c_759a07c9(false);
    }

    public byte[] Value
    {
        get {
            return this.value;
        }
    }

    public byte[] Blob
    {
        get {
            return this.blob;
        }
    }

    public byte[] OptionalBlob
    {
        get {
            return this.optionalBlob;
        }
    }
}
