/*
 * Describes one path syntax: the main and alternate directory separators, the volume separator,
 * case sensitivity, and the characters a path may not contain. The values are fixed in the
 * constructor through private setters. c_gq builds one with backslash, forward slash, colon and
 * case-insensitive matching.
 */
using System;

internal class c_w
{
    public c_w(char directorySeparatorChar, char altDirectorySeparatorChar, char volumeSeparatorChar, bool caseSensitive, char[] invalidPathChars)
    {
        this.set_DirectorySeparatorChar(directorySeparatorChar);
        this.set_AltDirectorySeparatorChar(altDirectorySeparatorChar);
        this.set_VolumeSeparatorChar(volumeSeparatorChar);
        this.set_CaseSensitive(caseSensitive);
        this.invalidPathChars = invalidPathChars;
    }

    /// <summary>
    /// False for null or empty. A leading separator of either kind counts. Failing that, the volume
    /// separator counts anywhere in the text, but only when it differs from both separators. With
    /// c_gq's format, \x and C:data give true and data\x gives false.
    /// </summary>
    public bool c_5acaebb(string path)
    {
        if (path == null)
        {
            return false;
        }
        if (path.Length == 0)
        {
            return false;
        }
        if (path[0] == this.get_DirectorySeparatorChar() || path[0] == this.get_AltDirectorySeparatorChar())
        {
            return true;
        }
        if (this.get_VolumeSeparatorChar() != this.get_DirectorySeparatorChar() && this.get_VolumeSeparatorChar() != this.get_AltDirectorySeparatorChar())
        {
            int num = path.IndexOf(this.get_VolumeSeparatorChar());
            return num >= 0;
        }
        return false;
    }

    /// <summary>
    /// Turns every alternate separator into the main one, so a/b becomes a\b; identical separators
    /// leave the text as it is.
    /// </summary>
    public string c_b0620b57(string path)
    {
        if (this.get_AltDirectorySeparatorChar() != this.get_DirectorySeparatorChar())
        {
            path = path.Replace(this.get_AltDirectorySeparatorChar(), this.get_DirectorySeparatorChar());
        }
        return path;
    }

    /// <summary>
    /// Returns the stored array itself, so changing its elements changes what c_4240fd34 tests.
    /// </summary>
    public char[] c_877b7698()
    {
        return this.invalidPathChars;
    }

    /// <summary>
    /// True as soon as any listed character occurs; a null path throws.
    /// </summary>
    public bool c_4240fd34(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        int num = path.IndexOfAny(this.invalidPathChars);
        return num >= 0;
    }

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

    private char altDirectorySeparatorChar;

    private char directorySeparatorChar;

    private char volumeSeparatorChar;

    private bool caseSensitive;

    private readonly char[] invalidPathChars;
}
