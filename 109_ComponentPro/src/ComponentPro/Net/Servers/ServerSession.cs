using System;
using System.Net;
using System.Threading;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Represents a session allocated for a single client connection.
    /// </summary>
    public class ServerSession
    {
        /// <summary>
        /// One session per thread; Current and Attach both depend on this slot.
        /// </summary>
        private static readonly ThreadLocal<ServerSession> ts_ActiveSession = new ThreadLocal<ServerSession>();
        private object m_Context;
        private readonly IClientConnection m_Connection;

        internal ServerSession(IClientConnection connection)
        {
            m_Connection = connection;
        }

        private void VerifyAttach()
        {
            var other = ts_ActiveSession.Value;
            // A thread may hold only one session at a time; attaching a different session while
            // one is active throws.
            if ((other != null) && (other != this)) throw new Exception("Could not attach new session on this thread. Found existing and unexpected foreign session. This can be sign of the significant problems in the server (UserfileSystem class) logic.");
        }

        /// <summary>
        /// Requests the server to close the session and to destroy related resources.
        /// </summary>
        public void Close()
        {
            // Asks the connection to close, unlike DestructorClose, which disposes it directly.
            m_Connection.Close();
        }

        internal void DestructorClose()
        {
            m_Connection.Dispose();
        }

        internal IDisposable Attach()
        {
            VerifyAttach();
            // Returns a disposable that clears the slot only when this call filled it; on re-entry
            // it returns null, so the outer scope keeps ownership. A using statement accepts the
            // null.
            return (ts_ActiveSession.Value == null) ? new ThreadLocalSwitcher<ServerSession>(this, ts_ActiveSession) : null;
        }

        /// <summary>
        /// Gets the IP address of the client initiated the connection which created this session.
        /// </summary>
        public IPAddress ClientAddress
        {
            get
            {
                var ipEp = m_Connection.EndPoint as IPEndPoint;
                // Endpoints that are not IP endpoints report IPAddress.None, never null.
                return (ipEp == null) ? IPAddress.None : ipEp.Address;
            }
        }

        /// <summary>
        /// Gets the network identity of the remote host.
        /// </summary>
        public EndPoint ClientEndPoint
        {
            get { return m_Connection.EndPoint; }
        }

        /// <summary>
        /// Gets or sets user-specified data stored in the session.
        /// </summary>
        public object Context
        {
            get { return m_Context; }
            internal set { m_Context = value; }
        }

        internal IClientConnection Connection
        {
            get { return m_Connection; }
        }

        internal string ClientVersion
        {
            get { return m_Connection.ClientVersion; }
        }

        /// <summary>
        /// Gets the current server session for the thread executing the
        /// current method and its callees.
        /// </summary>
        public static ServerSession Current
        {
            get { return ts_ActiveSession.Value; }
        }

        /// <summary>
        /// Gets the time difference between now and the session creation according
        /// to Coordinated Universal Time (UTC).
        /// </summary>
        /// <value>The duration.</value>
        public TimeSpan Duration
        {
            // Counted from the connection's creation time, in UTC.
            get { return (DateTime.UtcNow - m_Connection.ConnectedTime); }
        }

        /// <summary>
        /// Gets the session numeric ID.
        /// </summary>
        public int Id
        {
            get { return m_Connection.Index; }
        }

        /// <summary>
        /// Gets the current high-level state of the session.
        /// </summary>
        public SessionState State
        {
            get { return (SessionState)m_Connection.State; }
        }

        /// <summary>
        /// Gets an object containing information about the account logged into the server in this session.
        /// </summary>
        public ServerUser User
        {
            // Null until the connection has a ServerUser attached, that is, before sign-in.
            get { return (m_Connection.UserContext as ServerUser); }
        }

        /// <summary>
        /// Gets the user-name of the account which the session log in successfully.
        /// </summary>
        public string UserName
        {
            get
            {
                var user = User;
                // Null before sign-in, the same as User.
                return (user == null) ? null : user.Name;
            }
        }
	}
}
