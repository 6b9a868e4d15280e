/// <summary>
/// Reads and writes one 6-byte property entry: a 16-bit header that packs a 14-bit id and two
/// one-bit flags, then a 32-bit value. When the second flag (c_HFZ) is set on read, the value is
/// taken as the length of extra data, added to the returned byte count and used to size c_LT7.
/// c_FOB writes the header and value back in the same layout and writes nothing else.
/// </summary>
internal class c_JAB : BinaryRecord
{
    // Fields
    private ushort propertyId;
    private ushort blipIdFlag;
    private ushort complexFlag;
    private uint propertyValue;
    private byte[] complexData;
    
    // Properties
    public ushort c_KT7
    {
        get
        {
            return this.propertyId;
        }
        set
        {
            this.propertyId = value;
            return;
        }
    }
    
    public bool c_EM7
    {
        get
        {
            // The flag counts as set only when the field holds exactly 1, and the setter only ever
            // stores 0 or 1.
            return this.blipIdFlag == 1;
        }
        set
        {
            if (value)
            {
                this.blipIdFlag = 1;
            }
            else
            {
                this.blipIdFlag = 0;
            }
            
            return;
        }
    }
    
    public bool c_HFZ
    {
        get
        {
            return this.complexFlag == 1;
        }
        set
        {
            if (value)
            {
                this.complexFlag = 1;
            }
            else
            {
                this.complexFlag = 0;
            }
            
            return;
        }
    }
    
    public uint c_MT7
    {
        get
        {
            return this.propertyValue;
        }
        set
        {
            this.propertyValue = value;
            return;
        }
    }
    
    public byte[] c_LT7
    {
        get
        {
            return this.complexData;
        }
        set
        {
            this.complexData = value;
            return;
        }
    }
    
    
    // Methods
    public c_JAB()
    {
        return;
    }
    
    public int c_TYB(System.IO.Stream stream)
    {
        int bytesRead;
        ushort header = BinaryRecord.ReadUInt16(stream);
        // Mask 16383 keeps the low 14 bits. For example, header 0xC181 gives id 385 (0x0181), and
        // bits 14 and 15 both give 1.
        this.propertyId = (ushort)(header & 16383);
        this.blipIdFlag = (ushort)((header & 16384) >> 14);
        this.complexFlag = (ushort)((header & 32768) >> 15);
        this.propertyValue = BinaryRecord.ReadUInt32(stream);
        // 6 bytes: the 2-byte header plus the 4-byte value.
        bytesRead = 6;
        if (this.c_HFZ)
        {
            // The count includes the extra data's length, but this method only advances the stream
            // by 6 bytes.
            bytesRead = bytesRead + ((int)this.propertyValue);
            // On a seekable stream the array is capped by the bytes left, and Max(0, …) covers a
            // position past the end. A non-seekable stream uses the value as given. Example: value
            // 1000 with 40 bytes left gives a 40-byte array, and the method still returns 1006.
            long available = stream.CanSeek ? System.Math.Max(0L, stream.Length - stream.Position) : (long)this.propertyValue;
            this.complexData = new byte[(int)System.Math.Min((long)this.propertyValue, available)];
        }
        
        return bytesRead;
    }
    
    public void c_FOB(System.IO.Stream stream)
    {
        int header = this.propertyId;
        // The flags are added back above the 14 id bits in the same positions the reader masks
        // them from.
        header = header + (this.blipIdFlag << 14);
        header = header + (this.complexFlag << 15);
        BinaryRecord.WriteUInt16(stream, (ushort)header);
        BinaryRecord.WriteUInt32(stream, this.propertyValue);
        return;
    }
}
