namespace ComponentPro.Net {
    /// <summary>
    /// Specifies a valid email address validation stage.
    /// </summary>
    public enum ValidationLevel {
        /// <summary>Success. The validation process finished successfully.</summary>
        Success = 0,

        /// <summary>The validation process was cancelled.</summary>
        Cancelled = 1,

        /// <summary>
        /// Verifies that an email address syntax is valid and that the domain is black-listed or white-listed.
        /// </summary>
        Syntax = 2,

        /// <summary>
        /// Verifies that an email address syntax is valid and that the domain is black-listed or white-listed,
        /// and whether or the atom (user name) is black-listed or white-listed.
        /// </summary>
        Lists = 3,

        /// <summary>
        /// If the Syntax stage is completed successfully, the mail component will query DNS and retrieve a list
        /// of mail servers for the domain name part of the specified email address.
        /// </summary>
        MailExchangeRecords = 4,

        /// <summary>
        /// When the MailExchangeRecords stage is completed successfully, the mail component will attempt to
        /// connect to an email server in order to communicate with it.
        /// </summary>
        SmtpConnection = 5,

        /// <summary>When the SmtpConnection stage is successfully completed, the mail component will communicate with the SMTP server and retrieves a final response confirming that the specified email address can or cannot receive emails.</summary>
        Mailbox = 6,

        /// <summary>A validation stage that is skipped as per current settings indicators.</summary>
        Skipped = 7
    }
}
