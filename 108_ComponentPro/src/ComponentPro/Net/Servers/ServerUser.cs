namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Represents a server user account.
    /// </summary>
    public class ServerUser
    {
        private readonly ServerUser originalUser;
        private readonly byte[] passwordSalt;
        private readonly byte[] passwordHash;
        private string name;

        internal ServerUser(ServerUser user)
        {
            // The copy remembers its source, so GetOriginalUser maps a converted user back to the
            // stored account.
            this.originalUser = user;
            Name = user.Name;
            // Salt and hash arrays are shared with the source, not duplicated.
            this.passwordHash = user.passwordHash;
            this.passwordSalt = user.passwordSalt;
        }

        internal ServerUser GetOriginalUser()
        {
            // A user built directly is its own original.
            return this.originalUser ?? this;
        }

        /// <summary>
        /// Returns the name of the user.
        /// </summary>
        /// <returns>The user name.</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>The user name.</value>
        public string Name
        {
            get { return this.name; }
            private set { this.name = value; }
        }
    }
}
