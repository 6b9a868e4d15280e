/*
 * String helpers for slash-separated VFS paths of the form name:/a/b. The text before the ':' is
 * the plug-in name, and ':/' marks the root. Lookups that find no meaningful name return the EOF
 * marker string rather than null. Builders join parts with single '/' separators. Mask filters
 * turn '*' and '?' wildcards into anchored regular expressions, and some methods convert between
 * strings, VFSPath values and UTF-8 memory streams. Shared constants and both validation regexes
 * are set in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

internal static partial class PathUtilities
{
    /// <summary>
    /// Appends one '/' unless the path already ends with it, e.g. "a/b" becomes "a/b/"; null or
    /// empty input throws.
    /// </summary>
    public static string GetFullPathWithSeparator(this string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentException("path");
        }

        string result = path;
        if (!HasSeparatorAtTheEnd(path))
        {
            result = path + SEPARATOR_CHAR;
        }
        return result;
    }

    public static bool HasSeparatorAtTheEnd(this string path)
    {
        // Null or empty input gives false instead of failing on the index.
        return (!string.IsNullOrEmpty(path) &&
                                 path[path.Length - 1] == SEPARATOR_CHAR);
    }

    /// <summary>
    /// Returns the extension of the last node of the given VFS path.
    /// </summary>
    /// <param name="rootPath">VFS path.</param>
    /// <returns>Extension with its dot, or an empty string.</returns>
    public static string GetNodeExtensionUC(VFSPath rootPath)
    {
        return GetNodeExtensionUC(VFSPath.ToPathString(rootPath));
    }

    /// <summary>
    /// Returns false for null or empty names and true when the name equals terminator plus ':'
    /// ignoring case, e.g. "DISK:" for terminator "disk". Otherwise a name counts only if it has
    /// none of '/', ':' or '\\', so "docs" gives true and "a/b" false.
    /// </summary>
    public static bool IsExchangeFsNode(string name, string terminator = null)
    {
        if (String.IsNullOrEmpty(name))
        {
            return false;
        }

        if (terminator != null &&
                             name.Equals(terminator + PluginDividerChar, SS_IC))
        {
            return true;
        }

        int index = name.IndexOfAny(VfsSeparators);
        return index == -1;
    }

    public static string DropLastSeparator(this string name)
    {
        if (String.IsNullOrEmpty(name))
        {
            throw new ArgumentNullException("name");
        }

        // Removes every trailing ':' but leaves trailing '/' in place; empty input throws as well
        // as null.
        return name.TrimEnd(PluginDividerChar);
    }

    public static string ConvertToAlternativeFullPath(this string originalPath)
    {
        if (originalPath == null)
        {
            throw new ArgumentNullException("originalPath");
        }

        // Turns backslashes into forward slashes, e.g. "a\\b" becomes "a/b".
        return originalPath.Replace(BACK_SLASH, SEPARATOR_CHAR);
    }

    static bool EndsWithPluginDivider(string path)
    {
        // True for plug-in roots such as "disk:/".
        return path.EndsWith(string.Format("{0}{1}", PluginDividerChar, SEPARATOR_CHAR));
    }

    static bool LastPathCharIsDot(string path)
    {
        // Needs a non-empty path; GetNodeExtensionUC ensures this by testing dotPos first.
        return ((path[path.Length - 1]) == DOT_CHAR);
    }

    public static string GetNodeExtensionUC(this string path)
    {
        if (String.IsNullOrEmpty(path))
        {
            return String.Empty;
        }

        // Trailing slashes are dropped first, so "a/b.txt/" gives dot index 3 and slash index 1
        // and returns ".txt". For "a.b/c" the dot comes before the last slash, so the result is
        // empty. A name ending in '.', such as "file.", also has no extension. With no slash at
        // all, slashPos is -1 and any dot wins.
        var normalizedPath = path.TrimTrailingSeparator();
        int dotPos = normalizedPath.LastIndexOf(DOT_CHAR);
        int slashPos = normalizedPath.LastIndexOf(SEPARATOR_CHAR);
        // if node hasn't got extension or last char is dot,
        // return empty as extension, else return as
        // given with dot
        if (dotPos == -1 || LastPathCharIsDot(normalizedPath))
        {
            return String.Empty;
        }
        // if dot later than last slash, then return dot and extension
        if (slashPos <= dotPos)
        {
            return normalizedPath.Substring(dotPos);
        }
        return String.Empty;
    }

    public static string TrimLeadingSeparator(this string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        // Removes all leading '/' characters, not just one.
        return path.TrimStart(SEPARATOR_CHAR);
    }

    /// <summary>
    /// Returns the name of the last node of the path without its extension.
    /// If there is no extension, the whole name is returned (without folders though).
    /// </summary>
    /// <param name="path">Absolute path.</param>
    /// <returns>Node name without extension.</returns>
    public static string GetNodeNameWithoutExtensionUC(this string path)
    {
        // EOF from GetNodeNameUC is turned into an empty string here.
        string lastNodeWithExtension = path.GetNodeNameUC();
        if (String.IsNullOrEmpty(lastNodeWithExtension) || lastNodeWithExtension == EOF)
        {
            return string.Empty;
        }

        // The extension is taken from the whole path and its length is cut from the node name,
        // e.g. "/a/b.tar.gz" gives name "b.tar.gz", extension ".gz" and result "b.tar".
        string extension = path.GetNodeExtensionUC();
        if (!String.IsNullOrEmpty(extension))
        {
            return lastNodeWithExtension.Substring(0, 
                  lastNodeWithExtension.Length - extension.Length);
        }

        return lastNodeWithExtension;
    }

    static bool CheckPathAndTrimLastSlash(string path)
    {
        // Requires a non-empty path.
        return (path[path.Length - 1] == SEPARATOR_CHAR);
    }

    public static bool IsTopLevelNode(this string path)
    {
        // FileSystemNodeRegex is built from FileNameStr, so "disk:/" matches and ends with ":/",
        // while "disk:/a/" fails the ending test.
        return IsFileSystemNodeUC(path) && path.EndsWith(PluginDividerStr);
    }

    static bool CheckNameLength(string[] array, string name, string path, int i)
    {
        // Decides whether ConstructRootFsPath appends '/' after a part. It does so only for a
        // non-empty trimmed part whose original text does not already end in '/' and that is not
        // the last item.
        return (!String.IsNullOrEmpty(name) &&
                             path[path.Length - 1] != SEPARATOR_CHAR &&
                             !CheckIfLastItem(array, i));
    }

    /// <summary>
    /// Returns the parent path of the given path.
    /// </summary>
    /// <param name="absolutePath">Absolute path.</param>
    /// <returns>Parent path.</returns>
    public static string GetParentPathUC(this string absolutePath)
    {
        if (absolutePath == null)
        {
            throw new ArgumentNullException("absolutePath");
        }

        // a plugin root has no parent
        if (EndsWithPluginDivider(absolutePath))
        {
            // A plug-in root has no parent, so it is returned unchanged.
            return absolutePath;
        }

        // Drops one trailing '/' and cuts at the last remaining '/'. "disk:/a/b/" gives "disk:/a",
        // and "disk:/a" gives "disk:". "/a" leaves an empty prefix, which GetNodeNameMeaningfulUC
        // turns into EOF.
        string toParse = (CheckPathAndTrimLastSlash(absolutePath)) ? 
              absolutePath.Substring(0, absolutePath.Length - 1) : absolutePath;
        int lastNodePos = toParse.LastIndexOf(SEPARATOR_CHAR);
        if (lastNodePos == -1)
        {
            return EOF;
        }

        string noEndSlashNode = toParse.Substring(0, lastNodePos);
        return GetNodeNameMeaningfulUC(noEndSlashNode);
    }

    // check plugin name
    public static string GetPlugInUC(this string absolutePath)
    {
        string result = EOF;
        if (absolutePath == null)
        {
            throw new ArgumentNullException("absolutePath");
        }

        // check plugin
        int pluginEnd = absolutePath.IndexOf(':');
        if (pluginEnd == -1)
        {
            return result;
        }
        
        string plugin = absolutePath.Substring(0, pluginEnd);
        if (!string.IsNullOrWhiteSpace(plugin))
        {
            result = plugin;
        }

        return result;
    }

    /// <summary>
    /// Returns the name of the last node of the path.
    /// Returns EOF on faulty/unknown input.
    /// </summary>
    /// <param name="absolutePath">Absolute path.</param>
    /// <returns>Last node name.</returns>
    public static string GetNodeNameUC(this string absolutePath)
    {
        if (absolutePath == null)
        {
            throw new ArgumentNullException("absolutePath");
        }

        // also last "word"
        string toParse = (absolutePath[absolutePath.Length - 1] == SEPARATOR_CHAR) ?
                absolutePath.Substring(0, absolutePath.Length - 1) : absolutePath;
        int lastNodePos = toParse.LastIndexOf(SEPARATOR_CHAR);
        if (lastNodePos == -1)
        {
            return EOF;
        }

        string lastNode = toParse.Substring(lastNodePos + 1);
        return GetNodeNameMeaningfulUC(lastNode);
    }

    static string GetNodeNameMeaningfulUC(string lastNode)
    {
        // Blank names and names starting with ':' are not meaningful and become EOF.
        if (!String.IsNullOrWhiteSpace(lastNode) &&
                                !lastNode[0].Equals(PluginDividerChar))
        {
            return lastNode;
        }

        return EOF;
    }

    public static bool ContainsPluginPointInName(this string name)
    {
        return !String.IsNullOrEmpty(name) && name.IndexOf(PluginDividerChar) > -1;
    }

    public static bool IsFileNameUC(string name)
    {
        // FileNameRegex holds the FileSystemNodeStr pattern, so this accepts slash-separated names
        // without ':', such as "/a/b".
        return FileNameRegex.IsMatch(name);
    }

    public static bool IsFileSystemNodeUC(string name)
    {
        // FileSystemNodeRegex holds the FileNameStr pattern, so this requires a plug-in prefix,
        // such as "disk:/a".
        return FileSystemNodeRegex.IsMatch(name);
    }

    static bool RelativePathStartsWithSeparator(string path)
    {
        if (!String.IsNullOrEmpty(path))
        {
            return path[0].Equals(SEPARATOR_CHAR);
        }

        return false;
    }

    static bool CheckIfLastItem(string[] names, int i)
    {
        return (i == names.Length - 1);
    }

    public static string FixAbsPath(this string path)
    {
        // Prepends '/' when missing, e.g. "a/b" becomes "/a/b"; null or empty throws.
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentException("path");
        }

        string result = path;
        if (path[0] != SEPARATOR_CHAR)
        {
            result = SEPARATOR_CHAR + result;
        }
        return result;
    }

    public static string TrimTrailingSeparator(this string name)
    {
        if (name == null)
        {
            throw new ArgumentNullException("path");
        }

        // Removes every trailing '/', so "/" becomes empty.
        return name.TrimEnd(SEPARATOR_CHAR);
    }

    /// <summary>
    /// The first item becomes the plug-in root by appending ":/". Each later item loses one leading
    /// '/', and a '/' follows it when CheckNameLength allows. For example ("disk", "a", "/b", "c")
    /// gives "disk:/a/b/c". No items give an empty string.
    /// </summary>
    public static string ConstructRootFsPath(params string[] items)
    {
        var toReturn = new StringBuilder();
        bool pathStarted = false;
        for (int i = 0; i < items.Length; i++)
        {
            string name = items[i];
            if (!pathStarted)
            {
                toReturn.Append(name);
                toReturn.Append(PluginDividerChar);
                toReturn.Append(SEPARATOR_CHAR);
                pathStarted = true;
            }
            else
            {
                string toAppend = name;
                if (RelativePathStartsWithSeparator(toAppend))
                {
                    toAppend = toAppend.Substring(1);
                }
                toReturn.Append(toAppend);
                if (CheckNameLength(items, toAppend, name, i))
                {
                    toReturn.Append(SEPARATOR_CHAR);
                }
            }
        }

        return toReturn.ToString();
    }

    // Join path parts
    public static string ConstructRelativePath(params string[] items)
    {
        var toReturn = new StringBuilder();
        for (int i = 0; i < items.Length; i++)
        {
            string name = items[i];
            if (!String.IsNullOrEmpty(name))
            {
                toReturn.Append(name);

                if (!PathUtilities.HasSeparatorAtTheEnd(name) && 
                                                !CheckIfLastItem(items, i))
                {
                    toReturn.Append(SEPARATOR_CHAR);
                }
            }
        }
        return toReturn.ToString();
    }

    // return memory stream
    public static Stream ConvertToMemoryStream(this string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        // The returned stream holds the UTF-8 bytes of the path, positioned at 0; ReadPathString
        // reverses this.
        return new MemoryStream(Encoding.UTF8.GetBytes(path)); 
    }

    public static string TrimLastTrailingSeparator(this string absolutePath)
    {
        if (absolutePath == null)
        {
            throw new ArgumentNullException("absolutePath");
        }

        if (absolutePath == string.Empty)
        {
            return absolutePath;
        }

        bool pathHadTrailingSeparators =
            PathUtilities.HasSeparatorAtTheEnd(absolutePath);

        // Adding a separator first lets a bare root such as "disk:" still contain ":/".
        var firstSeparatorsSigns = absolutePath.GetFullPathWithSeparator();
        int loc = firstSeparatorsSigns.IndexOf(PluginDividerStr,
                                             StringComparison.OrdinalIgnoreCase);

        if (loc == -1)
        {
            return absolutePath;
        }
        // Keeps only what follows the first ":/". "disk:/a/b" gives "a/b", and "disk:/a/" keeps
        // its slash as "a/". A path without ":/" is returned unchanged.
        string pathToReturn = firstSeparatorsSigns.Substring(loc + PluginDividerStr.Length);

        if (!pathHadTrailingSeparators)
        {
            return pathToReturn.TrimEnd(SEPARATOR_CHAR);
        }

        return pathToReturn;
    }

    /// <summary>
    /// Enumerates the parts of the path, leaving out the last node.
    /// </summary>
    /// <param name="absolutePath">Absolute path.</param>
    /// <returns>Path parts.</returns>
    public static IEnumerable<string> EnumerateNames(string absolutePath)
    {
        // As an iterator, this check and the split run only when enumeration starts, not at the
        // call.
        if (absolutePath == null)
        {
            throw new ArgumentNullException("absolutePath");
        }

        absolutePath = absolutePath.GetFullPathWithSeparator();
        var parts = absolutePath.Split(SEPARATOR_CHAR);

        // After appending '/', the split ends with an empty part and the last node, and both are
        // skipped. "disk:/a/b" splits to "disk:", "a", "b" and "", yielding "disk:" and "a".
        for (var i = 0; i < parts.Length - 2; ++i)
        {
            yield return parts[i];
        }
    }

    static Regex NodeMaskToRegex(string mask)
    {
        // quote regex special words as ?,*
        var regexStr = Regex.Escape(mask);

        // replace * and ? by regex operators
        regexStr = Command1 + regexStr.Replace(MaskAny, ".")
                                     .Replace(MaskAnyStringEscaped, ".*") + Command2;

        // thus converted to regular expression
        return new Regex(regexStr);
    }

    // filters the items whose selected name matches the mask
    public static IEnumerable<T0> WhereMaskMatches<T0>(this IEnumerable<T0>
                                s, Func<T0, string> nameSelector, string mask)
    {
        if (s == null)
        {
            throw new ArgumentNullException("source");
        }
        if (nameSelector == null)
        {
            throw new ArgumentNullException("nameSelector");
        }
        if (mask == null)
        {
            throw new ArgumentNullException("mask");
        }

        // Argument checks run at call time; a "*" or empty mask returns the source unfiltered.
        if (mask == MaskAnyString || mask.Equals(string.Empty))
        {
            return s;
        }

        return MatchedByRegexEnumerator(s, nameSelector, mask);
    }

    // where mask matches - enumerating string
    public static IEnumerable<string> WhereMaskMatches
        (this IEnumerable<string> nodeNames, string mask)
    {
        if (nodeNames == null)
        {
            throw new ArgumentNullException("nodeNames");
        }

        if (mask == null)
        {
            throw new ArgumentNullException("mask");
        }

        // Same short cut as the generic overload; other masks are filtered lazily by
        // MaskMatchedByRegex.
        if (mask == MaskAnyString || mask.Equals(string.Empty))
        {
            return nodeNames;
        }

        return MaskMatchedByRegex(nodeNames, mask);
    }

    // enumerates strings and compare matching regex in mask
    private static IEnumerable<string> MaskMatchedByRegex
        (IEnumerable<string> names, string mask)
    {
        // Built once per enumeration and reused for every name.
        Regex regex = NodeMaskToRegex(mask);

        foreach (string c in names)
        {
            if (regex.IsMatch(c))
            {
                yield return c;
            }
        }
    }

    public static string ReadPathString(this Stream pathStream)
    {
        if (pathStream == null)
        {
            throw new ArgumentNullException("pathStream");
        }

        // The stream must be seekable, because it is rewound so the whole content is read from the
        // start whatever its current position.
        if (pathStream.Position != 0L)
        {
            pathStream.Position = 0L;
        }

        byte[] bytes = new byte[pathStream.Length];
        // The content is taken in a single Read into a buffer sized by Length.
        pathStream.Read(bytes, 0, (int)pathStream.Length);
        return Encoding.UTF8.GetString(bytes);
    }

    public static Stream ConvertToMemoryStream(this VFSPath path)
    {
        return ConvertToMemoryStream(VFSPath.ToPathString(path));
    }

    public static VFSPath ToVfsPath(this string path, VFSPath rootPath)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        if (VFSPath.AreEqual(rootPath, null))
        {
            throw new ArgumentNullException("rootPath");
        }

        // An empty path or a lone "/" maps to the root itself. A path containing ':' is parsed as
        // given. Anything else has its leading slashes removed and is combined with rootPath.
        if (path != string.Empty)
        {
            if (path.Length != 1 || path[0] != SEPARATOR_CHAR)
            {
                return VFSPath.Parse(ContainsPluginPointInName(path) ?
                    path : rootPath.Combine(TrimLeadingSeparator(path)).RootExt);
            }
        }

        return VFSPath.Parse(rootPath.RootExt);
    }

    public const string Home = ".";
    public const string Prev = "..";

    private const StringComparison SS_IC = StringComparison.OrdinalIgnoreCase;

    // path utilities DELIMITER
    public const string PathLmName_Divider = ":";
    public const string Invalid = "Invalid path";
    public const char BACK_SLASH = '\\';
    /// <summary>
    /// Marker returned by the node-name and parent lookups when nothing meaningful is found;
    /// callers must compare against it rather than null.
    /// </summary>
    public const string EOF = "*______EOF______*";
    public const string MaskAnyString = "*";

    private const int COMPARE_NCASE = -1;
    private const int vStackCommandMaxLen = 2;
    /// <summary>
    /// A plug-in name of characters other than / \ : * ? and line breaks, then ":/", then such
    /// characters each optionally followed by one '/'.
    /// </summary>
    public const string FileNameStr = @"^[^\/\\:\n\r\*\?]+:\/(?:[^\/\\:\n\r\*\?]\/?)*$";
    /// <summary>
    /// An optional leading '/', then the same character runs, with ':' allowed nowhere.
    /// </summary>
    public const string FileSystemNodeStr = @"^\/?(?:[^\/\\:\n\r\*\?]\/?)*$";
    private const string Command2 = "$";
    private const string Command1 = "^";
    private const int SEPARATOR_LEN = 1;
    private const int DOT_CHAR_LEN = 1;

    private static readonly Regex FileNameRegex;
    private static readonly Regex FileSystemNodeRegex;
    public static readonly string PluginDividerStr;
    private static readonly string MaskAny;
    private static readonly string MaskAnyStringEscaped;
    /// <summary>
    /// Any of these characters makes IsExchangeFsNode return false.
    /// </summary>
    public static readonly char[] VfsSeparators = new[] { '/', ':', '\\' };

    private const char PluginDividerChar = ':';

    // separators
    private const char SEPARATOR_CHAR = '/';

    private const char DOT_CHAR = '.';

    /// <summary>
    /// Sets PluginDividerStr to ":/", stores the escaped '?' and '*' that NodeMaskToRegex replaces,
    /// and compiles both case-insensitive, culture-invariant regexes before first use.
    /// </summary>
    static PathUtilities()
    {
        PluginDividerStr = string.Format("{0}{1}", PluginDividerChar, SEPARATOR_CHAR);
        MaskAny = Regex.Escape("?");
        MaskAnyStringEscaped = Regex.Escape("*");

        FileSystemNodeRegex = new Regex(FileNameStr,
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        FileNameRegex = new Regex(FileSystemNodeStr,
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }
}
