/*
 * Conflict event data over the shared session. A handler reads Files, Actions and ConflictReasons
 * and picks a master by setting ChosenMasterFile or ChosenMasterFileIndex, both stored in
 * Session.MasterIndex. OriginalMasterFileIndex is read-only from Session.OriginalMasterIndex, so
 * the original and chosen masters can be compared. FileSyncSession.OnConflict resets a choice past
 * the end of Files to -1.
 */
using System;
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
	public class SyncConflictEventArgs : SyncEventArgs
	{
		internal SyncConflictEventArgs (SyncEventsSession session)
			: base(session)
		{
		}

		public SyncAction[] Actions {
			get { return Session.Actions; }
		}

		public bool Cancel {
			set { Session.Cancel = value; }
			get { return Session.Cancel;}
		}

		public FileInfoBase ChosenMasterFile {
			// A file listed twice maps to its later position, and a file not in Files sets -1,
			// meaning no master.
			set { ChosenMasterFileIndex = Array.LastIndexOf(Files, value); }
			get {
				int index = ChosenMasterFileIndex;
				if (index < 0) 
					return null;
				return Files[index];
			}
		}

		public int ChosenMasterFileIndex {
			set { Session.MasterIndex = value; }
			get { return Session.MasterIndex; }
		}

		public SyncConflictReason[] ConflictReasons {
			get { return Session.ConflictReasons; }
		}

		public FileInfoBase[] Files {
			get { return Session.Files; }
		}

		/// <summary>
		/// Same test as on the analysis event: true if any reason has a nonzero flag.
		/// </summary>
		public bool HasConflicts {
			get {
				foreach (SyncConflictReason reason in ConflictReasons) {
					if (reason != SyncConflictReason.NoConflict) return true;
				}				
				return false;
			}
		}


		public DateTime LastSynchronizationDate {
			get { return Session.LastSynchronizationDate; }
		}

		/// <summary>
		/// Null when the original index is negative.
		/// </summary>
		public FileInfoBase OriginalMasterFile {
			get {
				int index = OriginalMasterFileIndex;
				if (index < 0) 
					return null;
				return Files[index];
			}
		}

		public int OriginalMasterFileIndex {
			get { return Session.OriginalMasterIndex; }
		}

		public string SynchronizationSessionName {
			get { return Session.Name; }
			set { Session.Name = value; }
		}
	}
}
