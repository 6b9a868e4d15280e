/*
 * A KexValuePacket fixed to type i; all parsing and writing is inherited.
 */
using ComponentPro;


internal class KexDhInitPacket : KexValuePacket
{
    public KexDhInitPacket(c_dq reader) : base(reader, c_cr.i)
    {
    }

    public KexDhInitPacket(byte[] value) : base(value, c_cr.i)
    {
    }
}
