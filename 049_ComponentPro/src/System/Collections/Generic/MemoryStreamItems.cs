// Written from its caller (MemoryStreamManager): the entries of its position tables; no part holds them.
using System.IO;

namespace System.Collections.Generic
{
    /// <summary>
    /// The story whose tables MemoryStreamManager keeps.
    /// </summary>
    internal enum TextContainer
    {
        Header,
        Footnote,
        Footer
    }

    /// <summary>
    /// A fixed-size data block of a position table, read from and written back to the stream as it stands.
    /// </summary>
    internal abstract class TableItem
    {
        private readonly byte[] data;

        protected TableItem(Stream stream, int size)
        {
            data = new byte[size];
            int read = 0;
            while (read < size)
            {
                int n = stream.Read(data, read, size - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
        }

        protected byte[] Data
        {
            get { return data; }
        }

        internal void Write(Stream stream)
        {
            stream.Write(data, 0, data.Length);
        }
    }

    /// <summary>
    /// A section entry: 26 bytes.
    /// </summary>
    internal class SectionItem : TableItem
    {
        internal const int DataSize = 26;

        internal SectionItem(Stream stream) : base(stream, DataSize)
        {
        }
    }

    /// <summary>
    /// A paragraph entry: its start position and four bytes of flags.
    /// </summary>
    internal class ParaItem : TableItem
    {
        internal const int DataSize = 8;

        internal ParaItem(Stream stream) : base(stream, DataSize)
        {
        }

        internal int Start
        {
            get { return BitConverter.ToInt32(Data, 0); }
        }
    }

    /// <summary>
    /// A run (mark) entry: 6 bytes.
    /// </summary>
    internal class Item : TableItem
    {
        internal const int DataSize = 6;

        internal Item(Stream stream) : base(stream, DataSize)
        {
        }
    }
}
