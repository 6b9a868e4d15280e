/*
 * Builds an SSH_FXP_REMOVE request naming a file path. It carries only the type byte, request id
 * and path, and ToString repeats the path and id for logs.
 */
using System.Globalization;

internal class RemoveMessage : SftpMessage
{
    #region Properties
    private uint _requestId;
    private string _path;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)13);
        Write(writer, _requestId);
        Write(writer, _path);
    }

    #region Constructors
    public RemoveMessage(uint requestId, string path)
    {
        _requestId = requestId;
        _path = path;
    }
    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_REMOVE, Path: '{0}', Id: {1}", 
            _path, 
            _requestId);
    }
}
