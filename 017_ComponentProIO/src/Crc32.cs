/*
 * Computes a 32-bit cyclic redundancy check over single bytes, arrays, streams or file ranges. It
 * uses a 256-entry lookup table that the static constructor builds once and that all instances
 * share. Each instance keeps its running register in crc, which Reset sets to uint.MaxValue. Every
 * Update overload pushes bytes through the same table step, and Value exposes the complemented
 * register.
 */
using System;
using System.IO;

namespace ComponentPro.IO
{
    internal class Crc32
    {
        static Crc32()
        {
            table = new uint[256];
            // Each entry is the register after eight low-bit-first shift steps on one byte value,
            // XORing Polynomial whenever a set bit shifts out; for example, entry 0 stays 0.
            for (int i = 0; i < 256; i++)
            {
                uint entry = (uint)i;
                for (int bit = 0; bit < 8; bit++)
                {
                    uint lowBit = entry & 1u;
                    entry >>= 1;
                    if (lowBit != 0u)
                    {
                        entry ^= Polynomial;
                    }
                }
                table[i] = entry;
            }
        }

        public Crc32()
        {
            Reset();
        }

        public void Reset()
        {
            crc = uint.MaxValue;
        }

        public long Value
        {
            get
            {
                // Returns the complement widened to a non-negative long, so after Reset with no
                // data Value is 0. The setter stores the complement back, so assigning a saved
                // Value lets a checksum carry on from there.
                return (long)((ulong)(~crc));
            }
            set
            {
                crc = ~(uint)value;
            }
        }

        public void Update(byte value)
        {
            // Indexes the table by the incoming byte XOR the register's low byte, then XORs that
            // entry into the register shifted right by one byte.
            crc = ((crc >> 8) ^ table[(value ^ (byte)crc) & byte.MaxValue]);
        }

        public void Update(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                crc = ((crc >> 8) ^ table[(buffer[offset++] ^ (byte)crc) & byte.MaxValue]);
            }
        }

        public void Update(byte[] buffer)
        {
            Update(buffer, 0, buffer.Length);
        }

        public void Update(Stream stream)
        {
            byte[] array = new byte[1024];
            for (;;)
            {
                int read = stream.Read(array, 0, array.Length);
                if (read == 0)
                {
                    break;
                }
                Update(array, 0, read);
            }
        }

        public void Update(Stream stream, long count)
        {
            byte[] array = new byte[1024];
            // Stops after count bytes or at end of stream, whichever comes first; a zero or
            // negative count reads nothing.
            while (count > 0L)
            {
                int read = (int)Math.Min(count, array.Length);
                read = stream.Read(array, 0, read);
                if (read == 0)
                {
                    break;
                }
                Update(array, 0, read);
                count -= read;
            }
        }

        public void UpdateFromFile(string path)
        {
            using (Stream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Update(stream);
            }
        }

        public void UpdateFromFile(string path, long offset, long count)
        {
            using (Stream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = offset;
                Update(stream, count);
            }
        }

        private const uint Polynomial = 3988292384u;

        private static uint[] table;

        private uint crc;
    }
}
