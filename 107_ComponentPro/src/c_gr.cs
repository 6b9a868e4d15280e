internal abstract partial class c_gr : c_dm, c_g
{
    /// <summary>
    /// Set once by the constructor. c_d812af92 and c_56f6970c pass it on to c_87a284b1 and
    /// c_3f14b432.
    /// </summary>
    private c_u mode;
    public bool get_SeldaniaBoolean()
    {
        // True when the mode includes the c_u.b flag.
        return (this.mode & c_u.b) != (c_u)0;
    }
    protected c_gr(c_u mode)
    {
        this.mode = mode;
    }
    public abstract void c_cfa1c227(bool disposing);
    public abstract int c_19bbef13(byte[] buffer, int offset, int count);
    public abstract long c_8ae6c17e(c_be origin, long offset);
    public abstract void c_2b653916(c_x info);
    public abstract void c_759a07c9(byte[] buffer, int offset, int count);
    /// <summary>
    /// Disposes by calling c_cfa1c227 with true, so subclasses keep their cleanup in that one
    /// method.
    /// </summary>
    public void c_c52b12b6()
    {
        this.c_cfa1c227(true);
    }
    public void c_d812af92()
    {
        this.c_87a284b1(this.mode);
    }
    public void c_56f6970c()
    {
        this.c_3f14b432(this.mode);
    }
}
