using System;

/// <summary>
/// Generic service request packet.
/// </summary>
internal class ServiceRequestPacket : Packet
{
    private readonly string serviceName;


    /// <summary>
    /// Constructs a new ServiceRequest object from queued data.
    /// </summary>
    /// <param name="data">The data to construct the object from.</param>
    public ServiceRequestPacket(SshDataBuffer data) : base(SshMessageType.ServiceRequest)
    {
        try
        {
            // The service name is the only field; reading past the end raises the wrapped parse
            // error.
            serviceName = data.ReadString();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    /// <summary>
    /// Constructs a new ServiceRequest object.
    /// </summary>
    /// <param name="service">The service to request.</param>
    public ServiceRequestPacket(string service) : base(SshMessageType.ServiceRequest)
    {
        // A null name is passed straight to the writer as is.
        serviceName = service;
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.Write(serviceName);
    }

    public string ServiceName { get { return serviceName; } }
}
