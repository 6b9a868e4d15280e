/*
 * Builds an SSH_FXP_MKDIR request: the type, request id and path, then attributes encoded through
 * SftpFileAttributes.c_MBB with the stored version object.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpMkDirMessage : c_LU
{
    private SftpVersionMessage version;
    private uint requestId;
    private string path;
    private SftpFileAttributes attributes;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.MKDIR);
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, this.path);
        this.attributes.c_MBB(writer, this.version);
    }

    public SftpMkDirMessage(uint requestId, string path, SftpVersionMessage version)
    {
        this.version = version;
        this.requestId = requestId;
        this.path = path;
        // No attributes come from the caller; a freshly constructed SftpFileAttributes is always
        // sent, with whatever defaults it has.
        this.attributes = new SftpFileAttributes();
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_MKDIR (Id:{0}, Path:'{1}')", this.requestId, this.path);
    }
}
