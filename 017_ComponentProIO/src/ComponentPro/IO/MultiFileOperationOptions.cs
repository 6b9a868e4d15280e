using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// Options shared by the operations that work on many files at once (transfer, move, delete).
    /// </summary>
    public partial class MultiFileOperationOptions
    {
        internal SearchCondition m_searchCondition;
        private bool buildDirectoryTree = true;
        private bool recursive = true;
        private SymlinksResolveAction symlinksResolveAction = SymlinksResolveAction.Skip;
        private bool searchConditionCombinedWithMasksInSourcePath = true;

        /// <summary>
        /// Initializes a new instance with a directory tree built in advance, recursion, no search
        /// condition and symbolic links skipped.
        /// </summary>
        public MultiFileOperationOptions()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiFileOperationOptions"/> class.
        /// </summary>
        public MultiFileOperationOptions(bool buildTree, bool recursive, SearchCondition searchCondition, SymlinksResolveAction symlinksResolveAction)
        {
            this.buildDirectoryTree = buildTree;
            this.recursive = recursive;
            this.m_searchCondition = searchCondition;
            this.symlinksResolveAction = symlinksResolveAction;
        }

        /// <summary>
        /// Gets or sets whether the whole directory tree is listed before the operation starts.
        /// </summary>
        public bool BuildDirectoryTree
        {
            get { return buildDirectoryTree; }
            set { buildDirectoryTree = value; }
        }

        /// <summary>
        /// Gets or sets whether subdirectories are processed.
        /// </summary>
        public bool Recursive
        {
            get { return recursive; }
            set { recursive = value; }
        }

        /// <summary>
        /// Gets or sets the condition that selects the items; null selects all.
        /// </summary>
        public SearchCondition SearchCondition
        {
            get { return m_searchCondition; }
            set { m_searchCondition = value; }
        }

        /// <summary>
        /// Gets or sets how symbolic links are handled.
        /// </summary>
        public SymlinksResolveAction SymlinksResolveAction
        {
            get { return symlinksResolveAction; }
            set { symlinksResolveAction = value; }
        }

        /// <summary>
        /// Gets or sets whether a mask at the end of the source path is combined with
        /// <see cref="SearchCondition"/> (true) or replaces it (false).
        /// </summary>
        public bool SearchConditionCombinedWithMasksInSourcePath
        {
            get { return searchConditionCombinedWithMasksInSourcePath; }
            set { searchConditionCombinedWithMasksInSourcePath = value; }
        }

        /// <summary>
        /// Gets or sets whether the list of processed items is kept in the statistics after the
        /// operation.
        /// </summary>
        public bool RetainFileList { get; set; }

        /// <summary>Connection parameters for the source file system clones of worker threads.</summary>
        public object[] SrcConnectionParameters { get; set; }

        /// <summary>Authentication parameters for the source file system clones of worker threads.</summary>
        public object[] SrcAuthenticationParameters { get; set; }

        /// <summary>Connection parameters for the destination file system clones of worker threads.</summary>
        public object[] DestConnectionParameters { get; set; }

        /// <summary>Authentication parameters for the destination file system clones of worker threads.</summary>
        public object[] DestAuthenticationParameters { get; set; }

        internal bool TryRenameDirectory;
        internal bool RenameSourceBaseDirectory;
        internal bool ShouldCreateEmptyDirectories;
    }
}
