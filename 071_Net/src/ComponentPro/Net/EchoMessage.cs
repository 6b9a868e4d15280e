using System;
using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// A class to represent and serialize to and from echo messages.
	/// </summary>
	public class EchoMessage : IcmpMessage
	{
		private int identifier;

		private int sequenceNumber;

		private byte[] data;

		/// <summary>
		/// Shared by all instances; System.Random is not thread-safe, so concurrent
		/// CreateRandomIdentifier calls may corrupt its state.
		/// </summary>
		private static System.Random random;
		/// <summary>
		/// Identifies an ongoing ping or echo test.  Use the CreateRandomIdentifier() method to generate a random value.
		/// </summary>
		public int Identifier { get { return identifier; } set { identifier = ByteOrder.LowWord( value ); } }
		/// <summary>
		/// Identifies an individual echo message in a larger ping or echo test.
		/// </summary>
		public int SequenceNumber { get { return this.sequenceNumber; } set { this.sequenceNumber = ByteOrder.LowWord( value ); } }
		/// <summary>
		/// Arbitrary data to be included in the echo message.
		/// </summary>
		public byte[] Data { get { return this.data; } set { this.data = value; } }
		/// <summary>
		/// Seeds the random number generator.
		///
		/// This is a static constructor; therefore, it can not be called directly.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		static EchoMessage(){ int seed = (int) System.DateTime.Now.Ticks ^ System.Diagnostics.Process.GetCurrentProcess().Id ^ System.Threading.Thread.CurrentThread.ManagedThreadId; random = new System.Random( seed ); }
		/// <summary>
		/// Calculates the Internet checksum as used by TCP/IP.
		/// </summary>
		private int CalculateChecksum()
		{
			int sum = ( ( MessageType << 8 ) | Code );
			sum += Checksum;
			sum += identifier;
			sum += sequenceNumber;
			sum += IcmpMessage.SumWords( this.data );

			return ( IcmpMessage.FoldChecksum( sum ) );
		}
		/// <summary>
		/// Generates a random identifier using the initial random number generator determined by the static
		/// EchoMessage constructor.
		/// </summary>
		public static int CreateRandomIdentifier(){ return ( ByteOrder.LowWord( random.Next() ) ); }
		/// <summary>
		/// Creates an IPv4 echo message used in IPv4 ping or echo tests.
		/// </summary>
		/// <param name="data">
		/// Arbitrary data to be included in the echo message.
		/// </param>
		public EchoMessage( byte[] data )
		{
			MessageType = ( byte ) IcmpMessageType.Echo;
			// Random identifier so replies for this test can be told apart from other pings;
			// sequence starts at 1.
			this.identifier = CreateRandomIdentifier();
			SequenceNumber = 1;
			this.data = data;
		}
		/// <summary>
		/// Creates an echo message used in ping or echo tests.
		/// </summary>
		public EchoMessage()
		: this ( null )
		{
		}
		/// <summary>
		/// Creates an echo message instance from the serialized bytes received from the remote host.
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
		public EchoMessage( byte[] bytes, ref int index, ref int count )
		: base( bytes, ref index, ref count )
		{
			if ( ( this.MessageType != ( byte ) IcmpMessageType.Echo ) )
			{
				throw new IcmpException( IcmpExceptionStatus.InvalidEchoMessage );
			}

			// Identifier and sequence number take 4 bytes after the common header.
			if ( ( count < 4 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.EchoReplyMessageIsTooSmall );
			}

			using ( BinaryReader reader = new BinaryReader( new MemoryStream( bytes, index, count ) ) )
			{
				identifier = ByteOrder.ReadUInt16( reader );
				sequenceNumber = ByteOrder.ReadUInt16( reader );
				if ( ( count > 4 ) )
				{
					this.data = reader.ReadBytes( count - 4 );
				}
			}

			index += count;
			count = 0;
			// Since the sum includes the received checksum, this is 0 only when the whole
			// message, checksum included, is intact.
			if ( ( this.CalculateChecksum() != 0 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.EchoMessageChecksumIsInvalid );
			}
		}
		/// <summary>
		/// Serializes the echo message as an array of bytes.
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
				ByteOrder.WriteUInt16( writer, identifier );
				ByteOrder.WriteUInt16( writer, sequenceNumber );
				if ( ( this.data != null ) )
				{
					writer.Write( this.data );
				}
			}

			return ( bytes );
		}
		/// <summary>
		/// Returns true if the specified response echo message is a reply to this echo request message.
		/// </summary>
		public override bool IsMessage( EchoReplyMessage response )
		{
			// A reply matches only with equal identifier, sequence and payload; null payloads on
			// both sides count as equal.
			return ( ( identifier == response.Identifier ) && ( sequenceNumber == response.SequenceNumber ) && IcmpMessage.BytesEqual( this.data, response.Data ) );
		}
		/// <summary>
		/// Increments the sequence number for a multi-message echo or ping test and returns the new value.
		/// </summary>
		public int IncrementSequenceNumber(){ return ( sequenceNumber += 1 ); }
	}
}
