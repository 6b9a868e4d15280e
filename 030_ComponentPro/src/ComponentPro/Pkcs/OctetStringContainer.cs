/*
 * Wraps an existing octet string so it can be written as the single member of an enclosing value.
 * The class only encodes: every decoding entry point throws NotSupportedException, so it must
 * never be handed to the codec for reading.
 */
using System;

namespace ComponentPro.Pkcs {
	class OctetStringContainer : Asn1CodecValue {
		readonly AsnOctetString value;

		public OctetStringContainer(AsnOctetString value) {
			this.value = value;
		}

		void Asn1CodecValue.DecodeValue(Asn1Type type, bool constructed, int length) {
			throw new NotSupportedException();
		}

		Asn1CodecValue Asn1CodecValue.CreateDecodingValue(Asn1Type type, bool constructed, int tagIndex) {
			throw new NotSupportedException();
		}

		void Asn1CodecValue.DecodeContent(byte[] buffer, int offset, int count) {
			throw new NotSupportedException();
		}

		void Asn1CodecValue.DecodingCompleted() {
			throw new NotSupportedException();
		}

		void Asn1CodecValue.EncodeValue(Asn1Writer writer) {
			Asn1CodecValue[] contents = new Asn1CodecValue[1];
			contents[0] = value;
			writer.WriteMembers(contents);
		}
	}
}
