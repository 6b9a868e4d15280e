/*
 * Service-accept message holding one service name, either parsed with protocol-error wrapping or
 * built for sending, and written back as that single string.
 */
using System;

internal class ServiceAcceptPacket : SshPacket
{
    // Fields
    private readonly string name;
    public ServiceAcceptPacket(SshDataBuffer reader) : base(SshMessageType.ServiceAccept)
    {
        try
        {
            this.name = reader.ReadString();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public ServiceAcceptPacket(string name) : base(SshMessageType.ServiceAccept)
    {
        this.name = name;
    }

    protected override void WriteFields(SshDataBuffer writer)
    {
        writer.Write(this.name);
    }
    public string ServiceName
    {
        get
        {
            return this.name;
        }
    }
}
