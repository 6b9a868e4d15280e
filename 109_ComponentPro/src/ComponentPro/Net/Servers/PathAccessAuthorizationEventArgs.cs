using System;

namespace ComponentPro.Net.Servers
{
	/// <summary>
	/// Contains parameters of a method subscribed with <see cref="SftpSshServer.PathAccessAuthorization"/> event.
	/// </summary>
	public class PathAccessAuthorizationEventArgs : EventArgs
	{
		private readonly FileServerAction m_Action;
        private readonly FileServerUser m_User;
        /// <summary>
        /// Starts true, so a request is granted unless a handler denies it.
        /// </summary>
        private bool m_Accept;
		private readonly FileSystemOperation m_RequestedOperations;
		private readonly RootedPath m_Path;
        private readonly ServerSession m_ServerSession;

        internal PathAccessAuthorizationEventArgs(ServerSession session,
            FileServerUser user, RootedPath path, FileSystemOperation requestedOperations,
            FileServerAction action)
		{
            m_ServerSession = session;
            m_User = user;
			m_Path = path;
			// Starts as allowed, so a handler that does nothing grants the request.
			m_Accept = true;
			m_RequestedOperations = requestedOperations;
			m_Action = action;
		}

		/// <summary>
		/// Allows the requested operations on the path. The default value is allowed.
		/// </summary>
		public void Allow()
		{
			m_Accept = true;
		}

		/// <summary>
		/// Allows the request only if the specified operations include all requested operations.
		/// </summary>
		/// <param name="operation">Bitwise combination of file system operation constants.</param>
		public void Allow(FileSystemOperation operation)
		{
			// Grants only if every requested bit is in the given set; for example, requested
			// Read|Write with Allow(Read) leaves Write uncovered, so the request is refused.
			m_Accept = (~operation & m_RequestedOperations) == 0;
		}

		/// <summary>
		/// Denies all requested operations. The default value is allowed.
		/// </summary>
		public void Deny()
		{
			m_Accept = false;
		}

		/// <summary>
		/// Denies the request if any of the specified operations is requested.
		/// </summary>
		/// <param name="operation">Bitwise combination of file system operation constants.</param>
		public void Deny(FileSystemOperation operation)
		{
			// Refuses if any requested bit overlaps the given set; for example, requested Read
			// with Deny(Write) stays allowed. Each call overwrites the result of any earlier Allow
			// or Deny call.
			m_Accept = (operation & m_RequestedOperations) == 0;
		}

		/// <summary>
		/// Gets the type of action whose permission check required this event to be fired.
		/// </summary>
		public FileServerAction Action
		{
			get { return m_Action; }
		}

		/// <summary>
		/// Gets a value indicating whether the request is allowed. The handler of this event 
		/// (<see cref="SftpSshServer.PathAccessAuthorization"/>) can allow by calling
		/// the <see cref="Allow()"/> method.
		/// </summary>
		internal bool IsAllowed
		{
			// The final decision; only the last Allow or Deny call counts.
			get { return m_Accept; }
		}

		/// <summary>
		/// Gets the full absolute path of the directory or file whose permission needs to be checked.
		/// This is the result of combining the file system root (e.g. "C:\" for local drive)
		/// and <see cref="Path"/> using the host directory separator.
		/// </summary>
		public string FullPath
		{
			get { return m_Path.FullPath; }
		}

		/// <summary>
		/// Gets the VFS path of the directory or file whose permission needs to be checked.
		/// Note that this is not a directory and it's just a part of a whole path before the evaluation
		/// against the physical hard-disk.
		/// </summary>
		public string Path
		{
			get { return m_Path.VirtualPath; }
		}

		/// <summary>
		/// Gets a combination of file operations which require permission.
		/// </summary>
		public FileSystemOperation RequestedOperations
		{
			get { return m_RequestedOperations; }
		}

        /// <summary>
        /// Gets the server session.
        /// </summary>
        public ServerSession Session
        {
            get { return m_ServerSession; }
        }

        /// <summary>
        /// Gets the user attempting to perform the current request.
		/// </summary>
		public FileServerUser User
		{
            get { return m_User; }
		}
	} 
}
