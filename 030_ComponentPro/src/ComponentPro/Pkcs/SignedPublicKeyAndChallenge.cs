/*
 * Parses a signed public-key-and-challenge structure from DER bytes and checks it. The codec fills
 * three top-level members by position: the encoded inner structure, the signature algorithm
 * identifier and the signature bits. DecodingCompleted then requires all three and decodes the
 * inner bytes a second time into a PublicKeyAndChallenge. VerifySignature hashes the encoded inner
 * bytes with the identifier's hash, verifies them against the inner key, and then compares the
 * challenge.
 */
using System.Security.Cryptography;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;

namespace ComponentPro.Pkcs {
	class SignedPublicKeyAndChallenge : Asn1CodecValue {
		Asn1EncodedValue encodedPublicKeyAndChallenge;
		AlgorithmIdentifier algorithm;
		AsnBitString signature;
		PublicKeyAndChallenge publicKeyAndChallenge;

		/// <summary>
		/// The bytes go straight to the codec with no text unwrapping, so they must already be DER.
		/// A missing member throws from DecodingCompleted during construction.
		/// </summary>
		public SignedPublicKeyAndChallenge(byte[] data) {
			Codec.DecodeDirect(this, data);
		}

		/// <summary>
		/// A hash or key type that isn't handled throws CryptographicException. A signature that
		/// fails, or a challenge that differs, returns false. The challenge is compared with string
		/// !=, which is ordinal and case-sensitive, and only after the signature has passed; for
		/// example, "abc" and "ABC" don't match.
		/// </summary>
		public bool VerifySignature(string challenge) {
			HashAlgorithm hashAlgorithm;
			switch (algorithm.GetHashAlgorithmType()) {
				case HashAlgorithmType.MD5:
					hashAlgorithm = MD5.Create();
					break;

				case HashAlgorithmType.SHA1:
					hashAlgorithm = SHA1.Create();
					break;

				case HashAlgorithmType.SHA256:
					hashAlgorithm = (HashAlgorithm)CryptoHelper.CreateFromName("SHA256", true);
					break;

				case HashAlgorithmType.SHA384:
					hashAlgorithm = (HashAlgorithm)CryptoHelper.CreateFromName("SHA384", true);
					break;

				case HashAlgorithmType.SHA512:
					hashAlgorithm = (HashAlgorithm)CryptoHelper.CreateFromName("SHA512", true);
					break;

				default:
					throw new CryptographicException("Unsupported hash algorithm.");
			}

			switch (algorithm.GetKeyAlgorithmType()) {
				case KeyAlgorithmType.RSA:
					RSAParameters rsaParameters = publicKeyAndChallenge.PublicKeyInfo.ToRSAParameters();
					// FipsAlgorithmsOnly chooses the framework provider over the Patched one; both
					// branches import the same key parameters.
					if (!SecuritySettings.FipsAlgorithmsOnly) {
						PatchedRSACryptoServiceProvider rsa = new PatchedRSACryptoServiceProvider();
						rsa.ImportParameters(rsaParameters);
						if (!rsa.VerifyData(encodedPublicKeyAndChallenge.Value, hashAlgorithm, signature.Value))
							return false;
					}
					else {
						RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
						rsa.ImportParameters(rsaParameters);
						if (!rsa.VerifyData(encodedPublicKeyAndChallenge.Value, hashAlgorithm, signature.Value))
							return false;
					}
					break;

				case KeyAlgorithmType.DSA:
					DSAParameters dsaParameters = publicKeyAndChallenge.PublicKeyInfo.ToDSAParameters();
					if (!SecuritySettings.FipsAlgorithmsOnly) {
						PatchedDSACryptoServiceProvider dsa = new PatchedDSACryptoServiceProvider();
						dsa.ImportParameters(dsaParameters);
						if (!dsa.VerifyData(encodedPublicKeyAndChallenge.Value, hashAlgorithm, signature.Value))
							return false;
					}
					else {
						DSACryptoServiceProvider dsa = new DSACryptoServiceProvider();
						dsa.ImportParameters(dsaParameters);
						if (!dsa.VerifyData(encodedPublicKeyAndChallenge.Value, signature.Value))
							return false;
					}
					break;

				default:
					throw new CryptographicException("Unsupported signature algorithm.");
			}

			if (publicKeyAndChallenge.Challenge != challenge)
				return false;

			return true;
		}

		public RsaDsaPublicKeyInfo PublicKeyInfo {
			get {
				return publicKeyAndChallenge.PublicKeyInfo;
			}
		}

		#region Codec support

		void Asn1CodecValue.DecodeValue(Asn1Type type, bool constructed, int length) {
			Codec.CheckType(Asn1Type.Sequence, type, constructed);
		}

		/// <summary>
		/// Each of indexes 0 to 2 creates its member afresh. An index that never appears leaves its
		/// field null, which DecodingCompleted catches.
		/// </summary>
		Asn1CodecValue Asn1CodecValue.CreateDecodingValue(Asn1Type type, bool constructed, int tagIndex) {
			switch (tagIndex) {
				case 0:
					encodedPublicKeyAndChallenge = new Asn1EncodedValue();
					return encodedPublicKeyAndChallenge;

				case 1:
					algorithm = new AlgorithmIdentifier();
					return algorithm;

				case 2:
					signature = new AsnBitString();
					return signature;
			}

			return null;
		}

		void Asn1CodecValue.DecodeContent(byte[] buffer, int offset, int count) {
		}

		void Asn1CodecValue.DecodingCompleted() {
			if (encodedPublicKeyAndChallenge == null) {
				throw new CryptographicException("Public key and challenge not found in SPKAC.");
			}

			if (algorithm == null) {
				throw new CryptographicException("Signature algorithm not found in SPKAC.");
			}

			if (signature == null) {
				throw new CryptographicException("Signature not found in SPKAC.");
			}

			publicKeyAndChallenge = new PublicKeyAndChallenge();
			// The inner structure is decoded here during construction, so PublicKeyInfo and
			// VerifySignature find publicKeyAndChallenge set on any object the constructor
			// returns.
			Codec.DecodeDirect(publicKeyAndChallenge, encodedPublicKeyAndChallenge.Value);
		}

		void Asn1CodecValue.EncodeValue(Asn1Writer writer) {
			Asn1CodecValue[] contents = new Asn1CodecValue[3];
			contents[0] = encodedPublicKeyAndChallenge;
			contents[1] = algorithm;
			contents[2] = signature;
			writer.WriteMembers(contents);
		}
		#endregion
	}
}
