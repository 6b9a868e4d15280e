abstract partial class c_gy : c_b, c_fy
{
    /// <summary>
    /// Fixed at construction. c_d812af92 and c_56f6970c pass it to c_87a284b1 and c_3f14b432, and
    /// CproBoolean tests its c_g.b bit.
    /// </summary>
    private c_g access;
    public abstract void c_cfa1c227(bool disposing);
    public abstract int c_19bbef13(byte[] buffer, int offset, int count);
    public abstract long c_8ae6c17e(c_q origin, long offset);
    public abstract void c_2b653916(c_j attributes);
    public abstract void c_759a07c9(byte[] buffer, int offset, int count);
    protected c_gy(c_g access)
    {
        this.access = access;
    }
    /// <summary>
    /// Calls c_cfa1c227 with true, so the actual release work lives in each subclass override.
    /// </summary>
    public void c_c52b12b6()
    {
        c_cfa1c227(true);
    }
    public void c_d812af92()
    {
        c_87a284b1(access);
    }
    public void c_56f6970c()
    {
        c_3f14b432(access);
    }
    public bool CproBoolean
    {
        get
        {
            return (access & c_g.b) != 0;
        }
    }
}
