/*
 * Exception type whose only constructor is internal and takes the message.
 */
using System;

namespace ComponentPro
{
    class IncorrectWriteException : Exception
    {
        private const string DefaultMessage = "Incorrect writes process";

        internal IncorrectWriteException(String message) : base(message) { }
    }
}
