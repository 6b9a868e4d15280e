using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies a message transfer state.
  /// </summary>
  public enum ImapTransferState
  {
    /// <summary>
    /// No transfer.
    /// </summary>
    None,
    /// <summary>
    /// Transfer is in downloading state.
    /// </summary>
    Downloading,
    /// <summary>
    /// Transfer is in uploading state.
    /// </summary>
    Uploading
  }
}
