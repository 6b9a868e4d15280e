/*
 * Decodes a SEQUENCE of name components. Every child the codec offers becomes a new
 * RelativeDistinguishedName, appended in order, and the indexer returns them typed.
 */
namespace ComponentPro.Pkcs {
	class RdnSequence : Asn1MemberCollection, Asn1CodecValue {
		internal RdnSequence()
			: base(Asn1Type.Sequence) {
		}

		Asn1CodecValue Asn1CodecValue.CreateDecodingValue(Asn1Type type, bool constructed, int tagIndex) {
			Asn1CodecValue val = new RelativeDistinguishedName();
			AddMember(val);
			return val;
		}

		public new RelativeDistinguishedName this[int index] {
			get {
				return (RelativeDistinguishedName)base[index];
			}
		}
	}
}
