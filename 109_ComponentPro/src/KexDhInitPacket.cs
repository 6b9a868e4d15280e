/// <summary>
/// Single-payload message that is identical in structure to GroupExchangeInitPacket but has a different packet type.
/// </summary>
internal class KexDhInitPacket : KexValuePacket 
{
    // Methods
    public KexDhInitPacket(SshDataBuffer reader) : base(reader, SshMessageType.KexDhInit)
    {
    }

    public KexDhInitPacket(byte[] data) : base(data, SshMessageType.KexDhInit)
    {
    }
}
