/*
 * Defines an IOException subtype that only this assembly can construct, with or without a message.
 */
using System;
using System.IO;

internal class ZipIOException : IOException
{
    internal ZipIOException()
        : base()
    { }
    internal ZipIOException(String message)
        : base(message)
    { }
}
