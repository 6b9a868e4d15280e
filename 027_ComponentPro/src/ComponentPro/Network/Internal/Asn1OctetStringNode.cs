/*
 * Carries an ASN.1 OCTET STRING. Decoding checks the tag before the base node collects the
 * content, and building copies the supplied bytes unless told not to.
 */
using System;

namespace ComponentPro.Network.Internal
{
	// ASN.1 octet string node.

	internal class Asn1OctetStringNode : Asn1PrimitiveNode
	{
		// Constructors.

		internal Asn1OctetStringNode()
		{
		}

		public Asn1OctetStringNode(byte[] data)
			: this(data, true)
		{
		}

		/// <summary>
		/// With copy false, the caller's array is stored as is, so later changes to it show through
		/// the node.
		/// </summary>
		public Asn1OctetStringNode(byte[] data, bool copy) :
			base(Asn1Tag.OctetStringData, copy ? CopyData(data) : data)
		{
		}

		// Methods.

		private static byte[] CopyData(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			return (byte[])data.Clone();
		}

		// Asn1Node members.

		public override void BeginNode(Asn1Tag tag, bool constructed, int index)
		{
			Asn1Decoder.CheckTag(Asn1Tag.OctetString, tag, constructed);
			base.BeginNode(tag, constructed, index);
		}

		// Methods.

		public static Asn1OctetStringNode Decode(byte[] buffer)
		{
			Asn1OctetStringNode result = new Asn1OctetStringNode();

			// Decode raw ASN.1 data using a node instance.

			Asn1Decoder.Decode(result, buffer, 0, buffer.Length);

			return result;
		}
	}
}
