namespace ComponentPro.Net
{
	/// <summary>
	/// Values from this class must be used in the class fields of Dns message headers and resource records.
	/// </summary>
	public enum DnsQueryClass
	{
		/// <summary>
		/// Internet class.
		/// </summary>
		Internet = 1,
		/// <summary>
		/// Csnet class.
		/// </summary>
		Csnet,
		/// <summary>
		/// Chaos class.
		/// </summary>
		Chaos,
		/// <summary>
		/// Hesiod class.
		/// </summary>
		Hesiod
	}
}
