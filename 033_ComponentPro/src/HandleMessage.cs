/*
 * Parses the server's SSH_FXP_HANDLE reply into its request id and the opaque handle bytes that
 * the handle-based requests in this set take as input.
 */
using System;
using System.Text;
using System.Globalization;

internal class HandleMessage : SftpMessage
{
    #region Properties

    private uint _requestId;
    public uint RequestId
    {
        get { return _requestId; }
    }

    private byte[] _handle;
    public byte[] Handle
    {
        get { return _handle; }
    }
    #endregion

    public HandleMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
        PacketReader c = new PacketReader(buffer, offset, count, encoding);
        byte messageType = c.ReadByte();
        // Any other type byte means the buffer holds a different reply, so the constructor throws
        // before reading the id or the handle.
        if (messageType != 102)
            throw new InvalidOperationException("Invalid message.");

        _requestId = c.ReadUInt32();
        _handle = c.ReadBinary();
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_HANDLE, Handle: 0x{0}, Id: {1}", 
            ToString(_handle), 
            _requestId);
    }
}
