internal class CertificationRequest : c_W0G
{
    private ComponentPro.Security.Certificates.CertificateExtensionCollection extensions;

    private c_AYG requestInfoData;

    private CertificationRequestInfo requestInfo;

    private c_MZG signature;

    private ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier signatureAlgorithm;

    private ComponentPro.Security.Certificates.DistinguishedName subject;

    /// <summary>
    /// Input starting with 0x30 (a DER SEQUENCE) is parsed directly; anything else is treated as
    /// PEM text.
    /// </summary>
    public CertificationRequest(byte[] request)
    {
        if (request == null)
        {
            throw new System.ArgumentNullException("request");
        }
        if (request.Length == 0)
        {
            throw new System.ArgumentException("No data.", "request");
        }
        if (request[0] != 48)
        {
            request = CertificationRequest.DecodePem(request);
        }
        c_WYG.c_C3D(this, request);
    }

    public CertificationRequest(ComponentPro.Security.Certificates.DistinguishedName subject, c_LCH publicKey)
    {
        if (subject == null)
        {
            throw new System.ArgumentNullException("subject");
        }
        if (publicKey == null)
        {
            throw new System.ArgumentNullException("publicKey");
        }
        this.requestInfo = new CertificationRequestInfo();
        this.requestInfo.Subject = subject;
        this.requestInfo.PublicKey = publicKey;
        this.subject = subject;
        this.extensions = new ComponentPro.Security.Certificates.CertificateExtensionCollection();
    }

    /// <summary>
    /// Accepts only 7-bit bytes; the "NEW CERTIFICATE REQUEST" label is normalised so both header
    /// forms are accepted.
    /// </summary>
    private static byte[] DecodePem(byte[] data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i] >= 127)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid certification request format.");
            }
        }
        // Trailing NUL padding and whitespace are removed so the footer check sees the real end of
        // the text.
        string text = c_L9B.c_LCD.GetString(data, 0, data.Length).TrimEnd(new char[]
        {
            '\0'
        }).Trim();
        text = text.Replace("NEW CERTIFICATE REQUEST", "CERTIFICATE REQUEST");
        string header = "-----BEGIN CERTIFICATE REQUEST-----";
        string footer = "-----END CERTIFICATE REQUEST-----";
        if (!text.StartsWith(header, System.StringComparison.Ordinal))
        {
            throw new System.Security.Cryptography.CryptographicException("Invalid certification request format.");
        }
        if (!text.EndsWith(footer, System.StringComparison.Ordinal))
        {
            throw new System.Security.Cryptography.CryptographicException("Invalid certification request format.");
        }
        // Keeps only the Base64 body between header and footer; embedded line breaks are ignored
        // by Convert.FromBase64String.
        text = text.Substring(header.Length, text.Length - header.Length - footer.Length);
        try
        {
            return System.Convert.FromBase64String(text);
        }
        catch (System.FormatException innerException)
        {
            throw new System.Security.Cryptography.CryptographicException("Invalid Base-64 encoding of a certification request.", innerException);
        }
    }

    public byte[] GetEncoded()
    {
        if (this.signature == null)
        {
            throw new System.InvalidOperationException("The request has not been signed yet.");
        }
        return c_A1G.c_Z1E(this);
    }

    public string[] GetSubjectAlternativeNames()
    {
        if (this.extensions == null)
        {
            return null;
        }
        ComponentPro.Security.Certificates.CertificateExtension extension = null;
        for (int i = 0; i < this.extensions.Count; i++)
        {
            if (!(this.extensions[i].Oid != "2.5.29.17"))
            {
                extension = this.extensions[i];
                break;
            }
        }
        if (extension == null)
        {
            return null;
        }
        c_F0G names = new c_F0G();
        c_WYG.c_C3D(names, extension.Value);
        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
        string[] values = names.c_G0G(c_YYG.c_ZYG);
        foreach (string value in values)
        {
            arrayList.Add(value);
        }
        if (arrayList.Count == 0)
        {
            return null;
        }
        return (string[])arrayList.ToArray(typeof(string));
    }

    /// <summary>
    /// The hash algorithm is taken from the signature algorithm and looked up again on its own;
    /// unsupported hashes throw.
    /// </summary>
    private c_V9B GetHashAlgorithm(out ComponentPro.Security.Certificates.SignatureHashAlgorithm hashAlgorithm)
    {
        hashAlgorithm = this.signatureAlgorithm.c_VVE();
        ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier hashIdentifier = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier.c_K0H(hashAlgorithm);
        c_V9B hash = hashIdentifier.c_WJG();
        if (hash == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Unsupported hash algorithm.");
        }
        return hash;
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
                this.requestInfoData = new c_AYG();
                return this.requestInfoData;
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
    /// After parsing, the request info is decoded from its exact bytes, and extensions come from
    /// the first value of the 1.2.840.113549.1.9.14 attribute.
    /// </summary>
    void c_W0G.c_RY()
    {
        if (this.requestInfoData == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Certificate request info not found in certification request.");
        }
        if (this.signatureAlgorithm == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Signature algorithm not found in certification request.");
        }
        if (this.signature == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Signature not found in certification request.");
        }
        this.requestInfo = new CertificationRequestInfo();
        c_WYG.c_C3D(this.requestInfo, this.requestInfoData.c_U7D);
        this.subject = this.requestInfo.Subject.c_CAH();
        foreach (CryptographicAttribute attribute in this.requestInfo.Attributes)
        {
            if (!(attribute.Oid.Value != "1.2.840.113549.1.9.14") && attribute.Values.Count != 0)
            {
                byte[] encodedExtensions = attribute.Values[0];
                this.extensions = new ComponentPro.Security.Certificates.CertificateExtensionCollection(encodedExtensions);
                this.extensions.c_FWD();
            }
        }
    }

    void c_W0G.c_Z0G(byte[] buffer, int offset, int count)
    {
    }

    void c_W0G.c_FVD(c_A1G writer)
    {
        writer.c_C7G(new c_W0G[]
        {
            this.requestInfoData,
            this.signatureAlgorithm,
            this.signature
        });
    }

    /// <summary>
    /// Extensions are stored as a 1.2.840.113549.1.9.14 attribute only when there is at least one;
    /// both collections are frozen before encoding.
    /// </summary>
    private void Sign(c_ZXG key)
    {
        ComponentPro.Security.Certificates.SignatureHashAlgorithm hashAlgorithm;
        c_V9B hash = this.GetHashAlgorithm(out hashAlgorithm);
        if (this.extensions.Count > 0)
        {
            byte[] encodedExtensions = c_A1G.c_Z1E(this.extensions);
            CryptographicAttribute item = new CryptographicAttribute(new ComponentPro.Security.Cryptography.ObjectIdentifier("1.2.840.113549.1.9.14"), new byte[][]
            {
                encodedExtensions
            });
            this.requestInfo.Attributes.Add(item);
        }
        this.extensions.c_FWD();
        this.requestInfo.Attributes.c_FWD();
        byte[] encoded = c_A1G.c_Z1E(this.requestInfo);
        // The encoded bytes are kept so that verification later hashes exactly what was signed.
        this.requestInfoData = new c_AYG(encoded);
        byte[] digest = hash.c_JUC(encoded);
        byte[] signatureValue = key.c_Q4G(digest, hashAlgorithm);
        this.signature = new c_MZG(signatureValue, 0);
    }

    /// <summary>
    /// A request can be signed only once. The algorithm identifier comes from the request's public
    /// key, not from the signing key.
    /// </summary>
    public void Sign(c_DYG privateKey, ComponentPro.Security.Certificates.SignatureHashAlgorithm hashAlgorithm)
    {
        if (privateKey == null)
        {
            throw new System.ArgumentNullException("privateKey");
        }
        if (this.signature != null)
        {
            throw new System.InvalidOperationException("The request has already been signed.");
        }
        this.signatureAlgorithm = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier.c_L0H(hashAlgorithm, this.requestInfo.PublicKey.c_G6H());
        using (c_ZXG key = new c_ZXG())
        {
            key.c_EYG(privateKey);
            this.Sign(key);
        }
    }

    public void Sign(c_ZXG algorithm, ComponentPro.Security.Certificates.SignatureHashAlgorithm hashAlgorithm)
    {
        if (algorithm == null)
        {
            throw new System.ArgumentNullException("algorithm");
        }
        if (this.signature != null)
        {
            throw new System.InvalidOperationException("The request has already been signed.");
        }
        this.signatureAlgorithm = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier.c_L0H(hashAlgorithm, this.requestInfo.PublicKey.c_G6H());
        this.Sign(algorithm);
    }

    public void Sign(System.Security.Cryptography.AsymmetricAlgorithm algorithm, ComponentPro.Security.Certificates.SignatureHashAlgorithm hashAlgorithm)
    {
        if (algorithm == null)
        {
            throw new System.ArgumentNullException("algorithm");
        }
        if (this.signature != null)
        {
            throw new System.InvalidOperationException("The request has already been signed.");
        }
        this.signatureAlgorithm = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier.c_L0H(hashAlgorithm, this.requestInfo.PublicKey.c_G6H());
        using (c_ZXG key = c_ZXG.c_CYG(algorithm, false))
        {
            this.Sign(key);
        }
    }

    public bool Verify()
    {
        return this.Verify(null);
    }

    /// <summary>
    /// Checks the signature with the embedded public key; when a subject is given, it must also
    /// match by string form.
    /// </summary>
    public bool Verify(ComponentPro.Security.Certificates.DistinguishedName subject)
    {
        if (this.signature == null)
        {
            throw new System.InvalidOperationException("The request has not been signed yet.");
        }
        ComponentPro.Security.Certificates.SignatureHashAlgorithm hashAlgorithm;
        c_V9B hash = this.GetHashAlgorithm(out hashAlgorithm);
        byte[] digest = hash.c_JUC(this.requestInfoData.c_U7D);
        using (c_ZXG key = new c_ZXG())
        {
            key.c_EYG(this.requestInfo.PublicKey);
            if (!key.c_K1G(digest, hashAlgorithm, this.signature.c_U7D))
            {
                return false;
            }
        }
        return subject == null || !(this.requestInfo.Subject.ToString() != subject.ToString());
    }

    public CryptographicAttributeCollection Attributes
    {
        get
        {
            return this.requestInfo.Attributes;
        }
    }

    public ComponentPro.Security.Certificates.CertificateExtensionCollection Extensions
    {
        get
        {
            return this.extensions;
        }
    }

    internal ComponentPro.Security.Certificates.SignatureHashAlgorithm HashAlgorithm
    {
        get
        {
            return this.signatureAlgorithm.c_VVE();
        }
    }

    public ComponentPro.Security.Certificates.DistinguishedName Subject
    {
        get
        {
            return this.subject;
        }
    }
}
