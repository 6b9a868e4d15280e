using System;

/// <summary>
/// Packet carrying a binary string ahead of the base packet data.
/// </summary>
internal class DataBlobPacket : c_fc
{
    private byte[] blob;


    public DataBlobPacket(c_if data) : base(data, c_co.i)
    {
    }

    /// <summary>
    /// The blob precedes the base data on the wire, so it is read before the base parse and written
    /// before the base payload.
    /// </summary>
    protected override void c_4a9bcaae(c_if data)
    {
        try
        {
            blob = data.c_c3ea32ad();
        }
        catch (Exception exception)
        {
            throw new c_ck(false, c_cp.b, "Error while parsing packet.", exception);
        }
        // Runs outside the try, so base parse errors are not wrapped here.
        base.c_4a9bcaae(data);
    }

    protected override void WritePayload(c_if data)
    {
        data.c_daf67898(blob);
        base.WritePayload(data);
    }

    /// <summary>
    /// Gets the data stored in this packet.
    /// </summary>
    public byte[] Blob { get { return blob; } }
}
