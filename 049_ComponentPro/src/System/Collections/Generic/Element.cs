/*
 * Base for a record made of an ItemInfo header and a body that subclasses read and write. Writing
 * puts a placeholder header, then the body, then rewrites the header with the body's measured
 * size.
 */
using System.IO;

namespace System.Collections.Generic
{
    internal abstract class Element : DataStream
    {
        private ItemInfo m_Info;
        protected abstract void Read(Stream stream);
        protected abstract void Write(Stream stream);
        internal abstract Element New();

        internal ItemInfo Info
        {
            get { return m_Info; }
            set { m_Info = value; }
        }

        internal Element()
        {
            m_Info = new ItemInfo();
        }

        internal Element(WordStreamVersion version, int fc) : this()
        {
            m_Info.Version = version;
            m_Info.CurrentPosition = fc;
        }

        internal bool FillInfoFromStream(ItemInfo info, Stream stream)
        {
            m_Info = info;
            int sizeStart = (int)stream.Position;
            Read(stream);
            // Only the bytes consumed by Read are compared with the size the header declared. A
            // mismatch returns false and leaves the stream where Read stopped.
            int size = (int)stream.Position - sizeStart;
            if (size != m_Info.Size)
            {
                return false;
            }
            return true;
        }
        internal void ReadFromStream(Stream stream)
        {
            FillInfoFromStream(new ItemInfo(stream), stream);
        }
        internal int FootOrShowToHeaderOrText(Stream stream)
        {
            int start = Convert.ToInt32(stream.Position);
            Info.Write(stream);
            int dataStart = Convert.ToInt32(stream.Position);
            Write(stream);
            int end = Convert.ToInt32(stream.Position);
            // Example: with start 100, a header that takes 8 bytes and a 20-byte body, dataStart
            // is 108, end is 128, Size is 20 and the method returns 28.
            Info.Size = end - dataStart;
            stream.Position = start;
            Info.Write(stream);
            stream.Position = end;
            return end - start;
        }
        internal virtual void Clear()
        {
        }
    }
}
