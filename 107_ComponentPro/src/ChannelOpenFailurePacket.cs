/*
 * Represents a refusal to open a channel, with the channel number, a numeric reason and a text
 * description. When parsing, the string after the description is read and discarded. When writing,
 * an empty string fills that slot, so both directions keep four fields.
 */
using System;



using ComponentPro;


internal class ChannelOpenFailurePacket : SshPacket
{
    private int recipientChannel;

    private int reasonCode;

    private string description;

    public ChannelOpenFailurePacket(c_dq reader) : base(c_cr.o)
    {
        try {
            this.recipientChannel = reader.c_fe98c5a6();
            this.reasonCode = reader.c_fe98c5a6();
            this.description = reader.c_c451aec8();
            // This string is read only to move past it; its value is not kept.
            reader.c_c451aec8();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public ChannelOpenFailurePacket(int recipientChannel, int reasonCode, string description) : base(c_cr.o)
    {
        this.recipientChannel = recipientChannel;
        this.reasonCode = reasonCode;
        this.description = description;
    }

    public override string ToString()
    {
        // Example: description "Connect failed. " with channel 3 and reason 2 becomes "Connect
        // failed(3.2).". Trimming trailing spaces and dots avoids a doubled period before the
        // suffix.
        string message = this.description.TrimEnd(' ', '.');
        return message + "(" + this.recipientChannel + "." + this.reasonCode + ").";
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_759a07c9(this.recipientChannel);
        writer.c_759a07c9(this.reasonCode);
        writer.c_759a07c9(this.description);
        // Fills the slot that the reader constructor skips.
        writer.c_759a07c9("");
    }

    public int RecipientChannel
    {
        get {
            return this.recipientChannel;
        }
    }

    public int ReasonCode
    {
        get {
            return this.reasonCode;
        }
    }

    public string Description
    {
        get {
            return this.description;
        }
    }
}
