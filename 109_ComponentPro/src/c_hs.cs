/// <summary>
/// Three-payload message that is identical in structure to c_hr but has a different packet type.
/// </summary>
internal class c_hs : c_fn 
{
    // Methods
    public c_hs(c_if reader) : base(reader, c_co.j)
    {
    }

    public c_hs(byte[] data1, byte[] data2, byte[] data3) : base(data1, data2, data3, c_co.j)
    {
    }
}
