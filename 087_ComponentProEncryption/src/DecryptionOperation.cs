/*
 * Reads and writes fixed-width little-endian integers on a stream, 4 bytes for an int and 8 for a
 * long, for FileEncryptor's header fields. All four methods stage their bytes in one shared 8-byte
 * buffer, so calls on one instance must not overlap.
 */
using System;
using System.IO;

namespace ComponentPro.Encryption
{
    internal class DecryptionOperation
    {
        /// <summary>
        /// Rebuilds the int from the highest byte down. For example, bytes 01 02 00 00 give 0, then
        /// 0, then 2, then (2 &lt;&lt; 8) + 1 = 513. Fewer than 4 bytes available throws.
        /// </summary>
        internal int DecryptNumberBytes(Stream stream)
        {
            if (StreamUtilities.ReadAll(stream, this._longBuffer, 0, 4) != 4)
            {
                throw new InvalidOperationException("The header is corrupt.");
            }
            int num = 0;
            for (int i = 0; i < 4; i++)
            {
                num = ((num << 8) + this._longBuffer[3 - i]);
            }
            return num;
        }

        internal long DecryptNumberLong(Stream stream)
        {
            if (StreamUtilities.ReadAll(stream, this._longBuffer, 0, 8) != 8)
            {
                throw new InvalidOperationException("The header is corrupt.");
            }
            long num = 0L;
            for (int i = 0; i < 8; i++)
            {
                num = ((num << 8) + (long)((ulong)this._longBuffer[7 - i]));
            }

            return num;
        }
        
        /// <summary>
        /// Writes the least significant byte first, which is the order DecryptNumberBytes reads
        /// back.
        /// </summary>
        internal void EncryptNumberBytes(Stream stream, int number)
        {
            this._longBuffer[0] = (byte)(number & 255);
            this._longBuffer[1] = (byte)((number >> 8) & 255);
            this._longBuffer[2] = (byte)((number >> 16) & 255);
            this._longBuffer[3] = (byte)((number >> 24) & 255);
            stream.Write(this._longBuffer, 0, 4);
        }

        /// <summary>
        /// Each mask isolates one byte before shifting it down to the low position, giving the same
        /// byte order that DecryptNumberLong expects.
        /// </summary>
        internal void EncryptNumberLong(Stream stream, long number)
        {
            this._longBuffer[0] = ((byte)(number & 255L));
            this._longBuffer[1] = ((byte)((number & 65280L) >> 8));
            this._longBuffer[2] = ((byte)((number & 16711680L) >> 16));
            this._longBuffer[3] = ((byte)((number & 4278190080L) >> 24));
            this._longBuffer[4] = ((byte)((number & 1095216660480L) >> 32));
            this._longBuffer[5] = ((byte)((number & 280375465082880L) >> 40));
            this._longBuffer[6] = ((byte)((number & 71776119061217280L) >> 48));
            this._longBuffer[7] = ((byte)((number & -72057594037927936L) >> 56));
            stream.Write(this._longBuffer, 0, 8);
        }

        private byte[] _longBuffer = new byte[8];
    }
}
