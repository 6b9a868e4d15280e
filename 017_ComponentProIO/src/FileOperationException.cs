using System;
using System.Runtime.Serialization;
using System.Security;

namespace ComponentPro.IO
{
    /// <summary>
    /// Represents errors that occur during file operations.
    /// </summary>
    [Serializable]
    public class FileOperationException : Exception {
        /// <summary>
        /// Not readonly because the internal Cancel setter assigns it after construction.
        /// </summary>
        bool _cancel;
        readonly FileOperationExceptionStatus _status;


        /// <summary>
        /// Initializes a new instance of the <see cref="FileOperationException" /> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FileOperationException(string message) : base(message) {
            // Without an explicit status, the exception reports UnknownError.
            _status = FileOperationExceptionStatus.UnknownError;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="FileOperationException" /> class with a specified error message and status.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception</param>
        /// <param name="status">The status of the file operation.</param>
        public FileOperationException(string message, FileOperationExceptionStatus status) : base(message) {
            _status = status;
        }


        /// <summary>
        /// Chains to the public constructor first, so Cancel is set only after the message and
        /// status are stored.
        /// </summary>
        internal FileOperationException(string message, FileOperationExceptionStatus status, bool cancel) : this(message, status) {
            Cancel = cancel;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="FileOperationException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        public FileOperationException(string message, Exception innerException) : this(message, innerException, FileOperationExceptionStatus.UnknownError) {
        }


        internal FileOperationException(string message, Exception innerException, bool cancel) : this(message, innerException) {
            Cancel = cancel;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="FileOperationException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        /// <param name="status">The status of the file operation.</param>
        public FileOperationException(string message, Exception innerException, FileOperationExceptionStatus status) : base(message, innerException) {
            _status = status;
        }


        internal FileOperationException(string message, Exception innerException, FileOperationExceptionStatus status, bool cancel) : this(message, innerException, status) {
            Cancel = cancel;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="FileOperationException" /> class with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected FileOperationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            if (info == null) {
                throw new ArgumentNullException("info");
            }

            // The key "status" must match the one written in GetObjectData, or reading it back
            // throws.
            _status = (FileOperationExceptionStatus)info.GetValue("status", typeof(FileOperationExceptionStatus));
        }


        /// <summary>
        /// Sets the <see cref="SerializationInfo" /> object with the exception data and the status of the file operation.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) {
                throw new ArgumentNullException("info");
            }

            // The base call writes the message and inner exception before the status is appended.
            base.GetObjectData(info, context);

            // Stored as the enum value so the serialization constructor can cast it back directly.
            info.AddValue("status", _status);
        }


        /// <summary>
        /// Gets a value that indicates whether the operation was canceled.
        /// </summary>
        public bool Cancel {
            // Stays false unless an internal constructor or other library code sets it.
            get { return _cancel; }
            internal set { _cancel = value; }
        }


        /// <summary>
        /// Gets the status of the file operation.
        /// </summary>
        public FileOperationExceptionStatus Status {
            get { return _status; }
        }
    }
}
