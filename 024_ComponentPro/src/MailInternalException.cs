/// <summary>
/// Exception holding a message, optionally with an inner exception, or text formatted from a
/// pattern and arguments.
/// </summary>
class MailInternalException : System.Exception
{
    public MailInternalException(string message)
        : base(message)
    {
    }

    public MailInternalException(string message, System.Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Passing one Exception as the only argument selects the inner-exception constructor, so that
    /// text is never formatted.
    /// </summary>
    internal MailInternalException(string format, params object[] args)
        : base(string.Format(format, args))
    {
    }
}
