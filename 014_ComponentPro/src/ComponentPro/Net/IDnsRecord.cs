namespace ComponentPro.Net
{
	/// <summary>
	/// Exposes the interface of a DNS record.
	/// </summary>
	internal interface IDnsRecord
	{
		/// <summary>
		/// Gets the raw response data of the record.
		/// </summary>
		byte[] RawData { get; }

		/// <summary>
		/// Gets the parsed name of the record.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the Time-To-Live of the record.
		/// </summary>
		int TTL { get; }

		/// <summary>
		/// Returns the string representation of the record.
		/// </summary>
		string ToString();
	}
}
