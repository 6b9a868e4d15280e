/*
 * Carries the pre-authentication decision for one user. Nothing is accepted at the start, and each
 * Accept call replaces the accepted set with the requested methods masked by those the client
 * allows.
 */
using System;

namespace ComponentPro.Net.Servers
{
    public class PreAuthenticationEventArgs : AuthenticationBaseEventArgs
    {
        private AuthenticationMethods m_Accepted;
        private readonly AuthenticationMethods m_ClientAllowed;

        internal PreAuthenticationEventArgs(string userName, ServerSession session,
            UserListCore userList, AuthenticationMethods clientAllowed)
            : base(userName, session, userList)
        {
            m_ClientAllowed = clientAllowed;
            Reject();
        }

        public void Accept(AuthenticationMethods methods)
        {
            // For example, accepting Password and PublicKey when the client allows only Password
            // leaves just Password. A later call overwrites this result and does not add to it.
            m_Accepted = m_ClientAllowed & methods;
        }

        public void Accept(params AuthenticationMethods[] methods)
        {
            if (methods == null) throw new ArgumentNullException("methods");
            // An empty array gives None, the same result as Reject.
            var set = AuthenticationMethods.None;
            for (var i = 0; i < methods.Length; i++)
            {
                var method = methods[i];
                set |= method;
            }
            Accept(set);
        }

        public void Reject()
        {
            m_Accepted = AuthenticationMethods.None;
        }

        public AuthenticationMethods AcceptedMethods
        {
            get { return m_Accepted; }
        }

        public AuthenticationMethods AllowedMethods
        {
            get { return m_ClientAllowed; }
        }
    }
}
