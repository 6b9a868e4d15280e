/*
 * Holds the parameters of password-based encryption in two forms. PBES2Parameter pairs a key
 * derivation AlgorithmIdentifier with an encryption one, creating each fresh in Factory by element
 * position, and AfterDecoding throws CryptographicException if either never arrived. PBEParameter
 * keeps a salt and an iteration count in fixed objects that Factory hands back by position, and
 * records reaching the second element so that AfterDecoding can reject a truncated sequence. Both
 * encode their two fields as a sequence in declaration order.
 */
using ComponentPro;
using System.Security.Cryptography;

namespace ComponentPro.Net.Asn1.Cms {
	/// <summary>
	///PBES2-params ::= SEQUENCE {
	///	keyDerivationFunc AlgorithmIdentifier {{PBES2-KDFs}},
	///	encryptionScheme AlgorithmIdentifier {{PBES2-Encs}} }
	/// </summary>
	internal class PBES2Parameter : IAsn1Type {
		private AlgorithmIdentifier keyDerivationFunc;
		private AlgorithmIdentifier encryptionScheme;

		public PBES2Parameter()
			: base() {
		}

		public PBES2Parameter(AlgorithmIdentifier keyDerivationFunc, AlgorithmIdentifier encryptionScheme) {
			this.keyDerivationFunc = keyDerivationFunc;
			this.encryptionScheme = encryptionScheme;
		}

		public AlgorithmIdentifier KeyDerivationFunc {
			get { return keyDerivationFunc; }
		}

		public AlgorithmIdentifier KeyEncryptionScheme {
			get { return encryptionScheme; }
		}

		void IAsn1Type.AfterTLV(Asn1Tag expectedtag, bool isexplicit, int index) {
			GeneralDispose.ThrowHelperFalseArg(Asn1Tag.Sequence, expectedtag, isexplicit);
		}

		IAsn1Type IAsn1Type.Factory(Asn1Tag tag, bool isexplicit, int index) {
			int tid = index;
			switch (tid) {
				case 0:
					// A new object is created per decode, so decoding into a reused instance
					// replaces earlier values instead of merging.
					keyDerivationFunc = new AlgorithmIdentifier();
					return keyDerivationFunc;
				case 1:
					encryptionScheme = new AlgorithmIdentifier();
					return encryptionScheme;
				default:
					return null;
			}
		}

		void IAsn1Type.DataDecode(byte[] ba, int b, int i) {
		}

		/// <summary>
		/// Both checks catch a sequence with fewer than two elements, since the fields are only set
		/// in Factory.
		/// </summary>
		void IAsn1Type.AfterDecoding() {
			if (keyDerivationFunc == null)
				throw new CryptographicException("Key derivation algorithm not found in PBES2Parameters.");
			if (encryptionScheme == null)
				throw new CryptographicException("Key encryption algorithm not found in PBES2Parameters.");
		}

		void IAsn1Type.GetTLV(TLVEncoder encoder) {
			encoder.WriteTLV(keyDerivationFunc, encryptionScheme);
		}
	}

	/// <summary>
	/// PBE parameter based on old PKCS#5 structure.
	/// PBEParameter ::= SEQUENCE {
	///		salt OCTET STRING,
	///		iterationCount INTEGER }
	/// </summary>
	internal class PBEParameter : IAsn1Type {
		/// <summary>
		/// Set only when Factory reaches element 1; a sequence holding just the salt leaves it
		/// false.
		/// </summary>
		private bool flag_end;
		private readonly OctetString salt = new OctetString();
		private readonly IntegerEx iterationCount = new IntegerEx();

		public PBEParameter()
			: base() {
		}

		/// <summary>
		/// These assignments replace the empty objects from the field initializers.
		/// </summary>
		public PBEParameter(byte[] salt, int iterationCount) {
			this.salt = new OctetString(salt);
			this.iterationCount = new IntegerEx(iterationCount);
		}

		public byte[] GetSalt() {
			// Returns a copy, so a caller editing the array doesn't change the array that
			// salt.Value returned.
			return (byte[])salt.Value.Clone();
		}

		public int IterationCount {
			get { return iterationCount.GetInt(); }
		}

		void IAsn1Type.AfterTLV(Asn1Tag expectedtag, bool isexplicit, int index) {
			GeneralDispose.ThrowHelperFalseArg(Asn1Tag.Sequence, expectedtag, isexplicit);
		}

		IAsn1Type IAsn1Type.Factory(Asn1Tag tag, bool isexplicit, int index) {
			int tid = index;
			switch (tid) {
				case 0:
					return salt;
				case 1:
					flag_end = true;
					return iterationCount;
				default:
					return null;
			}
		}

		void IAsn1Type.DataDecode(byte[] ba, int b, int i) {
		}

		void IAsn1Type.AfterDecoding() {
			// Rejects input that ended before the iteration count, for example one holding only a
			// salt.
			if (!flag_end)
				throw new CryptographicException("Invalid PBEParameter.");
		}

		void IAsn1Type.GetTLV(TLVEncoder encoder) {
			encoder.WriteTLV(salt, iterationCount);
		}
	}
}
