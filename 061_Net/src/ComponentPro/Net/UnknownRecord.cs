namespace ComponentPro.Net
{
	/// <summary>
	/// Represents a resource record type that cannot be identified.
	/// </summary>
	public class UnknownRecord : IDnsResourceRecord
	{
		private readonly DnsQueryClass rclass;
		private readonly string name;
		private readonly DnsRecordType type;
		private readonly int ttl;
		private readonly byte[] rdata;

		internal UnknownRecord( byte[] message, ref int index, ref int dataLength )
		{
			// Only the common header fields and RDATA are read. RDATA is kept uninterpreted in
			// RawData, and index is left after it for the caller.
			Record.ExplainResourceRecord( message, ref index, ref dataLength, out name, out type, out rclass, out ttl, out rdata );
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
		/// The resource record type of the unknown record.
		/// </summary>
		public DnsRecordType Type
		{
			get { return type; }
		}
        /// <summary>
        /// Returns a string that represents the UnknownRecord.
        /// </summary>
        /// <returns>A string that represents the UnknownRecord.</returns>
        public override string ToString()
        {
            // No type-specific fields are parsed, so the summary is just the shared basic
            // information.
            return Record.ToStringMsg(this);
        }
	}
}
