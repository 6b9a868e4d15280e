/*
 * Declares an abstract read and write pair that concrete record serializers implement.
 */
using System.IO;

namespace ComponentPro.Word
{
    internal abstract class RecordSerializer : c_J7A
    {
        public abstract c_XYA Read(Stream stream, int size, bool flag);
        internal abstract void Write(Stream stream, MemoryStream dataStream, c_DBB context, byte[] buffer);
    }
}
