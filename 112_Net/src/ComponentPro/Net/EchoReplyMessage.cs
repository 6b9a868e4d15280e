/*
 * Represents an ICMP echo reply (type 0): identifier, sequence number and optional echo data after
 * the 4-byte ICMP header. A received reply is parsed from the bytes left after IcmpMessage's
 * constructor and its checksum is verified. EchoMessage.IsMessage then compares its Identifier,
 * SequenceNumber and Data with the request.
 */
using System;
using System.IO;

namespace ComponentPro.Net {
	public class EchoReplyMessage : IcmpMessage {
		Int32 identifier;
		Int32 sequence_number;
		Byte[] data;
		/// <summary>
		/// Internal so other code in the assembly can record the round-trip time; this class only
		/// reads it, through ResponseTime.
		/// </summary>
		internal TimeSpan turnaround_time;

		/// <summary>
		/// identification or 16-bit non-negative integer
		/// </summary>
		public Int32 Identifier {
			get {
				return identifier;
			}
			
			set {
				identifier = value;
			}
		}
		
		public TimeSpan ResponseTime {
			get {
				return turnaround_time;
			}
		}
		
		/// <summary>
		/// sequence number or 16-bit non-negative integer
		/// </summary>
		public Int32 SequenceNumber {
			get {
				return sequence_number;
			}
			
			set {
				sequence_number = value;
			}
		}
		
		/// <summary>
		/// echo data
		/// </summary>
		public Byte[] Data {
			get {
				return data;
			}
			
			set {
				data = value;
			}
		}
		
		/// <summary>
		/// Includes the stored Checksum, so a parsed, intact reply sums to 0xFFFF and folds to
		/// zero; ToByteArray clears Checksum first to get the value to send.
		/// </summary>
		Int32 ComputeChecksum() {
			var sum = (MessageType << 8 | Code) + Checksum;
			sum += identifier;
			sum += sequence_number;
			sum += SumWords(data);
			return FoldChecksum(sum);
		}
		
		public EchoReplyMessage() {
			MessageType = 0;
		}
		
		public EchoReplyMessage(Byte[] bytes, ref Int32 index, ref Int32 count): base(bytes, ref index, ref count) {
			if (MessageType != 0) {
				throw new IcmpException(IcmpExceptionStatus.InvalidEchoReplyMessage);
			}
			
			if (count < 4) {
				throw new IcmpException(IcmpExceptionStatus.EchoReplyMessageIsTooSmall);
			}
			
			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				identifier = BinaryHelper.ReadUInt16(stream);
				sequence_number = BinaryHelper.ReadUInt16(stream);
				
				// With exactly 4 bytes left, data stays null, and ToByteArray then writes no data.
				if (count > 4) {
					data = stream.ReadBytes(count - 4);
				}
			}
			
			index += count;
			count = 0;
			
			if (ComputeChecksum() != 0) {
				throw new IcmpException(IcmpExceptionStatus.EchoReplyMessageChecksumIsInvalid);
			}
		}
		
		public override Byte[] ToByteArray() {
			Checksum = 0;
			Checksum = ComputeChecksum();
			
			var bytes = base.ToByteArray();
			var length = bytes.Length + 4;
			
			if (data != null) {
				length += data.Length;
			}
			
			var buffer = new Byte[length];
			
			using (var stream = new BinaryWriter(new MemoryStream(buffer))) {
				stream.Write(bytes);
				// WriteUInt16 writes only the low 16 bits of the value set through the property.
				BinaryHelper.WriteUInt16(stream, identifier);
				BinaryHelper.WriteUInt16(stream, sequence_number);
				
				if (data != null) {
					stream.Write(data);
				}
			}
			
			return buffer;
		}
	}
}
