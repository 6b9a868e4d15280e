using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Client's behaviour for the security protocol negotiation of FTP server
	/// </summary>
	[Flags]
	public enum FtpSslExplicitAuthType
	{
		/// <summary>
		/// Use TLS as a high level protocol.
		/// </summary>
		TLS = 1,
		/// <summary>
		/// Use SSL as a high level protocol.
		/// </summary>
		SSL = 2,
		/// <summary>
		/// Use Any, first try TLS and then SSL for the high level protocol.
		/// </summary>
		Any = 3,
		/// <summary>
		/// Tumbleweed Secure Transport's special security command set. 
		/// </summary>
		TumbleweedTunnel = 4,
	}
}
