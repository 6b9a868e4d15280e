/*
 * Models an authority key identifier as a SEQUENCE holding one implicitly tagged [0] octet string.
 * It is either built from raw key bytes for encoding or filled in by the decoder through the
 * IAsnElement callbacks.
 */
using ComponentPro.Security;

class AuthorityKeyIdentifier : IAsnElement
{
    AsnOctetString keyIdentifier;

    public AuthorityKeyIdentifier(byte[] keyIdentifier)
    {
        this.keyIdentifier = new AsnOctetString(keyIdentifier);
    }

    public byte[] KeyIdentifier
    {
        get
        {
            // This is null when a decoded SEQUENCE had no child at index 65536, so callers must
            // handle a missing identifier.
            if (keyIdentifier == null)
            {
                return null;
            }
            return keyIdentifier.Value;
        }
    }

    internal AuthorityKeyIdentifier()
    {
    }

    void IAsnElement.BeginDecode(AsnTag tag, bool constructed, int tagNumber)
    {
        AsnDecoder.CheckTag(AsnTag.Sequence, tag, constructed);
    }

    IAsnElement IAsnElement.CreateChild(AsnTag tag, bool constructed, int index)
    {
        // Only the child at index 65536 is kept; any other child gets null and is skipped.
        if (index == 65536)
        {
            keyIdentifier = new AsnOctetString();
            return new AsnImplicitTag(keyIdentifier, 0, AsnTag.OctetString);
        }
        return null;
    }

    void IAsnElement.DecodeContent(byte[] data, int offset, int count)
    {
    }

    void IAsnElement.EndDecode()
    {
    }

    void IAsnElement.Encode(AsnEncoder encoder)
    {
        encoder.WriteSequence(new IAsnElement[] { new AsnImplicitTag(keyIdentifier, 0, AsnTag.OctetString) });
    }
}
