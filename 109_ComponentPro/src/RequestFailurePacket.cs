/// <summary>
/// Global request reply with no payload.
/// </summary>
internal class RequestFailurePacket : SshPacket 
{
    // Methods
    public RequestFailurePacket() : base(SshMessageType.RequestFailure)
    {
    }

    protected override void c_759a07c9(SshDataBuffer writer)
    {
    }
}
