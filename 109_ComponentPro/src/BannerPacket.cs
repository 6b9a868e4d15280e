/*
 * Holds an authentication banner text that travels as two strings: the message, then a second
 * string that this class writes as empty and discards on reading. Any read failure is rethrown as
 * a protocol-error key exchange exception.
 */
using System;

/// <summary>
/// User authentication banner.
/// </summary>
internal class BannerPacket : Packet
{
    private string message;
    public BannerPacket(SshDataBuffer data) : base(SshMessageType.UserAuthBanner)
    {
        try
        {
            message = data.ReadString();
            data.ReadString();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public BannerPacket(string text) : base(SshMessageType.UserAuthBanner)
    {
        message = text;
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.Write(message);
        data.Write("");
    }

    public string Message { get { return message; } }
}
