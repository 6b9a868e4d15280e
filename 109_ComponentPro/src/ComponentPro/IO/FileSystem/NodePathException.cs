namespace ComponentPro.IO.FileSystem
{
    using System;

    /// <summary>
    /// NodePath
    /// </summary>
    public class NodePathException : FileSystemException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodePathException"/> class.
        /// </summary>
        public NodePathException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodePathException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public NodePathException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodePathException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public NodePathException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
