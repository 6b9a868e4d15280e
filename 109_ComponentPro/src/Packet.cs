internal abstract class Packet : ISshPayload
{
    private SshMessageType messageCode;


    public Packet(SshMessageType theMessageCode)
    {
        messageCode = theMessageCode;
    }

    void ISshPayload.WriteTo(SshDataBuffer storage)
    {
        // The message code goes out as the single first byte, then the subclass payload.
        storage.WriteByte((byte)messageCode);
        WritePayload(storage);
    }


    /// <summary>
    /// Writes queued data.
    /// </summary>
    /// <param name="data">The data to write.</param>
    protected abstract void WritePayload(SshDataBuffer data);

    /// <summary>
    /// Packets are ignorable unless a subclass overrides this.
    /// </summary>
    public virtual bool Ignorable { get { return true; } }

    /// <summary>
    /// Gets or sets the message code associated with this packet.
    /// </summary>
    public SshMessageType PacketType
    {
        get { return messageCode; }
        set { messageCode = value; }
    }
}
