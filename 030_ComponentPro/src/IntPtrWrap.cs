/*
 * Wraps a block of unmanaged memory and reads or writes bytes, integers and pointers at byte
 * offsets in it through Marshal. The size constructor allocates the block with AllocHGlobal and
 * owns it, while the IntPtr constructor only borrows a pointer. Dispose frees owned blocks with
 * FreeHGlobal and clears the pointer; the finalizer does the same if Dispose is never called.
 * Callers must keep each offset plus the width of the value inside the block, because no method
 * compares offsets with size.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe class IntPtrWrap : IDisposable
{
    /// <summary>
    /// Only the allocating constructor sets this. A wrapped pointer keeps 0, so ToByteArray on it
    /// returns an empty array.
    /// </summary>
    int size;
    IntPtr ptr;
    /// <summary>
    /// True only for blocks this object allocated. Dispose frees just those and leaves borrowed
    /// pointers to their owner.
    /// </summary>
    bool allocated;

    /// <summary>
    /// High level constructor allocating a heap block on your demand.
    /// </summary>
    [SecuritySafeCritical]
    public IntPtrWrap(int size)
    {
        this.allocated = true;

        this.size = size;
        ptr = Marshal.AllocHGlobal(size);
    }

    /// <summary>
    /// Low level constructor wrapping provided IntPtr block.
    /// </summary>
    public IntPtrWrap(IntPtr ptr)
    {
        this.ptr = ptr;
    }


    public IntPtr ToIntPtr()
    {
        return ptr;
    }

    [SecuritySafeCritical]
    public void WriteByte(int offset, byte val)
    {
        Marshal.WriteByte(ptr, offset, val);
    }

    [SecuritySafeCritical]
    public byte ReadByte(int offset)
    {
        return Marshal.ReadByte(ptr, offset);
    }

    /// <summary>
    /// The static forms work on any raw pointer without needing a wrapper.
    /// </summary>
    [SecuritySafeCritical]
    internal static void WriteInt64(IntPtr ptr, int offset, long val)
    {
        Marshal.WriteInt64(ptr, offset, val);
    }

    [SecuritySafeCritical]
    internal static long ReadInt64(IntPtr ptr, int offset)
    {
        return Marshal.ReadInt64(ptr, offset);
    }

    [SecuritySafeCritical]
    public void WriteInt64(int offset, long val)
    {
        Marshal.WriteInt64(ptr, offset, val);
    }

    [SecuritySafeCritical]
    public long ReadInt64(int offset)
    {
        return Marshal.ReadInt64(ptr, offset);
    }

    [SecuritySafeCritical]
    public void WriteInt32(int offset, int val)
    {
        Marshal.WriteInt32(ptr, offset, val);
    }

    [SecuritySafeCritical]
    public int ReadInt32(int offset)
    {
        return Marshal.ReadInt32(ptr, offset);
    }

    [SecuritySafeCritical]
    public void WriteInt16(int offset, short val)
    {
        Marshal.WriteInt16(ptr, offset, val);
    }

    [SecuritySafeCritical]
    public short ReadInt16(int offset)
    {
        return Marshal.ReadInt16(ptr, offset);
    }

    [SecurityCritical]
    internal static void WriteIntPtr(IntPtr ptr, int offset, IntPtr val)
    {
        Marshal.WriteIntPtr(ptr, offset, val);
    }

    [SecurityCritical]
    internal static IntPtr ReadIntPtr(IntPtr ptr, int offset)
    {
        return Marshal.ReadIntPtr(ptr, offset);
    }

    [SecuritySafeCritical]
    public void WriteIntPtr(int offset, IntPtr val)
    {
        Marshal.WriteIntPtr(ptr, offset, val);
    }

    [SecuritySafeCritical]
    public IntPtr ReadIntPtr(int offset)
    {
        return Marshal.ReadIntPtr(ptr, offset);
    }

    [SecuritySafeCritical]
    internal byte[] ReadByteArrayAndLength(int ptrOffset)
    {
        // Expects a 4-byte length at ptrOffset, followed by a data pointer at ptrOffset +
        // IntPtr.Size. With ptrOffset 0 in a 64-bit process, the pointer is read at offset 8. A
        // length of 0 returns an empty array without reading the pointer, and a negative length
        // makes the array allocation throw.
        int size = Marshal.ReadInt32(ptr, ptrOffset);
        byte[] buff = new byte[size];

        if (size > 0)
        {
            /* Read (pointed) block into managed memory. */
            IntPtr srcPtr = ReadIntPtr(ptrOffset + IntPtr.Size);
            Marshal.Copy(srcPtr, buff, 0, size);
        }

        return buff;
    }

    [SecuritySafeCritical]
    public static string PtrToStringAnsi(IntPtr ptr)
    {
        return Marshal.PtrToStringAnsi(ptr);
    }

    [SecuritySafeCritical]
    public static string PtrToStringAnsi(IntPtr ptr, int length)
    {
        return Marshal.PtrToStringAnsi(ptr, length);
    }

    [SecurityCritical]
    internal void Write(byte[] srcBuff, int offset, int size, int dstOffset)
    {
        // Adds dstOffset through ToInt64, so the address arithmetic holds in both 32-bit and
        // 64-bit processes.
        IntPtr ptr = new IntPtr(this.ptr.ToInt64() + dstOffset);
        Marshal.Copy(srcBuff, offset, ptr, size);
    }

    [SecurityCritical]
    internal void Read(int dstOffset, int count, byte[] dstBuff, int offset)
    {
        IntPtr ptr = new IntPtr(this.ptr.ToInt64() + dstOffset);
        Marshal.Copy(ptr, dstBuff, offset, count);
    }

    [SecuritySafeCritical]
    public static IntPtrWrap GetIntPtrWrapForCopy(byte[] basedOnMe)
    {
        // The returned wrapper owns its own copy of the array (16 unmanaged bytes for a 16-byte
        // array). The caller must dispose it to free that memory.
        IntPtrWrap dstPtr = new IntPtrWrap(basedOnMe.Length);
        dstPtr.Write(basedOnMe, 0, basedOnMe.Length, 0);

        return dstPtr;
    }

    [SecuritySafeCritical]
    public byte[] ToByteArray()
    {
        byte[] dstBuff = new byte[size];
        Marshal.Copy(ptr, dstBuff, 0, size);
        return dstBuff;
    }

    public void Dispose()
    {
        Dispose(true);
        // The memory is already released here, so the finalizer has nothing left to do.
        GC.SuppressFinalize(this);
    }

    [SecuritySafeCritical]
    protected virtual void Dispose(bool disposing)
    {
        // Clearing ptr makes every later call do nothing, including the finalizer's, so each owned
        // block is freed once.
        if (ptr != IntPtr.Zero)
        {
            if (allocated)
            {
                Marshal.FreeHGlobal(ptr);
            }

            ptr = IntPtr.Zero;
        }
    }

    ~IntPtrWrap()
    {
        Dispose(false);
    }
}
