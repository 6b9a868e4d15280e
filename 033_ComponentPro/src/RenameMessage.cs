/*
 * Builds an SSH_FXP_RENAME request from an old path and a new path.
 */
using System.Globalization;

internal class RenameMessage : SftpMessage
{
    #region Properties
    private uint _requestId;
    private string _newPath;
    private string _oldPath;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)18);
        Write(writer, _requestId);
        // The old path must precede the new one on the wire, whatever order the fields are
        // declared in; swapping these two writes would rename in the opposite direction.
        Write(writer, _oldPath);
        Write(writer, _newPath);
    }

    #region Constructors

    public RenameMessage(uint requestId, string oldPath, string newPath)
    {
        _requestId = requestId;
        _oldPath = oldPath;
        _newPath = newPath;
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_RENAME, Old Path: '{0}', New Path: '{1}', Id: {2}", 
            _oldPath,
            _newPath, 
            _requestId);
    }
}
