/*
 * Event data for comparing file contents. Files, FilesToCompare, the master index and the last
 * date come from the session, while a handler may store ComparisonResults and the session name
 * back into it.
 */
using System;
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
	public class SyncCompareFileDataEventArgs : SyncEventArgs
	{
		internal SyncCompareFileDataEventArgs (SyncEventsSession session)
			: base(session)
		{
		}

		public bool AllowComparison {
			set { Session.Cancel = value; }
			get { return Session.Cancel; }
		}

		public FileInfoBase[] Files {
			get { return Session.Files; }
		}

		public FileComparisonResult[] ComparisonResults {
			set { Session.FilesEqualToMaster = value; }
			get { return Session.FilesEqualToMaster; }
		}

		public FileInfoBase[] FilesToCompare {
			get { return Session.FilesToCompare; }
		}

		public DateTime LastSynchronizationDate {
			get { return Session.LastSynchronizationDate;}
		}

		/// <summary>
		/// A negative master index gives null; other indexes go unchecked into Files.
		/// </summary>
		public FileInfoBase MasterFile {
			get {
				int index = MasterFileIndex;
				if (index < 0) 
					return null;
				return Files[index];
			}
		}

		public int MasterFileIndex {
			get { return Session.MasterIndex; }
		}

		public string SynchronizationSessionName {
			get { return Session.Name; }
			set { Session.Name = value; }
		}
	}
}
