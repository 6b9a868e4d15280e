using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Virtual path utils
/// </summary>
static partial class c_o
{
    #region Constants

    public const string a = ".";
    public const string b = "..";
    public const string c = ":";
    public const string d = "Invalid path";
    /// <summary>
    /// Backslash is treated as a separator only by the name check and the normalizer, which
    /// rewrites it to '/'.
    /// </summary>
    public const char dn = '\\';
    /// <summary>
    /// Sentinel returned by the name, parent and volume getters when there is nothing to return;
    /// callers must compare against it rather than test for null or empty.
    /// </summary>
    public const string e = "*______EOF______*";
    public const string f = "*";

    private const int NotFound = -1;

    /// <summary>
    /// The split of "vol:/a/b/" ends with "b" and an empty string; both are dropped, so only the
    /// ancestors of the last node are yielded.
    /// </summary>
    private const int SkippedTailCount = 2;
    /// <summary>
    /// Absolute form is "volume:/" followed by optional segments; no backslash, colon, newline, '*'
    /// or '?' may appear after the volume.
    /// </summary>
    public const string g = @"^[^\/\\:\n\r\*\?]+:\/(?:[^\/\\:\n\r\*\?]\/?)*$";
    /// <summary>
    /// Relative form may start with '/', but must contain no volume colon and no wildcard
    /// characters.
    /// </summary>
    public const string h = @"^\/?(?:[^\/\\:\n\r\*\?]\/?)*$";
    private const string RegexEnd = "$";
    private const string RegexStart = "^";
    private const int TrailingSlashLength = 1;
    private const int SeparatorLength = 1;

    #endregion Constants

    #region Static Fields

    private static readonly Regex RelativePathRegex;
    private static readonly Regex AbsolutePathRegex;
    public static readonly string k;
    private static readonly string EscapedQuestionMark;
    private static readonly string EscapedAsterisk;
    public static readonly char[] dv;

    #endregion Static Fields

    #region Static Constructors

    static c_o()
    {
        dv = new char[] { '/', ':', '\\' };
        // k is ":/", the marker that ends the volume part of an absolute path.
        k = string.Format("{0}{1}", ':', '/');
        EscapedQuestionMark = Regex.Escape("?");
        EscapedAsterisk = Regex.Escape("*");
        AbsolutePathRegex = new Regex(g,
            RegexOptions.Compiled | RegexOptions.CultureInvariant |
            RegexOptions.IgnoreCase);
        RelativePathRegex = new Regex(h,
            RegexOptions.Compiled | RegexOptions.CultureInvariant |
            RegexOptions.IgnoreCase);
    }

    #endregion Static Constructors

    #region Static Methods

    /// <summary>
    /// Appends ending slash to a path if it is missing.
    /// </summary>
    /// <param name="path">A source path</param>
    /// <returns>A path with ending slash</returns>
    public static string c_2eac3bd4(this string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentException("path");
        }

        string result = path;

        if (!c_c9332475(path))
        {
            result = path + '/';
        }
        return result;
    }

    /// <summary>
    /// Determines whether a path represents a catalog.
    /// </summary>
    /// <param name="path">a full or relative path to an object</param>
    /// <returns>
    /// true if a path is empty or ends with '/' symbol; otherwise false.
    /// </returns>
    public static bool c_c9332475(this string path)
    {
        // An empty or null path yields false here, although the summary above says it yields true.
        return !string.IsNullOrEmpty(path) && path[path.Length - 1] == '/';
    }

    /// <summary>
    /// Gets a file extension from the specified full path.
    /// If there is no extension in the path, an empty string is returned.
    /// If extension is absent but there are a dot's at the end of 
    /// the file name, an empty string is returned, too
    /// </summary>
    /// <param name="fullPath">a full path to get an extension from</param>
    /// <returns>A file extension with '.' prefix or an empty string</returns>
    public static string c_e2df8036(c_f fullPath)
    {
        return c_efbd0a15(c_f.c_8d5e3d81(fullPath));
    }

        /// <summary>
        ///     Determines whether a given name contains no path separators.
        /// </summary>
        /// <param name="name">A name to check.</param>
        /// <param name="rootName">A root name that is accepted with a trailing ':'.</param>
        /// <returns>true if the name is valid; otherwise false</returns>
        public static bool c_67fb114b(string name, string rootName = null)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        // Lets "root:" pass even though ':' is otherwise rejected; the comparison ignores case.
        if (rootName != null && name.Equals(rootName + ':', StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        int separatorIndex =  name.IndexOfAny(dv);
        return separatorIndex == -1;
    }

    /// <summary>
    /// Determines whether a name of a root element in path contains 
    /// volume separator char (':')
    /// </summary>
    /// <param name="name">name of a root element in path</param>
    /// <returns>a name without the ':' at the end</returns>
    public static string c_acd73581(this string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentNullException("name");
        }

        // Removes every trailing ':', not just one, so "fs::" becomes "fs".
        return name.TrimEnd(':');
    }

    /// <summary>
    /// Normalization remote path
    /// </summary>
    public static string c_e125703a(this string originalPath)
    {
        if (originalPath == null)
        {
            throw new ArgumentNullException("originalPath");
        }

        return originalPath.Replace('\\', '/');
    }

    private static bool IsVolumeRoot(string path)
    {
        // A path ending in ":/" is the volume root and has no parent.
        return path.EndsWith(string.Format("{0}{1}", ':', '/'));
    }

    private static bool EndsWithDot(string path)
    {
        return path[path.Length - 1] == '.';
    }

    /// <summary>
    /// Gets a file extension from the specified full path.
    /// If there is no extension in the path, an empty string is returned.
    /// If extension is absent but there are a dot's at the end of
    /// the file name, an empty string is returned, too
    /// </summary>
    /// <param name="fullPath">a full path to get an extension from</param>
    /// <returns>A file extension with '.' prefix or an empty string</returns>
    public static string c_efbd0a15(this string fullPath)
    {
        if (string.IsNullOrEmpty(fullPath))
        {
            return string.Empty;
        }

        // Trailing slashes are removed first, so "fs:/a.txt/" still yields ".txt".
        string trimmed = c_ba02b128(fullPath);
        int dotIndex = trimmed.LastIndexOf('.');
        if (dotIndex == NotFound || EndsWithDot(trimmed))
        {
            return string.Empty;
        }

        int slashIndex = trimmed.LastIndexOf('/');
        // A dot found before the last slash belongs to a directory name, e.g. "fs:/d.x/file" has
        // no extension.
        if (slashIndex > dotIndex)
        {
            return string.Empty;
        }
        return trimmed.Substring(dotIndex);
    }

    /// <summary>
    /// Return file name without path and extension
    /// </summary>
    public static string c_7ca4c233(this string path)
    {
        string name = c_5a6854f6(path);
        if (string.IsNullOrEmpty(name) || name == e)
        {
            return string.Empty;
        }

        string extension = c_efbd0a15(path);
        if (!string.IsNullOrEmpty(extension))
        {
            // Example: name "a.tar.gz" with extension ".gz" gives "a.tar".
            return name.Substring(0, name.Length - extension.Length);
        }

        return name;
    }

    private static bool EndsWithSlash(string path)
    {
        return path[path.Length - 1] == '/';
    }

    public static bool c_96bc7fd9(this string absolutePath)
    {
        return c_bb78d5be(absolutePath) && absolutePath.EndsWith(k);
    }

    private static bool NeedsTrailingSlash(string[] parts, string trimmedPart, string part, int index)
    {
        return !string.IsNullOrEmpty(trimmedPart) && part[part.Length - 1] != '/' && !IsLastIndex(parts, index);
    }

    /// <summary>
    /// Gets a name of the parent catalog for a given absolute path.
    /// </summary>
    /// <param name="absolutePath">a full path to an object</param>
    /// <returns>name of the parent catalog or 'EOF' if there is no</returns>
    public static string c_8661f369(this string absolutePath)
    {
        if (absolutePath == null)
        {
            throw new ArgumentNullException("absolutePath");
        }

        if (IsVolumeRoot(absolutePath))
        {
            return e;
        }
        // Drops the trailing slash; only the text before the last slash that remains is kept.
        string trimmed = EndsWithSlash(absolutePath) ? absolutePath.Substring(0, absolutePath.Length - 1) : absolutePath;
        int slashIndex = trimmed.LastIndexOf('/');
        if (slashIndex == -1)
        {
            // With no slash at all, the path has no parent catalog.
            return e;
        }
        string parent = trimmed.Substring(0, slashIndex);
        return NormalizeName(parent);
    }

    /// <summary>
    /// Gets a volume name for a given absolute path.
    /// </summary>
    /// <param name="absolutePath">a full path to an object</param>
    /// <returns>name of a volume or 'EOF' if there is no</returns>
    public static string c_1e3e0964(this string absolutePath)
    {
        if (absolutePath == null)
        {
            throw new ArgumentNullException("absolutePath");
        }

        int separatorIndex = absolutePath.IndexOf(':');

        if (separatorIndex == -1)
        {
            return e;
        }

        string volume =  absolutePath.Substring(0, separatorIndex);

        if (!string.IsNullOrWhiteSpace(volume))
        {
            return volume;
        }
        return e;
    }

    /// <summary>
    /// Gets a name of an object by a given absolute path. Ex.: path 'fs:/dir1/' 
    /// will be parsed and a name 'dir1' will be returned.
    /// </summary>
    /// <param name="absolutePath">a full path to get a name from</param>
    /// <returns>a name of an object</returns>
    public static string c_5a6854f6(this string absolutePath)
    {
        if (absolutePath == null)
        {
            throw new ArgumentNullException("absolutePath");
        }

        // An empty string throws here through the index, before the null-safe checks below.
        string trimmed = absolutePath[absolutePath.Length - 1] == '/' ? absolutePath.Substring(0, absolutePath.Length - TrailingSlashLength) : absolutePath;

        int slashIndex = trimmed.LastIndexOf('/');
        if (slashIndex == -1)
        {
            return e;
        }

        string name = trimmed.Substring(slashIndex + SeparatorLength);
        return NormalizeName(name);
    }

    private static string NormalizeName(string name)
    {
        // A parent such as "fs:" (from "fs:/a") starts with the volume, not ':', and is returned;
        // only an empty or leading-colon result maps to the sentinel.
        if (string.IsNullOrWhiteSpace(name))
        {
            return e;
        }
        char first = name[0];
        if (first.Equals(':'))
        {
            return e;
        }
        return name;
    }

    /// <summary>
    /// Determines whether a given path contains information about a volume or not.
    /// </summary>
    /// <param name="absolutePath">an absolute path to check</param>
    /// <returns>true if a path contains volume info; otherwise false</returns>
    public static bool c_8ec8e5e9(this string absolutePath)
    {
        return !string.IsNullOrEmpty(absolutePath) && absolutePath.IndexOf(':') > NotFound;
    }

    /// <summary>
    /// Determines whether a given absolute path has the valid form or not.
    /// </summary>
    /// <param name="absolutePath">An absolute path to check.</param>
    /// <returns>true if the path matches regex pattern; otherwise false</returns>
    public static bool c_2ce27b20(string absolutePath)
    {
        return RelativePathRegex.IsMatch(absolutePath);
    }

    public static bool c_bb78d5be(string absolutePath)
    {
        return AbsolutePathRegex.IsMatch(absolutePath);
    }

    private static bool StartsWithSlash(string path)
    {
        return !string.IsNullOrEmpty(path) && path[0].Equals('/');
    }

    private static bool IsLastIndex(string[] parts, int index)
    {
        return index == parts.Length - 1;
    }

    /// <summary>
    /// Examines a path. If it does not start with slash symbol,
    /// slash symbol will be added to it.
    /// </summary>
    /// <param name="path">a path to check</param>
    /// <returns>a well-formed path</returns>
    public static string c_8ddf84f7(this string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentException("path");
        }

        string result = path;

        if (path[0] != '/')
        {
            result = "/" + result;
        }

        return result;
    }

    /// <summary>
    /// Removes ending slash symbol from a path if it presents.
    /// </summary>
    /// <param name="path">a path to process</param>
    /// <returns>a path without ending slash symbol</returns>
    public static string c_ba02b128(this string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        return path.TrimEnd('/');
    }

    /// <summary>
    /// Strips starting slash symbol from a path if exists.
    /// </summary>
    /// <param name="path">a path to process</param>
    /// <returns>a path without starting slash symbol</returns>
    public static string c_3a871daf(this string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        // Trim beggining '/' symbol
        return path.TrimStart('/');
    }

    public static string c_1892498(params string[] parts)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        // The first part is always taken as the volume name and followed by ":/", e.g.
        // ("fs","a","b") gives "fs:/a/b".
        bool volumeAdded = false;
        for (int index = 0; index < parts.Length; ++index)
        {
            string part = parts[index];

            if (!volumeAdded)
            {
                builder.Append(part);
                builder.Append(':');
                builder.Append('/');
                volumeAdded = true;
                continue;
            }

            string trimmedPart = part;
            if (StartsWithSlash(trimmedPart))
            {
                trimmedPart = trimmedPart.Substring(1);
            }

            builder.Append(trimmedPart);

            //slash at the end for catalogs only
            if (NeedsTrailingSlash(parts, trimmedPart, part, index))
            {
                builder.Append('/');
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Concatenates a list of strings with slashes.
    /// </summary>
    public static string c_cf0206bb(params string[] fullPathParts)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        for (int index = 0; index < fullPathParts.Length; index++)
        {
            var part = fullPathParts[index];

            if (string.IsNullOrEmpty(part))
            {
                continue;
            }

            builder.Append(part);

            // Parts already ending in '/' are not given a second slash, and the last part never
            // gets one.
            if (!c_c9332475(part) && !IsLastIndex(fullPathParts, index))
            {
                builder.Append('/');
            }
        }

        return builder.ToString();
    }

    public static Stream c_2909b184(this string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(path));
    }

    /// <summary>
    /// This method gets a relative path from a given absolute one.
    /// </summary>
    public static string c_c8a3f77c(this string absolutePath)
    {
        if (absolutePath == null)
        {
            throw new ArgumentNullException("absolutePath");
        }

        if (absolutePath == string.Empty)
        {
            return absolutePath;
        }

        bool isCatalog = c_c9332475(absolutePath);
        string catalogPath = c_2eac3bd4(absolutePath);

        // A path with no ":/" has no volume and is returned unchanged.
        int volumeIndex = catalogPath.IndexOf(k, StringComparison.OrdinalIgnoreCase);

        if (volumeIndex == NotFound)
        {
            return absolutePath;
        }

        string relativePath = catalogPath.Substring(volumeIndex + k.Length);

        // The trailing slash was added only to find the volume; it is removed again for
        // non-catalog input.
        if (!isCatalog)
        {
            return c_ba02b128(relativePath);
        }

        return relativePath;
    }

    private static Regex c_d0c10ddb(string mask)
    {
        string pattern = Regex.Escape(mask);
        // Only '*' and '?' become wildcards; everything else matches literally, and the anchors
        // force a whole-name match. Matching is case-sensitive.
        pattern = RegexStart + pattern.Replace(EscapedQuestionMark, ".").Replace(EscapedAsterisk, ".*") + RegexEnd;
        return new Regex(pattern);
    }

    /// <summary>
    /// Filters a sequence of objects using a given mask.
    /// </summary>
    /// <typeparam name="T">a type of the object in a source collection</typeparam>
    /// <param name="source">a source collection to filter</param>
    /// <param name="nameSelector">a function to parse an object name</param>
    /// <param name="mask">a mask to filter with. Possibly contains '*' wild-cards</param>
    /// <returns>a sequence of the filtered objects</returns>
    public static IEnumerable<T> c_4cb8ec66<T>(this IEnumerable<T> source, Func<T, string> nameSelector, string mask)
    {
        if (source == null)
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

        // "*" and the empty mask match every name, so the source is returned without building a
        // regex.
        if ((mask == "*") || mask.Equals(string.Empty))
        {
            return source;
        }

        return c_794c6e80(source, nameSelector, mask);
    }

    /// <summary>
    /// Filters a sequence of names using a given mask.
    /// </summary>
    /// <param name="nodeNames">a source collection of names to filter</param>
    /// <param name="mask">a mask to filter with. Possibly contains '*' wild-cards</param>
    /// <returns>a sequence of the filtered names</returns>
    public static IEnumerable<string> c_be96996e(this IEnumerable<string> nodeNames, string mask)
    {
        if (nodeNames == null)
        {
            throw new ArgumentNullException("nodeNames");
        }

        if (mask == null)
        {
            throw new ArgumentNullException("mask");
        }

        if ((mask == "*") || mask.Equals(string.Empty))
        {
            return nodeNames;
        }

        return FilterNames(nodeNames, mask);
    }

    /// <summary>
    /// Returns an iterator over names of path nodes in a sequential order.
    /// </summary>
    /// <param name="absolutePath">an absolute path to parse</param>
    /// <returns>an iterator over names of path nodes in  a sequential order</returns>
    public static IEnumerable<string> c_90a82a25(string absolutePath)
    {
        if (absolutePath == null)
        {
            throw new ArgumentNullException("absolutePath");
        }

        absolutePath = c_2eac3bd4(absolutePath);

        string[] nodes = absolutePath.Split(new[] { '/' });

        for (int index = 0; index < nodes.Length - SkippedTailCount; index++)
        {
            yield return nodes[index];
        }
    }

    private static IEnumerable<string> FilterNames(IEnumerable<string> nodeNames, string mask)
    {
       
        Regex regex = c_d0c10ddb(mask);
        foreach (string name in nodeNames)
        {
            if (regex.IsMatch(name))
            {
                yield return name;
            }
        }
    }

    /// <summary>
    /// Returns the binary as string without converting to more adequate types.
    /// </summary>
    /// <param name="stream">a stream to convert to a string</param>
    /// <returns>
    /// string which represent a stream with text information or a binary as string
    /// without any conversions.
    /// </returns>
    public static string c_37fdbc11(this Stream stream)
    {
        if (stream == null)
        {
            throw new ArgumentNullException("pathStream");
        }

        // The stream is rewound, so the whole content is read no matter where the caller left it.
        if (stream.Position != 0)
        {
            stream.Position = 0;
        }

        byte[] buffer = new byte[stream.Length];
        // A single Read call is trusted to fill the buffer; the length must fit in an int.
        stream.Read(buffer, 0, (int)stream.Length);

        return System.Text.Encoding.UTF8.GetString(buffer);
    }

    public static Stream c_fd153592(this c_f path)
    {
        return c_f.c_8d5e3d81(path).c_2909b184();
    }

    #region extentions
    public static c_f c_604db82c(this string path, c_f rootPath)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }


        if (c_f.c_eb82d2f8(rootPath, null))
        {
            throw new ArgumentNullException("rootPath");
        }

        // An empty path or a lone "/" maps to the root itself; a path carrying a volume is used as
        // it stands, and any other path is joined under the root.
        if ((path != string.Empty) && (path.Length != 1 || path[0] != '/'))
        {
            return c_f.c_265429ca(c_8ec8e5e9(path)
                ? path
                : rootPath.c_a4ca32f4(c_3a871daf(path)).RootExt);
        }

        return c_f.c_265429ca(rootPath.RootExt);
    }
    #endregion extentions

    #endregion Static Methods
}
