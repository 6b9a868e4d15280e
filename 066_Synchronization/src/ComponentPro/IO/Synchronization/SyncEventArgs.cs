/*
 * Base for all synchronization event data. It holds the session that every derived property reads
 * and writes, so args built on one session share its Options, UserData and other state.
 */
using System;
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
	public class SyncEventArgs : EventArgs
	{
		internal SyncEventsSession Session;
		internal SyncEventArgs (SyncEventsSession session)
		{
			// Rejecting null here means later property accesses cannot fail on a missing session.
			if (session == null)
				throw new ArgumentNullException("session");
			this.Session = session;
		}

		/// <summary>
		/// True when the session holds no metadata.
		/// </summary>
		public bool IsFirstSynchronization {
			get { return !Session.HasMetaData; }
		}

		public bool IsPartOfAFolderSynchronization {
			get { return Session.IsAFolderSynchronization; }
		}

		public SyncOptions Options {
			get { return Session.Options; }
			set { Session.Options = value; }
		}

		public object UserData {
			get { return Session.UserData; }
			set { Session.UserData = value; }
		}
	}
}
