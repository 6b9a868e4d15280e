/*
 * Builds an SSH_FXP_REALPATH request asking the server to resolve a path. Write emits the type
 * byte, request id and path, and ToString echoes the path and id.
 */
using System.Globalization;

internal class RealPathMessage : SftpMessage
{
    #region Properties
    private readonly uint _requestId;
    private readonly string _path;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)16);
        Write(writer, _requestId);
        Write(writer, _path);
    }

    #region Constructors

    public RealPathMessage(uint requestId, string path)
    {
        _requestId = requestId;
        _path = path;
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_REALPATH, Path: '{0}', Id: {1}", 
            _path, 
            _requestId);
    }
}
