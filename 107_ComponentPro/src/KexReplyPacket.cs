/*
 * Base for key exchange replies: a host key blob, a value and a signature, read and written in
 * that order under the packet type that subclasses pass in. Blobs use the c_c3ea32ad and
 * c_daf67898 pair. The value uses c_19bbef13 and c_c5f4a398, the same pair that KexValuePacket
 * uses for its value. Read failures become c_cu, and each field is exposed unchanged through its
 * property.
 */
using System;



using ComponentPro;

using ComponentPro.Net;


internal abstract class KexReplyPacket : SshPacket
{
    private byte[] signature;

    private byte[] hostKey;

    private byte[] value;

    public KexReplyPacket(c_dq reader, c_cr packetType) : base(packetType)
    {
        try {
            this.hostKey = reader.c_c3ea32ad();
            this.value = reader.c_19bbef13();
            this.signature = reader.c_c3ea32ad();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public KexReplyPacket(byte[] hostKey, byte[] value, byte[] signature, c_cr packetType) : base(packetType)
    {
        this.hostKey = hostKey;
        this.value = value;
        this.signature = signature;
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_daf67898(this.hostKey);
        writer.c_c5f4a398(this.value);
        writer.c_daf67898(this.signature);
    }

    public byte[] HostKey
    {
        get {
            return this.hostKey;
        }
    }

    public byte[] Value
    {
        get {
            return this.value;
        }
    }

    public byte[] Signature
    {
        get {
            return this.signature;
        }
    }
}
