/*
 * Decodes and encodes an ASN.1 BIT STRING as its bit bytes plus an unused-bit count. In primitive
 * form, the first content byte becomes the count, and the rest is gathered in a stream until
 * EndNode turns it into Bits. In constructed form, every segment goes through one reused
 * ConstructedBitString helper, which strips each segment's count byte and appends its data to the
 * owner's stream. Encoding puts the count byte back in front of the bits.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ComponentPro.Network.Internal
{
	// Primitive, tagged, ASN.1 node.

	internal class Asn1TaggedPrimitive : Asn1Node
	{
		// Nested types.

		private class ConstructedBitString : Asn1Node
		{
			// Fields.

			private readonly Asn1TaggedPrimitive m_owner;
			private MemoryStream m_stream;

			// Asn1Node members.

			public void BeginNode(Asn1Tag tag, bool constructed, int index)
			{
				// Only the last segment may have unused bits, so a nonzero count left by an
				// earlier segment fails here.
				if (m_owner.UnusedBits != 0)
					throw new CryptographicException("Invalid constructed bit string.");
				m_stream = new MemoryStream();
			}

			// Constructors.

			public ConstructedBitString(Asn1TaggedPrimitive owner)
			{
				m_owner = owner;
			}

			public Asn1Node GetChildNode(Asn1Tag tag, bool constructed, int index)
			{
				throw new CryptographicException("Constructed node encountered within constructed primitive node.");
			}

			public void AppendData(byte[] buffer, int offset, int count)
			{
				m_stream.Write(buffer, offset, count);
			}

			public void EndNode()
			{
				if (m_stream.Length == 0)
					throw new CryptographicException("Invalid constructed bit string.");
				byte[] bits = m_stream.GetBuffer();
				m_owner.UnusedBits = bits[0];
				// Only the bit data after the count byte is added to the owner's stream.
				m_owner.m_stream.Write(bits, 1, (int)m_stream.Length - 1);
			}

			void Asn1Node.Encode(Asn1Formatter formatter)
			{
			}
		}

		// Fields.

		private byte[] m_bits;
		private int m_unusedBits;
		private MemoryStream m_stream;
		private ConstructedBitString m_constructedNode;

		// Constructors.

		public Asn1TaggedPrimitive()
		{
		}

		public Asn1TaggedPrimitive(byte[] bits, int unusedBits)
		{
			m_bits = bits;
			m_unusedBits = unusedBits;
		}

		// Properties.

		public byte[] Bits
		{
			get { return m_bits; }
		}

		public int UnusedBits
		{
			get { return m_unusedBits; }
			set { m_unusedBits = value; }
		}

		// Asn1Node members.

		public virtual void BeginNode(Asn1Tag tag, bool constructed, int index)
		{
			m_stream = new MemoryStream();
			if (constructed)
				m_constructedNode = new ConstructedBitString(this);
		}

		public virtual Asn1Node GetChildNode(Asn1Tag tag, bool constructed, int index)
		{
			// The same helper is returned for every child, and null is returned when the node is
			// primitive.
			return m_constructedNode;
		}

		public virtual void AppendData(byte[] buffer, int offset, int count)
		{
			// Read unused bits from start of data.

			if (count > 0 && m_stream.Length == 0)
			{
				m_unusedBits = buffer[offset];
				++offset;
				--count;
			}

			// Write bit string data to stream.

			m_stream.Write(buffer, offset, count);
		}

		public virtual void EndNode()
		{
			m_bits = m_stream.ToArray();
			m_stream = null;
		}

		// Properties.

		public int EncodedLength
		{
			get
			{
				// Counts the unused-bit byte, then adds the tag byte and the length bytes; 200 bit
				// bytes give 201 content bytes, which need two length bytes, so the result is 204.
				int length = m_bits.Length + 1;
				if (length < 128)
					return length + 2;
				else if (length < 256)
					return length + 3;
				else if (length < 65536)
					return length + 4;
				else if (length < 16777216)
					return length + 5;
				else
					return length + 6;
			}
		}

		protected virtual void Encode(Asn1Formatter formatter, byte tag)
		{
		}

		void Asn1Node.Encode(Asn1Formatter formatter)
		{
			byte[] data = new byte[m_bits.Length + 1];

			data[0] = (byte)m_unusedBits;
			m_bits.CopyTo(data, 1);

			// Write out primitive bit string data.

			formatter.WritePrimitive(Asn1Tag.BitString, data);
		}

		// Methods.

		public byte[] GetEncoded()
		{
			return Asn1Formatter.Encode(this);
		}
	}
}
