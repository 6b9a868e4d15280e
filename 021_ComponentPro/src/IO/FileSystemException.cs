namespace ComponentPro.IO
{
    /// <summary>
    /// Represents error occured during a file system operation because the operation
    /// is not supported by the provider.
    /// </summary>
    public class FileSystemNotSupportedException : FileSystemException
    {
        internal FileSystemNotSupportedException(string operation)
            : base(string.Format("The '{0}' operation is not supported.", operation), FileSystemExceptionStatus.NotSupported)
        {
        }

        internal FileSystemNotSupportedException(string operation, string message)
            : base(operation == null ? message : string.Format("The '{0}' operation is not supported.", operation) + " " + message, FileSystemExceptionStatus.NotSupported)
        {
        }

        internal FileSystemNotSupportedException(string operation, ProgressFileItem fileItem)
            : base(string.Format("The '{0}' operation is not supported.", operation), null, FileSystemExceptionStatus.NotSupported, false, fileItem)
        {
        }

        internal FileSystemNotSupportedException(string operation, FileInfoBase file)
            : base(string.Format("The '{0}' operation is not supported.", operation), null, FileSystemExceptionStatus.NotSupported, file, null)
        {
        }
    }

    /// <summary>
    /// Represents error occured during the file transfer operation if the operation is cancelled.
    /// </summary>
    public class FileSystemOperationCanceledException : FileSystemException
    {
        /// <summary>
        /// Lets the caller choose the status; the other constructors fix it to OperationCanceled.
        /// </summary>
        internal FileSystemOperationCanceledException(string message, FileSystemExceptionStatus status, FileInfoBase file)
            : base(message, null, status, true, file, null)
        {
        }

        internal FileSystemOperationCanceledException(string message, ProgressFileItem fileItem)
            : base(message, null, FileSystemExceptionStatus.OperationCanceled, true, fileItem == null ? null : fileItem.SourceFileInfo, fileItem == null ? null : fileItem.DestinationFileInfo)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemOperationCanceledException"/> class.
        /// </summary>
        /// <param name="message">The message string of the exception.</param>
        /// <param name="file">The source file whose operation is failed.</param>
        public FileSystemOperationCanceledException(string message, FileInfoBase file)
            : base(message, null, FileSystemExceptionStatus.OperationCanceled, true, file, null)
        {
        }
    }
}
