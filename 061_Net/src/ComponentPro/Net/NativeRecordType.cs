namespace ComponentPro.Net
{
	/// <summary>
	/// Record types passed to the system DNS query function.
	/// </summary>
	internal enum NativeRecordType : int
	{
		/// <summary>
		/// This value is handed to the native DNS query. It equals DnsRecordType.MX, so the two
		/// must stay in step.
		/// </summary>
		MX = 15
	}
}
