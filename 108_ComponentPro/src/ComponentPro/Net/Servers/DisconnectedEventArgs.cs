using System;
using System.Net;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Provides data for the <see cref="SftpSshServer.Disconnected"/> event.
    /// </summary>
    public class DisconnectedEventArgs : EventArgs
    {
        private readonly EndPoint clientEndPoint;
        private readonly ServerSession session;

        internal DisconnectedEventArgs(ServerSession session)
        {
            // The endpoint is copied at construction so it stays readable after the session is
            // torn down; a null session throws here.
            this.clientEndPoint = session.ClientEndPoint;
            this.session = session;
        }

        /// <summary>
        /// Gets the network address of the client.
        /// </summary>
        /// <value>The IP address of the client.</value>
        public IPAddress ClientAddress
        {
            get
            {
                // Non-IP endpoints yield IPAddress.None rather than null, so callers never get a
                // null address.
                IPEndPoint ipEndPoint = this.clientEndPoint as IPEndPoint;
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
            get { return this.clientEndPoint; }
        }

        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>The session.</value>
        public ServerSession Session
        {
            get { return this.session; }
        }

        /// <summary>
        /// Gets the user under whose identity the client connected to the server.
        /// </summary>
        /// <value>The authenticated user, or null for unauthenticated connections.</value>
        public ServerUser User
        {
            get
            {
                // Kept defensive although the constructor already dereferences the session, which
                // cannot be null here.
                if (this.session != null)
                    return this.session.User;
                return null;
            }
        }
    }
}
