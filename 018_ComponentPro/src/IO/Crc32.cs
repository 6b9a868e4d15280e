using System;
using System.IO;

namespace ComponentPro.IO
{
    /// <summary> 
    /// Class to calculate Crc32.
    /// </summary> 
    class Crc32
    {
        /// <summary>
        /// Reflected form of the standard polynomial, which pairs with the right-shifting table and
        /// update loops below.
        /// </summary>
        const uint Polynomial = 0xedb88320; // reversed bits of 0x04c11db7 

        static uint[] _table;

        uint _crc;

        /// <summary>
        /// Builds the 256-entry lookup table once per process, one entry per possible low byte of
        /// the running value.
        /// </summary>
        static Crc32()
        {
            _table = new uint[256];
            for (int i = 0; i < 256; ++i)
            {
                uint c = (uint)i;
                for (int j = 0; j < 8; ++j)
                {
                    uint t = c & 1;
                    c >>= 1;
                    if (t != 0)
                        c ^= Polynomial;
                }
                _table[i] = c;
            }
        }

        public Crc32()
        {
            Reset();
        }

        public void Reset()
        {
            // The running value starts with all bits set and is inverted on read, the usual CRC-32
            // pre- and post-conditioning.
            _crc = 0xffffffff;
        }

        /// <summary> 
        /// Writes a byte to the crc calculation. 
        /// </summary> 
        public void Update(byte value)
        {
            // Precedence makes this value ^ (_crc & 0xff), so the index always stays within 0 to
            // 255.
            _crc = (uint)((_crc >> 8) ^ _table[value ^ _crc & 0xff]);
        }

        /// <summary> 
        /// Writes an array to the crc calculation. 
        /// </summary> 
        public void Update(byte[] buffer, int offset, int count)
        {
            // Bounds are not checked here; offset plus count past the array end throws
            // IndexOutOfRangeException partway, leaving the bytes already processed in the
            // checksum.
            for (int i = 0; i < count; ++i)
            {
                _crc = (uint)((_crc >> 8) ^ _table[buffer[offset++] ^ _crc & 0xff]);
            }
        }

        /// <summary> 
        /// Writes an array to the crc calculation. 
        /// </summary> 
        public void Update(byte[] buffer)
        {
            Update(buffer, 0, buffer.Length);
        }

        /// <summary> 
        /// Reads the data from the given stream until the end and writes them to the crc calculation. 
        /// </summary> 
        public void Update(Stream stream)
        {
            byte[] readBuffer = new byte[1024];
            while (true)
            {
                int reads = stream.Read(readBuffer, 0, readBuffer.Length);
                if (reads == 0)
                    break;

                Update(readBuffer, 0, reads);
            }
        }

        /// <summary> 
        /// Reads the given amount of bytes data from the given stream and writes them to the crc calculation. 
        /// </summary> 
        public void Update(Stream stream, long count)
        {
            byte[] readBuffer = new byte[1024];
            while (count > 0)
            {
                // Reads at most the buffer size, and never more than the bytes still requested.
                int readCount = (int)Math.Min(count, (long)readBuffer.Length);
                readCount = stream.Read(readBuffer, 0, readCount);
                // A stream that ends early stops the update silently; the checksum then covers
                // fewer than count bytes.
                if (readCount == 0)
                    return;

                Update(readBuffer, 0, readCount);
                count -= readCount;
            }
        }

        /// <summary>
        /// Gets or sets the Crc32 value.
        /// </summary>
        public long CrcValue
        {
            get
            {
                // Returns the finished checksum; the result is always between 0 and 0xFFFFFFFF.
                return (~_crc);
            }
            set
            {
                // Setting a value lets a calculation continue from a known checksum, because it is
                // inverted back into the running state.
                _crc = (uint)~((uint)value);
            }
        }
        
        /// <summary> 
        /// Calculates the crc of the given file. 
        /// </summary> 
        public void UpdateFile(string path)
        {
            // FileShare.ReadWrite lets the checksum be taken while another handle has the file
            // open for writing.
            using (Stream stream = new FileStream(path, FileMode.Open,
                FileAccess.Read, FileShare.ReadWrite))
                Update(stream);
        }

        /// <summary> 
        /// Calculates the crc of the given file. 
        /// </summary> 
        public void UpdateFile(string path, long offset, long count)
        {
            using (Stream stream = new FileStream(path, FileMode.Open,
                FileAccess.Read, FileShare.ReadWrite))
            {
                // The stream must be seekable; an offset past the end gives a zero-byte read, so
                // the checksum stays unchanged.
                stream.Position = offset;
                Update(stream, count);
            }
        }
    } 
}
