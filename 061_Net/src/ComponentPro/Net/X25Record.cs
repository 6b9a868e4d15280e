using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents an X25 record, which contains X.25 address.
	/// </summary>
	public class X25Record : IDnsResourceRecord
	{
		private readonly string address;
		private readonly DnsQueryClass rclass;
		private readonly byte[] rdata;
		private readonly string name;
		private readonly int ttl;
		private readonly DnsRecordType type;

		internal X25Record( byte[] message, ref int index, ref int dataLength )
		{
			// Reads the common header fields and RDATA, leaving index after the RDATA.
			Record.ExplainResourceRecord( message, ref index, ref dataLength, out name, out type, out rclass, out ttl, out rdata );
			int localIndex = index;
			int localDataLength = dataLength;

			// Rewinds to the start of RDATA. The address is a single string, read with ReadCharacterString,
			// which does not update dataLength.
			index -= rdata.Length;
			// Only the first string in the RDATA is read into the address.
			address = DnsDataHelper.ReadCharacterString( message, ref index );

			// The saved position after the RDATA is restored, so the caller's scan is independent
			// of how far ReadCharacterString read.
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
		/// The resource record type for this record.
		/// </summary>
		public DnsRecordType Type
		{
			get { return type; }
		}

        /// <summary>
        /// An X.25 PSDN address.
        /// </summary>
		public string PSDNAddress
		{
			get { return address; }
		}

        /// <summary>
        /// Returns a string that represents the X25Record.
        /// </summary>
        /// <returns>A string that represents the X25Record.</returns>
		public override string ToString()
		{
            return string.Format( "X25 record: {0}, PSDNAddress: {1}", Record.ToStringMsg(this), address );
		}
	}
}
