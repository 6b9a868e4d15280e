/*
 * Parses and builds an ICMP type 3 message: a 4-byte word kept as next_hop_mtu, followed by
 * optional trailing bytes in Data. Parsing runs after the base constructor has consumed the IP
 * header and the 4-byte ICMP header, then takes every remaining byte and checks the checksum.
 * ToByteArray recomputes the checksum before writing.
 */
using System;
using System.IO;

namespace ComponentPro.Net {
	public class DestinationUnreachableMessage : IcmpMessage {
		readonly Int32 next_hop_mtu;
		
		public Byte[] Data { get; set; }
		
		Int32 ComputeChecksum() {
			// The stored Checksum is part of the sum, so an intact received message folds to zero;
			// the 32-bit word is added as two 16-bit halves.
			var sum = (MessageType << 8 | Code) + Checksum;
			sum += next_hop_mtu >> 16;
			sum += next_hop_mtu & 0xFFFF;
			sum += SumWords(Data);
			return FoldChecksum(sum);
		}
		
		public DestinationUnreachableMessage() {
			MessageType = 3;
		}
		
		public DestinationUnreachableMessage(Byte[] bytes, ref Int32 index, ref Int32 count) : base(bytes, ref index, ref count) {
			if (MessageType != 3) {
				throw new IcmpException(IcmpExceptionStatus.InvalidDestinationUnreachableMessage);
			}
			
			if (count < 4) {
				throw new IcmpException(IcmpExceptionStatus.DestinationUnreachableMessageIsTooSmall);
			}
			
			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				next_hop_mtu = BinaryHelper.ReadUInt32(stream);
				
				if (count > 4) {
					Data = stream.ReadBytes(count - 4);
				}
			}
			
			// Consumes the whole rest of the buffer, leaving count at zero for the caller.
			index += count;
			count = 0;
			
			if (ComputeChecksum() != 0) {
				throw new IcmpException(IcmpExceptionStatus.DestinationUnreachableMessageChecksumIsInvalid);
			}
		}
		
		public override Byte[] ToByteArray() {
			Checksum = 0;
			Checksum = ComputeChecksum();
			
			var bytes = base.ToByteArray();
			var length = bytes.Length + 4;
			
			if (Data != null) {
				length += Data.Length;
			}
			
			var buffer = new Byte[length];
			
			using (var stream = new BinaryWriter(new MemoryStream(buffer))) {
				stream.Write(bytes);
				BinaryHelper.WriteUInt32(stream, next_hop_mtu);
				
				if (Data != null) {
					stream.Write(Data);
				}
			}
			
			return buffer;
		}
	}
}
