using System;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Provides data for the <see cref="SftpSshServer.Error"/> event.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        private Exception error;
        private Type moduleType;
        private ServerSession session;
        private int sessionId;

        internal ErrorEventArgs(ServerSession session, Type moduleType, Exception error)
        {
            this.Session = session;
            // The id is captured now, so it survives even if the session object later changes; a
            // null session throws.
            this.SessionId = session.Id;
            this.ModuleType = moduleType;
            this.Error = error;
        }

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <value>The error.</value>
        public Exception Error
        {
            get { return this.error; }
            private set { this.error = value; }
        }

        /// <summary>
        /// Gets the type of the module which generated the error.
        /// </summary>
        /// <value>The type of the module.</value>
        public Type ModuleType
        {
            get { return this.moduleType; }
            private set { this.moduleType = value; }
        }

        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>The session.</value>
        public ServerSession Session
        {
            get { return this.session; }
            private set { this.session = value; }
        }

        /// <summary>
        /// Gets the ID of the session which generated the error.
        /// </summary>
        /// <value>The ID of the session.</value>
        public int SessionId
        {
            get { return this.sessionId; }
            private set { this.sessionId = value; }
        }
    }
}
