/*
 * Holds SFTP session settings on top of SecureShellConfig: transfer pipelining sizes, path and
 * protocol workarounds, and the SSH options shared with the SCP settings. Most booleans are bits
 * in _options, set and cleared through AssignFlagMask. Some of these bits are stored inverted, so
 * a zero bit means the setting is on. The four block properties clamp their input into fixed
 * ranges. GetSshOptions folds five of the settings into an SshOptions value, and Clone makes a
 * shallow copy.
 */
using System;
using ComponentPro;

namespace ComponentPro.Net {

    public class SftpConfig : SecureShellConfig {

        #region Fields

        /// <summary>
        /// Upper bound for UploadBlocks and DownloadBlocks; the lower bound is 0.
        /// </summary>
        private const int MaxBlocks = 64;
        /// <summary>
        /// 0xC000 is 49152 bytes, the largest block size the setters accept. MinBufferSize, 4096,
        /// is the smallest.
        /// </summary>
        private const int PipelineBufferSize = 0xC000;
        private const int MinBufferSize = 0x1000;

        /// <summary>
        /// The defaults are 8 upload blocks and 16 download blocks, both of 0x7000 (28672) bytes,
        /// which lies inside the clamp range.
        /// </summary>
        private const int UploadBlocksDefaultValue = 8;
        private const int UploadBlockSizeDefaultValue = 0x7000;
        private const int DownloadBlocksDefaultValue = 16;
        private const int DownloadBlockSizeDefaultValue = 0x7000;

        private bool highSpeedNetworkOptimization;
        private bool useSmallPackets;

        /// <summary>
        /// These initializers bypass the setters, so they rely on the defaults already being in
        /// range.
        /// </summary>
        private int uploadBlocks = UploadBlocksDefaultValue;
        private int uploadBlockSize = UploadBlockSizeDefaultValue;
        private int downloadBlocks = DownloadBlocksDefaultValue;
        private int downloadBlockSize = DownloadBlockSizeDefaultValue;

        private bool enablePosixRename;
        private bool disablePutFileZeroOffsetTruncate;
        private bool disableFxpStatWorkaround;
        private bool downloadInReadWriteMode;
        private string customCommand;
        private bool skipDuplicateItems;

        /// <summary>
        /// Bit set indexed by OptionFlag. A fresh instance starts at 0, so EnableSftp4,
        /// FixWsRealPath and EnableSimultaneousTransferBlocks read true and every other flag reads
        /// false.
        /// </summary>
        private int _options;

        /// <summary>
        /// Bit values for _options. Names starting with Disable are negative bits, exposed through
        /// properties that invert them. PostponeChannelClose, EnableSignaturePadding and
        /// EnsureKeyAcceptable use the same values as the SCP settings.
        /// </summary>
        private static class OptionFlag {
            public const int DisableSftp4 = 1;
            public const int DisableSimultaneousTransferBlocks = 2;
            public const int TreatUnknownItemsAsFiles = 4;
            public const int FixBrokenRealPath = 8;
            public const int PostponeChannelClose = 16;
            public const int EnableSignaturePadding = 32;
            public const int DisableFixWsRealPath = 64;
            public const int LogChecksums = 128;
            public const int RevertSymlinkArguments = 256;
            public const int EnsureKeyAcceptable = 512;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Inverted: the stored bit means disabled, so setting true clears bit 1 and the getter
        /// tests for zero.
        /// </summary>
        public bool EnableSftp4 {
            get {
                return (_options & OptionFlag.DisableSftp4) == 0;
            }
            set {
                AssignFlagMask(OptionFlag.DisableSftp4, !value);
            }
        }

        public bool RevertSymlinkArguments {
            get {
                return (_options & OptionFlag.RevertSymlinkArguments) != 0;
            }
            set {
                AssignFlagMask(OptionFlag.RevertSymlinkArguments, value);
            }
        }

        /// <summary>
        /// Inverted like EnableSftp4, using bit 64.
        /// </summary>
        public bool FixWsRealPath {
            get {
                return (_options & OptionFlag.DisableFixWsRealPath) == 0;
            }
            set {
                AssignFlagMask(OptionFlag.DisableFixWsRealPath, !value);
            }
        }

        public bool LogChecksums {
            get {
                return (_options & OptionFlag.LogChecksums) != 0;
            }
            set {
                AssignFlagMask(OptionFlag.LogChecksums, value);
            }
        }

        /// <summary>
        /// Inverted like EnableSftp4, using bit 2.
        /// </summary>
        public bool EnableSimultaneousTransferBlocks {
            get {
                return (_options & OptionFlag.DisableSimultaneousTransferBlocks) == 0;
            }
            set {
                AssignFlagMask(OptionFlag.DisableSimultaneousTransferBlocks, !value);
            }
        }

        public int UploadBlocks {
            get {
                return uploadBlocks;
            }
            set {
                // Clamps into 0..64, so -5 becomes 0 and 200 becomes 64.
                uploadBlocks = Math.Min(Math.Max(0, value), MaxBlocks);
            }
        }

        public int UploadBlockSize {
            get {
                return uploadBlockSize;
            }
            set {
                // Clamps into 4096..49152, so 100 becomes 4096 and 100000 becomes 49152.
                uploadBlockSize = Math.Min(Math.Max(MinBufferSize, value), PipelineBufferSize);
            }
        }

        public int DownloadBlocks {
            get {
                return downloadBlocks;
            }
            set {
                // Same 0..64 clamp as UploadBlocks.
                downloadBlocks = Math.Min(Math.Max(0, value), MaxBlocks);
            }
        }

        public int DownloadBlockSize {
            get {
                return downloadBlockSize;
            }
            set {
                // Same 4096..49152 clamp as UploadBlockSize.
                downloadBlockSize = Math.Min(Math.Max(MinBufferSize, value), PipelineBufferSize);
            }
        }

        public bool HighSpeedNetworkOptimization {
            get {
                return highSpeedNetworkOptimization;
            }
            set {
                if (highSpeedNetworkOptimization != value) {
                    highSpeedNetworkOptimization = value;
                }
            }
        }

        internal bool UseSmallPackets {
            get {
                return useSmallPackets;
            }
            set {
                if (useSmallPackets != value) {
                    useSmallPackets = value;
                }
            }
        }

        public bool TreatUnknownItemsAsFiles {
            get {
                return (_options & OptionFlag.TreatUnknownItemsAsFiles) != 0;
            }
            set {
                AssignFlagMask(OptionFlag.TreatUnknownItemsAsFiles, value);
            }
        }

        public bool FixBrokenRealPath {
            get {
                return (_options & OptionFlag.FixBrokenRealPath) != 0;
            }
            set {
                AssignFlagMask(OptionFlag.FixBrokenRealPath, value);
            }
        }

        public bool EnablePosixRename {
            get {
                return enablePosixRename;
            }
            set {
                enablePosixRename = value;
            }
        }

        internal bool DisablePutFileZeroOffsetTruncate {
            get {
                return disablePutFileZeroOffsetTruncate;
            }
            set {
                disablePutFileZeroOffsetTruncate = value;
            }
        }

        internal bool DisableFxpStatWorkaround {
            get {
                return disableFxpStatWorkaround;
            }
            set {
                disableFxpStatWorkaround = value;
            }
        }

        public bool DownloadInReadWriteMode {
            get {
                return downloadInReadWriteMode;
            }
            set {
                downloadInReadWriteMode = value;
            }
        }

        public string CustomCommand {
            get {
                return customCommand;
            }
            set {
                customCommand = value;
            }
        }

        public bool SkipDuplicateItems {
            get {
                return skipDuplicateItems;
            }
            set {
                skipDuplicateItems = value;
            }
        }


        #endregion


        #region ICloneable Members

        /// <summary>
        /// Shallow copy. The new modifier hides the base Clone, so only calls through an SftpConfig
        /// reference reach this one. The copied CustomCommand string is shared, and since strings
        /// are immutable, neither copy can alter it for the other.
        /// </summary>
        new public SftpConfig Clone() {
            return (SftpConfig)MemberwiseClone();
        }

        #endregion

        #region Ssh 1 Properties

        /// <summary>
        /// Kept as plain fields outside _options; GetSshOptions reads them.
        /// </summary>
        private bool waitForServerWelcomeMessage;
        private bool passwordAuthenticationFirst;

        public bool WaitForServerWelcomeMessage {
            get {
                return waitForServerWelcomeMessage;
            }
            set {
                waitForServerWelcomeMessage = value;
            }
        }

        public bool PasswordAuthenticationFirst {
            get {
                return passwordAuthenticationFirst;
            }
            set {
                passwordAuthenticationFirst = value;
            }
        }

        internal bool PostponeChannelClose {
            get {
                return (_options & OptionFlag.PostponeChannelClose) != 0;
            }
            set {
                AssignFlagMask(OptionFlag.PostponeChannelClose, value);
            }
        }

        internal bool EnableSignaturePadding {
            get {
                return (_options & OptionFlag.EnableSignaturePadding) != 0;
            }
            set {
                AssignFlagMask(OptionFlag.EnableSignaturePadding, value);
            }
        }

        public bool EnsureKeyAcceptable {
            get {
                return (_options & OptionFlag.EnsureKeyAcceptable) != 0;
            }
            set {
                AssignFlagMask(OptionFlag.EnsureKeyAcceptable, value);
            }
        }

        #endregion

        /// <summary>
        /// Sets or clears only the given bits; for example, with _options at 3, AssignFlagMask(1,
        /// false) leaves 2.
        /// </summary>
        private void AssignFlagMask(int mask, bool value) {
            if (value) {
                _options |= mask;
            }
            else {
                _options &= ~mask;
            }
        }

        /// <summary>
        /// Maps the two plain fields and three _options bits to SshOptions. The other SFTP flags
        /// are not part of the result.
        /// </summary>
        internal SshOptions GetSshOptions() {

            // default is the empty flag set, so with all five settings off the result has no
            // options.
            SshOptions sshOptions = default(SshOptions);

            if (WaitForServerWelcomeMessage) {
                sshOptions |= SshOptions.WaitForServerWelcomeMessage;
            }
            if (PasswordAuthenticationFirst) {
                sshOptions |= SshOptions.PasswordAuthenticationFirst;
            }
            if (PostponeChannelClose) {
                sshOptions |= SshOptions.PostponeChannelClose;
            }
            if (EnableSignaturePadding) {
                sshOptions |= SshOptions.EnableSignaturePadding;
            }
            if (EnsureKeyAcceptable) {
                sshOptions |= SshOptions.EnsureKeyAcceptable;
            }

            return sshOptions;
        }
    }
}
