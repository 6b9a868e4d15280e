/*
 * Represents a certification request that is either decoded from DER or PEM bytes, or built from a
 * subject and public key and signed later. Decoding fills three parts by child index through
 * GetChild. EndElement then decodes the raw request info, copies the subject and loads extensions
 * from the extension-request attribute. A built request starts with empty extensions; a public
 * Sign overload picks the signature algorithm from the hash and the public key's algorithm, and
 * the private Sign encodes the request info, stores those bytes raw and signs their hash.
 * GetEncoded and Verify both need a signature.
 */
using ComponentPro.Security.Cryptography;

internal class CertificationRequest : IAsn1Node
{
    /// <summary>
    /// Null for a decoded request that has no extension-request attribute. A built request starts
    /// with an empty collection, which Sign turns into an attribute if it is not empty.
    /// </summary>
    private ComponentPro.Security.Certificates.CertificateExtensionCollection extensions;

    /// <summary>
    /// Exact encoded request info. It is what gets hashed for signing and verifying, and what
    /// WriteTo emits.
    /// </summary>
    private Asn1RawElement requestInfoData;

    private CertificationRequestInfo requestInfo;

    private AsnBitString signature;

    private ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier signatureAlgorithm;

    /// <summary>
    /// A decoded request holds a clone of the decoded subject; a built request holds the caller's
    /// object.
    /// </summary>
    private DistinguishedName subject;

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
        // Input whose first byte is not 0x30, the DER SEQUENCE tag, is treated as PEM text and
        // turned into DER first. Null or empty input is rejected before this check.
        if (request[0] != 48)
        {
            request = CertificationRequest.DecodePem(request);
        }
        Asn1Decoder.Decode(this, request);
    }

    /// <summary>
    /// Builds an unsigned request. The request info gets the subject and key, while requestInfoData
    /// and signature stay null until a Sign overload runs.
    /// </summary>
    public CertificationRequest(DistinguishedName subject, Asn1SubjectPublicKeyInfo publicKey)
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

    private static byte[] DecodePem(byte[] data)
    {
        // Any byte of 127 or above fails at once, so only 7-bit text reaches the string decoding.
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i] >= 127)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid certification request format.");
            }
        }
        // Trailing NUL characters and then surrounding whitespace are trimmed, so the header and
        // footer checks see the real edges of the text.
        string text = ComponentPro.Util.IdentificationBlocks.SecurityEncoding.GetString(data, 0, data.Length).TrimEnd(new char[]
        {
            '\0'
        }).Trim();
        // Rewriting the NEW CERTIFICATE REQUEST label lets both header forms pass the same checks.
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
        // Keeps only the text between header and footer. Convert.FromBase64String skips line
        // breaks and spaces inside it, and a bad encoding becomes a CryptographicException that
        // wraps the format error.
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

    /// <summary>
    /// Only a signed request can be encoded, because requestInfoData and signature are unset before
    /// signing.
    /// </summary>
    public byte[] GetEncoded()
    {
        if (this.signature == null)
        {
            throw new System.InvalidOperationException("The request has not been signed yet.");
        }
        return Asn1Writer.Encode(this);
    }

    /// <summary>
    /// Returns only the DNS entries of the subject alternative name extension. It returns null when
    /// there are no extensions, no such extension or no DNS names, and never returns an empty
    /// array.
    /// </summary>
    public string[] GetSubjectAlternativeNames()
    {
        if (this.extensions == null)
        {
            return null;
        }
        ComponentPro.Security.Certificates.CertificateExtension extension = null;
        // The first extension with this OID is used, and any later ones are ignored.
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
        AlternativeName names = new AlternativeName();
        Asn1Decoder.Decode(names, extension.RawData);
        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
        string[] values = names.GetNames(AlternativeNameType.Dns);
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
    /// Reads the hash type from the signature algorithm, so that algorithm must already be set. A
    /// digest identifier for that type then creates the hash object, and a null result throws.
    /// </summary>
    private System.Security.Cryptography.HashAlgorithm GetHashAlgorithm(out ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm)
    {
        hashAlgorithm = this.signatureAlgorithm.GetHashAlgorithm();
        ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier hashIdentifier = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier.ForDigest(hashAlgorithm);
        System.Security.Cryptography.HashAlgorithm hash = hashIdentifier.CreateHashAlgorithm();
        if (hash == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Unsupported hash algorithm.");
        }
        return hash;
    }

    void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
    {
        Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
    }

    /// <summary>
    /// Children are assigned by position: 0 is the raw request info, 1 the signature algorithm and
    /// 2 the signature. Others get null.
    /// </summary>
    IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
    {
        switch (index)
        {
            case 0:
                this.requestInfoData = new Asn1RawElement();
                return this.requestInfoData;
            case 1:
                this.signatureAlgorithm = new ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier();
                return this.signatureAlgorithm;
            case 2:
                this.signature = new AsnBitString();
                return this.signature;
            default:
                return null;
        }
    }

    /// <summary>
    /// Each of the three parts must have been read before the request info is decoded.
    /// </summary>
    void IAsn1Node.EndElement()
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
        Asn1Decoder.Decode(this.requestInfo, this.requestInfoData.Encoded);
        // The subject is cloned, so the Subject property does not share the object held inside
        // requestInfo.
        this.subject = this.requestInfo.Subject.Clone();
        // Extensions come from the first value of an attribute that has the extension-request OID
        // and at least one value. If there are several such attributes, the last one replaces the
        // earlier results.
        foreach (CryptographicAttribute attribute in this.requestInfo.Attributes)
        {
            if (!(attribute.Oid.Value != "1.2.840.113549.1.9.14") && attribute.Values.Count != 0)
            {
                byte[] encodedExtensions = attribute.Values[0];
                this.extensions = new ComponentPro.Security.Certificates.CertificateExtensionCollection(encodedExtensions);
                this.extensions.Complete();
            }
        }
    }

    void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
    {
    }

    /// <summary>
    /// Writes the raw request info, the algorithm and the signature in the order GetChild reads
    /// them.
    /// </summary>
    void IAsn1Node.WriteTo(Asn1Writer writer)
    {
        writer.WriteSequence(new IAsn1Node[]
        {
            this.requestInfoData,
            this.signatureAlgorithm,
            this.signature
        });
    }

    /// <summary>
    /// Shared signing path. The caller must set signatureAlgorithm first, because GetHashAlgorithm
    /// reads it.
    /// </summary>
    private void Sign(RSADSAKeyPair key)
    {
        ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm;
        System.Security.Cryptography.HashAlgorithm hash = this.GetHashAlgorithm(out hashAlgorithm);
        // Non-empty extensions are added as an extension-request attribute before encoding, so the
        // signature covers them. An empty collection adds nothing.
        if (this.extensions.Count > 0)
        {
            byte[] encodedExtensions = Asn1Writer.Encode(this.extensions);
            CryptographicAttribute item = new CryptographicAttribute(new ComponentPro.Security.Cryptography.ObjectIdentifier("1.2.840.113549.1.9.14"), new byte[][]
            {
                encodedExtensions
            });
            this.requestInfo.Attributes.Add(item);
        }
        this.extensions.Complete();
        this.requestInfo.Attributes.Complete();
        // The encoded request info is stored raw and hashed from the same bytes, so WriteTo emits
        // exactly what was signed.
        byte[] encoded = Asn1Writer.Encode(this.requestInfo);
        this.requestInfoData = new Asn1RawElement(encoded);
        byte[] digest = hash.ComputeHash(encoded);
        byte[] signatureValue = key.SignHash(digest, hashAlgorithm);
        this.signature = new AsnBitString(signatureValue, 0);
    }

    /// <summary>
    /// Each public overload refuses a second signing, then sets the signature algorithm from the
    /// chosen hash and the public key's algorithm before the shared Sign runs.
    /// </summary>
    public void Sign(RSADSAPrivateKey privateKey, ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm)
    {
        if (privateKey == null)
        {
            throw new System.ArgumentNullException("privateKey");
        }
        if (this.signature != null)
        {
            throw new System.InvalidOperationException("The request has already been signed.");
        }
        this.signatureAlgorithm = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier.ForSignature(hashAlgorithm, this.requestInfo.PublicKey.GetKeyAlgorithm());
        // A temporary key pair is loaded with the private key and disposed when signing ends.
        using (RSADSAKeyPair key = new RSADSAKeyPair())
        {
            key.SetKey(privateKey);
            this.Sign(key);
        }
    }

    public void Sign(RSADSAKeyPair algorithm, ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm)
    {
        if (algorithm == null)
        {
            throw new System.ArgumentNullException("algorithm");
        }
        if (this.signature != null)
        {
            throw new System.InvalidOperationException("The request has already been signed.");
        }
        this.signatureAlgorithm = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier.ForSignature(hashAlgorithm, this.requestInfo.PublicKey.GetKeyAlgorithm());
        this.Sign(algorithm);
    }

    public void Sign(System.Security.Cryptography.AsymmetricAlgorithm algorithm, ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm)
    {
        if (algorithm == null)
        {
            throw new System.ArgumentNullException("algorithm");
        }
        if (this.signature != null)
        {
            throw new System.InvalidOperationException("The request has already been signed.");
        }
        this.signatureAlgorithm = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier.ForSignature(hashAlgorithm, this.requestInfo.PublicKey.GetKeyAlgorithm());
        // The key pair obtained from the algorithm is disposed after signing.
        using (RSADSAKeyPair key = RSADSAKeyPair.GetKeyPair(algorithm, false))
        {
            this.Sign(key);
        }
    }

    public bool Verify()
    {
        return this.Verify(null);
    }

    /// <summary>
    /// Checks the signature over the stored raw request info using the request's own public key,
    /// and a mismatch returns false. If a subject is given, it must also match by its string form.
    /// </summary>
    public bool Verify(DistinguishedName subject)
    {
        if (this.signature == null)
        {
            throw new System.InvalidOperationException("The request has not been signed yet.");
        }
        ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm;
        System.Security.Cryptography.HashAlgorithm hash = this.GetHashAlgorithm(out hashAlgorithm);
        byte[] digest = hash.ComputeHash(this.requestInfoData.Encoded);
        using (RSADSAKeyPair key = new RSADSAKeyPair())
        {
            key.SetKey(this.requestInfo.PublicKey);
            if (!key.VerifySignatureData(digest, hashAlgorithm, this.signature.Value))
            {
                return false;
            }
        }
        // A null subject skips the name check.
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

    internal ComponentPro.Security.Certificates.HashAlgorithmType HashAlgorithm
    {
        get
        {
            return this.signatureAlgorithm.GetHashAlgorithm();
        }
    }

    public DistinguishedName Subject
    {
        get
        {
            return this.subject;
        }
    }
}
