/*
 * A KexReplyPacket fixed to type n; DiffieHellmanGroupExchange sends it as its final reply when
 * group exchange is on.
 */
using ComponentPro;


internal class GroupExchangeReplyPacket : KexReplyPacket
{
    public GroupExchangeReplyPacket(c_dq reader) : base(reader, c_cr.n)
    {
    }

    public GroupExchangeReplyPacket(byte[] hostKey, byte[] value, byte[] signature) : base(hostKey, value, signature, c_cr.n)
    {
    }
}
