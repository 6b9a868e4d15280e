/*
 * Reads and writes an ASN.1 BOOLEAN, encoding true as a single 0xFF byte and false as 0x00, with
 * Decode parsing a whole buffer as one node.
 */
using System;

namespace ComponentPro.Network.Internal
{
	// ASN.1 boolean node.

	internal class Asn1BooleanNode : Asn1PrimitiveNode
	{
		// Constructors.

		public Asn1BooleanNode()
		{
		}

		public Asn1BooleanNode(bool value) :
			base(Asn1Tag.Boolean, ToBytes(value))
		{
		}

		// Methods.

		private static byte[] ToBytes(bool value)
		{
			return new byte[] { value ? (byte) 0xff : (byte) 0x00 };
		}

		// Asn1Node members.

		public override void BeginNode(Asn1Tag tag, bool constructed, int index)
		{
			Asn1Decoder.CheckTag(Asn1Tag.Boolean, tag, constructed);
			base.BeginNode(tag, constructed, index);
		}

		// Methods.

		public bool GetValue()
		{
			byte[] data = Value;
			// Only a single byte of exactly 0xFF reads as true; missing data, a wrong length or
			// another nonzero byte such as 0x01 all read as false.
			if (data == null || data.Length != 1)
				return false;
			return data[0] == 0xff;
		}

		// Methods.

		public static Asn1BooleanNode Decode(byte[] buffer)
		{
			Asn1BooleanNode result = new Asn1BooleanNode();

			// Decode raw ASN.1 data using a node instance.

			Asn1Decoder.Decode(result, buffer, 0, buffer.Length);

			return result;
		}
	}
}
