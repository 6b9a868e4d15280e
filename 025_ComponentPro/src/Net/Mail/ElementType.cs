using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies the RTF element type.
  /// </summary>
  internal enum ElementType {
    /// <summary>
    /// Group (part of document that is enclosed in brackets).
    /// </summary>
    Group,
    /// <summary>
    /// Control (usefull information, started with backslash).
    /// </summary>
    Control,
    /// <summary>
    /// Text.
    /// </summary>
    Text,
    /// <summary>
    /// Escaped character.
    /// </summary>
    Escaped,
    /// <summary>
    /// Encoded (encoded using custom charset) text.
    /// </summary>
    Encoded       
  }

}
