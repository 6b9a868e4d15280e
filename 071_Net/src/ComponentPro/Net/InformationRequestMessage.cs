using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// A class to represent and serialize to and from information request messages.
	/// </summary>
	public class InformationRequestMessage : IcmpMessage
	{
		private int identifier;
		private int sequenceNumber;
		/// <summary>
		/// Identifies an ongoing information request test.
		/// </summary>
		public int Identifier { get { return this.identifier; } set { this.identifier = value; } }
		/// <summary>
		/// Identifies an individual information request message in an information request test.
		/// </summary>
		public int SequenceNumber { get { return this.sequenceNumber; } set { this.sequenceNumber = value; } }
		/// <summary>
		/// Calculates the Internet checksum as used by TCP/IP.
		/// </summary>
		private int CalculateChecksum()
		{
			int sum = ( ( MessageType << 8 ) | Code ) + Checksum;
			sum += this.identifier;
			sum += this.sequenceNumber;

			return ( IcmpMessage.FoldChecksum( sum ) );
		}
		/// <summary>
		/// Creates an information request message.
		/// </summary>
		public InformationRequestMessage(){ MessageType = ( byte ) IcmpMessageType.InformationRequest; }
		/// <summary>
		/// Creates an information request message from the serialized bytes received from the remote host.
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
		public InformationRequestMessage( byte[] bytes, ref int index, ref int count )
		: base( bytes, ref index, ref count )
		{
			// Raised with plain text messages, unlike the status codes used by the other types.
			if ( ( this.MessageType != ( byte ) IcmpMessageType.InformationRequest ) )
			{
				throw new IcmpException( "The message is not an information request message." );
			}

			if ( ( count < 4 ) )
			{
				throw new IcmpException( "The information request message is too small." );
			}

			using ( BinaryReader reader = new BinaryReader( new MemoryStream( bytes, index, count ) ) )
			{
				this.identifier = ByteOrder.ReadUInt16( reader );
				this.sequenceNumber = ByteOrder.ReadUInt16( reader );
			}

			index += count;
			count = 0;
			if ( ( this.CalculateChecksum() != 0 ) )
			{
				throw new IcmpException( "The information request message checksum is invalid." );
			}
		}
		/// <summary>
		/// Serializes the information request message to an array of bytes.
		/// </summary>
		public override byte[] ToByteArray()
		{
			Checksum = 0;
			Checksum = CalculateChecksum();
			byte[] header = base.ToByteArray();
			int length = ( header.Length + 4 );
			byte[] bytes = new byte[length];
			using ( BinaryWriter writer = new BinaryWriter( new MemoryStream( bytes ) ) )
			{
				writer.Write( header );
				ByteOrder.WriteUInt16( writer, this.identifier );
				ByteOrder.WriteUInt16( writer, this.sequenceNumber );
			}

			return ( bytes );
		}
		/// <summary>
		/// Returns true if the specified information reply is a reply to this information request.
		/// </summary>
		public override bool IsMessage( InformationReplyMessage response )
		{
			// Matches on identifier and sequence only, since information messages carry no
			// payload.
			return ( ( this.identifier == response.Identifier ) && ( this.sequenceNumber == response.SequenceNumber ) );
		}
	}
}
