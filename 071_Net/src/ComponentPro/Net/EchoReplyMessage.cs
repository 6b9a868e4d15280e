using System;
using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// A class to represent and serialize to and from echo reply messages.
	/// </summary>
	public class EchoReplyMessage : IcmpMessage
	{
		private int identifier;

		private int sequenceNumber;

		private byte[] data;

		/// <summary>
		/// Internal so the sending code can set it; it stays zero on messages parsed with these
		/// constructors.
		/// </summary>
		internal System.TimeSpan responseTime;
		/// <summary>
		/// Identifies an echo or ping test after receiving an echo or ping reply.
		/// </summary>
		public int Identifier { get { return this.identifier; } set { this.identifier = value; } }
		/// <summary>
		/// The time difference between the sent echo message and the received echo reply message.
		/// </summary>
		public System.TimeSpan ResponseTime { get { return this.responseTime; } }
		/// <summary>
		/// Identifies an individual echo message in an echo or ping test.
		/// </summary>
		public int SequenceNumber { get { return this.sequenceNumber; } set { this.sequenceNumber = value; } }
		/// <summary>
		/// Arbitrary data to be included in the echo message.
		/// </summary>
		public byte[] Data { get { return this.data; } set { this.data = value; } }
		/// <summary>
		/// Calculates the Internet checksum as used by TCP/IP.
		/// </summary>
		private int CalculateChecksum()
		{
			// Includes the stored Checksum, so a valid received reply folds to 0.
			int sum = ( ( MessageType << 8 ) | Code ) + Checksum;
			sum += this.identifier;
			sum += this.sequenceNumber;
			sum += IcmpMessage.SumWords( this.data );

			return ( IcmpMessage.FoldChecksum( sum ) );
		}
		/// <summary>
		/// Creates an IPv4 echo reply message.
		/// </summary>
		public EchoReplyMessage(){ MessageType = ( byte ) IcmpMessageType.EchoReply; }
		/// <summary>
		/// Creates an echo reply message instance from the serialized bytes received from the remote host.
		/// </summary>
		/// <param name="bytes">
		/// An array of bytes.  The bytes will contain additional information.
		/// </param>
		/// <param name="index">
		/// An zero-based index into the array of bytes.
		/// </param>
		/// <param name="count">
		/// The number of bytes in the array of bytes.
		/// </param>
		public EchoReplyMessage( byte[] bytes, ref int index, ref int count )
		: base( bytes, ref index, ref count )
		{
			if ( ( this.MessageType != ( byte ) IcmpMessageType.EchoReply ) )
			{
				throw new IcmpException( IcmpExceptionStatus.InvalidEchoReplyMessage );
			}

			if ( ( count < 4 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.EchoReplyMessageIsTooSmall );
			}

			using ( BinaryReader reader = new BinaryReader( new MemoryStream( bytes, index, count ) ) )
			{
				this.identifier = ByteOrder.ReadUInt16( reader );
				this.sequenceNumber = ByteOrder.ReadUInt16( reader );
				if ( ( count > 4 ) )
				{
					this.data = reader.ReadBytes( count - 4 );
				}
			}

			index += count;
			count = 0;
			if ( ( this.CalculateChecksum() != 0 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.EchoReplyMessageChecksumIsInvalid );
			}
		}
		/// <summary>
		/// Serializes the echo reply message to an array of bytes.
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
				ByteOrder.WriteUInt16( writer, this.identifier );
				ByteOrder.WriteUInt16( writer, this.sequenceNumber );
				if ( ( this.data != null ) )
				{
					writer.Write( this.data );
				}
			}

			return ( bytes );
		}
	}
}
