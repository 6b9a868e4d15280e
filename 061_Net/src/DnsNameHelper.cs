/*
 * Decodes possibly compressed DNS names from a message buffer, in the same way as
 * DnsDataHelper.ReadName. Labels are read until a zero length byte, and a pointer (a byte with
 * either top bit set) jumps to an earlier offset and ends the name. Each pointer must target a
 * place before the start of the name that contains it and passes that target on as the new limit,
 * so chains only move backward and always end.
 */
using System.IO;
using System.Text;
using ComponentPro.Net;

internal static class DnsNameHelper
{
    private static string ReadPointerName(byte[] data, ref int startIndex, ref int length)
    {
        return ReadPointerName(data, ref startIndex, ref length, startIndex);
    }

    // A pointer has to refer to an offset before the start of the name that contains it.
    private static string ReadPointerName(byte[] data, ref int startIndex, ref int length, int limit)
    {
        int offset;

        using(BinaryReader binaryReader = new BinaryReader(new MemoryStream(data, startIndex, length)))
        {
            offset = DnsDataHelper.ReadUInt16(binaryReader) & 0x3FFF; // 0x3FFF: Pointer Mask
        }

        // A target at or after the current name's start is rejected, which keeps every jump
        // strictly backward.
        if (offset >= limit)
        {
            throw new DnsException(DnsExceptionStatus.MsgBufferError);
        }

        startIndex += 2;
        length -= 2;

        // This is the length from the pointer target to the same buffer end the caller's window
        // reaches.
        int endIndex = startIndex + length - offset;
        int nameStart = offset;

        // offset and endIndex are locals, so the caller's position only moves past the two pointer
        // bytes.
        return ReadNameCore(data, ref offset, ref endIndex, nameStart);
    }

    internal static string ReadName(byte[] data, ref int startIndex, ref int length)
    {
        // The limit starts as the name's own position, so any pointer in it must target earlier
        // data.
        return ReadNameCore(data, ref startIndex, ref length);
    }

    private static string ReadLabel(byte[] data, ref int startIndex, ref int length)
    {
        string text;

        using (BinaryReader br = new BinaryReader(new MemoryStream(data, startIndex, length)))
        {
            int labelLength = br.ReadByte();

            startIndex++;
            length--;

            if (labelLength == 0)
            {
                return null;
            }

            text = Encoding.ASCII.GetString(br.ReadBytes(labelLength));

            startIndex += labelLength;
            length -= labelLength;
        }

        return text;
    }

    private static string ReadNameCore(byte[] data, ref int startIndex, ref int length)
    {
        return ReadNameCore(data, ref startIndex, ref length, startIndex);
    }

    private static string ReadNameCore(byte[] data, ref int startIndex, ref int length, int limit)
    {
        bool flag;
        string text;
        StringBuilder stringBuilder = new StringBuilder();

        do
        {
            // A pointer is always the last part of a name, so the loop runs once more only after a
            // plain label.
            flag = (data[startIndex] & 192) != 0;

            if (flag)
            {
                text = ReadPointerName(data, ref startIndex, ref length, limit);
            }
            else
            {
                text = ReadLabel(data, ref startIndex, ref length);
            }

            // null signals the zero terminator, which ends a name made only of labels.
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
}
