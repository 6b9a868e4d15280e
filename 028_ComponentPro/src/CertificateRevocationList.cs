/*
 * Represents a certificate revocation list as three top-level parts: the raw to-be-signed bytes,
 * the outer signature algorithm and the signature bit string. A list is either decoded or built
 * and signed by the constructor that takes a Signer. When decoding, GetChild hands out one part
 * per child index, and EndElement checks that all three exist, decodes the raw bytes into a
 * TbsCertificateList and checks that the inner and outer algorithms match. Either way the
 * signature covers the stored raw bytes, and most properties read through that decoded or built
 * content.
 */
using ComponentPro.Security.Cryptography;

using System;

internal class CertificateRevocationList : ComponentPro.Security.Cryptography.Pkcs.PkcsCore, IAsn1Node
{
    [NonSerialized]
    private int? crlNumber;

    [NonSerialized]
    private bool crlNumberLoaded;

    [NonSerialized]
    private AsnBitString signature;

    [NonSerialized]
    private ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier signatureAlgorithm;

    [NonSerialized]
    private Asn1RawElement tbsCertList;

    [NonSerialized]
    private TbsCertificateList content;

    /// <summary>
    /// Empty instance for the decoder to fill, as CertificateRevocationListCollection.GetChild
    /// creates it.
    /// </summary>
    internal CertificateRevocationList()
    {
    }

    /// <summary>
    /// Parses DER bytes into this object; the parser calls back through the IAsn1Node members below to
    /// fill the three top-level fields.
    /// </summary>
    public CertificateRevocationList(byte[] data)
    {
        Asn1Decoder.Decode(this, data);
    }

    /// <summary>
    /// Builds and signs a new list. The signer fixes the signature algorithm, which is passed into
    /// the content and also kept as the outer algorithm.
    /// </summary>
    internal CertificateRevocationList(Signer signer, ComponentPro.Security.Certificates.X509Certificate issuerCertificate, DateTime thisUpdate, DateTime nextUpdate, System.Collections.IEnumerable revokedCertificates)
    {
        signatureAlgorithm = signer.Algorithm;
        content = new TbsCertificateList(issuerCertificate, signatureAlgorithm, thisUpdate, nextUpdate);

        // An authority key identifier extension is added only when the issuer certificate has a
        // non-empty subject key identifier; a null or empty one leaves the extension out.
        byte[] keyIdentifier = issuerCertificate.GetSubjectKeyIdentifier();
        if (keyIdentifier != null && keyIdentifier.Length > 0)
        {
            content.Extensions.AddItem(new ComponentPro.Security.Certificates.CertificateExtension(new ComponentPro.Security.Cryptography.ObjectIdentifier("2.5.29.35"), false, Asn1Writer.Encode(new AuthorityKeyIdentifier(keyIdentifier))));
        }

        // Entries built from bare certificates share one revocation time: the current local time
        // with seconds and fractions dropped. For example, 14:37:52.123 becomes 14:37:00 on the
        // same day.
        DateTime now = DateTime.Now;
        now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);

        // Items may be ready-made RevokedCertificate entries, which are added as is, or ComponentPro.Security.Certificates.X509Certificate certificates,
        // which get an entry with reason Unspecified; any other type throws.
        foreach (object item in revokedCertificates)
        {
            RevokedCertificate entry = item as RevokedCertificate;
            if (entry != null)
            {
                content.RevokedCertificates.AddItem(entry);
                continue;
            }

            ComponentPro.Security.Certificates.X509Certificate certificate = item as ComponentPro.Security.Certificates.X509Certificate;
            if (certificate == null)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid object in revoked certificates collection.");
            }
            entry = new RevokedCertificate(certificate.GetSerialNumber(), now, ComponentPro.Security.Cryptography.Pkcs.CertificateRevocationReason.Unspecified);
            content.RevokedCertificates.AddItem(entry);
        }

        // Complete is called on the revoked entries before the content is encoded, as EndElement
        // and Freeze also do after decoding.
        content.RevokedCertificates.Complete();
        // The content is written between BeginGroup and EndGroup and flushed before the stream is
        // read, so tbsData holds the full encoding. These same bytes are signed and then stored as
        // the raw TBS element, which keeps the signature matching what GetEncoded emits.
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        Asn1Writer writer = new Asn1Writer(memoryStream);
        writer.BeginGroup();
        writer.Write(content);
        writer.EndGroup();
        writer.Flush();
        byte[] tbsData = memoryStream.ToArray();
        byte[] signatureValue = signer.Sign(tbsData);
        // The raw signature from the signer goes through EncodeSignature for the signer's key
        // algorithm before it becomes the bit string.
        signatureValue = ComponentPro.Security.SecuritySettings.EncodeSignature(signatureValue, signer.Algorithm.GetKeyAlgorithm());
        tbsCertList = new Asn1RawElement(tbsData);
        signature = new AsnBitString(signatureValue, 0);
    }

    /// <summary>
    /// Hashes the stored raw TBS bytes with the hash algorithm the signature algorithm creates, and
    /// throws when no hash algorithm can be created.
    /// </summary>
    public byte[] ComputeTbsHash()
    {
        System.Security.Cryptography.HashAlgorithm hash = this.signatureAlgorithm.CreateHashAlgorithm();
        if (hash == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Unsupported hash algorithm.");
        }
        return hash.ComputeHash(this.tbsCertList.Encoded);
    }

    /// <summary>
    /// Returns a copy of the signature bytes, so callers cannot change the stored bit string.
    /// </summary>
    public byte[] GetSignature()
    {
        return (byte[])this.signature.Value.Clone();
    }

    void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
    {
        // The list must start as a constructed SEQUENCE. CheckTag is given the expected tag plus
        // the actual tag and flag.
        Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
    }

    IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
    {
        // Children are assigned by position: 0 is the TBS bytes, 1 the outer signature algorithm
        // and 2 the signature. Any further child gets null.
        switch (index)
        {
            case 0:
                this.tbsCertList = new Asn1RawElement();
                return this.tbsCertList;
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
    /// Runs after all children have been read. Each of the three parts must be present, or decoding
    /// fails with a CryptographicException naming the missing part.
    /// </summary>
    void IAsn1Node.EndElement()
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
        // Only now is the raw TBS decoded into content, after which its extensions and revoked
        // entries are completed.
        this.content = new TbsCertificateList();
        Asn1Decoder.Decode(this.content, this.tbsCertList.Encoded);
        this.content.Extensions.Complete();
        this.content.RevokedCertificates.Complete();
        // Both algorithm identifiers are re-encoded and compared byte for byte, so any difference
        // in OID or parameters rejects the list.
        byte[] outerAlgorithm = Asn1Writer.Encode(this.signatureAlgorithm);
        byte[] innerAlgorithm = Asn1Writer.Encode(this.content.SignatureAlgorithm);
        if (!DerInteger.ArrayEquals(outerAlgorithm, innerAlgorithm))
        {
            throw new System.Security.Cryptography.CryptographicException("Signature algorithms do not match.");
        }
    }

    void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
    {
    }

    void IAsn1Node.WriteTo(Asn1Writer writer)
    {
        // Writes the three parts in decoding order and reuses the raw TBS bytes unchanged.
        writer.WriteSequence(new IAsn1Node[]
        {
            this.tbsCertList,
            this.signatureAlgorithm,
            this.signature
        });
    }

    /// <summary>
    /// Completes the extensions and revoked entries of content that is already set.
    /// CertificateRevocationListCollection.EndElement calls it for each list.
    /// </summary>
    internal void Freeze()
    {
        this.content.Extensions.Complete();
        this.content.RevokedCertificates.Complete();
    }

    public byte[] GetEncoded()
    {
        return Asn1Writer.Encode(this);
    }

    public int? CrlNumber
    {
        get
        {
            // The extension is looked up only once. Its raw data is decoded as a DER integer and
            // narrowed with ToInt32, and a missing extension yields null.
            if (!this.crlNumberLoaded)
            {
                ComponentPro.Security.Certificates.CertificateExtension extension = this.content.Extensions["2.5.29.20"];
                if (extension == null)
                {
                    this.crlNumber = null;
                }
                else
                {
                    this.crlNumber = new int?(DerInteger.Decode(extension.RawData).ToInt32());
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
            return this.content.Extensions;
        }
    }

    public DistinguishedName Issuer
    {
        get
        {
            return this.content.Issuer;
        }
    }

    public ComponentPro.Security.Certificates.KeyAlgorithm KeyAlgorithm
    {
        get
        {
            return this.signatureAlgorithm.GetKeyAlgorithm();
        }
    }

    public DateTime NextUpdate
    {
        get
        {
            return this.content.NextUpdate;
        }
    }

    public RevokedCertificateCollection RevokedCertificates
    {
        get
        {
            return this.content.RevokedCertificates;
        }
    }

    public ComponentPro.Security.Certificates.HashAlgorithmType HashAlgorithm
    {
        get
        {
            return this.signatureAlgorithm.GetHashAlgorithm();
        }
    }

    public DateTime ThisUpdate
    {
        get
        {
            return this.content.ThisUpdate;
        }
    }
}
