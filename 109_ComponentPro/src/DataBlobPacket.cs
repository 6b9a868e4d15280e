using System;

/// <summary>
/// Packet carrying a binary string ahead of the base packet data.
/// </summary>
internal class DataBlobPacket : KexValuePacket
{
    private byte[] blob;


    public DataBlobPacket(SshDataBuffer data) : base(data, SshMessageType.KexDhInit)
    {
    }

    /// <summary>
    /// The blob precedes the base data on the wire, so it is read before the base parse and written
    /// before the base payload.
    /// </summary>
    protected override void ReadPayload(SshDataBuffer data)
    {
        try
        {
            blob = data.ReadBinary();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
        // Runs outside the try, so base parse errors are not wrapped here.
        base.ReadPayload(data);
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.WriteBinary(blob);
        base.WritePayload(data);
    }

    /// <summary>
    /// Gets the data stored in this packet.
    /// </summary>
    public byte[] Blob { get { return blob; } }
}
