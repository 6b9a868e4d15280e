namespace ComponentPro.IO.Synchronization
{
    /// <summary>
    /// Arguments used to pass information about folder synchronization.
    /// </summary>
    public class FolderSyncProgressionEventArgs : SyncEventArgs
    {
        /// <summary>
        /// A value indicating whether to abort the synchronization.
        /// </summary>
        private bool abort;

        /// <summary>
        /// Search condition used to extract items during synchronization.
        /// </summary>
        private SearchCondition searchCondition;

        /// <summary>
        /// Indexes of irrelevant items.
        /// </summary>
        private int[] irrelevantItemIndexes;

        /// <summary>
        /// Initializes a new instance of the FolderSyncProgressionEventArgs class
        /// with a given FolderSynchronizer.
        /// </summary>
        /// <param name="folderSynchronizer">FolderSynchronizer object.</param>
        internal FolderSyncProgressionEventArgs(FolderSynchronizer folderSynchronizer)
            : base(folderSynchronizer)
        {
        }

        /// <summary>
        /// Gets or sets whether to abort the synchronization.
        /// </summary>
        public bool Abort
        {
            get
            {
                return abort;
            }

            // Held only by this event object; it has an effect only where the synchronizer reads
            // it back after the handlers run.
            set
            {
                abort = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to cancel the operation.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return base.Synchronizer.Canceled;
            }

            // Writes straight to the synchronizer, so a cancel set here stays on it after this
            // event returns, unlike Abort, which lives only in this object.
            set
            {
                base.Synchronizer.Canceled = value;
            }
        }

        /// <summary>
        /// Gets the current file under synchronization.
        /// </summary>
        public FileInfoBase CurrentFile
        {
            get
            {
                return base.Synchronizer.CurrentFile;
            }
        }

        /// <summary>
        /// Gets or sets the search condition used to extract items during synchronization.
        /// </summary>
        public SearchCondition SearchCondition
        {
            get
            {
                return searchCondition;
            }

            // Starts as null; like Abort, the value is kept only in this object, not on the
            // synchronizer.
            set
            {
                searchCondition = value;
            }
        }

        /// <summary>
        /// Gets or sets the indexes of irrelevant items.
        /// </summary>
        public int[] IrrelevantItemIndexes
        {
            get
            {
                return irrelevantItemIndexes;
            }

            // Starts as null, so readers must allow for no indexes being given.
            set
            {
                irrelevantItemIndexes = value;
            }
        }

        /// <summary>
        /// Gets or sets array of FileInfoBase objects involved in folder synchronization.
        /// </summary>
        public FileInfoBase[] Items
        {
            get
            {
                return base.Synchronizer.Items;
            }

            // Replaces the synchronizer's own array, so every later read of Items, here or on the
            // synchronizer, sees the new array.
            set
            {
                base.Synchronizer.Items = value;
            }
        }

        /// <summary>
        /// Gets or sets index of the master item.
        /// </summary>
        public int MasterItemIndex
        {
            get
            {
                return base.Synchronizer.MasterItemIndex;
            }

            // Set on the synchronizer directly, like Items and MetaDataItem, so the change
            // outlives this event.
            set
            {
                base.Synchronizer.MasterItemIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets item involved in folder synchronization that contains rules and actions informations.
        /// </summary>
        public FileInfoBase MetaDataItem
        {
            get
            {
                return base.Synchronizer.MetaDataItem;
            }

            set
            {
                base.Synchronizer.MetaDataItem = value;
            }
        }
    }
}
