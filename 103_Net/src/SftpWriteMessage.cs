/*
 * Builds an SSH_FXP_WRITE request. c_MBB writes the type, request id, handle and long file offset,
 * then the data slice described by dataOffset and dataLength, so part of a larger buffer can be
 * sent.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpWriteMessage : c_LU
{
    private uint requestId;
    private byte[] handle;
    private long offset;
    private byte[] data;
    private int dataOffset;
    private int dataLength;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.WRITE);
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, this.handle, false);
        c_LU.c_MBB(writer, this.offset);
        c_LU.c_MBB(writer, this.data, this.dataOffset, this.dataLength, false);
    }

    public SftpWriteMessage(uint requestId, byte[] handle, long offset, byte[] data,
        int dataOffset, int dataLength)
    {
        this.requestId = requestId;
        this.handle = handle;
        this.offset = offset;
        // The buffer is stored by reference, not copied, so its contents when c_MBB runs are what
        // is written.
        this.data = data;
        this.dataOffset = dataOffset;
        this.dataLength = dataLength;
    }

    /// <summary>
    /// A dataLength of 1 prints "byte"; any other value, including 0, prints "bytes".
    /// </summary>
    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_WRITE (Id:{0}, Handle:0x{1}, Offset:{2}, Len:{3} byte{4})",
            this.requestId, c_LU.c_YFB(this.handle), this.offset, this.dataLength, (this.dataLength == 1 ? "" : "s"));
    }
}
