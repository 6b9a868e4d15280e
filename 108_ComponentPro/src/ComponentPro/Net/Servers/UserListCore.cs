using System.Collections.Generic;
using ComponentPro.Net.Servers.Core;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Provides a list of users for built-in user authentication.
    /// </summary>
    public class UserListCore : UserCollection<ServerUser>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserListCore"/> class.
        /// </summary>
        internal UserListCore(IDictionary<string, ServerUser> userMap)
            : base(userMap)
        {
        }

        /// <summary>
        /// Adds a new user to the list, with the specified user name and password.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <returns>The newly created user.</returns>
        public ServerUser Add(string userName, string password)
        {
            // The user is created before being added, so if Add throws the new object is just
            // discarded.
            ServerUser userAccount = new ServerUser(userName, password);
            Add(userAccount);
            return userAccount;
        }

        internal override ServerUser ConvertUser(ServerUser user)
        {
            // No conversion needed, because this list already stores ServerUser.
            return user;
        }
    }
}
