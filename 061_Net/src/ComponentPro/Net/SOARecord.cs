using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents an SOA record, which labels the start of a zone of authority.
	/// </summary>
	public class SOARecord : IDnsResourceRecord
	{
		private readonly int expire;
		private readonly int minimum;
		private readonly string mname;
		private readonly int refresh;
		private readonly int retry;
		private readonly string rname;
		private readonly int serial;
		private readonly DnsQueryClass rclass;
		private readonly byte[] rdata;
		private readonly string name;
		private readonly int ttl;
		private readonly DnsRecordType type;

		internal SOARecord( byte[] message, ref int index, ref int dataLength )
		{
			// Reads the header fields and RDATA. The two names and five 32 bit counters are then
			// parsed from the message, starting at the RDATA.
			Record.ExplainResourceRecord( message, ref index, ref dataLength, out name, out type, out rclass, out ttl, out rdata );
			int localIndex = index;
			int localDataLength = dataLength;

			// Rewinding lands at the start of RDATA. Here the names are read with ReadName,
			// which can follow name references elsewhere in the message.
			index -= rdata.Length;
			dataLength += rdata.Length;

			// Wire order is fixed: MNAME, RNAME, then serial, refresh, retry, expire and minimum.
			// Reordering these reads would shift every field.
			mname = DnsNameHelper.ReadName( message, ref index, ref dataLength );
			rname = DnsNameHelper.ReadName( message, ref index, ref dataLength );
			// Each unsigned 32 bit value is cast to int, so values of 2^31 or more become
			// negative. For example, a serial of 4294967295 reads as -1.
			serial = ( int )DnsDataHelper.ReadUInt32( message, ref index, ref dataLength );
			refresh = ( int )DnsDataHelper.ReadUInt32( message, ref index, ref dataLength );
			retry = ( int )DnsDataHelper.ReadUInt32( message, ref index, ref dataLength );
			expire = ( int )DnsDataHelper.ReadUInt32( message, ref index, ref dataLength );
			minimum = ( int )DnsDataHelper.ReadUInt32( message, ref index, ref dataLength );
			
			// index and dataLength are restored to the end of this record, so the caller is not
			// affected by name compression or the counter reads.
			index = localIndex;
			dataLength = localDataLength;
		}

		/// <summary>
		/// The DNS query class. For the SOA record, this value is normally <see cref="DnsQueryClass"/>.Internet.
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
		/// The resource record type for the SOA record.
		/// </summary>
		public DnsRecordType Type
		{
			get { return type; }
		}


        /// <summary>
        /// Time interval that can elapse before the zone is no longer authoritative.
        /// </summary>
        public int Expire
        {
            get { return expire; }
        }
        /// <summary>
        /// The unsigned 32 bit minimum TTL field that should be exported with any RR from this zone.
        /// </summary>
        public int Minimum
        {
            get { return minimum; }
        }

        /// <summary>
        /// The domain name of the name server that was the original or primary source of data for this zone.
        /// </summary>
        public string MName
        {
            get { return mname; }
        }
        /// <summary>
        /// Time interval before zone should be refreshed.
        /// </summary>
        public int Refresh
        {
            get { return refresh; }
        }
        /// <summary>
        /// Time interval that should elapse before a failed refresh should be retried.
        /// </summary>
        public int Retry
        {
            get { return retry; }
        }

        /// <summary>
        /// A domain name which specifies the mailbox of the person responsible for this zone.
        /// </summary>
        public string RName
        {
            get { return rname; }
        }

        /// <summary>
        /// The unsigned 32 bit version number of the original copy of the zone. 
        /// </summary>
        public int Serial
        {
            get { return serial; }
        }

		/// <summary>
		/// Returns a string that represents the SOARecord.
		/// </summary>
		/// <returns>A string that represents the SOARecord.</returns>
		public override string ToString()
		{
            return string.Format( "SOA record: {0}, Expire: {1}, Minimum: {2}, MName: {3}, Refresh: {4}, Retry: {5}, RName: {6}, Serial: {7}",
                Record.ToStringMsg(this), expire, minimum, mname, refresh, retry, rname, serial );
		}
    }
}
