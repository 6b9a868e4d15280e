/*
 * Decodes a signed public key and challenge made of three parts: a raw inner body, a signature
 * algorithm and a signature. After decoding, EndDecode parses the raw body into a
 * PublicKeyAndChallenge. Verify checks the signature over the raw bytes with the public key found
 * inside that body, then compares the challenge text. Decoding must succeed before Verify or
 * SubjectPublicKeyInfo are used.
 */
using System.Security.Cryptography;
using ComponentPro.Security;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Certificates;

// <summary>
// Represents the "SignedPublicKeyAndChallenge" type.
// </summary>
class SignedPublicKeyAndChallenge : IAsnElement
{
	// Fields of "SignedPublicKeyAndChallenge"
	AsnRawData publicKeyAndChallengeData;
	// Fields of "AlgorithmIdentifier"
	AlgorithmIdentifier signatureAlgorithm;
	// Fields of "signatureValue"
	AsnBitString signatureValue;

	// Other fields.
	PublicKeyAndChallenge publicKeyAndChallenge;
	

    public SignedPublicKeyAndChallenge(byte[] encodedData)
    {
        AsnDecoder.Decode(this, encodedData);
    }

    public bool Verify(string challenge)
    {
        // Verify that PublicKeyAndChallenge is signed by its private key.

        ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm = signatureAlgorithm.GetHashAlgorithm();
        // The hash algorithm is taken from the signature algorithm and rebuilt as a plain hash
        // identifier to obtain a hash function. If none is available, CryptographicException is
        // thrown.
        AlgorithmIdentifier algId = AlgorithmIdentifier.FromHashAlgorithm(hashAlgorithm);
        HashFunction hf = algId.CreateHashFunction();
        if (hf == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Unsupported hash algorithm.");
        }
        // The digest covers the raw inner bytes as received, which are the bytes that were signed.
        byte[] digest = hf.ComputeHash(publicKeyAndChallengeData.Value);

        using (RsaProvider rsa = new RsaProvider())
        {
            // The verifying key is the one embedded in the signed body, so the check shows only
            // that the body was signed with the matching private key.
            rsa.ImportPublicKey(publicKeyAndChallenge.SubjectPublicKeyInfo);
            if (!rsa.VerifyHash(digest, hashAlgorithm, signatureValue.Value))
            {
                return false;
            }
        }

        // Verify challenge.

        if (publicKeyAndChallenge.Challenge != challenge)
        {
            // The challenge comparison is ordinal and case-sensitive, and it is reached only after
            // the signature has passed.
            return false;
        }

        return true;
    }

	public SubjectPublicKeyInfo SubjectPublicKeyInfo
	{
		get 
		{ 
			return publicKeyAndChallenge.SubjectPublicKeyInfo;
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
		switch (implicitTagNumber)
		{
			case 0:
				publicKeyAndChallengeData = new AsnRawData();
				return publicKeyAndChallengeData;
			case 1:
				signatureAlgorithm = new AlgorithmIdentifier();
				return signatureAlgorithm;
			case 2:
				signatureValue = new AsnBitString();
				return signatureValue;
			default:
				return null;
		}
	}

    void IAsnElement.DecodeContent(byte[] data, int offset, int count)
    {
    }

    void IAsnElement.EndDecode()
	{
		if (publicKeyAndChallengeData == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Public key and challenge not found in SPKAC.");
		}
		if (signatureAlgorithm == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Signature algorithm not found in SPKAC.");
		}
		if (signatureValue == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Signature not found in SPKAC.");
		}

		// Decode fields of PublicKeyAndChallenge.

		publicKeyAndChallenge = new PublicKeyAndChallenge();
		// The inner body is parsed from the same raw bytes that Verify later hashes.
		AsnDecoder.Decode(publicKeyAndChallenge, publicKeyAndChallengeData.Value);
	}

	void IAsnElement.Encode(AsnEncoder encoder)
	{
		encoder.WriteSequence(new IAsnElement[]{publicKeyAndChallengeData, signatureAlgorithm, signatureValue});
	}
}
