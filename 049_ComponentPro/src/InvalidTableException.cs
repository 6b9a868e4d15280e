using System;

/// <summary>
/// Thrown when a table of a .doc file does not hold what its FIB entry says (a count or length beyond the bytes
/// given), as the bookmark tables (c_B4A, BookmarkPositionTable) read them.
/// </summary>
internal class InvalidTableException : Exception
{
    internal InvalidTableException(string message)
        : base(string.IsNullOrEmpty(message) ? "The document's binary data is corrupt." : message)
    {
    }
}
