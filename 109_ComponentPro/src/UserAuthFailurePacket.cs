using System;

/// <summary>
/// User authentication failure.
/// </summary>
internal class UserAuthFailurePacket : Packet
{
    private bool partialSuccess;
    private string[] authentications;

    /// <summary>
    /// Constructs a new failure object from queued data.
    /// </summary>
    /// <param name="data">The data to construct the object from.</param>
    public UserAuthFailurePacket(SshDataBuffer data) : base(SshMessageType.UserAuthFailure)
    {
        try
        {
            authentications = data.ReadNameList();
            partialSuccess = data.ReadBoolean();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    /// <summary>
    /// Constructs a new failure object.
    /// </summary>
    /// <param name="partial">True if the previous step succeeded partially.</param>
    /// <param name="methods">The authentication methods that may continue.</param>
    public UserAuthFailurePacket(bool partial, params string[] methods) : base(SshMessageType.UserAuthFailure)
    {
        // A params call with an explicit null would otherwise store null and fail at write time,
        // so it becomes an empty list.
        if (methods == null)
        {
            authentications = new string[0];
        }
        else
        {
            authentications = methods;
        }
        partialSuccess = partial;
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        // The list of methods that may continue comes first, then the partial-success flag.
        data.WriteNameList(authentications);
        data.Write(partialSuccess);
    }

    /// <summary>
    /// Gets a flag indicating whether the previous step succeeded partially.
    /// </summary>
    public bool PartialSuccess { get { return partialSuccess; } }

    public string[] Authentications { get { return authentications; } }
}
