using System;

namespace ComponentPro.IO.FileSystem
{
    /// <summary>
    /// <para>The generic exception that is thrown if a regular virtual file system error occurs.</para>
    /// </summary>
    public class FileSystemException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="FileSystemException"/> class with default properties.</summary>
        public FileSystemException()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="FileSystemException"/> class with a specified error message.</summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public FileSystemException(string message)
            : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="FileSystemException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.</summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public FileSystemException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
