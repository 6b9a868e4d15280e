using System;

using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies the options for IMAP client.
  /// </summary>
  [Flags()]
  public enum ImapOptions {

    /// <summary>
    /// No options is applied.
    /// </summary>
    None = 0,

    /// <summary>
    /// Invalid headers of a message will not raise exception.
    /// </summary>
    IgnoreUnparsableHeaders = 0x1,

    /// <summary>
    /// Invalid signatures will not raise exception.
    /// </summary>
    IgnoreUnparsableSignatures = 0x2,

    /// <summary>
    /// Use PEEK (not changing seen status) for GetMessage.
    /// </summary>
    UsePeekForGetMessage = 0x4
  }
}
