using System;
using System.Collections.Generic;

/// <summary>
/// User authentication info response.
/// </summary>
internal class InfoResponsePacket : Packet
{
    private string[] responses;
    protected InfoResponsePacket() : base(c_co.bf)
    {
    }

    public InfoResponsePacket(c_if data) : base(c_co.bf)
    {
        try
        {
            // The count is read signed; a negative value means the peer sent a count above
            // int.MaxValue, which is rejected instead of looping.
            int num = data.c_fe98c5a6();
            if (num < 0)
            {
                throw new OverflowException();
            }
            List<string> values = new List<string>();
            for (int i = 0; i < num; i++)
            {
                values.Add(data.c_c451aec8());
            }
            responses = values.ToArray();
        }
        catch (Exception exception)
        {
            throw new c_ck(false, c_cp.b, "Error while parsing packet.", exception);
        }
    }

    public InfoResponsePacket(params string[] values) : base(c_co.bf)
    {
        responses = values;
    }

    protected override void WritePayload(c_if data)
    {
        // The count is written unsigned; a null array throws here.
        data.c_25a5bb06((uint)responses.Length);
        for (int i = 0; i < responses.Length; i++)
        {
            data.c_759a07c9(responses[i]);
        }
    }

    public string[] Responses { get { return responses; } }
}
