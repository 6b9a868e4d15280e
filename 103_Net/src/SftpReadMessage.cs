/*
 * Builds an SSH_FXP_READ request for up to length bytes starting at offset in the file behind the
 * handle. c_MBB writes the type, request id, handle, the long offset and the length.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpReadMessage : c_LU
{
    private uint requestId;
    private byte[] handle;
    private long offset;
    private uint length;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.READ);
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, this.handle, false);
        c_LU.c_MBB(writer, this.offset);
        c_LU.c_MBB(writer, this.length);
    }

    public SftpReadMessage(uint requestId, byte[] handle, long offset, int length)
    {
        this.requestId = requestId;
        this.handle = handle;
        this.offset = offset;
        // The int length is cast to uint for the wire; a negative value would wrap, so -1 becomes
        // 4294967295.
        this.length = (uint)length;
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_READ (Id:{0}, Handle:0x{1}, Offset:{2}, Len:{3})",
            this.requestId, c_LU.c_YFB(this.handle), this.offset, this.length);
    }
}
