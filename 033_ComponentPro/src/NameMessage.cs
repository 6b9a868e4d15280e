/*
 * Parses the server's SSH_FXP_NAME reply into a request id and an array of SftpFileInfo entries,
 * one for each item the packet announces.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using ComponentPro.IO;
using ComponentPro.Net;

internal class NameMessage : SftpMessage
{
    #region Properties
    private readonly uint _requestId;
    public uint RequestId
    {
        get { return _requestId; }
    }

    private readonly SftpFileInfo[] _files;
    public SftpFileInfo[] Files
    {
        get { return _files; }
    }
    #endregion

    /// <summary>
    /// fileSystem, path, version and extendedInfo are not used here but are passed to every
    /// SftpFileInfo. Each entry reads its own fields from the shared reader, so entries are parsed
    /// strictly in order, each starting where the previous one stopped.
    /// </summary>
    public NameMessage(FileSystem fileSystem, string path, byte[] buffer, int offset, int count, Encoding encoding, int version, bool extendedInfo)
    {
        PacketReader c = new PacketReader(buffer, offset, count, encoding);
        byte messageType = c.ReadByte();
        if (messageType != 104)
            throw new InvalidOperationException("Invalid message.");

        _requestId = c.ReadUInt32();
        uint itemCount = c.ReadUInt32();
        ArrayList list = new ArrayList();
        for (int i = 0; i < itemCount; i++)
        {
            SftpFileInfo file = new SftpFileInfo(fileSystem, path, c, version, extendedInfo);
            list.Add(file);
        }

        // An item count of zero gives an empty array rather than null, so ToString can read
        // Files.Length.
        _files = (SftpFileInfo[])list.ToArray(typeof(SftpFileInfo));
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_NAME, {0} item{1}, Id: {2}", 
            _files.Length,
            (_files.Length == 1 ? "" : "s"),
            _requestId);
    }
}
