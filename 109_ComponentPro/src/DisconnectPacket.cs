/// <summary>
/// Outgoing disconnect message that writes the numeric reason code, a description and an
/// always-empty language tag, in that order; Ignorable reports false for it.
/// </summary>
internal class DisconnectPacket : SshPacket 
{
    // Fields
    private readonly string languageTag;
    private readonly int reasonCode;
    private readonly string description;

    // Methods
    public DisconnectPacket(DisconnectReason reason, string description) : base(SshMessageType.Disconnect)
    {
        // The enum value is stored as its underlying integer and later written as a 32-bit number.
        this.reasonCode = (int)reason;
        this.description = description;
        this.languageTag = "";
    }

    protected override void WriteFields(SshDataBuffer writer)
    {
        writer.Write(this.reasonCode);
        writer.Write(this.description);
        writer.Write(this.languageTag);
    }

    public int ReasonCode
    {
        get
        {
            return this.reasonCode;
        }
    }

    public string Description
    {
        get
        {
            return this.description;
        }
    }

    public override bool Ignorable
    {
        get
        {
            return false;
        }
    }
}
