/*
 * Holds the version, subject, public key and attribute set of a certification request, and moves
 * them to and from ASN.1. Decoding assigns children by index. EndElement requires version, subject
 * and key, but not attributes, and then completes the key and the attributes. WriteTo always emits
 * the attributes wrapped in Asn1ImplicitTag with tag number 0, even when the set is empty.
 */
using ComponentPro.Security.Cryptography;

internal class CertificationRequestInfo : IAsn1Node
{
    private Asn1SubjectPublicKeyInfo publicKey;

    private Asn1DistinguishedName subject;

    private DerInteger version;

    /// <summary>
    /// Created empty up front, so decoding can fill it and Attributes never returns null.
    /// </summary>
    private CryptographicAttributeCollection attributes = new CryptographicAttributeCollection();

    internal CertificationRequestInfo()
    {
        // New requests get version 1, which PKCS #10 encodes as 0.
        this.version = new DerInteger(0);
    }

    void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
    {
        Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
    }

    IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
    {
        switch (index)
        {
            case 0:
                this.version = new DerInteger();
                return this.version;
            case 1:
                this.subject = new Asn1DistinguishedName();
                return this.subject;
            case 2:
                this.publicKey = new Asn1SubjectPublicKeyInfo();
                return this.publicKey;
            // The child with index 65536 is not stored in a field of its own. It is wrapped around
            // the attribute collection so the decoder fills that collection directly.
            case 65536:
                return new Asn1ImplicitTag(this.attributes, 0, Asn1ElementTag.Set);
            default:
                return null;
        }
    }

    void IAsn1Node.EndElement()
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
        this.publicKey.Complete();
        this.attributes.Complete();
    }

    void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
    {
    }

    void IAsn1Node.WriteTo(Asn1Writer writer)
    {
        writer.WriteSequence(new IAsn1Node[]
        {
            version,
            this.subject,
            this.publicKey,
            new Asn1ImplicitTag(this.attributes, 0, Asn1ElementTag.Set)
        });
    }

    public CryptographicAttributeCollection Attributes
    {
        get
        {
            return this.attributes;
        }
    }

    public Asn1SubjectPublicKeyInfo PublicKey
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

    public DistinguishedName Subject
    {
        get
        {
            return this.subject.Value;
        }
        // Setting null clears the subject. Any other name is wrapped for encoding, and the getter
        // returns the wrapped value.
        set
        {
            if (value == null)
            {
                this.subject = null;
                return;
            }
            this.subject = new Asn1DistinguishedName(value);
        }
    }
}
