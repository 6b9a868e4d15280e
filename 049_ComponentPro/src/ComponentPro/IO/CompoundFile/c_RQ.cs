using System;

/// <summary>
/// Thrown when a compound file is malformed (short header, wrong signature, bad sector size).
/// </summary>
internal class c_RQ : Exception
{
    public c_RQ()
        : base("The compound file is corrupt.")
    {
    }

    public c_RQ(string message)
        : base(message)
    {
    }
}
