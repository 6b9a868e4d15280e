/*
 * Reads and writes an eight-byte record header made of two 32-bit values. The first is a packed
 * word holding a 4-bit version, a 12-bit instance and a 16-bit record type. The second is a 32-bit
 * length. The properties hold only the unpacked fields, and c_TYB and c_FOB do the unpacking and
 * packing.
 */
using ComponentPro.Word;
internal class BlipRecordHeader : BinaryRecord
{
    // Fields
    private uint version;
    private uint instance;
    private OfficeArtRecordType type;
    private uint length;
    
    // Properties
    public uint Version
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
    
    public uint Instance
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
    
    internal OfficeArtRecordType RecordType
    {
        get
        {
            return this.type;
        }
        set
        {
            this.type = value;
            return;
        }
    }
    
    public uint c_QYB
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
    
    
    // Methods
    public BlipRecordHeader()
    {
        return;
    }
    
    public void c_TYB(System.IO.Stream stream)
    {
        uint value = BinaryRecord.ReadUInt32(stream);
        // The masks split the word into three fields: 15 keeps bits 0-3, 65520 keeps bits 4-15,
        // and 4294901760 keeps bits 16-31. For example, the word 0xF007001F decodes to version 15,
        // instance 1 and type 0xF007.
        this.version = value & 15;
        this.instance = (value & 65520) >> 4;
        this.type = (OfficeArtRecordType)((int)((value & 4294901760) >> 16));
        this.length = BinaryRecord.ReadUInt32(stream);
        return;
    }
    
    public void c_FOB(System.IO.Stream stream)
    {
        uint value = this.version;
        // The fields are joined by addition with no masking. The word only decodes back to the
        // same values if version is below 16 and instance is below 4096; larger values spill into
        // the next field.
        value = value + (this.instance << 4);
        value = value + (((uint)((int)this.type)) << 16);
        BinaryRecord.WriteUInt32(stream, value);
        BinaryRecord.WriteUInt32(stream, this.length);
        return;
    }
}
