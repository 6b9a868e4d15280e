/*
 * Holds SFTP session settings: transfer buffer counts and sizes, protocol workarounds, listing
 * behaviour and the secure-shell flags. Most on/off settings are bits of intOptions written
 * through SetBoolOption, while the rest use their own fields. Several bits are stored inverted, so
 * an intOptions of zero yields each property's declared default, true or false. GetSshOptions
 * folds the secure-shell settings into SshOptions, and Clone gives a copy whose settings change
 * independently.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;

namespace ComponentPro.Net {
    /// <summary>
    /// ExpandableObjectConverter lets a property grid show the settings as expandable
    /// sub-properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter)), EditorBrowsable(EditorBrowsableState.Advanced)]
    public class SftpConfig : SecureShellConfig {
        #region Options

        /// <summary>
        /// Limits for the clamped buffer properties. Block counts run from 0 to ReadWriteMax, block
        /// sizes from ReadWriteMinSize to ReadWriteMaxSize, and the defaults lie inside those
        /// ranges.
        /// </summary>
        private const int ReadWriteMax = 64;
        private const int ReadWriteMinSize = 4096;
        private const int ReadWriteMaxSize = 49152;
        private const int UploadDefault = 8;
        private const int UploadSizeDefault = 28672;
        private const int DownloadDefault = 16;
        private const int DownloadSizeDefault = 28672;

        /// <summary>
        /// Bit positions in intOptions. DisableSftpV4, NoTransferQueueSleep and FixWsftpRealPathBug
        /// back properties with the opposite sense, so a set bit turns the feature off.
        /// PostponeChannelClose, EnableSignaturePadding and EnsureKeyAcceptable use positions 4, 5
        /// and 9, the same as in ScpConfig.
        /// </summary>
        private const int DisableSftpV4 = (1 << 0);
        private const int NoTransferQueueSleep = (1 << 1);
        private const int TreatUnknownItemsAsFilesOption = (1 << 2);
        private const int FixBrokenRealPathOption = (1 << 3);
        private const int PostponeChannelCloseOption = (1 << 4);
        private const int EnableSignaturePaddingOption = (1 << 5);
        private const int FixWsftpRealPathBug = (1 << 6);
        private const int LogChecksumsOption = (1 << 7);
        private const int RevertSymlinkArgumentsOption = (1 << 8);
        private const int EnsureKeyAcceptableOption = (1 << 9);

        /// <summary>
        /// Starts at zero, which makes every inverted property read true and every direct one read
        /// false, matching the DefaultValue attributes.
        /// </summary>
        private int intOptions;

        [DefaultValue(true), Description("Indicates whether to enable SFTP version 4 features.")]
        public bool EnableSftp4 {
            // Inverted: true while DisableSftpV4 is clear; assigning false stores the bit.
            get { return (this.intOptions & DisableSftpV4) == 0; }
            set { this.SetBoolOption(DisableSftpV4, !value); }
        }

        [DefaultValue(false), Description("Indicates whether to revert arguments in FXP_SYMLINK command - create symlink command.")]
        public bool RevertSymlinkArguments {
            get { return (this.intOptions & RevertSymlinkArgumentsOption) != 0; }
            set { this.SetBoolOption(RevertSymlinkArgumentsOption, value); }
        }

        [DefaultValue(true), Description("Indicates whether to apply real path workaround for WSFTP.")]
        public bool FixWsRealPath {
            // Inverted like EnableSftp4, so the workaround is on while FixWsftpRealPathBug is
            // clear.
            get { return (this.intOptions & FixWsftpRealPathBug) == 0; }
            set { this.SetBoolOption(FixWsftpRealPathBug, !value); }
        }

        [DefaultValue(false), Description("Indicates whether to log checksum.")]
        public bool LogChecksums {
            get { return (this.intOptions & LogChecksumsOption) != 0; }
            set { this.SetBoolOption(LogChecksumsOption, value); }
        }

        [DefaultValue(true), Description("Indicates whether to enable transfer queue.")]
        public bool EnableSimultaneousTransferBlocks {
            // Inverted: the feature is on while NoTransferQueueSleep is clear, and assigning false
            // sets that bit.
            get { return (this.intOptions & NoTransferQueueSleep) == 0; }
            set { this.SetBoolOption(NoTransferQueueSleep, !value); }
        }

        private int uploadBlocks = UploadDefault;

        [DefaultValue(UploadDefault), Description("Specifies the number of concurrent buffers used while uploading data. Use this property and the UploadBlockSize property properly will speed up uploading files.")]
        public int UploadBlocks {
            get { return this.uploadBlocks; }
            // Out-of-range counts are clamped rather than rejected: -5 becomes 0 and 100 becomes
            // 64.
            set { this.uploadBlocks = Math.Min(Math.Max(0, value), ReadWriteMax); }
        }

        private int uploadSize = UploadSizeDefault;

        [DefaultValue(UploadSizeDefault), Description("Specifies the upload buffer size, in bytes (from 4096 to 49152). Use this property and the UploadBlocks property properly will speed up uploading files.")]
        public int UploadBlockSize {
            get { return this.uploadSize; }
            // Clamped to 4096–49152: 1000 becomes 4096, 65536 becomes 49152, and the default 28672
            // passes unchanged.
            set { this.uploadSize = Math.Min(Math.Max(ReadWriteMinSize, value), ReadWriteMaxSize); }
        }

        private int downloadBlocks = DownloadDefault;

        [DefaultValue(DownloadDefault), Description("Specifies the number of concurrent buffers used while download data. Use this property and the DownloadBlockSize property properly will speed up downloading files.")]
        public int DownloadBlocks {
            get { return this.downloadBlocks; }
            // Same 0–64 clamp as UploadBlocks, so a negative or oversized value never reaches the
            // field.
            set { this.downloadBlocks = Math.Min(Math.Max(0, value), ReadWriteMax); }
        }

        private int downloadSize = DownloadSizeDefault;

        [DefaultValue(DownloadSizeDefault), Description("Specifies the download buffer size, in bytes (from 4096 to 49152).")]
        public int DownloadBlockSize {
            get { return this.downloadSize; }
            // Same 4096–49152 clamp as UploadBlockSize.
            set { this.downloadSize = Math.Min(Math.Max(ReadWriteMinSize, value), ReadWriteMaxSize); }
        }

        private bool isHighSpeedNetwork;

        [DefaultValue(false), Description("Indicates whether to larger buffers for high-speed network connection. Setting this property to true may improve the transfer speed.")]
        public bool HighSpeedNetworkOptimization {
            get { return this.isHighSpeedNetwork; }
            set { this.isHighSpeedNetwork = value; }
        }

        private bool fixEvilDataReceiving;

        /// <summary>
        /// Internal setting with no designer attributes, backed by its own field rather than an
        /// intOptions bit.
        /// </summary>
        internal bool UseSmallPackets {
            get { return this.fixEvilDataReceiving; }
            set { this.fixEvilDataReceiving = value; }
        }

        [DefaultValue(false), Description("Indicates whether to treat filesystem items with unknown type as files.")]
        public bool TreatUnknownItemsAsFiles {
            get { return (this.intOptions & TreatUnknownItemsAsFilesOption) != 0; }
            set { this.SetBoolOption(TreatUnknownItemsAsFilesOption, value); }
        }

        [DefaultValue(false), Description("Indicates whether to enable broken path workaround.")]
        public bool FixBrokenRealPath {
            get { return (this.intOptions & FixBrokenRealPathOption) != 0; }
            set { this.SetBoolOption(FixBrokenRealPathOption, value); }
        }

        private bool enablePosixRename;

        [DefaultValue(false), Description("Indicates whether to use POSIX rename, if available, instead of standard SFTP rename.")]
        public bool EnablePosixRename {
            get { return this.enablePosixRename; }
            set { this.enablePosixRename = value; }
        }

        private bool disablePutFileZeroOffsetTruncate;

        internal bool DisablePutFileZeroOffsetTruncate {
            get { return this.disablePutFileZeroOffsetTruncate; }
            set { this.disablePutFileZeroOffsetTruncate = value; }
        }

        private bool disableFxpStatWorkaround;

        internal bool DisableFxpStatWorkaround {
            get { return this.disableFxpStatWorkaround; }
            set { this.disableFxpStatWorkaround = value; }
        }

        private bool downloadInReadWriteMode;

        [DefaultValue(false), Description("Indicates whether to open file for downloading in read-write mode instead of read-only mode. The default value is false.")]
        public bool DownloadInReadWriteMode {
            get { return this.downloadInReadWriteMode; }
            set { this.downloadInReadWriteMode = value; }
        }

        private string customCommand;

        /// <summary>
        /// Has no DefaultValue attribute; the field stays null until a value is assigned.
        /// </summary>
        [Description("Specifies the custom command used for starting a new SSH session. If not specified, 'sftp' command is used.")]
        public string CustomCommand {
            get { return this.customCommand; }
            set { this.customCommand = value; }
        }

        private bool skipDuplicateItems;

        [DefaultValue(false), Description("Indicates whether to skip duplicate items while listing a directory.")]
        public bool SkipDuplicateItems {
            get { return this.skipDuplicateItems; }
            set { this.skipDuplicateItems = value; }
        }

        /// <summary>
        /// Sets or clears one bit and leaves the rest. Inverted properties pass !value here, so
        /// EnableSftp4 = false calls this with true and sets DisableSftpV4.
        /// </summary>
        private void SetBoolOption(int bit, bool value) {
            if (value) this.intOptions |= bit;
            else this.intOptions &= ~bit;
        }

        #endregion

        /// <summary>
        /// MemberwiseClone copies every field, including intOptions and the clamped numbers. The
        /// CustomCommand reference is shared, but strings are immutable, so the copy's settings can
        /// change independently.
        /// </summary>
        public SftpConfig Clone() {
            SftpConfig newConfig = (SftpConfig)base.MemberwiseClone();

            return newConfig;
        }

        #region Secure Shell options

        /// <summary>
        /// These secure-shell settings and GetSshOptions mirror ScpConfig. The three bit-backed
        /// ones share intOptions with the SFTP flags above, at bits 4, 5 and 9.
        /// </summary>
        private bool waitForServerWelcomeMessage;

        [DefaultValue(false), Description("Indicates whether to wait for the server SSH protocol welcome message before sending the a reply.")]
        public bool WaitForServerWelcomeMessage {
            get { return this.waitForServerWelcomeMessage; }
            set { this.waitForServerWelcomeMessage = value; }
        }

        private bool passwordAuthenticationFirst;

        [DefaultValue(false), Description("Indicates whether to try password authentication first when using both password and private key authentication method.")]
        public bool PasswordAuthenticationFirst {
            get { return this.passwordAuthenticationFirst; }
            set { this.passwordAuthenticationFirst = value; }
        }

        [DefaultValue(false), Description("Indicates whether to postpone channel close.")]
        internal bool PostponeChannelClose {
            get { return (this.intOptions & PostponeChannelCloseOption) != 0; }
            set { this.SetBoolOption(PostponeChannelCloseOption, value); }
        }

        [DefaultValue(false), Description("Indicates whether to enable signature padding.")]
        internal bool EnableSignaturePadding {
            get { return (this.intOptions & EnableSignaturePaddingOption) != 0; }
            set { this.SetBoolOption(EnableSignaturePaddingOption, value); }
        }

        [DefaultValue(false), Description("Indicates whether to ensure that keys are acceptable.")]
        public bool EnsureKeyAcceptable {
            get { return (this.intOptions & EnsureKeyAcceptableOption) != 0; }
            set { this.SetBoolOption(EnsureKeyAcceptableOption, value); }
        }

        /// <summary>
        /// Built from the properties, so the result is 0 when none of the five settings is on. Each
        /// true setting adds exactly one SshOptions flag.
        /// </summary>
        internal SshOptions GetSshOptions() {
            SshOptions options = 0;

            if (this.WaitForServerWelcomeMessage) options |= SshOptions.WaitForServerWelcomeMessage;
            if (this.PasswordAuthenticationFirst) options |= SshOptions.PasswordAuthenticationFirst;
            if (this.PostponeChannelClose) options |= SshOptions.PostponeChannelClose;
            if (this.EnableSignaturePadding) options |= SshOptions.EnableSignaturePadding;
            if (this.EnsureKeyAcceptable) options |= SshOptions.EnsureKeyAcceptable;

            return options;
        }
        #endregion
    }
}
