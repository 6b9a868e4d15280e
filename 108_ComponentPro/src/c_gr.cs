internal abstract partial class c_gr : c_dm, c_h
{
    /// <summary>
    /// Keeps the access flags passed in. get_CproBoolean reports whether c_u.b is among them, and
    /// the two access methods forward the same stored value.
    /// </summary>
    protected c_gr(c_u access)
    {
        this.access = access;
    }

    /// <summary>
    /// Disposes by calling c_cfa1c227 with true.
    /// </summary>
    public void c_c52b12b6()
    {
        this.c_cfa1c227(true);
    }

    public void c_d812af92()
    {
        this.c_87a284b1(this.access);
    }

    public void c_56f6970c()
    {
        this.c_3f14b432(this.access);
    }

    public abstract void c_cfa1c227(bool disposing);

    public abstract int c_19bbef13(byte[] buffer, int offset, int count);

    public abstract long c_8ae6c17e(c_be origin, long offset);

    public abstract void c_2b653916(c_x info);

    public abstract void c_759a07c9(byte[] buffer, int offset, int count);

    public bool get_CproBoolean()
    {
        return (this.access & c_u.b) != (c_u)0;
    }

    private c_u access;
}
