/*
 * A PacketData of type bm whose only content is one unsigned value, written by c_25a5bb06.
 */
using ComponentPro;


internal class UInt32PacketData : PacketData
{
    private readonly uint value;

    public UInt32PacketData(uint value) : base(c_cr.bm)
    {
        this.value = value;
    }

    public override void WriteData(c_dq writer)
    {
        writer.c_25a5bb06(this.value);
    }
}
