/*
 * Parses and builds an ICMP redirect message (type 5): a 32-bit gateway address after the ICMP
 * header, read and written big-endian, followed by optional Data. The constructor consumes every
 * remaining byte and rejects the message if its checksum does not fold to zero. ToByteArray
 * recomputes the checksum before writing.
 */
using System;
using System.IO;

namespace ComponentPro.Net {
	public class RedirectMessage : IcmpMessage {
		Int32 gateway_address;
		Byte[] data;
		
		public Int32 GatewayAddress {
			get {
				return gateway_address;
			}
			
			set {
				gateway_address = value;
			}
		}

		public Byte[] Data {
			get {
				return data;
			}
			
			set {
				data = value;
			}
		}
		
		Int32 ComputeChecksum() {
			var sum = (MessageType << 8 | Code) + Checksum;
			// Split into two 16-bit words so it adds to the sum like the header fields.
			sum += gateway_address >> 16;
			sum += gateway_address & 0xFFFF;
			sum += SumWords(data);
			return FoldChecksum(sum);
		}
		
		public RedirectMessage() {
			MessageType = 5;
		}
		
		public RedirectMessage(Byte[] bytes, ref Int32 index, ref Int32 count) : base(bytes, ref index, ref count) {
			if (MessageType != 5) {
				throw new IcmpException(IcmpExceptionStatus.InvalidRedirectMessage);
			}
			
			if (count < 4) {
				throw new IcmpException(IcmpExceptionStatus.RedirectMessageIsTooSmall);
			}
			
			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				gateway_address = BinaryHelper.ReadUInt32(stream);
				
				// Data stays null when only the 4 address bytes remain.
				if (count > 4) {
					data = stream.ReadBytes(count - 4);
				}
			}
			
			index += count;
			count = 0;
			
			if (ComputeChecksum() != 0) {
				throw new IcmpException(IcmpExceptionStatus.RedirectMessageChecksumIsInvalid);
			}
		}

		public override Byte[] ToByteArray() {
			Checksum = 0;
			// Checksum is zeroed first because ComputeChecksum adds the stored value.
			Checksum = ComputeChecksum();
			
			var bytes = base.ToByteArray();
			var length = bytes.Length + 4;
			
			if (data != null) {
				length += data.Length;
			}
			
			var buffer = new Byte[length];
			
			using (var stream = new BinaryWriter(new MemoryStream(buffer))) {
				stream.Write(bytes);
				BinaryHelper.WriteUInt32(stream, gateway_address);
				
				if (data != null) {
					stream.Write(data);
				}
			}
			
			return buffer;
		}
	}
}
