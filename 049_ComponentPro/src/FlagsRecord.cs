/// <summary>
/// Reads and writes an 8-byte record of two 32-bit values, a mask followed by a flag word. The low
/// twelve bits of the flag word are exposed as read-only booleans Bit0 through Bit11. The bit
/// getters look only at Flags; Mask is stored and written back but never consulted.
/// </summary>
internal class FlagsRecord : BinaryRecord
{
    private uint _mask;
    private uint _flags;
    
    public FlagsRecord()
    {
    }

    public void Read(System.IO.Stream stream)
    {
        // The mask comes first in the stream, and Write keeps the same order.
        _mask = BinaryRecord.ReadUInt32(stream);
        _flags = BinaryRecord.ReadUInt32(stream);
    }

    public void Write(System.IO.Stream stream)
    {
        BinaryRecord.WriteUInt32(stream, _mask);
        BinaryRecord.WriteUInt32(stream, _flags);
    }

    public uint Mask
    {
        get
        {
            return _mask;
        }
        set
        {
            _mask = value;
        }
    }

    public uint Flags
    {
        get
        {
            return _flags;
        }
        set
        {
            _flags = value;
        }
    }

    /// <summary>
    /// Each BitN getter tests bit N of Flags alone. For example, Flags 0x105 makes Bit0, Bit2 and
    /// Bit8 true and the rest false.
    /// </summary>
    public bool Bit0
    {
        get
        {
            // Masking with 1 leaves only 0 or 1, so comparing with 1 gives the same result as the
            // != 0 test used for the other bits.
            return (_flags & 0x00000001) == 1;
        }
    }

    public bool Bit1
    {
        get
        {
            return (_flags & 0x00000002) != 0;
        }
    }

    public bool Bit2
    {
        get
        {
            return (_flags & 0x00000004) != 0;
        }
    }

    public bool Bit3
    {
        get
        {
            return (_flags & 0x00000008) != 0;
        }
    }

    public bool Bit4
    {
        get
        {
            return (_flags & 0x00000010) != 0;
        }
    }

    public bool Bit5
    {
        get
        {
            return (_flags & 0x00000020) != 0;
        }
    }

    public bool Bit6
    {
        get
        {
            return (_flags & 0x00000040) != 0;
        }
    }

    public bool Bit7
    {
        get
        {
            return (_flags & 0x00000080) != 0;
        }
    }

    public bool Bit8
    {
        get
        {
            return (_flags & 0x00000100) != 0;
        }
    }

    public bool Bit9
    {
        get
        {
            return (_flags & 0x00000200) != 0;
        }
    }

    public bool Bit10
    {
        get
        {
            return (_flags & 0x00000400) != 0;
        }
    }

    public bool Bit11
    {
        get
        {
            return (_flags & 0x00000800) != 0;
        }
    }
}
