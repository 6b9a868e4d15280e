/*
 * Holds the server's SSH_FXP_DATA reply. It is either parsed from a packet buffer or built from
 * just an id and an expected length, with no payload.
 */
using System;
using System.Globalization;
using System.Text;

internal class DataMessage : SftpMessage
{
    #region Properties

    private uint _requestId;
    public uint RequestId
    {
        get { return _requestId; }
    }

    private byte[] _data;
    public byte[] Data
    {
        get { return _data; }
    }

    private int _length;
    public int Length
    {
        get { return _length; }
    }
    #endregion

    /// <summary>
    /// This constructor leaves Data null, so only RequestId and Length carry meaning for such an
    /// instance.
    /// </summary>
    public DataMessage(uint requestId, int length)
    {
        _requestId = requestId;
        _length = length;
    }

    /// <summary>
    /// Parses buffer from offset for count bytes: it checks the type byte, then reads the id and
    /// the binary payload. Length is taken from the bytes actually read, so it can be smaller than
    /// what the matching read request asked for.
    /// </summary>
    public DataMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
        PacketReader c = new PacketReader(buffer, offset, count, encoding);
        byte messageType = c.ReadByte();
        if (messageType != 103)
            throw new InvalidOperationException("Invalid message.");

        _requestId = c.ReadUInt32();
        _data = c.ReadBinary();
        _length = _data.Length;
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_DATA, {0} byte{1}, Id: {2}", 
            _length,
            (_length == 1 ? "" : "s"), 
            _requestId);
    }
}
