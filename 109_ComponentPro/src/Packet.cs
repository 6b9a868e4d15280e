internal abstract class Packet : c_ih
{
    private c_co messageCode;


    public Packet(c_co theMessageCode)
    {
        messageCode = theMessageCode;
    }

    void c_ih.c_c3343a(c_if storage)
    {
        // The message code goes out as the single first byte, then the subclass payload.
        storage.c_22057165((byte)messageCode);
        WritePayload(storage);
    }


    /// <summary>
    /// Writes queued data.
    /// </summary>
    /// <param name="data">The data to write.</param>
    protected abstract void WritePayload(c_if data);

    /// <summary>
    /// Packets are ignorable unless a subclass overrides this.
    /// </summary>
    public virtual bool Ignorable { get { return true; } }

    /// <summary>
    /// Gets or sets the message code associated with this packet.
    /// </summary>
    public c_co PacketType
    {
        get { return messageCode; }
        set { messageCode = value; }
    }
}
