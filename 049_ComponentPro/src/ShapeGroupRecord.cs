/// <summary>
/// Reads and writes a 16-byte body of four 32-bit integers in the order left, top, right, bottom.
/// Clone's shallow copy is independent because every field is an int.
/// </summary>
internal class ShapeGroupRecord : OfficeArtRecord
{
    private int _left;
    private int _top;
    private int _right;
    private int _bottom;

    internal ShapeGroupRecord()
        : base(RecordType.K, 1)
    {
    }

    protected override void ReadData(System.IO.Stream stream)
    {
        _left = BinaryRecord.ReadInt32(stream);
        _top = BinaryRecord.ReadInt32(stream);
        _right = BinaryRecord.ReadInt32(stream);
        _bottom = BinaryRecord.ReadInt32(stream);
    }

    protected override void WriteData(System.IO.Stream stream)
    {
        BinaryRecord.WriteInt32(stream, _left);
        BinaryRecord.WriteInt32(stream, _top);
        BinaryRecord.WriteInt32(stream, _right);
        BinaryRecord.WriteInt32(stream, _bottom);
    }

    internal override OfficeArtRecord Clone()
    {
        return (ShapeGroupRecord)MemberwiseClone();
    }
}
