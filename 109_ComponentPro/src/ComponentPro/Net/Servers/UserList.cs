using System.Collections.Generic;
using ComponentPro.Net.Servers.Core;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Represents a strongly typed collection of <see cref="FileServerUser"/> items.
    /// It is a thread-safe collection.
    /// </summary>
    public class UserList : UserCollection<FileServerUser>
    {
        /// <summary>
        /// The base collection is built on the given dictionary; entries are turned into
        /// FileServerUser objects through CreateUserProxy.
        /// </summary>
        internal UserList(IDictionary<string, ServerUser> dictionary) : base(dictionary)
        {
        }

        /// <exception cref="ArgumentNullException"><paramref name="userName"/> or <paramref name="password"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="userName"/> or <paramref name="password"/> is either empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="ArgumentException">A user with the specified name already exists.</exception>
        /// <exception cref="InvalidOperationException">This collection is read-only while the server is running.</exception>
        public FileServerUser Add(string userName, string password)
        {
            // Adds a user with no physical root, so per EffectiveShellType the effective shell is
            // Empty and GetFileSystem returns null.
            return Add(userName, password, (string)null, (string)null);
        }

        /// <summary>
        /// Adds a new user. Users added here are required to provide password to login to the server.
        /// </summary>
        /// <param name="userName">The user name of the user account.</param>
        /// <param name="password">The password.</param>
        /// <param name="physicalRootPath">UNC or full path with a disk drive letter. This acts like a
        /// home directory for this user.</param>
        /// <exception cref="ArgumentException">A user with the specified name already exists, or <paramref name="physicalRootPath"/>
        /// is not an absolute path.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="userName"/> or <paramref name="password"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="userName"/> or <paramref name="password"/> is either empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="InvalidOperationException">This collection is read-only while the server is running.</exception>
        public FileServerUser Add(string userName, string password, string physicalRootPath)
        {
            // The root path is given but the initial virtual path is not, so the home directory
            // becomes "/".
            return Add(userName, password, physicalRootPath, null, ShellType.Default);
        }

        /// <summary>
        /// Adds a new user. Users added here are required to provide password to login to the server.
        /// </summary>
        /// <param name="userName">The user name of the user account.</param>
        /// <param name="password">The password.</param>
        /// <param name="shellType">Initial <see cref="ShellType"/>. It can be altered afterwards
        /// through the <see cref="FileServerUser.SetShellType"/> method.</param>
        /// <exception cref="ArgumentException">A user with the specified name already exists.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="userName"/> or <paramref name="password"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="userName"/> or <paramref name="password"/> is either empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="InvalidOperationException">This collection is read-only while the server is running.</exception>
        public FileServerUser Add(string userName, string password, ShellType shellType)
        {
            // No root path: the chosen shell type is still checked, but EffectiveShellType reports
            // Empty for this user.
            return Add(userName, password, null, null, shellType);
        }

        /// <summary>
        /// Adds a new user. Users added here are required to provide password to login to the server.
        /// </summary>
        /// <param name="userName">The user name of the user account.</param>
        /// <param name="password">The password.</param>
        /// <param name="physicalRootPath">UNC or full path with a disk drive letter. This acts like a
        /// home directory for this user.</param>
        /// <param name="shellType">Initial <see cref="ShellType"/>.</param>
        /// <exception cref="ArgumentException">A user with the specified name already exists, or <paramref name="physicalRootPath"/>
        /// is not an absolute path.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="userName"/> or <paramref name="password"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="userName"/> or <paramref name="password"/> is either empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="InvalidOperationException">This collection is read-only while the server is running.</exception>
        public FileServerUser Add(string userName, string password, string physicalRootPath, ShellType shellType)
        {
            // Combines a home root with an explicit shell type; an unsupported type throws
            // ArgumentOutOfRangeException.
            return Add(userName, password, physicalRootPath, null, shellType);
        }

        /// <summary>
        /// Adds a new user. Users added here are required to provide password to login to the server.
        /// </summary>
        /// <param name="userName">The user name of the user account.</param>
        /// <param name="password">The password.</param>
        /// <param name="physicalRootPath">UNC or full path with a disk drive letter. Defines home directory for the user.</param>
        /// <param name="initialVirtualPath">Initial shell path relative to <paramref name="physicalRootPath"/>.</param>
        /// <exception cref="ArgumentException">A user with the specified name already exists, or <paramref name="physicalRootPath"/> is not an absolute path.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="userName"/> or <paramref name="password"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="userName"/> or <paramref name="password"/> is either empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="InvalidOperationException">This collection is read-only while the server is running.</exception>
        public FileServerUser Add(string userName, string password, string physicalRootPath, string initialVirtualPath)
        {
            // The initial virtual path is normalised by the FileServerUser constructor, for
            // example "a\\b" becomes "/a/b".
            return Add(userName, password, physicalRootPath, initialVirtualPath, ShellType.Default);
        }

        /// <summary>
        /// Entries from the shared dictionary may be plain ServerUser objects; this wraps them, so
        /// a wrapped plain user has no file system.
        /// </summary>
        internal override FileServerUser CreateUserProxy(ServerUser user)
        {
            return FileServerUser.Wrap(user);
        }

        /// <summary>
        /// The user is fully built, including its path checks and shell-type check, before it is
        /// added, so a constructor failure leaves the collection unchanged.
        /// </summary>
        internal FileServerUser Add(string userName, string password, string physicalRootPath,
            string initialVirtualPath, ShellType shellType)
        {
            // If Add throws, for example on a duplicate name or while the server is running, the
            // user object built here is discarded and nothing is stored.
            FileServerUser value = new FileServerUser(userName, password,
                physicalRootPath, initialVirtualPath, shellType);
                Add(value);
            return value;
        }
    }
}
