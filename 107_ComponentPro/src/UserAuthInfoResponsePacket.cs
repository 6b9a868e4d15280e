/*
 * Holds a list of responses, written as an unsigned count followed by each string. The protected
 * constructor leaves responses null for subclasses that write their own payload, as
 * PasswordInfoResponsePacket does.
 */
using System;
using System.Collections.Generic;



using ComponentPro;

using ComponentPro.Net;


internal class UserAuthInfoResponsePacket : SshPacket
{
    private string[] responses;

    protected UserAuthInfoResponsePacket() : base(c_cr.bf)
    {
    }

    public UserAuthInfoResponsePacket(c_dq reader) : base(c_cr.bf)
    {
        try {
            // A negative or zero count skips the loop and yields an empty array.
            int count = reader.c_fe98c5a6();
            // The count is read from the wire; the list grows only as strings are actually read.
            List<string> list = new List<string>();
            for (int index = 0; index < count; index++)
            {
                list.Add(reader.c_c451aec8());
            }
            this.responses = list.ToArray();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public UserAuthInfoResponsePacket(params string[] responses) : base(c_cr.bf)
    {
        this.responses = responses;
    }

    protected override void WritePayload(c_dq writer)
    {
        // The count is cast to uint. An empty array writes 0 and no strings, which is the reply
        // ClientAuthenticator sends for a request with no prompts.
        writer.c_25a5bb06((uint)this.responses.Length);
        for (int index = 0; index < this.responses.Length; index++)
        {
            writer.c_759a07c9(this.responses[index]);
        }
    }

    public string[] Responses
    {
        get {
            return this.responses;
        }
    }
}
