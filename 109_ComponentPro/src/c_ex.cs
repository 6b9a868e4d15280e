/// <summary>
/// Global request reply with no payload.
/// </summary>
internal class c_ex : c_cq 
{
    // Methods
    public c_ex() : base(SshMessageType.RequestFailure)
    {
    }

    protected override void c_759a07c9(SshDataBuffer writer)
    {
    }
}
