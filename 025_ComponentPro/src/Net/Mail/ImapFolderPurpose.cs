namespace ComponentPro.Net.Mail {
    /// <summary>
    /// Folder purpose available in email clients.
    /// </summary>
    /// <remarks>
    /// Each folder in a mail account may have one of these purposes. Folders maintained by an email mail server can help clients 
    /// find certain folders in addition to chosing default folders when there is no folder hierarchy.
    /// </remarks>
    public enum ImapFolderPurpose {
       /// <summary>
        /// Folder with no specific purpose.
        /// </summary>
        None,
        /// <summary>
        /// Folder is the default inbox.
        /// </summary>
        /// <remarks>
        /// The INBOX folder will always have this flag.
        /// </remarks>
        Inbox,
        /// <summary>
        /// Folder is the default all folder.
        /// </summary>
        /// <remarks>
        /// The server will automatically populate the folder with all the email messages that a client moves to the Archive folder 
        /// regardless of their current inbox state.This is especially useful for mail clients like Gmail, where archived emails are 
        /// not displayed in an inbox.
        /// </remarks>
        All,
        /// <summary>
        /// Folder is the default archive folder.
        /// </summary>
        Archive,
        /// <summary>
        /// Folder is the default folder to save messages currently being composed.
        /// </summary>
        Drafts,
        /// <summary>
        /// Folder is the default folder for flagged messages.
        /// </summary>
        Flagged,
        /// <summary>
        /// Folder is the default trash folder for emails classified as spam.
        /// </summary>
        Junk,
        /// <summary>
        /// Folder is the default folder for sent messages.
        /// </summary>
        Sent,
        /// <summary>
        /// Folder is the default folder for deleted messages.
        /// </summary>
        Trash,
        /// <summary>
        /// Folder is is the default folder for important messages.
        /// </summary>
        Important,
    }
}
