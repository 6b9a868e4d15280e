/// <summary>
/// New-keys message with no payload; the reading constructor consumes nothing.
/// </summary>
internal class NewKeysPacket : SshPacket 
{
    // Methods
    public NewKeysPacket() : base(SshMessageType.NewKeys)
    {
    }
    public NewKeysPacket(SshDataBuffer reader) : base(SshMessageType.NewKeys)
    {
    }

    protected override void WriteFields(SshDataBuffer writer)
    {
    }
}
