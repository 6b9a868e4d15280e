/*
 * Answers SSH user-authentication requests for one session and serves only the "ssh-connection"
 * service. The server decides per user whether password or public-key login applies. Each
 * successful password or public-key check produces a UserChannelHandler, which returns the user as
 * session context. It also passes forwarding and subsystem requests to the module host with that
 * user and session. None and keyboard-interactive authentication always return null, and Authorize
 * always returns false.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ComponentPro.Net;
using ComponentPro.Net.Servers.Core;
using ComponentPro.Net.Servers;

sealed class DefaultSshExtensionHandler : IAuthenticator
{
    private readonly SshServerCore m_Server;
    private readonly ServerSession m_Session;
    private readonly ServerModuleHost m_CustomExtension;

    public DefaultSshExtensionHandler(SshServerCore server,
        ServerModuleHost customExtension, ServerSession session)
    {
        m_Server = server;
        m_CustomExtension = customExtension;
        m_Session = session;
    }

    private bool IsConnectionProtocol(string serviceName)
    {
        return serviceName == "ssh-connection";
    }

    bool IAuthenticator.Authorize(string serviceName, EndPoint endPoint, string userName, string hostName)
    {
        return false;
    }

    bool IAuthenticator.IsMethodAllowed(string serviceName, string userName)
    {
        return IsConnectionProtocol(serviceName);
    }

    IUserSession IAuthenticator.AuthenticateNone(string serviceName, string userName, EndPoint endPoint)
    {
        return null;
    }

    IKeyboardInteractiveHandler IAuthenticator.BeginKeyboardInteractive(string serviceName, string userName, EndPoint endPoint)
    {
        return null;
    }

    IUserSession IAuthenticator.AuthenticatePublicKey(string serviceName, string userName, EndPoint endPoint,
        SecureShellPublicKey publicKey)
    {
        if (!IsConnectionProtocol(serviceName))
            return null;
        var user = m_Server.AuthenticateUser(m_Session, userName, null, publicKey);
        return user == null ? null : (IUserSession)new UserChannelHandler(m_CustomExtension, m_Session, user);
    }

    bool IAuthenticator.IsPublicKeyAccepted(string serviceName, string userName, EndPoint endPoint, SecureShellPublicKey publicKey)
    {
        // Every key offered for the connection service is reported as acceptable here. The key
        // itself is checked only when AuthenticatePublicKey passes it to the server.
        return IsConnectionProtocol(serviceName);
    }

    IUserSession IAuthenticator.AuthenticatePassword(string serviceName, string userName, EndPoint endPoint, string password)
    {
        if (!IsConnectionProtocol(serviceName))
            return null;
        var user = m_Server.AuthenticateUser(m_Session, userName, password, null);
        return user == null ? null : (IUserSession)new UserChannelHandler(m_CustomExtension, m_Session, user);
    }

    string[] IAuthenticator.GetAuthenticationMethods(string serviceName, string userName, EndPoint endPoint)
    {
        if (!IsConnectionProtocol(serviceName))
            return new string[0];
        // PreAuthenticate decides which methods this user may use. The list built below is that
        // set, further limited by the module host's SSH configuration.
        var authenticationType = m_Server.PreAuthenticate(m_Session, userName);
        var methods = new List<string>();
        var shellConfig = m_CustomExtension as SshModuleHost;
        SecureShellAuthenticationMethod allowedSshMethods;
        if (shellConfig != null)
        {
            allowedSshMethods = shellConfig.SecureShellConfig.AuthenticationMethods;
        }
        else
        {
            // A module host that is not an SshModuleHost adds no limit of its own.
            allowedSshMethods = SecureShellAuthenticationMethod.All;
        }
        if ((authenticationType & AuthenticationMethods.Password) ==
            AuthenticationMethods.Password)
        {
            // Password permission also brings in keyboard-interactive when the configuration
            // allows it. For example, with All allowed and a user accepted for Password only, the
            // result is "password", "keyboard-interactive".
            if ((allowedSshMethods & SecureShellAuthenticationMethod.Password) != 0)
                methods.Add("password");
            if ((allowedSshMethods & SecureShellAuthenticationMethod.KeyboardInteractive) != 0)
                methods.Add("keyboard-interactive");
        }
        if ((authenticationType & AuthenticationMethods.PublicKey) ==
            AuthenticationMethods.PublicKey)
        {
            if ((allowedSshMethods & SecureShellAuthenticationMethod.PublicKey) != 0)
                methods.Add("publickey");
        }
        return methods.ToArray();
    }

    internal sealed class UserChannelHandler : IUserSession
    {
        private readonly ServerModuleHost m_CustomExtension;
        private readonly ServerSession m_Session;
        private readonly ServerUser m_User;

        public UserChannelHandler(ServerModuleHost customExtension, ServerSession session, ServerUser user)
        {
            m_CustomExtension = customExtension;
            m_Session = session;
            m_User = user;
        }

        object IUserSession.GetUserContext()
        {
            return m_User;
        }

        bool IUserSession.TryOpenForwarding(string host, int port, Action<IChannelHandler> callback)
        {
            // The module host grants or refuses forwarding and receives the authenticated user and
            // session to decide.
            return m_CustomExtension.TryOpenForwarding(m_User, m_Session, host, port, callback);
        }

        IChannelHandler IUserSession.OpenSubsystem(string name, string data, out string message)
        {
            return m_CustomExtension.OpenSubsystem(m_User, m_Session, name, out message);
        }
    }
}
