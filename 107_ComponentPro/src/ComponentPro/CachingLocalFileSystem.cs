namespace ComponentPro
{
    #region References

    using System;
    using System.Collections.Generic;
    using System.IO;

    #endregion

    /// <summary>
    ///     Caching layer for local file system.
    /// </summary>
    /// <remarks>
    ///     Implementation is based on the decorator pattern.
    /// </remarks>
    internal partial class CachingLocalFileSystem : NativeFileSystemBase
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="CachingLocalFileSystem" />.
        /// </summary>
        /// <param name="basePath">The root mount path of local file system and should not be a null string.</param>
        /// <param name="innerFileSystem">The passed file system to be decorated.</param>
        public CachingLocalFileSystem(string basePath, IFileSystem innerFileSystem)
        {
            // The inner semantics are read once here; both the normalization of basePath and the
            // exposed '/' semantics are derived from them.
            this.innerFileSystem = innerFileSystem;
            innerSemantics = innerFileSystem.GetPathSemantics();
            semantics = BuildSemantics(innerSemantics);

            // For a network share path such as \\server\share\dir, the part up to the third
            // backslash ("\\server") is kept as the host and the rest becomes the base path.
            if (basePath.StartsWith(@"\\"))
            {
                var index = basePath.IndexOf('\\', 2);
                // A UNC path with no separator after the host name, such as "\\server", is
                // rejected.
                if (index < 0)
                {
                    throw new ArgumentException("Invalid UNC path.", nameof(basePath));
                }

                var computerName = basePath.Substring(0, index);
                basePath = basePath.Substring(index);
                // computerName always includes the leading backslashes, so the empty-string and
                // "?" checks never match here; an empty remaining path can't happen either,
                // because it starts at the separator that was found.
                if (computerName == string.Empty || computerName == "?" ||
                    basePath == string.Empty)
                {
                    throw new ArgumentException("Invalid UNC path.", nameof(basePath));
                }

                uncHost = computerName;
            }
            else
            {
                uncHost = string.Empty;
            }

            var normalizedPath = innerSemantics.NormalizePath(basePath);
            // Trailing separators are trimmed so later joins add exactly one separator; a root of
            // "/" becomes the empty string.
            rootPath = normalizedPath.TrimEnd(innerSemantics.DirectorySeparatorChar);
        }

        #endregion

        #region Implementation of IFileSystem

        /// <summary>
        ///     Creates the path normalizer for the given path, based at the root path.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public NodePathNormalizer CreateNormalizer(string path)
        {
            return new NodePathNormalizer(path, rootPath, innerSemantics);
        }

        public PathSemantics GetInnerSemantics()
        {
            return innerSemantics;
        }

        /// <summary>
        ///     Builds the path semantics that use '/' as directory separator, based on the given semantics.
        /// </summary>
        private static PathSemantics BuildSemantics(PathSemantics semantics)
        {
            const char directorySeparatorChar = '/';
            var altDirectorySeparatorChar = '/';
            var specialChars = semantics.GetReservedChars();
            var newInvalidChars = new List<char>();
            // Characters the host says are invalid in file names are copied into the new
            // semantics, except '/', '?' and '*', which stay allowed for paths and wildcard
            // patterns.
            foreach (var ch in Path.GetInvalidFileNameChars())
            {
                if (ch != directorySeparatorChar && ch != '?' && ch != '*')
                {
                    // A backslash that the inner semantics don't reserve becomes the alternate
                    // separator instead of an invalid character.
                    if (ch == '\\' && Array.IndexOf(specialChars, ch) < 0)
                    {
                        altDirectorySeparatorChar = ch;
                    }
                    else
                    {
                        newInvalidChars.Add(ch);
                    }
                }
            }
            return new PathSemantics(directorySeparatorChar, altDirectorySeparatorChar,
                directorySeparatorChar, true, newInvalidChars.ToArray());
        }

        /// <inheritdoc />
        public override void CreateDirectory(string path)
        {
            // Each operation maps the caller's path onto the inner file system through PreparePath
            // before delegating.
            path = PreparePath(path, true);
            innerFileSystem.CreateDirectory(path);
        }

        #endregion

        #region Implementation of IFileSystem

        /// <inheritdoc />
        public override PathSemantics GetPathSemantics()
        {
            return semantics;
        }

        /// <inheritdoc />
        public override void DeleteDirectory(string path)
        {
            path = PreparePath(path, true);
            innerFileSystem.DeleteDirectory(path);
        }

        /// <inheritdoc />
        public override void DeleteFile(string path)
        {
            path = PreparePath(path, true);
            innerFileSystem.DeleteFile(path);
        }

        /// <inheritdoc />
        public override NodeInfo GetNodeInfo(string path)
        {
            // Preprocess path
            var newPath = PreparePath(path, false);
            // PreparePath with false can return null; in that case GetNodeInfo returns null
            // instead of calling the inner file system.
            if (newPath == null)
            {
                return null;
            }

            // Fetch data from the decorated file system
            var nodeInfo = innerFileSystem.GetNodeInfo(newPath);
            // The base directory is reported under the name "." when asked for by the exact path
            // "/"; other spellings of the root keep their inner name.
            if (nodeInfo != null && path == "/")
            {
                nodeInfo.Name = ".";
            }

            return nodeInfo;
        }

        /// <inheritdoc />
        public override ListEnumerator List(string path, string pattern)
        {
            path = PreparePath(path, true);
            return innerFileSystem.List(path, pattern);
        }

        /// <inheritdoc />
        public override NodeStream OpenFile(string path, NodeFileMode mode, NodeFileAccess access)
        {
            path = PreparePath(path, true);
            return innerFileSystem.OpenFile(path, mode, access);
        }

        /// <inheritdoc />
        public override void SetNodeInfo(string path, NodeInfo nodeInfo)
        {
            path = PreparePath(path, true);
            innerFileSystem.SetNodeInfo(path, nodeInfo);
        }

        #endregion

        #region Fields

        /// <summary>
        ///     The decorated file system layer.
        /// </summary>
        private readonly IFileSystem innerFileSystem;

        private readonly PathSemantics innerSemantics;
        private readonly PathSemantics semantics;

        /// <summary>
        ///     The host name of UNC path, if specified.
        /// </summary>
        private readonly string uncHost;

        /// <summary>
        ///     The root path where the physical file should be located at.
        /// </summary>
        private readonly string rootPath;

        #endregion
    }
}
