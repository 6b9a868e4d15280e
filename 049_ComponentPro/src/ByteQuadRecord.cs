/// <summary>
/// Reads and writes four single bytes, kept in long fields, in the order First, Second, Third,
/// Fourth, whatever order the fields are declared in.
/// </summary>
internal class ByteQuadRecord : BinaryRecord
{
    private long _first;
    private long _third;
    private long _second;
    private long _fourth;

    public long First
    {
        get
        {
            return _first;
        }
        set
        {
            _first = value;
        }
    }

    public long Third
    {
        get
        {
            return _third;
        }
        set
        {
            _third = value;
        }
    }

    public long Second
    {
        get
        {
            return _second;
        }
        set
        {
            _second = value;
        }
    }

    public long Fourth
    {
        get
        {
            return _fourth;
        }
        set
        {
            _fourth = value;
        }
    }

    public void Read(System.IO.Stream stream)
    {
        // The values are stored without a cast, so an end-of-stream -1 stays -1 here and is
        // written back as 0xFF by Write.
        _first = stream.ReadByte();
        _second = stream.ReadByte();
        _third = stream.ReadByte();
        _fourth = stream.ReadByte();
    }

    public void Write(System.IO.Stream stream)
    {
        stream.WriteByte((byte)_first);
        stream.WriteByte((byte)_second);
        stream.WriteByte((byte)_third);
        stream.WriteByte((byte)_fourth);
    }

    public ByteQuadRecord()
    {
    }
}
