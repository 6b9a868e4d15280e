/*
 * Holds SCP connection settings on top of SecureShellConfig and turns them into an SshOptions
 * value. Two settings are plain bool fields, and three are single bits packed into _options, read
 * with a mask test and written through AssignFlagMask. GetSshOptions gathers all five into one
 * flag set, and Clone gives a shallow copy that can be changed without touching the original.
 */
using ComponentPro;

namespace ComponentPro.Net {
    public class ScpConfig : SecureShellConfig {

        #region Fields

        /// <summary>
        /// Bit set for the packed settings. Only bits 16, 32 and 512 are used here, and 0 means all
        /// three are off.
        /// </summary>
        private int _options;

        private const int PostponeChannelCloseFlag = 16;
        private const int EnableSignaturePaddingFlag = 32;
        private const int EnsureKeyAcceptableFlag = 512;

        private bool waitForServerWelcomeMessage;
        private bool passwordAuthenticationFirst;

        #endregion


        #region Overrides

        /// <summary>
        /// Because of new, this hides the base Clone, so a call through a SecureShellConfig
        /// reference runs the base method instead of this one.
        /// </summary>
        new public ScpConfig Clone() {
            return (ScpConfig)MemberwiseClone();
        }

        #endregion


        #region Properties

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
                return (_options & PostponeChannelCloseFlag) != 0;
            }
            set {
                AssignFlagMask(PostponeChannelCloseFlag, value);
            }
        }

        internal bool EnableSignaturePadding {
            get {
                return (_options & EnableSignaturePaddingFlag) != 0;
            }
            set {
                AssignFlagMask(EnableSignaturePaddingFlag, value);
            }
        }

        public bool EnsureKeyAcceptable {
            get {
                return (_options & EnsureKeyAcceptableFlag) != 0;
            }
            set {
                AssignFlagMask(EnsureKeyAcceptableFlag, value);
            }
        }

        /// <summary>
        /// Sets or clears only the given bits and leaves the others alone; for example, with
        /// _options at 48, clearing 16 leaves 32.
        /// </summary>
        private void AssignFlagMask(int mask, bool value) {
            if (value) {
                _options |= mask;
            }
            else {
                _options &= ~mask;
            }
        }

        #endregion


        #region Misc. Methods

        internal SshOptions GetSshOptions() {

            // default gives the empty flag set, so a config with every setting off yields no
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

        #endregion

    }

}
