/*
 * Parses an SSH_FXP_NAME reply into SftpFileInfo entries. After the type check it reads the
 * request id and an entry count. It then builds that many SftpFileInfo objects from the same
 * reader, and each one consumes its own bytes before the next starts.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using ComponentPro.Net;

internal class SftpNameMessage : c_LU
{
    private uint requestId;
    private SftpFileInfo[] files;

    /// <summary>
    /// client, path, version and flag are not used here directly; each is passed unchanged to every
    /// SftpFileInfo.
    /// </summary>
    public SftpNameMessage(Sftp client, string path,
        byte[] buffer, int offset, int count, Encoding encoding, int version, bool flag)
    {
        c_OW reader = new c_OW(buffer, offset, count, encoding);
        byte messageType = reader.c_Q7A();

        if (messageType != (byte)SSH_FXP.NAME)
        {
            throw new InvalidOperationException("Invalid message.");
        }

        this.requestId = reader.c_B5D();

        uint fileCount = reader.c_B5D();

        ArrayList list = new ArrayList();
        for (int i = 0; i < fileCount; i++)
        {
            SftpFileInfo file = new SftpFileInfo(
                client, path, reader, version, flag);
            list.Add(file);
        }
        // A count of zero yields an empty array, and ToString then reports "0 items".
        this.files = (SftpFileInfo[])list.ToArray(typeof(SftpFileInfo));
    }

    public uint RequestId
    {
        get
        {
            return this.requestId;
        }
    }

    public SftpFileInfo[] Files
    {
        get
        {
            return this.files;
        }
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_NAME (Id:{0}, List:{1} item{2})",
            this.requestId, this.files.Length, (this.files.Length == 1 ? "" : "s"));
    }
}
