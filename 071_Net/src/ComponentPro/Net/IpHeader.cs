using System;
using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// The IpHeader class is a representation of an IPv4 header as used by the ICMP message classes.
	/// </summary>
	public class IpHeader
	{
		#region Constants

		/// <summary>
		/// The least size an ip header can be.
		/// </summary>
		public const int MinimumInternetHeaderLength = 20;

		#endregion

		#region Properties

		private readonly byte version;

		/// <summary>
		/// The version of this internet header.
		/// </summary>
		public byte Version
		{
			get
			{
				return version;
			}
		}

		private readonly byte headerLength;

		/// <summary>
		/// The internet header length in 32-bit words.
		/// </summary>
		public byte HeaderLength
		{
			get
			{
				return ( this.headerLength );
			}
		}

		/// <summary>
		/// The internet header length in bytes.
		/// </summary>
		public int HeaderLengthInBytes
		{
			get
			{
				// Header length counts 32-bit words, so the usual value 5 gives 20 bytes.
				return ( this.headerLength * 32 / 8 );
			}
		}

		private readonly byte typeOfService;

		/// <summary>
		/// The type of service for this internet header.
		/// </summary>
		public byte TypeOfService
		{
			get
			{
				return ( this.typeOfService );
			}
		}

		private readonly int totalLength;

		/// <summary>
		/// The total length of this internet header.
		/// </summary>
		public int TotalLength
		{
			get
			{
				return ( this.totalLength );
			}
		}

		private readonly int identification;

		/// <summary>
		/// The identification of this internet header.
		/// </summary>
		public int Identification
		{
			get
			{
				return ( this.identification );
			}
		}

		private readonly byte flags;

		/// <summary>
		/// The flags of this Internet header.
		/// </summary>
		public byte Flags
		{
			get
			{
				return flags;
			}
		}

		private readonly int fragmentOffset;

		/// <summary>
		/// The fragment offset of this Internet header.
		/// </summary>
		public int FragmentOffset
		{
			get
			{
				return ( this.fragmentOffset );
			}
		}

		private readonly byte timeToLive;

		/// <summary>
		/// The time to live for this Internet header.
		/// </summary>
		public byte TimeToLive
		{
			get
			{
				return timeToLive;
			}
		}

		private readonly byte protocol;

		/// <summary>
		/// The protocol for this Internet header.
		/// </summary>
		public byte Protocol
		{
			get
			{
				return ( this.protocol );
			}
		}

		private readonly int headerChecksum;

		/// <summary>
		/// The checksum for this Internet header.
		/// </summary>
		public int HeaderChecksum
		{
			get
			{
				return ( this.headerChecksum );
			}
		}

		private readonly long sourceAddress;

		/// <summary>
		/// The source address for this Internet header.
		/// </summary>
		public long SourceAddress
		{
			get
			{
				return ( this.sourceAddress );
			}
		}

		private readonly long destinationAddress;

		/// <summary>
		/// The destination addresss for this Internet header.
		/// </summary>
		public long DestinationAddress
		{
			get
			{
				return ( this.destinationAddress );
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the header length in bytes.
		/// </summary>
		/// <param name="bytes">
		/// The bytes containing the Internet header.
		/// </param>
		/// <param name="index">
		/// The zero-based index.
		/// </param>
		/// <param name="count">
		/// The number of bytes.
		/// </param>
		/// <returns>
		/// Returns the number of bytes contained in the header.
		/// </returns>
		public static int GetHeaderLengthInBytes( byte[] bytes, int index, int count )
		{
			// Validates only the count; the length nibble itself is not checked against count or
			// against 5.
			if ( count < MinimumInternetHeaderLength )
			{
				throw new IcmpException( IcmpExceptionStatus.MessageIsTooSmallForIpHeader );
			}

			// The low nibble of the first byte; the high nibble is the version.
			byte headerLength = ( byte)( bytes[index] & 15 );

			// Ranges from 0 to 60 bytes, as the nibble is 0 to 15.
			return ( headerLength * 32 / 8 );
		}

		/// <summary>
		/// Creates an IpHeader instance.
		/// </summary>
		public IpHeader()
		{
		}

		/// <summary>
		/// Creates an IpHeader instance from the specified bytes.
		/// </summary>
		/// <param name="bytes">
		/// The bytes containing the Internet header.
		/// </param>
		/// <param name="index">
		/// The zero-based index.
		/// </param>
		/// <param name="count">
		/// The number of bytes.
		/// </param>
		public IpHeader( byte[] bytes, ref int index, ref int count )
		{
			if ( count < IpHeader.MinimumInternetHeaderLength )
			{
				throw new IcmpException( IcmpExceptionStatus.MessageIsTooSmallForIpHeader );
			}

			using ( BinaryReader reader = new BinaryReader( new MemoryStream( bytes, index, count ) ) )
			{
				byte versionAndLength = reader.ReadByte();
				this.version = ( byte ) ( versionAndLength >> 4 );
				this.headerLength = ( byte ) ( versionAndLength & 15 );
				this.typeOfService = reader.ReadByte();
				this.totalLength = ByteOrder.ReadUInt16( reader );
				this.identification = ByteOrder.ReadUInt16( reader );
				// Flags and offset share one 16-bit field: top 3 bits flags, lower 13 bits offset.
				this.fragmentOffset = ByteOrder.ReadUInt16( reader );
				this.flags = (byte) ( ( this.fragmentOffset & 0xE000 ) >> 13 );
				this.fragmentOffset = ( this.fragmentOffset & 0x1FFF );
				this.timeToLive = reader.ReadByte();
				this.protocol = reader.ReadByte();
				this.headerChecksum = ByteOrder.ReadUInt16( reader );
				// Read with BinaryReader.ReadUInt32, which is little-endian, unlike the ByteOrder
				// helpers used above.
				this.sourceAddress = reader.ReadUInt32();
				this.destinationAddress = reader.ReadUInt32();
			}

			// Advances by the length the header declares, so any options are skipped.
			index += HeaderLengthInBytes;
			count -= HeaderLengthInBytes;
		}

		#endregion
	}
}
