/*
 * Parses a global request into its name, its want-reply flag and every byte left in the buffer
 * after them, and writes the three back in the same order.
 */
using System;

/// <summary>
/// Global request.
/// </summary>
internal class GlobalRequestPacket : Packet
{
    private string requestName;
    private bool wantReply;
    private byte[] requestData;

    public GlobalRequestPacket(SshDataBuffer data) : base(SshMessageType.GlobalRequest)
    {
        try
        {
            requestName = data.ReadString();
            wantReply = data.ReadBoolean();
            // ReadRemaining takes the rest of the payload, so it has to stay the last read.
            requestData = data.ReadRemaining();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.Write(requestName);
        data.Write(wantReply);
        data.Write(requestData);
    }

    public bool WantReply { get { return wantReply; } }
}
