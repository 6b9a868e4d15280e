using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents features that can be enabled on certain FTP servers.
    /// </summary>
    /// <remarks>
    /// Some FTP servers provide extra features than standard FTP servers.
    /// By setting property <see cref="Ftp.ServerType"/> to a value other than
    /// <see cref="FtpServerType.Unknown"/>, many of these features will be
    /// automatically enabled.  Alternatively, some features can be enabled manually.
    /// For example, you may know a server supports MLSD command, but
    /// the server does not advertise the command in anonymous sessions.  In this
    /// case, you can create an <see cref="Ftp"/> session class in your code,
    /// use AND (&amp;) operator to filter out unsupported features (afterwards),
    /// and use OR (|) operator to add in new features. In the following
    /// example, MLSD and UTF8 features are enabled, while HOST feature is disabled.
    /// <code>
    /// session.SetFeatures(
    ///     (session.Features | FtpFeatures.MachineProcessingList | FtpFeatures.UTF8) &amp; ~FtpFeatures.Host);
    /// </code>
    /// All features for an FTP connection are available after logging into the server.
    /// </remarks>
    /// <seealso cref="Ftp.Features"/>
    /// <seealso cref="Ftp.ServerType"/>
    /// <seealso cref="Ftp"/>
    [Flags]
    public enum FtpFeatures : long
    {
        /// <summary>
        /// With this feature, commands <b>MLSD</b> and <b>MLST</b>
        /// (see <see cref="Ftp.GetRemoteFileListMachine"/> and <see cref="Ftp.GetRemoteFileProperties"/>) 
        /// can be used for more precise machine-readable file listing.
        /// </summary>
        MachineProcessingList = (1L << 0),

        /// <summary>
        /// With this feature, commands like <b>SITE UTIME</b> can be used to change the last
        /// modification time of a file on the service (see <see cref="Ftp.SetRemoteFileTime"/>).
        /// </summary>
        ModifyFileModificationTime = (1L << 2),

        /// <summary>
        /// With this feature, commands can be executed before a data transfer command.
        /// Some servers require this feature when using NAT mechanism or in other circumstances.
        /// </summary>
        PreTransferCommand = (1L << 3),

        /// <summary>
        /// With this feature, secure client side negotiation can be performed using
        /// <b>SITE TLS</b> or <b>SITE SSL</b> command.  This feature and
        /// this command are used only by servers capable of supporting secure communication but
        /// cannot listen on an SSL port.
        /// </summary>
        SetSecuredClientNegotiation = (1L << 4),

        /// <summary>
        /// With this feature, the CRC32 checksums of files can be
        /// calculated (see <see cref="Ftp.GetRemoteFileChecksum"/>).
        /// </summary>
        CrcChecksum = (1L << 5),

        /// <summary>
        /// With this feature, the MD5 checksums of files can be
        /// calculated.
        /// </summary>
        MD5Hash = (1L << 6),

        /// <summary>
        /// With this feature, the SHA-1 checksums of files can be
        /// calculated.
        /// </summary>
        SHA1Hash = (1L << 7),

        /// <summary>
        /// With this feature, Zlib file transferring can be used
        /// (see <see cref="FtpTransferMode"/>).
        /// </summary>
        ModeZlib = (1L << 8),

        /// <summary>
        /// With this feature, the FTP session will send session host name to the
        /// server when logging into the server (see <see cref="Ftp.RemoteHost"/>).
        /// </summary>
        Host = (1L << 9),

        /// <summary>
        /// Enables UTF-8 encoding for commands and file names when the server supports it.
        /// </summary>
        UTF8 = (1L << 10),

        /// <summary>
        /// Enables all features except those that may cause incompatibility
        /// and those that an FTP server must enable explicitly.
        /// </summary>
        All = (MachineProcessingList | ModifyFileModificationTime |
               PreTransferCommand | SetSecuredClientNegotiation | 
               CrcChecksum | MD5Hash | SHA1Hash | ModeZlib | Host | UTF8),
    }

    /// <summary>
    /// Specifies permissions of an FTP file.
    /// </summary>
    [Flags]
    public enum FtpFilePermissions
    {
        /// <summary>
        /// No permissions.
        /// </summary>
        None = 0,
        /// <summary>
        /// Others may execute.
        /// </summary>
        PublicExecute = 1,
        /// <summary>
        /// Others may write.
        /// </summary>
        PublicWrite = 2,
        /// <summary>
        /// Others may read.
        /// </summary>
        PublicRead = 4,
        /// <summary>
        /// Group members may execute.
        /// </summary>
        GroupExecute = 8,
        /// <summary>
        /// Group members may write.
        /// </summary>
        GroupWrite = 16,
        /// <summary>
        /// Group members may read.
        /// </summary>
        GroupRead = 32,
        /// <summary>
        /// The owner may execute.
        /// </summary>
        OwnerExecute = 64,
        /// <summary>
        /// The owner may write.
        /// </summary>
        OwnerWrite = 128,
        /// <summary>
        /// The owner may read.
        /// </summary>
        OwnerRead = 256,
        /// <summary>
        /// Sticky bit.
        /// </summary>
        Sticky = 512,
        /// <summary>
        /// Set group ID on execution.
        /// </summary>
        SetGid = 1024,
        /// <summary>
        /// Set user ID on execution.
        /// </summary>
        SetUid = 2048,
    }

    /// <summary>
    /// Specifies type of an FTP file.
    /// </summary>
    /// <seealso cref="FtpFileEntry.FileType"/>
    /// <seealso href="http://tools.ietf.org/html/rfc3659#appendix-C">RFC3659 Appendix C</seealso>
    public enum FtpFileType
    {
        /// <summary>
        /// A regular file.
        /// </summary>
        File,
        /// <summary>
        /// A directory.
        /// </summary>
        Directory,
        /// <summary>
        /// A symbolic link.
        /// </summary>
        Symlink,
    }

    /// <summary>
    /// Specifies OS type of FTP directory listings.
    /// </summary>
    /// <seealso cref="Ftp.FileOs"/>
    public enum FtpFileOs
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown,
        /// <summary>
        /// Unix.
        /// </summary>
        Unix,
        /// <summary>
        /// Windows DOS.
        /// </summary>
        Dos,
        /// <summary>
        /// EPLF.
        /// </summary>
        EpLf,
        /// <summary>
        /// OpenVMS.
        /// </summary>
        Vms,
        /// <summary>
        /// OpenVMS with faulty implementation.
        /// </summary>
        VmsError,
        /// <summary>
        /// Custom implementation.
        /// </summary>
        Custom,
        /// <summary>
        /// Machine readable formats.
        /// </summary>
        Mlsd,
        /// <summary>
        /// IBM 4690.
        /// </summary>
        Ibm4690,
        /// <summary>
        /// IBM OS390.
        /// </summary>
        Zos,
        /// <summary>
        /// HP Nonstop.
        /// </summary>
        TandemGuardian,
        /// <summary>
        /// Transnet environment.
        /// </summary>
        Transnet,
        /// <summary>
        /// AS/400 listing format.
        /// </summary>
        As400
    }

    /// <summary>
    /// Represents different listing types for a directory.
    /// </summary>
    /// <seealso cref="Ftp.GetRemoteFileList"/>
    /// <seealso cref="Ftp.GetRemoteDirectory(string,FtpListingType)"/>
    public enum FtpListingType
    {
        /// <summary>
        /// List command.
        /// </summary>
        List,
        /// <summary>
        /// MLSD command.  <remarks>The server should have <see cref="FtpFeatures.MachineProcessingList"/> feature.</remarks>
        /// </summary>
        MachineProcessingList,
        /// <summary>
        /// NLST command.
        /// </summary>
        NameList,
    }
    /// <summary>
    /// Specifies type of an FTP proxy server.
    /// </summary>
    /// <seealso cref="Ftp.ProxyType"/>
    public enum FtpProxyType
    {
        /// <summary>
        /// No proxy server.
        /// </summary>
        None,
        /// <summary>
        /// An SOCKS4 server.
        /// </summary>
        Socks4,
        /// <summary>
        /// An SOCKS4A server.
        /// </summary>
        Socks4A,
        /// <summary>
        /// An SOCKS5 server.
        /// </summary>
        Socks5,
        /// <summary>
        /// An HTTP CONNECT proxy server.
        /// </summary>
        HttpConnect,
        /// <summary>
        /// An FTP server using SITE forwarding command.
        /// </summary>
        Site,
        /// <summary>
        /// An FTP server requiring user interaction to login to a remote server.
        /// </summary>
        User,
        /// <summary>
        /// An FTP server (open proxy) requiring a specified forwarding command to login to a remote server.
        /// </summary>
        Open,
        /// <summary>
        /// An FTP server using Double Login forwarding command.
        /// </summary>
        DoubleLogin,
    }

    /// <summary>
    /// Represents the types of FTP transfer modes.
    /// </summary>
    /// <seealso cref="Ftp.TransferMode"/>
    public enum FtpTransferMode
    {
        /// <summary>
        /// Stream transfer mode
        /// </summary>
        Stream = 1,
        /// <summary>
        /// zLib transfer mode -- an additional setting with <c>Features</c> must be configured 
        /// to ensure it works.
        /// </summary>
        Zlib,
        /// <summary>
        /// Block transfer mode
        /// </summary>
        Block,
    }

    /// <summary>
    /// Specifies type of an FTP server.
    /// </summary>
    /// <remarks>
    /// A specific server type enables extra features when transferring files using this session
    /// For example, for <c>ConnectEnterpriseUnix</c> type servers, SDMD command is used to
    /// trigger conversion from Unix file systems to Windows; for <c>GlobalScape</c> and 
    /// <c>MsFtp5</c>/<c>MsFtp7</c> types, <c>Features</c>
    /// are enabled to provide better upload/download performances.
    /// </remarks>
    /// <seealso cref="Ftp.ServerType"/>
    public enum FtpServerType
	{
		/// <summary>
		/// Unknown server type -- features provided by certain servers will be disabled or not 
        /// enabled.
		/// </summary>
		Unknown,

        /// <summary>
        /// GlobalSCAPE, Inc. Secure FTP Server (Windows NT)
        /// </summary>
        GlobalScape,

        /// <summary>
        /// Meeting Maker ConnectEnterprise UNIX server
        /// </summary>
		ConnectEnterpriseUnix,

        /// <summary>
        /// Ipswitch WS_FTP Server.
        /// </summary>
		WsFtp,

        /// <summary>
        /// Nofeel server; after TLS connects on the data channel, uploads wait 500 ms.
        /// </summary>
        Nofeel,
	   
        /// <summary>
        /// FileZilla Server. 
        /// </summary>
        FileZilla,

        /// <summary>
        /// Gene6 FTP server.
        /// </summary>
        Gene6,
       
        /// <summary>
        /// Microsoft FTP Service 7.0 from Windows Server 2008.
        /// </summary>
        MsFtp7,

        /// <summary>
        /// Cisco Tumbleweed File Transfer Server.
        /// </summary>
        Tumbleweed,

        /// <summary>
        /// Microsoft FTP Service 5.0 and 6.0 from Windows 2000 server and 2003 server.
        /// </summary>
        MsFtp5,

        /// <summary>
        /// Xefion FTP server.
        /// </summary>
        Xfb,

        /// <summary>
        /// Zftp server.
        /// </summary>
        Zftp,

        /// <summary>
        /// RhinoSoft.com Serv-U FTP
        /// </summary>
        Servu,

        /// <summary>
        /// Very Secure FTP Daemon
        /// </summary>
        VsFtpd,

        /// <summary>
        /// VShell server.
        /// </summary>
        VShell,

        /// <summary>
        /// EdiPubnet server.
        /// </summary>
        EdiPubnet,

        /// <summary>
        /// Raiden server.
        /// </summary>
        Raiden,

        /// <summary>
        /// ProFTPD
        /// </summary>
        ProFtpd,

        /// <summary>
        /// AS/400 server.
        /// </summary>
        As400,

        /// <summary>
        /// Cerberus server.
        /// </summary>
        Cerberus,

        /// <summary>
        /// CoreFTP Server
        /// </summary>
        CoreFtp,

        /// <summary>
        /// WU-FTPD 2.8
        /// </summary>
        WuFtpd28,

        /// <summary>
        /// BulletProof FTP server
        /// </summary>
        BulletProof,

        /// <summary>
        /// Titan FTP server.
        /// </summary>
        Titan,
	}

    /// <summary>
    /// Represents the types of errors which may occur during an FTP connection.
    /// </summary>
    /// <remarks>
    /// <see cref="Ftp"/> uses socket-based connection, so that any socket error may
    /// occur. In addition, values with await a certain type of exceptions are defined.
    /// </remarks>
    /// <seealso cref="FtpException"/>
    public enum FtpExceptionStatus
	{
		//
		// Summary:
		//     The connection was refused.
		ConnectionFailed,
		//
		// Summary:
		//     The connection was terminated by the peer.
		ConnectionClosed,
		//
		// Summary:
		//     Error in the socket.
		SocketError,
		//
		// Summary:
		//     The target host could not be located.
		UnknownHost,
		//
		// Summary:
		//     The request is being processed.
		Pending,
		//
		// Summary:
		//     There was a protocol error with the server.
		ProtocolError,
		//
		// Summary:
		//     The specified proxy host could not be located.
		UnknownProxyHost,
		//
		// Summary:
		//     The request failed while receiving the server's response.
		ReceiveFailure,

        /// <summary>
        /// The operation is unexpectedly aborted with partial data transferred.
        /// </summary>
        OperationAborted,

		//
		// Summary:
		//     The error status is unknown.
		UnknownError,

        /// <summary>
        /// Sending data to the server failed.
        /// </summary>
        SendFailure,

        /// <summary>
        /// The server reply could not be parsed.
        /// </summary>
        InvalidResponse,

        /// <summary>
        /// The operation timed out.
        /// </summary>
        Timeout,

        /// <summary>
        /// The asynchronous operation aborts with errors.
        /// </summary>
        AsyncError,

        /// <summary>
        /// The attempted operation is rejected by the server.
        /// </summary>
        OperationFailed,
        // the names program 120 reads for an unknown status and a canceled operation
        StatusUnknown = UnknownError,
        Canceled = OperationAborted,
	}

    /// <summary>
    /// Represents different types of security exchanges in FTP SSL.
    /// </summary>
    /// <seealso cref="Ftp.SslExplicitAuthType"/>
    [Flags]
    public enum FtpSslExplicitAuthType
    {
        /// <summary>
        /// Use non-standard command AUTH TLS for authentication and session setup.
        /// </summary>
        TLS = 1,

        /// <summary>
        /// Use non-standard command AUTH SSL for authentication and session setup.
        /// </summary>
        SSL = 2,

        /// <summary>
        /// Use command AUTH TLS first, followed by AUTH SSL, if AUTH TLS is rejected with
        /// an unsupported standard response code.
        /// </summary>
        Any = 3,

        /// <summary>
        /// Use L/P security exchanges defined in RFC 3659 instead of standard
        /// TLS authentication and handshake.  (For Tumbleweed servers).
        /// </summary>
        TumbleweedTunnel = 4,
    }

    /// <summary>
    /// Identifies the asynchronous operation a data transfer event belongs to.
    /// </summary>
    internal enum FtpAsyncOperation
    {
        /// <summary>
        /// The values start at 1, so default(FtpAsyncOperation), which is 0, matches none of them.
        /// </summary>
        Connect = 1,
        Login = 2,
        Disconnect = 3,
        ChangeDirectory = 4,
        CreateDirectory = 5,
        DeleteFile = 6,
        Rename = 7,
        ListDirectory = 8,
        Download = 9,
        Upload = 10,
        ExecuteCommand = 11,
        GetFileInfo = 12,
    }
}
