/*
 * GSS error message, parsed from the peer or built for sending; both directions use the layout
 * major code, minor code, message, then a second string.
 */
using System;

internal class KexGssErrorPacket : SshPacket 
{
    private int majorCode;
    private int minorCode;
    private string message;

    public KexGssErrorPacket(SshDataBuffer reader) : base(SshMessageType.KexGssError)
    {
        try
        {
            this.majorCode = reader.ReadInt32();
            this.minorCode = reader.ReadInt32();
            this.message = reader.ReadString();
            // The trailing string is read and discarded.
            reader.ReadString();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public KexGssErrorPacket(int majorCode, int minorCode, string message) : base(SshMessageType.KexGssError)
    {
        this.majorCode = majorCode;
        this.minorCode = minorCode;
        this.message = message;
    }

    public override string ToString()
    {
        // Trailing spaces and periods are trimmed before the codes are appended; for example,
        // message "Failed. " with codes 1 and 2 gives "Failed(1.2).".
        string str = this.message.TrimEnd(new char[] { ' ', '.' });
        object obj2 = str;
        return (obj2 + "(" + this.majorCode + "." + this.minorCode + ").");
    }

    protected override void WriteFields(SshDataBuffer writer)
    {
        writer.Write(this.majorCode);
        writer.Write(this.minorCode);
        writer.Write(this.message);
        // An empty string fills the trailing slot.
        writer.Write("");
    }

    public int MajorCode
    {
        get
        {
            return this.majorCode;
        }
    }

    public int MinorCode
    {
        get
        {
            return this.minorCode;
        }
    }

    public string Message
    {
        get
        {
            return this.message;
        }
    }
}
