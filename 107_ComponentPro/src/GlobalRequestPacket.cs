/*
 * Parses a global request: its name, whether a reply is wanted, and the remaining data read by
 * c_2ccbfb2. WritePayload writes the three fields back in the same order. Of the three, only
 * WantReply is exposed to callers.
 */
using System;



using ComponentPro;


internal class GlobalRequestPacket : SshPacket
{
    private string requestName;

    private bool wantReply;

    private byte[] data;

    public GlobalRequestPacket(c_dq reader) : base(c_cr.bg)
    {
        try {
            this.requestName = reader.c_c451aec8();
            this.wantReply = reader.c_c30cebec();
            this.data = reader.c_2ccbfb2();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_759a07c9(this.requestName);
        writer.c_759a07c9(this.wantReply);
        writer.c_759a07c9(this.data);
    }

    public bool WantReply
    {
        get {
            return this.wantReply;
        }
    }
}
