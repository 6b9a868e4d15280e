/*
 * Holds one service name under type f, either parsed or given, and writes it back alone.
 * ClientAuthenticator parses this packet and requires the name to be exactly "ssh-userauth".
 */
using System;



using ComponentPro;


internal class ServiceAcceptPacket : SshPacket
{
    private readonly string serviceName;

    public ServiceAcceptPacket(c_dq reader) : base(c_cr.f)
    {
        try {
            this.serviceName = reader.c_c451aec8();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public ServiceAcceptPacket(string serviceName) : base(c_cr.f)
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
