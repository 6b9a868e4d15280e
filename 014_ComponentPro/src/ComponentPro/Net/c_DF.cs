namespace ComponentPro.Net
{
	/// <summary>
	/// The base of the DNS resource records (MailExchangeRecord), written from its callers: DnsRecordHelper formats a
	/// record by its owner name and time to live, and DnsRecordCollection and DnsQueryPacket hold records of this type.
	/// </summary>
	public abstract class c_DF
	{
		internal c_DF()
		{
		}

		/// <summary>
		/// Gets the owner name of this resource record.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Gets the time to live (in seconds) of this resource record.
		/// </summary>
		public abstract int TTL { get; }
	}
}
