using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// A class to represent and serialize to and from time exceeded messages.
	/// </summary>
	public class TimeExceededMessage : IcmpMessage
	{
		/// <summary>
		/// Readonly, so only parsing sets it; locally built messages send zero.
		/// </summary>
		private readonly int reserved;

		private byte[] data;
		/// <summary>
		/// An IPv4 network datagram containing the IP header of the IP datagram that elicited this response plus
		/// the first 8 bytes of that IP datagram.
		/// </summary>
		public byte[] Data { get { return this.data; } set { this.data = value; } }
		/// <summary>
		/// Calculates the Internet checksum as used by TCP/IP.
		/// </summary>
		private int CalculateChecksum()
		{
			int sum = ( ( MessageType << 8 ) | Code ) + Checksum;
			// Split into two 16-bit words as the checksum sums the field in wire order.
			sum += ( reserved >> 16 );
			sum += ( reserved & 0xFFFF );
			sum += IcmpMessage.SumWords( this.data );

			return ( IcmpMessage.FoldChecksum( sum ) );
		}
		/// <summary>
		/// Creates an IPv4 time exceeded message.
		/// </summary>
		public TimeExceededMessage(){ MessageType = ( byte ) IcmpMessageType.TimeExceeded; }
		/// <summary>
		/// Creates a time exceeded message from the serialized bytes received from the remote host.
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
		public TimeExceededMessage( byte[] bytes, ref int index, ref int count )
		: base( bytes, ref index, ref count )
		{
			if ( ( this.MessageType != ( byte ) IcmpMessageType.TimeExceeded ) )
			{
				throw new IcmpException( IcmpExceptionStatus.InvalidTimeExceededMessage );
			}

			if ( ( count < 4 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.TimeExceededMessageIsTooSmall );
			}

			using ( BinaryReader reader = new BinaryReader( new MemoryStream( bytes, index, count ) ) )
			{
				this.reserved = ByteOrder.ReadUInt32( reader );
				if ( ( count > 4 ) )
				{
					this.data = reader.ReadBytes( count - 4 );
				}
			}

			index += count;
			count = 0;
			if ( ( this.CalculateChecksum() != 0 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.TimeExceededMessageChecksumIsInvalid );
			}
		}
		/// <summary>
		/// Serializes the time exceeded message to an array of bytes.
		/// </summary>
		public override byte[] ToByteArray()
		{
			Checksum = 0;
			Checksum = CalculateChecksum();
			byte[] header = base.ToByteArray();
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
