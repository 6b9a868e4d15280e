/*
 * Describes a path syntax made of main and alternate directory separators, a volume separator,
 * case sensitivity and a set of invalid characters. Its helpers test whether a path is rooted,
 * unify separators and detect invalid characters. All values are set once, through private
 * setters, in the constructor.
 */
using System;

internal class c_w
{
    private char altDirectorySeparatorChar;
    private bool caseSensitive;
    private char directorySeparatorChar;
    /// <summary>
    /// Stored as given and returned by c_877b7698 as the same array reference.
    /// </summary>
    private readonly char[] invalidPathChars;
    private char volumeSeparatorChar;
    public char get_AltDirectorySeparatorChar()
    {
        return this.altDirectorySeparatorChar;
    }
    private void set_AltDirectorySeparatorChar(char value)
    {
        this.altDirectorySeparatorChar = value;
    }
    public bool get_CaseSensitive()
    {
        return this.caseSensitive;
    }
    private void set_CaseSensitive(bool value)
    {
        this.caseSensitive = value;
    }
    public char get_DirectorySeparatorChar()
    {
        return this.directorySeparatorChar;
    }
    private void set_DirectorySeparatorChar(char value)
    {
        this.directorySeparatorChar = value;
    }
    public char get_VolumeSeparatorChar()
    {
        return this.volumeSeparatorChar;
    }
    private void set_VolumeSeparatorChar(char value)
    {
        this.volumeSeparatorChar = value;
    }
    public c_w(char directorySeparator, char altDirectorySeparator, char volumeSeparator, bool isCaseSensitive, char[] invalidChars)
    {
        this.set_DirectorySeparatorChar(directorySeparator);
        this.set_AltDirectorySeparatorChar(altDirectorySeparator);
        this.set_VolumeSeparatorChar(volumeSeparator);
        this.set_CaseSensitive(isCaseSensitive);
        this.invalidPathChars = invalidChars;
    }
    /// <summary>
    /// A path is rooted when it starts with either separator, or contains the volume separator
    /// anywhere, provided that character differs from both separators. With c_gq's format, C:x is
    /// rooted, a\b is not, and null or empty is not.
    /// </summary>
    public bool c_5acaebb(string path)
    {
        return path != null && path.Length != 0 && (path[0] == this.get_DirectorySeparatorChar() || path[0] == this.get_AltDirectorySeparatorChar() || (this.get_VolumeSeparatorChar() != this.get_DirectorySeparatorChar() && this.get_VolumeSeparatorChar() != this.get_AltDirectorySeparatorChar() && path.IndexOf(this.get_VolumeSeparatorChar()) >= 0));
    }
    /// <summary>
    /// Replaces each alternate separator with the main one, so a/b becomes a\b under c_gq's format.
    /// When the two characters are equal, nothing changes.
    /// </summary>
    public string c_b0620b57(string path)
    {
        if (this.get_AltDirectorySeparatorChar() != this.get_DirectorySeparatorChar()) {
            path = path.Replace(this.get_AltDirectorySeparatorChar(), this.get_DirectorySeparatorChar());
        }
        return path;
    }
    public char[] c_877b7698()
    {
        return this.invalidPathChars;
    }
    /// <summary>
    /// Throws on null; otherwise returns true when any invalid character occurs.
    /// </summary>
    public bool c_4240fd34(string path)
    {
        if (path == null) {
            throw new ArgumentNullException("path");
        }
        return path.IndexOfAny(this.invalidPathChars) >= 0;
    }
}
