/*
 * Builds an SSH_FXP_REMOVE request that deletes the file at path. c_MBB writes the type byte, then
 * the request id, then the path.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpRemoveMessage : c_LU
{
    private uint requestId;
    private string path;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.REMOVE);
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, this.path);
    }

    public SftpRemoveMessage(uint requestId, string path)
    {
        this.requestId = requestId;
        this.path = path;
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_REMOVE (Id:{0}, Path:'{1}')", this.requestId, this.path);
    }
}
