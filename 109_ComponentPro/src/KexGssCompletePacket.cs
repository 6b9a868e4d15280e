/// <summary>
/// Outgoing GSS key-exchange completion message. The first value is written as an mpint and the
/// second as a binary string, followed by a boolean telling whether the optional third value
/// follows; when that value is null only false is written. The three properties return the arrays
/// as given.
/// </summary>
internal class KexGssCompletePacket : SshPacket 
{
    // Fields
    private byte[] firstData;
    private byte[] secondData;
    private byte[] optionalData;

    // Methods
    public KexGssCompletePacket(byte[] firstData, byte[] secondData, byte[] optionalData) : base(SshMessageType.KexGssComplete)
    {
        this.firstData = firstData;
        this.secondData = secondData;
        this.optionalData = optionalData;
    }

    protected override void WriteFields(SshDataBuffer writer)
    {
        writer.WriteMpint(this.firstData);
        writer.WriteBinary(this.secondData);
        if (this.optionalData != null)
        {
            writer.Write(true);
            writer.WriteBinary(this.optionalData);
        }
        else
        {
            writer.Write(false);
        }
    }

    public byte[] SeldaniaByte__
    {
        get
        {
            return this.firstData;
        }
    }

    public byte[] SeldaniaByte__1
    {
        get
        {
            return this.secondData;
        }
    }

    public byte[] SeldaniaByte__2
    {
        get
        {
            return this.optionalData;
        }
    }
}
