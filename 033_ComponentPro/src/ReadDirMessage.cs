/*
 * Builds an SSH_FXP_READDIR request carrying only a request id and a directory handle, written
 * after the type byte in that order. ToString prints the handle in hex for logs.
 */
using System.Globalization;
using ComponentPro.Net;

internal class ReadDirMessage : SftpMessage
{
    #region Properties
    private readonly uint _requestId;
    private readonly byte[] _handle;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)12);
        Write(writer, _requestId);
        Write(writer, _handle, false);
    }

    #region Constructors
    public ReadDirMessage(uint requestId, byte[] handle)
    {
        _requestId = requestId;
        _handle = handle;
    }
    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_READDIR, Handle: 0x{0}, Id: {1}",
            ToString(_handle), 
            _requestId);
    }
}
