/*
 * Builds an SSH_FXP_FSTAT request for the attributes of an open handle. It writes the type,
 * request id and handle, then a flags word only for protocol versions above 3.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpFStatMessage : c_LU
{
    private int version;
    private uint requestId;
    private byte[] handle;
    private c_Q1 flags;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.FSTAT);
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, this.handle, false);
        // With version 3 or lower nothing follows the handle; with version 4 the flags value is
        // appended as a uint.
        if (this.version > 3)
        {
            c_LU.c_MBB(writer, (uint)this.flags);
        }
    }

    public SftpFStatMessage(uint requestId, byte[] handle, c_Q1 flags, int version)
    {
        this.version = version;
        this.requestId = requestId;
        this.handle = handle;
        this.flags = flags;
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_FSTAT (Id:{0}, Handle:0x{1})", this.requestId, c_LU.c_YFB(this.handle));
    }
}
