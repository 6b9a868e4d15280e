using System;

/// <summary>
/// Thrown when a compound file is malformed (short header, wrong signature, bad sector size).
/// </summary>
internal class CompoundFileFormatException : Exception
{
    public CompoundFileFormatException()
        : base("The compound file is corrupt.")
    {
    }

    public CompoundFileFormatException(string message)
        : base(message)
    {
    }
}
