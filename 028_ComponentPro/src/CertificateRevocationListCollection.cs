/// <summary>
/// A SET-tagged collection of revocation lists. While decoding, GetChild appends a fresh list for
/// each child, and once the whole set has been read, EndElement calls Freeze on every list.
/// </summary>
internal class CertificateRevocationListCollection : ComponentPro.Security.Cryptography.CryptographicCollection, IAsn1Node
{
    internal CertificateRevocationListCollection() : base(Asn1ElementTag.Set)
    {
    }

    internal CertificateRevocationListCollection Clone()
    {
        // The copy is a new collection that holds the same list instances, not copies of them.
        CertificateRevocationListCollection copy = new CertificateRevocationListCollection();
        for (int i = 0; i < this.Count; i++)
        {
            CertificateRevocationList crl = this[i];
            copy.AddItem(crl);
        }
        return copy;
    }

    IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
    {
        IAsn1Node crl = new CertificateRevocationList();
        base.AddItem(crl);
        return crl;
    }

    void IAsn1Node.EndElement()
    {
        for (int i = 0; i < this.Count; i++)
        {
            CertificateRevocationList crl = this[i];
            crl.Freeze();
        }
    }

    public CertificateRevocationList this[int index]
    {
        get
        {
            return (CertificateRevocationList)base[index];
        }
    }
}
