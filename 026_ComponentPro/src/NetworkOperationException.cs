/*
 * Exception that carries only a message, with a protected constructor that lets the base class
 * restore its state when deserialized.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
partial class NetworkOperationException : Exception
{
    protected NetworkOperationException()
        : base()
    {
    }

    /// <summary>
    /// The only constructor reachable outside derived classes, and only from within this assembly.
    /// </summary>
    internal NetworkOperationException(string message)
        : base(message)
    {
    }

    protected NetworkOperationException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
