/*
 * Builds the client request that releases a server handle. Write emits the SSH_FXP_CLOSE type
 * byte, then the request id, then the handle bytes. ToString renders the handle in hex and the id
 * in decimal for logging.
 */
using System.Globalization;

internal class CloseMessage : SftpMessage
{
    #region Properties
    private uint _requestId;
    private byte[] _handle;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)4);
        Write(writer, _requestId);
        Write(writer, _handle, false);
    }

    #region Constructors
    public CloseMessage(uint requestId, byte[] handle)
    {
        _requestId = requestId;
        _handle = handle;
    }
    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_CLOSE, Handle: 0x{0}, Id: {1}", 
            ToString(_handle), 
            _requestId);
    }
}
