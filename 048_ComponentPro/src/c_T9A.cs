/*
 * Record of type K whose body is four ints, read by c_YE7 and written by c_ZE7 in the same left,
 * top, right, bottom order.
 */
using ComponentPro.Word;
internal class c_T9A : c_B8A
{
    // Methods
    internal c_T9A() : base(c_GBB.K, 1)
    {
        return;
    }
    
    protected override void c_YE7(System.IO.Stream stream)
    {
        this.left = c_J7A.c_SKE(stream);
        this.top = c_J7A.c_SKE(stream);
        this.right = c_J7A.c_SKE(stream);
        this.bottom = c_J7A.c_SKE(stream);
        return;
    }
    
    protected override void c_ZE7(System.IO.Stream stream)
    {
        c_J7A.c_KRC(stream, this.left);
        c_J7A.c_KRC(stream, this.top);
        c_J7A.c_KRC(stream, this.right);
        c_J7A.c_KRC(stream, this.bottom);
        return;
    }
    
    /// <summary>
    /// Shallow copy; the four ints make it fully independent of the original.
    /// </summary>
    internal override c_B8A c_HBC()
    {
        return ((c_T9A)this.MemberwiseClone());
    }
    
    
    // Fields
    private int left;
    private int top;
    private int right;
    private int bottom;
}
