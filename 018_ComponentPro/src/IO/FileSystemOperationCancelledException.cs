/*
 * Exception for a cancelled operation; all three internal constructors pass true as the third base
 * argument, and two of them fix the status to OperationCancelled while the first lets the caller
 * choose it.
 */
namespace ComponentPro.IO
{
    /// <summary>
    /// Represents the error that occurs when an operation is cancelled.
    /// </summary>
    public class FileSystemOperationCancelledException : FileSystemException
    {
        internal FileSystemOperationCancelledException(string message, FileSystemExceptionStatus status, AbstractFileInfo fileInfo, ProgressFileItem progressItem)
            : base(message, status, true, fileInfo, progressItem) { }

        internal FileSystemOperationCancelledException(string message, ProgressFileItem progressItem) :
            base(message, FileSystemExceptionStatus.OperationCancelled, true, null, progressItem) { }

        internal FileSystemOperationCancelledException(string message, AbstractFileInfo fileInfo) :
            base(message, FileSystemExceptionStatus.OperationCancelled, true, fileInfo, null) { }
    }
}
