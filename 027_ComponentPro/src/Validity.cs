/*
 * Models a validity period as a SEQUENCE of two times, start then end. It is either built from
 * DateTime values for encoding or filled in by the decoder. The getters convert the stored ASN
 * times back to DateTime, and EndDecode requires both times to be present.
 */
using System;
using System.Security;

// <summary>
// Represents the "Validity" type from RFC 5280.
// </summary>
class Validity : IAsnElement
{
	AsnTime notBefore;
	AsnTime notAfter;

    internal Validity()
    {
    }

    internal Validity(DateTime notBefore, DateTime notAfter)
    {
        // Each DateTime is wrapped in an AsnTime, which handles how it is represented.
        this.notBefore = new AsnTime(notBefore);
        this.notAfter = new AsnTime(notAfter);
    }

    public DateTime EffectiveDate
    {
        get
        {
            // This works only after construction with dates or a successful decode; otherwise the
            // field is null.
            return notBefore.ToDateTime();
        }
    }

    public DateTime ExpirationDate
    {
        get
        {
            return notAfter.ToDateTime();
        }
    }
	
	//
	// Implementation of ASN interface.
	//
	
	void IAsnElement.BeginDecode(AsnTag implicitTagClass, bool constructed, int implicitTagNumber)
	{
		AsnDecoder.CheckTag(AsnTag.Sequence, implicitTagClass, constructed);
	}

	IAsnElement IAsnElement.CreateChild(AsnTag implicitTagClass, bool constructed, int implicitTagNumber)
	{
		// The first child is the start time and the second the end time; any further child is
		// skipped by returning null.
		switch (implicitTagNumber)
		{
			case 0:
				notBefore = new AsnTime();
				return notBefore;
			case 1:
				notAfter = new AsnTime();
				return notAfter;
            default:
                return null;
        }
	}

	void IAsnElement.DecodeContent(byte[] data, int offset, int count)
	{
	}

	void IAsnElement.EndDecode()
	{
		if (notBefore == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Effective date not found in certificate.");
		}
		if (notAfter == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Expiration date not found in certificate.");
		}
	}

	void IAsnElement.Encode(AsnEncoder encoder)
	{
		encoder.WriteSequence(new IAsnElement[]{notBefore, notAfter});
	}
}
