using System;
using System.Collections.Generic;

namespace ComponentPro.IO
{
    /// <summary>
    /// Stores options for synchronizing directories.
    /// </summary>
    public sealed class SyncOptions
    {
        /// <summary>
        /// The comparer starts as the file name comparer and can never be set back to null.
        /// </summary>
        private FileComparer _comparer = FileComparers.FileNameComparer;
        /// <summary>
        /// Null by default.
        /// </summary>
        private SearchCondition _searchCondition;

        /// <summary>
        /// Deletion, creation and resuming are all allowed by default.
        /// </summary>
        private bool _allowDeletion = true;
        private bool _allowCreation = true;

        private bool _allowResuming = true;

        /// <summary>
        /// Synchronization descends into subdirectories unless changed.
        /// </summary>
        private RecursionMode _recursive = RecursionMode.Recursive;

        /// <summary>
        /// Gets or sets the FileComparer that should be used to compare files.
        /// </summary>
        public FileComparer Comparer
        {
            get { return _comparer; }
            set
            {
                // A null comparer is rejected here, so synchronization can always read the
                // comparer without a null check.
                if (value == null)
                    throw new ArgumentNullException("value");

                _comparer = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the syncrhonization operation should delete the destination directory items if they are different.
        /// </summary>
        public bool AllowDeletion
        {
            get { return _allowDeletion; }
            set { _allowDeletion = value; }
        }

        /// <summary>
        /// Gets or sets whether the synchronization operation should create the destination directory items if they are different.
        /// </summary>
        public bool AllowCreation
        {
            get { return _allowCreation; }
            set { _allowCreation = value; }
        }

        /// <summary>
        /// Gets or sets whether the operation should resume file transfer.
        /// </summary>
        public bool AllowResuming
        {
            get { return _allowResuming; }
            set { _allowResuming = value; }
        }

        /// <summary>
        /// Gets or sets the recursion mode of the synchronization operation.
        /// </summary>
        public RecursionMode Recursive
        {
            get { return _recursive; }
            set { _recursive = value; }
        }

        /// <summary>
        /// Gets or sets the SearchCondition used to select source files that should be synchronized.
        /// </summary>
        public SearchCondition SearchCondition
        {
            get { return _searchCondition; }
            set { _searchCondition = value; }
        }
    }
}
