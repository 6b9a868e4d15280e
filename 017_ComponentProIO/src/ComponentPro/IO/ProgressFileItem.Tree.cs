using System.Threading;

namespace ComponentPro.IO
{
    public partial class ProgressFileItem
    {
        /// <summary>Transferrer.RootLevel (-2) marks the root placeholder, whose _length the file list builder sets to -2.</summary>
        internal long Level { get { return _length; } }

        /// <summary>The number of children processed so far.</summary>
        internal int CurrentChildrenCount;

        /// <summary>The number of children processed successfully.</summary>
        internal int SuccessChildrenCount;

        /// <summary>The number of children that were skipped.</summary>
        internal int skippedFileCount;

        /// <summary>The number of children the directory listing returned before filtering.</summary>
        internal int ExpectedChildrenCount;

        /// <summary>The number of children expected while the tree is still being built.</summary>
        internal int EstimatedChildrenCount;

        /// <summary>The number of children found by a listing made during the transfer.</summary>
        internal int TotalChildrenCount;

        /// <summary>The number of items of the file list that had been listed when this directory was expanded.</summary>
        internal int ListedFileCount;

        /// <summary>Guards the counters above between worker threads.</summary>
        internal readonly object tempLock = new object();

        /// <summary>Set once the children of this directory have been listed into the file list.</summary>
        internal readonly ManualResetEvent DirectoryStructureExpanded = new ManualResetEvent(false);
    }
}
