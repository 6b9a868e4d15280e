/// <summary>
/// Unsigned counterpart of RecordHeader with the same 8-byte layout: one packed 32-bit word holding
/// a 4-bit version, a 12-bit instance and a 16-bit type, then a 32-bit length. The type is kept
/// directly as a RecordType.
/// </summary>
internal class UnsignedRecordHeader : BinaryRecord
{
    private uint _version;
    private uint _instance;
    private RecordType _type;
    private uint _length;

    public UnsignedRecordHeader()
    {
    }

    public uint Version
    {
        get
        {
            return _version;
        }
        set
        {
            _version = value;
        }
    }

    public uint Instance
    {
        get
        {
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    internal RecordType Type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    public uint Length
    {
        get
        {
            return _length;
        }
        set
        {
            _length = value;
        }
    }

    public void Read(System.IO.Stream stream)
    {
        uint value = BinaryRecord.ReadUInt32(stream);
        _version = value & 0x0f;
        _instance = (value & 0xfff0) >> 0x04;
        _type = (RecordType)((value & 0xffff0000) >> 0x10);
        _length = BinaryRecord.ReadUInt32(stream);
    }

    public void Write(System.IO.Stream stream)
    {
        uint value = _version;
        // The fields are combined by addition, so Version must stay below 16 and Instance below
        // 4096 or they carry into the next field. For example, version 2, instance 3 and type 5
        // pack to 0x00050032.
        value += _instance << 0x04;
        value += (uint)_type << 0x10;
        BinaryRecord.WriteUInt32(stream, value);

        BinaryRecord.WriteUInt32(stream, _length);
    }
}
