internal class AttributeValueCollection : ComponentPro.Security.Cryptography.CryptographicCollection, c_W0G
{
    internal AttributeValueCollection() : base(c_X0G.c_L3)
    {
    }

    public void CopyTo(byte[][] array, int index)
    {
        base.CopyTo(array, index);
    }

    /// <summary>
    /// Each parsed value is kept as raw encoded bytes.
    /// </summary>
    c_W0G c_W0G.c_Y0G(c_X0G tag, bool constructed, int index)
    {
        c_W0G value = new c_AYG();
        this.c_OE(value);
        return value;
    }

    public byte[] this[int index]
    {
        get
        {
            return ((c_AYG)base[index]).c_U7D;
        }
    }
}
