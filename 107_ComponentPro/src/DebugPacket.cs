/*
 * Carries a debug message with a display flag and a language tag, read and written in flag,
 * message, language order. Packets built locally use an empty language tag.
 */
using System;



using ComponentPro;


internal class DebugPacket : SshPacket
{
    private readonly string language;

    private readonly bool alwaysDisplay;

    private readonly string message;

    public DebugPacket(c_dq reader) : base(c_cr.d)
    {
        try {
            this.alwaysDisplay = reader.c_c30cebec();
            this.message = reader.c_c451aec8();
            this.language = reader.c_c451aec8();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public DebugPacket(bool alwaysDisplay, string message) : base(c_cr.d)
    {
        this.alwaysDisplay = alwaysDisplay;
        this.message = message;
        // The empty string keeps the language slot present, so the written layout matches what the
        // reader constructor consumes.
        this.language = "";
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_759a07c9(this.alwaysDisplay);
        writer.c_759a07c9(this.message);
        writer.c_759a07c9(this.language);
    }
}
