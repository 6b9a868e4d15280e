/*
 * Declares a log sink. Callers pass a level, the source object's type and id, a category and a
 * message; the second overload also carries a byte buffer slice given by offset and length.
 */
using System;

namespace ComponentPro.Saml.Diagnostics
{
	public interface ILogWriter
	{
		LogLevel Level { get; set; }

		void Write(LogLevel level, Type objectType, int objectId, string category, string message);
		void Write(LogLevel level, Type objectType, int objectId, string category, string message, byte[] buffer, int offset, int length);
	}
}
