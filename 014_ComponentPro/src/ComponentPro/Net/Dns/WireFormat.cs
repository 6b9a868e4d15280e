/*
 * Converts between DNS wire bytes and .NET values: big-endian 16- and 32-bit integers,
 * length-prefixed ASCII strings, and domain names built from labels and compression pointers. Most
 * readers take the buffer plus ref offset and ref size. They advance offset and shrink size by the
 * bytes they consume, so callers can chain reads through one message. Name readers follow a
 * pointer by reading again at its target. They reject a pointer that does not point before the
 * name's start, which prevents endless loops.
 */
using System;
using System.IO;
using System.Text;

namespace ComponentPro.Net.Dns
{
	/// <summary>
	/// Reads and writes numbers, labels and domain names in DNS wire format.
	/// </summary>
	internal static class WireFormat
	{
		/// <summary>
		/// Masks off the two flag bits to get the target offset, for example C0 0C gives 12. The
		/// caller is advanced past only the two pointer bytes, and the name is then read at the
		/// target.
		/// </summary>
		private static string ReadPointerName(byte[] data, ref int offset, ref int size)
		{
			int pointer;
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data, offset, size)))
			{
				pointer = ReadUInt16(reader) & 0x3FFF;
			}
			offset += 2;
			size -= 2;
			// Bounds the read at the target by the same end as the caller's window.
			int remaining = offset + size - pointer;
			return ReadName(data, ref pointer, ref remaining);
		}

		internal static uint ReadUInt32(BinaryReader reader)
		{
			return (uint)reader.ReadByte() << 24 | (uint)reader.ReadByte() << 16 | ((uint)reader.ReadByte() << 8) + reader.ReadByte();
		}

		internal static uint ReadUInt32(byte[] data, ref int offset, ref int size)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data, offset, size)))
			{
				uint value = ReadUInt32(reader);
				offset += 4;
				size -= 4;
				return value;
			}
		}

		internal static byte[] ToCharacterString(string text)
		{
			byte[] buffer = new byte[text.Length + 1];
			using (BinaryWriter writer = new BinaryWriter(new MemoryStream(buffer)))
			{
				writer.Write((byte)text.Length);
				writer.Write(Encoding.ASCII.GetBytes(text));
			}
			return buffer;
		}

		internal static ushort ReadUInt16(BinaryReader reader)
		{
			return (ushort)((reader.ReadByte() << 8) + reader.ReadByte());
		}

		internal static ushort ReadUInt16(byte[] data, ref int offset, ref int size)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data, offset, size)))
			{
				ushort value = ReadUInt16(reader);
				offset += 2;
				size -= 2;
				return value;
			}
		}

		private static string ReadLabel(byte[] data, ref int offset, ref int size)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data, offset, size)))
			{
				// A zero length byte ends the name. It is consumed, and null tells ReadName to
				// stop.
				int length = reader.ReadByte();
				offset++;
				size--;
				if (length == 0)
					return null;
				offset += length;
				size -= length;
				return Encoding.ASCII.GetString(reader.ReadBytes(length));
			}
		}

		internal static void WriteUInt16(byte[] buffer, ref int offset, ushort value)
		{
			buffer[offset++] = (byte)(value >> 8 & 255);
			buffer[offset++] = (byte)(value & 255);
		}

		internal static string ReadDomainName(byte[] data, ref int offset, ref int size)
		{
			StringBuilder name = new StringBuilder(255);
			int start = offset;
			while (data[offset] != 0)
			{
				// Both top bits set mark a pointer, which ends the name. The text at the target is
				// appended and the method returns without looking for a terminating zero here.
				if ((data[offset] & 192) == 192)
				{
					// compressed name: the rest of it is found at the pointer,
					// which must refer to data before this part of the name
					int pointer = (data[offset++] & 63) << 8;
					pointer |= data[offset++];
					size -= 2;
					if (pointer >= start)
						throw new InvalidDataException("Invalid compression pointer in domain name.");
					int remaining = offset + size - pointer;
					name.Append(ReadDomainName(data, ref pointer, ref remaining));
					return name.ToString();
				}
				// Only the low six bits give the length, so a label holds at most 63 bytes. A dot
				// is added only when another label follows.
				int length = data[offset] & 63;
				offset++;
				size--;
				name.Append(Encoding.ASCII.GetString(data, offset, length));
				offset += length;
				size -= length;
				if (data[offset] != 0)
					name.Append('.');
			}
			if (data[offset] == 0)
			{
				offset++;
				size--;
			}
			return name.ToString();
		}

		internal static string ReadCharacterString(byte[] data, ref int offset)
		{
			// The length is clamped so that a string running past the buffer is read only up to
			// its end.
			int length = data[offset++];
			if (offset + length > data.Length)
				length = data.Length - offset;
			string text = Encoding.ASCII.GetString(data, offset, length);
			offset += length;
			return text;
		}

		internal static string ReadName(byte[] data, ref int offset, ref int size)
		{
			bool isPointer;
			string label;
			int start = offset;
			StringBuilder name = new StringBuilder();
			do
			{
				// Either top bit set counts as a pointer, and the loop stops after reading one.
				isPointer = (data[offset] & 192) != 0;
				if (isPointer && (((data[offset] & 63) << 8) | data[offset + 1]) >= start)
					throw new InvalidDataException("Invalid compression pointer in domain name.");
				if (isPointer)
					label = ReadPointerName(data, ref offset, ref size);
				else
					label = ReadLabel(data, ref offset, ref size);
				if (label == null)
					break;
				if (name.Length != 0)
					name.Append('.');
				name.Append(label);
			} while (!isPointer);
			return name.ToString();
		}

		/// <summary>
		/// Formats the bytes as hexadecimal groups of 16 bits separated by dots.
		/// </summary>
		internal static string FormatHexGroups(byte[] data)
		{
			// There is one group per two bytes, rounded up. For an odd length the first group
			// takes a single byte with a zero high half, so bytes 12 34 56 give "12.3456". Groups
			// are lowercase hex without leading zeros.
			string[] groups = new string[Convert.ToInt32(Math.Ceiling(data.Length / 2d))];
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				bool oddLength = data.Length % 2 > 0;
				int index = 0;
				while (reader.BaseStream.Position < reader.BaseStream.Length)
				{
					byte high;
					if (oddLength)
					{
						oddLength = false;
						high = 0;
					}
					else
					{
						high = reader.ReadByte();
					}
					byte low = reader.ReadByte();
					groups[index++] = Convert.ToString(high << 8 | low, 16);
				}
			}
			return string.Join(".", groups);
		}

		internal static void WriteUInt16(BinaryWriter writer, ushort value)
		{
			writer.Write((byte)(value >> 8 & 255));
			writer.Write((byte)(value & 255));
		}
	}
}
