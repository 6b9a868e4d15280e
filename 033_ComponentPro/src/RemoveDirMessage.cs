/*
 * Builds an SSH_FXP_RMDIR request naming a directory to delete. The packet is just the type byte,
 * request id and path, with no attribute or flag fields.
 */
using System.Globalization;

internal class RemoveDirMessage : SftpMessage
{
    #region Properties
    private uint _requestId;
    private string _path;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)15);
        Write(writer, _requestId);
        Write(writer, _path);
    }

    #region Constructors

    public RemoveDirMessage(uint requestId, string path)
    {
        _requestId = requestId;
        _path = path;
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_RMDIR, Path: '{0}', Id: {1}", 
            _path, 
            _requestId);
    }
}
