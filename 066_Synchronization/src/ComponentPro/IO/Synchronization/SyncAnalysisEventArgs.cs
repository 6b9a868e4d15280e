/*
 * Analysis event data over the shared session. It exposes the files with their actions and
 * conflict reasons, plus summary checks over those arrays. Setting MasterFile or MasterFileIndex
 * writes Session.MasterIndex, and Cancel is backed by the session, so the raiser can read it after
 * the handler returns.
 */
using System;
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
	public class SyncAnalysisEventArgs : SyncEventArgs
	{
		internal SyncAnalysisEventArgs (SyncEventsSession session)
			: base(session)
		{
		}

		public SyncAction[] Actions {
			get { return Session.Actions; }
		}

		public bool Cancel {
			set { Session.Cancel = value; }
			get { return Session.Cancel; }
		}

		public SyncConflictReason[] ConflictReasons {
			get { return Session.ConflictReasons; }
		}

		public FileInfoBase[] Files {
			get { return Session.Files; }
		}

		/// <summary>
		/// NoConflict is 0, so any nonzero flag combination counts as a conflict. A null
		/// ConflictReasons array makes the foreach throw.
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
			get { return Session.LastSynchronizationDate;}
		}

		public FileInfoBase MasterFile {
			// LastIndexOf compares with Equals, so a file listed twice maps to its later index. A
			// file not in Files gives -1, which the getter turns into null.
			set { MasterFileIndex = 
					Array.LastIndexOf(Files, value); }
			get {
				int index = MasterFileIndex;
				if (index < 0) 
					return null;
				return Files[index];
			}
		}

		public int MasterFileIndex {
			set { Session.MasterIndex = value; }
			get { return Session.MasterIndex; }
		}

		/// <summary>
		/// Counts only positive actions. With Actions {None, SuspendedDelete} this is false, while
		/// PerformsActionsOrSuspendedActions is true.
		/// </summary>
		public bool PerformsActions {
			get {
				foreach (SyncAction action in Actions) {
					if (action > SyncAction.None) return true;
				}				
				return false;
			}
		}

		/// <summary>
		/// Any value other than None counts, including Process and the suspended values.
		/// </summary>
		public bool PerformsActionsOrSuspendedActions {
			get {
				foreach (SyncAction action in Actions) {
					if (action != SyncAction.None) return true;
				}
				return false;
			}
		}

		public string SynchronizationSessionName {
			get { return Session.Name; }
		}
	}
}
