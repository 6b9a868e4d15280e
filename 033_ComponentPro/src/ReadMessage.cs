/*
 * Builds an SSH_FXP_READ request for up to a given number of bytes, starting at a file offset
 * within an open handle.
 */
using System.Globalization;
using ComponentPro.Net;

internal class ReadMessage : SftpMessage
{
    #region Properties
    private uint _requestId;

    private byte[] _handle;

    private long _offset;

    private uint _length;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)5);
        Write(writer, _requestId);
        Write(writer, _handle, false);
        // The offset goes through the long overload as a 64-bit position; the length that follows
        // is the uint conversion of the int given to the constructor.
        Write(writer, _offset);
        Write(writer, _length);
    }

    #region Constructors

    public ReadMessage(uint requestId, byte[] handle, 
        long offset,
        int length)
    {
        _requestId = requestId;
        _handle = handle;
        _offset = offset;
        _length = (uint)length;
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_READ, Handle: 0x{0}, Offset: {1}, Len: {2}, Id: {3}", 
            ToString(_handle), 
            _offset,
            _length, 
            _requestId);
    }
}
