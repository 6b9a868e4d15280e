#region Using Directives 

using System;
using System.Text;
using System.IO;

#endregion

internal static class BitParser
{
	// Follows a compression pointer and reads the name it points to
	private static string ReadPointerName(byte[] data, ref int offset, ref int length)
	{
		int word;
		using (BinaryReader r = new BinaryReader(new MemoryStream(data, offset, length)))
		{
			word = ReadUInt16(r) & 0x3fff;
		}
		if (word >= offset)
			throw new InvalidDataException("DNS name pointer does not refer to an earlier position.");
		offset += 2;
		length -= 2;
		int start = offset + length - word;
		return ReadName(data, ref word, ref start);
	}

	// Reads an unsigned 32-bit int in network byte order from the stream
	internal static uint ReadUInt32(BinaryReader r)
	{
        return ((uint)r.ReadByte() << 24) | ((uint)r.ReadByte() << 16) | (uint)((r.ReadByte() << 8) + r.ReadByte());
    }

	// Reads an unsigned 32-bit int in network byte order from the stream
	// plus index reference and parameter
	internal static uint ReadUInt32(byte[] data, ref int offset, ref int length)
	{
		using (BinaryReader r = new BinaryReader(new MemoryStream(data, offset, length)))
		{
			var result = ReadUInt32(r);
            offset += 4;
            length -= 4;
			return result;
        }
	}

	// Writes a label to a byte array in DNS format, prefixed with its length
	internal static byte[] WriteLabel(string label)
	{
		byte[] byteString = new byte[label.Length + 1];
		using (BinaryWriter r = new BinaryWriter(new MemoryStream(byteString)))
		{
			r.Write((byte)label.Length);
			r.Write(Encoding.ASCII.GetBytes(label));
			return byteString;
		}
	}

	// Reads an unsigned 16-bit int in network byte order from the stream
	internal static ushort ReadUInt16(BinaryReader r)
	{
		return (ushort)((r.ReadByte() << 8) + r.ReadByte());
	}

	// Reads an unsigned 16-bit int in network byte order from the stream
	// plus index reference and parameter
	internal static ushort ReadUInt16(byte[] data, ref int offset, ref int length)
	{
		using (BinaryReader r = new BinaryReader(new MemoryStream(data, offset, length)))
		{
            var result = ReadUInt16(r);
            offset += 2;
            length -= 2;
            return result;
        }
	}

	// Reads a label from a byte array
	// , based on its length on the first byte
	private static string ReadLabel(byte[] data, ref int offset, ref int length)
	{
		using (BinaryReader r = new BinaryReader(new MemoryStream(data, offset, length)))
		{
            int labelLength = r.ReadByte();
            offset++;
            length--;
            if (labelLength == 0)
            {
                return null;
            }
            offset += labelLength;
            length -= labelLength;
			return Encoding.ASCII.GetString(r.ReadBytes(labelLength));
		}
	}

	// Writes the given unsigned int as a 16 bit value in network byte order
	internal static void WriteUInt16(byte[] buffer, ref int offset, ushort value)
	{
		buffer[offset++] = (byte)((value >> 8) & 0xff);
		buffer[offset++] = (byte)(value & 0xff);
	}

    internal static string ReadDomainName(byte[] data, ref int offset, ref int length)
    {
        var sb = new StringBuilder(255);
        var nameStart = offset;
        while (data[offset] != 0)
        {
            if ((data[offset] & 0xC0) == 0xC0)
            {
                var newoffset = ((data[offset++] & 0x3F) << 8) + data[offset++];
                if (newoffset >= nameStart)
                    throw new InvalidDataException("DNS name pointer does not refer to an earlier position.");
                length -= 2;
                var targetLength = length;
                sb.Append(ReadDomainName(data, ref newoffset, ref targetLength));
                return sb.ToString();
            }
            else
            {
                var labelLength = data[offset] & 0x3F;
                offset++;
                length--;
                sb.Append(Encoding.ASCII.GetString(data, offset, labelLength));
                offset += labelLength;
                length -= labelLength;
                if (data[offset] != 0) sb.Append('.');
            }
        }
        if (data[offset] == 0)
        {
            offset++;
            length--;
        }
        return sb.ToString();
    }

    internal static string ReadCharacterString(byte[] data, ref int offset)
	{
		int length = data[offset++];
		if (offset + length > data.Length)
			length = data.Length - offset;
		String s = Encoding.ASCII.GetString(data, offset, length);
		offset += length;
		return s;
	}

	internal static string ReadName(byte[] data, ref int offset, ref int length)
	{
        bool pointer;
        string label;
        StringBuilder sb = new StringBuilder();
		int nameStart = offset;
		do
		{
			pointer = (data[offset] & 0xc0) != 0;
			if (pointer && (((data[offset] & 0x3f) << 8) | data[offset + 1]) >= nameStart)
				throw new InvalidDataException("DNS name pointer does not refer to an earlier position.");
			if (pointer) label = ReadPointerName(data, ref offset, ref length);
			else label = ReadLabel(data, ref offset, ref length);
			if (label == null)
				break;
			if (sb.Length != 0)
				sb.Append('.');
			sb.Append(label);
		} while (!pointer);
		return sb.ToString();
	}

	// Takes a byte array and returns a string hexidecimal representation
	// Words are separated with dots
	internal static string ToHexString(byte[] data)
	{
		String[] temp = new String[Convert.ToInt32(Math.Ceiling((double)data.Length / 2))];
		using (BinaryReader r = new BinaryReader(new MemoryStream(data)))
		{
			bool leftover = (data.Length % 2) > 0;
			int count = 0;
			while (r.BaseStream.Position < r.BaseStream.Length)
			{
				byte b1;
				if (leftover)
				{
					leftover = false;
					b1 = 0x00;
				}
				else
					b1 = r.ReadByte();
				byte b2 = r.ReadByte();
				ushort word = (ushort)((b1 << 8) | b2);
				temp[count++] = Convert.ToString(word, 16);
			}
		}
		return String.Join(".", temp);
	}

	// Writes the given unsigned int as a 16 bit value in network byte order
	internal static void WriteUInt16(BinaryWriter w, ushort h)
	{
		w.Write((byte)((h >> 8) & 0xff));
		w.Write((byte)(h & 0xff));
	}
}
