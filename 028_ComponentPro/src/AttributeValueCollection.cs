internal class AttributeValueCollection : ComponentPro.Security.Cryptography.CryptographicCollection, c_A1B
{
    internal AttributeValueCollection() : base(c_B1B.c_HSA)
    {
    }

    public void CopyTo(byte[][] array, int index)
    {
        for (int i = 0; i < Count; i++)
            array[index + i] = this[i];
    }

    /// <summary>
    /// Each parsed value is kept as raw encoded bytes.
    /// </summary>
    c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
    {
        c_A1B value = new c_LXB();
        this.c_OE(value);
        return value;
    }

    public byte[] this[int index]
    {
        get
        {
            return ((c_LXB)base[index]).c_ZEA;
        }
    }
}
