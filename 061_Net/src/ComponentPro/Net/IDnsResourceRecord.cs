namespace ComponentPro.Net
{
	/// <summary>
	/// Interface that must be implemented by Dns resource records.
	/// </summary>
	public interface IDnsResourceRecord
	{
		/// <summary>
		/// The DNS query class. This value is normally <see cref="DnsQueryClass"/>.Internet.
		/// </summary>
		DnsQueryClass Class { get; }
		/// <summary>
		/// Raw data of this record's RDATA as passed in the server response.
		/// </summary>
		byte[] RawData { get; }
		/// <summary>
		/// The domain name that owns this resource record.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// The time period (in seconds) to cache the record.
		/// </summary>
		int TTL { get; }
		/// <summary>
		/// The resource record type code of the resource record.
		/// </summary>
		DnsRecordType Type { get; }
        /// <summary>
        /// Returns a string that represents the IDnsResourceRecord.
        /// </summary>
        /// <returns>A string that represents the IDnsResourceRecord.</returns>
        string ToString();
	}

}
