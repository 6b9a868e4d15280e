using System;
using System.Net;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Represents a session established between the server and a client.
    /// </summary>
    public class ServerSession
    {
        private object context;
        private SessionContext eventInfo;

        internal ServerSession(SessionContext eventInfo)
        {
            this.eventInfo = eventInfo;
        }

        /// <summary>
        /// Closes the session immediately.
        /// </summary>
        public void Close()
        {
            eventInfo.Close();
        }

        internal void Dispose()
        {
            eventInfo.Dispose();
        }

        internal IDisposable CreateHandlerScope()
        {
            // Returns null; a using statement on null is legal and simply disposes nothing.
            return null;
        }

        /// <summary>
        /// Gets the IP address of the client.
        /// </summary>
        /// <value>The IP address of the client.</value>
        public IPAddress ClientAddress
        {
            get
            {
                IPEndPoint ipEndPoint = this.eventInfo.EndPoint as IPEndPoint;
                if (ipEndPoint == null)
                    return IPAddress.None;

                return ipEndPoint.Address;
            }
        }

        /// <summary>
        /// Gets the network address of the client.
        /// </summary>
        /// <value>The network address of the client.</value>
        public EndPoint ClientEndPoint
        {
            get { return this.eventInfo.EndPoint; }
        }

        /// <summary>
        /// Gets the duration of the session.
        /// </summary>
        /// <value>The duration of the session.</value>
        public TimeSpan Duration
        {
            // CreationTime is taken as UTC; a local time there would skew the result by the
            // time-zone offset.
            get { return DateTime.UtcNow - this.eventInfo.CreationTime; }
        }

        /// <summary>
        /// Gets an integer that uniquely identifies the session.
        /// </summary>
        /// <value>The unique identifier for the session.</value>
        public int Id
        {
            get { return this.eventInfo.Index; }
        }

        /// <summary>
        /// Gets or sets additional data for session-related events.
        /// </summary>
        /// <value>The additional data.</value>
        public object Context
        {
            get { return this.context; }
            internal set { this.context = value; }
        }

        internal SessionContext ChannelContext
        {
            get { return this.eventInfo; }
        }

        internal string EncryptedPassword
        {
            get { return this.eventInfo.EncryptedPassword; }
        }

        /// <summary>
        /// Gets the state of the session.
        /// </summary>
        /// <value>One of the <see cref="SessionState"/> values.</value>
        public SessionState State
        {
            get { return (SessionState)this.eventInfo.State; }
        }

        /// <summary>
        /// Gets the user under whose identity the client connected to the server.
        /// </summary>
        /// <value>The authenticated user, or null for unauthenticated connections.</value>
        public ServerUser User
        {
            // Null until authentication stores a ServerUser in the context.
            get { return this.eventInfo.UserReference as ServerUser; }
        }

        /// <summary>
        /// Gets the user under whose identity the client connected to the server.
        /// </summary>
        /// <value>The user name of the authenticated user, or null for unauthenticated connections.</value>
        public string UserName
        {
            get
            {
                ServerUser user = User;
                if (user == null)
                    return null;
                return user.Name;
            }
        }
    }
}
