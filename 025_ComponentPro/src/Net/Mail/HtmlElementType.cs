using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies the HTML element type.
  /// </summary>
  internal enum HtmlElementType {
    /// <summary>
    /// End of input.
    /// </summary>
    End,
    /// <summary>
    /// Tag.
    /// </summary>
    Tag,
    /// <summary>
    /// Text.
    /// </summary>
    Text,
    /// <summary>
    /// Comment.
    /// </summary>
    Comment
  }

}
