/*
 * Builds one block of unmanaged memory that native code can read as a counted array of buffer
 * descriptors, and copies managed byte arrays in and out of it. The block starts with a header (an
 * int of 0, the entry count, then a pointer to the first entry), followed by one fixed-size entry
 * per buffer holding a length, a type and a data pointer. SetBuffer writes entries and GetBuffer
 * reads them back from the unmanaged memory, so any changes native code makes to lengths or
 * pointers are seen.
 */
using System;
using System.Runtime.InteropServices;

namespace ComponentPro.Security.Authentication
{
    /// <summary>
    /// Provides a framework for creating and accessing arrays 
    /// that are addressable from unmanaged memory. 
    /// </summary>
    internal class ArrayDataShareBuffer
    {
        private readonly SafeBuffer arrayBlob;
        /// <summary>
        /// Holds the unmanaged copy made for each entry, so each copy stays referenced for as long
        /// as this object does.
        /// </summary>
        private readonly SafeBuffer[] buffers;
        private int entrySize;
        private const int countOffset = 4;
        private const int arrayOffset = 8;

        /// <summary>
        /// Used only by Empty: with no blob and a zero-length buffers array, GetHandle returns
        /// IntPtr.Zero and every SetBuffer or GetBuffer index throws.
        /// </summary>
        private ArrayDataShareBuffer()
        {
            arrayBlob = null;
            buffers = new SafeBuffer[0];
        }

        public static ArrayDataShareBuffer Empty
        {
            get { return new ArrayDataShareBuffer(); }
        }

        public ArrayDataShareBuffer(int count)
        {
            if (count < 1)
                throw new ArgumentOutOfRangeException("count");

            // Each entry is two ints plus one pointer: 12 bytes in a 32-bit process and 16 in a
            // 64-bit one. The header takes one entry-sized slot, so with count 2 in a 64-bit
            // process the blob is 16 + 2 * 16 = 48 bytes.
            entrySize = 8 + IntPtr.Size;
            arrayBlob = new SafeBuffer(entrySize + count * entrySize);
            arrayBlob.WriteInt32(0, 0);
            arrayBlob.WriteInt32(countOffset, count);
            // Array address
            arrayBlob.WriteIntPtr(arrayOffset, new IntPtr(arrayBlob.GetHandle().ToInt64()+entrySize));
            
            buffers = new SafeBuffer[count];
            for (int i = 0; i < count; i++)
            {
                // Entry i starts after the header slot, so in a 64-bit process entry 1 is at 16 +
                // 16 * 1 = 32.
                int offset = entrySize + entrySize * i;
                arrayBlob.WriteInt32(offset, 0);
                arrayBlob.WriteInt32(offset + 4, 0);
                arrayBlob.WriteIntPtr(offset + 8, IntPtr.Zero);
            }
        }

        public IntPtr GetHandle()
        {
            if (arrayBlob == null)
                return IntPtr.Zero;
            return arrayBlob.GetHandle();
        }

        /// <summary>
        /// A null buf clears the entry to length 0 and a zero pointer. Otherwise the bytes are
        /// copied to unmanaged memory, and the entry points at that copy.
        /// </summary>
        public void SetBuffer(int index, int type, byte[] buf)
        {
            if (index < 0 || index >= buffers.Length)
                throw new ArgumentOutOfRangeException("index");
            int bufferLength;
            SafeBuffer safeBuffer;
            IntPtr bufferAddress;
            if (buf != null)
            {
                bufferLength = buf.Length;
                safeBuffer = SafeBuffer.Copy(buf);
                buffers[index] = safeBuffer;
                bufferAddress = safeBuffer.GetHandle();
            }
            else
            {
                bufferLength = 0;
                buffers[index] = null;
                bufferAddress = IntPtr.Zero;
            }

            int offset = entrySize + entrySize * index;
            arrayBlob.WriteInt32(offset, bufferLength);
            arrayBlob.WriteInt32(offset + 4, type);
            arrayBlob.WriteIntPtr(offset + 8, bufferAddress);
        }

        public byte[] GetBuffer(int index)
        {
            if (index < 0 || index >= buffers.Length)
                throw new ArgumentOutOfRangeException("index");

            int offset = entrySize + entrySize * index;
            // The length comes from the unmanaged entry, not from the original array, so a length
            // that native code has shortened gives a shorter result.
            int length = arrayBlob.ReadInt32(offset);
            IntPtr ptr = arrayBlob.ReadIntPtr(offset + 8);
            // A zero pointer gives null, which also covers entries that were never set.
            if (ptr == IntPtr.Zero)
                return null;

            byte[] buffer = new byte[length];
            Marshal.Copy(ptr, buffer, 0, length);
            return buffer;
        }
    }
} // namespace ComponentPro.Security.Authentication 
