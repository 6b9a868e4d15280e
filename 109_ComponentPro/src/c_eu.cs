/// <summary>
/// Packet with no payload. The reader constructor consumes nothing from the reader.
/// </summary>
internal class c_eu : c_cq 
{
    // Methods
    public c_eu() : base(SshMessageType.NewKeys)
    {
    }
    public c_eu(SshDataBuffer reader) : base(SshMessageType.NewKeys)
    {
    }

    protected override void c_759a07c9(SshDataBuffer writer)
    {
    }
}
