/*
 * A KexReplyPacket fixed to type j; DiffieHellmanGroupExchange sends it as its final reply when
 * group exchange is off.
 */
using ComponentPro;


internal class KexDhReplyPacket : KexReplyPacket
{
    public KexDhReplyPacket(c_dq reader) : base(reader, c_cr.j)
    {
    }

    public KexDhReplyPacket(byte[] hostKey, byte[] value, byte[] signature) : base(hostKey, value, signature, c_cr.j)
    {
    }
}
