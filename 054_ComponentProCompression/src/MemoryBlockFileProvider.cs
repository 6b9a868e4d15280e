/*
 * Stores data without compression: Compress copies the input block unchanged, and both Decompress
 * overloads pass their buffer to the base class's buffer-ready event and report lpIOSize bytes as
 * copied.
 */
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using System;

namespace ComponentPro.Compression
{
    internal class MemoryBlockFileProvider : CompressionEngine
    {
        public MemoryBlockFileProvider(ProgressFileItem file, bool checkAvailableSpace) : base(file, checkAvailableSpace)
        {
        }

        /// <summary>
        /// Offset serves as the block length, so an offset of 512 yields a new 512-byte copy of the
        /// first 512 input bytes.
        /// </summary>
        public override bool Compress(uint hZip, long offset, bool finalBlock, byte[] lpBufIn, ref long dwLenCopied, ref byte[] lpBufOut)
        {
            lpBufOut = new byte[offset];
            Array.Copy(lpBufIn, 0, lpBufOut, 0, (int)offset);
            dwLenCopied = offset;
            return true;
        }

        public override bool Decompress(long offset, int lpIOSize, bool finalBlock, byte[] lpBufIn, out long dwLenCopied)
        {
            bool flag;
            this.OnDecompressedBufferReadyEvent(lpBufIn, offset, lpIOSize, out flag);
            dwLenCopied = lpIOSize;
            return true;
        }

        public override bool Decompress(long offset, int lpIOSize, ref byte[] lpBufOut, out long dwLenCopied, out bool finalBlock)
        {
            bool flag;
            this.OnDecompressedBufferReadyEvent(lpBufOut, offset, lpIOSize, out flag);
            dwLenCopied = lpIOSize;
            finalBlock = false;
            // The caller's buffer is swapped for an empty array after the event has received it.
            lpBufOut = new byte[0];
            return true;
        }

        public override void Dispose()
        {
        }
    }
}
