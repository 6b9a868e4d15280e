/*
 * Decodes a DNS name from a byte buffer, joining length-prefixed ASCII labels with dots until a
 * zero-length label or a compression pointer ends it. The caller's offset and length move past the
 * bytes read, and each pointer must target an earlier position before ReadPointerName follows it.
 */
#region Using Directives 

using System.Text;
using System.IO;

#endregion

internal static class DnsNameReader
{
	private static string ReadPointerName(byte[] data, ref int offset, ref int length)
	{
		int word;
		using (BinaryReader r = new BinaryReader(new MemoryStream(data, offset, length)))
		{
			word = BitParser.ReadUInt16(r) & 0x3fff;
		}
		if (word >= offset)
			throw new InvalidDataException("DNS name pointer does not refer to an earlier position.");
        offset += 2;
        length -= 2;
        // Bytes from the pointer target to the region's end, e.g. offset 40, length 60 and word 12
        // give 88. Word and start are locals, so the caller's position stays just past the
        // pointer.
        int start = offset + length - word;
		return ReadLabels(data, ref word, ref start);
	}

	internal static string ReadName(byte[] data, ref int offset, ref int length)
	{
		return ReadLabels(data, ref offset, ref length);
	}

	private static string ReadLabel(byte[] data, ref int offset, ref int length)
	{
		string s;
		using (BinaryReader r = new BinaryReader(new MemoryStream(data, offset, length)))
		{
			int labelLength = r.ReadByte();
			offset++;
			length--;
			if (labelLength == 0)
				return null;
			s = Encoding.ASCII.GetString(r.ReadBytes(labelLength));
			offset += labelLength;
			length -= labelLength;
		}
		return s;
	}

	private static string ReadLabels(byte[] data, ref int offset, ref int length)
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
			if (pointer)
				label = ReadPointerName(data, ref offset, ref length);
			else
				label = ReadLabel(data, ref offset, ref length);
			if (label == null)
				break;
			if (sb.Length != 0)
				sb.Append('.');
			sb.Append(label);
		} while (!pointer);
		return sb.ToString();
	}
}
