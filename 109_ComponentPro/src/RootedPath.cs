/*
 * Maps a virtual path onto a location under a root directory and refuses any result that would
 * land outside that root. FullPath joins both, unifies separators, checks containment with
 * IsUnderRoot and caches the answer in this struct value.
 */
using System;
using System.IO;

struct RootedPath
{
    private readonly string path;
    private readonly string rootPath;
    private readonly PathRules separators;
    private string fullPath;
    public RootedPath(string path, string rootPath, PathRules separators)
    {
        this.path = path;
        this.rootPath = rootPath;
        this.separators = separators;
        fullPath = null;
    }
    public string VirtualPath
    {
        get
        {
            return path;
        }
    }
    public string FullPath
    {
        get
        {
            string result = fullPath;
            if (result == null)
            {
                string relativePath = path;
                // The leading slash is dropped because Path.Combine returns a rooted second
                // argument unchanged and would ignore rootPath; for example, root /srv with path
                // /a/b gives /srv/a/b.
                if (relativePath.StartsWith("/"))
                {
                    relativePath = relativePath.Substring(1);
                }
                result = Path.Combine(rootPath, relativePath);
                result = result.Replace(separators.AltDirectorySeparatorChar, separators.DirectorySeparatorChar);
                if (!IsUnderRoot(rootPath, result))
                {
                    throw new UnauthorizedAccessException("Invalid path");
                }
                fullPath = result;
            }
            return result;
        }
    }
    /// <summary>
    /// Both sides pass through Path.GetFullPath, so .. segments are resolved first; /srv/../etc
    /// becomes /etc and fails. Requiring the root plus a separator keeps /srv2 from counting as
    /// under /srv.
    /// </summary>
    private static bool IsUnderRoot(string root, string candidate)
    {
        string rootFull = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string candidateFull = Path.GetFullPath(string.IsNullOrEmpty(candidate) ? "." : candidate);
        StringComparison comparison = Path.DirectorySeparatorChar == '\\'
            ? StringComparison.OrdinalIgnoreCase
            : StringComparison.Ordinal;
        return string.Equals(candidateFull, rootFull, comparison)
            || candidateFull.StartsWith(rootFull + Path.DirectorySeparatorChar, comparison);
    }
}
