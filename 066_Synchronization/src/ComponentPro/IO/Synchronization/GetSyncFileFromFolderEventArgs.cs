using System;
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
	/// <summary>
	/// Lets a handler name the file that holds sync data for a folder.
	/// </summary>
	public class GetSyncFileFromFolderEventArgs : SyncEventArgs
	{
		internal GetSyncFileFromFolderEventArgs (FileSyncSession session)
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
		/// A negative index means no master; any other value must be within Items or this throws.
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
			get { return Session.MasterFileIndex; }
		}

		/// <summary>
		/// Backed by Session.CurrentFile, which folder progress also exposes as CurrentFile.
		/// </summary>
		public FileInfoBase SynchronizationFile {
			get { return Session.CurrentFile; }
			set { Session.CurrentFile = value; }
		}

		public string SynchronizationSessionName {
			get { return Session.SynchronizationSessionName; }
			set { Session.SynchronizationSessionName = value; }
		}
	}
}
