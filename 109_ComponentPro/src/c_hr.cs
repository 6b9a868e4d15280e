/// <summary>
/// Message with three byte payloads and a fixed packet type; its encoding is defined by c_fn.
/// </summary>
internal class c_hr : c_fn 
{
    public c_hr(SshDataBuffer reader) : base(reader, SshMessageType.KexDhGexReply)
    {
    }

    public c_hr(byte[] data1, byte[] data2, byte[] data3) : base(data1, data2, data3, SshMessageType.KexDhGexReply)
    {
    }
}
