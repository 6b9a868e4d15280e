/// <summary>
/// Bodiless failure reply; ConnectionService sends it for global requests that want a reply.
/// </summary>
internal class RequestFailurePacket : SshPacket 
{
    // Methods
    public RequestFailurePacket() : base(SshMessageType.RequestFailure)
    {
    }

    protected override void WriteFields(SshDataBuffer writer)
    {
    }
}
