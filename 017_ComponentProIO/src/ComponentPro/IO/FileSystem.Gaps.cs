using System;
using System.Collections;
using System.ComponentModel;

namespace ComponentPro.IO
{
    public abstract partial class FileSystem
    {
        // The values behind ServerTimeZoneOffset, RestoreFileProperties and TraceSource.
        private TimeSpan serverTimeZoneOffset;
        private bool restoreFileProperties;
        private object traceSource;

        /// <summary>
        /// Returns true once the component has been disposed.
        /// </summary>
        internal bool IsDisposed
        {
            get { return _disposed; }
        }

        protected override void Dispose(bool disposing)
        {
            _disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// True for file systems that must change into the parent directory of an item and then
        /// work on its bare name (see SinglePathOperation.Execute). Local file systems work on
        /// full paths.
        /// </summary>
        internal virtual bool WorksInParentDirectory
        {
            get { return false; }
        }

        /// <summary>
        /// Raises the Progress event that opens a multi-file operation (transfer, search,
        /// directory size, quick synchronization).
        /// </summary>
        internal void RaiseMultiFileOperationStartedEvent(TransferOperationType operationType, FileSystemTransferStatistics statistics, AsyncOperation asyncOp)
        {
            if (statistics.Started == DateTime.MinValue)
                statistics.Started = DateTime.Now;
            OnProgress(new FileSystemProgressEventArgs(asyncOp, TransferState.BuildingDirectoryStructure, statistics));
        }

        /// <summary>
        /// Raises the Progress event that closes a multi-file operation.
        /// </summary>
        internal void RaiseMultiFileOperationEndedEvent(TransferOperationType operationType, FileSystemTransferStatistics statistics, AsyncOperation asyncOp)
        {
            statistics.Ended = DateTime.Now;
            OnProgress(new FileSystemProgressEventArgs(asyncOp, TransferState.MultiFileOperationCompleted, statistics));
        }

        /// <summary>
        /// Asks the TransferConfirm handlers what to do with a listed item whose name holds
        /// characters this file system does not accept; Cancel ends the operation.
        /// </summary>
        internal void RaiseInvalidNameEvent(FileInfoBase item)
        {
            if (InvalidFileNameChars == null || item.Name.IndexOfAny(InvalidFileNameChars) == -1)
                return;
            string message = string.Format(item.IsFile ? "File name '{0}' contains one or more invalid characters." : "Directory name '{0}' contains one or more invalid characters.", item.Name);
            TransferConfirmEventArgs e = new TransferConfirmEventArgs(null, message, null, this, item, null, null,
                TransferConfirmNextActions.Skip, TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, null, TransferConfirmReason.InvalidFileName);
            OnTransferConfirm(e);
            if (e.NextAction == TransferConfirmNextActions.Cancel)
                throw new FileSystemOperationCanceledException(message, item);
        }

        /// <summary>
        /// Applies the path changes a Progress handler made to an item (2: source, 4: destination):
        /// a redirected source is read again so that its length and times are those of the new file.
        /// </summary>
        private static void ApplyProgressPathChanges(int changes, ProgressFileItem item)
        {
            if ((changes & 2) != 0 && item.SourceFileInfo != null && item.SourceFileInfo.FileSystem != null)
            {
                FileInfoBase info = item.SourceFileInfo.FileSystem.GetItemInfoSync(item.SourceFileInfo.FullName, GetItemInfoParts.All, null);
                if (info != null)
                    item.SourceFileInfo = info;
            }
        }

        /// <summary>
        /// The message of the TransferConfirm event raised when copying a file fails.
        /// </summary>
        private static string GetCopyFailedMessage(ProgressFileItem item)
        {
            return string.Format("Unable to copy file '{0}' to '{1}'.",
                item.SourceFileInfo != null ? item.SourceFileInfo.FullName : null,
                item.DestinationFileInfo != null ? item.DestinationFileInfo.FullName : null);
        }

        /// <summary>
        /// A transfer needs two file systems that do not share one connection object.
        /// </summary>
        private static void CheckConflictingParameters(FileSystem sourceFileSystem, FileSystem destinationFileSystem)
        {
            if (sourceFileSystem == destinationFileSystem && (sourceFileSystem.FileSystemFeatures & FileSystemFeatures.SameSystemFileCopy) == 0)
                throw new FileSystemNotSupportedException(FileSystemFeatures.SameSystemFileCopy.ToString());
        }

        /// <summary>
        /// Deletes the files (and, with deleteEmptyDirectory, the directories) under a base
        /// directory or in a list: the items are listed as a transfer with no destination, then
        /// deleted children first, each through the item operation executor so that the Progress
        /// and TransferConfirm events apply.
        /// </summary>
        internal virtual FileSystemTransferStatistics DeleteInternal(string baseDirectoryPath, bool includeBaseDirectory, IEnumerable filesToDelete,
            bool deleteEmptyDirectory, MultiFileOperationOptions options, int threads, bool waitForThreads, AsyncOperation asyncOp)
        {
            FileSystemTransferStatistics statistics = new FileSystemTransferStatistics(true);
            statistics.Options = options;
            statistics.GlobalTransferInfo = new Transferrer.Context(this);
            statistics.GlobalTransferInfo.TransferStatistics = statistics;
            statistics.GlobalTransferInfo.SourceFileSystem = this;
            statistics.GlobalTransferInfo.SourcePath = baseDirectoryPath;
            statistics.GlobalTransferInfo.AsyncOperation = asyncOp;
            RaiseMultiFileOperationStartedEvent(TransferOperationType.TransferFiles, statistics, asyncOp);
            try
            {
                if (statistics.BuildDirectoryStructure(this, null, baseDirectoryPath, filesToDelete, null, false, asyncOp))
                    return statistics;
                // Files first, then the directories deepest first, so each directory is empty
                // when its turn comes.
                System.Collections.Generic.List<ProgressFileItem> directories = new System.Collections.Generic.List<ProgressFileItem>();
                foreach (ProgressFileItem item in statistics.FileList)
                {
                    if (item == null || item.SourceFileInfo == null)
                        continue;
                    if (IsCanceling(asyncOp))
                        throw new FileSystemOperationCanceledException("The operation was canceled.", item);
                    if (item.SourceFileInfo.IsDirectory)
                    {
                        directories.Add(item);
                        continue;
                    }
                    statistics.TotalFiles++;
                    statistics.TotalBytes += item.SourceFileInfo.Length;
                    if (ExecCommand(new DeleteFileOperation(item.SourceFileInfo.FullName, true, asyncOp, this, item)))
                        statistics.FilesProcessed++;
                    else
                        statistics.FilesSkipped++;
                }
                directories.Sort(delegate(ProgressFileItem x, ProgressFileItem y) { return y.SourceFileInfo.FullName.Length.CompareTo(x.SourceFileInfo.FullName.Length); });
                foreach (ProgressFileItem item in directories)
                {
                    if (options.Recursive && !options.BuildDirectoryTree)
                    {
                        // Without a prebuilt tree the directory's contents were not listed:
                        // it is emptied (and removed) by a delete of its own.
                        FileSystemTransferStatistics inner = DeleteInternal(item.SourceFileInfo.FullName, deleteEmptyDirectory, null, deleteEmptyDirectory, options, threads, waitForThreads, asyncOp);
                        statistics.TotalFiles += inner.TotalFiles;
                        statistics.FilesProcessed += inner.FilesProcessed;
                        statistics.FilesSkipped += inner.FilesSkipped;
                        statistics.TotalBytes += inner.TotalBytes;
                        statistics.TotalDirectories += inner.TotalDirectories;
                        statistics.DirectoriesProcessed += inner.DirectoriesProcessed;
                        statistics.DirectoriesSkipped += inner.DirectoriesSkipped;
                        continue;
                    }
                    statistics.TotalDirectories++;
                    if (deleteEmptyDirectory && ExecCommand(new DeleteEmptyDirectoryOperation(item.SourceFileInfo.FullName, true, asyncOp, this, item, false)))
                        statistics.DirectoriesProcessed++;
                    else
                        statistics.DirectoriesSkipped++;
                }
                // With a mask or a condition only the matching items go: the base directory stays.
                if (includeBaseDirectory && !string.IsNullOrEmpty(baseDirectoryPath) && filesToDelete == null && options.SearchCondition == null)
                {
                    statistics.TotalDirectories++;
                    DeleteDirectorySync(baseDirectoryPath, null, asyncOp);
                    statistics.DirectoriesProcessed++;
                }
                return statistics;
            }
            finally
            {
                RaiseMultiFileOperationEndedEvent(TransferOperationType.TransferFiles, statistics, asyncOp);
            }
        }
    }
}
