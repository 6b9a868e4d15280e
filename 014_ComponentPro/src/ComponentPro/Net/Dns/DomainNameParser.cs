/*
 * Reads a domain name that may be compressed from a DNS message and returns it as dotted text.
 * ReadLabels collects length-prefixed labels until it reads a zero length. When it meets a
 * compression pointer it hands off to ReadPointerName, which reads the rest of the name from
 * earlier in the message and ends the loop.
 */
using System.IO;
using System.Text;

namespace ComponentPro.Net.Dns
{
	/// <summary>
	/// Reads domain names, following compression pointers, from DNS messages.
	/// </summary>
	internal static class DomainNameParser
	{
		private static string ReadPointerName(byte[] data, ref int offset, ref int size)
		{
			int pointer;
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data, offset, size)))
			{
				pointer = WireFormat.ReadUInt16(reader) & 0x3FFF;
			}
			offset += 2;
			size -= 2;
			// The byte count from the pointer target to the end of the caller's region. The local
			// pointer advances during the nested read, while the caller's offset has already moved
			// past the two pointer bytes.
			int remaining = offset + size - pointer;
			return ReadLabels(data, ref pointer, ref remaining);
		}

		internal static string ReadName(byte[] data, ref int offset, ref int size)
		{
			return ReadLabels(data, ref offset, ref size);
		}

		private static string ReadLabel(byte[] data, ref int offset, ref int size)
		{
			string label;
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data, offset, size)))
			{
				int length = reader.ReadByte();
				offset++;
				size--;
				if (length == 0)
					return null;
				label = Encoding.ASCII.GetString(reader.ReadBytes(length));
				offset += length;
				size -= length;
			}
			return label;
		}

		private static string ReadLabels(byte[] data, ref int offset, ref int size)
		{
			bool isPointer;
			string label;
			int start = offset;
			StringBuilder name = new StringBuilder();
			do
			{
				isPointer = (data[offset] & 192) != 0;
				// A pointer must point before the place where this name started, so every jump
				// goes strictly backward and a chain of pointers must end. For example, C0 0C met
				// at offset 40 points to 12 and is accepted.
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
	}
}
