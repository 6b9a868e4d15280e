namespace ComponentPro.Net
{
    /// <summary>Client SCP protocol options.</summary>
    public class ScpConfig : SecureShellConfig
    {
        /// <summary>
        /// Bit set shared by the internal and public SSH switches; each flag below owns one bit,
        /// and SetFlag is the only writer.
        /// </summary>
        int _sshOptions;

        const int PostponeChannelCloseFlag = 0x10;
        const int EnableSignaturePaddingFlag = 0x20;
        /// <summary>
        /// Same bit values as the matching flags in SftpConfig, so both configs map onto SshOptions
        /// in the same way.
        /// </summary>
        const int EnsureKeyAcceptableFlag = 0x200;

        /// <summary>Creates a copy of this instance.</summary>
        public new ScpConfig Clone() { return (ScpConfig)this.MemberwiseClone(); }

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
            get { return (_sshOptions & PostponeChannelCloseFlag) != 0; }
            set { SetFlag(PostponeChannelCloseFlag, value); }
        }

        internal bool EnableSignaturePadding
        {
            get { return (_sshOptions & EnableSignaturePaddingFlag) != 0; }
            set { SetFlag(EnableSignaturePaddingFlag, value); }
        }

        /// <summary>Indicates whether the acceptability of the server key should be ensured.</summary>
        public bool EnsureKeyAcceptable
        {
            get { return (_sshOptions & EnsureKeyAcceptableFlag) != 0; }
            set { SetFlag(EnsureKeyAcceptableFlag, value); }
        }

        /// <summary>
        /// Sets or clears one bit and leaves every other bit as it was; for example, with flags
        /// 0x30, clearing 0x10 leaves 0x20.
        /// </summary>
        void SetFlag(int flag, bool value)
        {
            if (value)
                _sshOptions |= flag;
            else
                _sshOptions &= ~flag;
        }

        /// <summary>
        /// Turns the bool properties into SshOptions bits; a config with nothing set gives 0, which
        /// means no options.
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
