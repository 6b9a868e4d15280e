/*
 * Exception for mail errors, made from a message, a message with an inner exception, or a
 * composite format string.
 */
using System;

namespace ComponentPro.Mail
{
	[Serializable]
	class InternalMailException : Exception
	{
		// Methods
		public InternalMailException(string message) : base(message)
		{
		}

		public InternalMailException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// string.Format runs before the base constructor, so a format with bad placeholders throws
		/// FormatException instead.
		/// </summary>
		internal InternalMailException(string format, params object[] args) : base(string.Format(format, args))
		{
		}
	}
}
