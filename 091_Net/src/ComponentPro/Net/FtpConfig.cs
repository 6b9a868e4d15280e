using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides access and modify advanced configuration settings used in the Ftp class. The changes apply only for the associated Ftp object.
	/// </summary>
	/// <remarks>Modify the settings in this class only if you understand what you're doing. Default settings are stable and should cover most cases.</remarks>
	public class FtpConfig : SslConfigBase
	{
		private int _CompressionLevel;
		private bool _ClearStateOnError;
		private bool _HighSpeedNetworkOptimization;
		private string _StorCommand;
		private bool _ForceMdtm;
		private string _As400DateFormat;
		private bool _DisableAs400NameFormatCommand;
		private FtpSslExplicitAuthType _SslExplicitAuthType;
		private bool _EnableMultipleBlockingCalls;
		private OptionValue _SendAbortCommand;
		private bool _ReuseSecureConnectionSession;
		private bool _CwdDirectoryExists;
		private bool _ForceSilentCcc;
		private bool _ActiveClearCommandChannel;
		private bool _OverridePassiveModeIpAddress;
		private bool _DisableInvalidPassiveModeAddressWorkaround;
		private bool _PauseBeforeUploadClose;
		private bool _ListHiddenFiles;
		private bool _EnableControlConnectionFlushing;
		private bool _ConnectPassiveLater;
		private bool _UseListWhenSizeNotAvailable;
		/// <summary>
		/// Null means no explicit choice has been made, which is distinct from true or false.
		/// </summary>
		private bool? _EnableFactsNegotiation;
		private bool _ForceExtendedDataChannelCommand;
		private bool _AlwaysResolveServerName;
		private bool _AlwaysIncludeRawName;
		/// <summary>
		/// These three options default to true through their field initializers; all other flags
		/// default to false.
		/// </summary>
		private bool _ReuseSecureSessionForDataTransfers = true;
		private bool _SendTelnetInterruptSignal = true;
		private bool _DetectFeatures = true;

		/// <summary>
		/// Initializes a new instance of the FtpConfig class.
		/// </summary>
		public FtpConfig()
		{
			// Defaults set here: any AUTH type, SSL session reuse on, state cleared on error,
			// uploads sent with STOR, and compression level 6.
			_SslExplicitAuthType = FtpSslExplicitAuthType.Any;
			_ReuseSecureConnectionSession = true;
			_ClearStateOnError = true;
			_StorCommand = "STOR";
			_CompressionLevel = 6;
		}

		/// <summary>
		/// Gets or sets the compression level used for the MODE Z FTP command. Possible values are 0-9. Default value is 6.
		/// </summary>
		/// <remarks>Be advised that this setting is only used if the compressed data transfer is specifically requested to be used in the Compression property or while uploading data to the remote host.</remarks>
		/// <exception cref="System.ArgumentOutOfRangeException">Invalid level specified.</exception>
		public int CompressionLevel
		{
			get
			{
				return _CompressionLevel;
			}
			set
			{
				// The MODE Z level is limited to 0-9; anything outside that range is rejected
				// rather than clamped.
				if (value < 0 || value > 9)
					throw new ArgumentOutOfRangeException("value", value, "Invalid compression level. Possible values are 0-9.");
				_CompressionLevel = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to clear the internal object state on an error.
		/// </summary>
		public bool ClearStateOnError
		{
			get
			{
				return _ClearStateOnError;
			}
			set
			{
				_ClearStateOnError = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to optimize value of setting options to transfer data over high speed networks. This option reduces number of commands send over the control connection.
		/// </summary>
		public bool HighSpeedNetworkOptimization
		{
			get
			{
				return _HighSpeedNetworkOptimization;
			}
			set
			{
				_HighSpeedNetworkOptimization = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the FTP command to be sent to the server in order to upload a file to the server. Default value is 'STOR'.
		/// </summary>
		public string StorCommand
		{
			get
			{
				return _StorCommand;
			}
			set
			{
				// The upload command name can never be null or empty, since it is sent verbatim to
				// the server.
				if (value == null)
					throw new ArgumentNullException("value");
				if (value.Length == 0)
					throw new ArgumentException("Argument cannot be empty.", "value");
				_StorCommand = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to always call the MDTM command when FtpItem.ModifiedDate is called.
		/// </summary>
		public bool ForceMdtm
		{
			get
			{
				return _ForceMdtm;
			}
			set
			{
				_ForceMdtm = value;
			}
		}

		/// <summary>
		/// Gets or sets the date format used to parse AS400 date format. Accepted format should contains three chars: Y, M, D in any continuation.
		/// </summary>
		public string As400DateFormat
		{
			get
			{
				return _As400DateFormat;
			}
			set
			{
				if (value == null)
				{
					_As400DateFormat = null;
					return;
				}

				// The format must be exactly three letters, one each of Y, M and D in any order,
				// compared case-insensitively.
				if (value.Length != 3)
					throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
				// Each letter adds a distinct power-of-two weight (d=1, m=2, y=4), so a sum of 7
				// is only reached when each letter occurs once. For example "YMD" gives 4+2+1=7,
				// while "YYD" gives 4+4+1=9 and is rejected.
				int chars = 0;
				string str = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				for (int x = 0; x < str.Length; x++)
				{
					char c = str[x];

					switch (c)
					{
						case 'm':
							chars += 2;
							break;
						case 'd':
							chars += 1;
							break;
						case 'y':
							chars += 4;
							break;
						default:
							throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
					}

				}
				if (chars != 7)
					throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
				// The caller's casing is stored; only the validation uses the lower-cased copy.
				// Null is accepted and clears the format.
				_As400DateFormat = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the FTP library should send the SITE FORMAT ON command to AS400 servers.
		/// </summary>
		public bool DisableAs400NameFormatCommand
		{
			get
			{
				return _DisableAs400NameFormatCommand;
			}
			set
			{
				_DisableAs400NameFormatCommand = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of AUTH command to send to explicitly upgrade to secure connection.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException">Invalid value specified.</exception>
		public FtpSslExplicitAuthType SslExplicitAuthType
		{
			get
			{
				return _SslExplicitAuthType;
			}
			set
			{
				// Only these four enum members are allowed; any other cast integer is rejected
				// even if it is defined elsewhere.
				if (value != FtpSslExplicitAuthType.Any && value != FtpSslExplicitAuthType.Ssl && value != FtpSslExplicitAuthType.Tls && value != FtpSslExplicitAuthType.IetfTls)
					throw new ArgumentOutOfRangeException("value", value, "Unsupported upgrade type.");
				_SslExplicitAuthType = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to reuse existing SSL session when making data transfers over protected connections.
		/// </summary>
		public bool SslReuseSessionsForDataTransfers
		{
			get
			{
				return _ReuseSecureSessionForDataTransfers;
			}
			set
			{
				_ReuseSecureSessionForDataTransfers = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to support multiple blocking calls over multiple threads. Default value is false.
		/// </summary>
		internal bool EnableMultipleBlockingCalls
		{
			get
			{
				return _EnableMultipleBlockingCalls;
			}
			set
			{
				_EnableMultipleBlockingCalls = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to send Telnet Interrupt (IP) signal before sending Abort (ABOR) command. For more information, please refer to http://www.faqs.org/rfcs/rfc959.html.
		/// </summary>
		public bool SendTelnetInterruptSignal
		{
			get
			{
				return _SendTelnetInterruptSignal;
			}
			set
			{
				_SendTelnetInterruptSignal = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to send the Abort (ABOR) command to abort a data transfer when aborting requested.
		/// </summary>
		public OptionValue SendAbortCommand
		{
			get
			{
				return _SendAbortCommand;
			}
			set
			{
				_SendAbortCommand = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to automatically reset any existing SSL/TLS session when upgrade to secured connection. Default value is true.
		/// </summary>
		public bool ReuseSecureConnectionSession
		{
			get
			{
				return _ReuseSecureConnectionSession;
			}
			set
			{
				_ReuseSecureConnectionSession = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to look first if the specified directory exists when calling CWD command. This option makes sense for servers that return code 250 on an attempt to change the directory to the non-existent path. Do not use this option for servers where there is no way one can list an non-existent path.
		/// </summary>
		public bool CwdDirectoryExists
		{
			get
			{
				return _CwdDirectoryExists;
			}
			set
			{
				_CwdDirectoryExists = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to not raise failure exception when CCC command is rejected by the FTP server. This option is available ONLY if the CccUsage property is set to Auto. Use this option only when you are explicitly sure that the FTP server does not understand the CCC command but you still want to use the FTP secure data connection.
		/// </summary>
		internal bool ForceSilentCcc
		{
			get
			{
				return _ForceSilentCcc;
			}
			set
			{
				_ForceSilentCcc = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to perform active FTP data transfers when the CCC command is being used.
		/// </summary>
		internal bool ActiveClearCommandChannel
		{
			get
			{
				return _ActiveClearCommandChannel;
			}
			set
			{
				_ActiveClearCommandChannel = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to detect the server features when connecting.
		/// </summary>
		public bool DetectFeatures
		{
			get
			{
				return _DetectFeatures;
			}
			set
			{
				_DetectFeatures = value;
			}
		}

		/// <summary>
		/// Gets or sets whether and when the FTP data transfer connection should be bound to the server message processing socket if the FTP server returns private network IP address in the passive mode reply.
		/// </summary>
		internal bool OverridePassiveModeIpAddress
		{
			get
			{
				return _OverridePassiveModeIpAddress;
			}
			set
			{
				_OverridePassiveModeIpAddress = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to disable special handling of invalid passive mode replies. Default value is false.
		/// </summary>
		internal bool DisableInvalidPassiveModeAddressWorkaround
		{
			get
			{
				return _DisableInvalidPassiveModeAddressWorkaround;
			}
			set
			{
				_DisableInvalidPassiveModeAddressWorkaround = value;
			}
		}

		/// <summary>
		/// Gets or sets whether a pause should be taken just before an upload operation is closed. Some servers has a bug which causes an uploaded file to be corrupted if you start an upload operation and close the operation immediately after transfer is completed.
		/// </summary>
		internal bool PauseBeforeUploadClose
		{
			get
			{
				return _PauseBeforeUploadClose;
			}
			set
			{
				_PauseBeforeUploadClose = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to list hidden files when doing directory listings against UNIX servers.
		/// </summary>
		public bool ListHiddenFiles
		{
			get
			{
				return _ListHiddenFiles;
			}
			set
			{
				_ListHiddenFiles = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to check for incoming data during data transfers.
		/// </summary>
		internal bool EnableControlConnectionFlushing
		{
			get
			{
				return _EnableControlConnectionFlushing;
			}
			set
			{
				_EnableControlConnectionFlushing = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to connect to the remote host when executing the first non-control channel command instead of when connected to the host.
		/// </summary>
		internal bool ConnectPassiveLater
		{
			get
			{
				return _ConnectPassiveLater;
			}
			set
			{
				_ConnectPassiveLater = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to use the LIST command when the SIZE FTP command is called for a remote folder item.
		/// </summary>
		public bool UseListWhenSizeNotAvailable
		{
			get
			{
				return _UseListWhenSizeNotAvailable;
			}
			set
			{
				_UseListWhenSizeNotAvailable = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to test the server for the MLSx features support. Set this property to true if the host is responding with "502 Command not implemented" reply to the FEAT command, yet you know that the host supports the MLSD command (for example). This setting has no effect if the ServerFeatureDetections property is set to None.
		/// </summary>
		internal bool? EnableFactsNegotiation
		{
			get
			{
				return _EnableFactsNegotiation;
			}
			set
			{
				_EnableFactsNegotiation = value;
			}
		}

		/// <summary>
		/// Gets or sets wheher to use the EPSV and EPRT extended commands to setup the data channel. Enable this option only when the target is IPv6 host and the 'Endpoint forwarding issue' error is being thrown.
		/// </summary>
		internal bool ForceExtendedDataChannelCommand
		{
			get
			{
				return _ForceExtendedDataChannelCommand;
			}
			set
			{
				_ForceExtendedDataChannelCommand = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to always translate a host name into the IP address when connecting to the remote host.
		/// </summary>
		internal bool AlwaysResolveServerName
		{
			get
			{
				return _AlwaysResolveServerName;
			}
			set
			{
				_AlwaysResolveServerName = value;
			}
		}

		internal bool AlwaysIncludeRawName
		{
			get
			{
				return _AlwaysIncludeRawName;
			}
			set
			{
				_AlwaysIncludeRawName = value;
			}
		}
	}
}
