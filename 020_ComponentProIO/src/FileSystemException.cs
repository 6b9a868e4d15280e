using System;
using System.Runtime.Serialization;
using System.Security;

namespace ComponentPro.IO
{
    /// <summary>
    /// The exception that is thrown when a file system component fails to perform certain action.
    /// </summary>
    /// <remarks>
    /// There are many reasons that an exception might be thrown. You can check the list of valid
    /// reasons in <see cref="FileSystemExceptionStatus"/>. If error explanation is <see cref="FileSystemExceptionStatus.UnknownError"/>,
    /// it means it is not possible to determine the reason. So actually, it is not enough to check the reason to decide
    /// cause of the exception. The only certain thing is that there is something wrong, maybe you should check the exception message and 
    /// other class properties.
    /// </remarks>
    /// <seealso cref="FileSystemExceptionStatus"/>
    [Serializable]
    public class FileSystemException : Exception
    {
        private FileInfoBase source;
        private FileInfoBase destination;
        /// <summary>
        /// Defaults to UnknownError when no constructor sets a status.
        /// </summary>
        private readonly FileSystemExceptionStatus status = FileSystemExceptionStatus.UnknownError;
        private bool cancel = false;

        /// <summary>
        /// Constructs the exception.
        /// </summary>
        /// <param name="message">Text to be delivered with exception.</param>
        public FileSystemException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructs the exception.
        /// </summary>
        /// <param name="message">Text to be delivered with exception.</param>
        /// <param name="status"><see cref="FileSystemExceptionStatus"/> that specifies the cause of the exception.</param>
        public FileSystemException(string message, FileSystemExceptionStatus status) : base(message)
        {
            this.status = status;
        }

        public FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status,
                   FileInfoBase sourceItem, FileInfoBase destinationItem) : this(message, innerException, status)
        {
            source = sourceItem;
            destination = destinationItem;
        }

        /// <summary>
        /// Source and destination come from the progress item; a null item leaves both null.
        /// </summary>
        internal FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, bool cancel, ProgressFileItem progressItem) : 
            this(message, innerException, status, cancel, progressItem != null ? progressItem.SourceFileInfo : null, progressItem != null ? progressItem.DestinationFileInfo : null)
        {
        }

        internal FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, bool cancel, FileInfoBase sourceFileInfo, FileInfoBase destinationFileInfo) :
            this(message, innerException, status, sourceFileInfo, destinationFileInfo)
        {
            this.cancel = cancel;
        }

        /// <summary>
        /// Constructs the exception.
        /// </summary>
        /// <param name="message">Text to be delivered with exception.</param>
        /// <param name="innerException">Underlying exception to be wrapped.</param>
        public FileSystemException(string message, Exception innerException)
            : this(message, innerException, FileSystemExceptionStatus.UnknownError)
        {
        }

        internal FileSystemException(string message, Exception innerException, bool cancel) : 
            this(message, innerException)
        {
            this.cancel = cancel;
        }
        /// <summary>
        /// Constructs the exception.
        /// </summary>
        /// <param name="message">Text to be delivered with exception.</param>
        /// <param name="innerException">Underlying exception to be wrapped.</param>
        /// <param name="status"><see cref="FileSystemExceptionStatus"/> that specifies the cause of the exception.</param>
        public FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status)
            : base(message, innerException)
        {
            this.status = status;
        }

        internal FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, bool cancel) :
            this(message, innerException, status)
        {
            this.cancel = cancel;
        }

        /// <summary>
        /// Constructs the exception.
        /// </summary>
        protected FileSystemException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            
            // Only the status is restored; the source, destination and cancel values are not
            // serialized and come back with their defaults.
            status = (FileSystemExceptionStatus) info.GetValue("status", typeof (FileSystemExceptionStatus));
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            base.GetObjectData(info, context);

            // The key "status" has to match the one read by the serialization constructor.
            info.AddValue("status", status);
        }

        /// <summary>
        /// Gets value indicating whether the transfer session that caused the exception was cancelled during the exception.
        /// </summary>
        public bool Cancel
        {
            get { return cancel; }
        }

        /// <summary>
        /// Gets <see cref="FileSystemExceptionStatus"/> that specifies the cause of the exception or <see cref="FileSystemExceptionStatus.UnknownError"/>
        /// if not specified earlier.
        /// </summary>
        public FileSystemExceptionStatus Status
        {
            get { return status; }
        }

        public FileInfoBase SourceItem
        {
            get { return source; }
            internal set { source = value; }
        }

        public FileInfoBase DestinationItem
        {
            get { return destination; }
            internal set { destination = value; }
        }
    }
}
