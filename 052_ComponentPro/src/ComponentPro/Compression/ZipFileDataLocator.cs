/*
 * Passes a file item's data straight through: reads return a copy of the bytes given, and writes
 * pass the compressed buffer to the inherited _CopyBytesAtOffset at the given position.
 */
using System;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
    internal class ZipFileDataLocator : ZipDataLocator
    {
        public ZipFileDataLocator(ProgressFileItem itemToCompress, bool overWriteOnCompression)
            : base(itemToCompress, overWriteOnCompression)
        {
        }

        public override bool ReadRawData(uint offsetInBlock, long byteCount, bool copyAllBytes, byte[] rawDecompressedData, ref long bytesRead, ref byte[] rawDecompressedDataRead)
        {
            rawDecompressedDataRead = new byte[byteCount];
            // With byteCount 4 and a 10-byte input, the new array holds bytes 0 to 3.
            Array.Copy(rawDecompressedData, 0, rawDecompressedDataRead, 0, (int)byteCount);
            bytesRead = byteCount;
            return true;
        }

        public override bool WriteCompressedData(long pos, int byteCount, bool copyAllBytes, byte[] compressedBuffer, out long bytesWritten)
        {
            bool dummy;
            _CopyBytesAtOffset(compressedBuffer, pos, byteCount, out dummy);
            // The full byteCount is reported as written, and the flag from _CopyBytesAtOffset is
            // discarded.
            bytesWritten = byteCount;
            return true;
        }

        public override bool WriteCompressedData(long pos, int byteCount, ref byte[] compressedBuffer, out long bytesWritten, out bool isCompressedBufferCopiedToInput)
        {
            bool dummy;
            _CopyBytesAtOffset(compressedBuffer, pos, byteCount, out dummy);
            bytesWritten = byteCount;
            isCompressedBufferCopiedToInput = false;
            // After the call, the caller's variable holds an empty array instead of the buffer it
            // passed in.
            compressedBuffer = new byte[0];
            return true;
        }

        public override void RetrieveData()
        {
        }
    }
}
