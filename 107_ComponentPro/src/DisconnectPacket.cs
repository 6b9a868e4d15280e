/*
 * Builds an outgoing disconnect message from a c_cs reason, written as its integer value, plus a
 * description and an empty language tag.
 */
using ComponentPro;


internal class DisconnectPacket : SshPacket
{
    private readonly string language;

    private readonly int reasonCode;

    private readonly string description;

    public DisconnectPacket(c_cs reason, string description) : base(c_cr.a)
    {
        this.reasonCode = (int)reason;
        this.description = description;
        this.language = "";
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_759a07c9(this.reasonCode);
        writer.c_759a07c9(this.description);
        writer.c_759a07c9(this.language);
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

    /// <summary>
    /// Overrides the base's true, so this packet is never treated as ignorable.
    /// </summary>
    public override bool Ignorable
    {
        get {
            return false;
        }
    }
}
