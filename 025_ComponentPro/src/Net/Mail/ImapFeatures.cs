using System;

using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Enumerates firmware features supported by server.
  /// </summary>
  [Flags()]
  public enum ImapFeatures : long {
    /// <summary>
    /// UniqueIdPlus.
    /// RFC 4315
    /// </summary>
    UniqueIdPlus = 0x1,
    /// <summary>
    /// LiteralPlus.
    /// RFC 2088
    /// </summary>
    LiteralPlus = 0x2,
    /// <summary>
    /// Idle.
    /// RFC 2177
    /// </summary>
    Idle = 0x4,

    /// <summary>
    /// Xlist.
    /// </summary>
    Xlist = 0x8,

    /// <summary>
    /// Compression.
    /// </summary>
    Compression = 0x10,

    /// <summary>
    /// Explicit security 
    /// </summary>
    ExplicitSecurity = 0x20,

    /// <summary>
    /// All features are supported.
    /// </summary>
    All = 0x3F
  }
}
