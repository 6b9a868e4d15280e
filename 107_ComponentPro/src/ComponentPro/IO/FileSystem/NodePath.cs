namespace ComponentPro.IO.FileSystem
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    ///     The abstraction for absolute or relative file system path and provides partial manipulation.
    /// </summary>
    /// <remarks>
    ///     It presents an abstarction over <see cref="string" />. It's immutable object;
    ///     but we could create a new instance by calling one of the Manipulation Members.
    /// </remarks>
    public sealed class NodePath : IEnumerable<string>, IEquatable<NodePath>
    {
        /// <summary>
        /// Holds the parsed path; every public member reads it through Root, and the empty path is
        /// represented by PathElement.Empty rather than by null.
        /// </summary>
        private PathElement root;

        /// <summary>
        /// Neither offset constant is read in the code shown.
        /// </summary>
        private const int PartOffset = 1;
        private const int IndexOffset = 1;
        /// <summary>
        /// Not read in the code shown; Parse uses its own local separator constant instead.
        /// </summary>
        private const string SeparatorPlaceholder = "placeholder";

        /// <summary>
        ///     Defines the preferred separator for URL and absolute and relative paths.
        /// </summary>
        /// <remarks>
        ///     This constant is used internally when mapping the obtained paths not matter whether the Operating System
        ///     is Windows or Unix (Linux). For the input paths that use back slash ('\') characters, we have code to handle it.
        /// </remarks>
        public const char DirectorySeparator = '/';

        /// <summary>
        ///     Defines the root directory name (e.g., '/').
        /// </summary>
        /// <remarks>
        ///     For Windows platform, this is '/' for URL file system, otherwise it is the standard drive separated by back slash,
        ///     i.e., 'C:\'.
        ///     For Unix platform, this is '/' too.
        /// </remarks>
        public const string RootDirectoryName = "/";

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="NodePath" /> type with specific path.
        /// </summary>
        /// <param name="stringPath">The string path to specifyde as a file or directory fully qualified path.</param>
        /// <remarks>
        ///     <para>
        ///         The <paramref name="stringPath" /> should be a right fully qualified path based on URL file system. The backslash ("\") could be used as path separator in the path, too.
        ///     </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="stringPath" /> is <see langword="null" />.
        /// </exception>
        public NodePath(string stringPath)
        {
            // Only null is rejected here; the empty string takes the next branch and yields an
            // empty path without going through validation.
            if (stringPath == null)
            {
                throw new ArgumentNullException("stringPath");
            }

            // Skips Parse because PathHelper.IsValid is not asked about an empty string; Empty and
            // implicit conversion from "" both rely on this branch.
            if (stringPath.Equals(string.Empty))
            {
                Root = PathElement.Empty;
                return;
            }

            Parse(stringPath);
        }

        /// <summary>
        /// Wraps an already parsed element without reparsing; the manipulation members build their
        /// results through this constructor.
        /// </summary>
        internal NodePath(PathElement absolutePath)
        {
            // PathElement.AreEqual is used instead of == so that a user-defined equality operator
            // on PathElement has no effect on the null check.
            if (PathElement.AreEqual(absolutePath, null))
            {
                throw new ArgumentNullException("absolutePath");
            }

            Root = absolutePath;
        }

        #endregion

        #region Manipulation Members

        /// <summary>
        ///     Adds the specified file extension to a file path.
        /// </summary>
        /// <param name="extension">The extension to be added; this does not have to include a period.</param>
        /// <returns>The combined paths.</returns>
        public NodePath AddExtension(string extension)
        {
            // Every manipulation member returns a new instance, so the current path is never
            // modified.
            return new NodePath(Root.AddExtension(extension));
        }

        /// <summary>
        ///     Combines the current <see cref="NodePath" /> instance with the specified path part.
        /// </summary>
        /// <param name="pathPart">The path part to append.</param>
        /// <returns>The new joined <see cref="NodePath" /> instance.</returns>
        public NodePath AddPathPart(string pathPart)
        {
            return new NodePath(Root.AddPathPart(pathPart));
        }

        /// <summary>
        ///     Changes the extension of a path string to the specified extension.
        /// </summary>
        /// <param name="extension">
        ///     The new extension (with or without a leading period). Specify null to remove an existing
        ///     extension from //path//.
        /// </param>
        public NodePath ChangeExtension(string extension)
        {
            // Removing before adding means an existing extension is replaced instead of stacked;
            // on the root path, RemoveExtension returns this unchanged.
            return RemoveExtension().AddExtension(extension);
        }

        /// <summary>
        ///     Returns an enumerator that iterates through the path parts of this <see cref="NodePath" /> instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="System::Collections::Generic::IEnumerator<T>" /> object that can be used to iterate through the path parts.
        /// </returns>
        public IEnumerator<string> GetEnumerator()
        {
            // Enumerates PathParts, which skips the first element of Root.Parts, so the root entry
            // is never yielded.
            return PathParts.GetEnumerator();
        }

        /// <summary>
        ///     Combines two or more strings into a path.
        /// </summary>
        /// <param name="pathParts">The path parts to combine into a path.</param>
        /// <returns>The combined paths.</returns>
        public static NodePath Combine(params string[] pathParts)
        {
            // The cast goes through the implicit string conversion, so the combined result is
            // parsed and validated like any other input and can throw NodePathException.
            return (NodePath) PathHelper.Combine(pathParts);
        }

        /// <summary>
        ///     Throws the error for a path that cannot be parsed.
        /// </summary>
        /// <param name="path">The string path to be parsed.</param>
        private static void ThrowInvalidPath(string path)
        {
            // Declared void, so callers add a return after it only to satisfy flow analysis; the
            // throw always happens.
            throw new NodePathException(string.Format("{0}{1}.", "Invalid Path - ", path));
        }

        /// <summary>
        ///     Breaks down the passed path to path parts.
        /// </summary>
        private void Parse(string path)
        {
            // An invalid path is rejected before normalization, so the exception message shows the
            // caller's original text.
            if (!PathHelper.IsValid(path))
            {
                ThrowInvalidPath(path);
                return;
            }

            // A NodePathException thrown during parsing is rethrown with the standard "Invalid
            // Path - " message; any other exception type propagates unchanged.
            try
            {
                const string fqdnSeparator = "placeholder";
                // The normalized path is passed as the single part, so splitting into path parts
                // is left to PathElement.Parse.
                var parts = new[] {PathHelper.Normalize(path)};
                Root = PathElement.Parse(fqdnSeparator, parts);
            }
            catch (NodePathException)
            {
                ThrowInvalidPath(path);
            }
        }

        internal PathElement GetPathElement()
        {
            return Root;
        }

        #endregion

        #region Overridden Members from Object

        /// <summary>
        ///     Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        ///     <c>true</c> if the current object is equal to the other parameter; otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>This methods performs case-insensitive string comparision of the string path.</remarks>
        public bool Equals(NodePath other)
        {
            // Compares the BeginWithSlash form, so "a/b", "/a/b/" and "/A/B" are all equal; this
            // must stay in step with GetHashCode.
            return other != null && BeginWithSlash.Equals(other.BeginWithSlash, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///     Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        ///     <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>This methods performs case-insensitive string comparison of the string path.</remarks>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires an exact type match; since the class is sealed, this only rules out objects
            // that are not a NodePath.
            return obj.GetType() == GetType() && Equals((NodePath) obj);
        }

        /// <summary>
        ///     Serves as a hash function for this type.
        /// </summary>
        /// <returns>
        ///     A hash code for the current <see cref="T:ComponentPro.IO.FileSystem.NodePath" />.
        /// </returns>
        /// <remarks>
        ///     This method uses the case-insensitive hash code of the string path.
        /// </remarks>
        public override int GetHashCode()
        {
            // Hashes the same slash-normalized string, case-insensitively, that Equals compares,
            // so equal paths always produce equal hash codes.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(BeginWithSlash);
        }

        /// <summary>
        ///     Gets an array containing the characters that are not allowed in file names.
        /// </summary>
        /// <returns>
        ///     An array containing the characters that are not allowed in file names.
        /// </returns>
        public static char[] GetInvalidFileNameChars()
        {
            // Returns the shared array itself, so a caller that modifies it changes the result for
            // every later call.
            return InvalidChars;
        }

        /// <summary>
        ///     Returns the subpath of the current instance.
        /// </summary>
        /// <remarks>
        ///     The returned path is made of the path parts up to the specified index.
        /// </remarks>
        public NodePath GetSubPath(int subPathEndIndex)
        {
            // The index is inclusive, so it becomes a length: with index 1 you get length 2,
            // meaning the path element at position 0 plus the first path part, since Root.Parts
            // has the root element in front.
            var length = subPathEndIndex + 1;
            return new NodePath(Root.GetSubPath(length));
        }

        /// <summary>
        ///     Returns a value indicating whether specified path is null or empty.
        /// </summary>
        /// <param name="path">The <see cref="NodePath" /> instance to test.</param>
        public static bool IsNullOrEmpty(NodePath path)
        {
            return path == null || path.IsEmpty;
        }

        /// <summary>
        ///     Indicates whether two instances of the <see cref="NodePath" /> are equal to each other.
        /// </summary>
        /// <param name="left">The first <see cref="NodePath" />.</param>
        /// <param name="right">The second <see cref="NodePath" />.</param>
        /// <returns>
        ///     <c>true</c> if the specified <paramref name="left" /> is equal to the specified <paramref name="right" />;
        ///     otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>
        ///     This method calls the <see cref="Equals(ComponentPro.IO.FileSystem.NodePath)" /> method.
        /// </remarks>
        public static bool operator ==(NodePath left, NodePath right)
        {
            // Resolves to object.Equals(left, right), which handles null on either side before
            // calling the virtual Equals.
            return Equals(left, right);
        }

        /// <summary>
        ///     Defines an explicit conversion of a <see cref="NodePath" /> to a <see cref="String" />.
        /// </summary>
        /// <param name="path">The <see cref="NodePath" /> to be represent as string.</param>
        /// <returns>The string representation of path.</returns>
        public static explicit operator string(NodePath path)
        {
            // A null path throws NullReferenceException here; no null check is done.
            return path.StringPath;
        }

        /// <summary>
        ///     Defines an implicit conversion of a <see cref="String" /> to a <see cref="NodePath" />.
        /// </summary>
        /// <param name="path">The string that represented as <see cref="NodePath" /> instance.</param>
        /// <returns>The path represented by given string.</returns>
        public static implicit operator NodePath(string path)
        {
            // A null string throws ArgumentNullException through the constructor, so a null string
            // never converts silently into a null NodePath.
            return new NodePath(path);
        }

        /// <summary>
        ///     Indicates whether two instances of the <see cref="NodePath" /> are not equal to each other.
        /// </summary>
        /// <param name="left">The first <see cref="NodePath" />.</param>
        /// <param name="right">The second <see cref="NodePath" />.</param>
        /// <returns>
        ///     <c>true</c> if the specified <paramref name="left" /> is not equal to the specified <paramref name="right" />;
        ///     otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>
        ///     This method calls the <see cref="Equals(ComponentPro.IO.FileSystem.NodePath)" /> method.
        /// </remarks>
        public static bool operator !=(NodePath left, NodePath right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        ///     Removes the extension from the current instance.
        /// </summary>
        /// <returns>A new <see cref="NodePath" /> without file extension.</returns>
        public NodePath RemoveExtension()
        {
            // The root has no extension to remove, so the same instance is returned.
            if (Root.IsRoot)
            {
                return this;
            }
            return new NodePath(Root.RemoveExtension());
        }

        /// <summary>
        ///     Determines if the begging of the path matches the specified path.
        /// </summary>
        /// <param name="otherPath">The comparision path.</param>
        /// <returns>
        ///     <c>True</c> if the current path contains the specified <paramref name="otherPath" />; Otherwise <c>False</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="otherPath" /> is <see langword="null" />.
        /// </exception>
        /// <remarks>The comparision is done case-insensitively.</remarks>
        public bool StartsWith(NodePath otherPath)
        {
            if (otherPath == null)
            {
                throw new ArgumentNullException("otherPath");
            }

            // Compares strings, not path parts: "/ab" counts as starting with "/a".
            if (!IsEmpty && !otherPath.IsEmpty)
            {
                return BeginWithSlash.StartsWith(otherPath.BeginWithSlash, StringComparison.OrdinalIgnoreCase);
            }
            // An empty path matches only another empty path, so an empty prefix does not match
            // every path.
            return otherPath.IsEmpty && IsEmpty;
        }

        /// <summary>
        ///     Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        ///     An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<string>) this).GetEnumerator();
        }

        /// <summary>
        ///     Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        ///     A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return StringPath;
        }

        #endregion

        #region Public Members

        /// <summary>
        ///     Gets the equality comparer for instance paths.
        /// </summary>
        /// <remarks>
        ///     This method performs case-inseneitive comparison.
        /// </remarks>
        public static IEqualityComparer<NodePath> Comparer
        {
            get { return DefaultComparer; }
        }

        /// <summary>
        /// This is the canonical comparison form: empty stays empty, root becomes "/", and any
        /// other path gets exactly one leading slash and no trailing slash, so "a/" and "/a" give
        /// the same string.
        /// </summary>
        private string BeginWithSlash => IsEmpty ? string.Empty
            : Root.IsRoot ? RootDirectoryName : PathHelper.EnsureLeadingSlash(PathHelper.RemoveTrailingSlash(StringPath));

        /// <summary>
        ///     Returns the extension of the file if it has otherwise it returns an empty string.
        /// </summary>
        public string Extension => Root.Extension;

        /// <summary>
        ///     Gets the file name and extension of the current instance.
        /// </summary>
        public string FileName => Root.IsRoot ? string.Empty : Root.FileName;

        /// <summary>
        ///     Gets the file name of the current instance without its extension.
        /// </summary>
        public string FileNameWithoutExtension => Root.IsRoot ? string.Empty : Root.FileNameWithoutExtension;

        /// <summary>
        ///     Indicates whether the current instance has an extension.
        /// </summary>
        public bool HasExtension => Root.HasExtension;

        /// <summary>
        ///     Gets a value that indicates whether this instance is an empty path (root path).
        /// </summary>
        public bool IsEmpty => Root.IsEmpty;

        /// <summary>
        ///     Indicates whether the current instance is the root path of the URL File System.
        /// </summary>
        public bool IsRootPath => Root.IsRoot;

        /// <summary>
        ///     Gets the file path part at the specified index (zero-based index).
        /// </summary>
        /// <remarks>You may use ordinal accessor rather than a zero-based index.</remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="index" /> is negative value or greater than number of path parts.
        /// </exception>
        public string this[int index]
        {
            // Goes through ElementAt on a Skip sequence, so each lookup is linear in the index; an
            // out-of-range index throws ArgumentOutOfRangeException.
            get { return PathParts.ElementAt(index); }
        }

        /// <summary>
        ///     Gets the directory information for the parent of the current path.
        /// </summary>
        /// <remarks>
        ///     If referred file is the root of URL file system, this instance itself returns.
        /// </remarks>
        public NodePath ParentPath => new NodePath(Root.Parent);

        /// <summary>
        ///     Gets the path parts of the file path.
        /// </summary>
        public IEnumerable<string> PathParts => Root.Parts.Skip(1);

        /// <summary>
        ///     Returns number of path parts in current node File System path.
        /// </summary>
        public int PathPartsCount
        {
            // Subtracts the root element, but never goes below zero for an empty path.
            get { return Root.Count() != 0 ? Root.Count() - 1 : 0; }
        }

        /// <summary>
        ///     Gets the path part element of the <see cref="NodePath" />.
        /// </summary>
        private PathElement Root
        {
            get => root;
            set => root = value;
        }

        /// <summary>
        ///     Returns the complete string for the current file path.
        /// </summary>
        public string StringPath => Root.Path;

        #endregion

        #region Static Fileds

        /// <summary>
        ///     Represents an empty file system path.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        // ReSharper disable once UnusedMember.Global
        public static readonly NodePath Empty = new NodePath(string.Empty);

        /// <summary>
        /// Compares the same way as Equals, but checks the runtime type before comparing.
        /// </summary>
        private static readonly IEqualityComparer<NodePath> DefaultComparer = new PathComparer();

        private static readonly char[] InvalidChars = PathElement.InvalidFileNameChars;

        private sealed class PathComparer : IEqualityComparer<NodePath>
        {
            public bool Equals(NodePath x, NodePath y)
            {
                // Same rule as NodePath.Equals: two null references are equal, but a null and a
                // non-null path are not.
                return ReferenceEquals(x, y) || !ReferenceEquals(x, null) && !ReferenceEquals(y, null) && !(x.GetType() != y.GetType()) && string.Equals(x.BeginWithSlash, y.BeginWithSlash, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(NodePath obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.BeginWithSlash);
            }
        }

        #endregion
    }
}
