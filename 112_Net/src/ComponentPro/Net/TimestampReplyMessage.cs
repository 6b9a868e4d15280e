/*
 * Models an ICMP Timestamp Reply, laid out and checked the same way as TimestampMessage. The
 * parsing constructor accepts type 14 only and needs at least 16 body bytes. It reads Identifier,
 * SequenceNumber and three 32-bit timestamps, consumes the rest of the input, and rejects the
 * message unless GetChecksum returns 0. Pairing with a request is done by
 * TimestampMessage.IsMessage.
 */
using System.IO;
using System.Runtime.ExceptionServices;

namespace ComponentPro.Net {
	public class TimestampReplyMessage : IcmpMessage {
		public int OriginateTimestamp { get; set; }

		public int ReceiveTimestamp { get; set; }

		public int TransmitTimestamp { get; set; }

		public int Identifier { get; set; }

		public int SequenceNumber { get; set; }

		private int GetChecksum () {
			int checksum;

			checksum = MessageType << 8 | Code;
			checksum += Checksum;
			checksum += Identifier;
			checksum += SequenceNumber;
			checksum += OriginateTimestamp >> 16;
			checksum += OriginateTimestamp & 0xFFFF;
			checksum += ReceiveTimestamp >> 16;
			checksum += ReceiveTimestamp & 0xFFFF;
			checksum += TransmitTimestamp >> 16;
			checksum += TransmitTimestamp & 0xFFFF;


			return GetChecksum ( checksum );
		}

		public TimestampReplyMessage () {
			MessageType = (int) IcmpMessageType.TimestampReply;
		}

		/// <summary>
		/// On return, index has moved past all remaining bytes and count is 0, even if more than 16
		/// bytes were supplied.
		/// </summary>
		public TimestampReplyMessage ( byte[] bytes, ref int index, ref int count ) : base ( bytes, ref index, ref count ) {

			if ( MessageType != (int) IcmpMessageType.TimestampReply )
				throw new IcmpException ( IcmpExceptionStatus.InvalidTimestampReplyMessage );

			if ( count < 16 )
				throw new IcmpException ( IcmpExceptionStatus.TimestampReplyMessageIsTooSmall );


			using ( var reader = new BinaryReader ( new MemoryStream ( bytes, index, count ) ) ) {
				Identifier = BinaryHelper.ReadUInt16 ( reader );
				SequenceNumber = BinaryHelper.ReadUInt16 ( reader );
				OriginateTimestamp = BinaryHelper.ReadUInt32 ( reader );
				ReceiveTimestamp = BinaryHelper.ReadUInt32 ( reader );
				TransmitTimestamp = BinaryHelper.ReadUInt32 ( reader );
			}

			index += count;
			count = 0;

			// Check checksum
			var checksum = GetChecksum ();

			if ( checksum != 0 )
				throw new IcmpException ( IcmpExceptionStatus.TimestampReplyMessageChecksumIsInvalid );
		}

		public override byte[] ToByteArray () {
			// Zeroing first keeps the previous Checksum out of the sum, so the new value is
			// computed over the fields alone. This must happen before base.ToByteArray, which
			// writes the header that carries Checksum.
			Checksum = 0;
			Checksum = GetChecksum ();

			var bb = base.ToByteArray ();
			// The 16 body bytes after the header are two 16-bit words followed by three 32-bit
			// timestamps.
			var count = bb.Length + 16;
			var bytes = new byte[count];

			using ( var writer = new BinaryWriter ( new MemoryStream ( bytes ) ) ) {
				writer.Write ( bb );
				BinaryHelper.WriteUInt16 ( writer, Identifier );
				BinaryHelper.WriteUInt16 ( writer, SequenceNumber );
				BinaryHelper.WriteUInt32 ( writer, OriginateTimestamp );
				BinaryHelper.WriteUInt32 ( writer, ReceiveTimestamp );
				BinaryHelper.WriteUInt32 ( writer, TransmitTimestamp );
			}

			return bytes;
		}
	}
}
