/*
 * Decodes a SEQUENCE holding a subject public key info followed by a challenge string, and can
 * encode it again from those two fields. It is only created internally, empty, and filled by the
 * decoder. EndDecode rejects input that is missing either part.
 */
using ComponentPro.Security.Certificates;

// <summary>
// Represents the "PublicKeyAndChallenge" type.
// </summary>
class PublicKeyAndChallenge : IAsnElement
{
	SubjectPublicKeyInfo publicKeyInfo;
	AsnIA5String challenge;

    internal PublicKeyAndChallenge()
    {
    }

	public string Challenge
	{
		get
		{
			// Reads the decoded IA5 string; the field is set only during decoding.
			return challenge.ToString();
		}
	}

	public System.Security.Cryptography.RSAParameters GetRSAParameters()
	{
		return publicKeyInfo.GetRSAParameters();
	}

	public SubjectPublicKeyInfo SubjectPublicKeyInfo
	{
		get 
		{ 
			return publicKeyInfo;
		}
	}
	
	
	// Implementation of ASN interface.

	void IAsnElement.BeginDecode(AsnTag implicitTagClass, bool constructed, int implicitTagNumber)
	{
		AsnDecoder.CheckTag(AsnTag.Sequence, implicitTagClass, constructed);
	}

	IAsnElement IAsnElement.CreateChild(AsnTag implicitTagClass, bool constructed, int implicitTagNumber)
	{
		// Position 0 is the key info and position 1 the challenge; further children return null
		// and are skipped.
		switch (implicitTagNumber)
		{
			case 0:
				publicKeyInfo = new SubjectPublicKeyInfo();
				return publicKeyInfo;
			case 1:
				challenge = new AsnIA5String();
				return challenge;
			default:
				return null;
		}
	}

    void IAsnElement.DecodeContent(byte[] data, int offset, int count)
    {
    }

    void IAsnElement.EndDecode()
	{
		if (publicKeyInfo == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Public key info not found in public key and challenge.");
		}
		if (challenge == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Challenge not found in public key and challenge.");
		}
	}

	void IAsnElement.Encode(AsnEncoder encoder)
	{
		encoder.WriteSequence(new IAsnElement[] { publicKeyInfo, challenge });
	}
}
