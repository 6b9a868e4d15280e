using System;

using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Message flags.
  /// </summary>
  [Flags()]
  public enum ImapMessageFlags {
    /// <summary>
    /// No flags.
    /// </summary>
    None = 0x0,
    /// <summary>
    /// Seen.
    /// </summary>
    Seen=0x1,
    /// <summary>
    /// Replied.
    /// </summary>
    Answered=0x2,
    /// <summary>
    /// Flagged.
    /// </summary>
    Flagged=0x4,
    /// <summary>
    /// Must delete.
    /// </summary>
    Deleted=0x8,
    /// <summary>
    /// Draft.
    /// </summary>
    Draft=0x10,
    /// <summary>
    /// New message.
    /// </summary>
    Recent=0x20,
    /// <summary>
    /// User defined (keyword.)
    /// </summary>
    Keywords = 0x1000
  }
}
