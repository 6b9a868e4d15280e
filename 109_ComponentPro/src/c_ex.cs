/// <summary>
/// Global request reply with no payload.
/// </summary>
internal class c_ex : c_cq 
{
    // Methods
    public c_ex() : base(c_co.bi)
    {
    }

    protected override void c_759a07c9(c_if writer)
    {
    }
}
