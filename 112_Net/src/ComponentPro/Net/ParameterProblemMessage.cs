/*
 * Parses and builds an ICMP parameter problem message (type 12): a pointer byte and three further
 * bytes after the ICMP header, then optional trailing Data. Parsing keeps all four bytes, so
 * serialization and the checksum reproduce them exactly, and then verifies the checksum over the
 * whole message.
 */
using System;
using System.IO;

namespace ComponentPro.Net {
	public class ParameterProblemMessage : IcmpMessage {
		Byte pointer;
		readonly Byte[] unused = new byte[3];
		Byte[] data;

		public byte Pointer {
			get {
				return pointer;
			}

			set {
				pointer = value;
			}
		}

		public byte[] Data {
			get {
				return data;
			}

			set {
				data = value;
			}
		}

		int ComputeChecksum() {
			var sum = (MessageType << 8 | Code) + Checksum;
			// Rebuilds the 4-byte word from pointer and the three kept bytes, so SumWords adds it
			// as two 16-bit words with pointer in the high byte of the first.
			var buffer = new Byte[4];
			buffer[0] = pointer;
			Array.Copy(unused, 0, buffer, 1, unused.Length);
			sum += SumWords(buffer);
			sum += SumWords(data);
			return FoldChecksum(sum);
		}

		public ParameterProblemMessage() {
			MessageType = 12;
		}

		public ParameterProblemMessage(byte[] bytes, ref int index, ref int count)
			: base(bytes, ref index, ref count) {
			if (MessageType != 12) {
				throw new IcmpException(IcmpExceptionStatus.InvalidParameterProblemMessage);
			}

			if (count < 4) {
				throw new IcmpException(IcmpExceptionStatus.ParameterProblemMessageIsTooSmall);
			}

			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				pointer = stream.ReadByte();
				// Kept as read, even when not zero, so the checksum check and ToByteArray use the
				// received bytes.
				unused = stream.ReadBytes(3);

				if (count > 4) {
					data = stream.ReadBytes(count - 4);
				}
			}

			index += count;
			count = 0;

			if (ComputeChecksum() != 0) {
				throw new IcmpException(IcmpExceptionStatus.ParameterProblemMessageChecksumIsInvalid);
			}
		}

		public override byte[] ToByteArray() {
			Checksum = 0;
			Checksum = ComputeChecksum();

			var bytes = base.ToByteArray();
			var length = bytes.Length + 4;

			if (data != null) {
				length += data.Length;
			}

			var buffer = new byte[length];

			using (var stream = new BinaryWriter(new MemoryStream(buffer))) {
				stream.Write(bytes);
				stream.Write(pointer);
				stream.Write(unused);

				if (data != null) {
					stream.Write(data);
				}
			}

			return buffer;
		}
	}
}
