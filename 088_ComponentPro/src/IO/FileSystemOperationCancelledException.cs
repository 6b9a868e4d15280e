/*
 * Defines the exception for cancelled file system operations. Every constructor passes true as the
 * base flag, and two of them fix the status to OperationCancelled.
 */
namespace ComponentPro.IO
{
    /// <summary>
    /// The exception that is thrown when an operation is cancelled.
    /// </summary>
    public class FileSystemOperationCancelledException : FileSystemException
    {
        /// <summary>
        /// This is the only overload where the caller chooses the status and supplies both the
        /// entry and the progress item.
        /// </summary>
        internal FileSystemOperationCancelledException(string message, FileSystemExceptionStatus status, AbstractFileInfo entry, ProgressFileItem args)
            : base(message, status, true, entry, args)
        {
        }

        internal FileSystemOperationCancelledException(string message, ProgressFileItem args)
            : base(message, FileSystemExceptionStatus.OperationCancelled, true, null, args)
        {
        }

        internal FileSystemOperationCancelledException(string message, AbstractFileInfo entry)
            : base(message, FileSystemExceptionStatus.OperationCancelled, true, entry, null)
        {
        }
    }
}
