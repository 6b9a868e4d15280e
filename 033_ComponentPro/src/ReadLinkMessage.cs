/*
 * Builds an SSH_FXP_READLINK request for one path. Write emits the type byte, request id and path,
 * and both fields are readonly, so an instance describes exactly one request.
 */
using System.Globalization;

internal class ReadLinkMessage : SftpMessage
{
    #region Properties
    private readonly uint _requestId;
    private readonly string _path;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)19);
        Write(writer, _requestId);
        Write(writer, _path);
    }

    #region Constructors
    public ReadLinkMessage(uint requestId, string path)
    {
        _requestId = requestId;
        _path = path;
    }
    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_READLINK, Path: '{0}', Id: {1}", 
            _path, 
            _requestId);
    }
}
