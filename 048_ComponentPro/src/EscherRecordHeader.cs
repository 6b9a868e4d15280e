/*
 * Decodes and encodes the same packed eight-byte header layout as BlipRecordHeader, but with int
 * fields, and maps a header to the matching EscherRecord subclass. ReadRecord is the parsing entry
 * point. It reads the header, lets CreateRecord pick a concrete record by type, then passes the
 * header and the stream to that record's c_OF7. It returns null when c_OF7 reports false. Whether
 * a header is a container is derived from the version field alone, and CreateRecord relies on that
 * for types it does not recognise.
 */
using ComponentPro.Word;
internal class EscherRecordHeader : BinaryRecord
{
    // Properties
    internal int c_XBG
    {
        get
        {
            return this.instance;
        }
        set
        {
            this.instance = value;
            return;
        }
    }
    
    internal bool IsContainer
    {
        get
        {
            // Version 15 is the all-ones value of the 4-bit field. It is the only value that
            // counts as a container.
            return this.version == ContainerVersion;
        }
        set
        {
            // Assigning false does nothing, so a header whose version is already 15 stays a
            // container. Only assigning true changes the version.
            if (value)
            {
                this.version = ContainerVersion;
            }
            
            return;
        }
    }
    
    internal int c_QYB
    {
        get
        {
            return this.length;
        }
        set
        {
            this.length = value;
            return;
        }
    }
    
    internal OfficeArtRecordType c_RJA
    {
        get
        {
            return (OfficeArtRecordType)((int)this.type);
        }
        set
        {
            this.type = (int)value;
            return;
        }
    }
    
    internal int Version
    {
        get
        {
            return this.version;
        }
        set
        {
            this.version = value;
            return;
        }
    }
    
    
    // Methods
    internal EscherRecordHeader()
    {
        return;
    }
    
    internal EscherRecordHeader(System.IO.Stream stream)
    {
        this.c_TYB(stream);
        return;
    }
    
    internal void c_TYB(System.IO.Stream stream)
    {
        int value = BinaryRecord.c_SKE(stream);
        this.version = value & 15;
        this.instance = (value & 65520) >> 4;
        // The long mask sign-extends the int word before masking, so the result stays in the range
        // 0 to 65535. For example, the word 0xF007000F is a negative int, yet the masked value
        // 0xF0070000 shifted by 16 gives type 0xF007.
        this.type = (int)((value & 4294901760L) >> 16);
        this.length = BinaryRecord.c_SKE(stream);
        return;
    }
    
    internal void c_FOB(System.IO.Stream stream)
    {
        int value = 0;
        value |= this.version;
        // Nothing masks the fields before the OR, so version must be below 16 and instance below
        // 4096. For a type such as 0xF007, the shift by 16 sets the sign bit of the int, but the
        // 32-bit pattern is the same as in the word BlipRecordHeader builds.
        value |= this.instance << 4;
        value |= this.type << 16;
        BinaryRecord.c_KRC(stream, value);
        BinaryRecord.c_KRC(stream, this.length);
        return;
    }
    
    internal EscherRecord CreateRecord()
    {
        // AA and BA both produce a metafile record, and CA, DA and EA all produce a bitmap record.
        // FA always becomes raw data. Unrecognised types become a generic container when the
        // version is 15, and raw data otherwise.
        switch (this.c_RJA)
        {
            case OfficeArtRecordType.A:
                return new DrawingGroupContainerRecord();
            case OfficeArtRecordType.B:
                return new BlipStoreContainerRecord();
            case OfficeArtRecordType.C:
                return new DrawingContainerRecord();
            case OfficeArtRecordType.D:
                return new ShapeGroupContainerRecord();
            case OfficeArtRecordType.E:
                return new ShapeContainerRecord();
            case OfficeArtRecordType.F:
                return new c_Q9A();
            case OfficeArtRecordType.G:
                return new DrawingGroupRecord();
            case OfficeArtRecordType.H:
                return new BlipStoreEntryRecord();
            case OfficeArtRecordType.J:
                return new DrawingRecord();
            case OfficeArtRecordType.K:
                return new ShapeGroupRecord();
            case OfficeArtRecordType.M:
                return new OfficeArtShapeRecord();
            case OfficeArtRecordType.L:
                return new ShapeOptionsRecord();
            case OfficeArtRecordType.O:
                return new ClientTextboxRecord();
            case OfficeArtRecordType.R:
                return new ClientAnchorRecord();
            case OfficeArtRecordType.S:
                return new ClientDataRecord();
            case OfficeArtRecordType.AA:
            case OfficeArtRecordType.BA:
                return new MetafileBlipRecord();
            case OfficeArtRecordType.CA:
            case OfficeArtRecordType.DA:
            case OfficeArtRecordType.EA:
                return new BitmapBlipRecord();
            case OfficeArtRecordType.FA:
                return new RawDataRecord();
            case OfficeArtRecordType.NA:
                return new TertiaryOptionsRecord();
            default:
                if (this.IsContainer)
                {
                    return new EscherContainerRecord();
                }
                
                return new RawDataRecord();
        }
    }
    
    internal EscherRecordHeader c_HBC()
    {
        // All four fields are value types, so the shallow copy is fully independent of the
        // original.
        return ((EscherRecordHeader)this.MemberwiseClone());
    }
    
    internal static EscherRecord ReadRecord(System.IO.Stream stream)
    {
        // The constructor consumes the eight header bytes, so c_OF7 starts reading at the record
        // body.
        EscherRecordHeader header = new EscherRecordHeader(stream);
        EscherRecord record = header.CreateRecord();
        if (!record.c_OF7(header, stream))
        {
            return null;
        }
        
        return record;
    }
    
    
    // Fields
    internal const int ContainerVersion = 15;
    private int version;
    private int instance;
    private int type;
    private int length;
}
