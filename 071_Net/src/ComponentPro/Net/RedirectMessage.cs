using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// A class to represent and serialize to and from redirect messages.
	/// </summary>
	public class RedirectMessage : IcmpMessage
	{
		private int gatewayAddress;
		/// <summary>
		/// An IPv4 address where the remote host should direct future datagrams.
		/// </summary>
		public int GatewayAddress { get { return this.gatewayAddress; } set { this.gatewayAddress = value; } }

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
			// Masked because a gateway address with the top bit set is negative, and the shift
			// would carry sign bits.
			sum += ( ( gatewayAddress >> 16 ) & 0xFFFF );
			sum += ( gatewayAddress & 0xFFFF );
			sum += IcmpMessage.SumWords( this.data );

			return ( IcmpMessage.FoldChecksum( sum ) );
		}
		/// <summary>
		/// Creates an IPv4 redirect message.
		/// </summary>
		public RedirectMessage(){ MessageType = ( byte ) IcmpMessageType.Redirect; }
		/// <summary>
		/// Creates a redirect message from the serialized bytes received from the remote host.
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
		public RedirectMessage( byte[] bytes, ref int index, ref int count )
		: base( bytes, ref index, ref count )
		{
			if ( ( this.MessageType != ( byte ) IcmpMessageType.Redirect ) )
			{
				throw new IcmpException( IcmpExceptionStatus.InvalidRedirectMessage );
			}

			if ( ( count < 4 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.RedirectMessageIsTooSmall );
			}

			using ( BinaryReader reader = new BinaryReader( new MemoryStream( bytes, index, count ) ) )
			{
				// Read big-endian, so the first address octet is in the high byte.
				gatewayAddress = ByteOrder.ReadUInt32( reader );
				if ( ( count > 4 ) )
				{
					this.data = reader.ReadBytes( count - 4 );
				}
			}

			index += count;
			count = 0;
			if ( ( this.CalculateChecksum() != 0 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.RedirectMessageChecksumIsInvalid );
			}
		}
		/// <summary>
		/// Serializes the redirect message to an array of bytes.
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
				ByteOrder.WriteUInt32( writer, gatewayAddress );
				if ( ( this.data != null ) )
				{
					writer.Write( this.data );
				}
			}

			return ( bytes );
		}
	}
}
