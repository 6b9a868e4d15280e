/*
 * Holds the four fields of a channel open confirmation. The reader constructor fills them in wire
 * order: recipient, sender, window, then maximum size. Any read failure is rethrown as a c_cu,
 * with the original exception as its cause, so callers deal with one error type. The local
 * constructor takes the first three values, and WritePayload emits all four in the order the
 * reader expects.
 */
using System;



using ComponentPro;


internal class ChannelOpenConfirmationPacket : SshPacket
{
    private uint maximumPacketSize;

    private int recipientChannel;

    private int senderChannel;

    private uint initialWindowSize;

    public ChannelOpenConfirmationPacket(c_dq reader) : base(c_cr.bk)
    {
        try {
            this.recipientChannel = reader.c_fe98c5a6();
            this.senderChannel = reader.c_fe98c5a6();
            this.initialWindowSize = reader.c_69beebce();
            this.maximumPacketSize = reader.c_69beebce();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public ChannelOpenConfirmationPacket(int recipientChannel, int senderChannel, uint initialWindowSize) : base(c_cr.bk)
    {
        this.recipientChannel = recipientChannel;
        this.senderChannel = senderChannel;
        this.initialWindowSize = initialWindowSize;
        // Confirmations built locally always advertise 65536; no parameter changes it.
        this.maximumPacketSize = 65536;
    }

    protected override void WritePayload(c_dq writer)
    {
        // This order must match the reader constructor exactly, or a parsed copy would get its
        // fields swapped.
        writer.c_759a07c9(this.recipientChannel);
        writer.c_759a07c9(this.senderChannel);
        writer.c_25a5bb06(this.initialWindowSize);
        writer.c_25a5bb06(this.maximumPacketSize);
    }

    public int RecipientChannel
    {
        get {
            return this.recipientChannel;
        }
    }

    public int SenderChannel
    {
        get {
            return this.senderChannel;
        }
    }

    public uint InitialWindowSize
    {
        get {
            return this.initialWindowSize;
        }
    }

    public uint MaximumPacketSize
    {
        get {
            return this.maximumPacketSize;
        }
    }
}
