/*
 * Holds the attributes of one relative distinguished name as an ASN.1 SET. The decoder gets a new
 * Asn1RdnAttribute appended for each child, and callers read, add or remove attributes by
 * position.
 */
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Network.Internal
{
	// Set of relative distinguished named components.

	internal class Asn1RdnSet : CryptographicCollection, Asn1Node
	{
		// Constructors.

		public Asn1RdnSet() :
			base(Asn1Tag.Set)
		{
		}

		// Asn1Node members.

		Asn1Node Asn1Node.GetChildNode(Asn1Tag tag, bool constructed, int index)
		{
			Asn1Node result = new Asn1RdnAttribute();
			base.Add(result);
			return result;
		}

		// Properties.

		public new Asn1RdnAttribute this[int index]
		{
			get { return (Asn1RdnAttribute) base[index]; }
		}

		// Methods.

		public void Add(Asn1RdnAttribute value)
		{
			base.Add(value);
		}

		public void RemoveAttributeAt(int index)
		{
			RemoveAt(index);
		}
	}
}
