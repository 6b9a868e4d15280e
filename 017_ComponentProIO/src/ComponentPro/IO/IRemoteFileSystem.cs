namespace ComponentPro.IO
{
    /// <summary>
    /// A file system reached over a connection (FTP, SFTP, ...). The transfer engine reconnects
    /// a cloned remote file system with the parameters it returns.
    /// </summary>
    public interface IRemoteFileSystem : IFileSystem
    {
        /// <summary>Gets whether the file system is connected and authenticated.</summary>
        bool IsAuthenticated { get; }

        /// <summary>Gets the parameters the file system was connected with.</summary>
        object[] GetConnectionParameters();

        /// <summary>Gets the parameters the file system was authenticated with.</summary>
        object[] GetAuthenticationParameters();

        /// <summary>Connects with the given connection parameters.</summary>
        void Connect(params object[] parameters);

        /// <summary>Authenticates with the given authentication parameters.</summary>
        void Authenticate(params object[] parameters);

        /// <summary>Authenticates with a user name and a password.</summary>
        void Authenticate(string userName, string password);

        /// <summary>Disconnects.</summary>
        void Disconnect();
    }
}
