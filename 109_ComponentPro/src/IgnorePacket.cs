using System;

/// <summary>
/// A packet of type MessageCode.Ignore.
/// </summary>
internal class IgnorePacket : Packet
{
    private readonly byte[] data;
    /// <summary>
    /// Constructs a new Ignore object from queued data.
    /// </summary>
    /// <param name="source">The data to construct the object from.</param>
    public IgnorePacket(SshDataBuffer source) : base(SshMessageType.Ignore)
    {
        try
        {
            data = source.ReadBinary();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public IgnorePacket(byte[] bytes) : base(SshMessageType.Ignore)
    {
        data = bytes;
    }

    public IgnorePacket(string text) : base(SshMessageType.Ignore)
    {
        data = System.Text.Encoding.UTF8.GetBytes(text);
    }

    protected override void WritePayload(SshDataBuffer target)
    {
        // A null payload writes a 32-bit zero, which on the wire equals an empty byte string.
        if (data != null)
        {
            target.WriteBinary(data);
        }
        else
        {
            target.Write(0);
        }
    }
}
