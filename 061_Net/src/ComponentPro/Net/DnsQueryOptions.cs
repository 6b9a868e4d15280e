namespace ComponentPro.Net
{
	/// <summary>
	/// Options passed to the system DNS query function.
	/// </summary>
	internal enum DnsQueryOptions : int
	{
		/// <summary>
		/// These are bit flags and can be combined with bitwise OR. Standard is zero, so it adds
		/// nothing when combined. Reserved sets the top eight bits.
		/// </summary>
		Reserved = -16777216,
		Standard = 0,
		NoNetbt = 128,
		ReturnMessage = 512,
		WireOnly = 256,
		TreatAsFqdn = 4096,
		NoLocalName = 32,
		BypassCache = 8,
		AcceptTruncatedResponse = 1,
		UseTcpOnly = 2,
		NoRecursion = 4,
		NoWireQuery = 16,
		NoHostsFile = 64,
		DontResetTtlValues = 1048576
	}
}
