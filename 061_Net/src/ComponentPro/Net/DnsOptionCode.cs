namespace ComponentPro.Net
{
	/// <summary>
	/// An enumeration of message options.
	/// </summary>
	public enum DnsOptionCode
	{
		/// <summary>
		/// Query option.
		/// </summary>
		Query = 0,
		/// <summary>
		/// Iquery option.
		/// </summary>
		IQuery = 1,
		/// <summary>
		/// Server status option.
		/// </summary>
		ServerStatus = 2,
		/// <summary>
		/// Notify option.
		/// </summary>
		Notify = 4,
		/// <summary>
		/// Update option.
		/// </summary>
		Update = 5
	}
}
