/*
 * Builds an SSH_FXP_OPEN request. c_MBB writes the type byte, request id, path and open flags, and
 * finally attributes encoded by SftpFileAttributes with the stored version object.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpOpenMessage : c_LU
{
    private SftpVersionMessage version;
    private uint requestId;
    private string path;
    private uint flags;
    private SftpFileAttributes attributes;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.OPEN);
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, this.path);
        c_LU.c_MBB(writer, this.flags);
        this.attributes.c_MBB(writer, this.version);
    }

    public SftpOpenMessage(uint requestId, string path, c_R2 mode, SftpVersionMessage version)
    {
        this.version = version;
        this.requestId = requestId;
        this.path = path;
        // The c_R2 mode is kept as its raw uint value, which is what c_MBB writes and what
        // ToString prints as a number.
        this.flags = (uint)mode;
        this.attributes = new SftpFileAttributes();
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_OPEN (Id:{0}, Path:'{1}', Flags:{2})",
            this.requestId, this.path, this.flags);
    }
}
