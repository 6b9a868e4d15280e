using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents an RT record, which contains information about intermediate gateway host that can be used in the 
	/// event no WKS record is available for the destination host. 
	/// </summary>
	public class RTRecord : IDnsResourceRecord
	{
		private readonly string intermediateHost;
		private readonly int preference;
		private readonly DnsQueryClass rclass;
		private readonly byte[] rdata;
		private readonly string name;
		private readonly int ttl;
		private readonly DnsRecordType type;

		internal RTRecord( byte[] message, ref int index, ref int dataLength )
		{
			// Reads the common header fields and RDATA, leaving index after the RDATA. The saved
			// copies below become the position the caller sees afterwards.
			Record.ExplainResourceRecord( message, ref index, ref dataLength, out name, out type, out rclass, out ttl, out rdata );
			int localIndex = index;
			int localDataLength = dataLength;

			// Rewinds to the first RDATA byte. For example, with a 12 byte RDATA ending at offset
			// 60, parsing restarts at 48.
			index -= rdata.Length;
			dataLength += rdata.Length;

			// Preference is a 16 bit field that precedes the host. Swapping these two reads would
			// misparse both.
			preference = DnsDataHelper.ReadUInt16( message, ref index, ref dataLength );
			// The intermediate host is a domain name, read like the other record names. Restoring both
			// values below keeps the caller's count correct.
			intermediateHost = DnsDataHelper.ReadDomainName( message, ref index, ref dataLength );
			
			index = localIndex;
			dataLength = localDataLength;
		}

		/// <summary>
		/// The DNS query class. For the RT record, this value is normally <see cref="DnsQueryClass"/>.Internet.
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
		/// The resource record type for the RT record.
		/// </summary>
		public DnsRecordType Type
		{
			get { return type; }
		}



		/// <summary>
		/// A host of the gateway host used in the event that no WKS record is found for the host to which the message is being sent.
		/// </summary>
		public string IntermediateHost
		{
			get { return intermediateHost; }
		}

		/// <summary>
		/// A 16 bit integer which specifies the preference given to this RR among others at the same owner. Lower values are preferred.
		/// </summary>
		public int Preference
		{
			get { return preference; }
		}

		/// <summary>
		/// Returns a string that represents the RTRecord.
		/// </summary>
		/// <returns>A string that represents the RTRecord.</returns>
		public override string ToString()
		{
			return string.Format( "RT record: {0}, IntermediateHost: {1}, Preference: {2}",
				Record.ToStringMsg(this), intermediateHost, preference );
		}
	}
}
