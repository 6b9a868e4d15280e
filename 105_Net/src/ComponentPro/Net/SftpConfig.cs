using System;

namespace ComponentPro.Net
{
    /// <summary>Client SFTP protocol options.</summary>
    public class SftpConfig : SecureShellConfig
    {
        /// <summary>
        /// The limits below are the ranges that the block-count and block-size setters clamp to.
        /// </summary>
        const int MaxSimultaneousBlocks = 64;
        const int MinSimultaneousBlocks = 0;
        const int MinsftpBlockSize = 4096;
        const int MaxBlockSize = 49152;
        const int DefaultUploadBlocks = 8;
        /// <summary>
        /// Both 28672-byte defaults lie within the 4096 to 49152 range that the setters enforce.
        /// </summary>
        const int DefaultUploadSize = 28672;
        const int DefaultDownloadBlocks = 16;
        const int DefaultDownloadSize = 28672;

        int flags;

        /// <summary>
        /// Bits 0 to 3 are named; 0x10, 0x20, 0x40, 0x80, 0x100 and 0x200 are also used below, so a
        /// new flag needs a bit no other member uses.
        /// </summary>
        const int disableV4 = 1 << 0;
        const int disableSimultaneousBlocks = 1 << 1;
        const int treatUnknownTypesAsRegularFile = 1 << 2;
        const int fixBrokenRealPath = 1 << 3;

        /// <summary>
        /// These share the flags field with the transfer options, so they must not reuse the bits
        /// held by the options.
        /// </summary>
        const int PostponeChannelCloseFlag = 0x10;
        const int EnableSignaturePaddingFlag = 0x20;

        int _uploadBlocksAllowed = DefaultUploadBlocks;
        int _uploadBlockSize = DefaultUploadSize;
        int _downloadBlocksAllowed = DefaultDownloadBlocks;
        int _downloadBlockSize = DefaultDownloadSize;

        #region Transfer options
        /// <summary>Indicates whether SFTP protocol version 4 may be used. The default value is <b>True</b>.</summary>
        public bool EnableSftp4
        {
            // The bit holds the disabled state, so a cleared bit (the default) means version 4 is
            // enabled.
            get { return (flags & disableV4) == 0; }
            set { SetFlag(disableV4, !value); }
        }

        /// <summary>Indicates whether SYMLINK arguments should be reversed.</summary>
        public bool RevertSymlinkArguments
        {
            get { return (flags & 0x100) != 0; }
            set { SetFlag(0x100, value); }
        }

        /// <summary>Indicates whether a workaround for the WS_FTP SFTPv3 REALPATH bug should be applied.
        /// The default value is <b>True</b>.</summary>
        public bool FixWsRealPath
        {
            // Inverted like EnableSftp4: bit 0x40 clear means the workaround is on, which matches
            // the documented default of True.
            get { return (flags & 0x40) == 0; }
            set { SetFlag(0x40, !value); }
        }

        public bool LogChecksums
        {
            get { return (flags & 0x80) != 0; }
            set { SetFlag(0x80, value); }
        }

        #endregion

        /// <summary>Indicates whether simultaneous blocks should be transferred. If the server
        /// doesn't support asynchronous SFTP operations, set this property to <b>False</b>.</summary>
        public bool EnableSimultaneousTransferBlocks
        {
            // Inverted bit: the default of 0 leaves simultaneous blocks enabled.
            get { return (flags & disableSimultaneousBlocks) == 0; }
            set { SetFlag(disableSimultaneousBlocks, !value); }
        }

        /// <summary>Indicates the maximum number of simultaneous upload (WRITE) commands. The
        /// default value is 8.</summary>
        public int UploadBlocks
        {
            get { return _uploadBlocksAllowed; }
            // Clamped to the range 0 to 64; for example, 100 stores 64 and -5 stores 0. A value of
            // 0 is accepted as it is.
            set { _uploadBlocksAllowed = Math.Min(Math.Max(MinSimultaneousBlocks, value), MaxSimultaneousBlocks); }
        }

        /// <summary>Indicates the size of one block of data, in bytes, that is sent to the server when the
        /// file contents are uploaded.</summary>
        /// <remarks>Please see also: <see cref="UploadBlocks"/>, <see cref="DownloadBlocks"/>,
        /// <see cref="DownloadBlockSize"/>.</remarks>
        public int UploadBlockSize
        {
            get { return _uploadBlockSize; }
            // Clamped to the range 4096 to 49152; for example, 1000 stores 4096 and 65536 stores
            // 49152.
            set { _uploadBlockSize = Math.Min(Math.Max(MinsftpBlockSize, value), MaxBlockSize); }
        }

        /// <summary>Indicates the maximum number of simultaneous download (READ) commands. The
        /// default value is 16.</summary>
        public int DownloadBlocks
        {
            get { return _downloadBlocksAllowed; }
            // Same clamp as UploadBlocks, with the range 0 to 64.
            set { _downloadBlocksAllowed = Math.Min(Math.Max(MinSimultaneousBlocks, value), MaxSimultaneousBlocks); }
        }

        /// <summary>Indicates the size of one block of data, in bytes, that is requested from the server when the
        /// file contents are downloaded.</summary>
        /// <remarks>Please see also: <see cref="UploadBlocks"/>, <see cref="UploadBlockSize"/>,
        /// <see cref="DownloadBlocks"/>.</remarks>
        public int DownloadBlockSize
        {
            get { return _downloadBlockSize; }
            // Same clamp as UploadBlockSize, with the range 4096 to 49152.
            set { _downloadBlockSize = Math.Min(Math.Max(MinsftpBlockSize, value), MaxBlockSize); }
        }

        public bool HighSpeedNetworkOptimization
        {
            get { return _useHugeBlocks; }
            set { _useHugeBlocks = value; }
        }
        bool _useHugeBlocks;

        internal bool UseSmallPackets
        {
            get { return _useSmallPackets; }
            set { _useSmallPackets = value; }
        }
        bool _useSmallPackets;

        /// <summary>Indicates whether items with unknown POSIX type should be treated as files.
        /// The default value is <b>False</b>.</summary>
        public bool TreatUnknownItemsAsFiles
        {
            get { return (flags & treatUnknownTypesAsRegularFile) != 0; }
            set { SetFlag(treatUnknownTypesAsRegularFile, value); }
        }

        /// <summary>Indicates whether a workaround for broken REALPATH implementations should be applied.
        /// The default value is <b>False</b>.</summary>
        public bool FixBrokenRealPath
        {
            get { return (flags & fixBrokenRealPath) != 0; }
            set { SetFlag(fixBrokenRealPath, value); }
        }

        /// <summary>Indicates whether POSIX rename should be used. The default value is <b>False</b>.</summary>
        public bool EnablePosixRename { get { return posixRenameWorkaround; } set { posixRenameWorkaround = value; } }
        bool posixRenameWorkaround;

        internal bool DisablePutFileZeroOffsetTruncate { get { return putFileTruncateWorkaround; } set { putFileTruncateWorkaround = value; } }
        bool putFileTruncateWorkaround;

        internal bool DisableFxpStatWorkaround { get { return noFXP_STATworkaround; } set { noFXP_STATworkaround = value; } }
        bool noFXP_STATworkaround;

        public bool DownloadInReadWriteMode
        {
            get { return downloadRW; }
            set { downloadRW = value; }
        }
        bool downloadRW;

        public string CustomCommand
        {
            get { return algorithmNameToBeUsed; }
            set { algorithmNameToBeUsed = value; }
        }
        string algorithmNameToBeUsed;

        /// <summary>Indicates whether duplicate items should be skipped. The default value is <b>False</b>.</summary>
        public bool SkipDuplicateItems { get { return skipDuplicateItems; } set { skipDuplicateItems = value; } }
        bool skipDuplicateItems;

        /// <summary>Creates a copy of this instance.</summary>
        public new SftpConfig Clone() { return (SftpConfig)this.MemberwiseClone(); }

        /// <summary>Indicates whether the connection should wait for the server-initiated banner
        /// message. The default value is <b>False</b>.</summary>
        public bool WaitForServerWelcomeMessage
        {
            get { return _waitForServerWelcomeMessage; }
            set { _waitForServerWelcomeMessage = value; }
        }
        bool _waitForServerWelcomeMessage;

        /// <summary>Indicates whether password authentication should be performed before trying other
        /// authentication methods. The default value is <b>False</b>.</summary>
        public bool PasswordAuthenticationFirst
        {
            get { return _passwordAuthenticationFirst; }
            set { _passwordAuthenticationFirst = value; }
        }
        bool _passwordAuthenticationFirst;

        internal bool PostponeChannelClose
        {
            get { return (flags & PostponeChannelCloseFlag) != 0; }
            set { SetFlag(PostponeChannelCloseFlag, value); }
        }

        internal bool EnableSignaturePadding
        {
            get { return (flags & EnableSignaturePaddingFlag) != 0; }
            set { SetFlag(EnableSignaturePaddingFlag, value); }
        }

        /// <summary>Indicates whether the acceptability of the server key should be ensured.</summary>
        public bool EnsureKeyAcceptable
        {
            get { return (flags & 0x200) != 0; }
            set { SetFlag(0x200, value); }
        }

        /// <summary>
        /// Only this method writes to flags; it sets or clears the given bit and leaves every other
        /// bit as it was.
        /// </summary>
        void SetFlag(int flag, bool value)
        {
            if (value) flags |= flag;
            else flags &= ~flag;
        }

        /// <summary>
        /// Maps the connection-level switches onto SshOptions; transfer flags such as disableV4 are
        /// not included.
        /// </summary>
        internal SshOptions GetSshOptions()
        {
            SshOptions options = 0;

            if (WaitForServerWelcomeMessage) options |= SshOptions.WaitForServerWelcomeMessage;
            if (PasswordAuthenticationFirst) options |= SshOptions.PasswordAuthenticationFirst;

            if (PostponeChannelClose) options |= SshOptions.PostponeChannelClose;
            if (EnableSignaturePadding) options |= SshOptions.EnableSignaturePadding;
            if (EnsureKeyAcceptable) options |= SshOptions.EnsureKeyAcceptable;
            return options;
        }
    }
}
