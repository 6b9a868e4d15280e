using System;
using System.ComponentModel;

namespace ComponentPro.Net {
    [global::System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public class FtpConfig : global::ComponentPro.Net.SslConfigBase {
        private int compressionLevel;
        private bool clearStateOnError, highSpeedNetworkOptimization;
        private string storCommand;
        private bool forceMdtm, disableAs400NameFormatCommand;
        private string as400DateFormat;
        private FtpSslExplicitAuthType sslExplicitAuthType;
        /// <summary>
        /// These initializers must agree with the DefaultValue(true) attributes on the matching
        /// properties.
        /// </summary>
        private bool sslReuseSessionsForDataTransfers = true, enableMultipleBlockingCalls, sendTelnetInterruptSignal = true;
        /// <summary>
        /// sendAbortCommand is never set in the constructor, so it starts at the enum's zero value.
        /// </summary>
        private global::ComponentPro.OptionValue sendAbortCommand;
        private bool reuseSecureConnectionSession, cwdDirectoryExists, forceSilentCcc;
        private bool forceCcc;
        /// <summary>
        /// detectFeatures starts true to match its DefaultValue(true); the other flags in this line
        /// start false.
        /// </summary>
        private bool detectFeatures = true, overridePasvAddress, disablePrivateIpWorkaround, enablePausedEncryptedUploads, listHiddenFiles, enableOutOfBandResponses, consolidatePasvCommands;
        private bool useListWhenSizeNotAvailable;

        public FtpConfig()
            : base() {
            sslExplicitAuthType = FtpSslExplicitAuthType.Any;
            reuseSecureConnectionSession = true;
            clearStateOnError = true;
            // This default matches DefaultValue("STOR") on StorCommand; the setter never allows
            // null or empty, so the command is always non-empty.
            storCommand = "STOR";
            // This literal must stay in step with the DefaultValue(6) attribute on
            // CompressionLevel, or designers will serialize the wrong default.
            compressionLevel = 6; // DEFAULT_COMPRESSION_LEVEL
        }

        /// <summary>
        /// Indicates whether to read any remaining data and set the Ftp state to Ready after encountering an FtpException error.
        /// </summary>
        [DefaultValue(true), Description("Indicates whether to read any remaining data and set the Ftp state to Ready after encountering an FtpException error.")]
        public bool ClearStateOnError {
            get { return clearStateOnError; }
            set { clearStateOnError = value; }
        }

        /// <summary>
        /// Indicates whether to enable features, including using large buffers, for high-speed network connection. Setting this property to true may improve the transfer speed.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to enable features, including using large buffers, for high-speed network connection. Setting this property to true may improve the transfer speed.")]
        public bool HighSpeedNetworkOptimization {
            get { return highSpeedNetworkOptimization; }
            set { highSpeedNetworkOptimization = value; }
        }

        /// <summary>
        /// Specifies the FTP command for uploading files. STOR is used by default.
        /// </summary>
        [DefaultValue("STOR"), Description("Specifies the FTP command for uploading files. STOR is used by default.")]
        public string StorCommand {
            get { return storCommand; }
            set {
                // Null and empty values are both rejected, so a command name is always available
                // for uploads.
                if (value == null)
                    throw new global::System.ArgumentNullException("value");
                if (value.Length == 0)
                    throw new global::System.ArgumentException("Argument cannot be empty.", "value");

                storCommand = value;
            }
        }

        /// <summary>
        /// Indicates whether to force the library to always use the MDTM command in the GetLastWriteTime method instead of MLST. The default value is false - use MLST when available.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to force the library to always use the MDTM command in the GetLastWriteTime method instead of MLST. The default value is false - use MLST when available.")]
        public bool ForceMdtm {
            get { return forceMdtm; }
            set { forceMdtm = value; }
        }

        /// <summary>
        /// Specifies the listing date format on AS/400-like systems. 'D' represents day in the format; 'M' represents month; and 'Y' represents year. For example, Format 'DMY' represents 'day,month,year'.
        /// </summary>
        [DefaultValue((string)null), Description("Specifies the listing date format on AS/400-like systems. 'D' represents day in the format; 'M' represents month; and 'Y' represents year. For example, Format 'DMY' represents 'day,month,year'.")]
        public string As400DateFormat {
            get { return as400DateFormat; }
            set {
                if (value == null) {
                    as400DateFormat = null;
                    return;
                }

                // Exactly three letters are required; null is the only other accepted value and
                // clears the setting.
                if (value.Length != 3) {
                    // Invalid date format provided.
                    throw new global::System.ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
                }

                int temp = 0;
                // The letters are matched case-insensitively, so "dmy" and "DMY" are both
                // accepted; the stored value keeps the caller's casing.
                string lowerCaseValue = value.ToLower(global::System.Globalization.CultureInfo.InvariantCulture);
                foreach (char c in lowerCaseValue) {
                    switch (c) {
                        case 'm':
                            temp += 2;
                            break;
                        case 'd':
                            temp += 1;
                            break;
                        case 'y':
                            temp += 4;
                            break;
                        default:
                            // Unsupported date format provided.
                            throw new global::System.ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
                    }
                }
                // The weights 2, 1 and 4 sum to 7 only when each letter appears exactly once:
                // "DMY" gives 1+2+4 = 7, while "DDY" gives 1+1+4 = 6 and is rejected.
                if (temp != (2 + 1 + 4)) {
                    // Invalid date format provided.
                    throw new global::System.ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
                }

                as400DateFormat = value;
            }
        }

        /// <summary>
        /// Indicates whether to use `SITE NAMEFMT 1` command when the current filesystem is AS/400. The default value is <c>false</c> - to use `SITE NAMEFMT 1` command.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to use `SITE NAMEFMT 1` command when the current filesystem is AS/400. The default value is <c>false</c> - to use `SITE NAMEFMT 1` command.")]
        public bool DisableAs400NameFormatCommand {
            get { return disableAs400NameFormatCommand; }
            set { disableAs400NameFormatCommand = value; }
        }

        /// <summary>
        /// Specifies the type of initialization for explicit TLS/SSL mode.
        /// </summary>
        [DefaultValue(FtpSslExplicitAuthType.Any), Description("Specifies the type of initialization for explicit TLS/SSL mode.")]
        public FtpSslExplicitAuthType SslExplicitAuthType {
            get { return sslExplicitAuthType; }
            set {
                // This range check relies on the enum values being ordered with Ssl lowest and Any
                // highest; adding a member outside that range makes it unsettable.
                if (value < FtpSslExplicitAuthType.Ssl || value > FtpSslExplicitAuthType.Any) {
                    throw new global::System.ArgumentOutOfRangeException("value", value, "Unsupported upgrade type.");
                }
                sslExplicitAuthType = value;
            }
        }

        /// <summary>
        /// Indicates whether to reuse secure sessions for data transfers. The default value is true.
        /// </summary>
        [DefaultValue(true), Description("Indicates whether to reuse secure sessions for data transfers. The default value is true.")]
        public bool SslReuseSessionsForDataTransfers {
            get { return sslReuseSessionsForDataTransfers; }
            set { sslReuseSessionsForDataTransfers = value; }
        }

        internal bool EnableMultipleBlockingCalls {
            get { return enableMultipleBlockingCalls; }
            set { enableMultipleBlockingCalls = value; }
        }

        /// <summary>
        /// Indicates whether to send Telnet interrupt signal to an FTP server before the QUIT command.
        /// </summary>
        [DefaultValue(true), Description("Indicates whether to send Telnet interrupt signal to an FTP server before the QUIT command.")]
        public bool SendTelnetInterruptSignal {
            get { return sendTelnetInterruptSignal; }
            set { sendTelnetInterruptSignal = value; }
        }

        /// <summary>
        /// Indicates whether to send the ABOR command when aborting a download.
        /// </summary>
        [DefaultValue(OptionValue.False), Description("Indicates whether to send the ABOR command when aborting a download.")]
        public OptionValue SendAbortCommand {
            get { return sendAbortCommand; }
            set { sendAbortCommand = value; }
        }

        /// <summary>
        /// Indicates whether to re-use the secure control connection session when connecting to the server or upgrading the connection.
        /// </summary>
        [DefaultValue(true), Description("Indicates whether to re-use the secure control connection session when connecting to the server or upgrading the connection.")]
        public bool ReuseSecureConnectionSession {
            get { return reuseSecureConnectionSession; }
            set { reuseSecureConnectionSession = value; }
        }

        /// <summary>
        /// Indicates whether to only use the CWD command to check for existence of a remote directory. The default value is false - also use other advanced commands to check for directory existence before using CWD command.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to only use the CWD command to check for existence of a remote directory. The default value is false - also use other advanced commands to check for directory existence before using CWD command.")]
        public bool CwdDirectoryExists {
            get { return cwdDirectoryExists; }
            set { cwdDirectoryExists = value; }
        }

        internal bool ForceSilentCcc {
            get { return forceSilentCcc; }
            set { forceSilentCcc = value; }
        }

        /// <summary>
        /// Indicates whether to force the CCC command behavior.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to force the CCC command behavior.")]
        internal bool ForceCcc {
            get { return forceCcc; }
            set { forceCcc = value; }
        }

        /// <summary>
        /// Indicates whether to send FEAT command to detect features of the server.
        /// </summary>
        [DefaultValue(true), Description("Indicates whether to send FEAT command to detect features of the server.")]
        public bool DetectFeatures {
            get { return detectFeatures; }
            set { detectFeatures = value; }
        }

        /// <summary>
        /// Indicates whether to override an IP address announced by the server in response to PASV command with an IP used by the control connection. This property is only used when not connected through a proxy.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to override an IP address announced by the server in response to PASV command with an IP used by the control connection. This property is only used when not connected through a proxy.")]
        internal bool OverridePasvAddress {
            get { return overridePasvAddress; }
            set { overridePasvAddress = value; }
        }

        /// <summary>
        /// Indicates whether to disable a workaround for FTP servers that announce private range IP addresses even though a public IP was used to connect to them.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to disable a workaround for FTP servers that announce private range IP addresses even though a public IP was used to connect to them.")]
        internal bool DisablePrivateIpWorkaround {
            get { return disablePrivateIpWorkaround; }
            set { disablePrivateIpWorkaround = value; }
        }

        /// <summary>
        /// Indicating whether to pause before closing the encrypted upload.
        /// </summary>
        [DefaultValue(false), Description("Indicating whether to pause before closing the encrypted upload.")]
        internal bool EnablePausedEncryptedUploads {
            get { return enablePausedEncryptedUploads; }
            set { enablePausedEncryptedUploads = value; }
        }

        /// <summary>
        /// Indicates whether to Use "LIST -la" instead of "LIST" in ListDirectory and ListRawName methods.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to Use \"LIST -la\" instead of \"LIST\" in ListDirectory and ListRawName methods.")]
        public bool ListHiddenFiles {
            get { return listHiddenFiles; }
            set { listHiddenFiles = value; }
        }

        /// <summary>
        /// Indicates whether to enable reading and throwing out any unexpected incoming responses when sending an FTP command.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to enable reading and throwing out any unexpected incoming responses when sending an FTP command.")]
        internal bool EnableOutOfBandResponses {
            get { return enableOutOfBandResponses; }
            set { enableOutOfBandResponses = value; }
        }

        /// <summary>
        /// Indicates whether to make the passive mode transfer initialize the connection only after the LIST/NLST/RETR/STOR command has been sent.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to make the passive mode transfer initialize the connection only after the LIST/NLST/RETR/STOR command has been sent.")]
        internal bool ConsolidatePasvCommands {
            get { return consolidatePasvCommands; }
            set { consolidatePasvCommands = value; }
        }

        /// <summary>
        /// Indicates whether to use "LIST" command to obtain file information when "SIZE" command is not supported.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to use \"LIST\" command to obtain file information when \"SIZE\" command is not supported.")]
        public bool UseListWhenSizeNotAvailable {
            get { return useListWhenSizeNotAvailable; }
            set { useListWhenSizeNotAvailable = value; }
        }

        /// <summary>
        /// Null means unset, which is distinct from an explicit true or false.
        /// </summary>
        bool? factsSupport;
        /// <summary>
        /// Indicates whether to enable FACTS negotiation.
        /// </summary>
        [DefaultValue((string)null), Description("Indicates whether to enable FACTS negotiation.")]
        internal bool? FactsSupport { get { return factsSupport; } set { factsSupport = value; } }

        bool useEpsvEprt;
        /// <summary>
        /// Indicates whether to use EPSV/EPRT commands to initiate a data channel.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to use EPSV/EPRT commands to initiate a data channel.")]
        internal bool UseEpsvEprt { get { return useEpsvEprt; } set { useEpsvEprt = value; } }

        bool alwaysResolveServerName;
        /// <summary>
        /// Indicates whether to always resolve server name.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to always resolve server name.")]
        internal bool AlwaysResolveServerName { get { return alwaysResolveServerName; } set { alwaysResolveServerName = value; } }

        /// <summary>
        /// Specifies the compression level to compress the data sending to the server when the TransferMode is Zlib.
        /// </summary>
        [DefaultValue(6), Description("Specifies the compression level to compress the data sending to the server when the TransferMode is Zlib.")]
        public int CompressionLevel {
            get { return compressionLevel; }
            set {
                // Only 0 through 9 are accepted.
                if (value < 0 || value > 9) {
                    throw new global::System.ArgumentOutOfRangeException("value", value, "Invalid compression level. Possible values are 0-9.");
                }

                compressionLevel = value;
            }
        }

        bool useModifyCommand;
        /// <summary>
        /// Indicates whether to use "LIST" command to obtain file information when "SIZE" command is not supported.
        /// </summary>
        [DefaultValue(false), Description("Indicates whether to use \"LIST\" command to obtain file information when \"SIZE\" command is not supported.")]
        internal bool UseModityCommand { get { return useModifyCommand; } set { useModifyCommand = value; } }
    }
}
