/// <summary>
/// Message with a single byte payload and a fixed packet type; its encoding is defined by c_fc.
/// </summary>
internal class c_ht : c_fc 
{
    // Methods
    public c_ht(SshDataBuffer reader) : base(reader, SshMessageType.KexDhGexInit)
    {
    }

    public c_ht(byte[] data) : base(data, SshMessageType.KexDhGexInit)
    {
    }
}
