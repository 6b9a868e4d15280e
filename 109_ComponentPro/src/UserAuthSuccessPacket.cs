/// <summary>
/// Bodiless user-authentication success message; no fields are written.
/// </summary>
internal class UserAuthSuccessPacket : SshPacket
{
    // Methods
    public UserAuthSuccessPacket() : base(SshMessageType.UserAuthSuccess)
    {
    }

    protected override void WriteFields(SshDataBuffer writer)
    {
    }
}
