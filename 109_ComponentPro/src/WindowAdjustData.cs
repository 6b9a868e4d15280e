/// <summary>
/// Body of a window-adjust message: after the recipient channel written by ChannelPacket comes one
/// uint32 byte count, and AdjustWindow is what creates it.
/// </summary>
internal class WindowAdjustData : PacketData 
{
    // Fields
    private readonly uint bytesToAdd;

    // Methods
    public WindowAdjustData(uint bytesToAdd) : base(SshMessageType.ChannelWindowAdjust)
    {
        this.bytesToAdd = bytesToAdd;
    }

    public override void WriteTo(SshDataBuffer writer)
    {
        writer.WriteUInt32(this.bytesToAdd);
    }
}
