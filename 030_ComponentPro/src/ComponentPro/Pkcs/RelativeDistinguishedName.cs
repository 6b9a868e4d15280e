/*
 * Decodes a SET in which every child, whatever its tag index, becomes a new AttributeTypeAndValue
 * added to the collection.
 */
namespace ComponentPro.Pkcs {
	class RelativeDistinguishedName : Asn1MemberCollection, Asn1CodecValue {
		internal RelativeDistinguishedName()
			: base(Asn1Type.Set) {
		}

		Asn1CodecValue Asn1CodecValue.CreateDecodingValue(Asn1Type type, bool constructed, int tagIndex) {
			Asn1CodecValue val = new AttributeTypeAndValue();
			AddMember(val);
			return val;
		}
	}
}
