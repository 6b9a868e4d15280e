/*
 * Reads and writes the big-endian integers, labels and domain names of DNS wire-format messages
 * held in byte arrays. Most readers take a start index and a remaining length by ref and advance
 * both past what they consume, so a caller can chain calls over one buffer. Names are read by two
 * routines: ReadDomainName walks the buffer directly, while ReadName builds each label through
 * ReadLabel and ReadPointerName. Both follow compression pointers and require each pointer to land
 * before the name that holds it, so a chain of pointers always moves backward and ends.
 */
using System;
using System.IO;
using System.Text;
using ComponentPro.Net;

internal static class DnsDataHelper
{
    private static string ReadPointerName(byte[] data, ref int startIndex, ref int length)
    {
        return ReadPointerName(data, ref startIndex, ref length, startIndex);
    }

    // A pointer has to refer to an offset before the start of the name that contains it.
    private static string ReadPointerName(byte[] data, ref int startIndex, ref int length, int limit)
    {
        int offset;

        using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(data, startIndex, length)))
        {
            offset = ReadUInt16(binaryReader) & 0x3FFF; // 0x3FFF: Pointer Mask
        }

        // A nested name is read with its own start as the new limit, so each further pointer must
        // land earlier still.
        if (offset >= limit)
        {
            throw new DnsException(DnsExceptionStatus.MsgBufferError);
        }

        startIndex += 2;
        length -= 2;

        // This is the number of bytes from the target offset to the end of the caller's window.
        // For example, with startIndex 40 and length 20, bytes C0 0C give offset 12, then
        // startIndex 42, length 18, and endIndex 42 + 18 - 12 = 48. Offset and endIndex are
        // locals, so the caller's position stays just past the two pointer bytes.
        int endIndex = startIndex + length - offset;
        int nameStart = offset;

        return ReadName(data, ref offset, ref endIndex, nameStart);
    }

    internal static uint ReadUInt32(BinaryReader reader)
    {
        // C# evaluates the operands left to right, so the first byte read becomes the most
        // significant.
        return (UInt32)((reader.ReadByte() << 24) + (reader.ReadByte() << 16) + (reader.ReadByte() << 8) + (reader.ReadByte()));
    }

    internal static uint ReadUInt32(byte[] data, ref int startIndex, ref int length) 
    {
        using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(data, startIndex, length)))
        {
            uint result = ReadUInt32(binaryReader);

            startIndex += 4;
            length -= 4;

            return result;
        }
    }

    internal static byte[] GetLabelBytes(String label)
    {
        byte[] arr = new byte[label.Length + 1];

        using (BinaryWriter writer = new BinaryWriter(new MemoryStream(arr)))
        {
            writer.Write((byte)label.Length);
            writer.Write(Encoding.ASCII.GetBytes(label));
        }

        return arr;
    }

    internal static UInt16 ReadUInt16(BinaryReader reader)
    {
        return (ushort)((reader.ReadByte() << 8) + (reader.ReadByte()));
    }

    internal static ushort ReadUInt16(byte[] data, ref int startIndex, ref int length)
    {
        using (BinaryReader br = new BinaryReader(new MemoryStream(data, startIndex, length)))
        {
            ushort result = ReadUInt16(br);

            startIndex += 2;
            length -= 2;

            return result;
        }
    }

    /// <summary>
    /// Reads one length-prefixed label and advances past the length byte and its text. A zero
    /// length byte marks the end of a name; it is consumed and yields null.
    /// </summary>
    private static string ReadLabel(byte[] data, ref int startIndex, ref int length)
    {
        using (BinaryReader br = new BinaryReader(new MemoryStream(data, startIndex, length)))
        {
            int labelLength = br.ReadByte();

            startIndex++;
            length--;

            if (labelLength == 0)
            {
                return null;
            }

            startIndex += labelLength;
            length -= labelLength;

            return Encoding.ASCII.GetString(br.ReadBytes(labelLength));
        }
    }

    internal static void WriteUInt16(byte[] data, ref int offset, ushort value)
    {
        data[offset++] = (byte)((value >> 8) & 0x00FF);
        data[offset++] = (byte)(value & 0x00FF);
    }

    internal static string ReadDomainName(byte[] data, ref int startIndex, ref int length)
    {
        return ReadDomainName(data, ref startIndex, ref length, startIndex);
    }

    private static string ReadDomainName(byte[] data, ref int startIndex, ref int length, int limit)
    {
        StringBuilder sb = new StringBuilder(255);

        while (data[startIndex] != 0)
        {
            // A byte with both top bits set starts a two-byte pointer whose low 14 bits give an
            // offset in data. The name continues there, and nothing after the pointer belongs to
            // this name, so the method returns right after following it.
            if ((data[startIndex] & 0xC0) == 0xC0) // see http://www.ietf.org/rfc/rfc1035.txt 4.1.4. Message compression
            {
                int pointerIndex = ((data[startIndex++] & 0x3F) << 8) | data[startIndex++];

                if (pointerIndex >= limit)
                {
                    throw new DnsException(DnsExceptionStatus.MsgBufferError);
                }

                // Only the two pointer bytes count against the caller's length. The recursive call
                // works on copies, so reading the target does not move the caller's position.
                length -= 2;

                int nameStart = pointerIndex;
                int pointerLength = length;

                sb.Append(ReadDomainName(data, ref pointerIndex, ref pointerLength, nameStart));

                return sb.ToString();
            }
            // Only the low six bits give the label length here.
            int labelLength = data[startIndex++] & 0x3F;

            length--;

            sb.Append(Encoding.ASCII.GetString(data, startIndex, labelLength));

            startIndex += labelLength;
            length -= labelLength;

            if(data[startIndex] != 0)
            {
                sb.Append('.');
            }
        }

        // Consumes the terminating zero byte, which the pointer path never reaches.
        if (data[startIndex] == 0)
        {
            startIndex++;
            length--;
        }

        return sb.ToString();
    }

    internal static string ReadCharacterString(byte[] data, ref int startIndex)
    {
        // The first byte is the length, and it is clamped if it runs past the end of data. For
        // example, with 10 bytes, startIndex 5 and a length byte of 20, reading starts at 6 and
        // takes 4 bytes.
        int length = data[startIndex++];

        if (startIndex + length > data.Length)
        {
            length = data.Length - startIndex;
        }

        string text = Encoding.ASCII.GetString(data, startIndex, length);

        startIndex += length;

        return text;
    }

    internal static string ReadName(byte[] data, ref int startIndex, ref int length)
    {
        return ReadName(data, ref startIndex, ref length, startIndex);
    }

    private static string ReadName(byte[] data, ref int startIndex, ref int length, int limit)
    {
        bool flag;
        string text;
        StringBuilder stringBuilder = new StringBuilder();

        do
        {
            // Any set bit among the top two (192) counts as a pointer, and a pointer ends the
            // name, so the loop stops after appending it.
            flag = (data[startIndex] & 192) != 0;

            if (flag)
            {
                text = ReadPointerName(data, ref startIndex, ref length, limit);
            }
            else
            {
                text = ReadLabel(data, ref startIndex, ref length);
            }

            if (text == null) { break; }

            if (stringBuilder.Length != 0)
            {
                stringBuilder.Append('.');
            }

            stringBuilder.Append(text);
        }
        while (!flag);

        return stringBuilder.ToString();
    }

    internal static string ToHexAddress(byte[] data)
    {
        // Groups bytes into 16-bit words, printed in lowercase hex without leading zeros and
        // joined by dots. An odd byte count pads a zero high byte to the first word only, so bytes
        // 01 02 03 give "1.203".
        string[] strings = new string[Convert.ToInt32(Math.Ceiling(data.Length / 2d))];

        using (BinaryReader br = new BinaryReader(new MemoryStream(data)))
        {
            bool flag = data.Length % 2 > 0;
            int i = 0;

            while (br.BaseStream.Position < br.BaseStream.Length)
            {
                byte b2;

                if (flag)
                {
                    flag = false;
                    b2 = 0;
                }
                else
                {
                    b2 = br.ReadByte();
                }

                byte b3 = br.ReadByte();

                strings[i++] = Convert.ToString((b2 << 8) | b3, 0x10);
            }
        }

        return String.Join(".", strings);
    }

    internal static void WriteUInt16(BinaryWriter writer, UInt16 value)
    {
        writer.Write((byte)((value >> 8) & 0x00FF));
        writer.Write((byte)(value & 0x00FF));
    }
}
