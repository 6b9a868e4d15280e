using System;
using System.Runtime.Serialization;

namespace ComponentPro.Compression
{
    /// <summary>
    /// <para>The exception that is thrown when an error occurs while loading or saving a ZIP archive or loading an archive item.</para>
    /// <para>Serialization Note: When this object is serialized or deserialized, the state of its <see cref="FileInfo"/> property will be lost completely.</para>
    /// </summary>
    [Serializable]
    public class ZipException : Exception
    {
        /// <summary>
        /// This is set only by the constructors. Both public constructors pass UnknownError, so
        /// other statuses come only from internal code.
        /// </summary>
        private readonly ZipExceptionStatus _status;
        /// <summary>
        /// This is not readonly because internal code attaches the entry after construction. It
        /// stays null when no entry applies.
        /// </summary>
        private ArchiveItem _fileInfo;

        internal ZipException(string message, ZipExceptionStatus status, Exception inner) : base(message, inner)
        {
            _status = status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZipException"/> class.
        /// </summary>
        public ZipException() : this("Unclassifiable ZIP error.", ZipExceptionStatus.UnknownError, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZipException"/> class with a given error message.
        /// </summary>
        /// <param name="message">The message to display in this exception.</param>
        public ZipException(string message) : this(message, ZipExceptionStatus.UnknownError, null)
        {
        }

        /// <summary>
        /// This works like the three-argument constructor, but leaves InnerException null.
        /// </summary>
        internal ZipException(string message, ZipExceptionStatus status) : base(message)
        {
            _status = status;
        }

        /// <summary>
        /// Gets the status code for this exception.
        /// </summary>
        public ZipExceptionStatus Status
        {
            get { return _status; }
        }

        /// <summary>
        /// Gets the <see cref="ArchiveItem"/> which caused this exception, if applicable.
        /// </summary>
        public ArchiveItem FileInfo
        {
            get { return _fileInfo; }
            internal set { _fileInfo = value; }
        }

        /// <summary>
        /// Sets the <see cref="SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown. </param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination. </param>
        /// <exception cref="ArgumentNullException">info is a null reference (Nothing in Visual Basic).</exception>
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // This check runs before the base call, so nothing is added to info when it is null.
            if (info == null) throw new ArgumentNullException("info");
            base.GetObjectData(info, context);
            // The status is written under the key "status", and any reader must use that key. The
            // entry in _fileInfo is never written, so it does not survive serialization.
            info.AddValue("status", _status);
        }
    }
}
