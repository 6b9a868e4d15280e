namespace ComponentPro.Net
{
	/// <summary>
	/// Enumerates the error status codes related to <see cref="DnsException"/>s that may occur during a resolve request.
	/// </summary>
	public enum DnsExceptionStatus
	{
		/// <summary>
		/// The exception is not related to Dns transactions.
		/// </summary>
		Success,

		/// <summary>
		/// The internal buffers for the resolving functions are violent.
		/// </summary>
		MsgBufferError,

		/// <summary>
		/// There are no Dns servers available. 
		/// </summary>
		NoAvailableDnsServers,

		/// <summary>
		/// The resolving function is called while another resolving is in progress.
		/// </summary>
		AsyncError,

		/// <summary>
		/// General failure.
		/// </summary>
		GeneralFailure = -1
	}

}
