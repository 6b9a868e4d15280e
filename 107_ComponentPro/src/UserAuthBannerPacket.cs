/*
 * Carries a banner message. Parsing discards the string after the message, and writing puts an
 * empty string in that slot, so the layout keeps two strings. ClientAuthenticator passes Message
 * on to the session.
 */
using System;



using ComponentPro;


internal class UserAuthBannerPacket : SshPacket
{
    private string message;

    public UserAuthBannerPacket(c_dq reader) : base(c_cr.bb)
    {
        try {
            this.message = reader.c_c451aec8();
            reader.c_c451aec8();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public UserAuthBannerPacket(string message) : base(c_cr.bb)
    {
        this.message = message;
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_759a07c9(this.message);
        writer.c_759a07c9("");
    }

    public string Message
    {
        get {
            return this.message;
        }
    }
}
