using System.Collections.Generic;
using ComponentPro.Net.Servers.Core;

namespace ComponentPro.Net.Servers
{
	/// <summary>
	/// Represents a strongly typed collection of <see cref="ServerUser"/> items.
	/// It is a thread-safe collection.
	/// </summary>
    public class UserListCore : UserCollection<ServerUser>
	{
        internal UserListCore(IDictionary<string, ServerUser> dictionary) : base(dictionary)
        {
        }

        /// <exception cref="ArgumentNullException"><paramref name="userName"/> or <paramref name="password"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="userName"/> or <paramref name="password"/> is either empty or has more than 256 bytes when converted to UTF-8.</exception>
        /// <exception cref="ArgumentException">A user with the specified name already exists.</exception>
        /// <exception cref="InvalidOperationException">This collection is read-only while the server is running.</exception>
        public ServerUser Add(string userName, string password)
		{
            // Building the user runs its name and password checks before anything is added to the
            // collection.
            var value = new ServerUser(userName, password);
            Add(value);
			return value;
        }

        internal override ServerUser CreateUserProxy(ServerUser user)
        {
            // No wrapping is needed here; stored users are returned as they are.
            return user;
        }
	}
}
