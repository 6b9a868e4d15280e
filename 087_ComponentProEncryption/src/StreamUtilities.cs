/*
 * Provides a read helper that keeps calling Stream.Read until the requested span is full or the
 * stream ends.
 */
using System.IO;

namespace ComponentPro.Encryption
{
    internal class StreamUtilities
    {
        public StreamUtilities()
        {
        }

        /// <summary>
        /// Reads from a stream until the requested number of bytes has been read or the stream ends.
        /// </summary>
        internal static int ReadAll(Stream stream, byte[] buffer, int offset, int count)
        {
            int total = 0;
            int read;
            do
            {
                // Each pass asks only for the bytes still missing. Count 4096 with reads of 1000
                // and then 3096 returns 4096. A Read of 0 stops early, and a count of 0 returns 0
                // after one call.
                read = stream.Read(buffer, offset + total, count - total);
                total += read;
            }
            while (read != 0 && total != count);

            return total;
        }
    }
}
