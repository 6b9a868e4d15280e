using System;

namespace ComponentPro.IO
{
	/// <summary>
	/// Carries why a file operation failed, whether it was cancelled, and which source and
	/// destination items it involved.
	/// </summary>
	public class FileSystemException : Exception
	{
		private FileInfoBase sourceItem;
		private FileInfoBase destinationItem;
		private bool cancel;
		private readonly FileSystemExceptionStatus status;

		/// <summary>
		/// Constructs a new <see cref="FileSystemException"/> object prior to using it from another component.
		/// </summary>
		/// <param name="message">The message string for this exception.</param>
		public FileSystemException(string message)
			: base(message)
		{
			// Status is readonly, so every constructor chain must assign it; those without a
			// status fall back to UnknownError.
			this.status = FileSystemExceptionStatus.UnknownError;
		}

		/// <summary>
		/// Constructs a new <see cref="FileSystemException"/> object prior to using it from another component.
		/// </summary>
		/// <param name="message">The message string for this exception.</param>
		/// <param name="status">An Exception Status that best describes the cause of the exception.</param>
		public FileSystemException(string message, FileSystemExceptionStatus status)
			: base(message)
		{
			this.status = status;
		}

		/// <summary>
		/// Constructs a new <see cref="FileSystemException"/> object with its message string set to message string, 
		/// its Status set to status, and its InnerException set to innerException.
		/// </summary>
		/// <param name="message">The message string for this exception.</param>
		/// <param name="innerException">The inner exception.</param>
		/// <param name="status">A value that best describes the reason for the exception.</param>
		/// <param name="sourceItem">The file/folder that was used as the source while the exception occurred.</param>
		/// <param name="destinationItem">The file/folder that was the destination while the exception occurred.</param>
		public FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, FileInfoBase sourceItem, FileInfoBase destinationItem)
			: this(message, innerException, status)
		{
			this.sourceItem = sourceItem;
			this.destinationItem = destinationItem;
		}

		/// <summary>
		/// A null item leaves both SourceItem and DestinationItem null, meaning the exception is
		/// bound to no file or folder.
		/// </summary>
		internal FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, bool cancel, ProgressFileItem item)
			: this(message, innerException, status, cancel, item == null ? null : item.SourceFileInfo, item == null ? null : item.DestinationFileInfo)
		{
		}

		/// <summary>
		/// The chained constructor sets the message, inner exception, status and items, so only the
		/// cancel flag remains here.
		/// </summary>
		internal FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, bool cancel, FileInfoBase sourceItem, FileInfoBase destinationItem)
			: this(message, innerException, status, sourceItem, destinationItem)
		{
			this.cancel = cancel;
		}

		public FileSystemException(string message, Exception innerException)
			: this(message, innerException, FileSystemExceptionStatus.UnknownError)
		{
		}

		/// <summary>
		/// Status becomes UnknownError through the chain; cancel is false unless passed in.
		/// </summary>
		internal FileSystemException(string message, Exception innerException, bool cancel)
			: this(message, innerException)
		{
			this.cancel = cancel;
		}

		/// <summary>
		/// All chains that take an inner exception end here, so this is where their status is
		/// stored.
		/// </summary>
		public FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status)
			: base(message, innerException)
		{
			this.status = status;
		}

		internal FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, bool cancel)
			: this(message, innerException, status)
		{
			this.cancel = cancel;
		}

		/// <summary>
		/// Gets a value that indicates whether the operation being executed has been cancelled.
		/// </summary>
		public bool Cancel
		{
			get { return cancel; }
		}

		/// <summary>
		/// Gets a <see cref="FileSystemExceptionStatus"/> that best describes the reason for the exception.
		/// </summary>
		public FileSystemExceptionStatus Status
		{
			get { return status; }
		}

		/// <summary>
		/// Gets the file or folder that was used as the source while the exception occurred.
		/// Null means the exception is not bound to any file or folder.
		/// </summary>
		public FileInfoBase SourceItem
		{
			get { return sourceItem; }
			// The internal setters let the component attach items after construction, while status
			// stays fixed.
			internal set { sourceItem = value; }
		}

		/// <summary>
		/// Gets the file or folder that was the destination while the exception occurred.
		/// Null means the exception is not bound to any file or folder.
		/// </summary>
		public FileInfoBase DestinationItem
		{
			get { return destinationItem; }
			internal set { destinationItem = value; }
		}
	}
}
