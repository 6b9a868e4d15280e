/*
 * Answers the SSH authentication callbacks for one session, and accepts only the "ssh-connection"
 * service. Password and public key checks both go to server.AuthenticateUser. On success the user
 * is wrapped in an AuthenticationResult, which passes later service calls to the module host
 * together with that user and session. The "none" and keyboard-interactive requests and agent
 * forwarding are always refused here.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ComponentPro.Net;
using ComponentPro.Net.Servers;
using ComponentPro.Net.Servers.Core;

internal class SftpAuthenticationHandler : IAuthenticationHandler
{
	private readonly SshServerCore server;
	private readonly ServerSession session;
	private readonly ServerModuleHost hostObject;

	public SftpAuthenticationHandler(SshServerCore server, ServerModuleHost hostObject, ServerSession session)
	{
		this.server = server;
		this.hostObject = hostObject;
		this.session = session;
	}

	bool IAuthenticationHandler.OnAgentForwardingRequest(string serviceName, EndPoint endPoint, string singleConnection, string algorithmName)
	{
		return false;
	}

	private bool IsConnectionService(string c)
	{
		return c == "ssh-connection";
	}

	/// <summary>
	/// Checks only the service name; the user is checked later, in OnAuthPassword.
	/// </summary>
	bool IAuthenticationHandler.OnAuthPasswordRequest(string serviceName, string userName)
	{
		return IsConnectionService(serviceName);
	}

	IUserAuthentication IAuthenticationHandler.OnAuthNoneRequest(string serviceName, string userName, EndPoint endpoint)
	{
		return null;
	}

	IKeyboardInteractiveAuthentication IAuthenticationHandler.OnKeyboardInteractiveRequest(string serviceName, string userName, EndPoint endpoint)
	{
		return null;
	}

	IUserAuthentication IAuthenticationHandler.OnAuthPublicKey(string serviceName, string userName, EndPoint endpoint, SecureShellPublicKey key)
	{
		if (!IsConnectionService(serviceName))
			return null;

		// A null password together with the key means the user is checked by key.
		ServerUser user = server.AuthenticateUser(session, userName, null, key);
		if (user == null)
			return null;

		return new AuthenticationResult(hostObject, session, user);
	}

	bool IAuthenticationHandler.OnAuthPublicKeyRequest(string serviceName, string userName, EndPoint endpoint, SecureShellPublicKey key)
	{
		return IsConnectionService(serviceName);
	}

	IUserAuthentication IAuthenticationHandler.OnAuthPassword(string serviceName, string userName, EndPoint endpoint, string password)
	{
		if (!IsConnectionService(serviceName))
			return null;

		// A null key means the user is checked by password.
		ServerUser user = server.AuthenticateUser(session, userName, password, null);
		if (user == null)
			return null;

		return new AuthenticationResult(hostObject, session, user);
	}

	string[] IAuthenticationHandler.GetAllowedAuthenticationMethods(string serviceName, string userName, EndPoint endPoint)
	{
		if (!IsConnectionService(serviceName))
			return new string[0];

		// The methods offered are those the server allows this user, narrowed by the host's SSH
		// config. A host that is not an SshServerModuleHost counts as allowing All.
		ComponentPro.Net.Servers.AuthenticationMethods allowedMethods =
			server.GetAllowedAuthenticationMethods(session, userName);
		List<string> result = new List<string>();
		SecureShellAuthenticationMethod config;

		if (this.hostObject is SshServerModuleHost)
			config = ((SshServerModuleHost)this.hostObject).SecureShellConfig.AuthenticationMethods;
		else
			config = SecureShellAuthenticationMethod.All;

		// The Password flag adds both "password" and "keyboard-interactive", each only if the
		// config allows it. For example, if the user is allowed Password only and the config is
		// All, the result is ["password", "keyboard-interactive"].
		if ((allowedMethods & ComponentPro.Net.Servers.AuthenticationMethods.Password)
			== ComponentPro.Net.Servers.AuthenticationMethods.Password)
		{
			if ((config & SecureShellAuthenticationMethod.Password) != 0)
				result.Add("password");
			if ((config & SecureShellAuthenticationMethod.KeyboardInteractive) != 0)
				result.Add("keyboard-interactive");
		}

		if ((allowedMethods & ComponentPro.Net.Servers.AuthenticationMethods.PublicKey)
			== ComponentPro.Net.Servers.AuthenticationMethods.PublicKey)
		{
			if ((config & SecureShellAuthenticationMethod.PublicKey) != 0)
				result.Add("publickey");
		}

		return result.ToArray();
	}

	/// <summary>
	/// Holds the host, session and user once authentication has succeeded. GetUser returns the
	/// user, and Execute and Begin pass the calls on to the host with that user and session.
	/// </summary>
	internal class AuthenticationResult : IUserAuthentication
	{
		private readonly ServerModuleHost m_hostObject;
		private readonly ServerSession m_session;
		private readonly ServerUser m_user;

		public AuthenticationResult(ServerModuleHost hostObject, ServerSession session, ServerUser user)
		{
			m_hostObject = hostObject;
			m_session = session;
			m_user = user;
		}

		object IUserAuthentication.GetUser()
		{
			return m_user;
		}

		bool IUserAuthentication.Execute(string serviceName, int value, Action<IServiceHandler> action)
		{
			return m_hostObject.Execute(m_user, m_session, serviceName, value, action);
		}

		IServiceHandler IUserAuthentication.Begin(string serviceName, string cl_input, out string srv_output)
		{
			// cl_input is not passed on; srv_output comes from the host's Init.
			return m_hostObject.Init(m_user, m_session, serviceName, out srv_output);
		}
	}
}
