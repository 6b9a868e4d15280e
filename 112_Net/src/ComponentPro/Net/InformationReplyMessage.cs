/*
 * Parses and builds an ICMP information reply (type 16): an identifier and a sequence number after
 * the 4-byte ICMP header, with no data. Parsing reads 4 bytes but consumes all that remain, then
 * verifies the checksum. InformationRequestMessage.IsMessage matches a reply against its request
 * by these two fields.
 */
using System.IO;

namespace ComponentPro.Net {
	public class InformationReplyMessage : IcmpMessage {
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
		/// The stored Checksum is part of the sum: an intact received message gives zero, and
		/// ToByteArray zeroes it first to compute the value to send.
		/// </summary>
		int ComputeChecksum() {
			var sum = (MessageType << 8 | Code) + Checksum;
			sum += identifier;
			sum += sequence_number;
			return FoldChecksum(sum);
		}
		
		public InformationReplyMessage() {
			MessageType = 16; // Information reply
		}
		
		public InformationReplyMessage(byte[] bytes, ref int index, ref int count) : base(bytes, ref index, ref count) {
			if (MessageType != 16) {
				throw new IcmpException(IcmpExceptionStatus.InvalidInformationReplyMessage);
			}
			
			if (count < 4) {
				throw new IcmpException(IcmpExceptionStatus.InformationReplyMessageIsTooSmall);
			}
			
			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				identifier = BinaryHelper.ReadUInt16(stream);
				sequence_number = BinaryHelper.ReadUInt16(stream);
			}
			
			// Any bytes after the two fields are consumed without being read and are left out of
			// the checksum.
			index += count;
			count = 0;
			
			if (ComputeChecksum() != 0) {
				throw new IcmpException(IcmpExceptionStatus.InformationReplyMessageChecksumIsInvalid);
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
	}
}
