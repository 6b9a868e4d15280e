using System;
using System.IO;
using System.Text;

/// <summary>
/// The base of the binary Word records (Office Art records, list tables, style sheets): it reads and writes their
/// little-endian values and sets or reads bit fields inside flag words.
/// </summary>
internal abstract partial class BinaryRecord
{
    private static byte[] ReadBytes(Stream stream, int count)
    {
        byte[] buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n <= 0)
                throw new EndOfStreamException();
            read += n;
        }
        return buffer;
    }

    // Reads an Int32.
    internal static int c_SKE(Stream stream)
    {
        return BitConverter.ToInt32(ReadBytes(stream, 4), 0);
    }

    // Reads a UInt32.
    internal static uint ReadUInt32(Stream stream)
    {
        return BitConverter.ToUInt32(ReadBytes(stream, 4), 0);
    }

    // Reads a UInt16.
    internal static ushort ReadUInt16(Stream stream)
    {
        return BitConverter.ToUInt16(ReadBytes(stream, 2), 0);
    }

    // Reads an Int16.
    internal static short c_UKE(Stream stream)
    {
        return BitConverter.ToInt16(ReadBytes(stream, 2), 0);
    }

    // Writes an Int32.
    internal static void c_KRC(Stream stream, int value)
    {
        stream.Write(BitConverter.GetBytes(value), 0, 4);
    }

    // Writes a UInt32.
    internal static void WriteUInt32(Stream stream, uint value)
    {
        stream.Write(BitConverter.GetBytes(value), 0, 4);
    }

    // Writes a UInt16.
    internal static void WriteUInt16(Stream stream, ushort value)
    {
        stream.Write(BitConverter.GetBytes(value), 0, 2);
    }

    // Writes an Int16.
    internal static void c_TKE(Stream stream, short value)
    {
        stream.Write(BitConverter.GetBytes(value), 0, 2);
    }

    // Reads a string stored as a UInt16 character count and that many UTF-16 characters (a list level's number text).
    internal static string ReadCountedString(Stream stream)
    {
        int length = ReadUInt16(stream);
        return Encoding.Unicode.GetString(ReadBytes(stream, length * 2));
    }

    // Writes a string as ReadCountedString reads it.
    internal static void c_QKW(Stream stream, string value)
    {
        if (value == null)
            value = string.Empty;
        WriteUInt16(stream, (ushort)value.Length);
        byte[] bytes = Encoding.Unicode.GetBytes(value);
        stream.Write(bytes, 0, bytes.Length);
    }

    // Reads count bytes.
    internal byte[] c_VHE(Stream stream, int count)
    {
        return ReadBytes(stream, count);
    }

    // Reads a UInt16 of data at offset.
    internal static ushort ReadUInt16(byte[] data, int offset)
    {
        return BitConverter.ToUInt16(data, offset);
    }

    // Reads a UInt16 of data at offset, moving offset past it.
    internal static ushort ReadUInt16(byte[] data, ref int offset)
    {
        ushort value = BitConverter.ToUInt16(data, offset);
        offset += 2;
        return value;
    }

    // Writes a UInt16 into data at offset, moving offset past it.
    internal static void WriteUInt16(byte[] data, ushort value, ref int offset)
    {
        data[offset++] = (byte)value;
        data[offset++] = (byte)(value >> 8);
    }

    protected BinaryRecord()
    {
    }

    // The record read from data (to its end, from offset, or count bytes from offset) or from count bytes of a stream.
    protected BinaryRecord(byte[] data)
    {
        c_ZCC(data);
    }

    protected BinaryRecord(byte[] data, int offset)
    {
        c_ZCC(data, offset);
    }

    protected BinaryRecord(byte[] data, int offset, int count)
    {
        c_ZCC(data, offset, count);
    }

    protected BinaryRecord(Stream stream, int count)
    {
        c_ZCC(stream, count);
    }

    // The fixed-size structure that holds a record's fields, where it keeps them in one: the record's size, read and
    // write are the structure's, unless the record overrides them.
    protected virtual FixedSizeStructure c_DU5
    {
        get { return null; }
    }

    // The record's size in bytes as written.
    internal virtual int c_QYB
    {
        get
        {
            if (c_DU5 == null)
                throw new NotSupportedException(GetType().Name + " has no byte size");
            return c_DU5.c_QYB;
        }
    }

    // Reads the record from data at offset to the end of data.
    internal void c_ZCC(byte[] data)
    {
        c_ZCC(data, 0);
    }

    // A record reads either from an offset to the end of data or from a counted run: each form hands on to the
    // other, and a record overrides the one it reads by.
    internal virtual void c_ZCC(byte[] data, int offset)
    {
        if (c_DU5 != null)
            c_DU5.c_ZCC(data, offset);
        else
            c_ZCC(data, offset, data.Length - offset);
    }

    internal virtual void c_ZCC(byte[] data, int offset, int count)
    {
        c_ZCC(data, offset);
    }

    // Reads count bytes of the stream as the record.
    internal void c_ZCC(Stream stream, int count)
    {
        c_ZCC(ReadBytes(stream, count), 0, count);
    }

    // Writes the record into data at offset; returns the bytes written.
    internal virtual int c_CBC(byte[] data, int offset)
    {
        if (c_DU5 == null)
            throw new NotSupportedException(GetType().Name + " is not written to a buffer");
        return c_DU5.c_CBC(data, offset);
    }

    // Writes the record to the stream; returns the bytes written.
    internal virtual int c_CBC(Stream stream)
    {
        byte[] data = new byte[c_QYB];
        int written = c_CBC(data, 0);
        stream.Write(data, 0, written);
        return written;
    }

    // Releases what the record holds (images, buffers); records that hold nothing keep this.
    internal virtual void c_ZNB()
    {
    }

    // Reads byteCount bytes of data from offset as UTF-16 text.
    internal static string ReadCountedString(byte[] data, int offset, int byteCount)
    {
        return Encoding.Unicode.GetString(data, offset, byteCount);
    }

    // Writes value as UTF-16 text into data at offset, moving offset past it.
    internal static void c_QKW(byte[] data, string value, ref int offset)
    {
        offset += Encoding.Unicode.GetBytes(value, 0, value.Length, data, offset);
    }

    // Whether the bit is set in value.
    internal static bool IsBitSet(int value, int bit)
    {
        return (value & (1 << bit)) != 0;
    }

    internal static bool IsBitSet(uint value, int bit)
    {
        return (value & (1u << bit)) != 0;
    }

    // Returns value with the bit set or cleared.
    internal static int WithBit(int value, int bit, bool on)
    {
        return on ? value | (1 << bit) : value & ~(1 << bit);
    }

    internal static uint WithBit(uint value, int bit, bool on)
    {
        return on ? value | (1u << bit) : value & ~(1u << bit);
    }

    // Returns value with the bits under mask replaced by bitValue.
    internal static uint ReplaceBits(uint value, int mask, int bitValue)
    {
        return (value & ~(uint)mask) | ((uint)bitValue & (uint)mask);
    }

    // Returns value with the bits under mask replaced by bitValue shifted left by shift.
    internal static int ReplaceBits(int value, int mask, int shift, int bitValue)
    {
        return (value & ~mask) | ((bitValue << shift) & mask);
    }

    // Returns value with the bits under mask (starting at bit 0) replaced by bitValue.
    internal static int ReplaceBits(int value, int mask, int bitValue)
    {
        return ReplaceBits(value, mask, 0, bitValue);
    }

    // Returns the bits of value under mask, shifted right by shift.
    internal static uint ExtractBits(uint value, int mask, int shift)
    {
        return (value & (uint)mask) >> shift;
    }
}
