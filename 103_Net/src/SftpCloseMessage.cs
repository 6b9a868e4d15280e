/*
 * Builds an SSH_FXP_CLOSE request: c_MBB writes the type byte, the request id and the handle, in
 * the order the receiving side reads them by position.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpCloseMessage : c_LU
{
    private uint requestId;
    private byte[] handle;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.CLOSE);
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, this.handle, false);
    }

    public SftpCloseMessage(uint requestId, byte[] handle)
    {
        this.requestId = requestId;
        // The handle array is stored by reference, not copied.
        this.handle = handle;
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_CLOSE (Id:{0}, Handle:0x{1})", this.requestId, c_LU.c_YFB(this.handle));
    }
}
