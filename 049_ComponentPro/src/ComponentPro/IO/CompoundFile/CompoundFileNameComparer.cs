using System;
using System.Collections.Generic;

/// <summary>
/// Orders the names of a compound file storage's children as the directory tree does: shorter names first, names of
/// one length by their upper-case characters.
/// </summary>
internal class CompoundFileNameComparer : IComparer<string>
{
    public int Compare(string x, string y)
    {
        if (x == null || y == null)
            return x == null ? (y == null ? 0 : -1) : 1;
        if (x.Length != y.Length)
            return x.Length - y.Length;
        return string.CompareOrdinal(x.ToUpperInvariant(), y.ToUpperInvariant());
    }
}
