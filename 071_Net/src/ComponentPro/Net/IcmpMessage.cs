using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// Base for all ICMP message types: holds the 4-byte common header (type, code, checksum) and
	/// the IP header of received messages.
	/// </summary>
	public abstract class IcmpMessage
	{
		/// <summary>
		/// Null for messages built locally; set only by the parsing constructor.
		/// </summary>
		private readonly IpHeader ipHeader;

		/// <summary>
		/// The IP header that contained the received ICMP message.
		/// </summary>
		public IpHeader IpHeader
		{
			get
			{
				return this.ipHeader;
			}
		}

		private byte messageType;
		/// <summary>
		/// Indicates the type of ICMP message, such as an echo message or an
		/// echo reply.
		/// </summary>
		public byte MessageType
		{
			get
			{
				return this.messageType;
			}

			set
			{
				this.messageType = value;
			}
		}

		private byte code;
		/// <summary>
		/// Indicates further information about the type of ICMP message.  For
		/// instance, a destination unreachable message could indicate that the
		/// host is unreachable.
		/// </summary>
		public byte Code
		{
			get
			{
				return this.code;
			}

			set
			{
				this.code = value;
			}
		}

		private int checksum;
		/// <summary>
		/// Ensures that the ICMP message was not modified during delivery.
		/// </summary>
		public int Checksum
		{
			get
			{
				return this.checksum;
			}

			set
			{
				// Masked to 16 bits because the checksum field on the wire is two bytes.
				this.checksum = ByteOrder.LowWord( value );
			}
		}

		/// <summary>
		/// Returns true if the response contains enough data to match this
		/// message.
		/// </summary>
		private bool MatchesOriginalDatagram( byte[] data )
		{
			// 20 bytes is the smallest IPv4 header; shorter data cannot hold a quoted datagram.
			if ( ( ( data == null ) || ( data.Length < 20 ) ) )
			{
				return ( false );
			}

			int headerLength = IpHeader.GetHeaderLengthInBytes( data, 0, data.Length );
			// The quoted datagram must carry at least the first 8 bytes of the original ICMP
			// message after its IP header.
			if ( ( data.Length < ( headerLength + 8 ) ) )
			{
				return ( false );
			}

			// Serialising recomputes and stores this message's checksum as a side effect.
			byte[] request = this.ToByteArray();
			// Compares type and code; the checksum bytes at offsets 2 and 3 are skipped.
			if ( ( ( request[0] != data[headerLength] ) || ( request[1] != data[( headerLength + 1 )] ) ) )
			{
				return ( false );
			}

			// Offsets 4 to 7 hold identifier and sequence number for echo requests, so these
			// identify the request.
			return ( BytesEqual( request, 4, data, ( headerLength + 4 ), 4 ) );
		}

		/// <summary>
		/// Throws IndexOutOfRangeException if either range runs past its array; callers must check
		/// lengths first.
		/// </summary>
		internal static bool BytesEqual( byte[] left, int leftIndex, byte[] right, int rightIndex, int length )
		{
			for ( int i = 0; ( i < length ); i++ )
			{
				if ( ( left[( leftIndex + i )] != right[( rightIndex + i )] ) )
				{
					return ( false );
				}
			}

			return ( true );
		}

		internal static bool BytesEqual( byte[] left, byte[] right )
		{
			// Two nulls compare equal through the reference test; exactly one null throws
			// NullReferenceException.
			return ( ( left == right ) || ( ( left.Length == right.Length ) && BytesEqual( left, 0, right, 0, left.Length ) ) );
		}

		/// <summary>
		/// Sums big-endian 16-bit words; a null array adds nothing. An odd trailing byte counts as
		/// the high byte of a word padded with zero, so {0x01,0x02,0x03} sums to 0x0102 + 0x0300.
		/// </summary>
		internal static int SumWords( byte[] data )
		{
			int sum = 0;
			if ( ( data != null ) )
			{
				int evenLength = ( ( data.Length / 2 ) * 2 );
				for ( int i = 0; ( i < evenLength ); i += 2 )
				{
					sum += ( ( data[i] << 8 ) | data[( i + 1 )] );
				}

				if ( ( ( data.Length % 2 ) != 0 ) )
				{
					sum += ( data[( data.Length - 1 )] << 8 );
				}
			}

			return ( sum );
		}

		internal static int FoldChecksum( int sum )
		{
			// Adds carries back into the low 16 bits until none remain, e.g. 0x1FFFE becomes
			// 0xFFFF.
			while ( ( ( sum >> 16 ) > 0 ) )
			{
				sum = ( ( sum & 0xFFFF ) + ( sum >> 16 ) );
			}

			// The one's complement of the folded sum; a message whose own checksum is included
			// folds to 0 when intact.
			return ( ByteOrder.LowWord( ~sum ) );
		}
		/// <summary>
		/// Creates an IcmpMessage instance.
		/// </summary>
		/// <param name="bytes">
		/// An array of bytes for the ICMP message.
		/// </param>
		/// <param name="index">
		/// An zero-based index into the array of bytes.
		/// </param>
		/// <param name="count">
		/// The number of bytes in the array of bytes.
		/// </param>
		/// <returns>
		/// If the bytes array represents a valid ICMP message, an instance of one of the IcmpMessage class is returned.
		/// Otherwise, an exception is thrown.
		/// </returns>
		public static IcmpMessage Create( byte[] bytes, ref int index, ref int count )
		{
			// Throws when fewer than 20 bytes are given, before any type byte is read.
			int headerLength = IpHeader.GetHeaderLengthInBytes( bytes, index, count );
			// Needs the IP header plus the 4-byte ICMP header to read the type at index +
			// headerLength.
			if ( ( count < ( headerLength + 4 ) ) )
			{
				throw new IcmpException( IcmpExceptionStatus.IcmpMessageIsTooSmall );
			}

			// index and count still point at the IP header here; each subclass constructor parses
			// and advances past it.
			byte type = bytes[( index + headerLength )];
			switch ( ( IcmpMessageType ) type )
			{
				case IcmpMessageType.EchoReply:
					return ( new EchoReplyMessage( bytes, ref index, ref count ) );
				case IcmpMessageType.DestinationUnreachable:
					return ( new DestinationUnreachableMessage( bytes, ref index, ref count ) );
				case IcmpMessageType.SourceQuench:
					return ( new SourceQuenchMessage( bytes, ref index, ref count ) );
				case IcmpMessageType.Redirect:
					return ( new RedirectMessage( bytes, ref index, ref count ) );
				case IcmpMessageType.Echo:
					return ( new EchoMessage( bytes, ref index, ref count ) );
				case IcmpMessageType.TimeExceeded:
					return ( new TimeExceededMessage( bytes, ref index, ref count ) );
				case IcmpMessageType.ParameterProblem:
					return ( new ParameterProblemMessage( bytes, ref index, ref count ) );
				case IcmpMessageType.Timestamp:
					return ( new TimestampMessage( bytes, ref index, ref count ) );
				case IcmpMessageType.TimestampReply:
					return ( new TimestampReplyMessage( bytes, ref index, ref count ) );
				case IcmpMessageType.InformationRequest:
					return ( new InformationRequestMessage( bytes, ref index, ref count ) );
				case IcmpMessageType.InformationReply:
					return ( new InformationReplyMessage( bytes, ref index, ref count ) );
				default:
					// Types outside the list, including unrecognised ones from the wire, are
					// rejected rather than returned as a generic message.
					throw new IcmpException( IcmpExceptionStatus.UnknowIcmpType, new object[] { type } );
			}
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected IcmpMessage()
		{
		}

		/// <summary>
		/// Creates an IcmpMessage instance from the serialized bytes received from the remote host.
		/// </summary>
		/// <param name="bytes">
		/// An array of bytes.  The bytes will contain additional information if the received message was contained
		/// in an IP datagram.
		/// </param>
		/// <param name="index">
		/// An zero-based index into the array of bytes.
		/// </param>
		/// <param name="count">
		/// The number of bytes in the array of bytes.
		/// </param>
		protected IcmpMessage( byte[] bytes, ref int index, ref int count )
		{
			// Parses the IP header first and advances index and count past it, so the ICMP fields
			// below start at index.
			this.ipHeader = new IpHeader( bytes, ref index, ref count );
			// Checked after the IP header is consumed, so count now counts only ICMP bytes.
			if ( ( count < 4 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.IcmpMessageIsTooSmall );
			}

			using ( BinaryReader reader = new BinaryReader( new MemoryStream( bytes, index, count ) ) )
			{
				this.messageType = reader.ReadByte();
				this.code = reader.ReadByte();
				this.checksum = ByteOrder.ReadUInt16( reader );
			}

			// Subclass constructors rely on index and count pointing just past the 4-byte common
			// header.
			index += 4;
			count -= 4;
		}

		/// <summary>
		/// Serializes the IcmpMessage to an array of bytes.
		/// </summary>
		public virtual byte[] ToByteArray()
		{
			// Only the common header; subclasses append their own fields and set Checksum before
			// calling this.
			byte[] bytes = new byte[4];
			using ( BinaryWriter writer = new BinaryWriter( new MemoryStream( bytes ) ) )
			{
				writer.Write( this.messageType );
				writer.Write( this.code );
				ByteOrder.WriteUInt16( writer, this.checksum );
			}

			return ( bytes );
		}

		/// <summary>
		/// Returns true if the specified response ICMP message matches this request message.
		/// </summary>
		public virtual bool IsMessage( IcmpMessage response )
		{
			// Only request types can have a matching response; any other message returns false.
			switch ( ( IcmpMessageType ) this.messageType )
			{
				case IcmpMessageType.Echo:
				case IcmpMessageType.Timestamp:
				case IcmpMessageType.InformationRequest:
					break;
				default:
					return ( false );
			}

			// Dispatches on the type byte, not the runtime class, so a response whose class
			// disagrees with its type throws InvalidCastException.
			switch ( ( IcmpMessageType ) response.MessageType )
			{
				case IcmpMessageType.EchoReply:
					return ( this.IsMessage( ( EchoReplyMessage ) response ) );
				case IcmpMessageType.DestinationUnreachable:
					return ( this.IsMessage( ( DestinationUnreachableMessage ) response ) );
				case IcmpMessageType.SourceQuench:
					return ( this.IsMessage( ( SourceQuenchMessage ) response ) );
				case IcmpMessageType.Redirect:
					return ( this.IsMessage( ( RedirectMessage ) response ) );
				case IcmpMessageType.TimeExceeded:
					return ( this.IsMessage( ( TimeExceededMessage ) response ) );
				case IcmpMessageType.ParameterProblem:
					return ( this.IsMessage( ( ParameterProblemMessage ) response ) );
				case IcmpMessageType.TimestampReply:
					return ( this.IsMessage( ( TimestampReplyMessage ) response ) );
				case IcmpMessageType.InformationReply:
					return ( this.IsMessage( ( InformationReplyMessage ) response ) );
			}

			return ( false );
		}

		/// <summary>
		/// Returns true if the specified response ICMP message matches this request message.
		/// </summary>
		public virtual bool IsMessage( EchoReplyMessage response )
		{
			// Base versions of reply overloads never match; request subclasses override the pair
			// they answer.
			return ( false );
		}

		/// <summary>
		/// Returns true if the specified response ICMP message matches this request message.
		/// </summary>
		public virtual bool IsMessage( TimestampReplyMessage response )
		{
			return ( false );
		}

		/// <summary>
		/// Returns true if the specified response ICMP message matches this request message.
		/// </summary>
		public virtual bool IsMessage( InformationReplyMessage response )
		{
			return ( false );
		}

		/// <summary>
		/// Returns true if the specified response ICMP message matches this request message.
		/// </summary>
		public virtual bool IsMessage( DestinationUnreachableMessage response )
		{
			// Error messages quote the offending datagram, so matching compares that quote against
			// this request.
			return ( this.MatchesOriginalDatagram( response.Data ) );
		}

		/// <summary>
		/// Returns true if the specified response ICMP message matches this request message.
		/// </summary>
		public virtual bool IsMessage( SourceQuenchMessage response )
		{
			return ( this.MatchesOriginalDatagram( response.Data ) );
		}

		/// <summary>
		/// Returns true if the specified response ICMP message matches this request message.
		/// </summary>
		public virtual bool IsMessage( RedirectMessage response )
		{
			return ( this.MatchesOriginalDatagram( response.Data ) );
		}

		/// <summary>
		/// Returns true if the specified response ICMP message matches this request message.
		/// </summary>
		public virtual bool IsMessage( TimeExceededMessage response )
		{
			return ( this.MatchesOriginalDatagram( response.Data ) );
		}

		/// <summary>
		/// Returns true if the specified response ICMP message matches this request message.
		/// </summary>
		public virtual bool IsMessage( ParameterProblemMessage response )
		{
			return ( this.MatchesOriginalDatagram( response.Data ) );
		}
	}
}
