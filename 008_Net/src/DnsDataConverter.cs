/*
 * Converts between DNS wire-format bytes and .NET values: big-endian 16- and 32-bit integers,
 * length-prefixed character strings, and domain names made of labels and compression pointers.
 * Readers taking ref offset and count work on a window of the array, moving offset forward and
 * shrinking count by the bytes consumed, so calls can be chained through a message. ReadName and
 * ReadDomainName follow compression pointers by reading again at earlier positions; ReadName does
 * so through ReadCompressedName and ReadLabel.
 */
using System;

internal static class DnsDataConverter
{
    /// <summary>
    /// Reads the 2-byte pointer, clears its two flag bits and reads the name at the target, so the
    /// caller is charged only 2 bytes. The count passed on is the bytes from the target to the
    /// window's end: with offset 40, count 20 and pointer 12, offset becomes 42, count 18, and
    /// start is 42+18-12 = 48.
    /// </summary>
    private static string ReadCompressedName(byte[] data, ref int offset, ref int count)
    {
        int value;
        using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(data, offset, count)))
        {
            value = ReadUInt16(reader) & ~0xc000;
            offset += 2;
            count -= 2;
        }
        int start = offset + count - value;
        return ReadName(data, ref value, ref start);
    }

    internal static uint ReadUInt32(System.IO.BinaryReader reader)
    {
        // Bytes are read most significant first, so 00 00 01 2C gives 300.
        return (uint)((reader.ReadByte() << 24) + (reader.ReadByte() << 16) + (reader.ReadByte() << 8) +
                      reader.ReadByte());
    }

    internal static uint ReadUInt32(byte[] data, ref int offset, ref int count)
    {
        using (System.IO.BinaryReader c = new System.IO.BinaryReader(new System.IO.MemoryStream(data, offset, count)))
        {
            uint value = ReadUInt32(c);
            offset += 4;
            count -= 4;
            return value;
        }
    }

    /// <summary>
    /// Produces one length byte followed by the ASCII bytes, e.g. "abc" becomes 03 61 62 63.
    /// </summary>
    internal static byte[] ToCharacterString(string text)
    {
        byte[] data = new byte[text.Length + 1];
        using (System.IO.BinaryWriter c = new System.IO.BinaryWriter(new System.IO.MemoryStream(data)))
        {
            c.Write((byte)text.Length);
            c.Write(System.Text.Encoding.ASCII.GetBytes(text));
        }
        return data;
    }

    internal static ushort ReadUInt16(System.IO.BinaryReader reader)
    {
        return (ushort)((reader.ReadByte() << 8) + reader.ReadByte());
    }

    internal static ushort ReadUInt16(byte[] data, ref int offset, ref int count)
    {
        using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(data, offset, count)))
        {
            ushort value = ReadUInt16(reader);
            offset += 2;
            count -= 2;
            return value;
        }
    }

    /// <summary>
    /// A zero length byte ends a name; it is consumed and null is returned so ReadName stops.
    /// </summary>
    private static string ReadLabel(byte[] data, ref int offset, ref int count)
    {
        using (System.IO.BinaryReader c = new System.IO.BinaryReader(new System.IO.MemoryStream(data, offset, count)))
        {
            int length = c.ReadByte();
            offset += 1;
            count -= 1;
            if (length == 0)
            {
                return null;
            }
            else
            {
                offset += length;
                count -= length;
                return System.Text.Encoding.ASCII.GetString(c.ReadBytes(length));
            }
        }
    }

    /// <summary>
    /// Writes the high byte first and advances offset by 2; data must have room for both bytes.
    /// </summary>
    internal static void WriteUInt16(byte[] data, ref int offset, ushort value)
    {
        data[offset++] = (byte)((value >> 8) & 0xFF);
        data[offset++] = (byte)(value & 0xFF);
    }

    internal static string ReadDomainName(byte[] data, ref int offset, ref int remaining)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(255);
        int nameStart = offset;
        while (data[offset] != 0)
        {
            // Both top bits set means a 14-bit pointer. Because a pointer must point before the
            // name it appears in, each recursion moves strictly backwards, so a chain of pointers
            // cannot loop.
            if ((data[offset] & 0xC0) == 0xC0)
            {
                int value = ((data[offset++] & 0x3f) << 8) |
                        (data[offset++]);
                remaining -= 2;
                // a compression pointer must refer to a prior occurrence
                if (value >= nameStart)
                {
                    throw new FormatException("Invalid DNS name compression pointer.");
                }
                // The recursion works on a copy of remaining and a local offset, so the caller is
                // charged only the 2 pointer bytes and its offset stays just past the pointer.
                int pointedRemaining = remaining;
                builder.Append(ReadDomainName(data, ref value, ref pointedRemaining));
                return builder.ToString(); //pointers always at the end
            }
            else
            {
                // Only the low six bits give the label length, so a label is at most 63 bytes.
                int length = (data[offset++] & 0x3f);
                remaining -= 1;
                builder.Append(System.Text.Encoding.ASCII.GetString(data, offset, length));
                offset += length;
                remaining -= length;
                if (data[offset] != 0)
                {
                    builder.Append('.');
                }
            }
        }
        if (data[offset] == 0)
        {
            offset++;
            remaining -= 1;
        }
        return builder.ToString();
    }

    internal static string ReadCharacterString(byte[] data, ref int offset)
    {
        int length = data[offset++];
        // Too long a length is clamped to the bytes left in the array instead of reading past its
        // end.
        if (offset + length > data.Length)
        {
            //it's a place where some server doesn't care about the length
            length = (data.Length - offset);
        }
        string result = System.Text.Encoding.ASCII.GetString(data, offset, length);
        offset += length;
        return result;
    }

    internal static string ReadName(byte[] data, ref int offset, ref int count)
    {
        bool flag;
        string str;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        int nameStart = offset;

        do
        {
            // Either of the top two bits counts as a pointer here, whereas ReadDomainName needs
            // both. A pointer closes the name, so the loop ends after it.
            flag = (data[offset] & 0xC0) != 0;
            if (flag)
            {
                // a compression pointer must refer to a prior occurrence
                int target = ((data[offset] & 0x3f) << 8) | data[offset + 1];
                if (target >= nameStart)
                {
                    throw new FormatException("Invalid DNS name compression pointer.");
                }
                str = ReadCompressedName(data, ref offset, ref count);
            }
            else
            {
                str = ReadLabel(data, ref offset, ref count);
            }
            if (str == null)
            {
                break;
            }
            if (builder.Length > 0)
            {
                builder.Append('.');
            }
            builder.Append(str);
        } while (!flag);

        return builder.ToString();
    }

    internal static string ToHexGroups(byte[] data)
    {
        // One group per two bytes, rounded up; with an odd length the first group holds only the
        // first byte. For 01 02 03 the groups are 0x0001 and 0x0203, printed without leading zeros
        // as "1.203".
        string[] parts = new string[Convert.ToInt32(Math.Ceiling(data.Length / 2d))];
        using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(data)))
        {
            bool preParsed = data.Length % 2 > 0;
            int partCounter = 0;
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                byte high;
                if (preParsed)
                {
                    preParsed = false;
                    high = 0;
                }
                else
                {
                    high = reader.ReadByte();
                }
                byte low = reader.ReadByte();
                parts[partCounter++] = Convert.ToString(high << 8 | low, 16);
            }
        }
        return string.Join(".", parts);
    }

    internal static void WriteUInt16(System.IO.BinaryWriter writer, ushort value)
    {
        writer.Write((byte)((value >> 8) & 0xFF));
        writer.Write((byte)(value & 0xFF));
    }
}
