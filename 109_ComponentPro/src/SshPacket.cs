/// <summary>
/// Packet under its obfuscated name: the packets that write their payload in WriteFields derive
/// from it, and it hands Packet's WritePayload on to that method.
/// </summary>
internal abstract class SshPacket : Packet
{
    protected SshPacket(SshMessageType packetType) : base(packetType)
    {
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        WriteFields(data);
    }

    protected abstract void WriteFields(SshDataBuffer writer);
}
