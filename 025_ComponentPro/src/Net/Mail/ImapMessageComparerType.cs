using ComponentPro.Globalization;


using System.Collections.Generic;

namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies a comparer type to use within a MessageComparer.
  /// </summary>
  public enum ImapMessageComparerType {
    /// <summary>
    /// Comparer will use MessageInboxIndex for comparison.
    /// </summary>
    MessageInboxIndex = 0,
    /// <summary>
    /// Comparer will use OriginatedDate for comparison.
    /// </summary>
		OriginationDate = 1,
    /// <summary>
    /// Comparer will use ReceivedDate for comparison.
    /// </summary>
    ReceivedDate = 2,
    /// <summary>
    /// Comparer will use From for comparison.
    /// </summary>
    From = 3,
    /// <summary>
    /// Comparer will use To for comparison.
    /// </summary>
    To = 4,
    /// <summary>
    /// Comparer will use Subject for comparison.
    /// </summary>
    Subject = 5
  }

}
