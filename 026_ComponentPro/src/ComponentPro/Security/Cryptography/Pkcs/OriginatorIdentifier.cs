/*
 * Reads and writes an ASN.1 sequence holding an algorithm identifier and then a public-key bit
 * string. Decoding creates a node for each child, and OnDecode rejects the result if either child
 * is missing.
 */
using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography.Pkcs {
	class OriginatorIdentifier : Asn1Node {
		AlgorithmIdentifier algorithm;
		Asn1BitString publicKey;

		void Asn1Node.Decode(Asn1NodeType nodeType, bool skip, int contentLength) {
			Asn1.DecodeNode(Asn1NodeType.Sequence, nodeType, skip);
		}

		Asn1Node Asn1Node.DecodeChild(Asn1NodeType nodeType, bool skip, int choice) {
			// Choice 0 is the algorithm and choice 1 is the key; any other index returns null.
			switch(choice) {
			case 0:
				algorithm = new AlgorithmIdentifier(); return algorithm;
			case 1:
				publicKey = new Asn1BitString(); return publicKey;
			default:
				return null;
			}
		}

		void Asn1Node.OnDecode() {
			if(algorithm == null)
				throw new CryptographicException("Originator identifier does not contain an algorithm.");
			if(publicKey == null)
				throw new CryptographicException("Originator identifier does not contain a public key.");
		}

		/// <summary>
		/// Left empty because all content arrives through the two child nodes.
		/// </summary>
		void Asn1Node.DecodeContent(byte[] buffer, int offset, int length) {
		}

		void Asn1Node.Encode(Asn1Writer writer) {
			writer.WriteNodes(Asn1NodeType.Sequence, new Asn1Node[] { algorithm, publicKey });
		}

		public byte[] PublicKey {
			get { return publicKey.Bytes; }
		}

		public AlgorithmIdentifier AlgorithmIdentifier {
			get { return algorithm; }
		}
	}
}
