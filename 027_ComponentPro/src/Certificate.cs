/*
 * Holds a signed certificate in three parts: the to-be-signed body kept as raw bytes, the
 * signature algorithm, and the signature bit string. It is built in one of two ways: by signing a
 * freshly assembled TbsCertificate with an issuer key, or by decoding DER bytes. When decoding,
 * the decoder fills the parts through CreateChild and EndDecode, and EndDecode then parses the raw
 * body into decodedTbsCertificate. Most accessors read from that parsed body, while hashing and
 * re-encoding use the raw bytes, so the signed bytes are never rebuilt.
 */
using System;

using ComponentPro.Security;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Certificates;

// <summary>
// Represents the "Certificate" type from RFC 5280.
// </summary>
class Certificate : IAsnElement
{
	// Fields of "TBSCertificate"
	AsnRawData tbsCertificate;
	// Fields of "AlgorithmIdentifier"
	AlgorithmIdentifier signatureAlgorithm;
	// Fields of "signatureValue"
	AsnBitString signatureValue;

	// Other fields.
	TbsCertificate decodedTbsCertificate;

    internal Certificate(SigningKey issuerKey, DistinguishedName subject, byte[] serialNumber, DistinguishedName issuer, SubjectPublicKeyInfo subjectPublicKeyInfo, ExtensionCollection extensions, DateTime notBefore, DateTime notAfter)
    {
        // DSA identifiers carry no parameters; every other key algorithm gets an encoded ASN NULL
        // as its parameters.
        if (issuerKey.KeyAlgorithm == ComponentPro.Security.Certificates.KeyAlgorithm.Dsa)
        {
            signatureAlgorithm = new AlgorithmIdentifier(issuerKey.SignatureAlgorithm);
        }
        else
        {
            signatureAlgorithm = new AlgorithmIdentifier(issuerKey.SignatureAlgorithm, new AsnNull().GetEncoded());
        }

        // The same identifier object goes into the body and into the outer field, so the two
        // copies match, as EndDecode requires on the decoding path.
        decodedTbsCertificate = new TbsCertificate(subject, serialNumber, issuer, subjectPublicKeyInfo, signatureAlgorithm, new Validity(notBefore, notAfter));
        foreach (Extension keyValuePair in extensions)
        {
            decodedTbsCertificate.Extensions.Add(keyValuePair);
        }

        // The body is encoded once, and those exact bytes are both signed and stored, so the
        // stored body and the signature agree.
        byte[] tbsCertificateData = EncodeTbsCertificate();

        byte[] bs = issuerKey.Sign(tbsCertificateData);
        // The raw output of Sign is converted into the ASN form for the issuer's key algorithm
        // before it is wrapped in a bit string.
        bs = SignatureConverter.ToAsn(bs, issuerKey.KeyAlgorithm);

        tbsCertificate = new AsnRawData(tbsCertificateData);
        signatureValue = new AsnBitString(bs, 0);
    }

    internal byte[] EncodeTbsCertificate()
    {
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        AsnEncoder encoder = new AsnEncoder(ms);
        encoder.Begin();
        encoder.Write(decodedTbsCertificate);
        encoder.End();
        // Flush comes before ToArray so that bytes still held by the encoder reach the stream.
        encoder.Flush();

        return ms.ToArray();
    }
	
	// <param name="encodedData">ASN element encoded according to the Distinguished Encoding Rules (DER).</param>
	public Certificate(byte[] encodedData): base()
	{
        // Decode drives the IAsnElement members below. EndDecode throws CryptographicException
        // when a part is missing or the two algorithm identifiers differ.
        AsnDecoder.Decode(this, encodedData);
	}

    public byte[] SerialNumber
	{
		get 
		{ 
			return decodedTbsCertificate.SerialNumber; 
		}
	}

	public AlgorithmIdentifier SignatureAlgorithm
	{
		get 
		{
			return signatureAlgorithm;
		}
	}

	public DistinguishedName Issuer
	{
		get 
		{ 
			return decodedTbsCertificate.Issuer;
		}
	}

	public DistinguishedName Subject
	{
		get 
		{ 
			return decodedTbsCertificate.Subject;
		}
	}

	public AlgorithmIdentifier PublicKeyAlgorithm
	{
		get 
		{ 
			return decodedTbsCertificate.SubjectPublicKeyInfo.Algorithm; 
		}
	}

	public byte[] GetPublicKey()
	{
		return decodedTbsCertificate.SubjectPublicKeyInfo.GetPublicKey();
	}

	public DateTime EffectiveDate
	{
		get 
		{ 
			return decodedTbsCertificate.Validity.EffectiveDate;
		}
	}

	public DateTime ExpirationDate
	{
		get 
		{ 
			return decodedTbsCertificate.Validity.ExpirationDate;
		}
	}

	public ExtensionCollection Extensions
	{
		get 
		{ 
			return decodedTbsCertificate.Extensions; 
		}
	}

	public byte[] ComputeTbsHash()
	{
		// Uses the outer signature algorithm; an algorithm with no hash function raises
		// CertificateException naming its OID.
		HashFunction hashFunction = signatureAlgorithm.CreateHashFunction();
		if (hashFunction == null)
		{
			throw new CertificateException(string.Format("Unsupported hash algorithm ({0}).", signatureAlgorithm.Oid.Value));
		}

		// Hashes the raw body bytes exactly as stored, which are the bytes that were signed.
		return hashFunction.ComputeHash(tbsCertificate.Value);
	}

	public byte[] Signature
	{
		get 
		{ 
			return signatureValue.Value;
		}
	}

	
	void IAsnElement.BeginDecode(AsnTag tag, bool constructed, int tagNumber)
	{
		AsnDecoder.CheckTag(AsnTag.Sequence, tag, constructed);
	}

	IAsnElement IAsnElement.CreateChild(AsnTag tag, bool constructed, int index)
	{
		// Children are matched by position: body, then algorithm, then signature. Any further
		// child is ignored by returning null.
		switch (index)
		{
			case 0:
				tbsCertificate = new AsnRawData();
				return tbsCertificate;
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
		if (tbsCertificate == null)
		{
			throw new System.Security.Cryptography.CryptographicException("TBSCertificate not found in certificate.");
		}
		if (signatureAlgorithm == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Signature algorithm not found in certificate.");
		}
		if (signatureValue == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Signature not found in certificate.");
		}
		// The body is parsed only after all three parts are known to be present, using the raw
		// bytes captured at index 0.
		decodedTbsCertificate = new TbsCertificate();
		AsnDecoder.Decode(decodedTbsCertificate, tbsCertificate.Value);

		// Verify that the two copies of the signature algorithm are the same.

		byte[] a = AsnEncoder.Encode(signatureAlgorithm);
		byte[] b = AsnEncoder.Encode(decodedTbsCertificate.Signature);
		// The outer identifier and the one inside the body are both encoded and compared; a
		// difference throws.
		if (!AsnInteger.AreEqual(a, b))
		{
			throw new System.Security.Cryptography.CryptographicException("Signature algorithms do not match.");
		}
	}

	void IAsnElement.Encode(AsnEncoder encoder)
	{
		// Writes the raw body back unchanged, which keeps the signature valid.
		encoder.WriteSequence(new IAsnElement[]{tbsCertificate, signatureAlgorithm, signatureValue});
	}
}
