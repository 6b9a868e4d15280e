/// <summary>
/// Reads and writes one shape property entry: a 16-bit header holding a 14-bit id and two flag
/// bits, then a 32-bit value. For complex entries the value is a byte count, and Read returns 6
/// plus that count as the entry's total size.
/// </summary>
internal class ShapeProperty : BinaryRecord
{
    private ushort _id;
    private ushort _isBlipId;
    private ushort _isComplex;
    private uint _value;
    private byte[] _complexData;

    public ShapeProperty()
    {
    }

    #region PROPERTIES
    public ushort Id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    public bool IsBlipId
    {
        get
        {
            return (_isBlipId == 1);
        }
        set
        {
            if (value)
                _isBlipId = 1;
            else _isBlipId = 0;
        }
    }

    public bool IsComplex
    {
        get
        {
            return (_isComplex == 1);
        }
        set
        {
            if (value)
                _isComplex = 1;
            else _isComplex = 0;
        }
    }

    public uint Value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
        }
    }

    public byte[] ComplexData
    {
        get
        {
            return _complexData;
        }
        set
        {
            _complexData = value;
        }
    }

    #endregion


    #region METHODS

    public int Read(System.IO.Stream stream)
    {
        ushort header = BinaryRecord.ReadUInt16(stream);
        // A header of 0x8145 gives id 0x0145, blip flag 0 and complex flag 1.
        _id = (ushort)(header & 0x3FFF);
        _isBlipId = (ushort)((header & 0x4000) >> 14);
        _isComplex = (ushort)((header & 0x8000) >> 15);
        _value = BinaryRecord.ReadUInt32(stream);
        int size = 6;
        if (IsComplex)
        {
            // Rejects counts above int.MaxValue or, on seekable streams, beyond the remaining
            // bytes. The buffer is allocated, but this method reads no data into it.
            if (_value > int.MaxValue || (stream.CanSeek && _value > stream.Length - stream.Position))
                throw new System.IO.EndOfStreamException();
            size += (int)_value;
            _complexData = new byte[_value];
        }
        return size;
    }

    public void Write(System.IO.Stream stream)
    {
        // Id must fit in 14 bits. The short additions wrap and the ushort cast restores the bit
        // pattern, so id 0x0145 with complex set writes 0x8145. Only the 6-byte fixed part is
        // written.
        short header = (short)_id;
        header += (short)(_isBlipId << 14);
        header += (short)(_isComplex << 15);

        BinaryRecord.WriteUInt16(stream, (ushort)header);

        BinaryRecord.WriteUInt32(stream, _value);
    }
    #endregion
}
