/*
 * Exception carrying a message, optionally a wrapped inner exception, or text built from a format
 * string and arguments.
 */
using System;
[Serializable]
internal class MailInternalException : Exception
{
    public MailInternalException(string message)
        : base(message)
    {
    }

    public MailInternalException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Placeholders are filled from args, and an index past the end of args makes string.Format
    /// throw.
    /// </summary>
    internal MailInternalException(string format, params object[] args)
        : base(string.Format(format, args))
    {
    }
};
