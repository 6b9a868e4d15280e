/*
 * Event data for folder synchronization progress. Most properties read and write straight through
 * to the shared session, so a handler that sets Items, MasterItemIndex, MetaDataItem or Cancel
 * changes the session itself. Abort, SearchCondition and IrrelevantItemIndexes are the exception:
 * they live in this object's own fields.
 */
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
	public class FolderSyncProgressionEventArgs : SyncEventArgs
	{
		private bool m_Abort;
		private SearchCondition m_SearchCondition;
		private int[] m_IrrelevantItemIndexes;

		internal FolderSyncProgressionEventArgs (SyncEventsSession session)
			: base(session)
		{
		}

		/// <summary>
		/// Stored in this object, so setting it leaves Session.Cancel unchanged.
		/// </summary>
		public bool Abort {
			get { return m_Abort; }
			set { m_Abort = value; }
		}

		public bool Cancel {
			get { return Session.Cancel; }
			set { Session.Cancel = value; }
		}

		public FileInfoBase CurrentFile {
			get { return Session.File; }
		}

		public SearchCondition SearchCondition {
			get { return m_SearchCondition; }
			set { m_SearchCondition = value; }
		}

		/// <summary>
		/// Null until assigned, for example by FileSyncSession.SetItemsToBeFiltered.
		/// </summary>
		public int[] IrrelevantItemIndexes {
			get { return m_IrrelevantItemIndexes; }
			set { m_IrrelevantItemIndexes = value; }
		}

		public FileInfoBase[] Items {
			get { return Session.Items; }
			set { Session.Items = value; }
		}

		public int MasterItemIndex {
			set { Session.MasterIndex = value; }
			get { return Session.MasterIndex; }
		}

		public FileInfoBase MetaDataItem {
			set { Session.MetaDataItem = value; }
			get { return Session.MetaDataItem; }
		}
	}
}
