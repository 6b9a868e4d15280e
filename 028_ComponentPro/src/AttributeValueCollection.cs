/// <summary>
/// A SET-tagged collection of attribute values kept as raw encoded elements. While decoding,
/// GetChild appends a fresh raw element for each child. The indexer and CopyTo hand back each
/// value's encoded bytes, and CopyTo writes Count entries starting at index.
/// </summary>
internal class AttributeValueCollection : ComponentPro.Security.Cryptography.CryptographicCollection, IAsn1Node
{
    internal AttributeValueCollection() : base(Asn1ElementTag.Set)
    {
    }

    public void CopyTo(byte[][] array, int index)
    {
        for (int i = 0; i < Count; i++)
            array[index + i] = this[i];
    }

    IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
    {
        IAsn1Node value = new Asn1RawElement();
        this.AddItem(value);
        return value;
    }

    public byte[] this[int index]
    {
        get
        {
            return ((Asn1RawElement)base[index]).Encoded;
        }
    }
}
