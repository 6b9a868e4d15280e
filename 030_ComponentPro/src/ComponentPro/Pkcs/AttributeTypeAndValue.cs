/*
 * Decodes and encodes a two-member ASN.1 SEQUENCE: the first member is read as an object
 * identifier and the second is kept as encoded bytes. The codec asks CreateDecodingValue for a
 * receiver for each member by its position, and EncodeValue writes the same two members back in
 * that order.
 */
using System;

namespace ComponentPro.Pkcs {
	class AttributeTypeAndValue : Asn1CodecValue {
		readonly Asn1Oid type = new Asn1Oid();
		readonly Asn1EncodedValue value = new Asn1EncodedValue();

		public AttributeTypeAndValue() {
		}

		public ObjectIdentifier Type {
			get {
				return type.Oid;
			}
		}

		public byte[] Value {
			get {
				return value.Value;
			}
		}

		void Asn1CodecValue.DecodeValue(Asn1Type valueType, bool constructed, int length) {
			Codec.CheckType(Asn1Type.Sequence, valueType, constructed);
		}

		Asn1CodecValue Asn1CodecValue.CreateDecodingValue(Asn1Type valueType, bool constructed, int tagIndex) {
			switch (tagIndex) {
				case 0:
					return type;

				case 1:
					return value;
			}

			// Members after the second get no receiver from this class.
			return null;
		}

		void Asn1CodecValue.DecodeContent(byte[] buffer, int offset, int count) {
		}

		void Asn1CodecValue.DecodingCompleted() {
		}

		void Asn1CodecValue.EncodeValue(Asn1Writer writer) {
			Asn1CodecValue[] contents = new Asn1CodecValue[2];
			contents[0] = type;
			contents[1] = value;
			writer.WriteMembers(contents);
		}
	}
}
