using System;
using System.Collections.Generic;

internal enum c_FF {
	A = 0,
	B = 1
}

/// <summary>
/// Values start at 1; M (11) and L (12) are the arguments used when a download ends on an
/// unexpected control reply.
/// </summary>
internal enum c_KF {
	A = 1,
	B = 2,
	C = 3,
	D = 4,
	E = 5,
	F = 6,
	G = 7,
	H = 8,
	J = 9,
	K = 10,
	M = 11,
	L = 12
}

namespace ComponentPro.Licensing.Ftp {
	/// <summary>
	/// Specifies the reason a license check failed.
	/// </summary>
	public enum UltimateLicenseExceptionStatus {
		/// <summary>
		/// The license key is invalid.
		/// </summary>
		InvalidKey = 0,

		/// <summary>
		/// The license date is invalid.
		/// </summary>
		InvalidDate = 1,

		/// <summary>
		/// The license has expired.
		/// </summary>
		LicenseExpired = 2
	}
}

namespace ComponentPro.Net {
	enum c_PF {
		A = 1,
		B = 2
	}

	internal delegate void c_QF (object sender, c_OF e);

	/// <summary>
	/// Represents the method that handles parsing of a directory listing item.
	/// </summary>
	public delegate void FtpItemParseEventHandler (object sender, FtpItemParseEventArgs e);

	/// <summary>
	/// Represents the method that handles a received directory listing item.
	/// </summary>
	public delegate void FtpListItemReceivedEventHandler (object sender, FtpListItemReceivedEventArgs e);

	/// <summary>
	/// Specifies the status of an FTP exception.
	/// </summary>
	public enum FtpExceptionStatus {
		/// <summary>
		/// Numeric values are explicit; keep them stable because callers may compare or store the
		/// numbers.
		/// </summary>
		ConnectionFailed = 0,
		ConnectionClosed = 1,
		SocketError = 2,
		UnknownHost = 3,
		NotFinished = 4,
		ProtocolError = 5,
		UnknownProxyHost = 6,
		ReceiveFailure = 7,
		UnknownError = 8,
		SendFailure = 9,
		InvalidResponse = 10,
		Timeout = 11,
		OperationFailed = 12
	}

	/// <summary>
	/// Specifies how directory contents are listed.
	/// </summary>
	public enum FtpListingCommand {
		/// <summary>
		/// Directory contents are listed using the LIST command.
		/// </summary>
		List,

		/// <summary>
		/// Directory contents are listed using the MLSD command.
		/// </summary>
		MachineProcessingList,

		/// <summary>
		/// Directory contents are listed using the NLST command.
		/// </summary>
		NameList
	};

	/// <summary>
	/// Specifies the type of an FTP directory / symbolic link item.
	/// </summary>
	public enum FtpFileType {
		/// <summary>
		/// The file is a common file.
		/// </summary>
		File,

		/// <summary>
		/// The file is a directory.
		/// </summary>
		Directory,

		/// <summary>
		/// The file is a symbolic link.
		/// </summary>
		Symlink
	};

	/// <summary>
	/// Specifies the permissions of a file on an FTP server.
	/// </summary>
	[Flags]
	public enum FtpFilePermissions {
		None = 0,
		/// <summary>
		/// Bit layout follows Unix octal modes: execute, write and read per class, then sticky,
		/// setgid and setuid.
		/// </summary>
		PublicExecute = 1,
		PublicWrite = 2,
		PublicRead = 4,
		GroupExecute = 8,
		GroupWrite = 16,
		GroupRead = 32,
		OwnerExecute = 64,
		OwnerWrite = 128,
		OwnerRead = 256,
		Sticky = 512,
		SetGid = 1024,
		SetUid = 2048,
		/// <summary>
		/// All is the union of every bit from 1 to 2048, which is 4095 (0xFFF), the twelve Unix
		/// mode bits.
		/// </summary>
		All = 4095
	}

	/// <summary>
	/// Specifies the operating system the FTP server is running.
	/// </summary>
	public enum FtpFileOs {
		/// <summary>
		/// The operating system of the FTP server is unknown.
		/// </summary>
		Unknown,

		/// <summary>
		/// The FTP server is running on a UNIX-based operating system.
		/// </summary>
		Unix,

		/// <summary>
		/// The FTP server is running on a Windows operating system.
		/// </summary>
		Dos,

		/// <summary>
		/// EPLF listing format.
		/// </summary>
		EpLf,

		/// <summary>
		/// The FTP server is running on a OpenVMS / VAX / Alpha / Integrity operating system.
		/// </summary>
		Vms,

		/// <summary>
		/// The FTP server is running on a OpenVMS / VAX / Alpha / Integrity operating system with incorrect date format. 
		/// </summary>
		VmsError,

		/// <summary>
		/// <para>Server-specific.</para>
		/// </summary>
		Custom,

		/// <summary>
		/// MLSD listing format.
		/// </summary>
		Mlsd,

		/// <summary>
		/// IBM 4690.
		/// </summary>
		Ibm4690, 

		/// <summary>
		/// IBM z/OS.
		/// </summary>
		Zos,

		/// <summary>
		/// HP Tandem, SXB, G06.30.
		/// </summary>
		TandemGuardian,

		/// <summary>
		/// Unisys.
		/// </summary>
		Transnet, 

		/// <summary>
		/// IBM AS/400.
		/// </summary>
		As400
	}

	/// <summary>
	/// Specifies the mode that is used when transferring data.
	/// </summary>
	public enum FtpTransferMode {
		/// <summary>
		/// Data is sent in a series of data blocks preceded by one or more header bytes.
		/// </summary>
		Block = 3,

		/// <summary>
		/// Data is sent as a stream of bytes.
		/// </summary>
		Stream = 1,

		/// <summary>
		/// Data is compressed using the Zlib compression algorithm.
		/// </summary>
		ZlibCompressed = 2
	};

	/// <summary>
	/// Specifies the type of proxy server.
	/// </summary>
	public enum FtpProxyType {
		/// <summary>
		/// the Ftp client connection directly to the FTP server without a proxy.
		/// </summary>
		None,

		/// <summary>
		/// The client uses a SOCKS 4 proxy.
		/// </summary>
		Socks4,

		/// <summary>
		/// The client uses a SOCKS 4A proxy.
		/// </summary>
		Socks4A,

		/// <summary>
		/// The client uses a SOCKS 5 proxy.
		/// </summary>
		Socks5,

		/// <summary>
		/// The client uses a proxy supporting the HTTP CONNECT method.
		/// </summary>
		HttpConnect,

		/// <summary>
		/// FTP command: SITE hostname.
		/// </summary>
		Site,

		/// <summary>
		/// FTP command: USER username@hostname.
		/// </summary>
		User,

		/// <summary>
		/// FTP command: OPEN hostname.
		/// </summary>
		Open,

		/// <summary>
		/// FTP command: USER username and PASS password; USER userid@hostname and PASS password.
		/// </summary>
		DoubleLogin
	}

	/// <summary>
	/// Specifies HTTP proxy authentication method.
	/// </summary>
	public enum FtpProxyHttpConnectAuthMethod {
		/// <summary>
		/// Basic.
		/// </summary>
		Basic,

		/// <summary>
		/// NTLM.
		/// </summary>
		Ntlm,

		/// <summary>
		/// Digest.
		/// </summary>
		Digest
	}

	/// <summary>
	/// Specifies the kind of secure upgrade of a connection.
	/// </summary>
	[Flags]
	public enum FtpSecureUpgradeType {
		/// <summary>
		/// Flags: Any is TLS | SSL (1 | 2 = 3); TumbleweedTunnel is a separate bit.
		/// </summary>
		TLS = 1,
		SSL = 2,
		Any = 3,
		TumbleweedTunnel = 4
	}

	/// <summary>
	/// Specifies the security mode of an FTP connection.
	/// </summary>
	public enum FtpSecurityMode {
		/// <summary>
		/// Explicit values; TumbleweedTunnel here is a mode, unlike the flag bit of the same name
		/// in FtpSecureUpgradeType.
		/// </summary>
		None = 0,
		Implicit = 1,
		Explicit = 2,
		TumbleweedTunnel = 3
	}

	/// <summary>
	/// Specifies the type of the FTP server.
	/// </summary>
	public enum FtpServerType {
		/// <summary>
		/// Values are explicit and contiguous from 0; add new servers at the end to keep existing
		/// numbers.
		/// </summary>
		GenericFtp = 0,
		GlobalScape = 1,
		ConnectEnterpriseUnix = 2,
		WsFtp = 3,
		Nofeel = 4,
		FileZilla = 5,
		Gene6 = 6,
		MsFtp7 = 7,
		Tumbleweed = 8,
		MsFtp5 = 9,
		Xfb = 10,
		Zftp = 11,
		Servu = 12,
		VsFtpd = 13,
		VShell = 14,
		EdiPubnet = 15,
		Raiden = 16,
		ProFtpd = 17,
		As400 = 18,
		Cerberus = 19,
		BlueCoat = 20,
		IbmFtp = 21,
		MsFtpGeneric = 22,
		CoreFTP = 23
	}
}
