/*
 * Models an encrypted content block made of a content type, an encryption algorithm identifier and
 * optional encrypted bytes. Decoding fills the type and algorithm by position and reads the bytes
 * through an implicitly tagged [0] octet string, which may be absent. Encoding writes the bytes
 * only when they are present. CreateDecipherWithEncryptedKey turns the algorithm identifier into a
 * SymmetricAlgorithm keyed with a supplied key.
 */
using System.Security.Cryptography;

namespace ComponentPro.Pkcs {
	class EncryptedContentInfo : Asn1CodecValue {
		Asn1Oid contentType;
		AlgorithmIdentifier encryptionAlgorithm;
		AsnOctetString encryptedContent;

		public EncryptedContentInfo() {
		}

		public EncryptedContentInfo(ContentInfo contentInfo, AlgorithmIdentifier encryptionAlgorithm) {
			this.contentType = new Asn1Oid(contentInfo.ContentType);
			this.encryptedContent = new AsnOctetString(contentInfo.Content, false);
			this.encryptionAlgorithm = encryptionAlgorithm;
		}

		/// <summary>
		/// The copy shares the type and algorithm objects with the original, but builds a new
		/// octet-string wrapper from the same Value.
		/// </summary>
		public EncryptedContentInfo ShallowCopy() {
			EncryptedContentInfo newInfo = new EncryptedContentInfo();
			newInfo.contentType = contentType;
			newInfo.encryptionAlgorithm = encryptionAlgorithm;
			if (encryptedContent != null) {
				newInfo.encryptedContent = new AsnOctetString(encryptedContent.Value, true);
			}
			return newInfo;
		}

		public Asn1Oid ContentType {
			get {
				return contentType;
			}
		}

		public AlgorithmIdentifier ContentEncryptionAlgorithm {
			get {
				return encryptionAlgorithm;
			}
		}

		public byte[] EncryptedContent {
			get {
				if (encryptedContent == null) {
					return null;
				}

				return encryptedContent.Value;
			}
			set {
				encryptedContent = new AsnOctetString(value, false);
			}
		}

		#region Codec support

		void Asn1CodecValue.EncodeValue(Asn1Writer writer) {
			Asn1CodecValue[] contents;
			if (encryptedContent == null) {
				contents = new Asn1CodecValue[2];
				contents[0] = contentType;
				contents[1] = encryptionAlgorithm;
			}
			else {
				contents = new Asn1CodecValue[3];
				contents[0] = contentType;
				contents[1] = encryptionAlgorithm;
				// OctetStringContainer writes the octet string as its single member, inside the
				// implicit [0] wrapper.
				contents[2] = new Asn1ImplicitValue(new OctetStringContainer(this.encryptedContent), 0, Asn1Type.Sequence);
			}
			writer.WriteMembers(contents);
		}

		Asn1CodecValue Asn1CodecValue.CreateDecodingValue(Asn1Type type, bool constructed, int tagIndex) {
			switch (tagIndex) {
				case 0:
					contentType = new Asn1Oid();
					return contentType;

				case 1:
					encryptionAlgorithm = new AlgorithmIdentifier();
					return encryptionAlgorithm;

				// The octet string is created only when this tagged member appears, so
				// EncryptedContent stays null for input that lacks it.
				case 65536:
					encryptedContent = new AsnOctetString();
					return new Asn1ImplicitValue(encryptedContent, 0, Asn1Type.OctetString);
			}

			return null;
		}

		void Asn1CodecValue.DecodeValue(Asn1Type type, bool constructed, int length) {
			Codec.CheckType(Asn1Type.Sequence, type, constructed);
		}

		void Asn1CodecValue.DecodeContent(byte[] buffer, int offset, int count) {
		}

		/// <summary>
		/// The encrypted bytes are optional, so only the type and the algorithm are required.
		/// </summary>
		void Asn1CodecValue.DecodingCompleted() {
			if (contentType == null) {
				throw new CryptographicException("Content info does not contain a type.");
			}

			if (encryptionAlgorithm == null) {
				throw new CryptographicException("Content info does not contain an encryption algorithm.");
			}
		}
		#endregion

		/// <summary>
		/// The size in bits comes from the key length; for example, a 16-byte key asks for 128
		/// bits. A null result means the identifier names no usable algorithm, and the OID appears
		/// in the exception message. The key is assigned after the object is created, so
		/// SymmetricAlgorithm's Key setter throws if the length doesn't suit the algorithm.
		/// </summary>
		internal SymmetricAlgorithm CreateDecipherWithEncryptedKey(byte[] encryptedKey) {
			SymmetricAlgorithm sa = encryptionAlgorithm.CreateSymmetricAlgorithmWithZeroIV(encryptedKey.Length * 8);
			if (sa == null) {
				throw new CryptographicException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unsupported encryption algorithm ({0}).", encryptionAlgorithm.Oid));
			}
			sa.Key = encryptedKey;
			return sa;
		}
	}
}
