/*
 * Holds a debug message as a display flag, the message text and a language tag, read and written
 * in that order. Locally built messages always carry an empty language tag. The parsed values stay
 * private because the class exposes no accessors for them.
 */
using System;

/// <summary>
/// Debug message.
/// </summary>
internal class DebugPacket : Packet
{
    private readonly string languageTag;
    private readonly bool alwaysDisplay;
    private readonly string message;

    public DebugPacket(SshDataBuffer data) : base(SshMessageType.Debug)
    {
        try
        {
            alwaysDisplay = data.ReadBoolean();
            message = data.ReadString();
            languageTag = data.ReadString();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public DebugPacket(bool alwaysDisplay, string message) : base(SshMessageType.Debug)
    {
        this.alwaysDisplay = alwaysDisplay;
        this.message = message;
        languageTag = "";
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.Write(alwaysDisplay);
        data.Write(message);
        data.Write(languageTag);
    }
}
