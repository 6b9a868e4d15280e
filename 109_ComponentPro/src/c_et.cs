/// <summary>
/// Message made up of a packet type only, with no payload fields.
/// </summary>
internal class c_et : c_cq
{
    // Methods
    public c_et() : base(SshMessageType.UserAuthSuccess)
    {
    }

    protected override void c_759a07c9(SshDataBuffer writer)
    {
    }
}
