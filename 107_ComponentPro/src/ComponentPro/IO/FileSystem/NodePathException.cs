namespace ComponentPro.IO.FileSystem
{
    using System;

    /// <summary>
    ///     Represents errors that occur when working with URL File System paths.
    /// </summary>
    public class NodePathException : FileSystemException
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="NodePathException" /> type.
        /// </summary>
        public NodePathException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="NodePathException" /> type with the specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public NodePathException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="NodePathException" /> type with the specified error message and inner
        ///     exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public NodePathException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
