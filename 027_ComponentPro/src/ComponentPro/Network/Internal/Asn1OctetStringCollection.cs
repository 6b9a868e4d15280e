/*
 * Collects the raw nodes of an ASN.1 SET, creating and appending one for each child the decoder
 * reports, and exposes each element's bytes by index.
 */
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Network.Internal
{
	// Collection of raw value nodes.

	internal class Asn1OctetStringCollection : CryptographicCollection, Asn1Node
	{
		// Constructors.

		internal Asn1OctetStringCollection() :
			base(Asn1Tag.Set)
		{
		}

		// Asn1Node members.

		Asn1Node Asn1Node.GetChildNode(Asn1Tag tag, bool constructed, int index)
		{
			Asn1Node result = new Asn1RawNode();
			Add(result);
			return result;
		}

		// Properties.

		public new byte[] this[int index]
		{
			get
			{
				return ((Asn1RawNode) base[index]).Value;
			}
		}

		// Methods.

		public void CopyItemsTo(byte[][] array, int index)
		{
			// The target array must hold at least index + Count entries, or the write throws.
			for (int i = 0; i < Count; i++)
				array[index + i] = this[i];
		}
	}
}
