namespace ComponentPro.IO.FileSystem
{
    using System;

    /// <summary>
    /// The exception that is thrown when a file system operation fails.
    /// </summary>
    public class FileSystemException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemException"/> class.
        /// </summary>
        public FileSystemException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public FileSystemException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public FileSystemException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
