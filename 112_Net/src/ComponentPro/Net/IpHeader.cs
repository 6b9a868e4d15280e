using System;
using System.IO;

namespace ComponentPro.Net {
	/// <summary>
	/// IP Header Format<p/>
	/// 0                   1                   2                   3<br/>
	/// 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1<br/>
	/// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+<br/>
	/// |Version|  IHL  |Type of Service|          Total Length         |<br/>
	/// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+<br/>
	/// |         Identification        |Flags|      Fragment Offset    |<br/>
	/// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+<br/>
	/// |  Time to Live |    Protocol   |         Header Checksum       |<br/>
	/// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+<br/>
	/// |                       Source Address                          |<br/>
	/// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+<br/>
	/// |                    Destination Address                        |<br/>
	/// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+<br/><br/>
	/// Example Internet Datagram Header<p/><br/> 
	/// </summary>
	public class IpHeader {
		public const int MinimumInternetHeaderLength = 20;
		
		// big-endian byte order
		
		readonly byte version;
		/// <summary>
		/// IHL is in 32-bit words; see HeaderLengthInBytes.
		/// </summary>
		readonly byte length; // in 32-bit
		readonly byte tos;
		readonly int total_length; // in bytes
		readonly int identification;
		readonly byte flags;
		/// <summary>
		/// Counted in 8-byte units.
		/// </summary>
		readonly int offset; // in 8-octet
		readonly byte ttl;
		readonly byte protocol;
		readonly int checksum;
		readonly long src_addr;
		readonly long dst_addr;
		
		public byte Version {
			get {
				return version;
			}
		}
		
		public byte HeaderLength {
			get {
				return length;
			}
		}
		
		public int HeaderLengthInBytes {
			get {
				return length * 4;
			}
		}
		
		public byte TypeOfService {
			get {
				return tos;
			}
		}

		public int TotalLength {
			get {
				return total_length;
			}
		}
		
		public int Identification {
			get {
				return identification;
			}
		}
		
		public byte Flags {
			get {
				return flags;
			}
		}
		
		public int FragmentOffset {
			get {
				return offset;
			}
		}

		public byte TimeToLive {
			get {
				return ttl;
			}
		}

		public byte Protocol {
			get {
				return protocol;
			}
		}

		public int HeaderChecksum {
			get {
				return checksum;
			}
		}

		public long SourceAddress {
			get {
				return src_addr;
			}
		}

		public long DestinationAddress {
			get {
				return dst_addr;
			}
		}
		
		/// <summary>
		/// Throws on fewer than 20 bytes; otherwise the IHL field is not checked against count.
		/// </summary>
		public static int GetHeaderLengthInBytes(byte[] bytes, int index, int count) {
			if (count < MinimumInternetHeaderLength) {
				throw new IcmpException(IcmpExceptionStatus.MessageIsTooSmallForIpHeader);
			}

			// version in the upper 4-bit;
			// remove the version to get internet header length
			var len = (byte)(bytes[index] & 0x0F);
			// IHL counts 32-bit words: 5 gives 20 bytes and 15 gives 60.
			return len * 4; // in bytes, not bits
		}
		
		public IpHeader() {
		}
		
		public IpHeader(byte[] bytes, ref int index, ref int count) {
			if (count < MinimumInternetHeaderLength) {
				throw new IcmpException(IcmpExceptionStatus.MessageIsTooSmallForIpHeader);
			}
			
			// BinaryReader's ReadUInt32 is little-endian, unlike BinaryHelper.
			using (var stream = new BinaryReader(new MemoryStream(bytes, index, count))) {
				var type = stream.ReadByte();
				version = (byte)(type >> 4);
				length = (byte)(type & 0x0F);
				tos = stream.ReadByte();
				total_length = BinaryHelper.ReadUInt16(stream);
				identification = BinaryHelper.ReadUInt16(stream);
				offset = BinaryHelper.ReadUInt16(stream);
				// The top 3 bits are flags and the low 13 bits are the fragment offset.
				flags = (byte)((offset & 0xE000) >> 13);
				offset &= 0x1FFF;
				ttl = stream.ReadByte();
				protocol = stream.ReadByte();
				checksum = BinaryHelper.ReadUInt16(stream);
				src_addr = stream.ReadUInt32();
				dst_addr = stream.ReadUInt32();
				// options and/or padding exist if necessary
			}
			
			// Skips options by the IHL value, not by the 20 bytes read.
			index += HeaderLengthInBytes;
			count -= HeaderLengthInBytes;
		}
	}
}
