/*
 * A record of type K, passed 1 in the base call, whose body is four 32-bit integers: left, top,
 * right and bottom. c_YE7 reads them and c_ZE7 writes them back in the same order. c_HBC returns a
 * memberwise copy, which is independent because all four fields are ints.
 */
using ComponentPro.Word;
internal class ShapeGroupRecord : EscherRecord
{
    // Methods
    internal ShapeGroupRecord() : base(OfficeArtRecordType.K, 1)
    {
        return;
    }
    
    protected override void c_YE7(System.IO.Stream stream)
    {
        this.left = BinaryRecord.c_SKE(stream);
        this.top = BinaryRecord.c_SKE(stream);
        this.right = BinaryRecord.c_SKE(stream);
        this.bottom = BinaryRecord.c_SKE(stream);
        return;
    }
    
    protected override void c_ZE7(System.IO.Stream stream)
    {
        BinaryRecord.c_KRC(stream, this.left);
        BinaryRecord.c_KRC(stream, this.top);
        BinaryRecord.c_KRC(stream, this.right);
        BinaryRecord.c_KRC(stream, this.bottom);
        return;
    }
    
    internal override EscherRecord c_HBC()
    {
        return ((ShapeGroupRecord)this.MemberwiseClone());
    }
    
    
    // Fields
    private int left;
    private int top;
    private int right;
    private int bottom;
}
