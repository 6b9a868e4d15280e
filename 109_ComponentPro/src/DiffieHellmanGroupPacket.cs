using System;

/// <summary>
/// Diffie-Hellman key exchange group.
/// </summary>
internal class DiffieHellmanGroupPacket : Packet
{
    private readonly byte[] generator;
    private readonly byte[] modulus;

    /// <summary>
    /// Constructs a new DiffieHellmanGroupExchange object from queued data.
    /// </summary>
    /// <param name="data">The data to construct the object from.</param>
    /// <param name="packetCode">The packet type.</param>
    public DiffieHellmanGroupPacket(SshDataBuffer data, SshMessageType packetCode) : base(packetCode)
    {
        try
        {
            // Modulus p comes before generator g; both are multiple-precision numbers.
            modulus = data.ReadMpint();
            generator = data.ReadMpint();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public DiffieHellmanGroupPacket(byte[] modulus, byte[] generator, SshMessageType packetCode) : base(packetCode)
    {
        this.modulus = modulus;
        this.generator = generator;
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.WriteMpint(modulus);
        data.WriteMpint(generator);
    }

    /// <summary>
    /// Gets the generator g for the group.
    /// </summary>
    public byte[] G { get { return generator; } }

    /// <summary>
    /// Gets the modulus p for the group.
    /// </summary>
    public byte[] P { get { return modulus; } }
}
