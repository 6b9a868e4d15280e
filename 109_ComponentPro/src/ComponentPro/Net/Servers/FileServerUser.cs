using System;
using System.IO;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Represents a user created to be used in <see cref="SftpSshServer"/>.
    /// </summary>
    public partial class FileServerUser : ServerUser
    {
        private string m_PhysicalRootPath;
        private ShellType m_ShellType;
        private string m_HomeDirectory;
        /// <summary>
        /// Null means no file system of the user's own; GetFileSystem then asks the server for the
        /// host file system instead.
        /// </summary>
        private IUserFileSystem m_FileSystem;
        /// <summary>
        /// Lock object guarding m_FileSystem and m_PhysicalRootPath, so the two are always read
        /// together as one consistent pair.
        /// </summary>
        private readonly object m_Reserved = new object();

        /// <summary>
        /// Copy constructor used only by Wrap; it leaves the root path and shell type unset, so the
        /// wrapped user has no file system and its effective shell type is Empty.
        /// </summary>
        private FileServerUser(ServerUser other) : base(other)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileServerUser"/> class.
        /// The server will be a simple file server.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <exception cref="ArgumentException">User name is either null, empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="ArgumentNullException">User name is null.</exception>
        public FileServerUser(string userName, string password)
            : this(userName, password, (string)null, null, ShellType.Default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileServerUser"/> class.
        /// The server will be a simple file server.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="physicalRootPath">UNC or full path with a disk drive letter. Used as home directory for this user.</param>
        /// <exception cref="ArgumentException">User name is either null, empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="ArgumentNullException">User name is null.</exception>
        public FileServerUser(string userName, string password, string physicalRootPath)
            : this(userName, password, physicalRootPath, null, ShellType.Default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileServerUser"/> class.
        /// A terminal server can provide the user with a default shell or
        /// <see cref="ShellType.Scp"/> only.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="shellType">Initial shell type. It can be altered afterwards through <see cref="SetShellType"/>.</param>
        /// <exception cref="ArgumentException">User name is either null, empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="ArgumentNullException">User name is null.</exception>
        public FileServerUser(string userName, string password, ShellType shellType)
            : this(userName, password, (string)null, null, shellType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileServerUser"/> class.
        /// A terminal server can provide the user with a default shell or
        /// <see cref="ShellType.Scp"/> only.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="physicalRootPath">UNC or full path with a disk drive letter. Used as home directory for this user.</param>
        /// <param name="shellType">Initial shell type. It can be altered afterwards through <see cref="SetShellType"/>.</param>
        /// <exception cref="ArgumentException">User name is either null, empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="ArgumentNullException">User name is null.</exception>
        public FileServerUser(string userName, string password, string physicalRootPath, ShellType shellType)
            : this(userName, password, physicalRootPath, null, shellType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileServerUser"/> class.
        /// A terminal server can provide the user with a default shell or
        /// <see cref="ShellType.Scp"/> only.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="physicalRootPath">UNC or full path with a disk drive letter. Used as home directory for this user.</param>
        /// <param name="initialVirtualPath">Initial shell path relative to <paramref name="physicalRootPath"/>.</param>
        /// <exception cref="ArgumentException">User name is either null, empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="ArgumentNullException">User name is null.</exception>
        public FileServerUser(string userName, string password, string physicalRootPath, string initialVirtualPath)
            : this(userName, password, physicalRootPath, initialVirtualPath, ShellType.Default)
        {
        }

		/// <summary>
		/// With a null root path the user gets no home directory and no file system; any other
		/// shell type than Default, Scp or Empty throws.
		/// </summary>
		internal FileServerUser(string userName, string password, string physicalRootPath, string initialVirtualPath, ShellType shellType)
			: base(userName, password)
		{
			if (physicalRootPath != null)
			{
                SetFileSystem(null, physicalRootPath);
                // The initial path is stored with forward slashes and a leading slash, for example
                // "docs\\in" becomes "/docs/in", and null or empty becomes "/".
                m_HomeDirectory = string.IsNullOrEmpty(initialVirtualPath)
                    ? "/" : initialVirtualPath.Replace('\\', '/');
                if (!m_HomeDirectory.StartsWith("/", StringComparison.Ordinal))
                {
                    m_HomeDirectory = "/" + m_HomeDirectory;
                }
            }
            // The shell type is checked only after the file system is set up, so an invalid type
            // can throw after SetFileSystem has already run.
            if (shellType == ShellType.Default || shellType == ShellType.Scp || shellType == ShellType.Empty)
            {
                m_ShellType = shellType;
            }
            else
            {
                throw new ArgumentOutOfRangeException("shellType", shellType, "Unsupported shell type.");
            }
        }

#if SFTP_FILESYSTEM // the per-user file system (UserFileSystem) is not built; see README
        internal IUserFileSystem GetFileSystem(SftpSshServer server, ServerSession session,
            c_bm outputPipeline)
        {
            // Synchronize access to file system because another thread may be altering it.
            IUserFileSystem fileSystem;
            string physicalRootPath;
            // Both fields are copied under the lock, so the rest of the method works on one
            // consistent pair without holding the lock.
            lock (m_Reserved)
            {
                fileSystem = m_FileSystem;
                physicalRootPath = m_PhysicalRootPath;
            }
            // A user with no physical root gets no file system at all, so callers must handle
            // null.
            if (physicalRootPath == null)
            {
                return null;
            }
            if (fileSystem == null)
            {
                // With no file system of its own, the user falls back to the server's host file
                // system; if the server offers none, the result is null.
                fileSystem = server.AcquireHostFileSystem();
                if (fileSystem == null)
                {
                    return null;
                }
            }
            // Each call builds a new wrapper bound to the given session and pipeline; nothing is
            // cached between calls.
            return new UserFileSystem(
                server, session, fileSystem, physicalRootPath,
                this, outputPipeline);
        }

        /// <summary>
        /// Returns the same object when it is already a FileServerUser; otherwise wraps it, and the
        /// wrapper has no root path.
        /// </summary>
#endif
        internal static FileServerUser Wrap(ServerUser other)
        {
            FileServerUser temp = other as FileServerUser;
            if (temp == null)
            {
                temp = new FileServerUser(other);
            }
            return temp;
        }

		internal string GetTerminalHomeDirectory()
		{
			// Users built without a physical root have no home directory, so the shell starts at
			// "/".
			return m_HomeDirectory ?? "/";
		}

        /// <exception cref="ArgumentException">Invalid path.</exception>
        private static string GetAbsolutePath(string path)
        {
            // Null passes through unchanged, meaning "no root path".
            if (path == null) return null;

            if (!Path.IsPathRooted(path)) throw new ArgumentException("Full path required.");
            // A UNC path needs a server and a share, so a slash must follow the server name and
            // must not be the last character; for example "\\\\srv\\" is rejected and
            // "\\\\srv\\share" is accepted.
            if (path.StartsWith(@"\\", StringComparison.Ordinal))
            {
                int slash = path.IndexOf("\\", 2);
                if (slash < 0 || slash == path.Length - 1)
                {
                    // The parameter name given here is "virtualRootPath", not "path".
                    throw new ArgumentException("Invalid UNC path.", "virtualRootPath");
                }
            }
            // The path is normalised before the existence check, so relative segments such as
            // "..", which IsPathRooted allows, are resolved first.
            path = Path.GetFullPath(path);
            if (!Directory.Exists(path))
            {
                throw new ArgumentException("Existing path required.", "virtualRootPath");
            }
            return path;
        }

        /// <summary>
        /// The shell type actually used: without a physical root it is always Empty, and with a
        /// root, Default is promoted to Scp.
        /// </summary>
        internal ShellType EffectiveShellType
        {
            get
            {
                ShellType shellType = m_ShellType;

                if (m_PhysicalRootPath != null)
                {
                    if (shellType == ShellType.Default) shellType = ShellType.Scp;
                }
                else
                {
                    shellType = ShellType.Empty;
                }
                return shellType;
            }
        }
    }
}
