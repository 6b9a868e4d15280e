/*
 * An outgoing packet of type bi that writes nothing beyond its type byte.
 */
using ComponentPro;


internal class EmptyReplyPacket : SshPacket
{
    public EmptyReplyPacket() : base(c_cr.bi)
    {
    }

    protected override void WritePayload(c_dq writer)
    {
    }
}
