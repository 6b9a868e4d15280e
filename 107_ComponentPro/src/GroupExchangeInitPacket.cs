/*
 * A KexValuePacket fixed to type m; all parsing and writing is inherited.
 */
using ComponentPro;


internal class GroupExchangeInitPacket : KexValuePacket
{
    public GroupExchangeInitPacket(c_dq reader) : base(reader, c_cr.m)
    {
    }

    public GroupExchangeInitPacket(byte[] value) : base(value, c_cr.m)
    {
    }
}
