/*
 * A packet of type ba with no payload; ClientAuthenticator returns false when it receives this
 * type.
 */
using ComponentPro;


internal class UserAuthSuccessPacket : SshPacket
{
    public UserAuthSuccessPacket() : base(c_cr.ba)
    {
    }

    protected override void WritePayload(c_dq writer)
    {
    }
}
