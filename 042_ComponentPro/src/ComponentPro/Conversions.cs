/*
 * Little-endian packing and unpacking of 16-, 32- and 64-bit integers in byte arrays, advancing a
 * caller-held ref offset, plus Stream helpers that fill a buffer and then decode it. ReadAvailable
 * loops over Stream.Read, and ReadExactly and the stream-based readers build on it, optionally
 * deducting consumed bytes from a running contentLength. Fill and CopyStream are independent array
 * and stream utilities.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.IO;
using ComponentPro.Resources;
using System.Text;
namespace ComponentPro
{
    internal static class Conversions
    {
        /// <summary>
        /// Fewer than 4 bytes are set one by one. Otherwise 4 are written and the filled prefix is
        /// copied forward, doubling each pass. Example: count 10 fills 4, copies 4 at i=4 (8
        /// filled), copies min(8, 2)=2 at i=8, then stops at i=16.
        /// </summary>
        public static void Fill(byte[] bytes, int offset, int count, byte value)
        {
            if (count < 4)
            {
                while (count-- > 0)
                {
                    bytes[offset++] = value;
                }
                return;
            }
            bytes[offset] = value;
            bytes[offset + 1] = value;
            bytes[offset + 2] = value;
            bytes[offset + 3] = value;
            for (var i = 4; i < count; i <<= 1)
            {
                Array.Copy(bytes, offset, bytes, offset + i, Math.Min(i, count - i));
            }
        }
        /// <summary>
        /// offset advances by the byte length given, whatever number of characters the encoding
        /// produced.
        /// </summary>
        public static string ReadString(byte[] bytes, ref int offset, int length, Encoding
            encoding)
        {
            var s = encoding.GetString(bytes, offset, length);
            offset += length;
            return s;
        }
        /// <summary>
        /// The low four bytes come first, and the next four are shifted into the high half.
        /// </summary>
        public static long ReadInt64(byte[] bytes, ref int offset)
        {
            long i = ReadUInt32(bytes, ref offset);
            i |= ((long)ReadUInt32(bytes, ref offset)) << 32;
            return i;
        }
        public static ushort ReadUInt16(byte[] bytes, ref int offset)
        {
            return (ushort)(bytes[offset++] | (((uint)bytes[offset++]) << 8));
        }
        public static uint ReadUInt32(byte[] bytes, ref int offset)
        {
            // C# evaluates operands left to right, so the offset++ reads take the bytes in order.
            // A top byte of 0x80 or more gives a negative int, which the uint cast restores.
            return (uint)(bytes[offset++] | (bytes[offset++] << 8) |
                (bytes[offset++] << 16) | (bytes[offset++] << 24));
        }
        public static void WriteInt64(long l, byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)l;
            bytes[offset++] = (byte)(l >> 8);
            bytes[offset++] = (byte)(l >> 16);
            bytes[offset++] = (byte)(l >> 24);
            bytes[offset++] = (byte)(l >> 32);
            bytes[offset++] = (byte)(l >> 40);
            bytes[offset++] = (byte)(l >> 48);
            bytes[offset++] = (byte)(l >> 56);
        }
        public static void ReadExactly(Stream stream, byte[] bytes, int offset, int count)
        {
            long contentLength;
            contentLength = 0;
            ReadExactly(stream, bytes, offset, count, ref contentLength);
        }
        // Returns the number of bytes read.
        public static int ReadAvailable(Stream stream, byte[] bytes, int offset, int
            count)
        {
            // The loop ends early only when Read returns 0 or less, so a total below count means
            // the stream ran out.
            var total = 0;
            while (total < count)
            {
                var r = stream.Read(bytes, offset + total, count - total);
                if (r <= 0)
                {
                    break;
                }
                total += r;
            }
            return total;
        }
        public static void ReadExactly(Stream stream, byte[] bytes, int offset, int
            count, ref long contentLength)
        {
            var total = ReadAvailable(stream, bytes, offset, count);
            // The deduction comes before the check, so contentLength reflects the consumed bytes
            // even when this throws.
            contentLength -= total;
            if (total < count)
            {
                throw new InvalidOperationException("Not enough data within the stream.");
            }
        }
        public static ushort ReadUInt16(Stream stream, byte[] bytes, int offset, ref
            long contentLength)
        {
            // offset is passed by value, so the caller's position does not move; the bytes are
            // read into and decoded from the same index. The four-argument ReadExactly leaves
            // contentLength alone, hence the explicit decrement.
            ReadExactly(stream, bytes, offset, 2);
            contentLength -= 2;
            return ReadUInt16(bytes, ref offset);
        }
        public static uint ReadUInt32(Stream stream, byte[] bytes, int offset, ref long
            contentLength)
        {
            ReadExactly(stream, bytes, offset, 4);
            contentLength -= 4;
            return ReadUInt32(bytes, ref offset);
        }
        public static ushort ReadUInt16(Stream stream, byte[] bytes, int offset)
        {
            ReadExactly(stream, bytes, offset, 2);
            return ReadUInt16(bytes, ref offset);
        }
        public static uint ReadUInt32(Stream stream, byte[] bytes, int offset)
        {
            ReadExactly(stream, bytes, offset, 4);
            return ReadUInt32(bytes, ref offset);
        }
        public static void CopyStream(Stream source, Stream destination)
        {
            var bytes = new byte[256];
            while (true)
            {
                var r = source.Read(bytes, 0, bytes.Length);
                if (r == 0)
                {
                    break;
                }
                destination.Write(bytes, 0, r);
                // Only a read that fills the buffer grows it, doubling up to 4096: 256, 512, 1024,
                // 2048, 4096. A zero-byte read ends the copy.
                if (r == bytes.Length)
                {
                    if (bytes.Length < 4096)
                    {
                        bytes = new byte[bytes.Length * 2];
                    }
                }
            }
        }
        public static void WriteUInt16(ushort us, byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)us;
            bytes[offset++] = (byte)(us >> 8);
        }
        public static void WriteUInt32(uint ui, byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)ui;
            bytes[offset++] = (byte)(ui >> 8);
            bytes[offset++] = (byte)(ui >> 16);
            bytes[offset++] = (byte)(ui >> 24);
        }
    }
}
