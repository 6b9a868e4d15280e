/// <summary>
/// Holds a shape id and a 32-bit flags word, and exposes bits 0 through 11 of the word as read-only
/// booleans. The flags can only be changed through c_OT7 as a whole word. c_TYB reads the id and
/// then the flags, and c_FOB writes them back in that same order, so the two fields always take 8
/// bytes.
/// </summary>
internal class c_KAB : BinaryRecord
{
    // Fields
    private uint shapeId;
    private uint flags;
    
    // Properties
    public uint ShapeId
    {
        get
        {
            return this.shapeId;
        }
        set
        {
            this.shapeId = value;
            return;
        }
    }
    
    /// <summary>
    /// Raw flags word. Bits above bit 11 are not exposed as booleans, but they are kept and written
    /// back unchanged.
    /// </summary>
    public uint c_OT7
    {
        get
        {
            return this.flags;
        }
        set
        {
            this.flags = value;
            return;
        }
    }
    
    public bool IsGroup
    {
        get
        {
            // Each bit is tested on its own. For example, flags 5 (binary 101) makes IsGroup and
            // IsPatriarch true and every other flag false.
            return (this.flags & 1) != 0;
        }
    }
    
    public bool c_PT7
    {
        get
        {
            return (this.flags & 2) != 0;
        }
    }
    
    public bool IsPatriarch
    {
        get
        {
            return (this.flags & 4) != 0;
        }
    }
    
    public bool c_RP7
    {
        get
        {
            return (this.flags & 8) != 0;
        }
    }
    
    public bool c_QT7
    {
        get
        {
            return (this.flags & 16) != 0;
        }
    }
    
    public bool c_RT7
    {
        get
        {
            return (this.flags & 32) != 0;
        }
    }
    
    public bool c_ST7
    {
        get
        {
            return (this.flags & 64) != 0;
        }
    }
    
    public bool c_TT7
    {
        get
        {
            return (this.flags & 128) != 0;
        }
    }
    
    public bool c_VP7
    {
        get
        {
            return (this.flags & 256) != 0;
        }
    }
    
    public bool c_UT7
    {
        get
        {
            return (this.flags & 512) != 0;
        }
    }
    
    public bool IsBackground
    {
        get
        {
            // Bit 10 (1024).
            return (this.flags & 1024) != 0;
        }
    }
    
    public bool c_VT7
    {
        get
        {
            return (this.flags & 2048) != 0;
        }
    }
    
    
    // Methods
    public c_KAB()
    {
        return;
    }
    
    public void c_TYB(System.IO.Stream stream)
    {
        // The id comes before the flags. c_FOB must keep this order for the record to read back.
        this.shapeId = BinaryRecord.ReadUInt32(stream);
        this.flags = BinaryRecord.ReadUInt32(stream);
        return;
    }
    
    public void c_FOB(System.IO.Stream stream)
    {
        BinaryRecord.WriteUInt32(stream, this.shapeId);
        BinaryRecord.WriteUInt32(stream, this.flags);
        return;
    }
}
