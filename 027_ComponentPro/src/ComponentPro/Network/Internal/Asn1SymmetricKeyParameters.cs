/*
 * Holds RC2 parameters as a SEQUENCE of a version integer and an initialization vector, read back
 * through KeyLength and Initializer. The decoder fills the two prebuilt child nodes in order, and
 * Encode writes them inside a SEQUENCE.
 */
using System.Security.Cryptography;

namespace ComponentPro.Network.Internal
{
	// Symmetric key algorithm parameters.

	internal class Asn1SymmetricKeyParameters : Asn1Node
	{
		// Fields

		private readonly Asn1Int32Node m_version;
		private readonly Asn1BinaryNode m_iv;

		// Constructors.

		public Asn1SymmetricKeyParameters()
		{
			m_version = new Asn1Int32Node();
			m_iv = new Asn1BinaryNode();
		}

		public Asn1SymmetricKeyParameters(int keyLength, byte[] iv)
		{
			// Check for valid key size.

			switch (keyLength)
			{
				case 40:
					keyLength = 160;
					break;
				case 64:
					keyLength = 120;
					break;
				case 128:
					keyLength = 58;
					break;
				default:
					throw new CryptographicException("Invalid RC2 key length encountered.");
			}

			// Create the RC2 ASN.1 parameters node.

			m_version = new Asn1Int32Node(keyLength);
			m_iv = new Asn1BinaryNode(iv, true);
		}

		// Properties.

		public int KeyLength
		{
			get
			{
				// Reverses the constructor's mapping, so a stored 120 gives back 64, and an
				// unknown version throws.
				int nodeLength = m_version.GetValue();

				switch (nodeLength)
				{
					case 120:
						return 64;
					case 58:
						return 128;
					default:
						if (nodeLength == 160)
							return 40;
						else
							throw new CryptographicException("Invalid RC2 key length encountered.");
				}
			}
		}

		public byte[] Initializer
		{
			get { return m_iv.Value; }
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
					return m_version;
				case 1:
					return m_iv;
				default:
					return null;
			}
		}

		void Asn1Node.AppendData(byte[] buffer, int offset, int count)
		{
		}

		void Asn1Node.EndNode()
		{
		}

		void Asn1Node.Encode(Asn1Formatter formatter)
		{
			formatter.BeginSequence();

			formatter.WriteNodes(new Asn1Node[] {
				m_version,
				m_iv
			});

			formatter.EndSequence();
		}
	}
}
