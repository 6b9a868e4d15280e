using System;
using System.ComponentModel;
using System.Threading;

namespace ComponentPro.IO
{
    public sealed partial class FileSystemTransferStatistics
    {
        /// <summary>
        /// When set, the percentage of a resumed file is measured over the bytes after its offset
        /// (see ProgressFileItem).
        /// </summary>
        internal bool IgnoreFileSize;

        /// <summary>
        /// Raises the Progress event of these statistics for an event the file systems have raised.
        /// </summary>
        internal void RaiseEvent(FileSystem fileSystem, FileSystemProgressEventArgs e)
        {
            EventHandler<FileSystemProgressEventArgs> handler = progress;
            if (handler != null)
                handler(fileSystem, e);
        }

        /// <summary>
        /// Raises the TransferConfirm event of these statistics after the file systems' handlers
        /// have answered, and counts an item that the answer skips.
        /// </summary>
        internal void UpdateActionStatistics(FileSystem fileSystem, TransferConfirmEventArgs e)
        {
            EventHandler<TransferConfirmEventArgs> handler = transferConfirm;
            if (handler != null)
                handler(fileSystem, e);
            if (e.NextAction == TransferConfirmNextActions.Skip && e.ProgressFileItem != null && e.ProgressFileItem.SourceFileInfo != null && e.ProgressFileItem.SourceFileInfo.IsFile)
                UpdateTotalBytesSkipped(e.ProgressFileItem.SourceFileInfo.Length - e.ProgressFileItem.BytesTransferred);
        }

        /// <summary>
        /// Counts an item that leaves the transfer without being copied, with the bytes it held.
        /// </summary>
        internal void UpdateBytesTransferInfo(ProgressFileItem item, long bytes)
        {
            if (item.SourceFileInfo != null && item.SourceFileInfo.IsDirectory)
                UpdateByDirectorySkip();
            else
                UpdateByFileSkip(bytes);
        }

        /// <summary>
        /// Makes sure the destination directory of a parent exists once, before its first child
        /// is written.
        /// </summary>
        internal void UpdateParentForCompletion(FileSystem fileSystem, ProgressFileItem parent, string directoryPath, AsyncOperation asyncOp)
        {
            EnsureDirectoryCreatedCounted(fileSystem, parent, directoryPath, asyncOp);
        }

        /// <summary>
        /// Takes the next item waiting in the file list; with none, waits a short while so that a
        /// worker thread polls instead of spinning, and returns null.
        /// </summary>
        internal ProgressFileItem PopOrWaitUntilItemAdded()
        {
            ProgressFileItem item = GetNextProgressItemToTransfer();
            if (item == null)
                Thread.Sleep(30);
            return item;
        }

        /// <summary>
        /// Applies a TransferConfirm answer given while the file list is built: the statistics'
        /// own handlers see it and a skip is counted.
        /// </summary>
        private void PerformTransferConfirmingAction(FileSystem fileSystem, TransferConfirmEventArgs e)
        {
            UpdateActionStatistics(fileSystem, e);
        }
    }

    public partial class ProgressFileList
    {
        /// <summary>Set once the whole file list of a transfer has been built.</summary>
        internal bool ItemsListed;

        internal ProgressFileItem GetNextProgressItemToTransfer()
        {
            return GetNonNullItem();
        }
    }

    public partial class MultiFileOperationOptions
    {
        /// <summary>
        /// When set, directories are listed only to expand them later during the transfer, so the
        /// file list is not built down into them at once.
        /// </summary>
        internal bool searchDirOnlyForExpansion;

        /// <summary>
        /// When set, a directory is transferred as one item instead of being created and filled
        /// child by child.
        /// </summary>
        internal bool TransferDirectoriesAsItems;
    }

    public abstract partial class FileSystem
    {
        /// <summary>
        /// Whether a directory met while listing takes part in a transfer: always, unless the
        /// search condition holds directory masks that it does not match.
        /// </summary>
        internal static bool CanTransferDirectory(SearchCondition searchCondition, FileInfoBase directory, string basePath, bool checkFileType)
        {
            if (searchCondition == null || (searchCondition.Flags & SearchConditionFlags.Directory) == 0)
                return true;
            return searchCondition.Matches(directory, basePath, checkFileType ? MatchOptions.CheckFileType | MatchOptions.MatchBasePath : MatchOptions.MatchBasePath) == MatchResult.Yes;
        }

        /// <summary>
        /// The flags of a directory listing made for a transfer: a recursive transfer must get
        /// the directories back even when the search condition does not match them.
        /// </summary>
        internal static ListDirFlags GetFetchingCondition(bool forTransfer, bool recursive, SearchCondition searchCondition)
        {
            return forTransfer && recursive ? ListDirFlags.AlwaysIncludeDirs : ListDirFlags.None;
        }

        /// <summary>
        /// Searches under a base path (used by SearchFileList, whose paths are relative to it).
        /// </summary>
        internal FileInfoCollection SearchImpl(string sourceDirectory, string baseDirectory, bool recursive, SearchConditionFileTypes searchFor,
            SearchCondition searchCondition, FileFoundDelegate fileFound, AsyncOperation asyncOp)
        {
            FileInfoCollection items = CreateItemCollection();
            SearchImplInterim(items, sourceDirectory, baseDirectory, recursive, searchFor, searchCondition, fileFound, asyncOp);
            return items;
        }
    }
}
