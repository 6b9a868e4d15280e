/*
 * Holds one service name under type e, either parsed or given, and writes it back alone.
 * ClientAuthenticator sends one naming "ssh-userauth" to begin authentication.
 */
using System;



using ComponentPro;


internal class ServiceRequestPacket : SshPacket
{
    private readonly string serviceName;

    public ServiceRequestPacket(c_dq reader) : base(c_cr.e)
    {
        try {
            this.serviceName = reader.c_c451aec8();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public ServiceRequestPacket(string serviceName) : base(c_cr.e)
    {
        this.serviceName = serviceName;
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_759a07c9(this.serviceName);
    }

    public string ServiceName
    {
        get {
            return this.serviceName;
        }
    }
}
