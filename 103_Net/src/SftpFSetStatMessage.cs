/*
 * Builds an SSH_FXP_FSETSTAT request that sets attributes on an open handle. c_MBB writes the
 * type, request id and handle, then lets the attributes object write itself using the
 * SftpVersionMessage passed in.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpFSetStatMessage : c_LU
{
    private SftpVersionMessage version;
    private uint requestId;
    private byte[] handle;
    private SftpFileAttributes attributes;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.FSETSTAT);
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, this.handle, false);
        // Attributes go last, and their encoding is left to SftpFileAttributes.c_MBB together with
        // the version object held since construction.
        this.attributes.c_MBB(writer, this.version);
    }

    public SftpFSetStatMessage(uint requestId, byte[] handle, SftpFileAttributes attributes,
        SftpVersionMessage version)
    {
        this.version = version;
        this.requestId = requestId;
        this.handle = handle;
        this.attributes = attributes;
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_FSETSTAT (Id:{0}, Handle:0x{1})", this.requestId, c_LU.c_YFB(this.handle));
    }
}
