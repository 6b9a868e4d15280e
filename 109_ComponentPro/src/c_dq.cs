using System;

/// <summary>
/// Key-exchange request that carries only the client value.
/// </summary>
class c_dq : c_cq
{
    private byte[] clientValue;
    public c_dq(SshDataBuffer reader) : base(SshMessageType.KexDhInit)
    {
        try
        {
            clientValue = reader.c_c3ea32ad();
        }
        catch (Exception exception)
        {
            throw new c_ck(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }
    public c_dq(byte[] clientValue) : base(SshMessageType.KexDhInit)
    {
        this.clientValue = clientValue;
    }
    public byte[] c_4011c6b4()
    {
        return clientValue;
    }
    protected override void c_759a07c9(SshDataBuffer writer)
    {
        writer.c_daf67898(clientValue);
    }
}
