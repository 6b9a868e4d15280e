/// <summary>
/// Base for channel message bodies; it holds the message type, and WriteTo writes only what follows
/// the recipient channel number.
/// </summary>
internal abstract class PacketData 
{
    private readonly SshMessageType packetType;

    public abstract void WriteTo(SshDataBuffer writer);
    public PacketData(SshMessageType packetType)
    {
        this.packetType = packetType;
    }

    public SshMessageType PacketType
    {
        get
        {
            return this.packetType;
        }
    }
}
