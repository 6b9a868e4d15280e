/*
 * Carries one unsigned 32-bit sequence number, which is read and written as the whole payload. A
 * read failure is rethrown as a protocol-error key exchange exception, as in the other packet
 * classes.
 */
using System;

/// <summary>
/// Unimplemented message packet carrying a packet sequence number.
/// </summary>
internal class UnimplementedPacket : Packet
{
    private readonly uint sequenceNumber;
    public UnimplementedPacket(SshDataBuffer data) : base(SshMessageType.Unimplemented)
    {
        try
        {
            sequenceNumber = data.ReadUInt32();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public UnimplementedPacket(uint number) : base(SshMessageType.Unimplemented)
    {
        sequenceNumber = number;
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.WriteUInt32(sequenceNumber);
    }

    public uint SequenceNumber { get { return sequenceNumber; } }
}
