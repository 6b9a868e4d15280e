using System;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Contains parameters of a method associated with a <see cref="SftpSshServer.Downloaded"/>
    /// or <see cref="SftpSshServer.Uploaded"/> event.
    /// </summary>
    public class FileTransferredEventArgs : EventArgs
    {
        private readonly FileServerUser m_User;
        private readonly long m_BytesTransferred;
        /// <summary>
        /// Keeps the path object itself, not a string; FullPath and Path read two different forms
        /// of it on demand.
        /// </summary>
        private readonly RootedPath m_FilePath;
        private readonly ServerSession m_ServerSession;

        internal FileTransferredEventArgs(ServerSession session, FileServerUser user, RootedPath filePath, long bytesTransferred)
        {
            m_ServerSession = session;
            m_User = user;
            m_FilePath = filePath;
            // The byte count is fixed when the event arguments are built and never changes
            // afterwards.
            m_BytesTransferred = bytesTransferred;
        }

        /// <summary>
        /// Gets the number of bytes transferred as part of the data transfer operation.
        /// </summary>
        public long BytesTransferred
        {
            get { return m_BytesTransferred; }
        }

        /// <summary>
        /// Gets the full absolute path of the file used in the data transfer operation.
        /// This is the result of combining the file system
        /// root (e.g. "C:\" for server under Windows) and <see cref="Path"/> using the host directory
        /// separator.
        /// </summary>
        public string FullPath
        {
            // The host form of the path, computed from the stored path on every read.
            get { return m_FilePath.FullPath; }
        }

        /// <summary>
        /// Gets the VFS path of the file used in the data transfer operation.
        /// Note that this is not a directory and it's just a part of a whole path before the evaluation
        /// against the physical hard-disk.
        /// </summary>
        public string Path
        {
            // The virtual path as the client sees it, with no physical root added.
            get { return m_FilePath.VirtualPath; }
        }

        /// <summary>
        /// Gets the server session.
        /// </summary>
        public ServerSession Session
        {
            get { return m_ServerSession; }
        }

        /// <summary>
        /// Gets the user account which has permission to the file.
        /// </summary>
        public FileServerUser User
        {
            get { return m_User; }
        }
    }
}
