/// <summary>
/// Holds one string; c_759a07c9 writes the number 1 and then that string through the c_if writer.
/// </summary>
internal class c_hv : c_fo 
{
    // Fields
    private string text;

    // Methods
    public c_hv(string text) : base()
    {
        this.text = text;
    }

    protected override void c_759a07c9(c_if writer)
    {
        writer.c_25a5bb06(1);
        writer.c_759a07c9(this.text);
    }
}
