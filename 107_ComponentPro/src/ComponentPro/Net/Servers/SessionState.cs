namespace ComponentPro.Net.Servers
{
	/// <summary>
	/// The SessionState enumeration.
	/// </summary>	
	public enum SessionState
	{
		/// <summary>
		/// The file server session is closed.
		/// </summary>
		Closed = 0,

		/// <summary>
		/// The file server session is initializing.
		/// </summary>
		Initializing,

		/// <summary>
		/// The secure shell session is doing key exchange.
		/// </summary>
		KeyExchange,

		/// <summary>
		/// The secure shell session is authenticating.
		/// </summary>
		Authentication,

		/// <summary>
		/// The file server session is running.
		/// </summary>
		Running,

		/// <summary>
		/// The file server session is closing.
		/// </summary>
		Closing

	}
}
