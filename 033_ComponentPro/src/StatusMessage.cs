/*
 * Parses the server's SSH_FXP_STATUS reply into a request id, a status code and an optional text
 * message.
 */
using System;
using System.Text;
using System.Globalization;

internal class StatusMessage : SftpMessage
{
    #region Properties
    private readonly uint _requestId;
    public uint RequestId
    {
        get { return _requestId; }
    }

    private readonly uint _code;
    public uint Code
    {
        get { return _code; }
    }

    private readonly string _message;
    public string Message
    {
        get { return _message; }
    }
    #endregion

    public StatusMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
        PacketReader c = new PacketReader(buffer, offset, count, encoding);
        byte messageType = c.ReadByte();
        if (messageType != 101)
            throw new InvalidOperationException("Invalid message.");

        _requestId = c.ReadUInt32();
        _code = c.ReadUInt32();

        // The message string is read only if bytes remain after the code; a reply that ends there
        // gets an empty string instead. Anything after the message string is left unread.
        bool typeOnlyResult = c.Remaining > 0;
        if (typeOnlyResult)
        {
            _message = c.ReadString();
        }
        else
        {
            _message = "";
        }
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_STATUS, Code:{0}, Message: '{1}', Id: {2}", 
            _code,
            _message, 
            _requestId);
    }
}
