using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// A class to represent and serialize to and from source quench messages.
	/// </summary>
	public class SourceQuenchMessage : IcmpMessage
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
			// Not masked like the gateway address in RedirectMessage; a negative value adds
			// sign-extended bits.
			sum += ( reserved >> 16 );
			sum += ( reserved & 0xFFFF );
			sum += IcmpMessage.SumWords( this.data );

			return ( IcmpMessage.FoldChecksum( sum ) );
		}
		/// <summary>
		/// Creates an IPv4 source quench message.
		/// </summary>
		public SourceQuenchMessage(){ MessageType = ( byte ) IcmpMessageType.SourceQuench; }
		/// <summary>
		/// Creates a source quench message from the serialized bytes received from the remote host.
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
		public SourceQuenchMessage( byte[] bytes, ref int index, ref int count )
		: base( bytes, ref index, ref count )
		{
			if ( ( this.MessageType != ( byte ) IcmpMessageType.SourceQuench ) )
			{
				throw new IcmpException( IcmpExceptionStatus.InvalidSourceQuenchMessage );
			}

			if ( ( count < 4 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.SourceQuenchMessageIsTooSmall );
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
				throw new IcmpException( IcmpExceptionStatus.SourceQuenchMessageChecksumIsInvalid );
			}
		}
		/// <summary>
		/// Serializes the source quench message to an array of bytes.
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
