/*
 * Lists the authentication methods that may continue, followed by a partial success flag, in that
 * order on the wire. ClientAuthenticator reads both to choose its next attempt.
 */
using System;



using ComponentPro;


internal class UserAuthFailurePacket : SshPacket
{
    private bool partialSuccess;

    private string[] authenticationMethods;

    public UserAuthFailurePacket(c_dq reader) : base(c_cr.z)
    {
        try {
            this.authenticationMethods = reader.c_c422aec8();
            this.partialSuccess = reader.c_c30cebec();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public UserAuthFailurePacket(bool partialSuccess, params string[] authenticationMethods) : base(c_cr.z)
    {
        // A null list becomes an empty array, so AuthenticationMethods is not null on this path
        // and the Array.IndexOf checks still work. Calling with no method arguments also yields an
        // empty array through params.
        if (authenticationMethods == null)
        {
            this.authenticationMethods = new string[0];
        }
        else
        {
            this.authenticationMethods = authenticationMethods;
        }

        this.partialSuccess = partialSuccess;
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_d8d233f5(this.authenticationMethods);
        writer.c_759a07c9(this.partialSuccess);
    }

    public bool PartialSuccess
    {
        get {
            return this.partialSuccess;
        }
    }

    public string[] AuthenticationMethods
    {
        get {
            return this.authenticationMethods;
        }
    }
}
