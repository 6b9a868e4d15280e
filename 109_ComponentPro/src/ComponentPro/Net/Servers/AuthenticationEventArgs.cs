/*
 * Carries one authentication attempt to event handlers. The base class captures the user name, the
 * session, and the session's client endpoint and version when it is constructed. The derived class
 * adds the offered password or public key and records the handler's verdict. A handler calls
 * Accept to store a ServerUser, optionally with a context object, or calls Reject to clear it.
 * Internal code reads the result through get_User and get_Context, and the user stays null if no
 * handler calls either method.
 */
using System.Net;

using ComponentPro.Net.Servers;

namespace ComponentPro.Net.Servers
{
	public abstract class AuthenticationBaseEventArgs: System.EventArgs
	{
		private readonly string userName;

		private readonly System.Net.EndPoint clientEndPoint;

		private readonly UserListCore users;

		private readonly string clientSoftwareIdentifier;

		private readonly ServerSession session;

		internal AuthenticationBaseEventArgs(string userName, ServerSession session, UserListCore users)
		{
			this.userName = userName;
			this.session = session;
			// The endpoint and version are read from the session once here, so these properties
			// show the session as it was when the args were built.
			clientEndPoint = session.ClientEndPoint;
			clientSoftwareIdentifier = session.ClientVersion;
			this.users = users;
		}

		public System.Net.IPAddress ClientAddress
		{
			get
			{
				// Returns null for non-IP endpoints, whereas the connecting and disconnected args
				// return IPAddress.None in that case.
				System.Net.IPEndPoint ipEndPoint = clientEndPoint as System.Net.IPEndPoint;
				if(ipEndPoint == null)
					return null;
				return ipEndPoint.Address;
			}
		}

		public System.Net.EndPoint ClientEndPoint
		{
			get
			{
				return clientEndPoint;
			}
		}

		public string ClientSoftwareIdentifier
		{
			get
			{
				return clientSoftwareIdentifier;
			}
		}

		public ServerSession Session
		{
			get
			{
				return session;
			}
		}

		public string UserName
		{
			get
			{
				return userName;
			}
		}

		public UserListCore Users
		{
			get
			{
				return users;
			}
		}
	}

	public class AuthenticationEventArgs: AuthenticationBaseEventArgs
	{
		private object context;

		private SecureShellPublicKey key;

		private string password;

		private ServerUser user;

		internal AuthenticationEventArgs(string userName, ServerSession session, UserListCore users, string password, SecureShellPublicKey key): base(userName, session, users)
		{
			Password = password;
			Key = key;
		}

		public void Accept(ServerUser user)
		{
			set_User(user);
		}

		public void Accept(ServerUser user, object context)
		{
			set_User(user);
			set_Context(context);
		}

		/// <summary>
		/// Reject leaves the user in the same null state as an attempt nobody decided on, and it
		/// keeps any context stored by an earlier Accept. A later Accept overwrites the user.
		/// </summary>
		public void Reject()
		{
			set_User(null);
		}

		internal object get_Context()
		{
			return context;
		}

		private void set_Context(object value)
		{
			context = value;
		}

		public SecureShellPublicKey Key
		{
			get
			{
				return key;
			}
			private set
			{
				key = value;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			private set
			{
				password = value;
			}
		}

		internal ServerUser get_User()
		{
			return user;
		}

		private void set_User(ServerUser value)
		{
			user = value;
		}
	}
}
