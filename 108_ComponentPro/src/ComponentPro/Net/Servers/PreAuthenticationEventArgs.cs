using System;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Provides data for the <b>SftpSshServer.PreAuthentication</b> event.
    /// </summary>
    public class PreAuthenticationEventArgs : AuthenticationBaseEventArgs
    {
        private AuthenticationMethods acceptedMethods;
        private readonly AuthenticationMethods allowedMethods;

        internal PreAuthenticationEventArgs(string userName,
            ServerSession session, UserListCore userList, AuthenticationMethods allowedMethods)
            : base(userName, session, userList)
        {
            this.allowedMethods = allowedMethods;

            // By default the user is denied any authentication methods.
            Reject();
        }

        /// <summary>
        /// Instructs the client to start the authentication procedure using the specified methods.
        /// </summary>
        /// <param name="methods">The allowed authentication methods.</param>
        public void Accept(AuthenticationMethods methods)
        {
            // Accepted methods are clipped to those the server allows, so a handler cannot widen
            // them.
            this.acceptedMethods = this.allowedMethods & methods;
        }

        /// <summary>
        /// Instructs the client to start the authentication procedure using the specified methods.
        /// </summary>
        /// <param name="methods">An array of allowed authentication methods.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="methods"/> parameter is a null reference.</exception>
        public void Accept(params AuthenticationMethods[] methods)
        {
            if (methods == null)
                throw new ArgumentNullException("methods");

            // The array is OR-ed together; an empty array accepts nothing, the same as Reject.
            AuthenticationMethods result = AuthenticationMethods.None;
            for (int i = 0; i < methods.Length; i++)
            {
                AuthenticationMethods method = methods[i];
                result |= method;
            }
            Accept(result);
        }

        /// <summary>
        /// Forbids authentication using any method on this connection. The client will be disconnected as soon as this event handler returns.
        /// </summary>
        public void Reject()
        {
            this.acceptedMethods = AuthenticationMethods.None;
        }

        /// <summary>
        /// Gets a value specifying the methods that this client is allowed to use for authentication.
        /// </summary>
        /// <value>The accepted methods.</value>
        public AuthenticationMethods AcceptedMethods
        {
            get { return this.acceptedMethods; }
        }

        /// <summary>
        /// Gets a value specifying the methods that this client is allowed to use for authentication.
        /// </summary>
        /// <value>The allowed methods.</value>
        public AuthenticationMethods AllowedMethods
        {
            get { return this.allowedMethods; }
        }
    }
}
