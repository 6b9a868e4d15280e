/// <summary>
/// Message with a single byte payload and a fixed packet type; its encoding is defined by KexValuePacket.
/// </summary>
internal class GroupExchangeInitPacket : KexValuePacket 
{
    // Methods
    public GroupExchangeInitPacket(SshDataBuffer reader) : base(reader, SshMessageType.KexDhGexInit)
    {
    }

    public GroupExchangeInitPacket(byte[] data) : base(data, SshMessageType.KexDhGexInit)
    {
    }
}
