/*
 * Builds an SSH_FXP_RENAME request: c_MBB writes the type and the request id, then the old path
 * and the new path.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpRenameMessage : c_LU
{
    private uint requestId;
    private string newPath;
    private string oldPath;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.RENAME);
        c_LU.c_MBB(writer, this.requestId);
        // The old path must come before the new path, because the two are parsed by position. The
        // fields are declared in the other order, which does not affect the wire.
        c_LU.c_MBB(writer, this.oldPath);
        c_LU.c_MBB(writer, this.newPath);
    }

    public SftpRenameMessage(uint requestId, string oldPath, string newPath)
    {
        this.requestId = requestId;
        this.oldPath = oldPath;
        this.newPath = newPath;
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_RENAME (Id:{0}, OldPath:'{1}', NewPath:'{2}')", this.requestId, this.oldPath, this.newPath);
    }
}
