/// <summary>
/// Holds one fixed 36-byte binary entry and copies it between its fields and a stream. Read and
/// Write handle the fields in the same order: two type bytes, a 16-byte identifier, a 16-bit tag,
/// three 32-bit values (size, reference count, delay offset), then four single bytes for usage,
/// name length and two reserved bytes. The properties only get or set fields. Unused1 and Unused2
/// can be set but not read, and their values still survive a read followed by a write.
/// </summary>
internal class BlipEntryInfo : BinaryRecord
{
    private BlipType _windowsType;
    private BlipType _macType;
    private byte[] _uid;
    private ushort _tag;
    private uint _size;
    private uint _referenceCount;
    private uint _delayOffset;
    private BlipUsage _usage;
    private byte _nameLength;
    private byte _unused1;
    private byte _unused2;

    public BlipEntryInfo()
    {
        // The 16-byte identifier is allocated up front because Write always copies exactly 16
        // bytes, so Write works before any Read or Uid assignment.
        _uid = new byte[16];
    }

    public BlipType WindowsType
    {
        get
        {
            return _windowsType;
        }
        set
        {
            _windowsType = value;
        }
    }

    public BlipType MacType
    {
        get
        {
            return _macType;
        }
        set
        {
            _macType = value;
        }
    }

    public byte[] Uid
    {
        get
        {
            return _uid;
        }
        set
        {
            _uid = value;
        }
    }

    public ushort Tag
    {
        get
        {
            return _tag;
        }
        set
        {
            _tag = value;
        }
    }

    public uint Size
    {
        get
        {
            return _size;
        }
        set
        {
            _size = value;
        }
    }

    public uint ReferenceCount
    {
        get
        {
            return _referenceCount;
        }
        set
        {
            _referenceCount = value;
        }
    }

    public uint DelayOffset
    {
        get
        {
            return _delayOffset;
        }
        set
        {
            _delayOffset = value;
        }
    }

    public BlipUsage Usage
    {
        get
        {
            return _usage;
        }
        set
        {
            _usage = value;
        }
    }

    public byte NameLength
    {
        get
        {
            return _nameLength;
        }
        set
        {
            _nameLength = value;
        }
    }

    public byte Unused1
    {
        set
        {
            _unused1 = value;
        }
    }

    public byte Unused2
    {
        set
        {
            _unused2 = value;
        }
    }

    public void Read(System.IO.Stream stream)
    {
        // ReadByte returns -1 at end of stream, and these casts turn that into 0xFF, so a short
        // stream leaves filled fields rather than raising an error.
        _windowsType = (BlipType)stream.ReadByte();
        _macType = (BlipType)stream.ReadByte();

        _uid = ReadBytes(stream, 16);
        _tag = BinaryRecord.ReadUInt16(stream);
        _size = BinaryRecord.ReadUInt32(stream);
        _referenceCount = BinaryRecord.ReadUInt32(stream);
        _delayOffset = BinaryRecord.ReadUInt32(stream);
        _usage = (BlipUsage)stream.ReadByte();
        _nameLength = (byte)stream.ReadByte();
        _unused1 = (byte)stream.ReadByte();
        _unused2 = (byte)stream.ReadByte();
    }

    public void Write(System.IO.Stream stream)
    {
        stream.WriteByte((byte)_windowsType);
        stream.WriteByte((byte)_macType);
        // Writes exactly the first 16 bytes of Uid. An array set through Uid must have at least 16
        // elements, and any extra bytes are dropped.
        for (int i = 0; i < 16; i++)
            stream.WriteByte(_uid[i]);
        BinaryRecord.WriteUInt16(stream, _tag);
        BinaryRecord.WriteUInt32(stream, _size);
        BinaryRecord.WriteUInt32(stream, _referenceCount);
        BinaryRecord.WriteUInt32(stream, _delayOffset);
        stream.WriteByte((byte)_usage);
        stream.WriteByte(_nameLength);
        stream.WriteByte(_unused1);
        stream.WriteByte(_unused2);
        
    }
}
