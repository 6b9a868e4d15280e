/*
 * Represents one attribute as an OID plus a SET of raw ASN.1 values, built either by the decoder
 * or from value bytes that are already encoded. During decoding, BeginNode requires a SEQUENCE.
 * GetChildNode creates the OID node for the first child and returns the value collection for the
 * second, which then adds one raw node per value. EndNode rejects an attribute that has no OID,
 * and Encode writes the OID node followed by the value set.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Network.Internal
{
	// Cryptographic attribute node, associating an OID with one or more values.

	internal class Asn1AttributeNode : Asn1Node
	{
		// Fields.

		private Asn1ObjectIdNode m_type;
		private readonly Asn1OctetStringCollection m_values = new Asn1OctetStringCollection();

		// Constructors.

		internal Asn1AttributeNode()
		{
		}

		/// <summary>
		/// ToValueArray runs first and rejects any element that is not a byte array before the main
		/// constructor sees the values.
		/// </summary>
		public Asn1AttributeNode(Asn1ObjectId oid, ICollection values) : this(oid, ToValueArray(values))
		{
		}

		private static byte[][] ToValueArray(ICollection values)
		{
			byte[][] result = new byte[values.Count][];

			foreach (object obj in values)
				if (!(obj is byte[]))
					throw new ArgumentException("The collection contains a value that is not an array of bytes.", "values");

			values.CopyTo(result, 0);

			return result;
		}

		public Asn1AttributeNode(Asn1ObjectId oid, params byte[][] values)
		{
			if (oid == null)
				throw new ArgumentNullException("oid");
			if (values == null)
				throw new ArgumentNullException("values");

			m_type = new Asn1ObjectIdNode(oid);

			for (int i = 0; i < values.Length; ++i)
			{
				Asn1RawNode value = new Asn1RawNode();
				// Each value is parsed as a complete ASN.1 element, so values must already be
				// encoded, not plain content bytes.
				Asn1Decoder.Decode(value, values[i]);
				m_values.Add(value);
			}
		}

		// Properties.

		public Asn1ObjectId Type
		{
			get
			{
				if (m_type == null)
					return null;
				return m_type.Oid;
			}
		}

		public Asn1OctetStringCollection ValueCollection
		{
			get { return m_values; }
		}

		internal byte[] FirstValue
		{
			get
			{
				// An attribute with no values yields an empty array rather than null.
				if (m_values.Count == 0)
					return new byte[0];
				return m_values[0];
			}
		}

		// Methods.

		internal Asn1AttributeNode Clone()
		{
			Asn1AttributeNode result = new Asn1AttributeNode();
			// The clone shares this OID node, while each value gets a new raw node built from its
			// bytes.
			result.m_type = m_type;

			for (int i = 0; i < m_values.Count; ++i)
			{
				byte[] buffer = m_values[i];
				result.m_values.Add(new Asn1RawNode(buffer));
			}

			return result;
		}

		// Asn1Node members.

		void Asn1Node.BeginNode(Asn1Tag tag, bool constructed, int index)
		{
			Asn1Decoder.CheckTag(Asn1Tag.Sequence, tag, constructed);
		}

		Asn1Node Asn1Node.GetChildNode(Asn1Tag tag, bool constructed, int index)
		{
			switch (index)
			{
				case 0:
					m_type = new Asn1ObjectIdNode();
					return m_type;
				case 1:
					return m_values;
				default:
					return null;
			}
		}

		void Asn1Node.AppendData(byte[] buffer, int offset, int count)
		{
		}

		void Asn1Node.EndNode()
		{
			if (m_type == null)
				throw new CryptographicException("Cryptographic attribute does not contain a type.");
		}

		void Asn1Node.Encode(Asn1Formatter formatter)
		{
			formatter.WriteNodes(new Asn1Node[] {
				m_type,
				m_values});
		}
	}
}
