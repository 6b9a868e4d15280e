namespace ComponentPro.IO.FileSystem
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Node path provides patch parsing and creating regardless
    /// of the operating system.
    /// </summary>
    public sealed class NodePath : IEnumerable<string>, IEquatable<NodePath>
    {
        /// <summary>
        /// comparer that compares absolute path
        /// </summary>
        private static readonly IEqualityComparer<NodePath> ComparerInstance = new NodePathComparer();

        /// <summary>
        /// Gets the comparer that compares absolute path.
        /// </summary>
        public static IEqualityComparer<NodePath> Comparer
        {
            get
            {
                return ComparerInstance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodePath"/> class.
        /// </summary>
        /// <param name="stringPath">
        /// The string path.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="stringPath"/> cannot be empty.
        /// </exception>
        public NodePath(string stringPath)
        {
            // Null is rejected. The empty string is accepted, skips validation and gives an empty
            // path.
            if (stringPath == null)
            {
                throw new ArgumentNullException("stringPath");
            }

            if (stringPath.Equals(string.Empty))
            {
                // Empty input returns before ParsePath. This lets the static Empty field be built
                // without relying on fields that are initialized after it.
                this.Root = NodePathParser.Empty;
                return;
            }

            this.ParsePath(stringPath);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodePath"/> class.
        /// </summary>
        /// <param name="absolutePath">
        /// The absolute path.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="absolutePath"/> cannot be empty.</exception>
        internal NodePath(NodePathParser absolutePath)
        {
            // This is the only check on a parser-built path; no string validation runs on it.
            if (NodePathParser.AreEqual(absolutePath, null))
            {
                throw new ArgumentNullException("absolutePath");
            }

            this.Root = absolutePath;
        }

        /// <summary>
        /// The add extension.
        /// </summary>
        /// <param name="extension">
        /// The extension.
        /// </param>
        /// <returns>
        /// The <see cref="NodePath"/>.
        /// </returns>
        public NodePath AddExtension(string extension)
        {
            return new NodePath(this.Root.WithExtension(extension));
        }

        /// <summary>
        /// The add path part.
        /// </summary>
        /// <param name="pathPart">
        /// The path part.
        /// </param>
        /// <returns>
        /// The <see cref="NodePath"/>.
        /// </returns>
        public NodePath AddPathPart(string pathPart)
        {
            return new NodePath(this.Root.Append(pathPart));
        }

        /// <summary>
        /// The change extension.
        /// </summary>
        /// <param name="extension">
        /// The extension.
        /// </param>
        /// <returns>
        /// The <see cref="NodePath"/>.
        /// </returns>
        public NodePath ChangeExtension(string extension)
        {
            // For a root path, RemoveExtension returns the path unchanged, so the new extension is
            // added to the root as it is.
            return this.RemoveExtension().AddExtension(extension);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="System.Collections.Generic.IEnumerator{T}"/> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<string> GetEnumerator()
        {
            return this.PathParts.GetEnumerator();
        }

        /// <summary>
        /// The combine.
        /// </summary>
        /// <param name="pathParts">
        /// The path parts.
        /// </param>
        /// <returns>
        /// The <see cref="NodePath"/>.
        /// </returns>
        public static NodePath Combine(params string[] pathParts)
        {
            return (NodePath)NodePathUtility.Combine(pathParts);
        }

        /// <summary>
        /// The throw exception.
        /// </summary>
        /// <param name="nameEn">
        /// The name en.
        /// </param>
        /// <exception cref="NodePathException">
        /// </exception>
        private static void ThrowException(string nameEn)
        {
            throw new NodePathException(string.Concat("Invalid Path - ", nameEn, "."));
        }

        /// <summary>
        /// The parse path.
        /// </summary>
        /// <param name="stringPath">
        /// The string path.
        /// </param>
        /// <exception cref="NodePathException">
        /// </exception>
        private void ParsePath(string stringPath)
        {
            // Validation runs before normalization, so IsValidPath sees the raw string exactly as
            // supplied.
            if (!NodePathUtility.IsValidPath(stringPath))
            {
                ThrowException(stringPath);
            }

            try
            {
                // The parser input begins with PlaceholderName, placed ahead of the normalized
                // path.
                this.Root = NodePathParser.Parse(PlaceholderName, new[] { NodePathUtility.Normalize(stringPath) });
            }
            catch (NodePathException)
            {
                // Parser failures are rethrown with the offending string in the message, for
                // example "Invalid Path - x.".
                ThrowException(stringPath);
            }
        }

        internal NodePathParser GetAbsolutePath()
        {
            return this.Root;
        }

        /// <summary>
        /// The equals.
        /// </summary>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool Equals(NodePath other)
        {
            // "other != null" goes through the overloaded operator, which reaches object.Equals
            // and tests for null before calling any member, so it does not recurse. Paths are
            // compared through BeginWithSlash, ordinally and ignoring case, so paths that differ
            // only in letter case are equal.
            return other != null && this.BeginWithSlash.Equals(other.BeginWithSlash, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The equals.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return obj != null && (ReferenceEquals(this, obj) || (obj.GetType() == this.GetType() && this.Equals((NodePath)obj)));
        }

        /// <summary>
        /// The get hash code.
        /// </summary>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.BeginWithSlash);
        }

        /// <summary>
        /// Gets invalid name chars.
        /// </summary>
        /// <returns>
        /// </returns>
        public static char[] GetInvalidFileNameChars()
        {
            return InvalidFileNameChars;
        }

        /// <summary>
        /// The get sub path.
        /// </summary>
        /// <param name="subPathEndIndex">
        /// The sub path end index.
        /// </param>
        /// <returns>
        /// The <see cref="NodePath"/>.
        /// </returns>
        public NodePath GetSubPath(int subPathEndIndex)
        {
            // The index is shifted by one to follow the parser's numbering, which counts one more
            // leading element than PathParts does (see PathPartsCount).
            var index = subPathEndIndex + 1;
            return new NodePath(this.Root.GetSubPath(index));
        }

        /// <summary>
        /// The is null or empty.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        ///  The <see cref="bool" />.
        /// </returns>
        public static bool IsNullOrEmpty(NodePath path)
        {
            // Both a null reference and an empty path count as empty.
            return path == null || path.IsEmpty;
        }

        /// <summary>
        /// Determines whether the specified <see cref="NodePath"/> is equal to this instance.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="NodePath"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator ==(NodePath left, NodePath right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// The operator.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// </returns>
        public static explicit operator string(NodePath path)
        {
            // A null path throws NullReferenceException here.
            return path.StringPath;
        }

        /// <summary>
        /// The operator.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// </returns>
        public static implicit operator NodePath(string path)
        {
            // Because this conversion is implicit, any string used where a NodePath is expected is
            // validated. Null throws ArgumentNullException, and an empty string gives an empty
            // path.
            return new NodePath(path);
        }

        /// <summary>
        /// The operator.
        /// </summary>
        /// <param name="left">
        /// The left.
        /// </param>
        /// <param name="right">
        /// The right.
        /// </param>
        /// <returns>
        ///  The <see cref="bool" />.
        /// </returns>
        public static bool operator !=(NodePath left, NodePath right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// The remove extension.
        /// </summary>
        /// <returns>
        /// The <see cref="NodePath"/>.
        /// </returns>
        public NodePath RemoveExtension()
        {
            // A root path is returned as the same instance, with nothing stripped.
            if (this.Root.WithRoot)
            {
                return this;
            }

            return new NodePath(this.Root.WithoutExtension());
        }

        /// <summary>
        /// The starts with.
        /// </summary>
        /// <param name="otherPath">
        /// The other path.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public bool StartsWith(NodePath otherPath)
        {
            if (otherPath == null)
            {
                throw new ArgumentNullException("otherPath");
            }

            // When both paths are non-empty, this is a case-insensitive string prefix test on
            // BeginWithSlash.
            if (!this.IsEmpty && !otherPath.IsEmpty)
            {
                return this.BeginWithSlash.StartsWith(otherPath.BeginWithSlash, StringComparison.OrdinalIgnoreCase);
            }

            // Otherwise the result is true only when both paths are empty. An empty path never
            // starts with a non-empty one, nor the other way round.
            return otherPath.IsEmpty && this.IsEmpty;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<string>)this).GetEnumerator();
        }

        /// <summary>
        /// The this to string value of node path.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            return this.StringPath;
        }

        /// <summary>
        /// Gets <see cref="BeginWithSlash"/>.
        /// </summary> 
        /// <returns>
        /// </returns>
        private string BeginWithSlash
        {
            get
            {
                // This canonical form feeds equality, hashing and StartsWith. It is the empty
                // string for an empty path and RootDirectoryName for the root. Otherwise it is the
                // string path with its separators trimmed and a single separator put in front.
                if (this.IsEmpty)
                {
                    return string.Empty;
                }

                if (this.Root.WithRoot)
                {
                    return RootDirectoryName;
                }

                return NodePathUtility.PrependSeparator(NodePathUtility.TrimSeparators(this.StringPath));
            }
        }

        /// <summary>
        /// Gets the file extension if available.
        /// </summary>
        /// <value>
        /// </value>
        public string Extension
        {
            get
            {
                return this.Root.WithDotSlash;
            }
        }

        /// <summary>
        /// Gets the name of the file(with extension) if available.
        /// </summary>
        /// <value>
        /// </value>
        public string FileName
        {
            get
            {
                // The root has no file name, so an empty string is returned instead of the
                // parser's value.
                if (this.Root.WithRoot)
                {
                    return string.Empty;
                }

                return this.Root.EofSig;
            }
        }

        /// <summary>
        /// Gets the name of the file without extension if available.
        /// </summary>
        /// <value>
        /// </value>
        public string FileNameWithoutExtension
        {
            get
            {
                // For the root, an empty string is returned here as well.
                if (this.Root.WithRoot)
                {
                    return string.Empty;
                }

                return this.Root.EofText;
            }
        }

        /// <summary>
        /// Gets a value indicating whether file path has an extension or including extension provided forcefully.
        /// </summary>
        /// <value>
        /// </value>
        public bool HasExtension
        {
            get
            {
                return this.Root._hasExtension;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// The is empty.
        /// </value>
        public bool IsEmpty
        {
            get
            {
                return this.Root.UseThis;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is root path.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if this instance is root path, otherwise false.
        /// </value>
        public bool IsRootPath
        {
            get
            {
                return this.Root.WithRoot;
            }
        }

        /// <summary>
        /// Gets a specific part of the path.
        /// </summary>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <returns>
        /// The <see cref="System.String"/>.
        /// </returns>
        public string this[int index]
        {
            get
            {
                // ElementAt walks the sequence, so the cost grows with index. An index outside 0
                // to PathPartsCount - 1 throws ArgumentOutOfRangeException.
                return this.PathParts.ElementAt(index);
            }
        }

        /// <summary>
        /// Gets the parent absolute path as <see cref="NodePath"/>.
        /// </summary>
        /// <value>
        /// </value>
        public NodePath ParentPath
        {
            get
            {
                return new NodePath(this.Root.RootEx);
            }
        }

        /// <summary>
        /// Gets the absolute path parts in the original order.
        /// </summary>
        /// <value>
        /// </value>
        public IEnumerable<string> PathParts
        {
            get
            {
                // The first element of StringEnum is never exposed as a path part. PathPartsCount
                // subtracts that same element, so the two always agree.
                return this.Root.StringEnum.Skip(1);
            }
        }

        /// <summary>
        /// Gets the absolute path parts length.
        /// </summary>
        /// <value>
        /// The path parts count.
        /// </value>
        public int PathPartsCount
        {
            get
            {
                // This guards the subtraction so that a parser with no elements reports 0 rather
                // than -1. A parser with 3 elements reports 2 parts.
                if (this.Root.GetPartCount() != 0)
                {
                    return this.Root.GetPartCount() - 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets <see cref="Root"/>.
        /// </summary> 
        /// <returns>
        /// </returns>
        private NodePathParser Root { get; set; }

        /// <summary>
        /// Gets the string path.
        /// </summary>
        /// <value>
        /// </value>
        public string StringPath
        {
            get
            {
                return this.Root.BeginPath;
            }
        }

        /// <summary>
        /// The empty.
        /// </summary>
        public static readonly NodePath Empty = new NodePath(string.Empty);

        /// <summary>
        /// The <see cref="DirectorySeparator"/>.
        /// </summary>
        public const char DirectorySeparator = '/';

        /// <summary>
        /// The invalid file name chars.
        /// </summary>
        private static readonly char[] InvalidFileNameChars = NodePathParser.InvalidFileNameChars;

        /// <summary>
        /// The <see cref="FirstPartIndex"/>.
        /// </summary>
        private const int FirstPartIndex = 1;

        /// <summary>
        /// The <see cref="SubPathOffset"/>.
        /// </summary>
        private const int SubPathOffset = 1;

        /// <summary>
        /// The <see cref="RootDirectoryName"/>.
        /// </summary>
        public const string RootDirectoryName = "/";

        /// <summary>
        /// The <see cref="PlaceholderName"/>.
        /// </summary>
        private const string PlaceholderName = "placeholder";

        #region Nested type: NodePathComparer

        /// <summary>
        /// NodePath comparer by absolute path
        /// </summary>
        private sealed class NodePathComparer : IEqualityComparer<NodePath>
        {
            public bool Equals(NodePath x, NodePath y)
            {
                // This follows the same rule as NodePath.Equals without going through the
                // operators: reference equality first, then the null checks, then a
                // case-insensitive comparison of BeginWithSlash.
                return ReferenceEquals(x, y)
                       || (!ReferenceEquals(null, x) && !ReferenceEquals(null, y) && x.GetType() == y.GetType()
                           && string.Equals(x.BeginWithSlash, y.BeginWithSlash, StringComparison.OrdinalIgnoreCase));
            }

            public int GetHashCode(NodePath obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.BeginWithSlash);
            }
        }

        #endregion
    }
}
