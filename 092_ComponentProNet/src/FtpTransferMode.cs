namespace ComponentPro.Net
{
	/// <summary>
	/// Describes the transfer mode for an FTP session.
	/// </summary>
	public enum FtpTransferMode
	{
		/// <summary>
		/// Specifies stream transfer mode
		/// </summary>
		Stream = 1,
		/// <summary>
		/// Specifies zlib compressed transfer mode.
		/// </summary>
		Zlib = 2,
		/// <summary>
		/// Specifies block transfer mode.
		/// </summary>
		Block = 3,
	}
}
