using System;
using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// A class to represent and serialize to and from parameter problem messages.
	/// </summary>
	public class ParameterProblemMessage : IcmpMessage
	{
		private byte pointer;
		/// <summary>
		/// Identifies the octet where an error was detected.
		/// </summary>
		public byte Pointer { get { return this.pointer; } set { this.pointer = value; } }

		/// <summary>
		/// Stays as three zero bytes on messages built locally.
		/// </summary>
		private readonly byte[] reserved = new byte[3];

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
			// Pointer and the three reserved bytes form two 16-bit words, summed in wire order.
			byte[] words = new byte[4];
			words[0] = pointer;
			Array.Copy( reserved, 0, words, 1, reserved.Length );
			sum += IcmpMessage.SumWords( words );
			sum += IcmpMessage.SumWords(data);

			return ( IcmpMessage.FoldChecksum( sum ) );
		}
		/// <summary>
		/// Creates an IPv4 parameter problem message.
		/// </summary>
		public ParameterProblemMessage(){ MessageType = ( byte ) IcmpMessageType.ParameterProblem; }
		/// <summary>
		/// Creates a parameter problem message from the serialized bytes received from the remote host.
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
		public ParameterProblemMessage( byte[] bytes, ref int index, ref int count )
		: base( bytes, ref index, ref count )
		{
			if ( ( this.MessageType != ( byte ) IcmpMessageType.ParameterProblem ) )
			{
				throw new IcmpException( IcmpExceptionStatus.InvalidParameterProblemMessage );
			}

			if ( ( count < 4 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.ParameterProblemMessageIsTooSmall );
			}

			using ( BinaryReader reader = new BinaryReader( new MemoryStream( bytes, index, count ) ) )
			{
				this.pointer = reader.ReadByte();
				// ReadBytes returns fewer than 3 bytes only at end of stream, which the count
				// check above rules out.
				this.reserved = reader.ReadBytes(3);
				if ( ( count > 4 ) )
				{
					this.data = reader.ReadBytes( count - 4 );
				}
			}

			index += count;
			count = 0;
			if ( ( this.CalculateChecksum() != 0 ) )
			{
				throw new IcmpException( IcmpExceptionStatus.ParameterProblemMessageChecksumIsInvalid );
			}
		}
		/// <summary>
		/// Serializes the parameter problem message to an array of bytes.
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
				writer.Write( this.pointer );
				// Writes the reserved bytes as stored, keeping a parsed message's bytes when
				// serialised again.
				writer.Write( reserved );
				if ( ( this.data != null ) )
				{
					writer.Write( this.data );
				}
			}

			return ( bytes );
		}
	}
}
