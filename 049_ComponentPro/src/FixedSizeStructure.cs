using System;

/// <summary>
/// The base of the fixed-size binary structures read from and written to byte buffers (the FIB's pieces, OLE object
/// headers, monikers): c_QYB is the size, c_ZCC reads the structure at an offset, c_CBC writes it there and returns
/// the bytes written. The helpers read or write one little-endian value and move the offset past it.
/// </summary>
[CLSCompliant(false)]
internal abstract class FixedSizeStructure
{
    internal abstract int c_QYB { get; }

    internal abstract void c_ZCC(byte[] data, int offset);

    internal abstract int c_CBC(byte[] data, int offset);

    // Reads an Int16.
    internal static short c_UKE(byte[] data, ref int offset)
    {
        short value = BitConverter.ToInt16(data, offset);
        offset += 2;
        return value;
    }

    // Reads a UInt16.
    internal static ushort ReadUInt16(byte[] data, ref int offset)
    {
        ushort value = BitConverter.ToUInt16(data, offset);
        offset += 2;
        return value;
    }

    // Reads an Int32.
    internal static int c_SKE(byte[] data, ref int offset)
    {
        int value = BitConverter.ToInt32(data, offset);
        offset += 4;
        return value;
    }

    // Reads a UInt32.
    internal static uint ReadUInt32(byte[] data, ref int offset)
    {
        uint value = BitConverter.ToUInt32(data, offset);
        offset += 4;
        return value;
    }

    // Reads an Int64.
    internal static long ReadInt64(byte[] data, ref int offset)
    {
        long value = BitConverter.ToInt64(data, offset);
        offset += 8;
        return value;
    }

    // Reads count bytes.
    internal static byte[] c_VHE(byte[] data, int count, ref int offset)
    {
        byte[] value = new byte[count];
        Buffer.BlockCopy(data, offset, value, 0, count);
        offset += count;
        return value;
    }

    // Writes an Int16.
    internal static void c_TKE(byte[] data, ref int offset, short value)
    {
        c_B05(data, ref offset, BitConverter.GetBytes(value));
    }

    // Writes a UInt16.
    internal static void WriteUInt16(byte[] data, ref int offset, ushort value)
    {
        c_B05(data, ref offset, BitConverter.GetBytes(value));
    }

    // Writes an Int32.
    internal static void c_KRC(byte[] data, ref int offset, int value)
    {
        c_B05(data, ref offset, BitConverter.GetBytes(value));
    }

    // Writes an Int64.
    internal static void WriteInt64(byte[] data, ref int offset, long value)
    {
        c_B05(data, ref offset, BitConverter.GetBytes(value));
    }

    // Writes a UInt32.
    internal static void WriteUInt32(byte[] data, ref int offset, uint value)
    {
        c_B05(data, ref offset, BitConverter.GetBytes(value));
    }

    // Writes bytes.
    internal static void c_B05(byte[] data, ref int offset, byte[] value)
    {
        Buffer.BlockCopy(value, 0, data, offset, value.Length);
        offset += value.Length;
    }
}
