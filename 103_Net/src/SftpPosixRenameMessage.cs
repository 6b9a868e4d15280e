/*
 * Builds a rename request sent as SSH_FXP_EXTENDED. After the type and request id it writes the
 * extension name held in ExtensionName, then the old path and the new path.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpPosixRenameMessage : c_LU
{
    public const string ExtensionName = "posix-rename@openssh.com";
    private uint requestId;
    private string newPath;
    private string oldPath;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.EXTENDED);
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, ExtensionName); // Extended request name.
        // The old path precedes the new path on the wire, although the fields are declared the
        // other way round.
        c_LU.c_MBB(writer, this.oldPath);
        c_LU.c_MBB(writer, this.newPath);
    }

    public SftpPosixRenameMessage(uint requestId, string oldPath, string newPath)
    {
        this.requestId = requestId;
        this.oldPath = oldPath;
        this.newPath = newPath;
    }

    /// <summary>
    /// ToString names the packet by its extended type and also shows ExtensionName, so log lines
    /// tell this apart from SftpRenameMessage.
    /// </summary>
    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_EXTENDED (Id:{0}, Ext:'{1}', OldPath:'{2}', NewPath:'{3}')",
            this.requestId, ExtensionName, this.oldPath, this.newPath);
    }
}
