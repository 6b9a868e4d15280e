/*
 * Carries a channel open confirmation as four 32-bit fields in a fixed order: recipient channel,
 * sender channel, initial window size, maximum packet size. The parsing constructor and
 * WritePayload use that same order, so reordering either one breaks the match between what is read
 * and what is written.
 */
using System;

/// <summary>
/// Channel open confirmation.
/// </summary>
internal class ChannelOpenConfirmationPacket : Packet
{
    private uint maximumPacketSize;
    private int recipientChannel;
    private int senderChannel;
    private uint initialWindowSize;

    public ChannelOpenConfirmationPacket(SshDataBuffer data) : base(SshMessageType.ChannelOpenConfirmation)
    {
        try
        {
            // Channel numbers are held as int and the two sizes as uint, matching the Write and
            // WriteUInt32 calls used for each in WritePayload.
            recipientChannel = data.ReadInt32();
            senderChannel = data.ReadInt32();
            initialWindowSize = data.ReadUInt32();
            maximumPacketSize = data.ReadUInt32();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public ChannelOpenConfirmationPacket(int recipient, int sender, uint windowSize) : base(SshMessageType.ChannelOpenConfirmation)
    {
        recipientChannel = recipient;
        senderChannel = sender;
        initialWindowSize = windowSize;
        // Locally built confirmations always advertise a maximum packet size of 65536; only the
        // window size is chosen by the caller.
        maximumPacketSize = 65536;
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.Write(recipientChannel);
        data.Write(senderChannel);
        data.WriteUInt32(initialWindowSize);
        data.WriteUInt32(maximumPacketSize);
    }

    public int RecipientChannel { get { return recipientChannel; } }
    public int SenderChannel { get { return senderChannel; } }
    public uint InitialWindowSize { get { return initialWindowSize; } }
    public uint MaximumPacketSize { get { return maximumPacketSize; } }
}
