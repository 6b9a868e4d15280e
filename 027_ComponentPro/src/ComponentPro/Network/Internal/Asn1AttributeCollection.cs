/*
 * Holds a SET of attribute nodes that the ASN.1 decoder fills element by element, and that callers
 * search or edit by OID. While decoding, each child element asks GetChildNode for a target. That
 * call appends a new empty attribute node and hands it to the decoder to fill.
 */
using System;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Network.Internal
{
	// Collection cryptographic of attributes.

	internal class Asn1AttributeCollection : CryptographicCollection, Asn1Node
	{
		// Constructors.

		internal Asn1AttributeCollection() :
			base(Asn1Tag.Set)
		{
		}

		// Asn1Node members.

		Asn1Node Asn1Node.GetChildNode(Asn1Tag tag, bool constructed, int index)
		{
			Asn1Node result = new Asn1AttributeNode();
			base.Add(result);
			return result;
		}

		// Properties.

		public new Asn1AttributeNode this[int index]
		{
			get { return (Asn1AttributeNode) base[index]; }
			set { base[index] = value; }
		}

		public Asn1AttributeNode this[string oid]
		{
			get
			{
				if (oid == null)
					throw new ArgumentNullException("oid");

				Asn1AttributeNode result = null;

				// Linear scan that returns the first attribute whose OID string equals oid, or
				// null when none match.
				foreach (Asn1AttributeNode current in this)
					if (current.Type.Value == oid)
					{
						result = current;
						break;
					}

				return result;
			}
		}

		// Methods.

		public void Add(Asn1AttributeNode attribute)
		{
			if (attribute == null)
				throw new ArgumentNullException("attribute");
			base.Add(attribute);
		}

		public void Remove(Asn1AttributeNode attribute)
		{
			if (attribute == null)
				throw new ArgumentNullException("attribute");
			base.Remove(attribute);
		}

		internal void Remove(string oid)
		{
			if (oid == null)
				throw new ArgumentNullException("oid");

			for (int i = 0; i < Count; ++i)
				if (this[i].Type.Value == oid)
				{
					RemoveAt(i);
					// Steps back so the element shifted into slot i is also tested; removing A
					// from [A, A, B] this way leaves [B].
					--i;
				}
		}

		public void CopyItemsTo(Asn1AttributeNode[] array, int index)
		{
			CopyTo(array, index);
		}
	}
}
