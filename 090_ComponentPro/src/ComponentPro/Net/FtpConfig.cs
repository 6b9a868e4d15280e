using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Globalization;

namespace ComponentPro.Net
{
    /// <summary>
    /// A class to configure FTP specific options.
    /// </summary>
    public class FtpConfig : SslConfigBase
    {
		private int _compressionLevel = 6;
        private bool _enableImproperDataCloseWorkaround;
        private bool _enableMultipleBlockingCalls;
        private bool _sendTelnetInterruptSignal = true;
        private OptionValue _sendAbortCommand=null;
        private bool _clearStateOnError = true;
        private bool _reuseSecureConnectionSession = true;
        private bool _cwdDirectoryExists;
        private bool _forceSilentCcc;
        private bool _activeClearCommandChannel;
        string _storCommand = "STOR";

        private bool _detectFeatures = true;
        private bool _overridePassiveModeIpAddress;
        private bool _disableInvalidPassiveModeAddressWorkaround;

        private bool _pauseBeforeUploadClose;
        private bool _listHiddenFiles;
        private bool _enableControlConnectionFlushing;
        private bool _connectPassiveLater;
        private bool _useListWhenSizeNotAvailable;
        private bool? _enableFactsNegotiation;
        private bool _forceExtendedDataChannelCommand;
        private bool _alwaysResolveServerName;
        private bool _forceMdtm;
        private string _as400DateFormat = null;
        private bool _disableAs400NameFormatCommand = false;
        private FtpSslExplicitAuthType _sslExplicitAuthType = FtpSslExplicitAuthType.Any;
        private bool _sslReuseSessionsForDataTransfers = true;
        private bool _alwaysIncludeRawName;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public FtpConfig()
        {
			// These repeat the field initializers, so either place can be changed without altering
			// the defaults.
			_sslExplicitAuthType = FtpSslExplicitAuthType.Any;
            _reuseSecureConnectionSession = true;
            _clearStateOnError = true;
            _storCommand = "STOR";
			_compressionLevel = 6;
        }

        /// <summary>
        /// Gets or sets whether to keep the connection open when an exception is thrown due to improper data channel close.
        /// Set this property to <c>true</c> when there is a NAT-like device between the client and server.
        /// The default value is <c>false</c>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The following FTP operations might throw an exception if the server fails to close the data channel immediately
        /// after the operation completes without reporting any error: <see cref="Ftp.Append(Stream)"/>, <see cref="Ftp.Append(Stream,long,long,long)"/>,
        /// <see cref="Ftp.Download(string)"/>, <see cref="Ftp.DownloadStream(string,long)"/>, <see cref="Ftp.GetList()"/>,
        /// <see cref="Ftp.GetNameList()"/>, <see cref="Ftp.Upload(string)"/>, <see cref="Ftp.Upload(Stream)"/>,
        /// <see cref="Ftp.Upload(Stream,long,long,long)"/>, <see cref="Ftp.Upload(Stream,long,long,long,bool)"/>,
        /// <see cref="Ftp.UploadUnique(Stream)"/>, <see cref="Ftp.UploadUnique(Stream,long,long,long)"/>. Although this problem
        /// is considered to be server specific there are some cases a firewall-like device between the client and server
        /// suppresses those "improper data channel close messages" due to the server.
        /// </para>
		/// <para>
		/// If you experience repetitive exceptions with some FTP servers while transferring data and the data was transferred
		/// successfully do not hesitate to set this property to <c>true</c> to make the FTP client ignore any exceptions
		/// related to improper data channel close and connect every item and data operation separately. Actually this is
		/// the property to set for most problematic NATs.
		/// </para>
		/// </remarks>
        public bool EnableImproperDataCloseWorkaround
        {
            get { return _enableImproperDataCloseWorkaround; }
            set { _enableImproperDataCloseWorkaround = value; }
        }

        /// <summary>
        /// Gets or sets whether to invalidate all internal states if an exception is thrown based on certain error codes.
        /// This property is enabled by default.
        /// </summary>
        /// <remarks>
        /// According to FTP specifications, even if there is an error while downloading or uploading a file, control channel
        /// can still be used to send commands. But empirical evidence shows that most of the FTP servers do not implement this
        /// part of the specifications correctly. You need to disable this property if you believe you know what you are doing.
        /// </remarks>
        public bool ClearStateOnError
        {
            get { return _clearStateOnError; }
            set { _clearStateOnError = value; }
        }

        /// <summary>
        /// Gets or sets the FTP command to be used for uploads. Default STOR command is replaced by setting this property.
        /// For example to force UltimateFtp to use "APPE" command to upload files (and thus append regardless of whether
        /// the file already exists), set this property to APPE.
        /// </summary>
        public string StorCommand
        {
            // Defaults to "STOR" and can never become null or empty, because the setter rejects
            // both.
            get
            {
                return _storCommand;
            }

            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                if (value.Length == 0)
                    throw new ArgumentException("Argument cannot be empty.", "value");

                _storCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to disable MDTM command for setting last modified date and time. Default MDTM commmand is replaced by
        /// "SITE UTIME" command when this property is enabled. This might solve time resolution issues with some FTP servers. If the
        /// FTP server doesn't support this command or doesn't behave the way it is expected, this property should be disabled.
        /// </summary>
        public bool ForceMdtm
        {
            get { return _forceMdtm; }
            set { _forceMdtm = value; }
        }

        /// <summary>
        /// Gets or sets the date format to use in LIST command only when the server is an AS/400 server. This only has effect when used with
        /// "Enable support for V5R1 ISO 8601 time formats". The default value is <c>null</c>, which means the format used depends on the FTP server.
        /// </summary>
        public string As400DateFormat
        {
            get { return _as400DateFormat; }
            set
            {
                if (value == null)
                {
                    _as400DateFormat = null;
                }
                else
                {
                    // The format must be exactly three letters, one each of Y, M and D in any
                    // order, ignoring case.
                    if (value.Length != 3)
                    {
                        var message = "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.";
                        throw new ArgumentOutOfRangeException("value", message);
                    }

                    // Weights 4, 2 and 1 make each letter a distinct bit, so only one Y, one M and
                    // one D sum to 7; "YYD" gives 9 and "MMM" gives 6, and both are rejected.
                    int letter_sum = 0;
                    var value_lower = value.ToLower(CultureInfo.InvariantCulture);
                    foreach (var letter in value_lower)
                    {
                        switch (letter)
                        {
                            case 'y':
                                letter_sum += 4;
                                break;
                            case 'm':
                                letter_sum += 2;
                                break;
                            case 'd':
                                letter_sum += 1;
                                break;
                            default:
                                var message = "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.";
                                throw new ArgumentOutOfRangeException("value", message);
                        }
                    }

                    var letter_sum_required = 7;

                    if (letter_sum != letter_sum_required)
                    {
                        var message = "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.";
                        throw new ArgumentOutOfRangeException("value", message);
                    }

                    // The value is stored with its original casing; only the check uses the
                    // lowercased copy.
                    _as400DateFormat = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to disable AS400 NAMEFMT command. Normally UltimateFtp automatically sends AS400 specific NAMEFMT command after login completes and the server is an AS400 server.
        /// This command forces AS400 to show items in '/xxx/yy.zz' format instead of '/xxx.lib/yy.file' format.
        /// </summary>
        public bool DisableAs400NameFormatCommand
        {
            get { return _disableAs400NameFormatCommand; }
            set { _disableAs400NameFormatCommand = value; }
        }

		/// <summary>
		/// Gets or sets the explicit security mode to be used with FTP/SSL.
		/// </summary>
		public FtpSslExplicitAuthType SslExplicitAuthType {
			get { return _sslExplicitAuthType; }
			set { 
				
				// Only the numeric values 1 to 4 are accepted; any other cast value is rejected,
				// even though the field starts at Any.
				if ((int)value<1 || (int)value>4)
					throw new ArgumentOutOfRangeException("value", "Unsupported upgrade type.");
				_sslExplicitAuthType = value; 
			}
		}

        /// <summary>
        /// Gets or sets if a new slave socket session to be reused for data transfers. It is <c>true</c> by default.
        /// </summary>
        public bool SslReuseSessionsForDataTransfers
        {
            get { return _sslReuseSessionsForDataTransfers; }
            set { _sslReuseSessionsForDataTransfers = value; }
        }

        internal bool EnableMultipleBlockingCalls
        {
            get { return _enableMultipleBlockingCalls; }
            set { _enableMultipleBlockingCalls = value; }
        }

        /// <summary>
        /// Gets or sets whether to send the telnet interrupt (IAC) signal after an abort (ABOR) command. The default value is <c>true</c>.
        /// </summary>
        public bool SendTelnetInterruptSignal
        {
            get { return _sendTelnetInterruptSignal; }
            set { _sendTelnetInterruptSignal=value; }
        }

		/// <summary>
		/// Gets or sets the condition to send the FTP ABOR command when aborting an FTP operation. The default value is null
		/// which means that an ABOR command is sent automatically only if required.
		/// </summary>
		/// <remarks>
		/// <para>
		/// FTP protocol specifications require clients to use the <see cref="Ftp.Abort"/> method to initiate an abrupt error recovery.
		/// It's used mainly when a data connection being automatically established is unnecessary or unwanted such as
		/// when there has been an error in the command sequence or the transfer mode. Because of this abrupt error recovery 
		/// procedure, when for example a download operation is aborted, the control connection must still be used to send the 
		/// ABOR command to the server. When UltimateFtp is used to perform another operation after an abort until the task is 
		/// completed, all subsequent control connection operations will fail because the control connection is still being 
		/// called upon to receive a 226 reply from the original operation. In this case, until control connection is not available,
		/// nothing can be done with the FTP server. This is why the <see cref="Ftp.Abort"/> method was created to try to cancel 
		/// the completion parameters of the current transfer and to close the data connection even if a control connection is 
		/// needed to receive an additional message concerning the transfer.
		/// </para>
		/// <para>
        /// Empirical evidence shows that most of the FTP servers are not capable of aborting a running FTP operation properly.
		/// No status message is received from the server when so which causes a deadlock. Once UltimateFtp is unable to receive
		/// a response from the server the control channel becomes idle. After the control channel is free a clean client server
		/// conversation is possible. UltimateFtp aborts a running FTP operation automatically in the background as soon as a
		/// new operation is launched, so that the control connection is not used by the Abort method and use it for the new
		/// operation.
		/// </para>
        /// </remarks>
        public OptionValue SendAbortCommand
		{
			// Null is a valid value here and means the abort command is sent only when it is
			// needed.
			get { return _sendAbortCommand; }
			set { _sendAbortCommand=value; }
        }

        /// <summary>
        /// When <c>true</c>, upload and download operations share the same secure connection for data transfers. When <c>false</c>
        /// a new secure connection is established for each data transfer operation. The default value is <c>true</c>. Set this 
        /// property to <c>false</c> when you need to connect to an FTP server that requires a new connection security slave for the data channel.
        /// </summary>
        public bool ReuseSecureConnectionSession
        {
            get { return _reuseSecureConnectionSession; }
            set { _reuseSecureConnectionSession=value; }
        }

        /// <summary>
        /// Gets or sets whether to assume that the working directory being changed using CWD command exists on the server and
        /// do not check for its existence afterwards using PWD. The default value is <c>false</c>. If you know the working directory
        /// exists on the server beforehand and you don't need the <see cref="Ftp.Connect()"/>, <see cref="Ftp.Connect(string,int)"/>
        /// and <see cref="Ftp.EndConnect"/> methods to check for its existence, then you can set this property to <c>true</c>.
        /// </summary>
        public bool CwdDirectoryExists
        {
            get { return _cwdDirectoryExists; }
            set { _cwdDirectoryExists=value; }
        }

        internal bool ForceSilentCcc
        {
            get { return _forceSilentCcc; }
            set { _forceSilentCcc = value; }
        }

        internal bool ActiveClearCommandChannel
        {
            get { return _activeClearCommandChannel; }
            set { _activeClearCommandChannel = value; }
        }

        /// <summary>
        /// Gets or sets whether to detect features by sending the "FEAT" command. The default value is <c>true</c>,
        /// which means this command is sent after a connection has been established.
        /// </summary>
        public bool DetectFeatures
        {
            get { return _detectFeatures; }
            set { _detectFeatures = value; }
        }

        internal bool OverridePassiveModeIpAddress
        {
            get { return _overridePassiveModeIpAddress; }
            set { _overridePassiveModeIpAddress=value; }
        }

        internal bool DisableInvalidPassiveModeAddressWorkaround
        {
            get { return _disableInvalidPassiveModeAddressWorkaround; }
            set { _disableInvalidPassiveModeAddressWorkaround=value; }
        }

        internal bool PauseBeforeUploadClose
        {
            get { return _pauseBeforeUploadClose; }
            set { _pauseBeforeUploadClose = value; }
        }

        /// <summary>
        /// Gets or sets whether to change current list file parameter to &#8220;-la&#8221; to see files and directories whose names begin with a dot or directories that are hidden before transferring list data. Default value is <c>false</c>.
        /// </summary>
        public bool ListHiddenFiles
        {
            get { return _listHiddenFiles; }
            set { _listHiddenFiles = value; }
        }

        internal bool EnableControlConnectionFlushing
        {
            get { return _enableControlConnectionFlushing; }
            set { _enableControlConnectionFlushing = value; }
        }

        internal bool ConnectPassiveLater
        {
            get { return _connectPassiveLater; }
            set { _connectPassiveLater = value; }
        }

        /// <summary>
        /// Gets or sets whether to use LIST command to get size information and fall back
        /// to NLST command when the size information is not available in the list line.
        /// The default value is <c>false</c> which means NLST command will fall back
        /// to LIST command.
        /// </summary>
        public bool UseListWhenSizeNotAvailable
        {
            get { return _useListWhenSizeNotAvailable; }
            set { _useListWhenSizeNotAvailable = value; }
        }

        /// <summary>
        /// This is nullable so that null can be kept apart from an explicit true or false.
        /// </summary>
        internal bool? EnableFactsNegotiation
        {
            get { return _enableFactsNegotiation; }
            set { _enableFactsNegotiation=value; }
        }

		internal bool ForceExtendedDataChannelCommand {
			get { return _forceExtendedDataChannelCommand; }
			set { _forceExtendedDataChannelCommand=value; }
		}

        internal bool AlwaysResolveServerName
        {
            get { return _alwaysResolveServerName; }
            set { _alwaysResolveServerName=value; }
        }

		/// <summary>
		/// Gets or sets the compression level to be used when using MODE Z. The acceptable range is from 0 to 9.
		/// The default value is 6
		/// </summary>
		public int CompressionLevel {
			get { return _compressionLevel; }
			set { 
				// Allowed levels run from 0 to 9 inclusive, and 6 is the default.
				if (value<0 || value>9) {
                    var message = "Invalid compression level. Possible values are 0-9.";
					throw new ArgumentOutOfRangeException("value", message);
                }

				_compressionLevel=value; 
			}
		}

        internal bool AlwaysIncludeRawName
        {
            get { return _alwaysIncludeRawName; }
            set { _alwaysIncludeRawName=value; }
        }
    }
}
