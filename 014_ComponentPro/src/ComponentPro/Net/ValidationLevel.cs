namespace ComponentPro.Net
{
    /// <summary>
    /// Contains the list of validation levels.
    /// </summary>
    public enum ValidationLevel : int
    {
        /// <summary>
        /// Validation hasn't been started or successfully finished.
        /// </summary>
        Success = 0,
        /// <summary>
        /// Validation has been stopped before validation finish.
        /// </summary>
        Cancelled = 0x01,
        /// <summary>
        /// The email address syntax validation level.
        /// </summary>
        Syntax = 0x02,
        /// <summary>
        /// The white list and black list validation level.
        /// </summary>
        Lists = 0x03,
        /// <summary>
        /// The mail exchange record validation level.
        /// </summary>
        MailExchangeRecords = 0x04,
        /// <summary>
        /// The SMTP connection validation level.
        /// </summary>
        SmtpConnection = 0x05,
        /// <summary>
        /// The mailbox validation level.
        /// </summary>
        Mailbox = 0x06,
        /// <summary>
        /// The validation level is skipped.
        /// </summary>
        Skipped = 0x07,
    }
}
