/// <summary>
/// Three-payload message that is identical in structure to GroupExchangeReplyPacket but has a different packet type.
/// </summary>
internal class KexDhReplyPacket : KeyExchangeReplyPacket 
{
    // Methods
    public KexDhReplyPacket(SshDataBuffer reader) : base(reader, SshMessageType.KexDhReply)
    {
    }

    public KexDhReplyPacket(byte[] data1, byte[] data2, byte[] data3) : base(data1, data2, data3, SshMessageType.KexDhReply)
    {
    }
}
