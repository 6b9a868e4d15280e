namespace ComponentPro.Net.Mail {
	/// <summary>
	/// Values for mail client state.
	/// </summary>
	/// <remarks>
	/// Return type of MailClient.State property and 
	/// parameter type of MailClient.StateChanged event.
	/// </remarks>
	public enum MailClientState {
		/// <summary>
		/// Mail client is disconnected. 
		/// </summary>
		Disconnected,
		/// <summary>
		/// Mail client is in the process of connecting to a host or resolving a host name.
		/// </summary>
		Connecting,
		/// <summary>
		/// Mail client is connected and there is no transfer under way.
		/// </summary>
		Ready,
		/// <summary>
		/// Mail client is sending a file.
		/// </summary>
		Sending,
		/// <summary>
		/// Mail client is receiving a file.
		/// </summary>
		Reading,
		/// <summary>
		/// Mail client is disposed.
		/// </summary>
		Disposed = 6,
		/// <summary>
		/// Mail client is downloading a file.
		/// </summary>
		Downloading,
		/// <summary>
		/// Mail client is pipelining commands but not processing responses.
		/// </summary>
		Pipelining,
		/// <summary>
		/// Mail client is connected and it is processing earlier requests.
		/// </summary>
		Processing,
	}
}
