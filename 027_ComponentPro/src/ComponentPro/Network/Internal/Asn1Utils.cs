/*
 * Picks a signature algorithm OID and a digest for a hash and key algorithm pair, then signs data
 * with either a caller's private key or a newly generated key pair. Both public constructors run
 * the private one first, so an unsupported or DSA-incompatible hash throws before any key is
 * stored or generated. Sign hashes the data itself and passes the digest to whichever key is
 * present, preferring the supplied private key.
 */
using System;
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Certificates;

namespace ComponentPro.Network.Internal
{
	// Mini PKCS implementation to excapsulate cryptographic operations
	// required in private-key security.

	internal class Asn1Utils
	{
		// Fields.

		private readonly HashAlgorithmType m_hashAlgorithm;
		private readonly Asn1ObjectId m_signatureAlgorithm;
		private readonly Asn1DigestType m_digestType;
		private readonly KeyAlgorithmType m_keyAlgorithm;
		private readonly PrivateKey m_privateKey;
		private readonly AsymmetricKeyPair m_keyPair;

		// Constructors.

		private Asn1Utils(HashAlgorithmType hashAlgorithm, KeyAlgorithmType keyAlgorithm)
		{
			switch (hashAlgorithm)
			{
				case HashAlgorithmType.MD5:
					{
						// Only SHA-1 is accepted with DSA; every other hash in this switch throws
						// for DSA keys.
						if (keyAlgorithm == KeyAlgorithmType.Dsa)
							throw new CryptographicException("MD5 cannot be used with DSA.");

						m_signatureAlgorithm = new Asn1ObjectId("1.2.840.113549.1.1.4");
						m_digestType = Asn1DigestType.Md5;

						break;
					}
				case HashAlgorithmType.SHA1:
					{
						// SHA-1 is the one case with a separate identifier for DSA; every other
						// key algorithm gets the other identifier.
						if (keyAlgorithm == KeyAlgorithmType.Dsa)
						{
							m_signatureAlgorithm = new Asn1ObjectId("1.2.840.10040.4.3");
						}
						else
						{
							m_signatureAlgorithm = new Asn1ObjectId("1.2.840.113549.1.1.5");
						}
						m_digestType = Asn1DigestType.Sha1;

						break;
					}
				case HashAlgorithmType.SHA256:
					{
						if (keyAlgorithm == KeyAlgorithmType.Dsa)
							throw new CryptographicException("SHA-256 cannot be used with DSA.");

						m_signatureAlgorithm = new Asn1ObjectId("1.2.840.113549.1.1.11");
						m_digestType = Asn1DigestType.Sha256;

						break;
					}
				case HashAlgorithmType.SHA384:
					{
						if (keyAlgorithm == KeyAlgorithmType.Dsa)
							throw new CryptographicException("SHA-384 cannot be used with DSA.");

						m_signatureAlgorithm = new Asn1ObjectId("1.2.840.113549.1.1.12");
						m_digestType = Asn1DigestType.Sha384;

						break;
					}
				case HashAlgorithmType.SHA512:
					{
						if (keyAlgorithm == KeyAlgorithmType.Dsa)
							throw new CryptographicException("SHA-512 cannot be used with DSA.");

						m_signatureAlgorithm = new Asn1ObjectId("1.2.840.113549.1.1.13");
						m_digestType = Asn1DigestType.Sha512;

						break;
					}
				default:
					throw new ArgumentException("Unsupported signature hash algorithm.", "signatureHashAlgorithm");
			}

			m_keyAlgorithm = keyAlgorithm;
			m_hashAlgorithm = hashAlgorithm;
		}

		public Asn1Utils(HashAlgorithmType hashAlgorithm, PrivateKey privateKey) :
			this(hashAlgorithm, privateKey.KeyAlgorithm)
		{
			m_privateKey = privateKey;
		}

		public Asn1Utils(HashAlgorithmType hashAlgorithm, KeyAlgorithmType keyAlgorithm, int keySize) :
			this(hashAlgorithm, keyAlgorithm)
		{
			m_keyPair = new AsymmetricKeyPair();
			AsymmetricKeyType keyType;

			// The private constructor only screens DSA pairings, so a key algorithm other than RSA
			// or DSA is rejected here instead.
			switch (keyAlgorithm)
			{
				case KeyAlgorithmType.Rsa:
					keyType = AsymmetricKeyType.Rsa;
					break;
				case KeyAlgorithmType.Dsa:
					keyType = AsymmetricKeyType.Dsa;
					break;
				default:
					throw new ArgumentOutOfRangeException("keyAlgorithm", keyAlgorithm, "Unsupported key algorithm.");
			}

			m_keyPair.Generate(keyType, keySize);
		}

		// Properties.

		public Asn1ObjectId SignatureAlgorithm
		{
			get { return m_signatureAlgorithm; }
		}

		public KeyAlgorithmType KeyAlgorithm
		{
			get { return m_keyAlgorithm; }
		}

		// Methods.

		public PublicKeyInfo GetPublicKey()
		{
			// m_keyPair is set only by the key-generating constructor, so these two methods need
			// an instance made that way.
			return m_keyPair.GetPublicKey();
		}

		public PrivateKeyInfo GetPrivateKey()
		{
			return m_keyPair.GetPrivateKey();
		}

		public byte[] Sign(byte[] data)
		{
			// The data is hashed here with the chosen digest, so the keys receive the digest and
			// not the raw data.
			byte[] result = HashHelper.ComputeHash(m_digestType, data);

			if (m_privateKey != null)
				return m_privateKey.SignHash(result, m_hashAlgorithm, true);

			return m_keyPair.SignHash(result, m_hashAlgorithm);
		}
	}
}
