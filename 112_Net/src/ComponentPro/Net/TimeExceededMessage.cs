/*
 * Parses and builds an ICMP time exceeded message (type 11): a 4-byte word kept in unused, then
 * optional Data. Parsing starts after the IP and ICMP headers taken by the base constructor,
 * consumes all remaining bytes and verifies the checksum. IcmpMessage.IsMessage searches Data for
 * an embedded copy of the request.
 */
using System;
using System.IO;

namespace ComponentPro.Net {
	public class TimeExceededMessage : IcmpMessage {
		readonly Int32 unused;
		Byte[] data;
		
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
			// Adds the word's high and low 16 bits separately, matching how it is written
			// big-endian.
			sum += unused >> 16;
			sum += unused & 0xFFFF;
			sum += SumWords(data);
			return FoldChecksum(sum);
		}
		
		public TimeExceededMessage() {
			MessageType = 11;
		}
		
		public TimeExceededMessage(Byte[] bytes, ref Int32 index, ref Int32 count) : base(bytes, ref index, ref count) {
			if (MessageType != 11) {
				throw new IcmpException(IcmpExceptionStatus.InvalidTimeExceededMessage);
			}
			
			if (count < 4) {
				throw new IcmpException(IcmpExceptionStatus.TimeExceededMessageIsTooSmall);
			}

			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				unused = BinaryHelper.ReadUInt32(stream);
				
				// Only bytes beyond the first four become Data; with none, Data stays null.
				if (count > 4) {
					data = stream.ReadBytes(count - 4);
				}
			}
			
			index += count;
			count = 0;
			
			if (ComputeChecksum() != 0) {
				throw new IcmpException(IcmpExceptionStatus.TimeExceededMessageChecksumIsInvalid);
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
				BinaryHelper.WriteUInt32(stream, unused);
				
				if (data != null) {
					stream.Write(data);
				}
			}
			
			return buffer;
		}
	}
}
