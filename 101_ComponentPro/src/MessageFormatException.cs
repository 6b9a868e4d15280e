/*
 * Exception type carrying a message and an optional inner exception; the internal overload builds
 * its text with string.Format from a format string and arguments.
 */
using System;

internal class MessageFormatException : Exception
{
	public MessageFormatException(string message) : base(message)
	{
	}

	public MessageFormatException(string message, Exception innerException) : base(message, innerException)
	{
	}

	internal MessageFormatException(string format, params object[] args) : base(string.Format(format, args))
	{
	}
}
