/*
 * Builds an SSH_FXP_OPENDIR request naming a directory path. Write emits the type byte, request id
 * and path in that order, and ToString echoes the path and id.
 */
using System.Globalization;

internal class OpenDirMessage : SftpMessage
{
    #region Properties

    private uint _requestId;
    private string _path;

    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)11);
        Write(writer, _requestId);
        Write(writer, _path);
    }

    #region Constructors

    public OpenDirMessage(uint requestId, string path)
    {
        _requestId = requestId;
        _path = path;
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_OPENDIR, Path: '{0}', Id: {1}", 
            _path, 
            _requestId);
    }
}
