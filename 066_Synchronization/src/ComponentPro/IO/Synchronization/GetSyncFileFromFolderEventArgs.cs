/*
 * Event data for the step where a folder's synchronization file is requested. Folder, items,
 * master index and last date are read from the session, and a handler may write
 * SynchronizationFile and SynchronizationSessionName back into it.
 */
using System;
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
	public class GetSyncFileFromFolderEventArgs : SyncEventArgs
	{
		internal GetSyncFileFromFolderEventArgs (SyncEventsSession session)
			: base(session)
		{
		}

		public FileInfoBase Folder {
			get { return Session.Folder; }
		}

		public FileInfoBase[] Items {
			get { return Session.Items; }
		}

		public DateTime LastSynchronizationDate {
			get { return Session.LastSynchronizationDate; }
		}

		/// <summary>
		/// A negative master index (-1 means none chosen) gives null, but a larger index is not
		/// range-checked here and goes straight into Items.
		/// </summary>
		public FileInfoBase MasterItem {
			get {
				int index = MasterItemIndex;
				if (index < 0)
					return null;
				return Items[index];
			}
		}

		public int MasterItemIndex {
			get { return Session.MasterIndex; }
		}

		/// <summary>
		/// Backed by Session.File, which folder progress also exposes as CurrentFile.
		/// </summary>
		public FileInfoBase SynchronizationFile {
			get { return Session.File; }
			set { Session.File = value; }
		}

		public string SynchronizationSessionName {
			get { return Session.Name; }
			set { Session.Name = value; }
		}
	}
}
