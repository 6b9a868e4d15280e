using System;
using System.Collections.Generic;

/// <summary>
/// Path rules of one file system (its separators, volume separator, case rule and invalid
/// characters), and the joining of a virtual path to the current directory that the shell's cd
/// uses. Written from its callers: the file systems create it, RootedPath and VirtualShell read it.
/// </summary>
internal class PathRules : IPathProvider
{
    private readonly char directorySeparatorChar;
    private readonly char altDirectorySeparatorChar;
    private readonly char volumeSeparatorChar;
    private readonly bool caseSensitive;
    private readonly char[] invalidPathChars;

    public PathRules(char directorySeparatorChar, char altDirectorySeparatorChar, char volumeSeparatorChar, bool caseSensitive, char[] invalidPathChars)
    {
        this.directorySeparatorChar = directorySeparatorChar;
        this.altDirectorySeparatorChar = altDirectorySeparatorChar;
        this.volumeSeparatorChar = volumeSeparatorChar;
        this.caseSensitive = caseSensitive;
        this.invalidPathChars = invalidPathChars;
    }

    public char DirectorySeparatorChar { get { return directorySeparatorChar; } }

    public char AltDirectorySeparatorChar { get { return altDirectorySeparatorChar; } }

    public char VolumeSeparatorChar { get { return volumeSeparatorChar; } }

    public bool CaseSensitive { get { return caseSensitive; } }

    public char[] InvalidPathChars { get { return invalidPathChars; } }

    public char[] GetInvalidPathChars() { return invalidPathChars; }

    public string Combine(string currentDirectory, string path) { return CombinePath(currentDirectory, path); }

    /// <summary>
    /// Joins a virtual path ('/'-separated) to the current directory: an absolute path replaces
    /// it, "." is dropped and ".." goes one level up, never above "/". The result is absolute.
    /// </summary>
    public string CombinePath(string currentDirectory, string path)
    {
        List<string> parts = new List<string>();
        string full = path.StartsWith("/", StringComparison.Ordinal) ? path : (currentDirectory ?? "/") + "/" + path;
        foreach (string part in full.Split('/'))
        {
            if (part.Length == 0 || part == ".")
                continue;
            if (part == "..")
            {
                if (parts.Count > 0)
                    parts.RemoveAt(parts.Count - 1);
                continue;
            }
            parts.Add(part);
        }
        return "/" + string.Join("/", parts.ToArray());
    }
}
