/*
 * Parses and builds an ICMP information request (type 15), made of an identifier and a sequence
 * number after the 4-byte ICMP header. Its serialized form is what IcmpMessage.IsEmbeddedRequest
 * compares against error messages. Its IsMessage override pairs it with an information reply that
 * has the same identifier and sequence number.
 */
using System.IO;

namespace ComponentPro.Net {
	public class InformationRequestMessage : IcmpMessage {
		int identifier;
		int sequence_number;
		
		/// <summary></summary>
		/// <returns>identification or 16-bit non-negative integer</returns>
		public int Identifier {
			get {
				return identifier;
			}
			
			set {
				identifier = value;
			}
		}

		/// <summary></summary>
		/// <returns>sequence number or 16-bit non-negative integer</returns>
		public int SequenceNumber {
			get {
				return sequence_number;
			}
			
			set {
				sequence_number = value;
			}
		}
		
		/// <summary>
		/// The sum covers type, code, the stored checksum and both fields; with the checksum field
		/// zeroed it yields the value to send, and with the received checksum an intact message
		/// yields zero.
		/// </summary>
		int ComputeChecksum() {
			var sum = (MessageType << 8 | Code) + Checksum;
			sum += identifier;
			sum += sequence_number;
			return FoldChecksum(sum);
		}
		
		public InformationRequestMessage() {
			MessageType = 15; // Information request
		}
		
		public InformationRequestMessage(byte[] bytes, ref int index, ref int count) : base(bytes, ref index, ref count) {
			if (MessageType != 15) {
				throw new IcmpException("The message is not an information request message.");
			}
			
			if (count < 4) {
				throw new IcmpException("The information request message is too small.");
			}

			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				identifier = BinaryHelper.ReadUInt16(stream);
				sequence_number = BinaryHelper.ReadUInt16(stream);
			}
			
			index += count;
			count = 0;
			
			if (ComputeChecksum() != 0) {
				throw new IcmpException("The information request message checksum is invalid.");
			}
		}
		
		public override byte[] ToByteArray() {
			Checksum = 0;
			Checksum = ComputeChecksum();
			
			var bytes = base.ToByteArray();
			var length = bytes.Length + 4;
			var buffer = new byte[length];
			
			using (var stream = new BinaryWriter(new MemoryStream(buffer))) {
				stream.Write(bytes);
				BinaryHelper.WriteUInt16(stream, identifier);
				BinaryHelper.WriteUInt16(stream, sequence_number);
			}
			
			return buffer;
		}
		
		/// <summary>
		/// Both fields must match; no data is compared, since neither message carries any.
		/// </summary>
		public override bool IsMessage(InformationReplyMessage response) {
			return identifier == response.Identifier && sequence_number == response.SequenceNumber;
		}
	}
}
