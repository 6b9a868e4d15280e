/// <summary>
/// Message made up of a packet type only, with no payload fields.
/// </summary>
internal class c_et : c_cq
{
    // Methods
    public c_et() : base(c_co.ba)
    {
    }

    protected override void c_759a07c9(c_if writer)
    {
    }
}
