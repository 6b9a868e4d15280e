/*
 * Base for outgoing packets. Serialization writes the packet type as a single byte and then the
 * subclass payload, so subclasses never write the type themselves.
 */
using ComponentPro.Net;


internal abstract class SshPacket : c_ds
{
    private c_cr packetType;

    protected abstract void WritePayload(c_dq writer);

    public SshPacket(c_cr packetType) : base()
    {
        this.packetType = packetType;
    }

    void c_ds.c_c3343a(c_dq writer)
    {
        writer.c_22057165((byte)this.packetType);
        this.WritePayload(writer);
    }

    public virtual bool Ignorable
    {
        get {
            return true;
        }
    }

    public c_cr PacketType
    {
        get {
            return this.packetType;
        }
        // The type can change after construction; serialization uses whichever type is current.
        set {
            this.packetType = value;
        }
    }
}
