/*
 * Bundles an exception with the session it occurred in and the type of the module involved, for
 * error handlers. The session's Id is read in the constructor, so a null session throws there, and
 * SessionId keeps the value it had at that moment.
 */
namespace ComponentPro.Net.Servers
{
	public class ErrorEventArgs: System.EventArgs
	{
		private System.Exception error;

		private System.Type moduleType;

		private ServerSession session;

		private int sessionId;

		internal ErrorEventArgs(ServerSession session, System.Type moduleType, System.Exception error)
		{
			Session = session;
			SessionId = session.Id;
			ModuleType = moduleType;
			Error = error;
		}

		public System.Exception Error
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

		public System.Type ModuleType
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
