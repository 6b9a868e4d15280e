/*
 * Moves or copies files and directories from one file system to another, on one thread or on many
 * worker threads. StartTransfer creates the workers, and each one runs ProcessItemsInVirtualQueue.
 * That loop takes items from the shared statistics file list and passes each to TransferFile.
 * TransferFile points the item at per-thread file system clones, makes sure the parent directories
 * exist, and decides what to do with an existing destination file. It then copies, moves or
 * renames the item, and sends failures through a Retry/Skip/Cancel confirm event. Directory items
 * go to ProcessDirectory, which lists their children and queues them. Every worker shares one
 * CommonInfo (options, statistics, thread list) and coordinates through thread states that Stop,
 * Wait, Clear and Reset change from outside.
 */
using System;
using ComponentPro.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;

namespace ComponentPro.IO
{
    /// <summary>
    /// Subclasses decide how a worker waits while the user has paused, and how a file system is
    /// cloned so that each thread has its own connection.
    /// </summary>
    public abstract class Transferrer: IDisposable
    {
        /// <summary>
        /// Marker compared with ProgressFileItem.TotalSize. Items carrying it are left out of
        /// directory counting and parent updates. TransferParentHierarchyIfNeeded treats a parent
        /// carrying it as the place where the destination root directory is created.
        /// </summary>
        private const long UnknownSize = -2L;
        /// <summary>
        /// Tri-state passed to DoFileTransfer. Unknown means DoFileTransfer must work out for
        /// itself whether the destination exists before deciding to overwrite.
        /// </summary>
        private const int DestinationExistenceUnknown = -1;
        private const int DestinationDoesNotExist = 0;
        private const int DestinationExists = 1;

        /// <summary>
        /// Offset added to the thread list count to form each new thread's Index. For example, with
        /// an offset of 10 and 3 threads already listed, the next thread gets index 13.
        /// </summary>
        internal int _threadIdStart;

        /// <summary>
        /// Set once in the constructor. It controls whether adding a file wakes an idle thread, and
        /// whether TransferFile holds a directory item's StateChangeLock during each attempt.
        /// </summary>
        private bool _multiThreads;
        // Local threads can be changed during the transfer.
        internal int _localThreadCount;
        /// <summary>
        /// The state shared by every worker thread of this transferrer: options, statistics, paths
        /// and the thread list.
        /// </summary>
        internal CommonInfo _commonInfo;

        /// <summary>
        /// Trace source for every message this class writes, unless an overload is given another
        /// source.
        /// </summary>
        internal ITraceSource _owner;

        #region Methods for transferring
        /// <summary>
        /// Called at the start of each non-flattened transfer attempt, after the thread has taken
        /// the item and before clones are set up.
        /// </summary>
        internal abstract void WaitIfPausedByUser(ProgressFileItem me, TransferThreadInfo threadInfo);
        /// <summary>
        /// Called twice per TransferFile call when createClones is true: with src true for the
        /// source side, and with src false for the destination side. The results become
        /// threadInfo.SrcClone and DstClone.
        /// </summary>
        internal abstract FileSystem CreateCloneFileSystem(FileSystem currFs, TransferThreadInfo threadInfo, bool src);
        #endregion

        /// <summary>
        /// Builds the shared CommonInfo and a fresh statistics object that points back at it. The
        /// threads themselves are only created later, by StartTransfer.
        /// </summary>
        protected Transferrer(ITraceSource owner, int threadIdStart, bool multiThreads)
        {
            _owner = owner;
            _threadIdStart = threadIdStart;

            _commonInfo = new CommonInfo(owner);
            _commonInfo.TransferStatistics = new FileSystemTransferStatistics();
            // The statistics object needs this back reference because CommonInfo.Options reads and
            // writes the options stored on the statistics.
            _commonInfo.TransferStatistics.GlobalTransferInfo = _commonInfo;

            // Idle threads only need waking when more than one thread can be waiting for work, so
            // the ItemAdded hook is attached only in multi-threaded mode.
            if (multiThreads)
                _commonInfo.TransferStatistics.FileList.ItemAdded += FileList_ItemAdded;

            _multiThreads = multiThreads;
        }

        /// <summary>
        /// Writes through the owner trace source, using the runtime type name of the concrete
        /// subclass as the category.
        /// </summary>
        internal void TraceOnThisThread(TraceEventType eventType, string message)
        {
            XTrace.WriteLine(_owner, eventType, GetType().Name, message);
        }

        /// <summary>
        /// Formats the message with string.Format first, so the message must be a valid composite
        /// format string for the given arguments.
        /// </summary>
        internal void TraceOnThisThread(TraceEventType eventType, string message, params object[] args)
        {
            TraceOnThisThread(eventType, string.Format(message, args));
        }

        /// <summary>
        /// Same as the first overload, but logs through the given source. The worker loop uses this
        /// to log through the thread's source clone.
        /// </summary>
        internal void TraceOnThisThread(ITraceSource source, TraceEventType eventType, string message)
        {
            XTrace.WriteLine(source, eventType, GetType().Name, message);
        }

        /// <summary>
        /// Raised from TransferFile: from its finally block for file items and for directory items
        /// that carry an error, and directly when an item's parent has failed or was skipped.
        /// </summary>
        public event EventHandler<TransferQueueItemProcessedEventArgs> ItemProcessed;

        /// <summary>
        /// Copies nothing and takes no lock: it checks the delegate and invokes it on the worker
        /// thread that finished the item.
        /// </summary>
        protected virtual void OnItemProcessed(TransferQueueItemProcessedEventArgs e)
        {
            if (ItemProcessed != null)
                ItemProcessed(this, e);
        }

        // Method to start processing using all threads
        internal virtual void StartTransfer(int count, bool started)
        {
            // Start all threads
            _localThreadCount += count;

            for (int i = 0; i < count; ++i)
            {
                // The thread body is ProcessItemsInVirtualQueue. It receives its own
                // TransferThreadInfo through Thread.Start, so each worker knows its state and
                // clones.
                TransferThreadInfo threadInfo = new TransferThreadInfo(ProcessItemsInVirtualQueue);
                // The index is computed before Add, so the first thread of a batch gets
                // _threadIdStart plus the number of threads already in the list.
                threadInfo.Index = _threadIdStart + _commonInfo.ThreadList.Count;
                _commonInfo.ThreadList.Add(threadInfo);

                // When started is false, the thread object is created but not started and is
                // marked Stopped. Dispose later skips threads that are still Unstarted.
                if (started)
                {
                    threadInfo.State = TransferThreadState.Processing;
                    threadInfo.Thread.Start(threadInfo);
                }
                else
                    threadInfo.State = TransferThreadState.Stopped;
            }
        }

        /// <summary>
        /// Puts every thread into Pausing rather than Stopping. Each worker notices it between
        /// items or at its state checks inside TransferFile, and moves to Paused.
        /// </summary>
        public virtual void Stop()
        {
            _commonInfo.ThreadList.ChangeState(TransferThreadState.Pausing);
        }

        /// <summary>
        /// The order matters. Workers are paused first, and then Wait(false) returns once none is
        /// still busy, with Paused counting as done. Only then are the statistics and file list
        /// cleared, so no worker is in the middle of an item while the list is emptied.
        /// </summary>
        public void Clear()
        {
            Stop();
            Wait(false);
            _commonInfo.TransferStatistics.Clear();
        }

        /// <summary>
        /// Blocks the caller by polling the thread list. With waitForCompletion set to true, Paused
        /// threads still count as busy, so the call returns only when every thread is Stopped or
        /// Idle.
        /// </summary>
        public virtual void Wait(bool waitForCompletion)
        {
            _commonInfo.ThreadList.WaitAll(waitForCompletion);
        }

        /// <summary>
        /// Replaces the statistics object while keeping the options. Options live on the
        /// statistics, so without saving and restoring them here the new statistics would start
        /// without the previous settings.
        /// </summary>
        public void Reset()
        {
            Stop();
            var options = _commonInfo.Options;
            _commonInfo.TransferStatistics = new FileSystemTransferStatistics();
            _commonInfo.TransferStatistics.GlobalTransferInfo = _commonInfo;
            _commonInfo.Options = options;
            // The ItemAdded handler was attached to the old file list, so it has to be attached
            // again to the new list for idle threads to be woken.
            if (_multiThreads)
                _commonInfo.TransferStatistics.FileList.ItemAdded += FileList_ItemAdded;
        }

        /// <summary>
        /// Reorders the pending file list in place. This only affects items that have not yet been
        /// dequeued.
        /// </summary>
        public void Sort(bool ascending)
        {
            _commonInfo.TransferStatistics.FileList.Sort(ascending);
        }

        public void Sort(IComparer<ProgressFileItem> comparer)
        {
            _commonInfo.TransferStatistics.FileList.Sort(comparer);
        }

        #region Thread Management
        /// <summary>
        /// Walks the list from the end and removes threads that are not Processing or whose OS
        /// thread has ended, aborting those still alive, until the count reaches threadsRemaining.
        /// Processing threads are never removed here, so the count can stay above the target.
        /// Example: with 5 threads and a target of 3, where index 4 is Processing and indexes 3 and
        /// 2 are Idle, indexes 3 and 2 are removed and the walk stops at 3 threads.
        /// </summary>
        internal void ReduceThreads(int threadsRemaining)
        {
            if (_commonInfo.ThreadList.Count > threadsRemaining)
            {
                for (int i = _commonInfo.ThreadList.Count - 1; i >= 0; --i)
                {
                    TransferThreadInfo threadInfo = _commonInfo.ThreadList[i];
                    if (threadInfo.State != TransferThreadState.Processing || !threadInfo.Thread.IsAlive)
                    {
                        if (threadInfo.Thread.IsAlive)
                            threadInfo.Thread.Abort();
                        _commonInfo.ThreadList.RemoveAt(i);
                        if (_commonInfo.ThreadList.Count == threadsRemaining)
                            break;
                    }
                }
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Does not join the threads. It marks every started thread Stopping and cancels its
        /// clones, so that an operation blocked on a clone can return and the worker loop can see
        /// Stopping and exit.
        /// </summary>
        public virtual void Dispose()
        {
            TraceOnThisThread(TraceEventType.Verbose, "Disposing Transferrer");

            for (int i = 0; i < _commonInfo.ThreadList.Count; ++i)
            {
                TransferThreadInfo threadInfo = _commonInfo.ThreadList[i];

                if (threadInfo.Thread.ThreadState != ThreadState.Unstarted)
                {
                    threadInfo.State = TransferThreadState.Stopping;

                    FileSystem dstClone = threadInfo.DstClone;
                    // SrcClone and DstClone are assigned together in TransferFile, so a non-null
                    // DstClone is taken to mean SrcClone is set as well.
                    if (dstClone != null)
                    {
                        dstClone.Cancel();
                        threadInfo.SrcClone.Cancel();
                    }
                    TraceOnThisThread(TraceEventType.Verbose, $"Waking up thread {threadInfo.Index} on disposal");
                }
            }
        }
        #endregion

        #region File queue manipulation
        /// <summary>
        /// Each added item switches at most one thread from Idle to Processing: the first Idle
        /// thread in list order. The remaining idle threads stay as they are until further items
        /// are added.
        /// </summary>
        internal void FileList_ItemAdded(ProgressFileItem item)
        {
            for (int i = 0; i < _commonInfo.ThreadList.Count; ++i)
            {
                TransferThreadInfo info = _commonInfo.ThreadList[i];
                if (info.State == TransferThreadState.Idle)
                {
                    info.State = TransferThreadState.Processing;
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Forwards to the statistics. Callers pass 0 or the item's previous length when an item
        /// will not be transferred, so the totals can be adjusted.
        /// </summary>
        void CorrectTransferredBytes(ProgressFileItem me, long transferredBytes)
        {
            _commonInfo.TransferStatistics.CorrectTransferredBytes(me, transferredBytes);
        }

        /// <summary>
        /// Creates the destination directory for a directory item at most once: the lock on the
        /// item plus the DirectoryCreated check stop a second thread from creating it again.
        /// oldState is re-read from the item under the lock. The method returns false only when the
        /// CreateDirectory operation reports failure. Flattening creates nothing and only marks the
        /// item DirectoryCreated, unless it was DirectoryDeleted.
        /// </summary>
        bool TransferDirectoryItemSelf(ProgressFileItem me, TransferThreadInfo threadInfo, TransferState oldState)
        {
            var opt = (TransferOptions)_commonInfo.Options;

            // First check if it has every been created or handled
            lock (me)
            {
                if (me.State != TransferState.DirectoryCreated)
                {
                    oldState = me.State;
                    if (!opt.Flatten)
                    {
                        bool dirCreateResult = FileSystem.DoOperation(new TransferDestinationFileSystemOperation(null, false, _commonInfo.Async, threadInfo.DstClone, me, DestinationFileSystemOperationType.CreateDirectory));
                        if (!dirCreateResult)
                        {
                            return false; // transfer failed.
                        }
                    }
                    else if (me.State != TransferState.DirectoryDeleted)
                    {
                        me.State = TransferState.DirectoryCreated;
                    }

                    // The directory is counted as transferred only when it was not already moved,
                    // its size is known, and it either has no children or files are not being
                    // moved. When the item had been moved, its ItemMoved state is put back after
                    // the create step.
                    if (oldState != TransferState.ItemMoved)
                    {
                        if (!opt.MoveFiles || me.ChildrenCount == 0)
                            if (me.TotalSize != UnknownSize)
                                _commonInfo.TransferStatistics.TransferDirectory();
                    }
                    else
                        me.State = TransferState.ItemMoved;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns 1 or 0, with the same meaning as TransferFile. A directory that is already
        /// DirectoryCreated succeeds at once. A directory caught between listing and creation
        /// (CopyingDirectory or BuildingDirectoryStructure) only needs its own directory created.
        /// Otherwise a CopyingDirectory event is raised that can skip it, its children are listed
        /// and queued, and the destination directory is created according to the empty-directory
        /// and filtering options.
        /// </summary>
        private int ProcessDirectory(ProgressFileItem me, TransferThreadInfo threadInfo)
        {
            TransferState state = me.State;
            if (state == TransferState.DirectoryCreated)
                return 1;

            if (state == TransferState.CopyingDirectory || state == TransferState.BuildingDirectoryStructure)
                return TransferDirectoryItemSelf(me, threadInfo, state) ? 1 : 0;

            FileSystemProgressEventArgs ev = new FileSystemProgressEventArgs(_commonInfo.Async, TransferState.CopyingDirectory, me);
            FileSystemProgressEventArgs.RaiseEvent(ev);
            // A skip from the handler backs out the directory's bytes with 0, raises ItemSkipped,
            // and reports failure, so the children are never listed.
            if (ev.Skip)
            {
                CorrectTransferredBytes(me, 0);
                ev = new FileSystemProgressEventArgs(_commonInfo.Async, TransferState.ItemSkipped, me);
                FileSystemProgressEventArgs.RaiseEvent(ev);
                return 0;
            }

            // build structure
            FileInfoCollection files = null;
            // The source is listed only when the structure has not been built yet and item
            // existence is not being rechecked. Otherwise files stays null and the checks below
            // rely on ChildrenCount and HasFiles instead.
            if (state != TransferState.DirectoryStructureBuilt && !_commonInfo.RecheckItemExistence)
            {
                TraceOnThisThread(TraceEventType.Verbose, "Browsing dir {0} for files and dirs to transfer", me.SourceFileInfo.FullName);

                // building directory structure event
                ev = new FileSystemProgressEventArgs(_commonInfo.Async, TransferState.BuildingDirectoryStructure, me);
                FileSystemProgressEventArgs.RaiseEvent(ev);
                bool skipped = ev.Skip;
                if (!skipped)
                {
                    string pathForList = me.SourceFileInfo.OriginalPath;
                    // Retries the listing for as long as the error handler answers Retry. Throw
                    // wraps the error with the directory path, and Cancel skips the directory. Any
                    // other answer leaves files null and processing goes on without a listing.
                    for (; ; )
                    {
                        try
                        {
                            files = threadInfo.SrcClone.ListDirectorySync(pathForList, _commonInfo.Wildcards, _commonInfo.Options.SearchCondition,
                                ListDirFlags.NoSort | (_commonInfo.Options.Recursive ? ListDirFlags.Recursive : 0), _commonInfo.Async);
                            // Stores the unfiltered count, which DeleteIfEmpty later compares with
                            // ProcessedCount to decide whether the source directory has emptied.
                            me.ItemCount = files.UnfilteredCount;
                            break;
                        }
                        catch (Exception ex)
                        {
                            FileSystemErrorHandlingResult result = FileSystemTransferStatistics.ProcessError(_commonInfo.SourceFileSystem, _commonInfo.DestFileSystem,
                                me, me.SourceFileInfo.FullName, ex, _commonInfo.Async);
                            if (result == FileSystemErrorHandlingResult.Throw)
                                throw new FileSystemException(string.Format("Unable to retrieve directory hierarchy of '{0}'.", pathForList), ex,
                                    FileSystemExceptionStatus.DirectoryStructureRetrievalFailed, false, me);
                            if (result == FileSystemErrorHandlingResult.Cancel)
                            {
                                skipped = true;
                                break;
                            }
                            if (result != FileSystemErrorHandlingResult.Retry)
                                break;
                        }
                    }
                }

                if (skipped)
                {
                    CorrectTransferredBytes(me, 0);
                    ev = new FileSystemProgressEventArgs(_commonInfo.Async, TransferState.ItemSkipped, me);
                    FileSystemProgressEventArgs.RaiseEvent(ev);
                    return 0;
                }
            }

            // Recheck for empty directory. This must be after structure browsing and after raising DirectoryStructureBuilt state.
            var opt = (TransferOptions)_commonInfo.Options;
            // Goes on when missing directories are created, when filtering is off, or when there
            // are children or a listing and the listing is not empty. Example: with filtering on,
            // a listing that returned 0 items fails every part, so the directory is corrected with
            // 0 and reported as failed.
            if (opt.CreateMissingDirectories || !opt.IsFilteringEnabled || ((me.ChildrenCount != 0 || files != null) && (files == null || files.Count != 0)))
            {
                // Children are queued here. With filtering enabled, a false result from
                // EnqueueFiles on a non-empty listing stops the directory from being processed
                // further.
                if (files == null || files.Count <= 0 ||
                    _commonInfo.TransferStatistics.EnqueueFiles(_commonInfo.Async, threadInfo.SrcClone, threadInfo.DstClone, me, files, false) ||
                    !opt.IsFilteringEnabled)
                {
                    // With filtering enabled, the method reports success without calling
                    // TransferDirectoryItemSelf.
                    if (opt.IsFilteringEnabled)
                        return 1;

                    // The directory itself is created when it is known to hold files, when empty
                    // directories are not disabled, or when the listing found entries.
                    if ((me.ChildrenCount > 0 && files == null && me.HasFiles == OptionValue.Enable) ||
                        opt.CreateEmptyDirectories != OptionValue.Disable || (files != null && files.Count > 0))
                    {
                        // add children to queue or commit parents directories structure at the end
                        if (!TransferDirectoryItemSelf(me, threadInfo, state))
                            return 0; // me.State == TransferState.DirectoryCreationFailed

                        // With DeleteSource, an empty listing (or no listing and no children)
                        // deletes the source directory and notifies its parent. When only moving
                        // files, a directory with an item count of 0 is deleted with mayBeEmpty
                        // set, so it is not counted as a transferred directory.
                        if (opt.DeleteEmptyDirectories)
                        {
                            if (opt.DeleteSource)
                            {
                                if ((files != null && files.Count == 0) || (files == null && me.ChildrenCount == 0))
                                    DeleteIfEmpty(me, threadInfo.SrcClone, _commonInfo.Async, true, false, _commonInfo.TransferSourceDirectory);
                            }
                            else if (me.ItemCount == 0 && opt.MoveFiles)
                                DeleteIfEmpty(me, threadInfo.SrcClone, _commonInfo.Async, false, true, _commonInfo.TransferSourceDirectory);
                        }
                        return 1;
                    }
                }
            }
            // Every path that does not return 1 above ends here: the directory's bytes are backed
            // out with 0 and it counts as not transferred.
            CorrectTransferredBytes(me, 0);
            return 0;
        }

        /// <summary>
        /// Precondition: me.Parent is not null, because it is read before any null check. Callers
        /// only pass items that have a parent. Returns false when an ancestor failed, was skipped,
        /// or could not be created, and true once every ancestor up to a created or moved one
        /// exists at the destination.
        /// </summary>
        bool TransferParentHierarchyIfNeeded(ProgressFileItem me, TransferThreadInfo threadInfo)
        {
            if (me.Parent.State == TransferState.DirectoryCreated) return true;

            List<ProgressFileItem> items = new List<ProgressFileItem>();
            ProgressFileItem parent = me.Parent;
            // A parent with an unknown size stands for the transfer root. Only the destination
            // root directory is created for it, under a double-checked lock on StateChangeLock so
            // exactly one thread does it. The items list stays empty, so the loop below does
            // nothing.
            if (parent != null && parent.TotalSize == UnknownSize)
            {
                if (parent.State != TransferState.DirectoryCreated)
                {
                    lock (parent.StateChangeLock)
                    {
                        if (parent.State != TransferState.DirectoryCreated)
                        {
                            string destDirName = _commonInfo.DestinationDir;
                            FileSystem destFileSystem = me.DestinationFileInfo.FileSystem;
                            if (!_commonInfo.Flatten && destDirName.Length > 0)
                            {
                                // Skips creating "." and "..". Example: "a" has length 1 but is
                                // neither, so it is created, "." is skipped, and "..." has length
                                // 3, so it is created.
                                if (destDirName.Length > 2 || (destDirName != "." && destDirName != ".."))
                                {
                                    ProgressFileItem item = new ProgressFileItem();
                                    item.DestinationFileInfo = destFileSystem.CreateFileInfo(destDirName, true);
                                    item.Owner = _commonInfo.TransferStatistics.FileList;
                                    FileSystem.DoOperation(new TransferDestinationFileSystemOperation(destDirName, false, _commonInfo.Async,
                                        destFileSystem, item, DestinationFileSystemOperationType.CreateRootDirectory));
                                }
                            }
                            parent.State = TransferState.DirectoryCreated;
                        }
                    }
                }
            }
            else
            {
                // Collects the ancestors that are not yet created or moved, stopping with false at
                // any that failed or was skipped. Inserting at index 0 puts the top-most ancestor
                // first, so directories are created from the top down.
                while (parent != null)
                {
                    TransferState state = parent.State;
                    if (state == TransferState.DirectoryCreated || state == TransferState.ItemMoved)
                        break;

                    if (state == TransferState.DirectoryCreationFailed || state == TransferState.ItemSkipped)
                        return false;

                    items.Insert(0, parent);
                    parent = parent.Parent;
                }
            }

            for (int i = 0; i < items.Count; ++i)
            {
                parent = items[i];
                // A top-level ancestor whose structure is already built is created directly at
                // DestinationDir, and only when the source directory itself is being transferred.
                if (parent.Parent == null && i == 0 && parent.State == TransferState.DirectoryStructureBuilt)
                {
                    if (_commonInfo.TransferSourceDirectory)
                    {
                        parent.DestinationFileInfo = threadInfo.Destination.CreateFileInfo(_commonInfo.DestinationDir, false);
                        var r = FileSystem.DoOperation(new TransferDestinationFileSystemOperation(_commonInfo.DestinationDir, false, _commonInfo.Async,
                            threadInfo.DstClone, parent, DestinationFileSystemOperationType.CreateDirectory));
                        if (!r)
                            return false;
                    }
                }
                else if (TransferFile(parent, threadInfo, false, false) == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Takes the DeleteSource path: a copy operation on the source clone, followed by the
        /// statistics and parent updates. Returns false when that operation reports failure, and
        /// TransferFile then treats the destination as kept.
        /// </summary>
        private bool DoFileTransfer(ProgressFileItem me, int destExistStatus, TransferThreadInfo threadInfo)
        {
            bool overwrite;
            // When existence is unknown, overwrite is true only for Overwrite mode with an
            // existing destination, according to Refresh. A destination known to be absent gives
            // false, and one known to exist gives true.
            if (destExistStatus == DestinationExistenceUnknown)
            {
                FileOverwriteMode m = me.FileOverwriteMode.HasValue ? me.FileOverwriteMode.Value : ((TransferOptions)_commonInfo.Options).FileOverwriteMode;
                overwrite = (m == FileOverwriteMode.Overwrite) && me.DestinationFileInfo.Refresh();
            }
            else
                overwrite = destExistStatus == DestinationExists;

            if (!FileSystem.DoOperation(new TransferCopyFileOperation(me.SourceFileInfo.OriginalPath, me.DestinationFileInfo.FullName, overwrite, _commonInfo.Async,
                threadInfo.SrcClone, me)))
            {
                // file transfer failed.
                return false;
            }

            if (me.SourceFileInfo.IsDirectory)
            {
                _commonInfo.TransferStatistics.TransferDirectory();
            }
            else
            {
                _commonInfo.TransferStatistics.TransferFile(me.SourceFileInfo.Length);
            }

            // update parents
            if (me.Parent != null && me.Parent.TotalSize != UnknownSize)
            {
                lock (me.Parent)
                {
                    ++me.Parent.ProcessedCount;
                    if (((TransferOptions)_commonInfo.Options).DeleteEmptyDirectories)
                        DeleteIfEmpty(me.Parent, threadInfo.SrcClone, _commonInfo.Async, true, false, _commonInfo.TransferSourceDirectory);
                    else if (me.Parent.ProcessedCount == me.Parent.ChildrenCount)
                    {
                        for (ProgressFileItem tl = me.Parent; tl != null && tl.TotalSize != UnknownSize; tl = tl.Parent)
                            _commonInfo.TransferStatistics.TransferDirectory();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the source-side operation for an item that has just been copied while moving files.
        /// If it succeeds, the parent's processed count goes up under its lock and DeleteIfEmpty is
        /// tried on the parent with notifyParent false.
        /// </summary>
        private void MoveFileAndRaiseItemProcessed(ProgressFileItem me, TransferThreadInfo threadInfo)
        {
            if (FileSystem.DoOperation(new TransferSourceFileSystemOperation(me.SourceFileInfo.FullName, false, _commonInfo.Async, threadInfo.SrcClone, me)))
            {
                // update parents
                if (me.Parent != null)
                {
                    lock (me.Parent)
                    {
                        ++me.Parent.ProcessedCount;
                        DeleteIfEmpty(me.Parent, threadInfo.SrcClone, _commonInfo.Async, false, false, _commonInfo.TransferSourceDirectory);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches only the destination metadata that the overwrite mode compares: times for the
        /// time-based modes, length for size and resume, and everything otherwise. TransferFile
        /// treats a null result as a missing destination.
        /// </summary>
        internal static FileInfoBase GetExistingDestinationFileInfo(FileSystem dstFileSystem, FileSystem srcFileSystem, string dstPath, FileOverwriteMode overwriteMode, AsyncOperation async)
        {
            // What do we need for check - Time and Size will suffice, and also provide higher performance by avoiding checksum calculation
            GetItemInfoParts parts;
            switch (overwriteMode)
            {
                case FileOverwriteMode.OverwriteOlderFiles:
                case FileOverwriteMode.OverwriteNewerFiles:
                case FileOverwriteMode.OverwriteFilesWithDifferentLastModifiedTime:
                    parts = GetItemInfoParts.Time;
                    break;
                case FileOverwriteMode.OverwriteFilesWithDifferentSizes:
                case FileOverwriteMode.ResumeFileTransfer:
                    parts = GetItemInfoParts.Length;
                    break;
                default:
                    parts = GetItemInfoParts.All;
                    break;
            }

            return dstFileSystem.GetItemInfoSync(dstPath, parts, async);
        }

        /// <summary>
        /// Runs under a lock on the item. While the user keeps answering Retry, the source is
        /// refreshed and the confirm event is raised again. Returns true once the source exists.
        /// Skip backs out prevLength bytes and returns false. Any other answer, Cancel being the
        /// default, throws FileSystemItemNotFoundException.
        /// </summary>
        private bool SourceFileExists(TransferThreadInfo threadInfo, ProgressFileItem me, long prevLength)
        {
            // Make sure it has not been removed since we listed it.
            lock (me)
            {
                FileInfoBase fi;
                TransferConfirmNextActions nextAction;
                do
                {
                    fi = me.SourceFileInfo;
                    if (fi.RefreshSync(_commonInfo.Async))
                        return true;

                    // It has been removed meanwhile - ask what to do.
                    TransferConfirmReason r;
                    string message;
                    if (fi.IsFile)
                    {
                        r = TransferConfirmReason.FileNoLongerFound;
                        message = "File '{0}' not found.";
                    }
                    else
                    {
                        r = TransferConfirmReason.DirectoryNoLongerFound;
                        message = "Directory '{0}' not found.";
                    }

                    // The destination path is passed as a second format argument, but both message
                    // templates use only {0}.
                    message = string.Format(message, me.SourceFileInfo.FullName, me.DestinationFileInfo.FullName);
                    var suggestedActions = TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel;
                    TransferConfirmEventArgs ev = new TransferConfirmEventArgs(_commonInfo.Async, message, me, threadInfo.SrcClone ?? me.SourceFileInfo.FileSystem,
                        me.SourceFileInfo, threadInfo.DstClone ?? me.DestinationFileInfo.FileSystem, me.DestinationFileInfo,
                        TransferConfirmNextActions.Cancel, suggestedActions, null, r);

                    TransferConfirmEventArgs.RaiseEvent(ev);
                    nextAction = ev.NextAction;
                }
                while (nextAction == TransferConfirmNextActions.Retry); // refresh and compare again ... until success or cancel was chosen

                if (nextAction == TransferConfirmNextActions.Skip)
                {
                    CorrectTransferredBytes(me, prevLength);
                    TraceOnThisThread(TraceEventType.Error, "File or directory {0} has been removed while transferring.", me.SourceFileInfo.FullName);
                    return false;
                }

                // cancel
                throw new FileSystemItemNotFoundException(fi);
            }
        }

        /// <summary>
        /// Picks the first name from the pattern that does not already exist in the file's own file
        /// system and writes it into the FileInfo. The extension is split at the last dot and keeps
        /// the dot. Example: with the pattern "{name}_{num}{ext}", "report.txt" tries
        /// "report_1.txt", then "report_2.txt" if that exists, and so on. "a.tar.gz" splits into
        /// "a.tar" and ".gz".
        /// </summary>
        private void TransformFileName(FileInfoBase file)
        {
            var namePattern = ((TransferOptions)_commonInfo.Options).RenamingPattern ?? "{name}({num}).{ext}";
            FileSystem fileSystem = file.FileSystem;
            string parentDir;
            string name;
            FileSystemPath.SplitPath(file.FullName, fileSystem.DirectorySeparators, out parentDir, out name);
            string newName;
            int ext = name.LastIndexOf('.');
            string filename, fileExt;
            if (ext == -1)
            {
                filename = name;
                fileExt = null;
            }
            else
            {
                filename = name.Substring(0, ext);
                fileExt = name.Substring(ext);
            }
            int num = 1;
            string newFullName;
            do
            {
                newName = namePattern.Replace("{name}", filename).Replace("{ext}", fileExt).Replace("{num}", num.ToString());
                newFullName = file.FileSystem.CombinePath(parentDir, newName);
                num++;
            }
            while (fileSystem.FileExists(newFullName));

            file.UpdateFullName(newFullName);
        }

        // Returns 0 if the transfer failed, 1 on success and 2 if the item has to be transferred again after a pause.
        internal virtual int TransferFile(ProgressFileItem me, TransferThreadInfo threadInfo, bool createClones, bool resuming)
        {
            // Final states are answered without doing any work. Failed or skipped items give 0,
            // and directories already created or moved give 1.
            switch (me.State)
            {
                case TransferState.FileCopyFailed:
                case TransferState.DirectoryCreationFailed:
                case TransferState.ItemMoveFailed:
                case TransferState.ItemSkipped:
                    return 0; // Failed

                case TransferState.DirectoryCreated:
                case TransferState.ItemMoved:
                    return 1; // Success

                case TransferState.None:
                    // When existence is rechecked, a directory in state None first waits until its
                    // PickedEvent is signalled. Then Pausing gives 2 if RecheckItemExistence reads
                    // false at that point and 1 otherwise, and Stopping gives 0.
                    if (_commonInfo.RecheckItemExistence && me.SourceFileInfo.IsDirectory)
                    {
                        me.PickedEvent.WaitOne();
                        switch (threadInfo.State)
                        {
                            case TransferThreadState.Pausing:
                                if (!_commonInfo.RecheckItemExistence)
                                    return 2; // retry
                                return 1;
                            case TransferThreadState.Stopping:
                                return 0; // failure
                        }
                    }
                    break;
            }

            if (me.Parent != null)
            {
                var prvState = me.Parent.State;
                // An item whose parent failed or was skipped is not transferred. Its bytes are
                // backed out with 0, ItemProcessed is raised, and it fails without touching either
                // file system.
                if (prvState == TransferState.DirectoryCreationFailed || prvState == TransferState.ItemMoveFailed || prvState == TransferState.ItemSkipped)
                {
                    CorrectTransferredBytes(me, 0);
                    OnItemProcessed(new TransferQueueItemProcessedEventArgs(me));
                    return 0;
                }
            }

            // The item's own file systems are remembered so that the finally block can restore
            // them after the clones have been swapped in for the attempt.
            FileSystem currSrc = null;
            FileSystem currDst = null;
            // In multi-threaded mode, a directory item holds StateChangeLock for each whole
            // attempt. This keeps other threads out of
            // TransferParentHierarchyIfNeeded for it. It is released in finally, whose exit check
            // must match the enter check at the top of the loop.
            // Remembered so that finally can clear a destination FileInfo only when this call
            // created it, and only when the file list is not retained.
            bool hadDestFileInfoAtStart = me.DestinationFileInfo != null;

            // True when the item is going to be retried after a pause. It stops the finally block
            // from raising ItemProcessed for an item that is not finished yet.
            bool transferInProgress = false;
            // When true, the catch block skips its own Retry/Skip/Cancel prompt, because the
            // failing step already went through a confirm event or its own error handler.
            bool confirmationHandled = false;
            var opt = (TransferOptions)_commonInfo.Options;
            var ts = _commonInfo.TransferStatistics;
            // One pass per attempt. Only Retry in the catch block continues. Before the next pass,
            // the finally block runs, restoring file systems and releasing the directory lock that
            // the top of the loop takes again.
            for (; ; )
            {
                if (me.SourceFileInfo.IsDirectory && _multiThreads)
                    Monitor.Enter(me.StateChangeLock);
                TransferConfirmReason r = TransferConfirmReason.FileTransferFailed;
                try
                {
                    #region Transfer operations
                    if (!opt.Flatten)
                        WaitIfPausedByUser(me, threadInfo);
                    else
                    {
                        // Flattening drops the source sub-path. Example: DestinationDir "out" and
                        // the name "a.txt" combine to "out" + "a.txt", which is then placed under
                        // DestPath unless the combined path is already rooted.
                        string dest = _commonInfo.DestFileSystem.CombinePath(_commonInfo.DestinationDir, me.SourceFileInfo.Name);
                        string fullDstPath = _commonInfo.DestFileSystem.IsPathRooted(dest) ? dest : _commonInfo.DestFileSystem.CombinePath(_commonInfo.DestPath, dest);
                        FileInfoBase created = _commonInfo.DestFileSystem.CreateFileInfo(fullDstPath, dest, me.SourceFileInfo.IsFile);
                        me.DestinationFileInfo = created;
                    }
                    #endregion

                    #region File system clones initialization
                    currSrc = me.SourceFileInfo.FileSystem;
                    currDst = me.DestinationFileInfo.FileSystem;

                    // Clones are created per call only when createClones is set. The worker loop
                    // passes true, while TransferParentHierarchyIfNeeded passes false to reuse the
                    // clones already on the thread.
                    if (createClones)
                    {
                        threadInfo.SrcClone = CreateCloneFileSystem(currSrc, threadInfo, true);
                        threadInfo.DstClone = CreateCloneFileSystem(currDst, threadInfo, false);
                        threadInfo.ProcessedFile = me;
                    }

                    // During the attempt, the item's FileInfos point at this thread's clones, so
                    // every operation below runs on the thread's own connections.
                    me.SourceFileInfo.FileSystem = threadInfo.SrcClone;
                    me.DestinationFileInfo.FileSystem = threadInfo.DstClone;
                    #endregion

                    #region Recheck file existence if possible.
                    // The length seen before any refresh. It is what gets backed out of the
                    // statistics when the item ends up not transferred.
                    long prevLength = me.Length;
                    if (opt.RecheckItemExistence)
                    {
                        confirmationHandled = true;
                        if (!SourceFileExists(threadInfo, me, prevLength))
                            return 0;
                    }
                    #endregion

                    #region Ensure direct parent directory for the file will be created
                    if (!opt.Flatten)
                    {
                        // An item that asks for its parent directory gets it through the
                        // statistics helper. Other items with a parent build the missing ancestor
                        // chain, unless missing directories are created elsewhere or the item is a
                        // filtered directory.
                        if (me.CreateParentDirectory)
                        {
                            ts.EnsureDirectoryExistence(threadInfo.DstClone, me.Parent, me.DestinationFileInfo.DirectoryName, _commonInfo.Async);
                        }
                        else if (me.Parent != null && !opt.CreateMissingDirectories)
                        {
                            if (!me.SourceFileInfo.IsDirectory || !opt.IsFilteringEnabled)
                            {
                                if (!TransferParentHierarchyIfNeeded(me, threadInfo))
                                {
                                    CorrectTransferredBytes(me, prevLength);
                                    return 0;
                                }
                            }
                        }
                    }
                    #endregion

                    // A pause or stop requested while the item was being prepared is honoured
                    // before any data moves. Pausing marks the item as in progress so that no
                    // ItemProcessed is raised, and it is retried (2) unless existence is
                    // rechecked.
                    switch (threadInfo.State)
                    {
                        case TransferThreadState.Pausing:
                            // unset the transfer canceled state
                            transferInProgress = true;
                            return _commonInfo.RecheckItemExistence ? 1 : 2;
                        case TransferThreadState.Stopping:
                            return 0;
                    }

                    // Directories are handed to ProcessDirectory, except when missing directories
                    // are created without flattening. In that case they fall through to the
                    // existence checks and the copy path below.
                    if (me.SourceFileInfo.IsDirectory)
                    {
                        if (!opt.CreateMissingDirectories || opt.Flatten)
                        {
                            confirmationHandled = true;
                            // directory creation or directory structure building
                            return ProcessDirectory(me, threadInfo);
                        }
                    }

                    // Stays Cancel unless a mode or the user picks Overwrite or
                    // ResumeFileTransfer. Later on, only ResumeFileTransfer changes how the copy
                    // is done.
                    TransferConfirmNextActions confirmResult = TransferConfirmNextActions.Cancel;
                    int destExistStatus = DestinationExistenceUnknown;
                    bool destinationKept = false;
                    for (; ; )
                    {
                        // The item's own mode comes first, then the options. A resumed item that
                        // was Canceled is forced into ResumeFileTransfer so that the copy
                        // continues where it stopped.
                        var mm = !resuming || me.State != TransferState.Canceled ? me.FileOverwriteMode ?? opt.FileOverwriteMode : FileOverwriteMode.ResumeFileTransfer;
                        // Overwrite does not look at the destination, so destExistStatus stays
                        // Unknown.
                        if (mm == FileOverwriteMode.Overwrite)
                            break;

                        FileInfoBase dstFile = GetExistingDestinationFileInfo(threadInfo.DstClone, threadInfo.SrcClone, me.DestinationFileInfo.OriginalPath, mm, _commonInfo.Async);
                        if (dstFile == null)
                        {
                            destExistStatus = DestinationDoesNotExist;
                            break;
                        }

                        destExistStatus = DestinationExists;
                        // From here on, dstFile and me.DestinationFileInfo are the same object, so
                        // a rename of dstFile changes where the item is copied to.
                        me.DestinationFileInfo = dstFile;

                        switch (mm)
                        {
                            case FileOverwriteMode.Skip:
                                destinationKept = true;
                                break;

                            case FileOverwriteMode.OverwriteFilesWithDifferentSizes:
                                // Same length keeps the destination. Any difference in size sets
                                // Overwrite.
                                if (dstFile.Length == me.SourceFileInfo.Length)
                                    destinationKept = true;
                                else
                                    confirmResult = TransferConfirmNextActions.Overwrite;
                                break;

                            case FileOverwriteMode.OverwriteFilesWithDifferentChecksums:
                                if (dstFile.Length == me.SourceFileInfo.Length)
                                {
                                    // Set before comparing, so that if CompareChecksums throws,
                                    // the catch block reports a checksum failure instead of a copy
                                    // failure.
                                    r = TransferConfirmReason.ChecksumCalculationFailed;
                                    if (CompareChecksums(dstFile, me.SourceFileInfo))
                                    {
                                        destinationKept = true;
                                        break;
                                    }
                                }
                                confirmResult = TransferConfirmNextActions.Overwrite;
                                break;

                            case FileOverwriteMode.OverwriteOlderFiles:
                                // With TimeResolution applied, a destination that is as new as or
                                // newer than the source is kept. Only an older destination is
                                // overwritten.
                                if (FileInfoComparer.CompareTime(dstFile.LastWriteTime, me.SourceFileInfo.LastWriteTime, opt.TimeResolution) >= 0)
                                    destinationKept = true;
                                else
                                    confirmResult = TransferConfirmNextActions.Overwrite;
                                break;

                            case FileOverwriteMode.OverwriteNewerFiles:
                                if (FileInfoComparer.CompareTime(dstFile.LastWriteTime, me.SourceFileInfo.LastWriteTime, opt.TimeResolution) <= 0)
                                    destinationKept = true;
                                else
                                    confirmResult = TransferConfirmNextActions.Overwrite;
                                break;

                            case FileOverwriteMode.OverwriteFilesWithDifferentLastModifiedTime:
                                if (FileInfoComparer.CompareTime(dstFile.LastWriteTime, me.SourceFileInfo.LastWriteTime, opt.TimeResolution) == 0)
                                    destinationKept = true;
                                else
                                    confirmResult = TransferConfirmNextActions.Overwrite;
                                break;

                            case FileOverwriteMode.ResumeFileTransfer:
                                // check if we can resume transfer
                                if (me.SourceFileInfo.Length > dstFile.Length)
                                    confirmResult = TransferConfirmNextActions.ResumeFileTransfer;
                                else if (me.SourceFileInfo.Length == dstFile.Length)
                                    destinationKept = true;
                                break;

                            case FileOverwriteMode.CustomCompare:
                                if (opt.Comparer == null)
                                    throw new ArgumentException("CustomCompare mode selected but the custom Comparer is null.");
                                // The comparer receives the source and a one-element array holding
                                // the destination. A result of 0 for that element keeps the
                                // destination.
                                if ((int)opt.Comparer.Compare(me.SourceFileInfo, new FileInfoBase[] { dstFile })[0] == 0)
                                    destinationKept = true;
                                break;

                            case FileOverwriteMode.Confirm:
                                string message = string.Format("File '{0}' already exists.", dstFile.FullName);
                                var suggestedActions = TransferConfirmNextActions.Overwrite | TransferConfirmNextActions.Rename |
                                    TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel;
                                // Size, time and checksum choices are offered only for files.
                                // Checksum is offered only when both file systems share an
                                // algorithm, and resume only when the source is longer and both
                                // sides support resumed copies.
                                if (me.SourceFileInfo.IsFile)
                                {
                                    suggestedActions |= TransferConfirmNextActions.OverwriteFilesWithDifferentSizes |
                                        TransferConfirmNextActions.OverwriteOlderFiles;
                                    if (FileSystem.GetCommonChecksumAlgorithms(me.SourceFileInfo.FileSystem, me.DestinationFileInfo.FileSystem) != null)
                                        suggestedActions |= TransferConfirmNextActions.OverwriteFilesWithDifferentChecksums;
                                    if (me.SourceFileInfo.Length > dstFile.Length && (threadInfo.DstClone.FileSystemFeatures & FileSystemFeatures.ResumeCopyFrom) != 0 &&
                                        (threadInfo.SrcClone.FileSystemFeatures & FileSystemFeatures.ResumeCopyTo) != 0)
                                    {
                                        suggestedActions |= TransferConfirmNextActions.ResumeFileTransfer;
                                    }
                                }

                                TransferConfirmEventArgs ev = new TransferConfirmEventArgs(_commonInfo.Async, message, me,
                                    threadInfo.SrcClone, me.SourceFileInfo,
                                    threadInfo.DstClone, dstFile,
                                    TransferConfirmNextActions.Cancel, suggestedActions, null, TransferConfirmReason.FileAlreadyExists);

                                TransferConfirmEventArgs.RaiseEvent(ev);

                                confirmResult = ev.NextAction;
                                // Retry goes round the inner loop again, which fetches the
                                // destination information again before asking.
                                if (ev.NextAction == TransferConfirmNextActions.Retry)
                                    continue;

                                confirmationHandled = true;
                                if (ev.NextAction == TransferConfirmNextActions.Rename)
                                {
                                    // A Rename without a new name falls back to the renaming
                                    // pattern. When neither is set, FileSystemException is thrown.
                                    if (ev.NewName == null)
                                    {
                                        if (opt.RenamingPattern != null)
                                        {
                                            TransformFileName(dstFile);
                                            continue;
                                        }
                                        else
                                            throw new FileSystemException("Neither new name for the file nor renaming pattern is set.", null,
                                                FileSystemExceptionStatus.FileAlreadyExists);
                                    }
                                    // The new name is placed in the current destination directory.
                                    // The loop then checks that name again, so a name that also
                                    // exists prompts again.
                                    me.DestinationFileInfo.UpdateFullName(threadInfo.DstClone.CombinePath(me.DestinationFileInfo.DirectoryName, ev.NewName));
                                    continue;
                                }
                                else if (ev.NextAction == TransferConfirmNextActions.Cancel)
                                {
                                    // The item is marked Canceled before throwing.
                                    // confirmationHandled is already true, so the catch block does
                                    // not prompt a second time.
                                    me.State = TransferState.Canceled;
                                    throw new FileSystemItemAlreadyExistsException(dstFile);
                                }
                                else if (ev.NextAction == TransferConfirmNextActions.Overwrite || ev.NextAction == TransferConfirmNextActions.ResumeFileTransfer)
                                {
                                    break;
                                }
                                else if ((ev.NextAction & TransferConfirmNextActions.OverwriteFilesWithDifferentSizes) != 0)
                                {
                                    destinationKept = dstFile.Length == me.SourceFileInfo.Length;
                                }
                                else if ((ev.NextAction & TransferConfirmNextActions.OverwriteOlderFiles) != 0)
                                {
                                    // Keep user's choice.
                                    destinationKept = dstFile.LastWriteTime >= me.SourceFileInfo.LastWriteTime;
                                }
                                else if ((ev.NextAction & TransferConfirmNextActions.OverwriteFilesWithDifferentChecksums) != 0)
                                {
                                    destinationKept = dstFile.Length == me.SourceFileInfo.Length && CompareChecksums(dstFile, me.SourceFileInfo);
                                }
                                else
                                    destinationKept = true;
                                break;

                            // Picks a free name and loops. The next lookup of that name normally
                            // finds nothing, which ends the loop with the destination marked as
                            // absent.
                            case FileOverwriteMode.Rename:
                                TransformFileName(dstFile);
                                continue;
                        }
                        break;
                    }

                    // A destination that is not kept is copied over, or resumed. With DeleteSource
                    // it goes through DoFileTransfer instead.
                    if (!destinationKept)
                    {
                        // Overwriting confirmation
                        if (!opt.DeleteSource)
                        {
                            // Resuming needs an existing destination. Both offsets are set to the
                            // destination length. Example: a 1000-byte source and a 400-byte
                            // destination give offsets of 400, 400 bytes are counted as skipped,
                            // and the remaining 600 are copied.
                            if (confirmResult == TransferConfirmNextActions.ResumeFileTransfer)
                            {
                                if (destExistStatus == DestinationExistenceUnknown)
                                    destExistStatus = me.DestinationFileInfo.RefreshSync(_commonInfo.Async) ? DestinationExists : DestinationDoesNotExist;

                                if (destExistStatus == DestinationDoesNotExist)
                                    throw new FileSystemItemNotFoundException(me.DestinationFileInfo);

                                me.DestinationOffset = me.SourceOffset = me.DestinationFileInfo.Length;
                                // On a resumed attempt these bytes were already counted as
                                // skipped, so they are added only the first time.
                                if (!resuming)
                                    _commonInfo.TransferStatistics.TotalBytesSkipped += me.DestinationOffset;
                            }

                            confirmationHandled = true;
                            long copied = FileSystem.CopyToSync(me, _commonInfo.Async);
                            confirmationHandled = false;
                            // A negative result means the copy did not happen. The skipped bytes
                            // added for the resume are taken back, and the item is treated as
                            // kept, so prevLength is backed out below.
                            if (copied < 0)
                            {
                                if (confirmResult == TransferConfirmNextActions.ResumeFileTransfer && !resuming)
                                    _commonInfo.TransferStatistics.TotalBytesSkipped -= me.DestinationOffset;
                                destinationKept = true;
                            }
                            else
                            {
                                _commonInfo.TransferStatistics.TransferFile();

                                // With MoveFiles, a successful copy is followed by the source-side
                                // operation and the parent's empty-directory check.
                                if (opt.MoveFiles)
                                {
                                    confirmationHandled = true;
                                    MoveFileAndRaiseItemProcessed(me, threadInfo);
                                    confirmationHandled = false;
                                }
                            }
                        }
                        else
                        {
                            confirmationHandled = true;
                            bool moved = DoFileTransfer(me, destExistStatus, threadInfo);
                            confirmationHandled = false;

                            if (!moved)
                                destinationKept = true;
                        }

                        if (!destinationKept)
                            return 1;
                    }

                    // Destination file exists, let's see what we should do.
                    CorrectTransferredBytes(me, prevLength);
                    return 1;
                }
                catch (Exception ex)
                {
                    // The error stays on the item. The finally block uses it to raise
                    // ItemProcessed for a directory that failed.
                    me.Error = ex;

                    FileSystemOperationCanceledException cancelEx = ex as FileSystemOperationCanceledException;
                    // r picks the checksum message. Otherwise DeleteSource picks the rename
                    // wording. The destination name may be null, for example when flattening
                    // failed before it was set.
                    string message = string.Format(r == TransferConfirmReason.ChecksumCalculationFailed ? "Cannot calculate checksums for '{0}' and '{1}' file." :
                        opt.DeleteSource ? "Failed to rename file '{0}' to '{1}'." : "Failed to copy file '{0}' to '{1}'.",
                        me.SourceFileInfo.FullName, me.DestinationFileInfo?.FullName);

                    FileSystemException lastFsEx = ex as FileSystemException;
                    // An exception that already names both items is kept as it is. Any other is
                    // wrapped as TransferFailed with this item attached.
                    if (lastFsEx == null || lastFsEx.SourceItem == null || lastFsEx.DestinationItem == null)
                        lastFsEx = new FileSystemException(message, ex, FileSystemExceptionStatus.TransferFailed, false, me);

                    _commonInfo.TransferStatistics.LastException = lastFsEx;

                    // Only prompts for errors that no earlier step handled and that are not
                    // cancellations. Skip backs out the whole item length and still reports
                    // success, so the run goes on.
                    if (!confirmationHandled && cancelEx == null)
                    {
                        var suggestedActions = TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel;
                        TransferConfirmEventArgs ev = new TransferConfirmEventArgs(_commonInfo.Async, message, me,
                            threadInfo.SrcClone ?? me.SourceFileInfo.FileSystem, me.SourceFileInfo,
                            threadInfo.DstClone ?? me.DestinationFileInfo.FileSystem, me.DestinationFileInfo,
                            TransferConfirmNextActions.Cancel, suggestedActions, ex, r);

                        TransferConfirmEventArgs.RaiseEvent(ev);
                        switch (ev.NextAction)
                        {
                            case TransferConfirmNextActions.Skip:
                                _commonInfo.TransferStatistics.CorrectTransferredBytes(me, me.Length);
                                return 1; // continue processing but count this file as processed
                            case TransferConfirmNextActions.Retry:
                                continue; // try again
                            case TransferConfirmNextActions.Cancel:
                                if (!_commonInfo.IgnoreErrors)
                                    throw lastFsEx;
                                // When IgnoreErrors is set and the user chose Cancel, handling
                                // carries on below, which marks the item failed and goes on.
                                break;
                        }
                    }

                    // When no worker threads have been counted, the error goes straight to the
                    // caller: a cancellation as itself, and anything else as the wrapped
                    // exception.
                    if (_localThreadCount == 0)
                    {
                        if (cancelEx != null)
                            throw cancelEx;

                        throw lastFsEx;
                    }

                    // A cancellation caused by a pause leaves the item to be retried (2) once the
                    // thread resumes, unless the file was already copied or existence is being
                    // rechecked.
                    if (cancelEx != null)
                    {
                        if (threadInfo.State == TransferThreadState.Pausing || threadInfo.State == TransferThreadState.Paused)
                        {
                            // keep the transfer canceled state for processed items
                            if (me.State != TransferState.FileCopied && !_commonInfo.RecheckItemExistence)
                            {
                                transferInProgress = true;
                                return 2; // canceled, retry
                            }
                        }
                    }

                    // The error is recorded on the thread for ThrowIfAnyThreadFailed.
                    if (!_commonInfo.IgnoreErrors)
                    {
                        TraceOnThisThread(TraceEventType.Verbose, "Thread " + threadInfo.Index + " has error: " + ex);
                        threadInfo.Exceptions.Add(lastFsEx);

                        // With IgnoreErrors not set, the first error stops this worker, and the error
                        // is kept for ThrowIfAnyThreadFailed.
                        threadInfo.State = TransferThreadState.Stopping;
                        return 0; // stop processing immediately and use LastException as indication that an error happened.
                    }

                    // With IgnoreErrors, an ordinary error marks the item failed (unless it was
                    // already copied) and is recorded. A cancellation that reaches this point
                    // leaves the catch block, and the method ends with 1 after the loop.
                    if (cancelEx == null)
                    {
                        TraceOnThisThread(TraceEventType.Verbose, "Error: " + ex);
                        if (me.State != TransferState.FileCopied)
                            me.State = TransferState.FileCopyFailed;

                        threadInfo.Exceptions.Add(lastFsEx);
                        return 0; // Failed
                    }
                }
                finally
                {
                    // Restores the file systems saved at the start, so the item no longer refers
                    // to this thread's clones. The destination may be null if flattening or the
                    // error happened before it was set.
                    me.SourceFileInfo.FileSystem = currSrc;
                    if (me.DestinationFileInfo != null)
                        me.DestinationFileInfo.FileSystem = currDst;

                    if (!transferInProgress)
                    {
                        // Files always raise ItemProcessed here, and directories only when they
                        // failed, unless the item is waiting to be retried after a pause.
                        if (!me.SourceFileInfo.IsDirectory || me.Error != null)
                            OnItemProcessed(new TransferQueueItemProcessedEventArgs(me));
                    }

                    if (me.SourceFileInfo.IsDirectory && _multiThreads)
                        Monitor.Exit(me.StateChangeLock);

                    // Without RetainFileList, the finished item leaves the list. A destination
                    // FileInfo created during this call is dropped, while one the caller supplied
                    // is kept.
                    if (!_commonInfo.Options.RetainFileList)
                    {
                        if (!hadDestFileInfoAtStart)
                            me.DestinationFileInfo = null;

                        if (_commonInfo.TransferStatistics.FileList != null)
                            _commonInfo.TransferStatistics.FileList.Remove(me);
                    }
                }
                // Reached only when the catch block finished without returning, rethrowing or
                // continuing.
                break;
            }

            return 1; // Success
        }

        /// <summary>
        /// Throws when the two file systems share no checksum algorithm. The preferred algorithm is
        /// used when both support it, compared with a case-sensitive ==. Otherwise, if fallback is
        /// allowed, the shared algorithms are sorted and tried from the last to the first with a
        /// case-insensitive comparison, and the first match returns true.
        /// </summary>
        bool CompareChecksums(FileInfoBase dstFile, FileInfoBase srcFile)
        {
            var commonChecksums = FileSystem.GetCommonChecksumAlgorithms(dstFile.FileSystem, srcFile.FileSystem);
            if (commonChecksums == null)
                throw new FileSystemNotSupportedException(null, "Source and destination file do not support checksum types in common.");

            var opt = (TransferOptions)_commonInfo.Options;
            var chkAlgo = opt.PreferredChecksumType;
            for (int j = 0; j < commonChecksums.Count; ++j)
            {
                if (commonChecksums[j] == chkAlgo)
                {
                    return srcFile.GetChecksum(chkAlgo) == dstFile.GetChecksum(chkAlgo);
                }
            }

            // Without fallback, a preferred algorithm that only one side supports is an error
            // rather than a mismatch.
            if (!opt.AutoSelectFallbackChecksumAlgorithm)
                throw new FileSystemNotSupportedException(null, $"Either source or destination file system doesn't support the preferred checksum '{opt.PreferredChecksumType}'.");

            commonChecksums.Sort();
            for (int i = commonChecksums.Count - 1; i >= 0; --i)
            {
                if (string.Compare(srcFile.GetChecksum(commonChecksums[i]), dstFile.GetChecksum(commonChecksums[i]), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        // Tries to delete a directory if it is already empty.
        internal static void DeleteIfEmpty(ProgressFileItem me, FileSystemOperationCallbackData op, bool deleteEmptyDirectories, bool mayBeEmpty, bool assumeSrcDirIsNotEmpty)
        {
            // A directory with an unknown size is left alone unless the caller asks to treat the
            // source directory as not empty.
            if (!assumeSrcDirIsNotEmpty && me.TotalSize == UnknownSize)
                return;

            // Both operands of & are evaluated. Deletion runs only when every listed entry has
            // been processed and deleting empty directories is enabled. Example: an item count of
            // 3 with a processed count of 3 deletes the directory.
            if (me.ProcessedCount == me.ItemCount & deleteEmptyDirectories)
            {
                // The same operation object is reused at each level. Item is replaced so that the
                // recursion deletes the parent with the same settings.
                op.Item = me;
                if (FileSystem.DoOperation(op))
                {
                    // A deleted directory counts as transferred unless it was flagged mayBeEmpty.
                    // Its parent then gains one processed child and is checked in turn, with
                    // mayBeEmpty false.
                    if (!mayBeEmpty && (!assumeSrcDirIsNotEmpty || me.TotalSize != UnknownSize))
                        me.TransferStatistics.TransferDirectory(); // count deleted folders as transferred.

                    if (me.Parent != null)
                    {
                        ++me.Parent.ProcessedCount;
                        DeleteIfEmpty(me.Parent, op, deleteEmptyDirectories, false, assumeSrcDirIsNotEmpty);
                    }
                }
                else if (!mayBeEmpty && (!assumeSrcDirIsNotEmpty || me.TotalSize != UnknownSize))
                    me.TransferStatistics.SetItemIsSkipped(); // failed to delete a directory.
            }
            else
            if (me.ProcessedCount == me.ChildrenCount)
            {
                for (ProgressFileItem upper = me; upper != null &&
                    (assumeSrcDirIsNotEmpty || upper.TotalSize != UnknownSize) && upper.ProcessedCount == upper.ChildrenCount; upper = upper.Parent)
                {
                    me.TransferStatistics.SetItemIsSkipped();
                    upper.State = TransferState.ItemSkipped;
                }
            }
        }

        /// <summary>
        /// Wraps the static overload with a delete operation on the given file system and reads
        /// DeleteEmptyDirectories from the options. When that option is off, the call can only take
        /// the path that marks directories skipped.
        /// </summary>
        internal void DeleteIfEmpty(ProgressFileItem me, FileSystem fileSystem, AsyncOperation async, bool notifyParent, bool mayBeEmpty, bool assumeSrcDirIsNotEmpty)
        {
            DeleteIfEmpty(me, new TransferDeleteDirectoryOperation(null, true, async, fileSystem, me, notifyParent),
                ((TransferOptions)_commonInfo.Options).DeleteEmptyDirectories, mayBeEmpty, assumeSrcDirIsNotEmpty);
        }

        /// <summary>
        /// targetState is a flag mask. Every thread other than me must have at least one of those
        /// bits in its state. An empty list, or one that holds only me, gives true.
        /// </summary>
        internal virtual bool IsEveryThreadStateSet(TransferThreadState targetState, TransferThreadInfo me)
        {
            for (int i = 0; i < _commonInfo.ThreadList.Count; ++i)
            {
                TransferThreadInfo threadInfo = _commonInfo.ThreadList[i];
                if (threadInfo != me && ((targetState & _commonInfo.ThreadList[i].State) == 0))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// If every other thread is already Stopped or Idle, no one can add more work, so this
        /// thread turns to Stopping. Otherwise it blocks on SuspendEvent and checks again after
        /// waking, because the other threads may have run out of work while it slept.
        /// </summary>
        internal void SwitchToWaiting(TransferThreadInfo me)
        {
            if (IsEveryThreadStateSet(TransferThreadState.Stopped | TransferThreadState.Idle, me))
            {
                me.State = TransferThreadState.Stopping;
                return;
            }

            me.SuspendEvent.WaitOne();

            if (IsEveryThreadStateSet(TransferThreadState.Stopped | TransferThreadState.Idle, me))
            {
                me.State = TransferThreadState.Stopping;
                return;
            }
        }

        /// <summary>
        /// Hook for the worker loop when the queue is empty: the thread is marked Idle before it
        /// waits, so that other threads count it as finished.
        /// </summary>
        internal virtual void ChangeStateWhenWait(TransferThreadInfo threadInfo)
        {
            threadInfo.State = TransferThreadState.Idle;
            SwitchToWaiting(threadInfo);
        }

        /// <summary>
        /// Hook for a pause: the thread is marked Paused before it waits, which lets WaitAll(false)
        /// treat it as no longer busy.
        /// </summary>
        internal virtual void ChangeStateWhenPaused(TransferThreadInfo threadInfo)
        {
            threadInfo.State = TransferThreadState.Paused;
            SwitchToWaiting(threadInfo);
        }

        /// <summary>
        /// Final state written just before the worker thread returns.
        /// </summary>
        internal virtual void ChangeStateWhenStop(TransferThreadInfo threadInfo)
        {
            threadInfo.State = TransferThreadState.Stopped;
        }

        #region Threads implementation
        /// <summary>
        /// Body of every worker thread. Stopping ends the thread. Pausing waits, and if the thread
        /// wakes into Stopping, the loop exits at the next check. An empty queue makes the thread
        /// idle and wait. Each item goes to TransferFile, and a result of 2 pauses the thread and
        /// retries the same item with resuming set.
        /// </summary>
        internal void ProcessItemsInVirtualQueue(object o)
        {
            TransferThreadInfo threadInfo = (TransferThreadInfo)o;
            while (true)
            {
                if (threadInfo.State == TransferThreadState.Stopping)
                {
                    TraceOnThisThread(TraceEventType.Verbose, $"Transfer thread {threadInfo.Index} quits on stop.");

                    ChangeStateWhenStop(threadInfo);

                    return;
                }

                if (threadInfo.State == TransferThreadState.Pausing)
                {
                    TraceOnThisThread(TraceEventType.Verbose, $"Transfer thread {threadInfo.Index} paused.");
                    ChangeStateWhenPaused(threadInfo);
                    TraceOnThisThread(TraceEventType.Verbose, $"Transfer thread {threadInfo.Index} waked up from the previous pause.");

                    if (threadInfo.State == TransferThreadState.Stopping)
                        continue;
                }

                ProgressFileItem me = _commonInfo.TransferStatistics.DequeueFile();
                if (me == null)
                {
                    // Only Idle or Processing threads wait here. A thread in any other state goes
                    // back round so the state checks at the top handle it.
                    if (threadInfo.State == TransferThreadState.Idle || threadInfo.State == TransferThreadState.Processing)
                        ChangeStateWhenWait(threadInfo);
                    continue;
                }

                threadInfo.State = TransferThreadState.Processing;
                bool resuming = false;
                bool stopping = false;
                while (true)
                {
                    int transferResult = TransferFile(me, threadInfo, true, resuming);
                    if (transferResult != 2) // canceled
                        break;

                    TraceOnThisThread(threadInfo.SrcClone, TraceEventType.Verbose, $"Transfer thread {threadInfo.Index} paused by user. Waiting to process the canceled item again.");
                    ChangeStateWhenPaused(threadInfo);
                    TraceOnThisThread(threadInfo.SrcClone, TraceEventType.Verbose, $"Transfer thread {threadInfo.Index} waked up from a paused state. New state {threadInfo.State}");
                    // A stop that arrives during the pause abandons the item without retrying it.
                    // The thread then returns through the Stopping check at the top of the loop.
                    if (threadInfo.State == TransferThreadState.Stopping)
                    {
                        stopping = true;
                        break;
                    }

                    TraceOnThisThread(threadInfo.SrcClone, TraceEventType.Verbose, $"Transfer thread {threadInfo.Index} retry transferring file " + me.SourceFileInfo.FullName);
                    resuming = true;
                }

                if (stopping)
                    continue;

                threadInfo.ProcessedFile = null;
                // After each item, a worker removes itself when the list holds more threads than
                // the current target count. Example: with the count lowered to 2 and 3 threads in
                // the list, the next thread to finish an item leaves, and the one after that
                // stays.
                lock (_commonInfo.ThreadList)
                {
                    if (_localThreadCount < _commonInfo.ThreadList.Count)
                    {
                        threadInfo.State = TransferThreadState.Stopped;
                        _commonInfo.ThreadList.Remove(threadInfo);
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// One instance is shared by every worker of a transferrer. Fields are plain public fields,
        /// and Options is stored on the statistics object, so replacing TransferStatistics also
        /// replaces the options unless they are copied over, as Reset does.
        /// </summary>
        internal sealed class CommonInfo
        {
            public AsyncOperation Async;
            public FileSystem SourceFileSystem;
            public string SourcePath;
            public string SourceDirectory;
            public string SourceFileName;
            public bool SourceIsFile;
            public bool TransferSourceDirectory;
            public string Wildcards;
            public FileSystem DestFileSystem;
            public string DestinationDir;
            public string DestPath;
            public bool SameFileSystemType;
            public bool DestinationIsFile;
            public bool Flatten;
            public int ThreadCount;
            public char[] DirectorySeparators;
            public bool RecheckItemExistence;
            public bool IgnoreErrors;
            public ThreadInfoList ThreadList;
            public FileSystemTransferStatistics TransferStatistics;

            public MultiFileOperationOptions Options
            {
                // Reads and writes go through TransferStatistics, so it must be assigned before
                // Options is used. The Transferrer constructor does this immediately.
                get { return TransferStatistics.Options; }
                set { TransferStatistics.Options = value; }
            }

            public CommonInfo(ITraceSource owner)
            {
                ThreadList = new ThreadInfoList(owner);
            }

            /// <summary>
            /// Gathers the exceptions of every thread, in thread-list order, into one
            /// AggregateException. Nothing is thrown when no thread recorded an error.
            /// </summary>
            public void ThrowIfAnyThreadFailed()
            {
                List<Exception> exceptions = new List<Exception>();
                for (int i = 0; i < ThreadList.Count; i++)
                {
                    TransferThreadInfo threadInfo = ThreadList[i];
                    if (threadInfo.Exceptions.Count > 0)
                        exceptions.AddRange(threadInfo.Exceptions);
                }

                if (exceptions.Count > 0)
                    throw new AggregateException("One or more thread has ended with an error.", exceptions.ToArray());
            }

            /// <summary>
            /// The destination's first separator is always the primary one. When either side has
            /// two separators, the second is the destination's second one, or failing that the
            /// first source separator that differs from the primary. Example: a source with '\\'
            /// and '/' and a destination with '/' give '/' then '\\'.
            /// </summary>
            public static char[] GetDirectorySeparators(FileSystem source, FileSystem destination)
            {
                char[] srcSeparators = source.DirectorySeparators;
                char[] dstSeparators = destination.DirectorySeparators;
                int length = Math.Max(srcSeparators.Length, dstSeparators.Length);
                char[] separators = new char[length];
                char primary = dstSeparators[0];
                separators[0] = primary;
                if (length == 2)
                {
                    if (dstSeparators.Length == 2)
                        separators[1] = dstSeparators[1];
                    else
                    {
                        for (int i = 0; i < length; i++)
                        {
                            if (srcSeparators[i] != primary)
                            {
                                separators[1] = srcSeparators[i];
                                break;
                            }
                        }
                    }
                }
                return separators;
            }

            /// <summary>
            /// Holds the worker infos and applies state changes to all of them. Removing a worker
            /// from the list is done by the worker itself under a lock on this list.
            /// </summary>
            internal sealed class ThreadInfoList : List<TransferThreadInfo>, ITransferThreadInfoCollection
            {
                private ITraceSource _owner;

                internal ThreadInfoList(ITraceSource owner)
                {
                    _owner = owner;
                }

                /// <summary>
                /// Traces the new state and the count, then applies the state to each thread in
                /// order. An empty list writes no trace.
                /// </summary>
                public void ChangeState(TransferThreadState state)
                {
                    if (Count > 0)
                    {
                        XTrace.WriteLine(_owner, TraceEventType.Verbose, "ThreadList", string.Format("{0} {1} thread(s)", state, Count));
                        for (int i = 0; i < Count; i++)
                            this[i].ChangeState(state);
                    }
                }

                public void ResumeAll()
                {
                    for (int i = 0; i < Count; i++)
                        this[i].Resume();
                }

                public void PauseAll()
                {
                    ChangeState(TransferThreadState.Pausing);
                }

                public void StopAll()
                {
                    ChangeState(TransferThreadState.Stopping);
                }

                /// <summary>
                /// Polls every 30 ms and starts the scan again from the first thread after each
                /// sleep. Threads that are Processing, Pausing or Stopping count as busy, and
                /// Paused ones do only when waitForCompletion is true. Example: with one Paused and
                /// one Idle thread, false returns at once, while true keeps polling until the
                /// paused thread changes state.
                /// </summary>
                public void WaitAll(bool waitForCompletion)
                {
                    XTrace.WriteLine(_owner, TraceEventType.Verbose, "ThreadList", "Start waiting for all threads. Wait for completion: " + waitForCompletion.ToString());

                    bool busy;
                    do
                    {
                        busy = false;
                        for (int i = 0; i < Count; i++)
                        {
                            TransferThreadInfo threadInfo = this[i];
                            if ((threadInfo.State != TransferThreadState.Paused || waitForCompletion) &&
                                threadInfo.State != TransferThreadState.Stopped && threadInfo.State != TransferThreadState.Idle)
                            {
                                Thread.Sleep(30);
                                busy = true;
                                break;
                            }
                        }
                    }
                    while (busy);

                    XTrace.WriteLine(_owner, TraceEventType.Verbose, "ThreadList", "All threads have finished. Wait for completion: " + waitForCompletion.ToString());
                }
            }
        }
    }
}
