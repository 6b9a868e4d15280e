/*
 * Holds one path and hands out derived paths, each built as a new instance through c_265429ca,
 * while the string work is done by c_bc helpers. Equals, GetHashCode and the shared PathComparer
 * all compare the stored pathWithEndingSlash text ignoring case, so instances differing only in
 * letter case are equal and hash alike. When useThis is set, most queries short-circuit: strings
 * come back empty, the builders return this, and get_RootWithColon and get_RootEx return the
 * shared instance fv.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

[DefaultMember("Item")]
internal sealed partial class c_t : IEnumerable<string>, IEquatable<c_t>, IEnumerable
{
    public IEnumerator<string> GetEnumerator()
    {
        return this.get_StringEnum().GetEnumerator();
    }

    /// <summary>
    /// Creates the iterator in state -2 with its owner set. That state lets the first GetEnumerator
    /// call on the same thread reuse this object instead of making a copy.
    /// </summary>
    private IEnumerable<string> EnumerateParts()
    {
        c_t.c_a enumerator = new c_t.c_a(-2);
        enumerator.owner = this;
        return enumerator;
    }

    public ComponentPro.IO.FileSystem.NodePath c_608951c1()
    {
        return this.nodePath;
    }

    public string c_cfe5aeaf()
    {
        if (this.get_UseThis())
        {
            return string.Empty;
        }
        return '/' + c_bc.c_c8a3f77c(this.rootExt);
    }

    /// <summary>
    /// With useThis set, the part is ignored, even when null or empty, and this is returned.
    /// Otherwise a null or empty part throws before the two are joined by c_bc.c_cf0206bb.
    /// </summary>
    public c_t c_a4ca32f4(string pathPart)
    {
        if (this.get_UseThis())
        {
            return this;
        }
        if (string.IsNullOrEmpty(pathPart))
        {
            throw new ArgumentException("pathPart");
        }
        return c_t.c_265429ca(c_bc.c_cf0206bb(this.get_PathWithEndingSlash(), pathPart));
    }

    /// <summary>
    /// c_19a392fe runs first, so the new extension is added to its result rather than to this path.
    /// </summary>
    public c_t c_4f0b1ed2(string extension)
    {
        return this.c_19a392fe().c_87d82413(extension);
    }

    /// <summary>
    /// A root path throws NodePathException. The extension gets a leading dot if it lacks one, and
    /// a trailing dot on the base is dropped, so a base ending in name. with txt gives name.txt
    /// rather than name..txt.
    /// </summary>
    public c_t c_87d82413(string extension)
    {
        if (this.get_UseThis())
        {
            return this;
        }
        if (this.withRoot)
        {
            throw new ComponentPro.IO.FileSystem.NodePathException("Could not add extension to the root path.");
        }
        if (string.IsNullOrEmpty(extension))
        {
            throw new ArgumentException("extension");
        }
        string text = extension;
        if (text[0] != '.')
        {
            text = '.' + text;
        }
        string text2 = c_bc.c_ba02b128(this.get_PathWithEndingSlash());
        if (text2[text2.Length - 1] == '.')
        {
            text2 = text2.Substring(0, text2.Length - 1);
        }
        return c_t.c_265429ca(text2 + text);
    }

    public static c_t c_85a85a61(params string[] parts)
    {
        return c_t.c_265429ca(c_bc.c_cf0206bb(parts));
    }

    /// <summary>
    /// True when this path's stored text starts with the other's, ignoring case; for example, /a/b/
    /// lies under /a/. If the other has useThis set, the result is this path's own useThis flag,
    /// and a useThis path is never under a normal one. A null argument throws.
    /// </summary>
    public bool c_1701823f(c_t otherPath)
    {
        if (c_t.c_eb82d2f8(otherPath, null))
        {
            throw new ArgumentNullException("otherPath");
        }
        return otherPath.get_UseThis() ? this.get_UseThis() : (!this.get_UseThis() && this.get_PathWithEndingSlash().StartsWith(otherPath.get_PathWithEndingSlash(), StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// True for null and for a useThis instance; the two-argument overload goes through
    /// object.Equals, so null on either side is handled.
    /// </summary>
    public static bool c_eb82d2f8(c_t path)
    {
        return c_t.c_eb82d2f8(path, null) || path.get_UseThis();
    }

    public c_t c_19a392fe()
    {
        if (this.get__hasExtension() && !c_bc.c_96bc7fd9(this.get_PathWithEndingSlash()))
        {
            return c_t.c_265429ca(c_bc.c_cf0206bb(c_bc.c_2eac3bd4(c_bc.c_8661f369(this.get_PathWithEndingSlash())) + c_bc.c_7ca4c233(this.get_PathWithEndingSlash())));
        }
        return this;
    }

    public static bool c_eb82d2f8(c_t left, c_t right)
    {
        return object.Equals(left, right);
    }

    public static bool c_78619600(c_t left, c_t right)
    {
        return !object.Equals(left, right);
    }

    /// <summary>
    /// c_78619600(other, null) is true only for a non-null argument, because object.Equals reaches
    /// the override below, which returns false for null. The stored texts are then compared
    /// ignoring case.
    /// </summary>
    public bool Equals(c_t other)
    {
        return c_t.c_78619600(other, null) && other.get_PathWithEndingSlash().Equals(this.get_PathWithEndingSlash(), StringComparison.OrdinalIgnoreCase);
    }

    public override bool Equals(object obj)
    {
        return !object.ReferenceEquals(null, obj) && (object.ReferenceEquals(this, obj) || (obj.GetType() == base.GetType() && this.Equals((c_t)obj)));
    }

    /// <summary>
    /// Uses the same ignore-case comparer as Equals, so /A/ and /a/ give one hash code, as equal
    /// instances must.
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

    public bool get__hasExtension()
    {
        return !string.IsNullOrEmpty(this.get_WithDotSlash());
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    public override string ToString()
    {
        return this.get_RootExt();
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

    public static IEqualityComparer<c_t> get_CproIEqualityComparerG1()
    {
        return c_t.pathComparer;
    }

    /// <summary>
    /// Root paths give / and useThis gives empty. Otherwise the c_bc.c_5a6854f6 result is returned,
    /// except that a result equal in any case to the marker *______EOF______* becomes empty.
    /// get_EofText follows the same steps with c_bc.c_7ca4c233.
    /// </summary>
    public string get_EofSig()
    {
        if (this.get_UseThis())
        {
            return string.Empty;
        }
        if (this.get_WithRoot())
        {
            return "/";
        }
        string text = c_bc.c_5a6854f6(this.get_PathWithEndingSlash());
        return text.Equals("*______EOF______*", StringComparison.OrdinalIgnoreCase) ? string.Empty : text;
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
        if (!this.get_UseThis())
        {
            return c_bc.c_efbd0a15(this.get_PathWithEndingSlash());
        }
        return string.Empty;
    }

    public string get_EofText()
    {
        if (this.get_UseThis())
        {
            return string.Empty;
        }
        if (this.get_WithRoot())
        {
            return "/";
        }
        string text = c_bc.c_7ca4c233(this.get_PathWithEndingSlash());
        return text.Equals("*______EOF______*", StringComparison.OrdinalIgnoreCase) ? string.Empty : text;
    }

    /// <summary>
    /// Appends a colon to get_FileAbsoluteEofRef, runs it through c_bc.c_2eac3bd4 and wraps the
    /// result; useThis gives fv.
    /// </summary>
    public c_t get_RootWithColon()
    {
        if (this.get_UseThis())
        {
            return c_t.fv;
        }
        return c_t.c_265429ca(c_bc.c_2eac3bd4(this.get_FileAbsoluteEofRef() + ':'));
    }

    public c_t get_RootEx()
    {
        if (!this.get_UseThis() && !c_bc.c_96bc7fd9(this.get_PathWithEndingSlash()))
        {
            return c_t.c_265429ca(c_bc.c_8661f369(this.get_PathWithEndingSlash()));
        }
        return c_t.fv;
    }

    public string get_FileAbsoluteEofRef()
    {
        if (!this.get_UseThis())
        {
            return c_bc.c_1e3e0964(this.get_PathWithEndingSlash());
        }
        return string.Empty;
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
        return this.stringEnum.Invoke();
    }

    private const int SeparatorLength = 1;

    private const int ExtensionSeparatorLength = 1;

    /// <summary>
    /// Refers to the same array as c_bc.gz, so a change to an element through either name is seen
    /// through both.
    /// </summary>
    public static readonly char[] fp = c_bc.gz;

    private const string RootExtensionError = "Could not add extension to the root path.";

    private readonly string beginPath;

    private bool useThis;

    private readonly bool withRoot;

    private static readonly IEqualityComparer<c_t> pathComparer = new c_t.PathComparer();

    public const char a = '/';

    public const char b = ':';

    public const char c = '.';

    private readonly ComponentPro.IO.FileSystem.NodePath nodePath;

    /// <summary>
    /// Built from an empty string. get_RootWithColon and get_RootEx return it for useThis paths,
    /// and get_RootEx also returns it when c_bc.c_96bc7fd9 holds.
    /// </summary>
    public static c_t fv = new c_t(string.Empty);

    private string pathWithEndingSlash;

    private readonly string rootExt;

    private readonly c_l<IEnumerable<string>> stringEnum;

    public const string fo = "Invalid Path - ";

    private sealed partial class c_a : IEnumerable<string>, IEnumerator<string>, IDisposable, IEnumerable, IEnumerator
    {
        public c_a(int state)
        {
            this.state = state;
            this.initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Reuses this object only on its first enumeration, on the creating thread and while still
        /// in state -2, moving it to state 0. Any other call gets a fresh c_a in state 0 that
        /// copies only owner.
        /// </summary>
        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            c_t.c_a enumerator;
            if (Thread.CurrentThread.ManagedThreadId == this.initialThreadId && this.state == -2)
            {
                this.state = 0;
                enumerator = this;
            }
            else
            {
                enumerator = new c_t.c_a(0);
                enumerator.owner = this.owner;
            }
            return enumerator;
        }

        private void ReleasePartEnumerator()
        {
            this.state = -1;
            if (this.partEnumerator != null)
            {
                this.partEnumerator.Dispose();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<string>)this).GetEnumerator();
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only states 2 and 3 hold a part enumerator to release; ReleasePartEnumerator marks the
        /// object finished with -1 before disposing it.
        /// </summary>
        void IDisposable.Dispose()
        {
            switch (this.state)
            {
                case 2:
                case 3:
                    this.ReleasePartEnumerator();
                    break;
            }
        }

        string IEnumerator<string>.Current
        {
            get
            {
                return this.current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return this.current;
            }
        }

        private int initialThreadId;

        private int state;

        public IEnumerable<string> source;

        private string current;

        public string[] parts;

        public IEnumerator<string> partEnumerator;

        public string part;

        public c_t owner;
    }

    private sealed class PathComparer : IEqualityComparer<c_t>
    {
        public bool Equals(c_t left, c_t right)
        {
            // Same rule as c_t.Equals: the same reference matches and null matches only null.
            // Otherwise the types must agree and the stored texts must match ignoring case.
            return object.ReferenceEquals(left, right) || (!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null) && left.GetType() == right.GetType() && string.Equals(left.get_PathWithEndingSlash(), right.get_PathWithEndingSlash(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A null stored text hashes to 0 rather than reaching the comparer, which throws on null.
        /// </summary>
        public int GetHashCode(c_t path)
        {
            if (path.get_PathWithEndingSlash() == null)
            {
                return 0;
            }
            return StringComparer.OrdinalIgnoreCase.GetHashCode(path.get_PathWithEndingSlash());
        }
    }
}
