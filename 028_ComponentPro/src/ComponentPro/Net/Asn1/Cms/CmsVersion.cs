/*
 * Encodes the outer wrapping of CMS content and its certificate and CRL lists. ContentInfo pairs a
 * content type OID with optional content placed under an explicit [0] tag, and its Factory creates
 * fields by element index. EncapsulatedContent only writes an octet string; each of its decoding
 * members throws NotSupportedException. CertificatesAndCrls holds certificates under implicit [0]
 * and CRLs under implicit [1], each as a SET, and writes a list only when it has entries.
 */
using System;

namespace ComponentPro.Net.Asn1.Cms {
	internal class ContentInfo : IAsn1Type {
		Oid type;
		OctetString content;

		public ContentInfo() {
		}

		public ContentInfo(CmsContentInfo info, bool omitContent)
			: this() {
			// With no info, the type is the PKCS #7 data OID and no content is stored.
			if (info == null)
				type = new Oid("1.2.840.113549.1.7.1");
			else {
				type = new Oid(info.ContentType);
				// With omitContent true, content stays null, so GetTLV writes the type alone.
				if (!omitContent) {
					content = new OctetString(info.Content, false);
				}
			}
		}

		public Oid ContentType {
			get { return type; }
		}

		public byte[] Content {
			get {
				if (content == null)
					return null;

				return ((OctetString)content).Value;
			}
			// Assigning null removes the content, and the next encoding then leaves out the [0]
			// element.
			set {
				if (value == null)
					content = null;
				else
					content = new OctetString(value, false);
			}
		}

		/// <summary>
		/// The clone shares the same type Oid object but gets its own OctetString built from the
		/// content bytes.
		/// </summary>
		public ContentInfo Clone() {
			ContentInfo ci = new ContentInfo();
			ci.type = type;
			if (content != null)
				ci.content = new OctetString(((OctetString)content).Value, true);
			return ci;
		}

		void IAsn1Type.AfterTLV(Asn1Tag expectedtag, bool isexplicit, int index) {
			GeneralDispose.ThrowHelperFalseArg(Asn1Tag.Sequence, expectedtag, isexplicit);
		}

		IAsn1Type IAsn1Type.Factory(Asn1Tag tag, bool isexplicit, int index) {
			int tid = index;
			switch (tid) {
				case 0:
					type = new Oid();
					return type;
				// Index 65536 is answered with the [0] explicit wrapper; the content field
				// receives the inner octet string.
				case 65536:
					content = new OctetString();
					return new ExplicitContentWrapper(content, 0);
				default:
					return null;
			}
		}

		void IAsn1Type.DataDecode(byte[] ba, int b, int i) {
		}

		void IAsn1Type.AfterDecoding() {
			// type can only be null here after the parameterless constructor when no element 0 was
			// decoded.
			if (type == null)
				throw new System.Security.Cryptography.CryptographicException("Content info does not contain a type.");
		}

		void IAsn1Type.GetTLV(TLVEncoder encoder) {
			if (content == null)
				encoder.WriteTLV(type);
			else
				encoder.WriteTLV(type, new ExplicitContentWrapper(content, 0));
		}
	}

	internal class EncapsulatedContent : IAsn1Type {
		private readonly OctetString content;

		public EncapsulatedContent(OctetString content) {
			this.content = content;
		}

		void IAsn1Type.AfterTLV(Asn1Tag expectedtag, bool isexplicit, int index) {
			// This type is encode-only; any attempt to decode into it fails here.
			throw new NotSupportedException();
		}

		IAsn1Type IAsn1Type.Factory(Asn1Tag tag, bool isexplicit, int index) {
			throw new NotSupportedException();
		}

		void IAsn1Type.DataDecode(byte[] ba, int b, int i) {
			throw new NotSupportedException();
		}

		void IAsn1Type.AfterDecoding() {
			throw new NotSupportedException();
		}

		void IAsn1Type.GetTLV(TLVEncoder encoder) {
			encoder.WriteTLV(content);
		}
	}

	/// <summary>
	/// certificates [0] IMPLICIT CertificateSet OPTIONAL,
	/// crls [1] IMPLICIT RevocationInfoChoices OPTIONAL
	/// </summary>
	internal class CertificatesAndCrls : IAsn1Type {
		private Certificates certificates = new Certificates();
		private RevocationInfoChoices crls = new RevocationInfoChoices();

		public CertificatesAndCrls() {
		}

		public Certificates Certificates {
			get { return certificates; }
		}

		public RevocationInfoChoices Crls {
			get { return crls; }
		}

		/// <summary>
		/// Empty means no certificates and a CRL list that is null or has no entries.
		/// </summary>
		public bool IsEmpty {
			get {
				if (certificates.Count > 0)
					return false;
				return crls == null || crls.Count == 0;
			}
		}

		void IAsn1Type.AfterTLV(Asn1Tag expectedtag, bool isexplicit, int index) {
			GeneralDispose.ThrowHelperFalseArg(Asn1Tag.Sequence, expectedtag, isexplicit);
		}

		IAsn1Type IAsn1Type.Factory(Asn1Tag tag, bool isexplicit, int index) {
			int tid = index;
			switch (tid) {
				// Index 65536 maps to the certificates under implicit [0], and 65537 to the CRLs
				// under implicit [1], each decoded as a SET.
				case 65536:
					return new ImplicitContentWrapper(certificates, 0, Asn1Tag.Set);
				case 65537:
					return new ImplicitContentWrapper(crls, 1, Asn1Tag.Set);
				default:
					return null;
			}
		}

		void IAsn1Type.DataDecode(byte[] ba, int b, int i) {
		}

		void IAsn1Type.AfterDecoding() {
		}

		void IAsn1Type.GetTLV(TLVEncoder encoder) {
			// Both lists are optional, so an empty one is left out; with both empty an empty
			// SEQUENCE is written.
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			if (certificates != null && certificates.Count > 0)
				list.Add(new ImplicitContentWrapper(certificates, 0, Asn1Tag.Set));
			if (crls != null && crls.Count > 0)
				list.Add(new ImplicitContentWrapper(crls, 1, Asn1Tag.Set));
			encoder.WriteList(Asn1Tag.Sequence, list);
		}
	}
}
