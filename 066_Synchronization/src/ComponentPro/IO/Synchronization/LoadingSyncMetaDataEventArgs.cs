/*
 * Metadata-loading event data that adds a Cancel flag stored in the shared session.
 */
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
	public class LoadingSyncMetaDataEventArgs : SyncMetaDataEventArgs
	{
		internal LoadingSyncMetaDataEventArgs (SyncEventsSession session)
			: base(session)
		{
		}

		public bool Cancel {
			get { return Session.Cancel; }
			set { Session.Cancel = value; }
		}
	}
}
