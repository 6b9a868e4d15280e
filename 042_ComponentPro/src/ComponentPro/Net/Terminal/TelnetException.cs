/*
 * A Telnet error that carries a NetworkExceptionStatus. The public constructors set UnknownError,
 * while the internal ones let library code choose the status.
 */
using System;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net.Terminal
{
    public class TelnetException : NetworkException
    {
        /// <summary>
        /// This form uses a fixed generic message and leaves Status at the base class value.
        /// </summary>
        public TelnetException() : base("Unspecified telnet error.")
        {
        }

        public TelnetException(string message) : this(message, NetworkExceptionStatus.UnknownError) {}

        public TelnetException(string message, Exception inner) : this(message, inner, NetworkExceptionStatus.UnknownError) {}

        internal TelnetException(string message, NetworkExceptionStatus status) : base(message)
        {
            Status = status;
        }

        internal TelnetException(string message, Exception inner, NetworkExceptionStatus status) : base(message, inner)
        {
            Status = status;
        }
    }
}
