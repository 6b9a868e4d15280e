// Written from its caller (the property set value TypedPropertyValue, reading and writing a VT_CF value): clipboard data in a
// document property.
using System;
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// A clipboard format and its data, stored as the size of both (4 bytes), the format (4 bytes) and the data.
    /// </summary>
    internal class ClipboardData
    {
        internal int Format { get; set; }

        internal byte[] Data { get; set; }

        internal void Parse(Stream stream)
        {
            byte[] word = new byte[4];
            ReadExactly(stream, word);
            int size = BitConverter.ToInt32(word, 0);
            if (size < 4 || size - 4 > stream.Length - stream.Position)
                throw new InvalidDataException("Clipboard data length");
            ReadExactly(stream, word);
            Format = BitConverter.ToInt32(word, 0);
            Data = new byte[size - 4];
            ReadExactly(stream, Data);
        }

        // Writes the value; returns the bytes written.
        internal int Serialize(Stream stream)
        {
            byte[] data = Data ?? new byte[0];
            stream.Write(BitConverter.GetBytes(data.Length + 4), 0, 4);
            stream.Write(BitConverter.GetBytes(Format), 0, 4);
            stream.Write(data, 0, data.Length);
            return 8 + data.Length;
        }

        private static void ReadExactly(Stream stream, byte[] buffer)
        {
            int read = 0, n;
            while (read < buffer.Length && (n = stream.Read(buffer, read, buffer.Length - read)) > 0)
                read += n;
            if (read != buffer.Length)
                throw new EndOfStreamException();
        }
    }
}
