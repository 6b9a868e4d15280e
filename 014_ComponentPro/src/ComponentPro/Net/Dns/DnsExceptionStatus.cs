namespace ComponentPro.Net.Dns
{
	/// <summary>
	/// Contains states for DNS exceptions.
	/// </summary>
	public enum DnsExceptionStatus
	{
        /// <summary>
        /// Success is 0 and GeneralFailure is -1, so both lie outside the positive failure codes.
        /// </summary>
        Success = 0,

        NoAvailableDnsServers = 1,

		UnableToConnectToDnsServers = 2,

        GeneralFailure = -1,
	}
}
