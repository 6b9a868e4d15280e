/*
 * Exception for reads that came up short; its internal constructors take the fixed default message
 * or a caller's message, with or without an inner exception.
 */
using System;

namespace ComponentPro
{
    class InsufficientDataException : Exception
    {
        private const string DefaultMessage = "Was unable to read sufficient bytes from the stream";

        internal InsufficientDataException() : base(DefaultMessage) { }

        internal InsufficientDataException(Exception innerException) : this(DefaultMessage, innerException) { }

        internal InsufficientDataException(String message) : base(message) { }

        internal InsufficientDataException(String message, Exception innerException) : base(message, innerException) { }
    }
}
