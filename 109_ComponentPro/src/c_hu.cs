/// <summary>
/// Single-payload message that is identical in structure to c_ht but has a different packet type.
/// </summary>
internal class c_hu : c_fc 
{
    // Methods
    public c_hu(SshDataBuffer reader) : base(reader, SshMessageType.KexDhInit)
    {
    }

    public c_hu(byte[] data) : base(data, SshMessageType.KexDhInit)
    {
    }
}
