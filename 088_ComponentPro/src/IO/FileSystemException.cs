/*
 * Carries a file-system failure together with a status code, an optional cancellation flag and the
 * source and destination items involved. The constructors chain toward two base forms, with and
 * without an inner exception, and the status defaults to UnknownError when none is given. Only the
 * internal constructors can set the cancel flag. The items can be set through a constructor or,
 * inside the assembly, through the property setters.
 */
using System;

namespace ComponentPro.IO {
    public class FileSystemException : Exception {
        private FileInfoBase source;
        private FileInfoBase destination;
        /// <summary>
        /// Set only by the internal constructors and false otherwise. Exposed through Cancel.
        /// </summary>
        private bool cancelled;
        private readonly FileSystemExceptionStatus exceptionStatus;
        public FileSystemException(string message) : base(message) {
            exceptionStatus = FileSystemExceptionStatus.UnknownError;
        }
        public FileSystemException(string message, FileSystemExceptionStatus status) : base(message) {
            exceptionStatus = status;
        }
        public FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, FileInfoBase sourceItem, FileInfoBase destinationItem) : this(message, innerException, status) {
            source = sourceItem;
            destination = destinationItem;
        }
        /// <summary>
        /// Takes the source and destination FileInfo from the progress item, or leaves both null
        /// when the item is null.
        /// </summary>
        internal FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, bool cancel, ProgressFileItem item) : this(message, innerException, status, cancel, item != null ? item.SourceFileInfo : null, item != null ? item.DestinationFileInfo : null) {
        }
        internal FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, bool cancel, FileInfoBase sourceItem, FileInfoBase destinationItem) : this(message, innerException, status, sourceItem, destinationItem) {
            cancelled = cancel;
        }
        public FileSystemException(string message, Exception innerException) : this(message, innerException, FileSystemExceptionStatus.UnknownError) {
        }
        internal FileSystemException(string message, Exception innerException, bool cancel) : this(message, innerException) {
            cancelled = cancel;
        }
        /// <summary>
        /// All constructors that take an inner exception end here, so this is where the status is
        /// fixed.
        /// </summary>
        public FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status) : base(message, innerException) {
            exceptionStatus = status;
        }
        internal FileSystemException(string message, Exception innerException, FileSystemExceptionStatus status, bool cancel) : this(message, innerException, status) {
            cancelled = cancel;
        }
        public bool Cancel {
            get {
                return cancelled;
            }
        }
        public FileSystemExceptionStatus Status {
            get {
                return exceptionStatus;
            }
        }
        public FileInfoBase SourceItem {
            get {
                return source;
            }
            // Lets code inside the assembly attach or replace the item after construction.
            internal set {
                source = value;
            }
        }
        public FileInfoBase DestinationItem {
            get {
                return destination;
            }
            internal set {
                destination = value;
            }
        }
    }
}
