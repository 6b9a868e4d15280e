/*
 * Read-only folder-analysis data: the folders, their actions and the master folder, all taken from
 * the session.
 */
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
	public class SyncFolderAnalysisEventArgs : SyncEventArgs
	{
		internal SyncFolderAnalysisEventArgs (SyncEventsSession session)
			: base(session)
		{
		}

		public SyncAction[] Actions {
			get { return Session.Actions; }
		}

		public FileInfoBase[] Folders {
			get { return Session.Folders; }
		}

		/// <summary>
		/// Any negative index means no master folder and gives null.
		/// </summary>
		public FileInfoBase MasterFolder {
			get {
				int index = MasterFolderIndex;
				if (index < 0)
					return null;
				else
					return Folders[index];
			}
		}

		public int MasterFolderIndex {
			get { return Session.MasterIndex; }
		}

		public string SynchronizationSessionName {
			get { return Session.Name; }
		}
	}
}
