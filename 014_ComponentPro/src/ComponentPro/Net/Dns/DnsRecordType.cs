namespace ComponentPro.Net.Dns
{
	/// <summary>
	/// Specifies the record types for DNS queries.
	/// </summary>
	public enum DnsRecordType
	{
		/// <summary>
		/// Mail exchange record.
		/// </summary>
		MX = 15,
	}
}
