using System;

/// <summary>
/// Diffie-Hellman group exchange request.
/// </summary>
internal class DhGroupExchangeRequestPacket : Packet
{
    private readonly int maximumSize;
    private readonly int minimumSize;
    private readonly int preferredSize;

    /// <summary>
    /// Constructs a new request that only carries the preferred group size.
    /// </summary>
    public DhGroupExchangeRequestPacket(int preferred) : base(SshMessageType.KexDhInit)
    {
        preferredSize = preferred;
        // The legacy request carries only the preferred size, so the bounds are derived. Example:
        // preferred 1024 gives 512..2048; preferred 4096 gives 512..4096; preferred 256 gives
        // 256..2048.
        minimumSize = Math.Min(512, preferredSize);
        maximumSize = Math.Max(2048, preferredSize);
    }

    /// <summary>
    /// Constructs a new request object from queued data.
    /// </summary>
    /// <param name="data">The data to construct the object from.</param>
    /// <param name="packetTypeParameter">The packet type.</param>
    public DhGroupExchangeRequestPacket(SshDataBuffer data, SshMessageType packetTypeParameter) : base(packetTypeParameter)
    {
        try
        {
            // Type SshMessageType.KexDhInit is the old single-value form; any other type reads minimum, preferred
            // and maximum in that order.
            if (PacketType == SshMessageType.KexDhInit)
            {
                preferredSize = data.ReadInt32();
                minimumSize = Math.Min(512, preferredSize);
                maximumSize = Math.Max(2048, preferredSize);
            }
            else
            {
                minimumSize = data.ReadInt32();
                preferredSize = data.ReadInt32();
                maximumSize = data.ReadInt32();
            }
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        // The old form writes only the preferred size; the derived bounds stay local and must not
        // go on the wire.
        if (PacketType != SshMessageType.KexDhInit)
        {
            data.Write(minimumSize);
        }
        data.Write(preferredSize);
        if (PacketType != SshMessageType.KexDhInit)
        {
            data.Write(maximumSize);
        }
    }

    public bool IsOldRequest { get { return PacketType == SshMessageType.KexDhInit; } }


    public int MinimumSize { get { return minimumSize; } }

    public int MaximumSize { get { return maximumSize; } }

    public int PreferredSize { get { return preferredSize; } }
}
