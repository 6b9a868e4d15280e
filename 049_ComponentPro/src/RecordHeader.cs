/// <summary>
/// Parses and builds the 8-byte header in front of each record: one 32-bit word packing a 4-bit
/// version, a 12-bit instance and a 16-bit type, then a 32-bit length. ReadRecord ties the steps
/// together. It reads a header, lets CreateRecord pick the record class for that type, then passes
/// the header and stream to that record's Read. A version of 0x0F marks a container.
/// </summary>
internal class RecordHeader : BinaryRecord
{

    internal const int ContainerVersion = 0x0F;

    private int _version;
    private int _instance;
    private int _type;
    private int _length;

    internal int Instance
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
    internal bool IsContainer
    {
        get
        {
            return (_version == ContainerVersion);
        }
        set
        {
            // Setting true forces version 0x0F. Setting false leaves the version unchanged, so
            // IsContainer may still read true afterwards.
            if (value)
                _version = ContainerVersion;
        }
    }

    internal int Length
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

    internal RecordType Type
    {
        get
        {
            return (RecordType)_type;
        }
        set
        {
            _type = (int)value;
        }
    }

    internal int Version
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

    internal RecordHeader()
    {
    }

    internal RecordHeader(System.IO.Stream stream)
    {
        Read(stream);
    }

    internal void Read(System.IO.Stream stream)
    {
        int value = BinaryRecord.ReadInt32(stream);
        // Unpacks the word from the low bits up: 0x1234ABCF gives version 0xF, instance 0xABC and
        // type 0x1234.
        _version = value & ContainerVersion;
        _instance = (value & 0xfff0) >> 0x04;
        // The int and uint operands widen to long here, so even a negative word yields a type
        // between 0 and 0xFFFF.
        _type = (int)((value & 0xffff0000) >> 0x10);
        _length = BinaryRecord.ReadInt32(stream);
        
    }

    internal void Write(System.IO.Stream stream)
    {
        // Packing uses OR without masking, so version must fit in 4 bits and instance in 12 or the
        // fields overlap.
        int value = 0;

        value |= _version;
        value |= _instance << 0x4;
        value |= _type << 0x10;
        BinaryRecord.WriteInt32(stream, value);

        BinaryRecord.WriteInt32(stream, _length);
    }

    internal OfficeArtRecord CreateRecord()
    {
        switch (Type)
        {
            case RecordType.A:
                return new DrawingGroupContainer();
            case RecordType.B:
                return new BlipStoreContainer();
            case RecordType.C:
                return new DrawingContainer();
            case RecordType.D:
                return new ShapeGroupContainer();
            case RecordType.E:
                return new ShapeContainer();
            case RecordType.F:
                return new SolverContainer();
            case RecordType.G:
                return new DrawingGroupRecord();
            case RecordType.H:
                return new BlipStoreEntry();
            case RecordType.J:
                return new DrawingRecord();
            case RecordType.K:
                return new ShapeGroupRecord();
            case RecordType.M:
                return new ShapeOptionsRecord();
            case RecordType.L:
                return new ShapeRecord();
            case RecordType.O:
                return new ClientTextBoxRecord();
            case RecordType.R:
                return new ClientAnchorRecord();
            case RecordType.S:
                return new ClientDataRecord();
            case RecordType.AA:
            case RecordType.BA:
                return new MetafileBlip();
            case RecordType.CA:
            case RecordType.DA:
            case RecordType.EA:
                return new BitmapBlip();
            case RecordType.FA:
                return new UnknownRecord();
            case RecordType.NA:
                return new MiscRecord();
            default:
                // A type not listed falls back on the version: a container version gives a generic
                // ContainerRecord, and anything else gives an UnknownRecord.
                if (IsContainer)
                    return new ContainerRecord();
                else return new UnknownRecord();
        }
    }

    internal RecordHeader Clone()
    {
        // A shallow copy is enough because every field is an int.
        return (RecordHeader)MemberwiseClone();
    }

    internal static OfficeArtRecord ReadRecord(System.IO.Stream stream)
    {
        RecordHeader header = new RecordHeader(stream);

        OfficeArtRecord record = header.CreateRecord();
        // Returns null when the record's Read reports failure, so callers must check for null.
        bool success = record.Read(header, stream);
        if (!success)
            return null;
        return record;
    }
}
