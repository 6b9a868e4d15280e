internal class CertificateRevocationListCollection : ComponentPro.Security.Cryptography.CryptographicCollection, c_W0G
{
    /// <summary>
    /// Encoded as a SET of CRLs.
    /// </summary>
    internal CertificateRevocationListCollection() : base(c_X0G.c_L3)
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
    c_W0G c_W0G.c_Y0G(c_X0G tag, bool constructed, int index)
    {
        c_W0G crl = new CertificateRevocationList();
        base.c_OE(crl);
        return crl;
    }

    void c_W0G.c_RY()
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
