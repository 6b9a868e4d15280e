/*
 * Holds one blip store entry and moves it to and from a stream as a fixed 36-byte layout. The
 * layout is two one-byte blip types, a 16-byte identifier, a 16-bit tag, and three 32-bit values
 * for size, reference count and delay offset. It ends with four single bytes: usage, name length
 * and the two unused bytes. c_TYB reads the fields in the same order that c_FOB writes them, so
 * the order of the statements in those two methods defines the byte layout.
 */
using ComponentPro.Word;
internal class BlipStoreEntry : BinaryRecord
{
    // Fields
    private BlipType windowsBlipType;
    private BlipType macBlipType;
    /// <summary>
    /// The constructor allocates 16 bytes, and c_FOB writes exactly 16 entries. An array assigned
    /// through c_WB7 that is shorter than 16 makes c_FOB throw IndexOutOfRangeException.
    /// </summary>
    private byte[] uid;
    private ushort tag;
    private uint size;
    private uint referenceCount;
    private uint delayOffset;
    private BlipUsage usage;
    private byte nameLength;
    private byte unused1;
    private byte unused2;
    
    // Properties
    public BlipType c_UB7
    {
        get
        {
            return this.windowsBlipType;
        }
        set
        {
            this.windowsBlipType = value;
            return;
        }
    }
    
    public BlipType c_VB7
    {
        get
        {
            return this.macBlipType;
        }
        set
        {
            this.macBlipType = value;
            return;
        }
    }
    
    public byte[] c_WB7
    {
        get
        {
            return this.uid;
        }
        set
        {
            this.uid = value;
            return;
        }
    }
    
    public ushort c_VZ
    {
        get
        {
            return this.tag;
        }
        set
        {
            this.tag = value;
            return;
        }
    }
    
    public uint c_RYL
    {
        get
        {
            return this.size;
        }
        set
        {
            this.size = value;
            return;
        }
    }
    
    public uint c_YB7
    {
        get
        {
            return this.referenceCount;
        }
        set
        {
            this.referenceCount = value;
            return;
        }
    }
    
    public uint c_XB7
    {
        get
        {
            return this.delayOffset;
        }
        set
        {
            this.delayOffset = value;
            return;
        }
    }
    
    public BlipUsage c_K3C
    {
        get
        {
            return this.usage;
        }
        set
        {
            this.usage = value;
            return;
        }
    }
    
    public byte c_OZ
    {
        get
        {
            return this.nameLength;
        }
        set
        {
            this.nameLength = value;
            return;
        }
    }
    
    /// <summary>
    /// The two unused bytes have setters only. c_FOB still writes them, so whatever a caller
    /// assigns here ends up in the output.
    /// </summary>
    public byte c_ZB7
    {
        set
        {
            this.unused1 = value;
            return;
        }
    }
    
    public byte c_AC7
    {
        set
        {
            this.unused2 = value;
            return;
        }
    }
    
    
    // Methods
    public BlipStoreEntry()
    {
        this.uid = new byte[16];
        return;
    }

    public void c_TYB(System.IO.Stream stream)
    {
        // The single-byte fields come from ReadByte, which returns -1 at the end of the stream.
        // That case is not checked here, so a truncated entry produces out-of-range values, such
        // as 255 for the byte fields, instead of an exception.
        this.windowsBlipType = (BlipType)stream.ReadByte();
        this.macBlipType = (BlipType)stream.ReadByte();
        // Requests 16 bytes for the identifier, which matches the 16 bytes c_FOB writes.
        this.uid = c_VHE(stream, 16);
        this.tag = BinaryRecord.ReadUInt16(stream);
        this.size = BinaryRecord.ReadUInt32(stream);
        this.referenceCount = BinaryRecord.ReadUInt32(stream);
        this.delayOffset = BinaryRecord.ReadUInt32(stream);
        this.usage = (BlipUsage)stream.ReadByte();
        this.nameLength = (byte)stream.ReadByte();
        this.unused1 = (byte)stream.ReadByte();
        this.unused2 = (byte)stream.ReadByte();
        return;
    }
    
    public void c_FOB(System.IO.Stream stream)
    {
        // Each enum is narrowed to a byte through int, so only values 0 to 255 round-trip through
        // c_TYB.
        stream.WriteByte((byte)((int)this.windowsBlipType));
        stream.WriteByte((byte)((int)this.macBlipType));
        int index = 0;
        for (;index < 16;index++)
        {
            stream.WriteByte(this.uid[index]);
        }
        
        // The multi-byte values go out through BinaryRecord helpers in the same order that c_TYB
        // reads them with ReadUInt16 and ReadUInt32.
        BinaryRecord.WriteUInt16(stream, this.tag);
        BinaryRecord.WriteUInt32(stream, this.size);
        BinaryRecord.WriteUInt32(stream, this.referenceCount);
        BinaryRecord.WriteUInt32(stream, this.delayOffset);
        stream.WriteByte((byte)((int)this.usage));
        stream.WriteByte(this.nameLength);
        stream.WriteByte(this.unused1);
        stream.WriteByte(this.unused2);
        return;
    }
}
