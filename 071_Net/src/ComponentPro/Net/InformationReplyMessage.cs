using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// A class to represent and serialize to and from information reply messages.
	/// </summary>
	public class InformationReplyMessage : IcmpMessage
	{
		private int identifier;

		private int sequenceNumber;
		/// <summary>
		/// Identifies an ongoing information request test.
		/// </summary>
		public int Identifier { get { return this.identifier; } set { this.identifier = value; } }
		/// <summary>
		/// Identifies an individual information reply message in an information request test.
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
		/// Creates an information reply message.
		/// </summary>
		public InformationReplyMessage(){ MessageType = ( byte ) IcmpMessageType.InformationReply; }
		/// <summary>
		/// Creates an information reply message from the serialized bytes received from the remote host.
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
		public InformationReplyMessage( byte[] bytes, ref int index, ref int count )
		: base( bytes, ref index, ref count )
		{
			if ( ( this.MessageType != ( byte ) IcmpMessageType.InformationReply ) )
			{
				throw new IcmpException( IcmpExceptionStatus.InvalidInformationReplyMessage );
			}

			if ( ( count < 4 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.InformationReplyMessageIsTooSmall );
			}

			using ( BinaryReader reader = new BinaryReader( new MemoryStream( bytes, index, count ) ) )
			{
				this.identifier = ByteOrder.ReadUInt16( reader );
				this.sequenceNumber = ByteOrder.ReadUInt16( reader );
			}

			// Any bytes after identifier and sequence number are skipped but consumed.
			index += count;
			count = 0;
			if ( ( this.CalculateChecksum() != 0 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.InformationReplyMessageChecksumIsInvalid );
			}
		}
		/// <summary>
		/// Serializes the information reply message to an array of bytes.
		/// </summary>
		public override byte[] ToByteArray()
		{
			Checksum = 0;
			Checksum = CalculateChecksum();
			byte[] header = base.ToByteArray();
			// Fixed length: the type carries identifier and sequence number but no payload.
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
	}
}
