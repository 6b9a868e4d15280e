/*
 * Builds, in one c_A block, a buffer descriptor header followed by count entries of length, type
 * and pointer. c_KOA copies caller data into separate c_A blocks and keeps them in _buffers, so
 * they stay referenced while the descriptor points at them. c_MOA reads an entry's length and
 * pointer back from the descriptor and copies the bytes out. c_ZOA gives an empty instance whose
 * c_ZLA returns zero.
 */
using System;
using System.Runtime.InteropServices;

namespace ComponentPro.Net
{
    /// <summary>
    /// Native buffer descriptor holding a list of security buffers.
    /// </summary>
    internal class c_ZNA
    {
        private readonly c_A _descriptor;
        private readonly c_A[] _buffers;
        /// <summary>
        /// Entry size is two ints plus a pointer: 16 bytes on 64-bit, 12 on 32-bit; the header uses
        /// the same size.
        /// </summary>
        private int _entrySize;

        private c_ZNA()
        {
            _descriptor = null;
            _buffers = new c_A[0];
        }

        public static c_ZNA c_ZOA
        {
            // Each read makes a new empty instance; c_KOA and c_MOA on it throw, since it has no
            // entries.
            get { return new c_ZNA(); }
        }

        public c_ZNA(int count)
        {
            if (count < 1)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            _entrySize = 8 + IntPtr.Size;
            // Header plus count entries; count 2 on 64-bit gives 48 bytes, with entries at offsets
            // 16 and 32.
            _descriptor = new c_A(_entrySize + count * _entrySize);
            // Header layout: an int 0 at offset 0, the count at 4, and at 8 a pointer to the first
            // entry.
            _descriptor.c_FNA(0, 0);
            _descriptor.c_FNA(4, count);
            // The first entry starts right after the header.
            _descriptor.c_RLA(8, new IntPtr(_descriptor.c_ZLA().ToInt64() + _entrySize));
            _buffers = new c_A[count];

            for (int i = 0; i < count; i++)
            {
                int entryOffset = _entrySize + _entrySize * i;
                _descriptor.c_FNA(entryOffset, 0);
                _descriptor.c_FNA(entryOffset + 4, 0);
                _descriptor.c_RLA(entryOffset + 8, IntPtr.Zero);
            }
        }

        public IntPtr c_ZLA()
        {
            if (_descriptor == null)
            {
                return IntPtr.Zero;
            }

            return _descriptor.c_ZLA();
        }

        public void c_KOA(int index, int type, byte[] data)
        {
            if (index < 0 || index >= _buffers.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            int length;
            IntPtr pointer;
            if (data != null)
            {
                length = data.Length;
                c_A buffer = c_A.c_QNA(data);
                // Holding the block here keeps it reachable while the descriptor points to it.
                _buffers[index] = buffer;
                pointer = buffer.c_ZLA();
            }
            else
            {
                length = 0;
                // Null data gives a zero length and a null pointer.
                _buffers[index] = null;
                pointer = IntPtr.Zero;
            }

            int entryOffset = _entrySize + _entrySize * index;
            _descriptor.c_FNA(entryOffset, length);
            _descriptor.c_FNA(entryOffset + 4, type);
            _descriptor.c_RLA(entryOffset + 8, pointer);
        }

        public byte[] c_MOA(int index)
        {
            if (index < 0 || index >= _buffers.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            int entryOffset = _entrySize + _entrySize * index;
            // Read from the descriptor rather than _buffers, so the result reflects the entry as
            // it is now.
            int length = _descriptor.c_GNA(entryOffset);
            IntPtr pointer = _descriptor.c_SLA(entryOffset + 8);
            if (pointer == IntPtr.Zero)
            {
                // An entry with no pointer yields null instead of an empty array.
                return null;
            }

            byte[] data = new byte[length];
            Marshal.Copy(pointer, data, 0, length);
            return data;
        }
    }
}
