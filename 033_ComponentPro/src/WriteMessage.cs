/*
 * Builds an SSH_FXP_WRITE request that sends a slice of a caller's buffer to an offset within an
 * open handle.
 */
using System.Globalization;

internal class WriteMessage : SftpMessage
{
    #region Properties
    private uint _requestId;

    private byte[] _handle;

    private long _offset;

    private byte[] _data;

    private int _dataOffset;

    private int _dataCount;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)6);
        Write(writer, _requestId);
        Write(writer, _handle, false);
        Write(writer, _offset);
        // Only the dataCount bytes starting at dataOffset are written. The constructor keeps a
        // reference to the caller's array rather than a copy, so that region must stay unchanged
        // until Write has run.
        Write(writer, _data, _dataOffset, _dataCount, false);
    }

    #region Constructors

    public WriteMessage(uint requestId, byte[] handle,
        long offset,
        byte[] buffer, int dataOffset, int dataCount)
    {
        _requestId = requestId;
        _handle = handle;
        _offset = offset;
        _data = buffer;
        _dataOffset = dataOffset;
        _dataCount = dataCount;
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_WRITE, Handle: 0x{0}, Offset: {1}, Count: {2} byte{3}, Id: {4}", 
            ToString(_handle), 
            _offset,
            _dataCount, 
            (_dataCount == 1 ? "" : "s"), 
            _requestId);
    }
}
