using System;
using ComponentPro.IO.FileSystem;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Provides data for the <see cref="SftpSshServer.FileDownloaded"/> and <see cref="SftpSshServer.FileUploaded"/> events.
    /// </summary>
    public class FileTransferredEventArgs : EventArgs
    {
        private readonly FileServerUser user;
        private readonly long bytesTransferred;
        private readonly VirtualPath path;
        private readonly ServerSession session;

        internal FileTransferredEventArgs(ServerSession session, FileServerUser user, VirtualPath path, long bytesTransferred)
        {
            this.session = session;
            this.user = user;
            this.path = path;
            this.bytesTransferred = bytesTransferred;
        }

        /// <summary>
        /// Gets the number of transferred bytes.
        /// </summary>
        /// <value>The number of transferred bytes.</value>
        public long BytesTransferred
        {
            get { return this.bytesTransferred; }
        }

        /// <summary>
        /// Gets the virtual path of the relevant file.
        /// </summary>
        /// <value>The virtual path of the file.</value>
        public string FullPath
        {
            // Derived from the virtual path; throws if that path is null.
            get { return this.path.FullPath; }
        }

        /// <summary>
        /// Gets the path of the transferred file.
        /// </summary>
        /// <value>The path of the relevant file.</value>
        public string Path
        {
            get { return this.path.Path; }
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
        /// Gets the user under whose identity the file was transferred.
        /// </summary>
        /// <value>The user.</value>
        public FileServerUser User
        {
            get { return this.user; }
        }
    }
}
