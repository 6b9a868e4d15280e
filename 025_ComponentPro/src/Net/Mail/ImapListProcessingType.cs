using ComponentPro.Globalization;


using System.Collections.Generic;

namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies the processing type for List() method.
  /// </summary>
  public enum ImapListProcessingType {
  
    /// <summary>
    /// List will get messages.
    /// </summary>
    MessageList,
    /// <summary>
    /// List will set folders.
    /// </summary>
    FolderList
  }
}
