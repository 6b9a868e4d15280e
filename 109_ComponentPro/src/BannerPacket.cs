using System;

/// <summary>
/// User authentication banner.
/// </summary>
internal class BannerPacket : Packet
{
    private string message;
    public BannerPacket(c_if data) : base(c_co.bb)
    {
        try
        {
            message = data.c_c451aec8();
            // Reads and drops the language tag.
            data.c_c451aec8();
        }
        catch (Exception exception)
        {
            throw new c_ck(false, c_cp.b, "Error while parsing packet.", exception);
        }
    }

    public BannerPacket(string text) : base(c_co.bb)
    {
        message = text;
    }

    protected override void WritePayload(c_if data)
    {
        data.c_759a07c9(message);
        // Always sends an empty language tag.
        data.c_759a07c9("");
    }

    public string Message { get { return message; } }
}
