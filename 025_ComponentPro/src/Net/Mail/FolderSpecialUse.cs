using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies special folder use.
  /// </summary>
  public enum FolderSpecialUse {
    /// <summary>
    /// No special use.
    /// </summary>
    None,
    /// <summary>
    /// Inbox folder.
    /// </summary>
    /// <remarks>
    /// All messages incoming to this user SHOULD be initially placed in this folder.
    /// All sub-folders SHOULD NOT be considered part of the INBOX.
    /// </remarks>
    Inbox,
    /// <summary>
    /// All folder.
    /// </summary>
    /// <remarks>
    /// A folder containing all messages..
    /// </remarks>
    All,
    /// <summary>
    /// Archive folder.
    /// </summary>
    /// <remarks>
    /// An archive is a folder in which a user stores messages that they do not want to
    /// delete, but do not want to remain in their inbox.
    /// </remarks>
    Archive,
    /// <summary>
    /// Drafts folder.
    /// </summary>
    /// <remarks>
    /// Messages that have been started but not sent SHOULD be placed
    /// in this folder.
    /// </remarks>
    Drafts,
    /// <summary>
    /// Flagged folder
    /// </summary>
    /// <remarks>
    /// A virtual folder containing all messages that are 'flagged' (or 'starred').
    /// </remarks>
    Flagged,
    /// <summary>
    /// Junk or spam folder.
    /// </summary>
    /// <remarks>
    /// Messages that are considered unsolicited bulk email ("junk mail" or "spam") SHOULD be placed in this folder.
    /// </remarks>
    Junk,
    /// <summary>
    /// Sent folder.
    /// </summary>
    /// <remarks>
    /// Messages that have been successfully submitted (i.e., sent) SHOULD be
    /// placed in this folder.
    /// </remarks>
    Sent,
    /// <summary>
    /// Trash folder.
    /// </summary>
    /// <remarks>
    /// Messages that are to be deleted SHOULD be placed in this folder.  Also
    /// known as a "Bin", "Trash" can, etc.
    /// </remarks>
    Trash,
    /// <summary>
    /// Important folder.
    /// </summary>
    /// <remarks>
    /// A virtual folder containing all messages that are deemed important to the user. What
    /// is considered important is determined by the backend mail store and/or algorithms (and may
    /// be specified by the user).
    /// </remarks>
    Important
  }

}
