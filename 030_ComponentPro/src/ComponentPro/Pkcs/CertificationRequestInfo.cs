/*
 * Holds the decoded body of a certification request: a version, an encoded subject, public key
 * info and an attribute set. The codec fills the first three by position and routes the implicitly
 * tagged [0] SET into attrs. Because attrs is created with the object, Attributes is never null,
 * even when the set is absent. DecodingCompleted requires the three positional members and then
 * validates the key; EncodeValue always writes all four.
 */
using System;
using System.Security.Cryptography;

namespace ComponentPro.Pkcs
{
	class CertificationRequestInfo : Asn1CodecValue
	{
		Asn1Integer version;
		EncodedName subject;
		RsaDsaPublicKeyInfo publicKeyInfo;
		AttributeCollection attrs = new AttributeCollection();

		internal CertificationRequestInfo() {
		}

		public DistinguishedName Subject {
			get {
				return subject.Value;
			}
		}

		public AttributeCollection Attributes {
			get {
				return attrs;
			}
		}

		public RsaDsaPublicKeyInfo PublicKeyInfo {
			get {
				return publicKeyInfo;
			}
		}

		void Asn1CodecValue.DecodeValue(Asn1Type type, bool constructed, int length) {
			Codec.CheckType(Asn1Type.Sequence, type, constructed);
		}

		Asn1CodecValue Asn1CodecValue.CreateDecodingValue(Asn1Type type, bool constructed, int tagIndex) {
			switch (tagIndex) {
				case 0:
					version = new Asn1Integer();
					return version;

				case 1:
					subject = new EncodedName();
					return subject;

				case 2:
					publicKeyInfo = new RsaDsaPublicKeyInfo();
					return publicKeyInfo;

				// A new wrapper is returned each time this slot is offered, but each one feeds the
				// same attrs collection.
				case 65536:
					return new Asn1ImplicitValue(attrs, 0, Asn1Type.Set);
			}

			return null;
		}

		void Asn1CodecValue.DecodeContent(byte[] buffer, int offset, int count) {
		}

		void Asn1CodecValue.DecodingCompleted() {
			if (version == null) {
				throw new CryptographicException("Version not found in public key and challenge.");
			}

			if (subject == null) {
				throw new CryptographicException("Subject not found in public key and challenge.");
			}

			if (publicKeyInfo == null) {
				throw new CryptographicException("Public key info not found in public key and challenge.");
			}

			// The public key can be validated once the entire structure has been decoded
			publicKeyInfo.Validate();
		}

		void Asn1CodecValue.EncodeValue(Asn1Writer writer) {
			Asn1CodecValue[] contents = new Asn1CodecValue[4];
			contents[0] = version;
			contents[1] = subject;
			contents[2] = publicKeyInfo;
			contents[3] = new Asn1ImplicitValue(attrs, 0, Asn1Type.Set);
			writer.WriteMembers(contents);
		}
	}
}
