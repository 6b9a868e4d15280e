/*
 * Parses and builds an ICMP source quench message (type 4): one 4-byte word, kept in unused and
 * written back unchanged, followed by optional Data. The word and every Data byte enter the
 * checksum, so a received message must fold to zero to be accepted. IcmpMessage.IsMessage reads
 * Data to find the original request.
 */
using System;
using System.IO;

namespace ComponentPro.Net {
	public class SourceQuenchMessage : IcmpMessage {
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
			sum += unused >> 16;
			sum += unused & 0xFFFF;
			sum += SumWords(data);
			return FoldChecksum(sum);
		}
		
		/// <summary>
		/// Built messages leave unused at zero.
		/// </summary>
		public SourceQuenchMessage() {
			MessageType = 4;
		}
		
		public SourceQuenchMessage(Byte[] bytes, ref Int32 index, ref Int32 count) : base(bytes, ref index, ref count) {
			if (MessageType != 4) {
				throw new IcmpException(IcmpExceptionStatus.InvalidSourceQuenchMessage);
			}
			
			if (count < 4) {
				throw new IcmpException(IcmpExceptionStatus.SourceQuenchMessageIsTooSmall);
			}

			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				unused = BinaryHelper.ReadUInt32(stream);
				
				if (count > 4) {
					data = stream.ReadBytes(count - 4);
				}
			}
			
			// All remaining bytes belong to this message, so index moves to the end and count
			// drops to zero.
			index += count;
			count = 0;
			
			if (ComputeChecksum() != 0) {
				throw new IcmpException(IcmpExceptionStatus.SourceQuenchMessageChecksumIsInvalid);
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
