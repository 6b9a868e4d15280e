/*
 * Defines a WordException for XML serialization errors. The parameterless and inner-exception
 * constructors supply a fixed default message, and the other two pass the caller's message
 * through.
 */
using System;
using ComponentPro.Word;

internal class WordSerializationException : WordException
{
    private const string c_NVV = "Exception during xml serialization";
    public WordSerializationException()
        : base(c_NVV)
    {
    }

    public WordSerializationException(Exception innerException)
        : this(c_NVV, innerException)
    {
    }

    public WordSerializationException(string message)
        : base(message)
    {
    }

    public WordSerializationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
