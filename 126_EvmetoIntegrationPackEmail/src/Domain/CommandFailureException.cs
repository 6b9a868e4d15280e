/*
 * Wraps any failure from ActivityCommand.Execute, prefixing the command name and keeping the
 * original as inner exception.
 */
using System;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public class CommandFailureException : Exception
    {
        public CommandFailureException(string message) : base(message) { }
        public CommandFailureException(string message, Exception innerException) : base(message, innerException) { }
    }
}
