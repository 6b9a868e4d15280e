/*
 * Builds either SSH_FXP_STAT or SSH_FXP_LSTAT for a path, chosen by followSymlinks. STAT follows a
 * final symbolic link, while LSTAT reports on the link itself. A flags word follows the type,
 * request id and path only above protocol version 3.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpStatMessage : c_LU
{
    private int version;
    private bool followSymlinks;
    private uint requestId;
    private string path;
    private c_Q1 flags;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer,
            (byte)(this.followSymlinks ? SSH_FXP.STAT : SSH_FXP.LSTAT));
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, this.path);
        // With version 3 nothing follows the path; with version 5 the flags value is written as a
        // uint.
        if (this.version > 3)
        {
            c_LU.c_MBB(writer, (uint)this.flags);
        }
    }

    public SftpStatMessage(uint requestId, string path, bool followSymlinks, c_Q1 flags, int version)
    {
        this.version = version;
        this.requestId = requestId;
        this.path = path;
        this.followSymlinks = followSymlinks;
        this.flags = flags;
    }

    public override string ToString()
    {
        if (this.followSymlinks)
        {
            return String.Format(CultureInfo.InvariantCulture,
                "SSH_FXP_STAT (Id:{0}, Path:'{1}')", this.requestId, this.path);
        }
        else
        {
            return String.Format(CultureInfo.InvariantCulture,
                "SSH_FXP_LSTAT (Id:{0}, Path:'{1}')", this.requestId, this.path);
        }
    }
}
