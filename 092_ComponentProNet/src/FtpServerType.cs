namespace ComponentPro.Net
{
	/// <summary>
	/// Describe the FTP server software
	/// </summary>
	/// <remarks>
	/// If ftp server type is Unknown, you can use supported FtpServerType.
	/// For the usage of FTP server, plese refer to the readme file included in the product.
	/// </remarks>
	public enum FtpServerType
	{
		/// <summary>
		/// FTP server software is unknown or component could not detect FTP server software.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// GlobalScape EFT Server
		/// </summary>
		GlobalScape = 1,
		/// <summary>
		/// Sterling Commerce Connect: Enterprise for UNIX
		/// </summary>
		ConnectEnterpriseUnix,
		/// <summary>
		/// Ipswitch WS_FTP Server
		/// </summary>
		WsFtp,
		/// <summary>
		/// NoFeel FTP Server
		/// </summary>
		Nofeel,
		/// <summary>
		/// FileZilla Server
		/// </summary>
		FileZilla,
		/// <summary>
		/// Gene6 FTP Server
		/// </summary>
		Gene6,
		/// <summary>
		/// Microsoft's FTP Service for IIS 7.x
		/// </summary>
		MsFtp7,
		/// <summary>
		/// Tumbleweed Secure Transport
		/// </summary>
		Tumbleweed,
		/// <summary>
		/// Microsoft FTP Service for IIS 5.x and 6.x
		/// </summary>
		MsFtp5,
		/// <summary>
		/// XFB Server
		/// </summary>
		Xfb,
		/// <summary>
		/// Z-FTP Server
		/// </summary>
		Zftp,
		/// <summary>
		/// Serv-U FTP Server
		/// </summary>
		Servu,
		/// <summary>
		/// Very Secure FTP Server
		/// </summary>
		VsFtpd,
		/// <summary>
		/// VShell SSH2/SFTP Server
		/// </summary>
		VShell,
		/// <summary>
		/// EDIPubnet FTP
		/// </summary>
		EdiPubnet,
		/// <summary>
		/// Raiden FTP Server
		/// </summary>
		Raiden,
		/// <summary>
		/// ProFTP Server
		/// </summary>
		ProFtpd,
		/// <summary>
		/// AS400 FTP Server
		/// </summary>
		As400,
		/// <summary>
		/// Cerberus FTP Server
		/// </summary>
		Cerberus,
		/// <summary>
		/// CoreFTPServer
		/// </summary>
		CoreFtp,
		/// <summary>
		/// WUFTPD
		/// </summary>
		WuFtpd28,
        /// <summary>
        /// BulletProof FTP Server
        /// </summary>
        BulletProof,
        /// <summary>
        /// Titan FTP Server
        /// </summary>
        Titan
	}
}
