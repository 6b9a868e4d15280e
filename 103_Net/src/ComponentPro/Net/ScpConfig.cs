/*
 * Holds SCP connection settings and turns them into an SshOptions bit set. Two settings are plain
 * booleans; three are bits packed into one integer, read by masking and changed only through
 * SetOption. ToSshOptions combines all five into the value the SSH layer takes.
 */
using ComponentPro.IO;

namespace ComponentPro.Net
{
    public class ScpConfig : SecureShellConfig
    {
        // Fields
        private const int PostponeChannelCloseFlag = 0x10;
        private const int EnableSignaturePaddingFlag = 0x20;
        private const int EnsureKeyAcceptableFlag = 0x200;
        /// <summary>
        /// Bit set behind PostponeChannelClose, EnableSignaturePadding and EnsureKeyAcceptable;
        /// each flag constant is a separate bit, so the three settings never overlap.
        /// </summary>
        private int options;
        private bool isEnabledWelcomeMessage;
        private bool passwordAuthFirst;

        // Methods
        public ScpConfig Clone()
        {
            // MemberwiseClone copies the options integer and both booleans by value, so changing a
            // flag on the clone leaves the original unchanged.
            ScpConfig config = (ScpConfig)base.MemberwiseClone();
            return config;
        }

        // Properties
        public bool WaitForServerWelcomeMessage
        {
            get
            {
                return this.isEnabledWelcomeMessage;
            }
            set
            {
                this.isEnabledWelcomeMessage = value;
            }
        }

        public bool PasswordAuthenticationFirst
        {
            get
            {
                return this.passwordAuthFirst;
            }
            set
            {
                this.passwordAuthFirst = value;
            }
        }

        internal bool PostponeChannelClose
        {
            get
            {
                return ((this.options & PostponeChannelCloseFlag) != 0);
            }
            set
            {
                this.SetOption(PostponeChannelCloseFlag, value);
            }
        }

        internal bool EnableSignaturePadding
        {
            get
            {
                return ((this.options & EnableSignaturePaddingFlag) != 0);
            }
            set
            {
                this.SetOption(EnableSignaturePaddingFlag, value);
            }
        }

        public bool EnsureKeyAcceptable
        {
            get
            {
                return ((this.options & EnsureKeyAcceptableFlag) != 0);
            }
            set
            {
                this.SetOption(EnsureKeyAcceptableFlag, value);
            }
        }

        /// <summary>
        /// Touches only the given bit and keeps all others: with options at 0x30, SetOption(0x10,
        /// false) gives 0x20, and SetOption(0x200, true) then gives 0x220.
        /// </summary>
        private void SetOption(int option, bool value)
        {
            if (value)
            {
                this.options |= option;
            }
            else
            {
                this.options &= ~option;
            }
        }

        internal SshOptions ToSshOptions()
        {
            // Starts from no options and ORs in one member for each setting that is true; if all
            // five are false the result stays 0.
            SshOptions options = 0;
            if (this.WaitForServerWelcomeMessage)
            {
                options |= SshOptions.WaitForServerWelcomeMessage;
            }
            if (this.PasswordAuthenticationFirst)
            {
                options |= SshOptions.PasswordAuthenticationFirst;
            }
            if (this.PostponeChannelClose)
            {
                options |= SshOptions.PostponeChannelClose;
            }
            if (this.EnableSignaturePadding)
            {
                options |= SshOptions.EnableSignaturePadding;
            }
            if (this.EnsureKeyAcceptable)
            {
                options |= SshOptions.EnsureKeyAcceptable;
            }
            return options;
        }
    }
}
