using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// A class to represent and serialize to and from destination unreachable messages.
	/// </summary>
	public class DestinationUnreachableMessage : IcmpMessage
	{
		/// <summary>
		/// Always 0 for messages built locally; only parsing sets it, since it is readonly.
		/// </summary>
		private readonly int reserved;

		private byte[] data;
		/// <summary>
		/// An IPv4 network datagram containing the IP header of the IP datagram that elicited this response plus
		/// the first 8 bytes of that IP datagram.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return this.data;
			}

			set
			{
				this.data = value;
			}
		}

		/// <summary>
		/// The stored Checksum is part of the sum: a received message folds to 0 when valid, while
		/// one built locally must have Checksum 0 for a correct result.
		/// </summary>
		private int CalculateChecksum()
		{
			int sum = ( ( MessageType << 8 ) | Code ) + Checksum;
			// The 32-bit field adds as two 16-bit words; a negative value makes the arithmetic
			// shift carry sign bits into the high word.
			sum += ( this.reserved >> 16 );
			sum += ( this.reserved & 0xFFFF );
			sum += IcmpMessage.SumWords( this.data );
			return ( IcmpMessage.FoldChecksum( sum ) );
		}
		/// <summary>
		/// Creates an IPv4 destination unreachable message.
		/// </summary>
		public DestinationUnreachableMessage()
		{
			MessageType = ( byte ) IcmpMessageType.DestinationUnreachable;
		}
		/// <summary>
		/// Creates a destination unreachable message from the serialized bytes received from the remote host.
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
		public DestinationUnreachableMessage( byte[] bytes, ref int index, ref int count )
		: base( bytes, ref index, ref count )
		{
			if ( ( this.MessageType != ( byte ) IcmpMessageType.DestinationUnreachable ) )
			{
				throw new IcmpException( IcmpExceptionStatus.InvalidDestinationUnreachableMessage );
			}

			// The 4-byte unused field must be present even when no datagram is quoted.
			if ( ( count < 4 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.DestinationUnreachableMessageIsTooSmall );
			}

			using ( BinaryReader reader = new BinaryReader( new MemoryStream( bytes, index, count ) ) )
			{
				this.reserved = ByteOrder.ReadUInt32( reader );
				// Data stays null when only the 4-byte field follows, so ToByteArray then writes
				// no payload.
				if ( ( count > 4 ) )
				{
					this.data = reader.ReadBytes( count - 4 );
				}
			}

			// The message consumes all remaining bytes; the caller sees count 0.
			index += count;
			count = 0;
			// Checked after every field is read because the sum covers the whole ICMP message.
			if ( ( this.CalculateChecksum() != 0 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.DestinationUnreachableMessageChecksumIsInvalid );
			}
		}
		/// <summary>
		/// Serializes the destination unreachable message to an array of bytes.
		/// </summary>
		public override byte[] ToByteArray()
		{
			// Must run before base.ToByteArray so the header carries the computed checksum.
			Checksum = 0;
			Checksum = this.CalculateChecksum();
			byte[] header = base.ToByteArray();
			// 4 common header bytes plus the 4-byte unused field.
			int length = ( header.Length + 4 );
			if ( ( this.data != null ) )
			{
				length += this.data.Length;
			}

			byte[] bytes = new byte[length];
			using ( BinaryWriter writer = new BinaryWriter( new MemoryStream( bytes ) ) )
			{
				writer.Write( header );
				ByteOrder.WriteUInt32( writer, this.reserved );
				if ( ( this.data != null ) )
				{
					writer.Write( this.data );
				}
			}

			return ( bytes );
		}
	}
}
