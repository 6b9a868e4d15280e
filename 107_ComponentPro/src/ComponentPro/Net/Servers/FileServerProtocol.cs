namespace ComponentPro.Net.Servers
{
	/// <summary>
	/// The FileServerProtocol enumeration specifies an application layer protocol.
	/// </summary>
	public enum FileServerProtocol
	{
		/// <summary>
		/// Values start at 1, so 0 is not a valid protocol.
		/// </summary>
		Sftp = 1,
		Scp = 2,
		Shell = 3,
		Tunneling = 4
	}
}
