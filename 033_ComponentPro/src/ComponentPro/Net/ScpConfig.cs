/*
 * Holds SCP connection settings and turns them into the SshOptions flags handed to the
 * secure-shell layer. Two settings live in their own bool fields. PostponeChannelClose,
 * EnableSignaturePadding and EnsureKeyAcceptable are instead packed as bits of intOptions through
 * SetBoolOption. GetSshOptions reads all five properties and ORs the matching SshOptions members
 * together, so it reflects whatever was set before the call. Clone gives a field-by-field copy
 * whose settings here can change without touching the original.
 */
using System.ComponentModel;
using System.Security.Permissions;

namespace ComponentPro.Net {
    /// <summary>
    /// ExpandableObjectConverter lets a property grid show the settings as expandable
    /// sub-properties of the owning component.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter)), EditorBrowsable(EditorBrowsableState.Advanced)]
    public class ScpConfig : SecureShellConfig {
        #region Options

        /// <summary>
        /// Bit masks for intOptions, one distinct bit each, so they combine without overlap.
        /// </summary>
        private const int WaitForServerWelcomeMessageOption = (1);
        private const int PasswordAuthenticationFirstOption = (1 << 1);
        private const int EnableWindowAdjustment = (1 << 2);
        private const int EnableSessionChannels = (1 << 3);
        private const int PostponeChannelCloseOption = (1 << 4);
        private const int EnableSignaturePaddingOption = (1 << 5);
        private const int EnableChannelRequestDescriptor = (1 << 6);

        private const int EnableSecureDebug = (1 << 7);
        private const int AlwaysRefreshDirectory = (1 << 8);
        private const int EnsureKeyAcceptableOption = (1 << 9);

        /// <summary>
        /// Packed flags start at zero, so every bit-backed property reads false, matching its
        /// DefaultValue(false).
        /// </summary>
        private int intOptions;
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
        /// Sets or clears one mask without disturbing the other bits. With intOptions at 0,
        /// EnsureKeyAcceptableOption (512) and true give 512, and a later false returns it to 0.
        /// </summary>
        private void SetBoolOption(int bit, bool value) {
            if (value) this.intOptions |= bit;
            else this.intOptions &= ~bit;
        }

        /// <summary>
        /// Built from the properties rather than the raw fields, so bit-packed and bool-backed
        /// settings are handled alike. With nothing set, the result is 0, meaning no SshOptions
        /// flags.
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

        /// <summary>
        /// MemberwiseClone copies every field, including intOptions, so later changes to the copy's
        /// settings leave the original unchanged.
        /// </summary>
        public ScpConfig Clone() {
            ScpConfig newConfig = (ScpConfig)base.MemberwiseClone();

            return newConfig;
        }
    }
}
