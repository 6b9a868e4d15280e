using System;
using ComponentPro.IO.FileSystem;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Provides data for the <see cref="SftpSshServer.PathAccessAuthorization"/> event.
    /// </summary>
    public class PathAccessAuthorizationEventArgs : EventArgs
    {
        private bool allowed;
        private readonly FileServerAction actionType;
        private readonly FileServerUser user;
        private readonly FileSystemOperation operation;
        private readonly VirtualPath path;
        private readonly ServerSession session;

        internal PathAccessAuthorizationEventArgs(ServerSession session, FileServerUser user,
            VirtualPath path, FileSystemOperation operation, FileServerAction actionType)
        {
            this.session = session;
            this.user = user;
            this.path = path;
            // Allowed by default, so a handler that neither allows nor denies keeps access open.
            this.allowed = true;
            this.operation = operation;
            this.actionType = actionType;
        }

        /// <summary>
        /// Marks all but explicitly denied operations as allowed for the relevant path.
        /// </summary>
        public void Allow()
        {
            this.allowed = true;
        }

        /// <summary>
        /// Marks at least one of the specified operations as allowed for the relevant path.
        /// </summary>
        /// <param name="operation">The unary or composite operation(s) which is/are allowed.</param>
        public void Allow(FileSystemOperation operation)
        {
            // Allowed only if every requested bit is in the allowed set, e.g. requested Read|Write
            // with Allow(Read) gives false.
            this.allowed = (~(long)operation & (long)this.operation) == 0;
        }

        /// <summary>
        /// Marks all but explicitly allowed operations as denied for the relevant path.
        /// </summary>
        public void Deny()
        {
            this.allowed = false;
        }

        /// <summary>
        /// Marks at least one of the specified operations as denied for the relevant path.
        /// </summary>
        /// <param name="operation">The unary or composite operation(s) which is/are to be denied.</param>
        public void Deny(FileSystemOperation operation)
        {
            // Denied if any requested bit is in the denied set; the last Allow or Deny call
            // overrides earlier ones.
            this.allowed = (operation & this.operation) == 0;
        }

        /// <summary>
        /// Gets the type of the action performed.
        /// </summary>
        /// <value>The type of the action.</value>
        public FileServerAction Action
        {
            get { return this.actionType; }
        }

        internal bool IsAllowed
        {
            get { return this.allowed; }
        }

        /// <summary>
        /// Gets the virtual path of the file for which to check access authorization.
        /// </summary>
        /// <value>The virtual path of the file.</value>
        public string FullPath
        {
            get { return this.path.FullPath; }
        }

        /// <summary>
        /// Gets the path of a file (or directory) for which to check access authorization.
        /// </summary>
        /// <value>The path of the relevant file.</value>
        public string Path
        {
            get { return this.path.Path; }
        }

        /// <summary>
        /// Gets the operation(s) to be checked for access for the relevant path.
        /// </summary>
        /// <value>The unary or composite operation(s) to be checked for access.</value>
        public FileSystemOperation RequestedOperations
        {
            get { return this.operation; }
        }

        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>The session.</value>
        public ServerSession Session
        {
            get { return session; }
        }

        /// <summary>
        /// Gets the user under whose identity the authorization request is being performed.
        /// </summary>
        /// <value>The user.</value>
        public FileServerUser User
        {
            get { return this.user; }
        }
    }
}
