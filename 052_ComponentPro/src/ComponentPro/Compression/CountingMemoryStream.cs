/*
 * Counts the bytes passed to Write without storing them, so Length reports the total written while
 * the buffer stays empty.
 */
using System.IO;

namespace ComponentPro.Compression
{
    internal sealed class CountingMemoryStream : System.IO.MemoryStream
    {
        private long length;

        public override void Write(byte[] buffer, int offset, int count)
        {
            length += count;
        }

        public override long Length
        {
            get { return length; }
        }
    }
}
