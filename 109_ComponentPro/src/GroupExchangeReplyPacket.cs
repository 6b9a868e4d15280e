/// <summary>
/// Message with three byte payloads and a fixed packet type; its encoding is defined by KeyExchangeReplyPacket.
/// </summary>
internal class GroupExchangeReplyPacket : KeyExchangeReplyPacket 
{
    public GroupExchangeReplyPacket(SshDataBuffer reader) : base(reader, SshMessageType.KexDhGexReply)
    {
    }

    public GroupExchangeReplyPacket(byte[] data1, byte[] data2, byte[] data3) : base(data1, data2, data3, SshMessageType.KexDhGexReply)
    {
    }
}
