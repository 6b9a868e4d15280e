/// <summary>
/// Base for channel messages. The packet type is fixed at construction.
/// </summary>
internal abstract class c_cm 
{
    private readonly c_co packetType;

    public abstract void c_4a9bcaae(c_if writer);
    public c_cm(c_co packetType)
    {
        this.packetType = packetType;
    }

    public c_co SeldaniaSftpAuthPacketType
    {
        get
        {
            return this.packetType;
        }
    }
}
