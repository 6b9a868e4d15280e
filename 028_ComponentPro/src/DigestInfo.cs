/// <summary>
/// Pairs a digest algorithm identifier with digest bytes. The parameterized constructor builds both
/// parts from an OID and the bytes. c_Y0G assigns children by position, c_RY requires both parts to
/// be present, and c_FVD writes them back in the same order.
/// </summary>
internal class DigestInfo : c_W0G
{
    private c_H0G digest;

    private ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier digestAlgorithm;

    public DigestInfo()
    {
    }

    public DigestInfo(ComponentPro.Security.Cryptography.ObjectIdentifier algorithm, byte[] digest)
    {
        this.digestAlgorithm = new ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier(algorithm, new c_B0H().c_Y6G());
        this.digest = new c_H0G(digest, false);
    }

    void c_W0G.c_TKA(c_X0G tag, bool constructed, int index)
    {
        c_WYG.c_A7G(c_X0G.c_Z6G, tag, constructed);
    }

    /// <summary>
    /// Index 0 fills the algorithm identifier and index 1 the digest; any other child gets null.
    /// </summary>
    c_W0G c_W0G.c_Y0G(c_X0G tag, bool constructed, int index)
    {
        switch (index)
        {
            case 0:
                this.digestAlgorithm = new ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier();
                return this.digestAlgorithm;
            case 1:
                this.digest = new c_H0G();
                return this.digest;
            default:
                return null;
        }
    }

    /// <summary>
    /// Fails when either the algorithm or the digest was not read.
    /// </summary>
    void c_W0G.c_RY()
    {
        if (this.digestAlgorithm == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Digest algorithm not found in DigestInfo.");
        }
        if (this.digest == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Digest not found in DigestInfo.");
        }
    }

    void c_W0G.c_Z0G(byte[] buffer, int offset, int count)
    {
    }

    public void c_FVD(c_A1G writer)
    {
        writer.c_C7G(new c_W0G[]
        {
            this.digestAlgorithm,
            this.digest
        });
    }

    public byte[] Digest
    {
        get
        {
            return this.digest.c_U7D;
        }
    }

    public ComponentPro.Security.Cryptography.ObjectIdentifier AlgorithmOid
    {
        get
        {
            return this.digestAlgorithm.Oid;
        }
    }
}
