using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Threading;

namespace ComponentPro.Net {
	/// <summary>
	/// An outgoing echo request; also parses a received type 8 message.
	/// </summary>
	public class EchoMessage : IcmpMessage {
		Int32 identifier;
		Int32 sequence_number;
		Byte[] data;

		static Random randomizer;
		
		[SecuritySafeCritical]
		static EchoMessage() {
			// the process ID may not enough to start the randomizer.
			var seed = (Int32)DateTime.Now.Ticks ^ Process.GetCurrentProcess().Id ^ Thread.CurrentThread.ManagedThreadId;
			randomizer = new Random(seed);
		}
		
		/// <summary>
		/// identification or 16-bit non-negative integer
		/// </summary>
		public Int32 Identifier {
			get {
				return identifier;
			}
			
			set {
				identifier = BinaryHelper.ToUInt16(value);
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
				sequence_number = BinaryHelper.ToUInt16(value);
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
		/// Includes the stored Checksum, so an intact received message checks as zero.
		/// </summary>
		Int32 ComputeChecksum() {
			var sum = (MessageType << 8 | Code) + Checksum;
			sum += identifier;
			sum += sequence_number;
			sum += SumWords(data);
			return FoldChecksum(sum);
		}
		
		/// <summary>
		/// Creates a randomized echo request/reply message identifier.
		/// </summary>
		/// <returns></returns>
		public static Int32 CreateRandomIdentifier() {
			// Random.Next is non-negative; masking keeps it to 16 bits.
			return BinaryHelper.ToUInt16(randomizer.Next());
		}
		
		public EchoMessage(Byte[] data) {
			MessageType = 8; // echo
			identifier = CreateRandomIdentifier();
			// Goes through the setter, so the value is masked to 16 bits.
			SequenceNumber = 1;
			this.data = data;
		}
		
		public EchoMessage() : this(null) {
		}
		
		public EchoMessage(Byte[] bytes, ref Int32 index, ref Int32 count) : base(bytes, ref index, ref count) {
			if (MessageType != 8) {
				throw new IcmpException(IcmpExceptionStatus.InvalidEchoMessage);
			}
			
			if (count < 4) {
				throw new IcmpException(IcmpExceptionStatus.EchoReplyMessageIsTooSmall);
			}
			
			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				identifier = BinaryHelper.ReadUInt16(stream);
				sequence_number = BinaryHelper.ReadUInt16(stream);
				
				if (count > 4) {
					data = stream.ReadBytes(count - 4);
				}
			}
			
			index += count;
			count = 0;
			
			if (ComputeChecksum() != 0) {
				throw new IcmpException(IcmpExceptionStatus.EchoMessageChecksumIsInvalid);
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
				BinaryHelper.WriteUInt16(stream, identifier);
				BinaryHelper.WriteUInt16(stream, sequence_number);
				
				if (data != null) {
					stream.Write(data);
				}
			}
			
			return buffer;
		}
		
		/// <summary>
		/// Requires the reply to echo the payload exactly; a null payload matches only a null reply
		/// payload.
		/// </summary>
		public override Boolean IsMessage(EchoReplyMessage response) {
			return identifier == response.Identifier && sequence_number == response.SequenceNumber && IsMessage(data, response.Data);
		}
		
		/// <summary>
		/// Increases the next sequence number of the next echo messages.
		/// </summary>
		/// <returns>The next sequence number.</returns>
		public Int32 IncrementSequenceNumber() {
			// Skips the 16-bit mask, so repeated calls can go past 65535 and no reply will match
			// again.
			return ++sequence_number;
		}
	}
}
