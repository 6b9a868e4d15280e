/*
 * Holds two small binary records. FourByteRecord round-trips a 16-bit value and two single bytes
 * through a 4-byte array, and TabDescriptor packs a tab's justification and leader into one byte.
 * Each type has a reader from raw bytes and a writer back to bytes.
 */
using System;
using ComponentPro.Word;

internal class FourByteRecord
{
    internal const int Size = 4;
    internal const int DefaultSecondByte = 0xF0;

    private short _value;
    internal short Value
    {
        get { return _value; }
        set { _value = value; }
    }

    private byte _firstByte;
    internal byte FirstByte
    {
        get { return _firstByte; }
        set { _firstByte = value; }
    }

    internal byte SecondByte
    {
        get { return _secondByte; }
        set { _secondByte = value; }
    }
    /// <summary>
    /// Starts at 0xF0, the same value as DefaultSecondByte, so a record written without calling
    /// Read ends in 0xF0.
    /// </summary>
    private byte _secondByte = 0x0F0;

    internal FourByteRecord()
    {
    }

    internal void Read(byte[] data)
    {
        // Reads from index 0 and needs at least 4 bytes: bytes 0–1 become Value and bytes 2 and 3
        // the two single bytes. A shorter array causes an exception.
        _value = BitConverter.ToInt16(data, 0);
        _firstByte = data[2];
        _secondByte = data[3];
    }

    internal byte[] ToBytes()
    {
        byte[] result = new byte[4];
        // Uses the same BitConverter byte order as Read, so calling ToBytes after Read gives back
        // the same first two bytes.
        BitConverter.GetBytes(_value).CopyTo(result, 0);
        result[2] = _firstByte;
        result[3] = _secondByte;
        return result;
    }
}

internal class TabDescriptor
{
    internal static int Size = 1;

    private TabJustification _justification;
    internal TabJustification Justification
    {
        get
        {
            return _justification;
        }
        set
        {
            if (value != _justification)
            {
                _justification = value;
            }
        }
    }

    private TabLeader _leader;
    internal TabLeader Leader
    {
        get
        {
            return _leader;
        }
        set
        {
            if (value != _leader)
            {
                _leader = value;
            }
        }
    }

    internal TabDescriptor(byte value)
    {
        // Bits 0–2 give the justification and bits 3–5 the leader, and bits 6–7 are dropped. For
        // 0x0A, justification is 2 and leader is 1.
        _justification = (TabJustification)(value & 0x07);
        _leader = (TabLeader)((value & 0x38) >> 3);
    }

    internal TabDescriptor(TabJustification justification, TabLeader leader)
    {
        this._justification = justification;
        this._leader = leader;
    }

    internal byte ToByte()
    {
        uint result = 0;
        // Reverses the constructor's layout: leader 1 and justification 2 give (1 << 3) | 2 =
        // 0x0A.
        result |= ((uint)_leader << 3) | (uint)_justification;
        return (byte)result;
    }
}
