/// <summary>
/// Packet under its obfuscated name: the packets that write their payload in c_759a07c9 derive
/// from it, and it hands Packet's WritePayload on to that method.
/// </summary>
internal abstract class SshPacket : Packet
{
    protected SshPacket(SshMessageType packetType) : base(packetType)
    {
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        c_759a07c9(data);
    }

    protected abstract void c_759a07c9(SshDataBuffer writer);
}
