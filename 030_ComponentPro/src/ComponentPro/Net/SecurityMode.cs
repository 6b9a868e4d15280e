namespace ComponentPro.Net
{
	/// <summary>
	/// Defines how the connection is secured.
	/// </summary>
	public enum SecurityMode
	{
		/// <summary>
		/// Connection won't be secured.
		/// </summary>
		None,		
		/// <summary>
		/// The connection will be secured immediately.		
		/// </summary>
		Implicit,
		
		/// <summary>
		/// The connection will be secured on explicit request.
		/// </summary>
		Explicit,

		/// <summary>
		/// The connection will be secured through a Tumbleweed tunnel.		
		/// </summary>
		TumbleweedTunnel
	}
}   //  ComponentPro.Net
