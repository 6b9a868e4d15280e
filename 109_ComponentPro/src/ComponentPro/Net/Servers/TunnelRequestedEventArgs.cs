/*
 * Carries one tunnel request to event handlers: the requesting user, the session, and the remote
 * host and port. Accept starts as true, so the request goes through unless a handler sets it to
 * false. Only Accept can be changed from outside, because the other properties have private
 * setters.
 */
using System;

namespace ComponentPro.Net.Servers {
	/// <summary>
	/// Client-request event arguments.
	/// </summary>
	public class TunnelRequestedEventArgs : EventArgs {
		#region Fields
		private bool _accept;
		private string _remoteHostName;
		private int _remotePort;
		private ServerSession _session;
		private FileServerUser _user;
		#endregion

		#region Constructors
		internal TunnelRequestedEventArgs(ServerUser user, ServerSession session, string remoteHostName, int remotePort) {
			// The as cast leaves User null when the user is not a FileServerUser.
			User = user as FileServerUser;
			Session = session;
			RemoteHostName = remoteHostName;
			RemotePort = remotePort;
			Accept = true;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets value indicating whether request is supposed to be accepted.
		/// </summary>
		public bool Accept {
			get { return _accept; }
			set { _accept = value; }
		}

		/// <summary>
		/// Gets hostname of remote server.
		/// </summary>
		public string RemoteHostName {
			get { return _remoteHostName; }
			private set { _remoteHostName = value; }
		}

		/// <summary>
		/// Gets port number on remote server.
		/// </summary>
		public int RemotePort {
			get { return _remotePort; }
			private set { _remotePort = value; }
		}

		/// <summary>
		/// Gets session. 
		/// </summary>
		public ServerSession Session {
			get { return _session; }
			private set { _session = value; }
		}

		/// <summary>
		/// Gets user. 
		/// </summary>
		public FileServerUser User {
			get { return _user; }
			private set { _user = value; }
		}
		#endregion
	}
}
