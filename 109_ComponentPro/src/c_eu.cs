/// <summary>
/// Packet with no payload. The reader constructor consumes nothing from the reader.
/// </summary>
internal class c_eu : c_cq 
{
    // Methods
    public c_eu() : base(c_co.h)
    {
    }
    public c_eu(c_if reader) : base(c_co.h)
    {
    }

    protected override void c_759a07c9(c_if writer)
    {
    }
}
