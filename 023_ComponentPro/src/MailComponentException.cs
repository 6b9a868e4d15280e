/*
 * Exception whose constructors pass a message, an inner exception, or a string.Format result to
 * the base Exception.
 */
using System;
[Serializable]
internal class MailComponentException: Exception
{
    public MailComponentException(string message)
        : base(message)
    {
    }
    public MailComponentException(string message, System.Exception innerException)
        : base(message, innerException)
    {
    }
    /// <summary>
    /// string.Format throws FormatException when placeholders in format do not match args.
    /// </summary>
    internal MailComponentException(string format, params object[] args) : base(string.Format(format, args))
    {
    }
}
