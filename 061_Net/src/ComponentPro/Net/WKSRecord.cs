using System;
using System.IO;
using System.Net;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a WKS record, which is used to describe the well known services supported by a particular protocol on a particular internet address. 
    /// </summary>
	public class WKSRecord : IDnsResourceRecord
	{
		private readonly IPAddress address;
		private readonly byte[] bitmap;
		private readonly int protocol;
		private readonly DnsQueryClass rclass;
		private readonly byte[] rdata;
		private readonly string name;
		private readonly int ttl;
		private readonly DnsRecordType type;

        internal WKSRecord( byte[] message, ref int index, ref int dataLength )
		{
			// Reads the header fields and RDATA. The address, protocol and bitmap are then read
			// back from the message at the start of the RDATA.
			Record.ExplainResourceRecord( message, ref index, ref dataLength, out name, out type, out rclass, out ttl, out rdata );
			int localIndex = index;
            int localDataLength = dataLength;
			
			// Rewinds to the first RDATA byte. dataLength grows by the same amount, so the stream
			// below spans from the RDATA to the end of the readable data.
			index -= rdata.Length;
			dataLength += rdata.Length;
			// The reader covers only the message slice from index for dataLength bytes. Disposing
			// it leaves the message array untouched.
			using( BinaryReader br = new BinaryReader( new MemoryStream( message, index, dataLength ) )  )
			{
				// The address is always taken as four bytes, so only IPv4 addresses are produced.
				address = new IPAddress( br.ReadBytes( 4 ) );
				protocol = br.ReadByte();
				// The bitmap is whatever follows the address and protocol. For example, an RDATA
				// of 13 bytes gives an 8 byte bitmap covering ports 0 to 63.
				bitmap = br.ReadBytes( rdata.Length - 5 ); // ip (4) + protocol (1) = 5
			}
			index = localIndex;
			dataLength = localDataLength;
		}


		/// <summary>
		/// The DNS query class. This value is normally <see cref="DnsQueryClass"/>.Internet.
		/// </summary>
		public DnsQueryClass Class
		{
			get { return rclass; }
		}
		/// <summary>
		/// Raw data of this record's RDATA as passed in the server response.
		/// </summary>
		public byte[] RawData
		{
			get { return rdata; }
		}
		/// <summary>
		/// The domain name that owns this resource record.
		/// </summary>
		public string Name
		{
			get { return name; }
		}
		/// <summary>
		/// The time period (in seconds) to cache the record.
		/// </summary>
		public int TTL
		{
			get { return ttl; }
		}
		/// <summary>
		/// The resource record type code of the WKS record.
		/// </summary>

		public DnsRecordType Type
		{
			get { return type; }
		}


		/// <summary>
		/// An IP Address of the host that is the subject of the WKS record.
		/// </summary>
		public IPAddress Address
		{
			get { return address; }
		}

		/// <summary>
		///  One bit per port, with bit 0 corresponding to port 0.
		/// </summary>
		public byte[] BitMap
		{
			get { return bitmap; }
		}

		/// <summary>
		/// IP protocol the services run over.
		/// </summary>
		public int Protocol
		{
			get { return protocol; }
		}

        /// <summary>
        /// Returns a string that represents the WksRecord.
        /// </summary>
        /// <returns>A string that represents the WksRecord.</returns>
		public override string ToString()
		{
            return string.Format( "WKS record: {0}, Address: {1}, Bitmap size: {2}, Protocol: {3}",
                Record.ToStringMsg(this), address, bitmap.Length, protocol );
		}
	}
}
