/*
 * Base of all the ICMP message types: holds the IP header and the 4-byte ICMP header (type, code,
 * checksum), parses them from a buffer, and supplies the checksum helpers the subclasses share.
 * Create reads the IP header length to peek at the type byte, then hands the same index and count
 * to the matching subclass constructor. Each of those first runs this base constructor, which
 * advances past both headers, and then consumes the rest. IsMessage matches a received response
 * against this request, either by fields through type-specific overloads or by finding this
 * request inside an error message's Data.
 */
using System;
using System.IO;

namespace ComponentPro.Net {
	public abstract class IcmpMessage {
		readonly IpHeader ip_header;
		Byte message_type;
		Byte code;
		Int32 checksum;
		
		public IpHeader IpHeader {
			get {
				return ip_header;
			}
		}
		
		public Byte MessageType {
			get {
				return message_type;
			}
			
			set {
				message_type = value;
			}
		}
		
		public Byte Code {
			get {
				return code;
			}
			
			set {
				code = value;
			}
		}
		
		public Int32 Checksum {
			get {
				return checksum;
			}
			
			set {
				checksum = BinaryHelper.ToUInt16(value);
			}
		}
		
		/// <summary>
		/// Treats bytes as an IP header followed by an ICMP message, and compares that message's
		/// type, code and bytes 4 to 7 with this message's own serialized form; for an echo
		/// request, those four bytes are the identifier and sequence number.
		/// </summary>
		Boolean IsEmbeddedRequest(Byte[] bytes) {
			if (bytes == null || bytes.Length < 20) { // 20 = minimum length of ip header
				return false;
			}
			
			var hl = IpHeader.GetHeaderLengthInBytes(bytes, 0, bytes.Length);
			
			if (bytes.Length < hl + 8) {
				return false;
			}
			
			// ToByteArray also recomputes and stores Checksum, so this call changes this message's
			// state.
			var request = ToByteArray();
			
			return request[0] == bytes[hl] &&           // message type
				   request[1] == bytes[hl + 1] &&       // code
				   IsMessage(request, 4, bytes, hl + 4, 4); // include identifier and seq# of an echo request
		}
		
		internal static Boolean IsMessage(Byte[] first, Int32 first_index, Byte[] second, Int32 second_index, Int32 count) {
			for (var i = 0; i < count; i++) {
				if (first[first_index + i] != second[second_index + i]) {
					return false;
				}
			}
			
			return true;
		}
		
		internal static Boolean IsMessage(Byte[] first, Byte[] second) {
			// The same reference counts as equal, including both arrays being null.
			return first == second || first.Length == second.Length && IsMessage(first, 0, second, 0, first.Length);
		}
		
		internal static Int32 SumWords(Byte[] bytes) {
			var sum = 0;
			
			if (bytes != null) {
				// Rounds down to an even length so the loop reads whole 16-bit words.
				var length = bytes.Length / 2 * 2;

				for (var i = 0; i < length; i += 2) {
					sum += (Int32)bytes[i] << 8 | (Int32)bytes[i + 1];
				}

				// An odd last byte becomes the high byte of a zero-padded word: [0x01, 0x02, 0x03]
				// sums to 0x0102 + 0x0300 = 0x0402.
				if (bytes.Length % 2 != 0) {
					sum += (Int32)bytes[bytes.Length - 1] << 8;
				}
			}
			
			return sum;
		}
		
		internal static Int32 FoldChecksum(Int32 sum) {
			// Adds the carries back into the low 16 bits, then returns the one's complement masked
			// to 16 bits: 0x2A3B5 folds to 0xA3B7 and returns 0x5C48.
			while (sum >> 16 > 0) {
				sum = (sum & 0xFFFF) + (sum >> 16);
			}
			
			return BinaryHelper.ToUInt16(~sum);
		}
		
		public static IcmpMessage Create(Byte[] bytes, ref Int32 index, ref Int32 count) {
			// Only peeks at the header length to find the type byte; index and count do not move
			// here, so the chosen constructor parses the IP header itself.
			var hl = IpHeader.GetHeaderLengthInBytes(bytes, index, count);
			
			if (count < hl + 4) {
				throw new IcmpException(IcmpExceptionStatus.IcmpMessageIsTooSmall);
			}
			
			var type = bytes[index + hl];
			
			switch (type) {
			case 0: // Echo Reply
				return new EchoReplyMessage(bytes, ref index, ref count);
			case 3: // Destination Unreachable
				return new DestinationUnreachableMessage(bytes, ref index, ref count);
			case 4: // Source Quench
				return new SourceQuenchMessage(bytes, ref index, ref count);
			case 5: // Redirect (change route)
				return new RedirectMessage(bytes, ref index, ref count);
			case 8: // Echo
				return new EchoMessage(bytes, ref index, ref count);
			case 11: // Time Exceeded
				return new TimeExceededMessage(bytes, ref index, ref count);
			case 12: // Parameter Problem
				return new ParameterProblemMessage(bytes, ref index, ref count);
			case 13: // Timestamp
				return new TimestampMessage(bytes, ref index, ref count);
			case 14: // Timestamp Reply
				return new TimestampReplyMessage(bytes, ref index, ref count);
			case 15: // Information Request
				return new InformationRequestMessage(bytes, ref index, ref count);
			case 16: // Information Reply
				return new InformationReplyMessage(bytes, ref index, ref count);
			default: // unknown or reserved icmp message type
				throw new IcmpException(IcmpExceptionStatus.UnknowIcmpType, type);
			}
		}
		
		protected IcmpMessage() {
		}
		
		/// <summary>
		/// Leaves index just past both headers and count at what remains: a 28-byte buffer holding
		/// a 20-byte IP header and an 8-byte echo reply leaves index at 24 and count at 4.
		/// </summary>
		protected IcmpMessage(Byte[] bytes, ref Int32 index, ref Int32 count) {
			ip_header = new IpHeader(bytes, ref index, ref count);
			
			if (count < 4) {
				throw new IcmpException(IcmpExceptionStatus.IcmpMessageIsTooSmall);
			}
			
			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				message_type = stream.ReadByte();
				code = stream.ReadByte();
				checksum = BinaryHelper.ReadUInt16(stream);
			}
			
			index += 4;
			count -= 4;
		}

		public virtual Byte[] ToByteArray() {
			var bytes = new Byte[4];
			
			using (var stream = new BinaryWriter(new MemoryStream(bytes))) {
				stream.Write(message_type);
				stream.Write(code);
				BinaryHelper.WriteUInt16(stream, checksum);
			}

			return bytes;
		}
		
		/// <summary>
		/// Only echo, timestamp and information requests can match. For those, the response is cast
		/// to the class its type byte names, and the overload for that class decides.
		/// </summary>
		public virtual Boolean IsMessage(IcmpMessage response) {
			switch ((IcmpMessageType)message_type) {
			case IcmpMessageType.Echo:
			case IcmpMessageType.Timestamp:
			case IcmpMessageType.InformationRequest:
				switch ((IcmpMessageType)response.MessageType) {
				case IcmpMessageType.EchoReply:
					return IsMessage((EchoReplyMessage)response);
				case IcmpMessageType.DestinationUnreachable:
					return IsMessage((DestinationUnreachableMessage)response);
				case IcmpMessageType.SourceQuench:
					return IsMessage((SourceQuenchMessage)response);
				case IcmpMessageType.Redirect:
					return IsMessage((RedirectMessage)response);
				case IcmpMessageType.TimeExceeded:
					return IsMessage((TimeExceededMessage)response);
				case IcmpMessageType.ParameterProblem:
					return IsMessage((ParameterProblemMessage)response);
				case IcmpMessageType.TimestampReply:
					return IsMessage((TimestampReplyMessage)response);
				case IcmpMessageType.InformationReply:
					return IsMessage((InformationReplyMessage)response);
				}
				
				break;
			}
			
			return false;
		}

		/// <summary>
		/// The base overloads for reply types return false; request subclasses override the one for
		/// their own reply.
		/// </summary>
		public virtual Boolean IsMessage(EchoReplyMessage response) {
			return false;
		}

		public virtual Boolean IsMessage(TimestampReplyMessage response) {
			return false;
		}

		public virtual Boolean IsMessage(InformationReplyMessage response) {
			return false;
		}
		
		public virtual Boolean IsMessage(DestinationUnreachableMessage response) {
			return IsEmbeddedRequest(response.Data);
		}
		
		public virtual Boolean IsMessage(SourceQuenchMessage response) {
			return IsEmbeddedRequest(response.Data);
		}
		
		public virtual Boolean IsMessage(RedirectMessage response) {
			return IsEmbeddedRequest(response.Data);
		}
		
		public virtual Boolean IsMessage(TimeExceededMessage response) {
			return IsEmbeddedRequest(response.Data);
		}
		
		public virtual Boolean IsMessage(ParameterProblemMessage response) {
			return IsEmbeddedRequest(response.Data);
		}
	}
}
