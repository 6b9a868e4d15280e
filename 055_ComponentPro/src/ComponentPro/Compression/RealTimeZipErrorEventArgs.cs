#region Imports

using System;
using System.ComponentModel;

#endregion

namespace ComponentPro.Compression
{
  /// <summary>
  /// Provides information about the error that occurred during real time archiving process.
  /// This class is used in the <see cref="ComponentPro.Compression.ZipArchiver.RealTimeError" /> and 
  /// <see cref="ComponentPro.Compression.ZipArchiver.FolderRealTimeError" /> events.
  /// </summary>
  public class RealTimeZipErrorEventArgs : AsyncEventArgs
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="async">Asynchronous operation.</param>
    /// <param name="archiveItemName">Name of the archive item.</param>
    /// <param name="exception">The exception that occurred.</param>
    internal RealTimeZipErrorEventArgs(AsyncOperation async, string archiveItemName, System.Exception exception)
        : base(async)
    {
      // Neither argument is checked, so a null name or exception is stored and returned as given.
      this.archiveItemName = archiveItemName;
      this.exception = exception;
    }

    /// <summary>
    /// Obtains the name of the archive item.
    /// </summary>
    /// <value>
    /// Name of the archive item whose archiving process is in progress
    /// </value>
    public string ArchiveItemName
    {
      get
      {
        return this.archiveItemName;
      }
    }

    /// <summary>
    /// Obtains the exception that occurred during the real time archiving process.
    /// </summary>
    /// <value>
    /// The exception that occurred during the real time archiving process.
    /// </value>
    public System.Exception Exception
    {
      get
      {
        return this.exception;
      }
    }

    /// <summary>
    /// Sets or obtains a value indicating whether the real time archiving process should be canceled.
    /// </summary>
    /// <remarks>
    /// Set <see cref="Cancel" /> property to <b>true</b> if the real time archiving process should be canceled.
    /// </remarks>
    /// <value>
    /// <b>True</b> if the archiving process should be canceled, otherwise, <b>false</b>.
    /// </value>
    public bool Cancel
    {
      get
      {
        return this.cancel;
      }
      // This is the only member a handler can change; the name and exception stay fixed.
      set
      {
        this.cancel = value;
      }
    }

    /// <summary>
    /// Readonly and assigned only in the constructor, so every handler sees the same values.
    /// </summary>
    private readonly string archiveItemName;
    private readonly System.Exception exception;
    /// <summary>
    /// Starts false, so archiving goes on unless a handler sets this to true.
    /// </summary>
    private bool cancel = false;
  }
}
