namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Represents an account record which can be used in a <see cref="SshServer"/> server.
	/// </summary>
    public partial class ServerUser
    {
        /// <summary>
        /// The user this copy was made from; null for a user that is not a copy.
        /// </summary>
        private readonly ServerUser m_Inherited;
        private readonly byte[] m_Key;
        private readonly byte[] m_Hash;
        private string m_Name;

        internal ServerUser(ServerUser other)
        {
            m_Inherited = other;
            m_Name = other.Name;
            // The stored hash and key are shared, not copied, so a wrapper checks credentials
            // exactly as the original does.
            m_Hash = other.m_Hash;
            m_Key = other.m_Key;
        }

        internal ServerUser GetOriginal()
        {
            // Always returns the user at the root of a copy: the copied-from user, or this one
            // when it is not a copy.
            return m_Inherited ?? this;
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="ServerUser"/> object.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current <see cref="ServerUser"/> object.</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Gets the name of the user. Every user has a name unique on the server.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            private set { m_Name = value; }
        }
    }
}
