using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Imap response code.
  /// </summary>
  public enum ImapResponseCode {
    /// <summary>
    /// Unknown.
    /// </summary>
    Unknown = -1,
    /// <summary>
    /// OK.
    /// </summary>
    Ok,
    /// <summary>
    /// Continuation request.
    /// </summary>
    ContinuationRequest,
    /// <summary>
    /// Unsolicited.
    /// </summary>
    Unsolicited,
    /// <summary>
    /// No.
    /// </summary>
    No,
    /// <summary>
    /// Bad.
    /// </summary>
    Bad
  }
}
