/// <summary>
/// Three-payload message that is identical in structure to c_hr but has a different packet type.
/// </summary>
internal class c_hs : c_fn 
{
    // Methods
    public c_hs(SshDataBuffer reader) : base(reader, SshMessageType.KexDhReply)
    {
    }

    public c_hs(byte[] data1, byte[] data2, byte[] data3) : base(data1, data2, data3, SshMessageType.KexDhReply)
    {
    }
}
