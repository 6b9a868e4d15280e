internal class CertificationRequestInfo : c_W0G
{
    private c_LCH publicKey;

    private c_Y6H subject;

    private c_PYG version;

    private CryptographicAttributeCollection attributes = new CryptographicAttributeCollection();

    internal CertificationRequestInfo()
    {
        // New requests get version 1 by default.
        this.version = new c_PYG(1);
    }

    void c_W0G.c_TKA(c_X0G tag, bool constructed, int index)
    {
        c_WYG.c_A7G(c_X0G.c_Z6G, tag, constructed);
    }

    c_W0G c_W0G.c_Y0G(c_X0G tag, bool constructed, int index)
    {
        switch (index)
        {
            case 0:
                this.version = new c_PYG();
                return this.version;
            case 1:
                this.subject = new c_Y6H();
                return this.subject;
            case 2:
                this.publicKey = new c_LCH();
                return this.publicKey;
            // 65536 denotes the context-specific [0] element holding the attribute set.
            case 65536:
                return new c_L2H(this.attributes, 0, c_X0G.c_L3);
            default:
                return null;
        }
    }

    /// <summary>
    /// Version, subject and public key are required; attributes may be empty.
    /// </summary>
    void c_W0G.c_RY()
    {
        if (this.version == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Version not found in public key and challenge.");
        }
        if (this.subject == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Subject not found in public key and challenge.");
        }
        if (this.publicKey == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Public key info not found in public key and challenge.");
        }
        this.publicKey.c_FWD();
        this.attributes.c_FWD();
    }

    void c_W0G.c_Z0G(byte[] buffer, int offset, int count)
    {
    }

    void c_W0G.c_FVD(c_A1G writer)
    {
        // Attributes are always written as the [0] set, even when the set is empty.
        writer.c_C7G(new c_W0G[]
        {
            version,
            this.subject,
            this.publicKey,
            new c_L2H(this.attributes, 0, c_X0G.c_L3)
        });
    }

    public CryptographicAttributeCollection Attributes
    {
        get
        {
            return this.attributes;
        }
    }

    public c_LCH PublicKey
    {
        get
        {
            return this.publicKey;
        }
        set
        {
            this.publicKey = value;
        }
    }

    public ComponentPro.Security.Certificates.DistinguishedName Subject
    {
        get
        {
            // Throws NullReferenceException if no subject has been set.
            return this.subject.c_U7D;
        }
        set
        {
            if (value == null)
            {
                this.subject = null;
                return;
            }
            this.subject = new c_Y6H(value);
        }
    }
}
