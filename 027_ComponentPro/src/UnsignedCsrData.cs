/*
 * Decodes a request body SEQUENCE holding a version, a subject name, a subject public key info and
 * an implicitly tagged [0] set of attributes, and encodes the same four parts. The decoder fills
 * the fields through CreateChild. EndDecode insists on the first three and then normalizes the key
 * info. The attribute collection exists from construction, so it stays empty rather than null when
 * the input has no attributes.
 */
using System;

using ComponentPro.Security;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Certificates;

// <summary>
// Represents the "UnsignedCSRdata" type.
// </summary>
class UnsignedCsrData : IAsnElement
{
    // Fields of "UnsignedCSRdata"
    AsnInteger version;
    AsnName subject;
    SubjectPublicKeyInfo publicKeyInfo;

    // Other fields.
    AttributeCollection attributes = new AttributeCollection();

    internal UnsignedCsrData()
    {
    }

    public DistinguishedName Subject
    {
        get
        {
            // This is usable only after decoding, since subject is set only by CreateChild.
            return subject.Value;
        }
    }

    public AttributeCollection Attributes
    {
        get
        {
            return attributes;
        }
    }

    public SubjectPublicKeyInfo SubjectPublicKeyInfo
    {
        get
        {
            return publicKeyInfo;
        }
    }

    //
    // Implementation of ASN interface.
    //

    void IAsnElement.BeginDecode(AsnTag tag, bool constructed, int tagNumber)
    {
        AsnDecoder.CheckTag(AsnTag.Sequence, tag, constructed);
    }

    IAsnElement IAsnElement.CreateChild(AsnTag tag, bool constructed, int index)
    {
        switch (index)
        {
            case 0:
                version = new AsnInteger();
                return version;
            case 1:
                subject = new AsnName();
                return subject;
            case 2:
                publicKeyInfo = new SubjectPublicKeyInfo();
                return publicKeyInfo;
            case 65536:
                // The child at index 65536 is decoded straight into the existing attribute
                // collection through an implicit [0] SET wrapper.
                return new AsnImplicitTag(attributes, 0, AsnTag.Set);
            default:
                return null;
        }
    }

    void IAsnElement.DecodeContent(byte[] data, int offset, int count)
    {
    }

    void IAsnElement.EndDecode()
    {
        if (version == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Version not found in public key and challenge.");
        }
        if (subject == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Subject not found in public key and challenge.");
        }
        if (publicKeyInfo == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Public key info not found in public key and challenge.");
        }

        // Normalization runs after the presence checks, so it never sees a missing key info.
        publicKeyInfo.Normalize();
    }

    void IAsnElement.Encode(AsnEncoder encoder)
    {
        // The attributes are written even when the collection is empty.
        encoder.WriteSequence(new IAsnElement[] { version, subject, publicKeyInfo, new AsnImplicitTag(attributes, 0, AsnTag.Set) });
    }
}
