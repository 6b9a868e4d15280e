using System;

internal class CertificateRevocationList : ComponentPro.Security.Cryptography.Pkcs.PkcsCore, c_W0G
{
    [NonSerialized]
    private int? crlNumber;

    [NonSerialized]
    private bool crlNumberLoaded;

    [NonSerialized]
    private c_MZG signature;

    [NonSerialized]
    private ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier signatureAlgorithm;

    [NonSerialized]
    private c_AYG tbsCertList;

    [NonSerialized]
    private c_K5H content;

    internal CertificateRevocationList()
    {
    }

    /// <summary>
    /// Parses DER bytes into this object; the parser calls back through the c_W0G members below to
    /// fill the three top-level fields.
    /// </summary>
    public CertificateRevocationList(byte[] data)
    {
        c_WYG.c_C3D(this, data);
    }

    /// <summary>
    /// Builds and signs a new CRL: the revocation entries and extensions are encoded into the
    /// to-be-signed part, which is then signed with the given signer.
    /// </summary>
    internal CertificateRevocationList(Signer signer, c_S0C issuerCertificate, DateTime thisUpdate, DateTime nextUpdate, System.Collections.IEnumerable revokedCertificates)
    {
        signatureAlgorithm = signer.Algorithm;
        content = new c_K5H(issuerCertificate, signatureAlgorithm, thisUpdate, nextUpdate);

        byte[] keyIdentifier = issuerCertificate.c_X3G();
        if (keyIdentifier != null && keyIdentifier.Length > 0)
        {
            content.c_AKG.c_OE(new ComponentPro.Security.Certificates.CertificateExtension(new ComponentPro.Security.Cryptography.ObjectIdentifier("2.5.29.35"), false, c_A1G.c_Z1E(new c_VYG(keyIdentifier))));
        }

        // Certificates passed in directly are stamped with the current local time truncated to the
        // minute, e.g. 10:42:37 becomes 10:42:00.
        DateTime now = DateTime.Now;
        now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);

        // Items may be ready-made c_M5H entries, which are added as is, or c_S0C certificates,
        // which get an entry with reason Unspecified; any other type throws.
        foreach (object item in revokedCertificates)
        {
            c_M5H entry = item as c_M5H;
            if (entry != null)
            {
                content.c_Q5H.c_OE(entry);
                continue;
            }

            c_S0C certificate = item as c_S0C;
            if (certificate == null)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid object in revoked certificates collection.");
            }
            entry = new c_M5H(certificate.c_U3G(), now, ComponentPro.Security.Cryptography.Pkcs.CertificateRevocationReason.Unspecified);
            content.c_Q5H.c_OE(entry);
        }

        // The entry list is frozen before encoding so the signed bytes match what is stored
        // afterwards.
        content.c_Q5H.c_FWD();
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        c_A1G writer = new c_A1G(memoryStream);
        writer.c_D0H();
        writer.c_O2(content);
        writer.c_E0H();
        writer.c_APD();
        // These exact bytes are both signed and kept as tbsCertList, so the signature covers
        // precisely what GetEncoded writes out.
        byte[] tbsData = memoryStream.ToArray();
        byte[] signatureValue = signer.Sign(tbsData);
        // The raw signature is re-encoded for the key algorithm before it is stored as the
        // signature value.
        signatureValue = ComponentPro.Security.Cryptography.SecuritySettings.EncodeSignature(signatureValue, signer.Algorithm.c_NCH());
        tbsCertList = new c_AYG(tbsData);
        signature = new c_MZG(signatureValue, 0);
    }

    /// <summary>
    /// Hashes the stored to-be-signed bytes with the hash named by the outer signature algorithm;
    /// throws if that hash is unsupported.
    /// </summary>
    public byte[] ComputeTbsHash()
    {
        c_V9B hash = this.signatureAlgorithm.c_WJG();
        if (hash == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Unsupported hash algorithm.");
        }
        return hash.c_JUC(this.tbsCertList.c_U7D);
    }

    public byte[] GetSignature()
    {
        // Returns a copy so callers cannot alter the stored signature.
        return (byte[])this.signature.c_U7D.Clone();
    }

    void c_W0G.c_TKA(c_X0G tag, bool constructed, int index)
    {
        c_WYG.c_A7G(c_X0G.c_Z6G, tag, constructed);
    }

    /// <summary>
    /// Child order follows the CRL structure: 0 is the to-be-signed bytes, 1 the algorithm, 2 the
    /// signature; any further element is ignored.
    /// </summary>
    c_W0G c_W0G.c_Y0G(c_X0G tag, bool constructed, int index)
    {
        switch (index)
        {
            case 0:
                this.tbsCertList = new c_AYG();
                return this.tbsCertList;
            case 1:
                this.signatureAlgorithm = new ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier();
                return this.signatureAlgorithm;
            case 2:
                this.signature = new c_MZG();
                return this.signature;
            default:
                return null;
        }
    }

    /// <summary>
    /// Runs after parsing: all three parts must be present, then the to-be-signed bytes are decoded
    /// and frozen.
    /// </summary>
    void c_W0G.c_RY()
    {
        if (this.tbsCertList == null)
        {
            throw new System.Security.Cryptography.CryptographicException("TBSCertList not found in certificate.");
        }
        if (this.signatureAlgorithm == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Signature algorithm not found in certificate.");
        }
        if (this.signature == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Signature not found in certificate.");
        }
        this.content = new c_K5H();
        c_WYG.c_C3D(this.content, this.tbsCertList.c_U7D);
        this.content.c_AKG.c_FWD();
        this.content.c_Q5H.c_FWD();
        // The outer algorithm must encode byte-for-byte the same as the one inside the signed
        // content, otherwise the CRL is rejected.
        byte[] outerAlgorithm = c_A1G.c_Z1E(this.signatureAlgorithm);
        byte[] innerAlgorithm = c_A1G.c_Z1E(this.content.c_G6D);
        if (!c_PYG.c_OC(outerAlgorithm, innerAlgorithm))
        {
            throw new System.Security.Cryptography.CryptographicException("Signature algorithms do not match.");
        }
    }

    void c_W0G.c_Z0G(byte[] buffer, int offset, int count)
    {
    }

    void c_W0G.c_FVD(c_A1G writer)
    {
        writer.c_C7G(new c_W0G[]
        {
            this.tbsCertList,
            this.signatureAlgorithm,
            this.signature
        });
    }

    /// <summary>
    /// Called when the CRL is part of a parsed collection; content must already be set, otherwise
    /// this throws.
    /// </summary>
    internal void Freeze()
    {
        this.content.c_AKG.c_FWD();
        this.content.c_Q5H.c_FWD();
    }

    public byte[] GetEncoded()
    {
        return c_A1G.c_Z1E(this);
    }

    public int? CrlNumber
    {
        get
        {
            if (!this.crlNumberLoaded)
            {
                ComponentPro.Security.Certificates.CertificateExtension extension = this.content.c_AKG["2.5.29.20"];
                if (extension == null)
                {
                    this.crlNumber = null;
                }
                else
                {
                    this.crlNumber = new int?(c_PYG.c_M5C(extension.Value).c_FZC());
                }
                this.crlNumberLoaded = true;
            }
            return this.crlNumber;
        }
    }

    public ComponentPro.Security.Certificates.CertificateExtensionCollection Extensions
    {
        get
        {
            return this.content.c_AKG;
        }
    }

    public ComponentPro.Security.Certificates.DistinguishedName Issuer
    {
        get
        {
            return this.content.c_NKG;
        }
    }

    public ComponentPro.Security.Certificates.KeyAlgorithm KeyAlgorithm
    {
        get
        {
            return this.signatureAlgorithm.c_NCH();
        }
    }

    public DateTime NextUpdate
    {
        get
        {
            return this.content.c_J5H;
        }
    }

    public c_L5H RevokedCertificates
    {
        get
        {
            return this.content.c_Q5H;
        }
    }

    public ComponentPro.Security.Certificates.SignatureHashAlgorithm HashAlgorithm
    {
        get
        {
            return this.signatureAlgorithm.c_VVE();
        }
    }

    public DateTime ThisUpdate
    {
        get
        {
            return this.content.c_G5H;
        }
    }
}
