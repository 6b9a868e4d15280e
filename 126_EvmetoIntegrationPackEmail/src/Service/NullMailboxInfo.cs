namespace Evmeto.IntegrationPack.Email.Service
{
    /// <summary>
    /// Dummy MailboxInfo class to avoid returning a NULL. __POP3__, which doesn't support this functionality 
    /// (it can't create folders for example), needs a MailboxInfo subclass that just returns a NULL 
    /// value for each of its query values.
    /// </summary>
    /// <seealso cref="Evmeto.IntegrationPack.Email.Service.IMailboxInfo" />
    public class NullMailboxInfo : IMailboxInfo
    {
        /// <summary>
        /// Private constructor - this is shared and doesn't have any properties set
        /// </summary>
        private NullMailboxInfo() { }
        /// <summary>
        /// The standard but immutable (read-only) instance
        /// </summary>
        public static readonly IMailboxInfo Instance;

        /// <summary>
        /// Initializes static members of the <see cref="NullMailboxInfo"/> class.
        /// </summary>
        static NullMailboxInfo()
        {
            // There is a single shared instance. It has no state, so every query returns null,
            // zero or default.
            Instance = new NullMailboxInfo();
        }

        /// <inheritdoc />
        public string MailboxName => null;

        /// <inheritdoc />
        public ulong MailboxSize => 0;

        /// <inheritdoc />
        public int MessageCount => 0;

        /// <inheritdoc />
        public int UnreadMessageCount => 0;

        /// <inheritdoc />
        public T GetPropertyValue<T>(string propertyName)
        {
            // This returns default for every name, even ones MailboxInfo would reject.
            return default(T);
        }

        /// <inheritdoc />
        public object this[string propertyName] => null;
    }
}
