/*
 * Event data for an error in a session, carrying the exception, the module type it came from, the
 * session and that session's Id.
 */
using System;

namespace ComponentPro.Net.Servers
{
	public class ErrorEventArgs : EventArgs
	{
		private Exception error;
		private Type moduleType;
		private ServerSession session;
		private int sessionId;

		internal ErrorEventArgs(ServerSession session, Type moduleType, Exception error)
		{
			this.Session = session;
			// The Id is read once here, so SessionId keeps that value. Private setters leave every
			// property fixed after construction.
			this.SessionId = session.Id;
			this.ModuleType = moduleType;
			this.Error = error;
		}

		public Exception Error
		{
			get
			{
				return error;
			}
			private set
			{
				error = value;
			}
		}

		public Type ModuleType
		{
			get
			{
				return moduleType;
			}
			private set
			{
				moduleType = value;
			}
		}

		public ServerSession Session
		{
			get
			{
				return session;
			}
			private set
			{
				session = value;
			}
		}

		public int SessionId
		{
			get
			{
				return sessionId;
			}
			private set
			{
				sessionId = value;
			}
		}
	}
}
