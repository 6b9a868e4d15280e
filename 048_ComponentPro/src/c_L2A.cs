/*
 * Extends BoxLayoutInfo with one integer, c_FQ3, which starts at -1.
 */
using ComponentPro.Word;
#region Visual Widgets

internal class c_L2A : BoxLayoutInfo
{
    private int index = -1;
    public int c_FQ3
    {
        set { index = value; }
        get { return index; }
    }
    public c_L2A(c_Q3A owner) : base(owner)
    {
    }
}
#endregion
