/// <summary>
/// A SET-tagged list of attributes. Decoding appends a new attribute for each child through
/// GetChild, and lookups by OID compare each attribute's OID value with a string.
/// </summary>
internal class CryptographicAttributeCollection : ComponentPro.Security.Cryptography.CryptographicCollection, IAsn1Node
{
    internal CryptographicAttributeCollection() : base(Asn1ElementTag.Set)
    {
    }

    public void Add(CryptographicAttribute attribute)
    {
        if (attribute == null)
        {
            throw new System.ArgumentNullException("attribute");
        }
        base.AddItem(attribute);
    }

    public void CopyTo(CryptographicAttribute[] array, int index)
    {
        base.CopyTo(array, index);
    }

    IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
    {
        IAsn1Node attribute = new CryptographicAttribute();
        base.AddItem(attribute);
        return attribute;
    }

    public void Remove(CryptographicAttribute attribute)
    {
        if (attribute == null)
        {
            throw new System.ArgumentNullException("attribute");
        }
        base.RemoveItem(attribute);
    }

    internal void Remove(string oid)
    {
        if (oid == null)
        {
            throw new System.ArgumentNullException("oid");
        }
        // Removes every attribute with the given OID. After a removal, i steps back so the item
        // that moved into slot i is checked too. For example, with OIDs A, B, B, C and B removed,
        // the list becomes A, B, C, then A, C while i stays at 1.
        for (int i = 0; i < this.Count; i++)
        {
            if (this[i].Oid.Value == oid)
            {
                this.RemoveItemAt(i);
                i--;
            }
        }
    }

    public CryptographicAttribute this[int index]
    {
        get
        {
            return (CryptographicAttribute)base[index];
        }
        set
        {
            base[index] = value;
        }
    }

    /// <summary>
    /// Returns the first attribute whose OID matches, or null when none does.
    /// </summary>
    public CryptographicAttribute this[string oid]
    {
        get
        {
            if (oid == null)
            {
                throw new System.ArgumentNullException("oid");
            }
            foreach (CryptographicAttribute attribute in this)
            {
                if (attribute.Oid.Value == oid)
                {
                    return attribute;
                }
            }
            return null;
        }
    }
}
