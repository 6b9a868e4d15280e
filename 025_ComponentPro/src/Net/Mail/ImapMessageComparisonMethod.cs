namespace ComponentPro.Net.Mail {
    /// <summary>
    /// Methods available to compare email messages.
    /// </summary>
    /// <remarks>
    /// When used with ImapMessageCollection.Sort() method, messages are sorted as instructed by this enumeration.
    /// </remarks>
    public enum ImapMessageComparisonMethod {
        /// <summary>
        /// Messages are compared by their index in the email folder as defined in IMAP 4 standard. First message in 
        ///         the inbox has an index of 1.
        /// </summary>
        MessageInboxIndex,
        /// <summary>
        /// Messages are compared by their origination date.
        /// </summary>
        OriginationDate,
        /// <summary>
        /// Messages are compared by the date value that the mail server has assigned.
        /// </summary>
        ReceivedDate,
        /// <summary>
        /// Messages are compared by their "From" fields.
        /// </summary>
        From,
        /// <summary>
        /// Messages are compared by their "To" fields.
        /// </summary>
        To,
        /// <summary>
        /// Messages are compared by their subjects.
        /// </summary>
        Subject,
    }
}
