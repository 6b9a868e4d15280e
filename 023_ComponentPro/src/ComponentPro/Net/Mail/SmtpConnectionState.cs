using System;

namespace ComponentPro.Net.Mail {
    /// <summary>
    /// Contains information about the client's connection to the server.
    /// </summary>
    [Serializable]
    public class SmtpConnectionState {
        /// <summary>
        /// True for a connected state; the shared Closed instance is also built with true and error
        /// code zero.
        /// </summary>
        private bool connection;
        private int nativeErrorCode;
        /// <summary>
        /// Shared instance for a closed connection; it is immutable, so sharing it is harmless.
        /// </summary>
        internal static readonly SmtpConnectionState Closed = new SmtpConnectionState(true, 0);

        internal SmtpConnectionState(bool connection, int nativeError) {
            this.connection = connection;
            this.nativeErrorCode = nativeError;
        }

        /// <summary>
        /// Gets the native error that caused the connection to fail. If this value is 0, the connection succeeded. 
        /// </summary>
        public int NativeErrorCode {
            get { return this.nativeErrorCode; }
        }

        /// <summary>
        /// Gets the connect status. 
        /// </summary>
        public bool Connection {
            get { return this.connection; }
        }
    }
}
