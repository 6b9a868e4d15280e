/*
 * Carries the answers to an authentication query as a count followed by that many strings. The
 * parsing constructor and WritePayload use the same layout. The protected parameterless
 * constructor leaves the list null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// User authentication info response.
/// </summary>
internal class InfoResponsePacket : Packet
{
    private string[] responses;
    protected InfoResponsePacket() : base(SshMessageType.UserAuthInfoResponse)
    {
    }

    public InfoResponsePacket(SshDataBuffer data) : base(SshMessageType.UserAuthInfoResponse)
    {
        try
        {
            int num = data.ReadInt32();
            // A negative count raises OverflowException, which the catch wraps as a protocol error
            // like any other parse failure.
            if (num < 0)
            {
                throw new OverflowException();
            }
            List<string> values = new List<string>();
            for (int i = 0; i < num; i++)
            {
                values.Add(data.ReadString());
            }
            responses = values.ToArray();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public InfoResponsePacket(params string[] values) : base(SshMessageType.UserAuthInfoResponse)
    {
        responses = values;
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        // The count is written as unsigned. An array length is never negative, so the cast keeps
        // its value.
        data.WriteUInt32((uint)responses.Length);
        for (int i = 0; i < responses.Length; i++)
        {
            data.Write(responses[i]);
        }
    }

    public string[] Responses { get { return responses; } }
}
