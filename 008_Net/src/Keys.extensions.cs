/// <summary>
/// Decodes a DNS name, possibly compressed, from wire bytes into a dotted string, advancing the
/// caller's offset and count. ReadName delegates to ReadLabels, which appends labels until a
/// zero-length label ends the name or a compression pointer is met. A pointer is decoded by
/// ReadCompressedName, its target is read recursively, and the loop then stops. A pointer that does
/// not point before the start of the name throws FormatException. The big-endian read of the
/// pointer is borrowed from DnsDataConverter.
/// </summary>
internal static class DnsNameDecoder
{
    private static string ReadCompressedName(byte[] data, ref int offset, ref int count)
    {
        int value;
        using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(data, offset, count)))
        {
            value = DnsDataConverter.ReadUInt16(reader) & ~0xc000;
        }
        offset += 2;
        count -= 2;
        // offset plus count is unchanged by the two adjustments above, so start is the number of
        // bytes from the target to the end of the window. For example, a window ending at 100 with
        // a target of 12 gives 88.
        int start = offset + count - value;
        return ReadLabels(data, ref value, ref start);
    }

    internal static string ReadName(byte[] data, ref int offset, ref int count)
    {
        return ReadLabels(data, ref offset, ref count);
    }

    private static string ReadLabel(byte[] data, ref int offset, ref int count)
    {
        string label;
        using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(data, offset, count)))
        {
            int length = reader.ReadByte();
            offset += 1;
            count -= 1;
            if (length == 0)
            {
                return null;
            }
            label = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(length));
            offset += length;
            count -= length;
        }
        return label;
    }

    private static string ReadLabels(byte[] data, ref int offset, ref int count)
    {
        bool flag;
        string str;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        int nameStart = offset;

        do
        {
            // Either of the top two bits counts as a pointer here, so any length byte of 64 or
            // more is read as a pointer.
            flag = (data[offset] & 0xC0) != 0;
            if (flag)
            {
                // a compression pointer must refer to a prior occurrence
                int target = ((data[offset] & 0x3f) << 8) | data[offset + 1];
                if (target >= nameStart)
                {
                    throw new System.FormatException("Invalid DNS name compression pointer.");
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
}
