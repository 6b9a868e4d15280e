/*
 * Models the content block of signed data: a type identifier plus optional content bytes under an
 * explicit [0] tag. Detached or absent content leaves the bytes null, and encoding then writes
 * only the type. Decoding accepts either form and requires only the type.
 */
using System.Security.Cryptography;

namespace ComponentPro.Pkcs {
	class SignedContentInfo : Asn1CodecValue {
		Asn1Oid contentType;
		AsnOctetString content;

		public SignedContentInfo() {
		}

		/// <summary>
		/// A null ContentInfo gives the fixed default type with no content. When detached is set,
		/// the type is kept but the bytes are not embedded.
		/// </summary>
		public SignedContentInfo(ContentInfo contentInfo, bool detached) {
			if (contentInfo == null) {
				this.contentType = new Asn1Oid("1.2.840.113549.1.7.1");
				return;
			}

			this.contentType = new Asn1Oid(contentInfo.ContentType);
			if (!detached) {
				this.content = new AsnOctetString(contentInfo.Content, false);
			}
		}

		/// <summary>
		/// The type object is shared with the original, while the content gets a new wrapper around
		/// its bytes.
		/// </summary>
		public SignedContentInfo ShallowCopy() {
			SignedContentInfo newInfo = new SignedContentInfo();
			newInfo.contentType = contentType;
			if (content != null) {
				newInfo.content = new AsnOctetString(content.Value, true);
			}
			return newInfo;
		}

		public Asn1Oid ContentType {
			get {
				return contentType;
			}
		}

		public byte[] Content {
			get {
				if (content == null) {
					return null;
				}

				return content.Value;
			}
			// Setting null removes the content, so the next encoding leaves out the [0] member.
			set {
				if (value == null) {
					content = null;
					return;
				}

				content = new AsnOctetString(value, false);
			}
		}

		#region Codec support

		void Asn1CodecValue.EncodeValue(Asn1Writer writer) {
			Asn1CodecValue[] contents;
			if (content == null) {
				contents = new Asn1CodecValue[1];
				contents[0] = contentType;
			}
			else {
				contents = new Asn1CodecValue[2];
				contents[0] = contentType;
				contents[1] = new Asn1ExplicitValue(this.content, 0);
			}
			writer.WriteMembers(contents);
		}

		Asn1CodecValue Asn1CodecValue.CreateDecodingValue(Asn1Type type, bool constructed, int tagIndex) {
			switch (tagIndex) {
				case 0:
					contentType = new Asn1Oid();
					return contentType;

				case 65536:
					content = new AsnOctetString();
					return new Asn1ExplicitValue(content, 0);
			}

			return null;
		}

		void Asn1CodecValue.DecodeValue(Asn1Type type, bool constructed, int length) {
			Codec.CheckType(Asn1Type.Sequence, type, constructed);
		}

		void Asn1CodecValue.DecodeContent(byte[] buffer, int offset, int count) {
		}

		void Asn1CodecValue.DecodingCompleted() {
			if (contentType == null) {
				throw new CryptographicException("Content info does not contain a type.");
			}
		}
		#endregion
	}
}
