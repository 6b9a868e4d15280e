namespace ComponentPro.Net
{
	/// <summary>
	/// An enumeration specifying the possible Dns messages.
	/// </summary>
	public enum DnsMessageType
	{
		/// <summary>
		/// Query message.
		/// </summary>
		Query = 0,
		/// <summary>
		/// Response message.
		/// </summary>
		Response
	}
}
