/*
 * A packet that carries only its type h: the reader constructor reads nothing and the payload is
 * empty.
 */
using ComponentPro;


internal class NewKeysPacket : SshPacket
{
    public NewKeysPacket() : base(c_cr.h)
    {
    }

    public NewKeysPacket(c_dq reader) : base(c_cr.h)
    {
    }

    protected override void WritePayload(c_dq writer)
    {
    }
}
