/*
 * A minimal base that pairs a fixed packet type with an abstract WriteData. Unlike SshPacket, it
 * writes no type byte itself.
 */
using ComponentPro;


internal abstract class PacketData
{
    private readonly c_cr packetType;

    public PacketData(c_cr packetType) : base()
    {
        this.packetType = packetType;
    }

    public abstract void WriteData(c_dq writer);

    public c_cr PacketType
    {
        get {
            return this.packetType;
        }
    }
}
