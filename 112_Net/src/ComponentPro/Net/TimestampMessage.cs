/*
 * Models an ICMP Timestamp request. Parsing reads a 16-byte body after the base header, consumes
 * all remaining input, and rejects the message unless GetChecksum returns 0 with the received
 * Checksum included in the sum. ToByteArray fills in Checksum first, then writes the base header
 * followed by the same five fields in the order they are parsed. IsMessage pairs a
 * TimestampReplyMessage with this request.
 */
using System.IO;

namespace ComponentPro.Net {
	public class TimestampMessage : IcmpMessage {
		public int Identifier { get; set; }

		public int SequenceNumber { get; set; }

		public int OriginateTimestamp { get; set; }

		public int ReceiveTimestamp { get; set; }
		
		public int TransmitTimestamp { get; set; }
		
		private int GetChecksum () {
			int checksum;

			// Type and code share the first 16-bit word; for example, type 13 with code 0 gives
			// 0x0D00. Each 32-bit timestamp then enters the sum as its high and low 16-bit halves.
			checksum = MessageType << 8 | Code;
			checksum += Checksum;
			checksum += Identifier;
			checksum += SequenceNumber;
			checksum += OriginateTimestamp >> 16 ;
			checksum += OriginateTimestamp & 0xFFFF ;
			checksum += ReceiveTimestamp >> 16 ;
			checksum += ReceiveTimestamp & 0xFFFF ;
			checksum += TransmitTimestamp >> 16 ;
			checksum += TransmitTimestamp & 0xFFFF ;


			return GetChecksum ( checksum );
		}

		public TimestampMessage () {
			MessageType = (int) IcmpMessageType.Timestamp;
		}

		public TimestampMessage ( byte[] bytes, ref int index, ref int count ) : base ( bytes, ref index, ref count ) {

			if ( MessageType != (int) IcmpMessageType.Timestamp )
				throw new IcmpException ( IcmpExceptionStatus.InvalidTimestampMessage );

			// 16 = 2 (Identifier) + 2 (SequenceNumber) + 3 × 4 (timestamps); index and count are
			// as the base constructor left them after reading the header.
			if ( count < 16 )
				throw new IcmpException ( IcmpExceptionStatus.TimestampMessageIsTooSmall );


			using ( var reader = new BinaryReader ( new MemoryStream ( bytes, index, count ) ) ) {
				Identifier = BinaryHelper.ReadUInt16 ( reader );
				SequenceNumber = BinaryHelper.ReadUInt16 ( reader );
				OriginateTimestamp = BinaryHelper.ReadUInt32 ( reader );
				ReceiveTimestamp = BinaryHelper.ReadUInt32 ( reader );
				TransmitTimestamp = BinaryHelper.ReadUInt32 ( reader );
			}

			// Every remaining byte is consumed, including any beyond the 16 that were read, so the
			// caller's count ends at 0 and nothing after this message is left to parse.
			index += count;
			count = 0;

			// Check checksum
			var checksum = GetChecksum ();

			if ( checksum != 0 )
				throw new IcmpException ( IcmpExceptionStatus.TimestampMessageChecksumIsInvalid );
		}

		public override byte[] ToByteArray () {
			// Computed before the base header is serialized, so that the header carries the new
			// checksum.
			Checksum = 0;
			Checksum = GetChecksum ();

			var bb = base.ToByteArray ();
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

		/// <summary>
		/// Timestamps are not compared; only the two 16-bit values tie a reply to this request.
		/// </summary>
		public override bool IsMessage ( TimestampReplyMessage response ) {
			return Identifier == response.Identifier && SequenceNumber == response.SequenceNumber;
		}
	}
}
