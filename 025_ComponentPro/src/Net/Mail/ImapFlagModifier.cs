using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies how to modify message flags.
  /// </summary>
  public enum ImapFlagModifier {
    /// <summary>
    /// Adds flags to existing message.
    /// </summary>
    Add,
    /// <summary>
    /// Removes flags from existing message.
    /// </summary>
    Remove,
    /// <summary>
    /// Replaces existing message flags.
    /// </summary>
    Replace
  }

}
