using System;
using System.IO;
using ComponentPro.IO.FileSystem;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Represents a server user account which may be used by file server protocols.
    /// </summary>
    public class FileServerUser : ServerUser
    {
        private string rootPath;
        private readonly ShellType shellType;
        private string initialPath;
        private IFileSystem fileSystem;
        private readonly object fileSystemLock = new object();

        /// <summary>
        /// Used only to wrap a plain ServerUser; the wrapper has no root path, so its effective
        /// shell is Empty.
        /// </summary>
        private FileServerUser(ServerUser user)
            : base(user)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <b>FileServerUser</b> class, with the specified user name and password.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        public FileServerUser(string userName, string password)
            : this(userName, password, null, null, ShellType.Default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <b>FileServerUser</b> class, with the specified user name, password and physical root path.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        /// <param name="physicalRootPath">The full path of the initially accessible directory.</param>
        public FileServerUser(string userName, string password,
            string physicalRootPath)
            : this(userName, password, physicalRootPath, null, ShellType.Default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <b>FileServerUser</b> class, with the specified user name, password and shell type.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        /// <param name="shellType">The type of the shell.</param>
        public FileServerUser(string userName, string password,
            ShellType shellType)
            : this(userName, password, null, null, shellType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <b>FileServerUser</b> class, with the specified user name, password, physical root path and shell type.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        /// <param name="physicalRootPath">The full path of the initially accessible directory.</param>
        /// <param name="shellType">The type of the shell.</param>
        public FileServerUser(string userName, string password,
            string physicalRootPath, ShellType shellType)
            : this(userName, password, physicalRootPath, null, shellType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <b>FileServerUser</b> class, with the specified user name, password, physical root path and initial virtual path.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        /// <param name="physicalRootPath">The full path of the initially accessible directory.</param>
        /// <param name="initialVirtualPath">The initial path in the directory specified by <paramref name="physicalRootPath"/>. Null or empty value is treated as "/", i.e. just the same as if only <paramref name="physicalRootPath"/> was specified.</param>
        public FileServerUser(string userName, string password,
            string physicalRootPath, string initialVirtualPath)
            : this(userName, password, physicalRootPath, initialVirtualPath, ShellType.Default)
        {
        }

        internal FileServerUser(string userName, string password,
            string physicalRootPath, string initialVirtualPath, ShellType shellType)
            : base(userName, password)
        {
            // Without a physical root no file system is set and the initial path stays null, which
            // GetInitialPath reads as "/".
            if (physicalRootPath != null)
            {
                SetFileSystem(null, physicalRootPath);
                // Backslashes become slashes and a leading slash is added, e.g. "photos\\2019"
                // turns into "/photos/2019".
                this.initialPath = string.IsNullOrEmpty(initialVirtualPath) ?
                    "/" : initialVirtualPath.Replace("\\", "/");
                if (!this.initialPath.StartsWith("/"))
                    this.initialPath = "/" + this.initialPath;
            }

            // Only Empty, Scp and Default are accepted; any other value throws after the file
            // system has already been set.
            switch (shellType)
            {
                case ShellType.Empty:
                case ShellType.Scp:
                case ShellType.Default:
                    this.shellType = shellType;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("shellType", "Unsupported shell type.");
            }
        }

        internal IFileSystem GetRootDirectory(SftpSshServer server, ServerSession session, PathPermissions pathPermissions)
        {
            IFileSystem fileSystem;
            string virtualRootPath;
            // Field and root are read together under the lock so a concurrent SetFileSystem cannot
            // pair one call's file system with another call's root.
            System.Threading.Monitor.Enter(fileSystemLock);
            try
            {
                fileSystem = this.fileSystem;
                virtualRootPath = this.rootPath;
            }
            finally { System.Threading.Monitor.Exit(fileSystemLock); }

            // A missing root means the user has no file access at all.
            if (virtualRootPath == null)
                return null;

            // A null file system with a root set means the local provider; the server supplies it
            // per call.
            if (fileSystem == null)
            {
                fileSystem = server.GetFileSystem();
                if (fileSystem == null)
                    return null;
            }

            return new FileSystemWrapper(server, session, fileSystem,
                virtualRootPath, this, pathPermissions);
        }

        internal static FileServerUser ConvertToFileServerUser(ServerUser user)
        {
            FileServerUser serverUser = user as FileServerUser;
            if (serverUser == null)
                serverUser = new FileServerUser(user);
            return serverUser;
        }

        internal string GetInitialPath()
        {
            return this.initialPath ?? "/";
        }

        private static string GetFullDirectoryPath(string path)
        {
            if (path == null)
                return null;

            // Relative paths are rejected before GetFullPath, so the root never depends on the
            // current directory.
            if (!Path.IsPathRooted(path))
                throw new ArgumentException("Full path required.");

            // A UNC path needs a share after the machine name, e.g. "\\\\pc\\share"; "\\\\pc" and
            // "\\\\pc\\" are rejected.
            if (path.StartsWith(@"\\"))
            {
                // UNC path
                int endOfComputerIndex = path.IndexOf(@"\", 2);
                if (endOfComputerIndex < 0 || endOfComputerIndex == path.Length - 1)
                    throw new ArgumentException("Invalid UNC path.", "virtualRootPath");
            }

            path = Path.GetFullPath(path);

            // The directory must exist at the moment the root is set.
            if (!Directory.Exists(path))
                throw new ArgumentException("Existing path required.", "virtualRootPath");

            return path;
        }

        /// <summary>
        /// Sets the file system provider and the alias name for the root folder.
        /// </summary>
        /// <param name="provider">The file system provider. Set this value to null for the default (local) file system.</param>
        /// <param name="virtualRootPath">
        /// The alias name for the root folder of the new file system. The type of this value depends on the provider used:
        /// <list type="bullet">
        /// <item><description>For the default (local) provider the command expects the loccaly accessible physical path (e.g., "D:\Data").</description></item>
        /// <item><description>For other providers it may expect a URL (e.g., "sql://MyDatabase") or another type of path or identifier (e.g., "/Data/%24remote_file_system"). This value must not be null or empty string unless the root is already set.</description></item>
        /// </list>
        ///</param>
        public void SetFileSystem(FileSystemProvider provider, string virtualRootPath)
        {
            IFileSystem fileSystem = null;
            if (provider == null)
            {
                // The local provider has nothing to work with without a path.
                if (virtualRootPath == null)
                    throw new ArgumentException("Either the provider or the virtual root path must be non-null.", "provider");

                virtualRootPath = GetFullDirectoryPath(virtualRootPath);
            }
            else
            {
                // Non-local providers default to their own root "/".
                virtualRootPath = virtualRootPath ?? "/";

                if (provider != null)
                {
                    IFileSystemDescriptor fsInfo = ((IFileSystemServiceProvider)provider).GetService<IFileSystemDescriptor>();
                    IFileSystemFactory fsFactory = ((IFileSystemServiceProvider)provider).GetService<IFileSystemFactory>();
                    if (fsInfo != null && fsFactory != null)
                    {
                        // The URL is formed as protocol, colon, path, e.g. protocol "sql" and path
                        // "/Data" give "sql:/Data".
                        FileSystemUrl url = new FileSystemUrl(fsInfo.Protocol + ":" + virtualRootPath);
                        if (!((IPathValidator)fsInfo).PathExists(url))
                            throw new ArgumentException("Existing path required.", "virtualRootPath");

                        fileSystem = fsFactory.SimpleFileSystem;
                    }
                }

                // A provider lacking either the descriptor or the factory service is unusable
                // here.
                if (fileSystem == null)
                    throw new InvalidOperationException("The specified file system provider does not support the required API.");
            }

            // Both fields change under one lock so readers in GetRootDirectory see a consistent
            // pair.
            System.Threading.Monitor.Enter(fileSystemLock);
            try
            {
                this.fileSystem = fileSystem;
                this.rootPath = virtualRootPath;
            }
            finally { System.Threading.Monitor.Exit(fileSystemLock); }
        }

        internal ShellType EffectiveShellType
        {
            get
            {
                ShellType shellType = this.shellType;
                // Default resolves to Scp when a root exists; without a root every shell type
                // becomes Empty.
                if (this.rootPath != null)
                {
                    if (shellType == ShellType.Default)
                        shellType = ShellType.Scp;
                }
                else
                    shellType = ShellType.Empty;
                return shellType;
            }
        }
    }
}
