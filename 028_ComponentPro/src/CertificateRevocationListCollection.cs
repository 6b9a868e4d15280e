internal class CertificateRevocationListCollection : ComponentPro.Security.Cryptography.CryptographicCollection, c_A1B
{
    /// <summary>
    /// Encoded as a SET of CRLs.
    /// </summary>
    internal CertificateRevocationListCollection() : base(c_B1B.c_HSA)
    {
    }

    /// <summary>
    /// Shallow copy: the new collection holds the same CRL instances.
    /// </summary>
    internal CertificateRevocationListCollection Clone()
    {
        CertificateRevocationListCollection copy = new CertificateRevocationListCollection();
        for (int i = 0; i < this.Count; i++)
        {
            CertificateRevocationList crl = this[i];
            copy.c_OE(crl);
        }
        return copy;
    }

    /// <summary>
    /// Each parsed element becomes a new CRL appended to this collection.
    /// </summary>
    c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
    {
        c_A1B crl = new CertificateRevocationList();
        base.c_OE(crl);
        return crl;
    }

    void c_A1B.c_KLB()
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
