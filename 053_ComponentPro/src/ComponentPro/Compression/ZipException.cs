using System;
using System.IO;

namespace ComponentPro.Compression
{
    /// <summary>
    /// Used by the <see cref="T:ComponentPro.Compression.Archive"/> component to indicate ZIP format exceptions.
    /// </summary>
    [Serializable]
    public class ZipException : Exception
    {
        //-------------------------------------------------------

        internal ZipException(string message, ZipExceptionStatus statusCode, Exception innerException)
            : base(message, innerException)
        {
            // The status is readonly and is set only in constructors. The public constructors
            // always pass UnknownError.
            _statusCode = statusCode;
        }

        //-------------------------------------------------------

        /// <summary>
        /// Creates a new instance of the ZipException class.
        /// </summary>
        public ZipException()
            : this("Unclassifiable ZIP error.", ZipExceptionStatus.UnknownError, null)
        {
            // Do nothing
        }

        /// <summary>
        /// Creates a new instance of the ZipException class with the specified message.
        /// </summary>
        /// <param name="message">
        ///   The message that describes the error.
        /// </param>
        public ZipException(string message)
            : this(message, ZipExceptionStatus.UnknownError, null)
        {
            // Do nothing
        }
        /// <summary>
        /// This overload leaves InnerException null.
        /// </summary>
        internal ZipException(string message, ZipExceptionStatus statusCode)
            : base(message)
        {
            _statusCode = statusCode;
        }
        //-------------------------------------------------------

        readonly ZipExceptionStatus _statusCode;

        /// <summary>
        /// Gets the status code of this exception.
        /// </summary>
        public ZipExceptionStatus Status { get { return _statusCode; } }

        /// <summary>
        /// This stays null unless internal code assigns it after construction.
        /// </summary>
        ArchiveItem _fileInfo;
        /// <summary>
        /// Gets the file information in which the exception occurred.
        /// </summary>
        public ArchiveItem FileInfo { get { return _fileInfo; } internal set { _fileInfo = value; } }


        /// <summary>
        /// When overridden in a derived class, sets the SerializationInfo with information about the exception.
        /// </summary>
        /// <param name="info">
        /// The SerializationInfo that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The StreamingContext that contains contextual information about the source or destination.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// The info parameter is a null reference.
        /// </exception>
        [System.Security.SecurityCritical]
        override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // This check throws the ArgumentNullException documented above, naming "info", before
            // the base class is reached.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The base call writes the message, inner exception and stack trace before the status
            // is added.
            base.GetObjectData(info, context);
            // Only the status is added under the key "status"; FileInfo is not written, so the
            // archive entry is not part of the serialized data.
            info.AddValue("status", _statusCode);
        }
    }

}
