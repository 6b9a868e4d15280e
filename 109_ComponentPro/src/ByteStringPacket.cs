using System;

/// <summary>
/// Packet carrying a single byte string.
/// </summary>
internal class ByteStringPacket : Packet
{
    private byte[] bytes;

    /// <summary>
    /// Constructs a new packet from queued data.
    /// </summary>
    /// <param name="data">The data to construct the object from.</param>
    public ByteStringPacket(SshDataBuffer data) : base(SshMessageType.KexDhGexReply)
    {
        try
        {
            // Reads one length-prefixed byte string; a parse failure becomes a protocol error.
            bytes = data.ReadBinary();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    /// <summary>
    /// Constructs a new packet holding the given bytes.
    /// </summary>
    /// <param name="value">The bytes to send.</param>
    public ByteStringPacket(byte[] value) : base(SshMessageType.KexDhGexReply)
    {
        // Holds the caller's array without copying, so later changes to it show in the payload.
        bytes = value;
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.WriteBinary(bytes);
    }

    public byte[] Bytes { get { return bytes; } }
}
