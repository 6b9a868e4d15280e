using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies the message kind.
  /// </summary>
  public enum ImapMessagePartKind {

    /// <summary>
    /// Text (or html) of the message.
    /// </summary>
    Text,
    /// <summary>
    /// Linked resource of the message. Such resource are usually embedded into the message's html 
    /// using cid: protocol.
    /// </summary>
    LinkedResource,
    /// <summary>
    /// Atached data (may be ordinary file, other msg, etc.) 
    /// </summary>
    Attachment
  }

}
