using System.Collections.Generic;

using ComponentPro.Net.Servers.Core;
using ComponentPro.IO.FileSystem;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Provides a list of users for built-in user authentication.
    /// </summary>
    public class UserList : UserCollection<FileServerUser>
    {
        internal UserList(IDictionary<string, ServerUser> userMap)
            : base(userMap)
        {
        }

        /// <summary>
        /// Adds a new user to the list, with the specified user name and password.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <returns>The newly created user.</returns>
        public FileServerUser Add(string userName, string password)
        {
            // Null root means the account gets no file system, and its effective shell is Empty.
            return Add(userName, password, null, null);
        }

        /// <summary>
        /// Adds a new user to the list, with the specified user name, password and virtual root path.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <param name="physicalRootPath">The full path of the initially accessible directory from the perspective of the client; not necessarily the same as the directory structure of the machine where the server is running.</param>
        /// <returns>The newly created user.</returns>
        public FileServerUser Add(string userName, string password,
            string physicalRootPath)
        {
            return Add(userName, password, physicalRootPath, null, ShellType.Default);
        }

        /// <summary>
        /// Adds a new user to the list, with the specified user name, password and shell type.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <param name="shellType">The type of the shell.</param>
        /// <returns>The newly created user.</returns>
        public FileServerUser Add(string userName, string password,
            ShellType shellType)
        {
            return Add(userName, password, null, null, shellType);
        }

        /// <summary>
        /// Adds a new user to the list, with the specified user name, password, virtual root path and shell type.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <param name="physicalRootPath">The initially accessible directory on the server computer.</param>
        /// <param name="shellType">The type of the shell.</param>
        /// <returns>The newly created user.</returns>
        public FileServerUser Add(string userName, string password,
            string physicalRootPath, ShellType shellType)
        {
            return Add(userName, password, physicalRootPath, null, shellType);
        }

        /// <summary>
        /// Adds a new user to the list, with the specified user name, password, physical root path and initial virtual path.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <param name="physicalRootPath">The initially accessible directory on the server computer.</param>
        /// <param name="initialVirtualPath">The initial path in the directory specified by the <paramref name="physicalRootPath"/> (e.g., "/photos/mountains"). Null or empty value is treated as "/", i.e. just the same as if only <paramref name="physicalRootPath"/> was specified.</param>
        /// <returns>The newly created user.</returns>
        public FileServerUser Add(string userName, string password,
            string physicalRootPath, string initialVirtualPath)
        {
            return Add(userName, password, physicalRootPath, initialVirtualPath, ShellType.Default);
        }

        internal override FileServerUser ConvertUser(ServerUser user)
        {
            // Plain users are wrapped so this typed list always yields FileServerUser.
            return FileServerUser.ConvertToFileServerUser(user);
        }

        internal FileServerUser Add(string userName, string password,
            string physicalRootPath, string initialVirtualPath, ShellType shellType)
        {
            // Constructor validation, such as path existence and shell type, runs before the user
            // enters the list, so a bad entry is never added.
            FileServerUser serverUser = new FileServerUser(userName, password,
                physicalRootPath, initialVirtualPath, shellType);
            Add(serverUser);
            return serverUser;
        }
    }
}
