using System;

/// <summary>
/// Packet carrying a single binary string.
/// </summary>
internal class BinaryValuePacket : Packet
{
    private readonly byte[] value;

    /// <summary>
    /// Constructs a new packet holding the given bytes.
    /// </summary>
    /// <param name="bytes">The bytes to send.</param>
    public BinaryValuePacket(byte[] bytes) : base(SshMessageType.KexDhReply)
    {
        // The array is kept by reference, not copied.
        value = bytes;
    }

    /// <summary>
    /// Constructs a new packet from queued data.
    /// </summary>
    /// <param name="data">The data to construct the object from.</param>
    public BinaryValuePacket(SshDataBuffer data) : base(SshMessageType.KexDhReply)
    {
        try
        {
            // Reads a length-prefixed byte string.
            value = data.ReadBinary();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.WriteBinary(value);
    }

    /// <summary>
    /// Gets the bytes stored in this packet.
    /// </summary>
    public byte[] Value { get { return value; } }
}
