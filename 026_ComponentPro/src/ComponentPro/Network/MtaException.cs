/*
 * An internal exception type whose constructors pass a message and an optional inner exception
 * unchanged to System.Exception.
 */
using System;

namespace ComponentPro.Network
{
    class MtaException : Exception
    {
        public MtaException(string message) : base(message)
        {
        }
        public MtaException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
