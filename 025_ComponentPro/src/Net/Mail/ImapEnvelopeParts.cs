using System;

using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Envelope headers.
  /// </summary>
  [Flags()]
  public enum ImapEnvelopeParts {
    
    /// <summary>
    /// Index. 
    /// </summary>
    MessageInboxIndex = 0x1,
    /// <summary>
    /// Unique id.
    /// </summary>
    UniqueId         = 0x2,
    /// <summary>
    /// Size.
    /// </summary>
    Size             = 0x4,
    /// <summary>
    /// Flags.
    /// </summary>
    Flags            = 0x8,
    /// <summary>
    /// Received date.
    /// </summary>
    ReceivedDate     = 0x10,
    /// <summary>
    /// Fast.
    /// </summary>
    Fast             = MessageInboxIndex | UniqueId | Size | Flags | ReceivedDate,

    /// <summary>
    /// Envelope.
    /// </summary>
    Envelope         = Fast | 0x100,
    /// <summary>
    /// FullHeaders.
    /// </summary>
    FullHeaders      = Fast | Envelope | 0x200,
    /// <summary>
    /// Message body.
    /// </summary>
    Body             = 0x400,

    /// <summary>
    /// Message structure.
    /// </summary>
    MessageStructure = 0x800,

    /// <summary>
    /// AttachmentInfo.
    /// </summary>
    [Obsolete("ImapEnvelopeParts.AttachmentInfo is deprecated. Please use ImapEnvelopeParts.MessageStructure instead.")]
    AttachmentInfo = MessageStructure
    
  }

}
