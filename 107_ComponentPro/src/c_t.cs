/*
 * Models a path whose part list, string forms and equality all derive from the stored
 * pathWithEndingSlash text, which string helpers slice into parent, name and extension. Operations
 * that combine, truncate or re-extend a path leave the instance unchanged. They build a new string
 * and pass it to c_265429ca, which constructs a fresh c_t. Instances flagged by useThis act as an
 * empty path: they enumerate no parts, report empty names, and mostly return themselves or fv.
 * Equality and hashing use ordinal case-insensitive comparison, both in Equals and in the
 * PathComparer exposed for collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ComponentPro.IO.FileSystem;

[DefaultMember("Item")]
internal sealed partial class c_t : IEnumerable<string>, IEquatable<c_t>, IEnumerable
{
    /// <summary>
    /// Two paths are equal when they are the same reference, or when both are non-null, have the
    /// same runtime type and have texts that match ignoring case. The hash is 0 when the text is
    /// null.
    /// </summary>
    private sealed class PathComparer : IEqualityComparer<c_t>
    {
        public bool Equals(c_t first, c_t second)
        {
            return object.ReferenceEquals(first, second) || ((first != null && second != null && first.GetType() == second.GetType()) && string.Equals(first.get_PathWithEndingSlash(), second.get_PathWithEndingSlash(), StringComparison.OrdinalIgnoreCase));
        }
        public int GetHashCode(c_t path)
        {
            if (path.get_PathWithEndingSlash() != null) {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(path.get_PathWithEndingSlash());
            }
            return 0;
        }
    }
    private const int SinglePart = 1;
    private const int SingleSeparator = 1;
    public const char a = '/';
    public const char b = ':';
    public const char c = '.';
    public static readonly char[] fp = c_bc.gz;
    private const string RootExtensionMessage = "Could not add extension to the root path.";
    public const string fo = "Invalid Path - ";
    private readonly string beginPath;
    private bool useThis;
    private readonly bool withRoot;
    private readonly NodePath nodePath;
    private static readonly IEqualityComparer<c_t> comparer = new PathComparer();
    /// <summary>
    /// Shared instance built from an empty string. It is returned where a useThis path asks for its
    /// root.
    /// </summary>
    public static c_t fv = new c_t(string.Empty);
    private string pathWithEndingSlash;
    private readonly string rootExt;
    /// <summary>
    /// get_StringEnum calls this delegate anew on every use, so counting, indexing and enumerating
    /// each rebuild the part list.
    /// </summary>
    private readonly Func<IEnumerable<string>> partsProvider;
    public IEnumerator<string> GetEnumerator()
    {
        return this.get_StringEnum().GetEnumerator();
    }
    /// <summary>
    /// Yields nothing for useThis. When c_90a82a25 finds no parts, the whole text is the only part;
    /// otherwise the parts are followed by the c_5a6854f6 result as the last element.
    /// </summary>
    private IEnumerable<string> EnumerateParts()
    {
        if (this.get_UseThis()) {
            yield break;
        }
        string[] parts = this.get_PathWithEndingSlash().c_90a82a25().ToArray<string>();
        if (parts.Length == 0) {
            yield return this.get_PathWithEndingSlash();
            yield break;
        }
        foreach (string part in parts.Concat(new string[] { this.get_PathWithEndingSlash().c_5a6854f6() })) {
            yield return part;
        }
    }
    /// <summary>
    /// Counts by enumerating the parts on each call, and returns 0 for useThis.
    /// </summary>
    public int c_8aa284ef()
    {
        if (!this.get_UseThis()) {
            return this.get_StringEnum().Count<string>();
        }
        return 0;
    }
    /// <summary>
    /// Returns the path made of the first subPathIndex + 1 parts. With parts a, b and c, index 1
    /// joins a and b into a new path, while index 2 returns this. For useThis, index 0 returns
    /// this; without that check the count of 0 would make the index throw.
    /// </summary>
    public c_t c_e7bf7c39(int subPathIndex)
    {
        if (this.get_UseThis() && subPathIndex == 0) {
            return this;
        }
        int lastIndex = this.c_8aa284ef() - 1;
        if (subPathIndex < 0 || subPathIndex > lastIndex) {
            throw new ArgumentOutOfRangeException("subPathIndex");
        }
        if (subPathIndex == lastIndex) {
            return this;
        }
        int count = subPathIndex + 1;
        string[] parts = this.get_StringEnum().Take(count).ToArray<string>();
        string path = c_bc.c_cf0206bb(parts);
        return c_t.c_265429ca(path);
    }
    public NodePath c_608951c1()
    {
        return this.nodePath;
    }
    /// <summary>
    /// Prefixes '/' to the c_c8a3f77c form of rootExt.
    /// </summary>
    public string c_cfe5aeaf()
    {
        if (this.get_UseThis()) {
            return string.Empty;
        }
        return '/' + this.rootExt.c_c8a3f77c();
    }
    /// <summary>
    /// Combines path with parts through c_q.c_6e54a346 and c_1892498 before delegating to the
    /// single-argument overload.
    /// </summary>
    public static c_t c_265429ca(string path, params string[] parts)
    {
        return c_t.c_265429ca(c_q.c_6e54a346<string>(parts, path).ToArray<string>().c_1892498());
    }
    /// <summary>
    /// Appends one part with c_bc.c_cf0206bb. A null or empty part is rejected.
    /// </summary>
    public c_t c_a4ca32f4(string pathPart)
    {
        if (this.get_UseThis()) {
            return this;
        }
        if (string.IsNullOrEmpty(pathPart)) {
            throw new ArgumentException("pathPart");
        }
        string[] parts = new string[2];
        parts[0] = this.get_PathWithEndingSlash();
        parts[1] = pathPart;
        return c_t.c_265429ca(c_bc.c_cf0206bb(parts));
    }
    /// <summary>
    /// Replaces the extension: c_19a392fe strips it first, then c_87d82413 adds the new one.
    /// </summary>
    public c_t c_4f0b1ed2(string extension)
    {
        return this.c_19a392fe().c_87d82413(extension);
    }
    /// <summary>
    /// Rejects root paths and empty extensions, and adds a leading dot when it is missing, so txt
    /// becomes .txt. A trailing dot on the c_ba02b128 text is dropped first, so name. plus txt
    /// gives name.txt rather than name..txt.
    /// </summary>
    public c_t c_87d82413(string extension)
    {
        if (this.get_UseThis()) {
            return this;
        }
        if (this.withRoot) {
            throw new NodePathException("Could not add extension to the root path.");
        }
        if (string.IsNullOrEmpty(extension)) {
            throw new ArgumentException("extension");
        }
        string dotted = extension;
        if (dotted[0] != '.') {
            dotted = '.' + dotted;
        }
        string text = this.get_PathWithEndingSlash().c_ba02b128();
        if (text[text.Length - 1] == '.') {
            text = text.Substring(0, text.Length - 1);
        }
        return c_t.c_265429ca(text + dotted);
    }
    public static c_t c_85a85a61(params string[] parts)
    {
        return c_t.c_265429ca(c_bc.c_cf0206bb(parts));
    }
    /// <summary>
    /// A plain case-insensitive text prefix test. A useThis argument matches only a useThis
    /// instance.
    /// </summary>
    public bool c_1701823f(c_t otherPath)
    {
        if (c_t.c_eb82d2f8(otherPath, null)) {
            throw new ArgumentNullException("otherPath");
        }
        if (otherPath.get_UseThis()) {
            return this.get_UseThis();
        }
        return !this.get_UseThis() && this.get_PathWithEndingSlash().StartsWith(otherPath.get_PathWithEndingSlash(), StringComparison.OrdinalIgnoreCase);
    }
    /// <summary>
    /// True for null or for a useThis path.
    /// </summary>
    public static bool c_eb82d2f8(c_t path)
    {
        return c_t.c_eb82d2f8(path, null) || path.get_UseThis();
    }
    /// <summary>
    /// When an extension is present and c_96bc7fd9 is false, the path is rebuilt from the
    /// c_8661f369 parent, passed through c_2eac3bd4, followed by the c_7ca4c233 text. Otherwise
    /// this is returned.
    /// </summary>
    public c_t c_19a392fe()
    {
        if (this.get__hasExtension() && !this.get_PathWithEndingSlash().c_96bc7fd9()) {
            string[] parts = new string[1];
            parts[0] = this.get_PathWithEndingSlash().c_8661f369().c_2eac3bd4() + this.get_PathWithEndingSlash().c_7ca4c233();
            return c_t.c_265429ca(c_bc.c_cf0206bb(parts));
        }
        return this;
    }
    /// <summary>
    /// Uses the rootExt of path as the first element before the parts.
    /// </summary>
    public static c_t c_6a0449a5(c_t path, params string[] parts)
    {
        return c_t.c_265429ca(c_bc.c_cf0206bb(c_q.c_6e54a346<string>(parts, path.get_RootExt()).ToArray<string>()));
    }
    /// <summary>
    /// object.Equals returns true when both are null and otherwise calls the overridden Equals, so
    /// this compares by value.
    /// </summary>
    public static bool c_eb82d2f8(c_t first, c_t second)
    {
        return object.Equals(first, second);
    }
    public static bool c_78619600(c_t first, c_t second)
    {
        return !object.Equals(first, second);
    }
    /// <summary>
    /// Requires other to be non-null and its text to match ignoring case. The runtime type is
    /// checked only by the object overload.
    /// </summary>
    public bool Equals(c_t other)
    {
        return c_t.c_78619600(other, null) && other.get_PathWithEndingSlash().Equals(this.get_PathWithEndingSlash(), StringComparison.OrdinalIgnoreCase);
    }
    public override bool Equals(object other)
    {
        return !object.ReferenceEquals(null, other) && (object.ReferenceEquals(this, other) || (other.GetType() == base.GetType() && this.Equals((c_t)other)));
    }
    /// <summary>
    /// Uses the same case-insensitive comparer as Equals, so equal paths hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return StringComparer.OrdinalIgnoreCase.GetHashCode(this.get_PathWithEndingSlash());
    }
    public static string c_8d5e3d81(c_t path)
    {
        return path.get_RootExt();
    }
    public static c_t c_265429ca(string path)
    {
        return new c_t(path);
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return ((IEnumerable<string>)this).GetEnumerator();
    }
    /// <summary>
    /// Returns rootExt, not the stored path text.
    /// </summary>
    public override string ToString()
    {
        return this.get_RootExt();
    }
    public bool get__hasExtension()
    {
        return !string.IsNullOrEmpty(this.get_WithDotSlash());
    }
    public bool get_UseThis()
    {
        return this.useThis;
    }
    private void set_UseThis(bool value)
    {
        this.useThis = value;
    }
    public bool get_WithRoot()
    {
        return this.withRoot;
    }
    public static IEqualityComparer<c_t> get_SeldaniaIEqualityComparerG1()
    {
        return c_t.comparer;
    }
    /// <summary>
    /// Returns empty for useThis and "/" for a root path, otherwise the c_5a6854f6 text. The marker
    /// *______EOF______* is mapped to empty.
    /// </summary>
    public string get_EofSig()
    {
        if (this.get_UseThis()) {
            return string.Empty;
        }
        if (this.get_WithRoot()) {
            return "/";
        }
        string text = this.get_PathWithEndingSlash().c_5a6854f6();
        if (!text.Equals("*______EOF______*", StringComparison.OrdinalIgnoreCase)) {
            return text;
        }
        return string.Empty;
    }
    public string get_BeginPath()
    {
        return this.beginPath;
    }
    public string get_RootExt()
    {
        return this.rootExt;
    }
    public string get_WithDotSlash()
    {
        if (!this.get_UseThis()) {
            return this.get_PathWithEndingSlash().c_efbd0a15();
        }
        return string.Empty;
    }
    /// <summary>
    /// Like get_EofSig, but built from the c_7ca4c233 text.
    /// </summary>
    public string get_EofText()
    {
        if (this.get_UseThis()) {
            return string.Empty;
        }
        if (this.get_WithRoot()) {
            return "/";
        }
        string text = this.get_PathWithEndingSlash().c_7ca4c233();
        if (!text.Equals("*______EOF______*", StringComparison.OrdinalIgnoreCase)) {
            return text;
        }
        return string.Empty;
    }
    /// <summary>
    /// Appends ':' to the c_1e3e0964 text and passes the result through c_2eac3bd4 before building
    /// the path.
    /// </summary>
    public c_t get_RootWithColon()
    {
        if (this.get_UseThis()) {
            return c_t.fv;
        }
        return c_t.c_265429ca((this.get_FileAbsoluteEofRef() + ':').c_2eac3bd4());
    }
    /// <summary>
    /// Wraps the c_8661f369 text in a new path when c_96bc7fd9 is false; otherwise returns fv.
    /// </summary>
    public c_t get_RootEx()
    {
        if (!this.get_UseThis() && !this.get_PathWithEndingSlash().c_96bc7fd9()) {
            string text = this.get_PathWithEndingSlash().c_8661f369();
            return c_t.c_265429ca(text);
        }
        return c_t.fv;
    }
    public string get_FileAbsoluteEofRef()
    {
        if (!this.get_UseThis()) {
            return this.get_PathWithEndingSlash().c_1e3e0964();
        }
        return string.Empty;
    }
    /// <summary>
    /// Enumerates the parts up to index on every call, and throws when index is out of range.
    /// </summary>
    public string get_Item(int index)
    {
        return this.get_StringEnum().ElementAt(index);
    }
    private string get_PathWithEndingSlash()
    {
        return this.pathWithEndingSlash;
    }
    private void set_PathWithEndingSlash(string value)
    {
        this.pathWithEndingSlash = value;
    }
    public IEnumerable<string> get_StringEnum()
    {
        return this.partsProvider();
    }
}
