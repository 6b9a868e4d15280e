using System;

/// <summary>
/// A packet of type MessageCode.Ignore.
/// </summary>
internal class IgnorePacket : Packet
{
    private readonly byte[] data;
    /// <summary>
    /// Constructs a new Ignore object from queued data.
    /// </summary>
    /// <param name="source">The data to construct the object from.</param>
    public IgnorePacket(c_if source) : base(c_co.b)
    {
        try
        {
            data = source.c_c3ea32ad();
        }
        catch (Exception exception)
        {
            throw new c_ck(false, c_cp.b, "Error while parsing packet.", exception);
        }
    }

    public IgnorePacket(byte[] bytes) : base(c_co.b)
    {
        data = bytes;
    }

    public IgnorePacket(string text) : base(c_co.b)
    {
        data = System.Text.Encoding.UTF8.GetBytes(text);
    }

    protected override void WritePayload(c_if target)
    {
        // A null payload writes a 32-bit zero, which on the wire equals an empty byte string.
        if (data != null)
        {
            target.c_daf67898(data);
        }
        else
        {
            target.c_759a07c9(0);
        }
    }
}
