/*
 * Runs a queued transfer of files and directories from a source file system to a destination, on
 * the caller's thread or on several worker threads. The constructor builds a shared Context that
 * holds the ThreadList and the FileSystemTransferStatistics; the statistics' FileList acts as the
 * queue, and in multi-thread mode each added item wakes one idle worker through OnItemAdded. Each
 * worker runs ThreadCallback, which pops items and passes them to HandleFile. HandleFile resolves
 * the destination name, applies the overwrite mode, and copies, moves or renames the item, handing
 * directories to HandleDirectory. Pausing, stopping and idling are signalled only through
 * TransferThreadInfo.State: the controlling side sets it, and workers poll it between items and
 * inside HandleFile.
 */
using ComponentPro.Diagnostics;
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;

namespace ComponentPro.IO {
  public abstract partial class Transferrer : IDisposable {
    /// <summary>
    /// Marks the root item of a transfer.
    /// </summary>
    private const long RootLevel = -2L;

    internal sealed partial class Context {
      /// <summary>
      /// Passed to every command, listing and progress or confirmation event raised during the
      /// transfer, so they all share this operation.
      /// </summary>
      internal AsyncOperation AsyncOperation;
      /// <summary>
      /// Only reported in failure events raised when listing a directory fails; worker threads use
      /// their own file systems from TransferThreadInfo.
      /// </summary>
      internal FileSystem SourceFileSystem;
      internal string SourcePath;
      internal string OriginalSourcePath;
      internal string OriginalDestinationPath;
      /// <summary>
      /// Controls whether the root-level directory (Level == RootLevel) is created at the
      /// destination and counted or deleted by the emptiness checks.
      /// </summary>
      internal bool CheckDestinationDirectory;
      internal bool IncludeRootDirectory;
      /// <summary>
      /// Passed to ListDirectorySync when HandleDirectory browses a directory that was not
      /// prelisted.
      /// </summary>
      internal string SearchPattern;
      internal FileSystem DestinationFileSystem;
      /// <summary>
      /// Target folder: flattened items are placed straight into it, and TryCreateParentDirectory
      /// creates it once when it does not yet exist.
      /// </summary>
      internal string DestinationPath;
      /// <summary>
      /// Base used to root a relative flattened destination path in HandleFile.
      /// </summary>
      internal string CurrentDirectory;
      internal bool ReplacePrefix;
      internal bool HandleRenamingException;
      /// <summary>
      /// When false and DestinationPath is non-empty, TryCreateParentDirectory creates
      /// DestinationPath before the first child of the root is written.
      /// </summary>
      internal bool DestinationDirectoryExists;
      internal int ThreadsListRemovedCount;
      internal char[] NewSeparators;

      /// <summary>
      /// True if the items have already been listed before the transfer.
      /// </summary>
      internal bool ItemsPrelisted;

      /// <summary>
      /// If true, track down the error and retry if appropriate.
      /// Otherwise, throw immediately when there is an error.
      /// </summary>
      internal bool HandleError;

      /// <summary>
      /// Worker records shared by all threads; ThreadCallback locks this list when a worker removes
      /// itself.
      /// </summary>
      internal ThreadList Threads;
      /// <summary>
      /// Holds the queue, the counters and the options; Reset replaces it as a whole.
      /// </summary>
      internal FileSystemTransferStatistics TransferStatistics;

      /// <summary>
      /// Options are stored on the statistics object, so replacing TransferStatistics also drops
      /// the options unless they are copied across, as Reset does.
      /// </summary>
      internal MultiFileOperationOptions Options {
        get { return TransferStatistics.Options; }
        set { TransferStatistics.Options = value; }
      }

      /// <summary>
      /// Worker records exposed through ITransferThreadInfoCollection; its methods only change
      /// states or call Resume, and the workers react when they next poll their state.
      /// </summary>
      internal sealed class ThreadList : List<TransferThreadInfo>, ITransferThreadInfoCollection {
        /// <summary>
        /// Used only as the trace source for log lines.
        /// </summary>
        private ITraceSource Owner;

        internal ThreadList(ITraceSource owner) {
          Owner = owner;
        }

        /// <summary>
        /// Sets the state of all threads.
        /// </summary>
        /// <param name="value"></param>
        public void SetAllStates(TransferThreadState value) {
          // The Count check keeps an empty list from writing a trace line.
          if (Count > 0) {
            XTrace.WriteLine(this.Owner, TraceEventType.Transfer, "ThreadList", String.Format("{0} {1} thread(s)", value, Count));
            for (int i = 0; i < Count; i++) {
              TransferThreadInfo info = this[i];
              info.State = value;
            }
          }
        }

        /// <summary>
        /// Calls Resume on every record, whatever its current state.
        /// </summary>
        public void ResumeAll() {
          for (int i = 0; i < Count; i++) {
            TransferThreadInfo info = this[i];
            info.Resume();
          }
        }

        #region ITransferThreadInfoCollection Members

        /// <summary>
        /// Only requests a pause; each worker moves itself to Paused when it next polls, either in
        /// ThreadCallback or at a check inside HandleFile.
        /// </summary>
        public void PauseAll() {
          SetAllStates(TransferThreadState.Pausing);
        }

        /// <summary>
        /// Only requests a stop; a worker exits when ThreadCallback next sees Stopping at the top
        /// of its loop.
        /// </summary>
        public void StopAll() {
          SetAllStates(TransferThreadState.Stopping);
        }

        /// <summary>
        /// Blocked the thread until all threads are finished.
        /// </summary>
        /// <param name="waitForCompletion"></param>
        public void WaitAll(bool waitForCompletion) {
          // Polls every 30 ms until the condition below holds for every thread; it never times
          // out.
          XTrace.WriteLine(this.Owner, TraceEventType.Transfer, "ThreadList", "Start waiting for all threads. Wait for completion: " + waitForCompletion);
          bool allDone;
          do {
            allDone = true;
            for (int i = 0; i < Count; i++) {
              TransferThreadInfo info = this[i];
              // Without waitForCompletion a Paused thread counts as done; with it, only Stopped or
              // Idle count. For example, with threads that are Idle, Paused and Stopped, false
              // returns at once, while true keeps polling until the paused one resumes and
              // finishes.
              if (info.State != TransferThreadState.Paused || waitForCompletion) {
                if (info.State != TransferThreadState.Stopped && info.State != TransferThreadState.Idle) {
                  // After sleeping, the scan restarts from the first thread, so a thread that
                  // finished earlier is checked again against the current states.
                  System.Threading.Thread.Sleep(30);
                  allDone = false;
                  break;
                }
              }
            }
          } while (!allDone);

          XTrace.WriteLine(this.Owner, TraceEventType.Transfer, "ThreadList", "All threads have finished. Wait for completion: " + waitForCompletion);
        }
        #endregion
      }


      /// <summary>
      /// Create an instance of context.
      /// </summary>
      /// <param name="owner"></param>
      public Context(ITraceSource owner)
          : base() {
        // The ThreadList shares the owner only for tracing.
        this.Threads = new ThreadList(owner);
      }

      /// <summary>
      /// Check if any of transfer threads has error.
      /// </summary>
      public void ThrowOnErrorInTransfer() {
        // Gathers the exceptions of every thread without clearing them, so a second call throws
        // the same errors again.
        List<Exception> errors = new List<Exception>();
        for (int i = 0; i < Threads.Count; i++) {
          TransferThreadInfo info = Threads[i];
          if (info.Exceptions.Count > 0)
            errors.AddRange(info.Exceptions);
        }

        if (errors.Count > 0) {
          // Uses one AggregateException, so callers see every thread's failure together rather
          // than only the first.
          throw new AggregateException("One or more thread has ended with an error.", errors.ToArray());
        }
      }

      /// <summary>
      /// The result has as many entries as the larger separator set (at most two). Entry 0 is
      /// always the destination's main separator, and entry 1 is the destination's second
      /// separator, or else the first source separator that differs from it. For example, source
      /// {'\\','/'} and destination {'/'} give {'/','\\'}, while two single-separator systems give
      /// just the destination's one.
      /// </summary>
      internal static char[] GetAlternateSeparators(FileSystem source, FileSystem destination) {
        char[] srcSeparators = source.DirectorySeparators;
        char[] destSeparators = destination.DirectorySeparators;
        int length = System.Math.Max(srcSeparators.Length, destSeparators.Length);
        char[] result = new char[length];
        char main = destSeparators[0];
        result[0] = main;

        // At most two separators are possible for each file system, so this is the
        // maximum.
        if (length == 2) {
          if (destSeparators.Length == 2)
            result[1] = destSeparators[1];
          else {
            // This branch runs only when the destination has one separator and the source has two,
            // so indexing srcSeparators up to length stays in range.
            for (int i = 0; i < length; i++) {
              if (srcSeparators[i] != main) {
                result[1] = srcSeparators[i];
                break;
              }
            }
          }
        }

        return result;
      }
    }


    /// <summary>
    /// Shared by every worker and by the controlling methods below.
    /// </summary>
    internal Context TransferContext;

    internal ITraceSource Owner;

    /// <summary>
    /// Decides whether OnItemAdded is attached to the queue and whether directory items are handled
    /// under their tempLock monitor.
    /// </summary>
    private bool multiThreads;

    /// <summary>
    /// Fetches only the metadata the overwrite mode needs: times for the time-based modes, length
    /// for size comparison and resume, and everything for the rest. HandleFile passes the thread's
    /// destination file system as the first argument, so the lookup is for the existing target
    /// file, and it treats a null result as the file being absent.
    /// </summary>
    internal static FileInfoBase GetFile(FileSystem source, FileSystem destination,
        string destFullname, FileOverwriteMode mode,
        AsyncOperation aop) {
      GetItemInfoParts parts;
      switch (mode) {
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

      return source.GetItemInfoSync(destFullname, parts, aop);
    }

    /// <summary>
    /// Number of threads requested through AddParticipatingThreads. When it is zero, HandleFile
    /// rethrows errors to the caller; when it drops below Threads.Count, a worker that finishes an
    /// item removes itself.
    /// </summary>
    internal int InternalInvokedCopyFromThreadsCount;

    /// <summary>
    /// The id to use as a start up for the transfer threads.
    /// </summary>
    internal int ThreadIdStart;

    /// <summary>
    /// Builds the destination file info of the specified item.
    /// </summary>
    internal abstract void GetDistinationFileName(ProgressFileItem item, TransferThreadInfo tinfo);

    /// <summary>
    /// Prepares the file system used by the specified thread.
    /// </summary>
    internal abstract FileSystem SetupThreadFileSystem(FileSystem fileSystem, TransferThreadInfo tinfo, bool source);

    /// <summary>
    /// Construct an instance of transferrer
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="multiThreads"></param>
    /// <param name="threadIdStart"></param>
    protected Transferrer(ITraceSource owner, int threadIdStart, bool multiThreads) {
      this.Owner = owner;
      this.ThreadIdStart = threadIdStart;
      TransferContext = new Context(owner);
      // The statistics get a back-reference to the context so that code working from them can
      // reach the shared transfer state.
      TransferContext.TransferStatistics = new FileSystemTransferStatistics();
      TransferContext.TransferStatistics.GlobalTransferInfo = TransferContext;
      // In single-thread mode no handler is attached, so adding items wakes no worker.
      if (multiThreads)
        TransferContext.TransferStatistics.FileList.ItemAdded += new Action<ProgressFileItem>(OnItemAdded);
      this.multiThreads = multiThreads;
    }

    internal void WriteLine(TraceEventType eventType, string format) {
      // Uses the runtime type name as the trace category, so derived transferrers log under their
      // own names.
      XTrace.WriteLine(this.Owner, eventType, this.GetType().Name, format);
    }
    internal void WriteLine(TraceEventType eventType, string format, params object[] args) {
      this.WriteLine(eventType, String.Format(format, args));
    }
    internal void WriteLine(ITraceSource source, TraceEventType eventType, string format) {
      XTrace.WriteLine(source, eventType, this.GetType().Name, format);
    }

    public event EventHandler<TransferQueueItemProcessedEventArgs> ItemProcessed;

    protected virtual void OnItemProcessed(TransferQueueItemProcessedEventArgs e) {
      // A handler removed between the null check and the call is not guarded against, so
      // subscribers should not unsubscribe during a transfer.
      if (ItemProcessed != null)
        ItemProcessed(this, e);
    }

    /// <summary>
    /// Ids follow the current list size. For example, with ThreadIdStart 10 and two existing
    /// threads, adding two more gives ids 12 and 13.
    /// </summary>
    internal virtual void AddParticipatingThreads(int count, bool start) {
      InternalInvokedCopyFromThreadsCount += count;
      for (int i = 0; i < count; i++) {
        TransferThreadInfo info = new TransferThreadInfo(new ParameterizedThreadStart(ThreadCallback));
        info._threadId = ThreadIdStart + TransferContext.Threads.Count;
        TransferContext.Threads.Add(info);
        // A started thread receives its own record as the ThreadCallback argument and begins in
        // Processing; an unstarted one is recorded as Stopped.
        if (start) {
          info.State = TransferThreadState.Processing;
          info._thread.Start(info);
        } else {
          info.State = TransferThreadState.Stopped;
        }
      }
    }

    /// <summary>
    /// Sets Pausing rather than Stopping, so workers park in SignalThreadPause instead of exiting.
    /// </summary>
    public virtual void Stop() {
      TransferContext.Threads.SetAllStates(TransferThreadState.Pausing);
    }

    /// <summary>
    /// Clear the copy queue.
    /// </summary>
    public void Clear() {
      // Pauses the workers and waits with waitForCompletion false, so paused threads count as
      // finished; only then are the statistics and queue reset.
      this.Stop();
      this.Wait(false);
      TransferContext.TransferStatistics.Reset();
    }

    /// <summary>
    /// Waits for the transfer threads.
    /// </summary>
    /// <param name="waitForCompletion"></param>
    public virtual void Wait(bool waitForCompletion) {
      TransferContext.Threads.WaitAll(waitForCompletion);
    }

    /// <summary>
    /// Unlike Clear, this does not wait for the workers, and it swaps in a new statistics object
    /// instead of resetting the old one.
    /// </summary>
    public void Reset() {
      Stop();
      // The options live on the statistics, so they are carried over to the new ones.
      MultiFileOperationOptions options = TransferContext.Options;
      TransferContext.TransferStatistics = new FileSystemTransferStatistics();
      TransferContext.TransferStatistics.GlobalTransferInfo = TransferContext;
      TransferContext.Options = options;
      // The new file list needs its own handler, because the handler was attached to the old list.
      if (multiThreads)
        TransferContext.TransferStatistics.FileList.ItemAdded += new Action<ProgressFileItem>(OnItemAdded);
    }

    /// <summary>
    /// Sort the item list based on their numeric part.
    /// </summary>
    /// <param name="ascending">Set to true if the sorting order should be ascending.</param>
    public void Sort(bool ascending) {
      // Reorders the pending queue, so it affects items that have not been popped yet.
      this.TransferContext.TransferStatistics.FileList.Sort(ascending);
    }

    /// <summary>
    /// Sort the item list with the specified comparer.
    /// </summary>
    /// <param name="comparer">Specify a comparer.</param>
    public void Sort(IComparer<ProgressFileItem> comparer) {
      this.TransferContext.TransferStatistics.FileList.Sort(comparer);
    }

    /// <summary>
    /// Reduces the number of working threads to the specified value.
    /// </summary>
    /// <param name="newValue"></param>
    internal void SetWorkingThreadCount(int newValue) {
      // Scans from the end and keeps threads that are Processing and alive; every other thread is
      // aborted if it is alive and then removed, until the count reaches newValue. For example,
      // [Processing, Idle, Processing, Idle] with newValue 2 removes index 3, keeps index 2,
      // removes index 1 and stops. If every thread is busy, none is removed.
      if (TransferContext.Threads.Count > newValue) {
        for (int t = TransferContext.Threads.Count - 1; t >= 0; t--) {
          TransferThreadInfo info = TransferContext.Threads[t];
          if (info.State == TransferThreadState.Processing && info._thread.IsAlive)
            continue;
          if (info._thread.IsAlive)
            info._thread.Abort();
          TransferContext.Threads.RemoveAt(t);
          if (TransferContext.Threads.Count == newValue)
            break;
        }
      }
    }

    #region IDisposable Members
    /// <summary>
    /// Does not join the threads; it marks each started worker as Stopping and cancels its
    /// per-thread file systems so that running operations end and the worker sees the stop.
    /// </summary>
    public virtual void Dispose() {
      WriteLine(TraceEventType.Transfer, "Disposing Transferrer");
      for (int c = 0; c < TransferContext.Threads.Count; c++) {
        TransferThreadInfo info = TransferContext.Threads[c];
        // Unstarted threads are never running ThreadCallback, so they are left alone.
        if (info._thread.ThreadState != System.Threading.ThreadState.Unstarted) {
          // Setting it to stopping so the thread state when it wakes up we know it should quit now.
          info.State = TransferThreadState.Stopping;
          // Only _destination is tested, and _sourceItemList is then cancelled on the same
          // condition.
          if (info._destination != null) {
            info._destination.Cancel();
            info._sourceItemList.Cancel();
          }
          WriteLine(TraceEventType.Transfer, String.Format("Waking up thread {0} on disposal", info.ThreadId));
        }
      }
    }

    #endregion


    #region Thread methods.

    /// <summary>
    /// Wakes at most one idle worker per added item by setting it to Processing; if no worker is
    /// idle, the item waits until a busy worker pops it.
    /// </summary>
    internal void OnItemAdded(ProgressFileItem info) {
      // Find idle thread.
      for (int c = 0; c < TransferContext.Threads.Count; c++) {
        TransferThreadInfo tinfo = TransferContext.Threads[c];
        if (tinfo.State == TransferThreadState.Idle) {
          tinfo.State = TransferThreadState.Processing;
          return;
        }
      }
    }

    /// <summary>
    /// Update number of bytes transfered and transfer speed.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="copiedBytes"></param>
    private void UpdateBytesTransferInfo(ProgressFileItem info, long copiedBytes) {
      // Counts bytes as transferred for progress; callers pass 0 or the full length to settle
      // skipped items.
      TransferContext.TransferStatistics.UpdateBytesTransferInfo(info, copiedBytes);
    }

    /// <summary>
    /// Locks the item so that concurrent workers create the directory only once; an item already in
    /// DirectoryCreated is left untouched. With Flatten no directory is made; the item is only
    /// marked created, unless it is DirectoryDeleted. The prvState argument is replaced with the
    /// item's state read under the lock. Returns false only when the create command fails.
    /// </summary>
    private bool MakeDirectoryIfNeeded(ProgressFileItem item, TransferThreadInfo info, TransferState prvState) {
      TransferOptions o = (TransferOptions)TransferContext.Options;
      lock (item) {
        if (item.State != TransferState.DirectoryCreated) {
          prvState = item.State;
          if (!o.Flatten) {
            if (!FileSystem.ExecCommand(new CreateDirectoryOperation(item.DestinationFileInfo.FullName, false, TransferContext.AsyncOperation, info._destination, item, true)))
              return false;
          } else {
            // If item is deleted and directory flattening is enabled, its state is kept as
            // directory deleted.
            if (item.State != TransferState.DirectoryDeleted)
              item.State = TransferState.DirectoryCreated;
          }

          // An item that was ItemMoved keeps that state after creation and is not counted again.
          if ((prvState != TransferState.ItemMoved)) {
            // The root-level item is never counted, and when moving files a directory with
            // children is not counted here; directories with children are counted by the move and
            // emptiness paths.
            if (((!((TransferOptions)TransferContext.Options).MoveFiles || item.ChildrenCount == 0) && item.Level != RootLevel)) {
              TransferContext.TransferStatistics.UpdateByDirectoryCreated();
            }
          } else
            item.State = TransferState.ItemMoved;
        }
      }

      return true;
    }

    /// <summary>
    /// Make a copy of a directory as a destination used for copying.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    private int HandleDirectory(ProgressFileItem item, TransferThreadInfo info) {
      FileSystemProgressEventArgs e;
      TransferState prvState = item.State;
      if (prvState == TransferState.DirectoryCreated) {
        // Destination directory already available, skip this item.
        return 1;
      } else if (prvState == TransferState.CopyingDirectory || prvState == TransferState.BuildingDirectoryStructure) {
        if (!MakeDirectoryIfNeeded(item, info, prvState))
          return 0;

        return 1;
      }

      // Directory is not available at destination.
      // Raise a copying directory event.
      e = new FileSystemProgressEventArgs(TransferContext.AsyncOperation, TransferState.CopyingDirectory, item);
      // Handlers may set Skip; the directory then counts as done with zero bytes and an
      // ItemSkipped event follows.
      FileSystemProgressEventArgs.RaiseEvent(e);
      if (e.Skip) {
        UpdateBytesTransferInfo(item, 0);

        e = new FileSystemProgressEventArgs(TransferContext.AsyncOperation, TransferState.ItemSkipped, item);
        FileSystemProgressEventArgs.RaiseEvent(e);
        return 0;
      }

      FileInfoCollection filteredContents = null;
      // Browsing happens only when the structure has not been built and the items were not listed
      // in advance; otherwise filteredContents stays null.
      if (prvState != TransferState.DirectoryStructureBuilt && !TransferContext.ItemsPrelisted) {
        WriteLine(TraceEventType.Transfer, "Browsing dir {0} for files and dirs to transfer", item.SourceFileInfo.FullName);
        e = new FileSystemProgressEventArgs(TransferContext.AsyncOperation, TransferState.BuildingDirectoryStructure, item);

        FileSystemProgressEventArgs.RaiseEvent(e);
        bool listed = false;
        if (!e.Skip) {
          string dir = item.SourceFileInfo.OriginalPath;
          bool retry = true;
          while (retry) {
            retry = false;
            try {
              // Get a listing of all files in the source directory. Use the original path
              // so the search happens in the directory the item came from.
              filteredContents = info._sourceItemList.ListDirectorySync(dir, TransferContext.SearchPattern, TransferContext.Options.SearchCondition, ListDirFlags.RetrieveAllParts | (TransferContext.Options.Recursive ? ListDirFlags.Recursive : ListDirFlags.None), TransferContext.AsyncOperation);
              // The unfiltered count is what UpdateCompletedCount compares against, so a source
              // directory is treated as emptied only once all of its real entries have been
              // handled, not just the entries that matched the filter.
              item.ExpectedChildrenCount = filteredContents.UnfilteredCount;
              listed = true;
            } catch (Exception tex) {
              // The failure handler's answer decides the next step: 0 throws, 1 gives up so the
              // directory is skipped below, 2 lists again, and any other value carries on with
              // filteredContents still null.
              switch (FileSystemTransferStatistics.RaiseFailureEvent(TransferContext.SourceFileSystem, TransferContext.DestinationFileSystem, item, item.SourceFileInfo.FullName, tex, TransferContext.AsyncOperation)) {
                case 0:
                  throw new FileSystemException(string.Format("Unable to retrieve directory hierarchy of '{0}'.", dir), tex,
                    FileSystemExceptionStatus.DirectoryStructureRetrievalFailed, false, item);
                case 1:
                  break;
                case 2:
                  retry = true;
                  break;
                default:
                  listed = true;
                  break;
              }
            }
          }
        }

        // Reached when a handler skipped the listing or the failure handler answered 1.
        if (!listed) {
          UpdateBytesTransferInfo(item, 0);

          e = new FileSystemProgressEventArgs(TransferContext.AsyncOperation, TransferState.ItemSkipped, item);
          FileSystemProgressEventArgs.RaiseEvent(e);
          return 0;
        }
      }

      TransferOptions o = (TransferOptions)TransferContext.Options;
      // Passes for directory-as-item transfers, for non-recursive ones, or when there is known
      // content that is not an empty listing. For example, a recursive transfer whose listing came
      // back with zero entries falls through to the zero-byte completion at the end and returns 0.
      if (o.TransferDirectoriesAsItems || !o.Recursive ||
          ((item.ChildrenCount != 0 || filteredContents != null) && (filteredContents == null || filteredContents.Count != 0))) {
        // Transfer the directory structure.
        if (filteredContents == null || filteredContents.Count <= 0 ||
            TransferContext.TransferStatistics.ChildrenAvailable(TransferContext.AsyncOperation, info._sourceItemList, info._destination,
                item, filteredContents, false) || !o.Recursive) {
          // In recursive mode the directory is not created here; each file's parent chain is
          // created on demand by TryCreateParentDirectory.
          if (o.Recursive)
            return 1;

          // If not empty dir and has files, create it or has sub directory
          if ((item.ChildrenCount > 0 && filteredContents == null && item.HasFiles == OptionValue.Yes) ||
              (o.CreateEmptyDirectories != OptionValue.No || (filteredContents != null && filteredContents.Count > 0))) {
            if (!MakeDirectoryIfNeeded(item, info, prvState))
              return 0;

            // When renaming, an empty directory is checked for removal right away; when copying
            // with MoveFiles, the check runs only if the listing expected no children, because
            // otherwise MoveFile triggers it as files leave.
            if (o.DeleteEmptyDirectories) {
              if (o.TryRenameDirectory) {
                if ((filteredContents != null && filteredContents.Count == 0) ||
                    (filteredContents == null && item.ChildrenCount == 0)) {
                  CheckDirectoryEmptiness(item, info._sourceItemList, TransferContext.AsyncOperation, true, false, TransferContext.IncludeRootDirectory);
                }
              } else if (item.ExpectedChildrenCount == 0 && o.MoveFiles) {
                CheckDirectoryEmptiness(item, info._sourceItemList, TransferContext.AsyncOperation, false, true, TransferContext.IncludeRootDirectory);
              }
            }

            return 1;
          }
        }
      }

      // Reached for directories that are neither created nor expanded; they count as done with
      // zero bytes.
      UpdateBytesTransferInfo(item, 0);
      return 0;
    }

    /// <summary>
    /// Needs item.Parent to be non-null, since its state is read first; callers check this. Returns
    /// false when an ancestor was skipped or failed, or when creating one fails.
    /// </summary>
    private bool TryCreateParentDirectory(ProgressFileItem item, TransferThreadInfo info) {
      if (item.Parent.State == TransferState.DirectoryCreated)
        return true;

      // This holds item's parents in direct hierarchical order.
      List<ProgressFileItem> parents = new List<ProgressFileItem>();
      ProgressFileItem parent = item.Parent;
      // A root-level parent stands for DestinationPath itself. It is created under a
      // double-checked lock on tempLock so that only the first worker issues the command.
      if (parent != null && parent.Level == RootLevel) {
        if (parent.State != TransferState.DirectoryCreated) {
          lock (parent.tempLock) {
            // Check again after acquiring the lock since another thread may have created it.
            if (parent.State != TransferState.DirectoryCreated) {
              string parentName = TransferContext.DestinationPath;
              FileSystem fs = item.DestinationFileInfo.FileSystem;
              if (!TransferContext.DestinationDirectoryExists && parentName.Length > 0) {
                // if no path is specified, no need to create a directory for the target, use the current directory.
                if (parentName.Length > 2 || (parentName != "." && parentName != "..")) {
                  ProgressFileItem dp = new ProgressFileItem();
                  dp.DestinationFileInfo = fs.CreateFileInfo(parentName, true);
                  dp.Owner = TransferContext.TransferStatistics.FileList;
                  FileSystem.ExecCommand(new CreateDirectoryOperation(parentName, false, TransferContext.AsyncOperation, fs, dp, true));
                }
              }

              // The root is marked created even when the create command above was not issued.
              parent.State = TransferState.DirectoryCreated;
            }
          }
        }
      } else {
        bool createdParentFound = false;
        // Walks upwards until it meets a created or moved ancestor, collecting the missing ones
        // nearest-root first. For example, for a/b/c/file with only a created, the list becomes
        // [b, c].
        while (parent != null && !createdParentFound) {
          switch (parent.State) {
            case TransferState.ItemSkipped:
            case TransferState.DirectoryCreationFailed:
              return false;
            case TransferState.DirectoryCreated:
            case TransferState.ItemMoved:
              createdParentFound = true;
              break;
            default:
              parents.Insert(0, parent);
              parent = parent.Parent;
              break;
          }
        }
      }

      // Missing ancestors are created top-down so that each parent exists before its child; the
      // root-level branch leaves the list empty, so this loop does nothing there.
      for (int i = 0; i < parents.Count; i++) {
        parent = parents[i];
        // The first item of this list is the root itself.
        if (parent.Parent == null && ((i == 0 && parent.State == TransferState.DirectoryStructureBuilt))) {
          if (TransferContext.IncludeRootDirectory) {
            parent.DestinationFileInfo = info.Destination.CreateFileInfo(TransferContext.DestinationPath, false);
            if (!FileSystem.ExecCommand(new CreateDirectoryOperation(TransferContext.DestinationPath, false, this.TransferContext.AsyncOperation, info._destination, parent, true)))
              return false;
          }
        } else
          if (HandleFile(parent, info, false, false) == 0)
            return false;
      }

      return true;
    }

    /// <summary>
    /// fileExists is -1 when unknown, 0 when absent, 1 when present. When it is unknown, the move
    /// overwrites only in Overwrite mode and only if refreshing the destination finds it. The move
    /// is issued on the source thread's file system, so source and destination are expected to
    /// share it.
    /// </summary>
    private bool RenameFile(ProgressFileItem item, int fileExists, TransferThreadInfo info) {
      bool overwrite;
      if (fileExists == -1) {
        FileOverwriteMode mode = item.FileOverwriteMode.HasValue ? item.FileOverwriteMode.Value : ((TransferOptions)TransferContext.Options).FileOverwriteMode;
        overwrite = mode == FileOverwriteMode.Overwrite && item.DestinationFileInfo.Refresh();
      } else {
        overwrite = fileExists == 1;
      }

      if (!FileSystem.ExecCommand(new MoveItemOperation(item.SourceFileInfo.OriginalPath, item.DestinationFileInfo.FullName, overwrite, TransferContext.AsyncOperation, info._sourceItemList, item)))
        return false;

      if (item.SourceFileInfo.IsDirectory)
        TransferContext.TransferStatistics.UpdateByDirectoryCreated();
      else
        TransferContext.TransferStatistics.UpdateByFileCopied(item.SourceFileInfo.Length);

      // Under the parent's lock, the parent's finished-child counter goes up. With
      // DeleteEmptyDirectories the parent is checked for removal; otherwise, once the counter
      // reaches ChildrenCount, the parent and every non-root ancestor above it are each counted as
      // a created directory.
      if (item.Parent != null && item.Parent.Level != RootLevel) {
        lock (item.Parent) {
          item.Parent.CurrentChildrenCount++;
          if (((TransferOptions)TransferContext.Options).DeleteEmptyDirectories) {
            CheckDirectoryEmptiness(item.Parent, info._sourceItemList, TransferContext.AsyncOperation, true, false, TransferContext.IncludeRootDirectory);
          } else if (item.Parent.CurrentChildrenCount == item.Parent.ChildrenCount) {
            for (ProgressFileItem parent = item.Parent; parent != null && parent.Level != RootLevel; parent = parent.Parent) {
              TransferContext.TransferStatistics.UpdateByDirectoryCreated();
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Deletes the source file after it has been copied.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="info"></param>
    private void MoveFile(ProgressFileItem item, TransferThreadInfo info) {
      if (FileSystem.ExecCommand(new DeleteFileOperation(item.SourceFileInfo.FullName, false, this.TransferContext.AsyncOperation, info._sourceItemList, item)) && item.Parent != null) {
        // Check whether this item is the only one remaining in the parent directory,
        // and if so, request for removal.
        lock (item.Parent) {
          item.Parent.CurrentChildrenCount++;
          CheckDirectoryEmptiness(item.Parent, info._sourceItemList, this.TransferContext.AsyncOperation, false, false, this.TransferContext.IncludeRootDirectory);
        }
      }
    }

    /// <summary>
    /// Holds the item lock while the source is refreshed. If the item is gone, a confirmation
    /// offering Retry, Skip or Cancel is raised, defaulting to Cancel; Retry refreshes again. Skip
    /// counts the item's bytes as done and returns false, and any other answer throws a not-found
    /// exception.
    /// </summary>
    private bool RecheckExistence(TransferThreadInfo info, ProgressFileItem item, long bytesToCopy) {
      lock (item) {
        FileInfoBase fiBase;
        TransferConfirmNextActions nextAction;
        do {
          fiBase = item.SourceFileInfo;
          if (fiBase.RefreshSync(this.TransferContext.AsyncOperation))
            return true;

          TransferConfirmReason confReason;
          string msg;
          if (fiBase.IsFile) {
            confReason = TransferConfirmReason.FileNoLongerFound;
            msg = "File '{0}' not found.";
          } else {
            confReason = TransferConfirmReason.DirectoryNoLongerFound;
            msg = "Directory '{0}' not found.";
          }

          msg = String.Format(msg, item.SourceFileInfo.FullName, item.DestinationFileInfo.FullName);
          TransferConfirmNextActions defaultNextAction = TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel;
          var conf = new TransferConfirmEventArgs(this.TransferContext.AsyncOperation, msg, item, info._sourceItemList ?? item.SourceFileInfo.FileSystem,
            item.SourceFileInfo, info._destination ?? item.DestinationFileInfo.FileSystem, item.DestinationFileInfo, TransferConfirmNextActions.Cancel, defaultNextAction, null, confReason);
          TransferConfirmEventArgs.RaiseTransferConfirmAndUpdateStats(conf);

          nextAction = conf.NextAction;
        } while (nextAction == TransferConfirmNextActions.Retry);

        if (nextAction == TransferConfirmNextActions.Skip) {
          UpdateBytesTransferInfo(item, bytesToCopy);
          WriteLine(TraceEventType.Verbose, "File or directory {0} has been removed while transferring.",
                  item.SourceFileInfo.FullName);
          return false;
        }
        throw new FileSystemItemNotFoundException(fiBase);
      }
    }

    /// <summary>
    /// Picks the first free name from RenamingPattern, or the default pattern when none is set,
    /// counting up from 1. For example, "a.tar.gz" splits at the last dot into "a.tar" and "gz",
    /// giving "a.tar(1).gz", then "a.tar(2).gz" if that exists. Without a dot, {ext} is replaced by
    /// nothing.
    /// </summary>
    private void UpdateNewPath(FileInfoBase dest) {
      string newName = ((TransferOptions)TransferContext.Options).RenamingPattern ?? "{name}({num}).{ext}";

      FileSystem filter = dest.FileSystem;
      string directoryName, name;
      FileSystemPath.SplitPath(dest.FullName, filter.DirectorySeparators, out directoryName, out name);
      string newFileName;
      int lastDot = name.LastIndexOf('.');
      string newNameWithoutExt, extension;
      if (lastDot == -1) {
        newNameWithoutExt = name;
        extension = null;
      } else {
        newNameWithoutExt = name.Substring(0, lastDot);
        // The extension is taken without its dot, since the pattern supplies the dot itself.
        extension = name.Substring(lastDot + 1);
      }

      int counter = 1;
      string fullPath;
      while (true) {
        newFileName = newName.Replace("{name}", newNameWithoutExt).Replace("{ext}", extension).Replace("{num}", counter.ToString());
        fullPath = dest.FileSystem.CombinePath(directoryName, newFileName);
        // Existence is tested on the destination's file system; the loop ends only when a free
        // name is found, and the result is written back into dest.
        if (!filter.FileExists(fullPath))
          break;
        counter++;
      }
      dest.UpdateFullName(fullPath);
    }

    /// <summary>
    /// Transfers a single item.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="tinfo"></param>
    /// <param name="forceModify"></param>
    /// <param name="forceModeValue"></param>
    /// <returns></returns>
    internal virtual int HandleFile(ProgressFileItem item, TransferThreadInfo tinfo, bool forceModify, bool forceModeValue) {
      switch (item.State) {
        case TransferState.DirectoryCreated:
        case TransferState.ItemMoved:
          return 1;
        case TransferState.FileCopyFailed:
        case TransferState.DirectoryCreationFailed:
        case TransferState.ItemMoveFailed:
        case TransferState.ItemSkipped:
          return 0;
        case TransferState.None:
          // Prelisted directories block on their own event until resumed, then honour a pause or
          // stop requested in the meantime.
          if (TransferContext.ItemsPrelisted && item.SourceFileInfo.IsDirectory) {
            // Wait until resume is issued.
            item._ThreadEvent.WaitOne();

            TransferThreadState state = tinfo.State;
            switch (state) {
              case TransferThreadState.Pausing:
                if (!TransferContext.ItemsPrelisted)
                  return 2;
                return 1;
              case TransferThreadState.Stopping:
                return 0;
            }
          }
          break;
      }

      // Children of a skipped or failed directory are settled with zero bytes and reported as
      // processed without any I/O.
      if (item.Parent != null) {
        switch (item.Parent.State) {
          case TransferState.ItemSkipped:
          case TransferState.DirectoryCreationFailed:
          case TransferState.ItemMoveFailed:
            UpdateBytesTransferInfo(item, 0);
            this.OnItemProcessed(new TransferQueueItemProcessedEventArgs(item));
            return 0;
        }
      }

      FileSystem sourceFileSystem = null;
      FileSystem destFileSystem = null;

      // Records whether the item arrived with a destination already set; only such items keep
      // their destination info once the file list is not retained.
      bool fromLocalQueue = (item.DestinationFileInfo != null);
      bool restoreItemState = false, stateChanged = false;

      TransferOptions options = (TransferOptions)this.TransferContext.Options;
      FileSystemTransferStatistics tStatistics = this.TransferContext.TransferStatistics;
      // The loop lets the error handler retry the whole item with continue; every other path
      // leaves through return or the final break.
      while (true) {
        // While dealing with directories, it's important synchronize root directory item state.
        if (item.SourceFileInfo.IsDirectory && multiThreads)
          System.Threading.Monitor.Enter(item.tempLock);

        TransferConfirmReason confReason = TransferConfirmReason.FileTransferFailed;
        try {
          if (!options.Flatten) {
            // Build destination names from source names.
            GetDistinationFileName(item, tinfo);
          } else {
            // With Flatten, every item goes directly into DestinationPath under its own name, and
            // a relative result is rooted at CurrentDirectory, so subfolders are not reproduced.
            string dstfilename2 = TransferContext.DestinationFileSystem.CombinePath(
              TransferContext.DestinationPath, item.SourceFileInfo.Name);
            string fullName = TransferContext.DestinationFileSystem.IsPathRooted(dstfilename2) ?
                  dstfilename2 : TransferContext.DestinationFileSystem.CombinePath
                  (TransferContext.CurrentDirectory, dstfilename2);
            FileInfoBase fiBase = TransferContext.DestinationFileSystem.CreateFileInfo(
                       fullName, dstfilename2, item.SourceFileInfo.IsFile);
            item.DestinationFileInfo = fiBase;
          }

          // Cache the file systems to restore them in the finally block.
          sourceFileSystem = item.SourceFileInfo.FileSystem;
          destFileSystem = item.DestinationFileInfo.FileSystem;

          // ThreadCallback always passes true; TryCreateParentDirectory passes false so the
          // thread's current file systems and current item stay as they are.
          if (forceModify) {
            tinfo._sourceItemList = SetupThreadFileSystem(sourceFileSystem, tinfo, true);
            tinfo._destination = SetupThreadFileSystem(destFileSystem, tinfo, false);
            tinfo._currentItem = item;
          }

          // Use local info instances to avoid synchronization issues.
          item.SourceFileInfo.FileSystem = tinfo._sourceItemList;
          item.DestinationFileInfo.FileSystem = tinfo._destination;

          long bytesToCopy = item.Length;
          // Once stateChanged is set, errors no longer ask the user for a retry in the catch
          // block.
          if (options.RecheckItemExistence) {
            stateChanged = true;
            if (!RecheckExistence(tinfo, item, bytesToCopy))
              return 0;
          }

          // With _CreateParentDirectory the statistics complete the parent chain; otherwise files,
          // and directories in non-recursive mode, get their missing parents created first.
          if (!options.Flatten) {
            // Make sure the parent directory exists at the destination.
            if (item._CreateParentDirectory) {
              tStatistics.UpdateParentForCompletion(tinfo._destination, item.Parent, item.DestinationFileInfo.DirectoryName, this.TransferContext.AsyncOperation);
            } else if (item.Parent != null && !options.TransferDirectoriesAsItems) {
              if (!item.SourceFileInfo.IsDirectory || !options.Recursive) {
                if (!TryCreateParentDirectory(item, tinfo)) {
                  UpdateBytesTransferInfo(item, bytesToCopy);
                  return 0;
                }
              }
            }
          }

          // The pause check comes before any transfer. Prelisted items return 1; others return 2
          // so that ThreadCallback re-runs them after the pause. restoreItemState suppresses the
          // processed event.
          switch (tinfo.State) {
            // Break if the thread is about to pause or stop.
            case TransferThreadState.Pausing:
              restoreItemState = true;
              return this.TransferContext.ItemsPrelisted ? 1 : 2;
            case TransferThreadState.Stopping:
              return 0;
          }

          // For directory items, select handler method.
          if (item.SourceFileInfo.IsDirectory && (!options.TransferDirectoriesAsItems || options.Flatten)) {
            stateChanged = true;
            return HandleDirectory(item, tinfo);
          }

          // Remembers the chosen action; ResumeFileTransfer later sets the copy offsets.
          TransferConfirmNextActions defaultNextAction = TransferConfirmNextActions.Cancel;
          // Stays -1 in Overwrite mode because no lookup is made.
          int fileExists = -1;
          while (true) {
            // A Canceled item being retried after a pause resumes; otherwise the item's own mode
            // wins over the options' mode.
            FileOverwriteMode overwriteMode = (forceModeValue && item.State == TransferState.Canceled ?
                                                FileOverwriteMode.ResumeFileTransfer : (item.FileOverwriteMode != null ? item.FileOverwriteMode.Value : options.FileOverwriteMode));
            if (overwriteMode == FileOverwriteMode.Overwrite)
              break;

            FileInfoBase ffb = Transferrer.GetFile(tinfo._destination, tinfo._sourceItemList, item.DestinationFileInfo.OriginalPath, overwriteMode, this.TransferContext.AsyncOperation);
            if (ffb == null) {
              fileExists = 0;
              break;
            }

            fileExists = 1;
            // The fetched info replaces the planned destination, so later comparisons and renames
            // use the existing file's metadata.
            item.DestinationFileInfo = ffb;
            switch (overwriteMode) {
              case FileOverwriteMode.Skip:
                goto skip_file;
              // Equal sizes skip the file; different sizes overwrite it.
              case FileOverwriteMode.OverwriteFilesWithDifferentSizes:
                if (ffb.Length != item.SourceFileInfo.Length)
                  defaultNextAction = TransferConfirmNextActions.Overwrite;
                else {
                  goto skip_file;
                }
                break;
              // Only equal-length files need checksums: a match skips the file, and a mismatch or
              // a different length overwrites it. A checksum failure is reported with the checksum
              // message.
              case FileOverwriteMode.OverwriteFilesWithDifferentChecksums:
                if (ffb.Length == item.SourceFileInfo.Length) {
                  confReason = TransferConfirmReason.ChecksumCalculationFailed;
                  if (CalculateChecksum(ffb, item.SourceFileInfo)) {
                    goto skip_file;
                  }
                }
                defaultNextAction = TransferConfirmNextActions.Overwrite;
                break;
              // A destination that is the same age or newer, within TimeResolution, is kept.
              case FileOverwriteMode.OverwriteOlderFiles:
                if (FileInfoComparer.CompareTime(ffb.LastWriteTime, item.SourceFileInfo.LastWriteTime, options.TimeResolution) >= 0)
                  goto skip_file;
                defaultNextAction = TransferConfirmNextActions.Overwrite;
                break;
              case FileOverwriteMode.OverwriteNewerFiles:
                if (FileInfoComparer.CompareTime(ffb.LastWriteTime, item.SourceFileInfo.LastWriteTime, options.TimeResolution) <= 0)
                  goto skip_file;
                defaultNextAction = TransferConfirmNextActions.Overwrite;
                break;
              case FileOverwriteMode.OverwriteFilesWithDifferentLastModifiedTime:
                if (FileInfoComparer.CompareTime(ffb.LastWriteTime, item.SourceFileInfo.LastWriteTime, options.TimeResolution) == 0)
                  goto skip_file;
                defaultNextAction = TransferConfirmNextActions.Overwrite;
                break;
              // For example, a 1000-byte source over a 400-byte destination resumes from byte 400;
              // equal lengths skip; a larger destination leaves the action at Cancel, so the file
              // is copied again from the start without offsets.
              case FileOverwriteMode.ResumeFileTransfer:
                if (item.SourceFileInfo.Length > ffb.Length) {
                  defaultNextAction = TransferConfirmNextActions.ResumeFileTransfer;
                  break;
                } else if (item.SourceFileInfo.Length == ffb.Length)
                  goto skip_file;
                else {
                  // File is currently larger at the destination than the source. It'll be overwritten with the source.
                  break;
                }
              // The comparer returns one result per candidate; 0 for the single candidate means
              // the files match and the copy is skipped.
              case FileOverwriteMode.CustomCompare:
                if (options.Comparer == null)
                  throw new ArgumentException("CustomCompare mode selected but the custom Comparer is null.");
                if (options.Comparer.Compare(item.SourceFileInfo, new FileInfoBase[] { ffb })[0] == 0)
                  goto skip_file;
                break;
              // Offers size, date, checksum and resume choices only for files, and only where both
              // file systems support them.
              case FileOverwriteMode.Confirm:
                string copyQuestion = String.Format("File '{0}' already exists.", ffb.FullName);
                TransferConfirmNextActions actions = TransferConfirmNextActions.Overwrite | TransferConfirmNextActions.Rename | TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel;
                if (item.SourceFileInfo.IsFile) {
                  actions |= TransferConfirmNextActions.OverwriteFilesWithDifferentSizes | TransferConfirmNextActions.OverwriteOlderFiles;
                  // Checksums will be used only if they are supported on both file systems.
                  if (FileSystem.GetCommonChecksumAlgorithms(item.SourceFileInfo.FileSystem, item.DestinationFileInfo.FileSystem) != null) {
                    actions |= TransferConfirmNextActions.OverwriteFilesWithDifferentChecksums;
                  }
                  // Resuming is offered only if the source is larger than the destination and both file systems support it.
                  if (item.SourceFileInfo.Length > ffb.Length && (tinfo._destination.FileSystemFeatures & FileSystemFeatures.ResumeCopyFrom) != 0 &&
                      (tinfo._sourceItemList.FileSystemFeatures & FileSystemFeatures.ResumeCopyTo) != 0)
                    actions |= TransferConfirmNextActions.ResumeFileTransfer;
                }

                TransferConfirmEventArgs conf = new TransferConfirmEventArgs(this.TransferContext.AsyncOperation, copyQuestion, item, tinfo._sourceItemList,
                  item.SourceFileInfo, tinfo._destination, ffb, TransferConfirmNextActions.Cancel, actions, null, TransferConfirmReason.FileAlreadyExists);

                TransferConfirmEventArgs.RaiseTransferConfirmAndUpdateStats(conf);
                defaultNextAction = conf.NextAction;
                // Retry fetches the destination again before asking anew.
                if (conf.NextAction == TransferConfirmNextActions.Retry)
                  continue;

                stateChanged = true;
                // A rename without an explicit name falls back to RenamingPattern, which rewrites
                // ffb, now the item's destination info; either way the loop checks the new name.
                if (conf.NextAction == TransferConfirmNextActions.Rename) {
                  if (conf.NewName == null) {
                    if (((TransferOptions)this.TransferContext.Options).RenamingPattern != null) {
                      UpdateNewPath(ffb);
                      continue;
                    }
                    throw new FileSystemException("Neither new name for the file nor renaming pattern is set.", null, FileSystemExceptionStatus.FileAlreadyExists);
                  }
                  item.DestinationFileInfo.UpdateFullName(tinfo._destination.CombinePath(item.DestinationFileInfo.DirectoryName, conf.NewName));
                  continue;
                } else if (conf.NextAction == TransferConfirmNextActions.Cancel) {
                  item.State = TransferState.Canceled;
                  throw new FileSystemItemAlreadyExistsException(ffb);
                } else if (conf.NextAction == TransferConfirmNextActions.Overwrite || conf.NextAction == TransferConfirmNextActions.ResumeFileTransfer)
                  break;
                else if ((conf.NextAction & TransferConfirmNextActions.OverwriteFilesWithDifferentSizes) != 0) {
                  if (ffb.Length != item.SourceFileInfo.Length)
                    break;
                  goto skip_file;
                } else if ((conf.NextAction & TransferConfirmNextActions.OverwriteOlderFiles) != 0) {
                  if (ffb.LastWriteTime < item.SourceFileInfo.LastWriteTime)
                    break;
                  goto skip_file;
                } else if ((conf.NextAction & TransferConfirmNextActions.OverwriteFilesWithDifferentChecksums) != 0) {
                  if (ffb.Length != item.SourceFileInfo.Length || !CalculateChecksum(ffb, item.SourceFileInfo))
                    break;
                  goto skip_file;
                }

                // Any other answer, such as Skip, keeps the existing file.
                goto skip_file;
              // Rename mode never overwrites; it always moves to a free name and checks that name
              // again.
              case FileOverwriteMode.Rename:
                UpdateNewPath(ffb);
                continue;
              default:
                break;
            }

            break;
          }

          // With TryRenameDirectory the item is moved by RenameFile instead of being copied.
          if (!options.TryRenameDirectory) {
            // Resume transfer.
            if (defaultNextAction == TransferConfirmNextActions.ResumeFileTransfer) {
              // A resume needs the destination to exist; when it has not been looked up yet, it is
              // refreshed here.
              if (fileExists == -1) {
                fileExists = (item.DestinationFileInfo.RefreshSync(this.TransferContext.AsyncOperation) ? 1 : 0);
              }

              if (fileExists == 0) {
                throw new FileSystemItemNotFoundException(item.DestinationFileInfo);
              }

              // Init source and destination offset to tell the copy process that it should resume.
              item.DestinationOffset = item.SourceOffset = item.DestinationFileInfo.Length;
              // On a resume after a pause (forceModeValue) the existing bytes are not added to the
              // skipped total.
              if (!forceModeValue) {
                TransferContext.TransferStatistics.TotalBytesSkipped += item.DestinationOffset;
              }
            }

            stateChanged = true;
            // A negative result means the copy did not happen; the skipped bytes added for the
            // resume are taken back and the item is skipped.
            long result = FileSystem.CopyToSync(item, TransferContext.AsyncOperation);
            stateChanged = false;

            if (result < 0) {
              if (defaultNextAction == TransferConfirmNextActions.ResumeFileTransfer && !forceModeValue)
                TransferContext.TransferStatistics.TotalBytesSkipped -= item.DestinationOffset;
              goto skip_file;
            }

            tStatistics.UpdateByFileCopied();
            // MoveFile deletes the source only after the copy has succeeded.
            if (options.MoveFiles) {
              stateChanged = true;
              MoveFile(item, tinfo);
              stateChanged = false;
            }
          } else {
            stateChanged = true;
            bool retVal = RenameFile(item, fileExists, tinfo);
            stateChanged = false;

            if (!retVal) {
              goto skip_file;
            }
          }

          // The skip_file label settles the item's full length as done; control then leaves the
          // try, and the method still returns 1.
          return 1;
        skip_file:
          UpdateBytesTransferInfo(item, bytesToCopy);
        } catch (Exception ex) {
          // The message names checksums, renaming or copying to match the step that failed.
          item.Error = ex;
          FileSystemOperationCanceledException canceledException = ex as FileSystemOperationCanceledException;
          string excepMsg = string.Format(confReason == TransferConfirmReason.ChecksumCalculationFailed ? "Cannot calculate checksums for '{0}' and '{1}' file." : (options.TryRenameDirectory ? "Failed to rename file '{0}' to '{1}'." : "Failed to copy file '{0}' to '{1}'."),
            item.SourceFileInfo.FullName, item.DestinationFileInfo != null ? item.DestinationFileInfo.FullName : null);
          FileSystemException fsException = ex as FileSystemException;
          // An existing FileSystemException is reused only when it already names both items;
          // otherwise it is wrapped as a TransferFailed error.
          if (fsException == null || fsException.SourceItem == null || fsException.DestinationItem == null) {
            fsException = new FileSystemException(excepMsg, ex, FileSystemExceptionStatus.TransferFailed, false, item);
          }
          TransferContext.TransferStatistics.LastException = fsException;

          // The user is asked only when nothing has been changed yet and the error is not a
          // cancellation.
          if (!stateChanged && canceledException == null) {
            // Give a chance to user to react, but exclude cancellation exceptions.
            TransferConfirmNextActions defaultNextAction = TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel;
            TransferConfirmEventArgs conf = new TransferConfirmEventArgs(this.TransferContext.AsyncOperation, excepMsg, item, tinfo._sourceItemList ?? item.SourceFileInfo.FileSystem,
              item.SourceFileInfo, tinfo._destination ?? item.DestinationFileInfo.FileSystem, item.DestinationFileInfo, TransferConfirmNextActions.Cancel, defaultNextAction, ex, confReason);
            TransferConfirmEventArgs.RaiseTransferConfirmAndUpdateStats(conf);

            // Skip counts the item's full length and finishes it; Retry reruns the loop after
            // finally has released the lock and restored the file systems.
            switch (conf.NextAction) {
              case TransferConfirmNextActions.Skip:
                TransferContext.TransferStatistics.UpdateBytesTransferInfo(item, item.Length);
                return 1;
              case TransferConfirmNextActions.Retry:
                continue;
            }

            // Cancel rethrows unless the context collects errors per thread.
            if (conf.NextAction == TransferConfirmNextActions.Cancel && !TransferContext.HandleError)
              throw fsException;
          }

          // With no worker threads, errors reach the caller directly.
          if (this.InternalInvokedCopyFromThreadsCount == 0) {
            if (canceledException != null)
              throw canceledException;
            else
              throw fsException;
          }

          // An item cancelled by a pause is run again later (return 2), unless it already finished
          // copying or the items were prelisted.
          if (canceledException != null) {
            if (tinfo.State == TransferThreadState.Pausing || tinfo.State == TransferThreadState.Paused) {
              // If the thread is paused and the item has been canceled, the item is processed again later.
              if (item.State != TransferState.FileCopied && !TransferContext.ItemsPrelisted) {
                restoreItemState = true;
                return 2;
              }
            }
          }

          // With HandleError the exception is kept for ThrowOnErrorInTransfer and this worker
          // stops.
          if (TransferContext.HandleError) {
            WriteLine(TraceEventType.Transfer, "Thread " + tinfo.ThreadId + " has error: " + ex);
            tinfo.Exceptions.Add(fsException);
            tinfo.State = TransferThreadState.Stopping;
            return 0;
          }

          // Otherwise the item is marked failed and the worker goes on to the next item; a
          // cancellation not handled above leaves the catch and the method returns 1.
          if (canceledException == null) {
            WriteLine(TraceEventType.Transfer, "Error: " + ex);
            if (item.State != TransferState.FileCopied)
              item.State = TransferState.FileCopyFailed;

            tinfo.Exceptions.Add(fsException);
            return 0;
          }
        } finally {
          // Restores the file systems replaced by per-thread instances, even when an exception
          // escapes.
          item.SourceFileInfo.FileSystem = sourceFileSystem;
          if (item.DestinationFileInfo != null)
            item.DestinationFileInfo.FileSystem = destFileSystem;

          // Files always raise ItemProcessed; directories raise it only on error, and items that
          // will be retried do not raise it.
          if (!restoreItemState) {
            if (!item.SourceFileInfo.IsDirectory || item.Error != null)
              OnItemProcessed(new TransferQueueItemProcessedEventArgs(item));
          }

          if (item.SourceFileInfo.IsDirectory && multiThreads)
            System.Threading.Monitor.Exit(item.tempLock);

          // Without RetainFileList, finished items are removed from the list and lose any
          // destination info they did not arrive with.
          if (!this.TransferContext.Options.RetainFileList) {
            if (!fromLocalQueue)
              item.DestinationFileInfo = null;

            // Remove from lists.
            if (TransferContext.TransferStatistics.FileList != null)
              TransferContext.TransferStatistics.FileList.MarkAsRemoved(item);
          }
        }

        break;
      }

      return 1;
    }

    /// <summary>
    /// Returns true when the checksums match. The preferred type is used when both sides support
    /// it, compared with case-sensitive string equality. Otherwise, if fallback is allowed, the
    /// common types are tried from the highest enum value down, ignoring case, and true is returned
    /// on the first match.
    /// </summary>
    private bool CalculateChecksum(FileInfoBase ffb, FileInfoBase fileInfoBase) {
      List<FileChecksumType> commonChecksumTypes = FileSystem.GetCommonChecksumAlgorithms(ffb.FileSystem, fileInfoBase.FileSystem);
      // Throws when the two file systems share no checksum type at all.
      if (commonChecksumTypes == null) {
        // Each file system has no common checksum type.
        throw new FileSystemNotSupportedException(null, "Source and destination file do not support checksum types in common.");
      }

      TransferOptions conf = (TransferOptions)TransferContext.Options;
      for (int i = 0; i < commonChecksumTypes.Count; i++) {
        FileChecksumType commonChecksumType = commonChecksumTypes[i];
        if (commonChecksumType == conf.PreferredChecksumType) {
          return (fileInfoBase.GetChecksum(conf.PreferredChecksumType) ==
            ffb.GetChecksum(conf.PreferredChecksumType));
        }
      }

      // Without fallback, a preferred type that is not shared is an error rather than a mismatch.
      if (!conf.AutoSelectFallbackChecksumAlgorithm) {
        throw new FileSystemNotSupportedException(null, String.Format("Either source or destination file system doesn't support the preferred checksum '{0}'.", conf.PreferredChecksumType));
      }

      // Try other checksum types starting from the most robust one.
      commonChecksumTypes.Sort();

      for (int i = commonChecksumTypes.Count - 1; i >= 0; i--) {
        FileChecksumType commonChecksumType = commonChecksumTypes[i];
        if (String.Compare(fileInfoBase.GetChecksum(commonChecksumType), ffb.GetChecksum(commonChecksumType), StringComparison.OrdinalIgnoreCase) == 0)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Works upwards from a directory item. Once all expected children are done and deletion is on,
    /// the operation removes the directory; on success it is counted, the parent's finished-child
    /// counter goes up and the parent is checked the same way, while a failed removal counts a
    /// skip. Otherwise, once ChildrenCount is reached, the item and its completed ancestors are
    /// marked skipped. For example, a folder expecting 2 children is removed when its second file
    /// is moved.
    /// </summary>
    internal static void UpdateCompletedCount(ProgressFileItem newItem, FileSystemOperation arg, bool deleteEmptyDirectories, bool directorySkipped, bool includeRoot) {
      // The root-level item is ignored unless includeRoot is set.
      if ((!includeRoot && newItem.Level == RootLevel))
        return;

      if (newItem.CurrentChildrenCount == newItem.ExpectedChildrenCount && deleteEmptyDirectories != false) {
        // The same operation object is reused for each ancestor, pointed at that ancestor's item
        // and path.
        arg.ProgressItem = newItem;
        arg.SetSourcePath(newItem.SourceFileInfo.FullName);
        if (FileSystem.ExecCommand(arg)) {
          if (!directorySkipped)
            if (!includeRoot || newItem.Level != RootLevel)
              newItem.TransferStatistics.UpdateByDirectoryCreated();

          if (newItem.Parent != null) {
            newItem.Parent.CurrentChildrenCount++;
            // Ancestors are always treated as not skipped, whatever the caller passed for this
            // item.
            UpdateCompletedCount(newItem.Parent, arg, deleteEmptyDirectories, false, includeRoot);
            return;
          }
        } else if ((!directorySkipped && (!includeRoot || newItem.Level != RootLevel))) {
          newItem.TransferStatistics.UpdateByDirectorySkip();
          return;
        }
      } else if (newItem.CurrentChildrenCount == newItem.ChildrenCount) {
        // Mark all empty item's parents as skipped.
        for (ProgressFileItem parent = newItem; parent != null && (includeRoot || parent.Level != RootLevel) && parent.CurrentChildrenCount == parent.ChildrenCount; parent = parent.Parent) {
          // One directory skip is counted per ancestor marked.
          newItem.TransferStatistics.UpdateByDirectorySkip();
          parent.State = TransferState.ItemSkipped;
        }
      }
    }

    /// <summary>
    /// Check if some has left and clean if no item was left.
    /// </summary>
    /// <param name="newItem"></param>
    /// <param name="fs"></param>
    /// <param name="aop"></param>
    /// <param name="confirm"></param>
    /// <param name="directorySkipped"></param>
    /// <param name="includeRoot"></param>
    internal void CheckDirectoryEmptiness(ProgressFileItem newItem, FileSystem fs, System.ComponentModel.AsyncOperation aop,
      bool confirm, bool directorySkipped, bool includeRoot) {
      // Wraps the directory removal in a DeleteEmptyDirectoryOperation whose confirm flag decides
      // whether the user is asked first.
      UpdateCompletedCount(newItem, new DeleteEmptyDirectoryOperation(null, true, aop, fs, newItem, confirm), ((TransferOptions)(TransferContext.Options)).DeleteEmptyDirectories,
        directorySkipped, includeRoot);
    }

    /// <summary>
    /// Checks whether all threads are in one of the states provided.
    /// </summary>
    /// <param name="states"></param>
    /// <param name="currentThreadInfo"></param>
    /// <returns></returns>
    internal virtual bool AreAllThreadsInState(TransferThreadState states, TransferThreadInfo currentThreadInfo) {
      // states is a set of flags; a thread matches when its state is any of them, and the calling
      // thread is left out.
      for (int i = 0; i < TransferContext.Threads.Count; i++) {
        TransferThreadInfo info = TransferContext.Threads[i];
        if (info != currentThreadInfo && (states & TransferContext.Threads[i].State) == 0)
          return false;
      }

      return true;
    }

    /// <summary>
    /// Stops the thread if all other threads are stopped or idle, otherwise waits for the resume signal.
    /// </summary>
    /// <param name="info"></param>
    internal void FileTransferEndPendingChecklist(TransferThreadInfo info) {
      // When every other worker is Stopped or Idle the transfer is over and this worker stops.
      // Otherwise it blocks on mnlResume and checks again after waking.
      if (AreAllThreadsInState(TransferThreadState.Stopped | TransferThreadState.Idle, info)) {
        info.State = TransferThreadState.Stopping;
        return;
      }

      info.mnlResume.WaitOne();
      if (AreAllThreadsInState(TransferThreadState.Stopped | TransferThreadState.Idle, info)) {
        info.State = TransferThreadState.Stopping;
      }
    }

    /// <summary>
    /// Called when the queue is empty: the worker goes Idle and then either stops or waits.
    /// </summary>
    internal virtual void SignalThreadState(TransferThreadInfo info) {
      info.State = TransferThreadState.Idle;
      FileTransferEndPendingChecklist(info);
    }

    /// <summary>
    /// The worker reports Paused and blocks in the checklist until it is resumed, or stops when the
    /// others are finished.
    /// </summary>
    internal virtual void SignalThreadPause(TransferThreadInfo info) {
      info.State = TransferThreadState.Paused;
      FileTransferEndPendingChecklist(info);
    }

    /// <summary>
    /// The final state, which WaitAll and AreAllThreadsInState treat as done.
    /// </summary>
    internal virtual void SignalThreadStop(TransferThreadInfo info) {
      info.State = TransferThreadState.Stopped;
    }

    /// <summary>
    /// Worker loop: honour a stop, then a pause, then pop an item or idle, then process it. After
    /// each item the worker leaves if more threads exist than were requested.
    /// </summary>
    internal void ThreadCallback(object info) {
      TransferThreadInfo tinfo = (TransferThreadInfo)info;

      while (true) {
        // If thread will end, set the state.
        if (tinfo.State == TransferThreadState.Stopping) {
          WriteLine(TraceEventType.Transfer, String.Format("Transfer thread {0} quits on stop.", tinfo.ThreadId));
          SignalThreadStop(tinfo);
          return;
        }

        // Pause on signal.
        if (tinfo.State == TransferThreadState.Pausing) {
          WriteLine(TraceEventType.Transfer, String.Format("Transfer thread {0} paused.", tinfo.ThreadId));
          SignalThreadPause(tinfo);
          WriteLine(TraceEventType.Transfer, String.Format("Transfer thread {0} waked up from the previous pause.", tinfo.ThreadId));
          // A stop requested during the pause is handled by the check at the top of the loop.
          if (tinfo.State == TransferThreadState.Stopping)
            continue;
        }

        ProgressFileItem item;
        // Wait if queue is empty (on signal).
        if ((item = this.TransferContext.TransferStatistics.PopOrWaitUntilItemAdded()) == null) {
          // Currently idle to tell that its waiting for an item or event.
          if (tinfo.State == TransferThreadState.Idle || tinfo.State == TransferThreadState.Processing)
            SignalThreadState(tinfo);
          continue;
        }

        // Signal for no wait.
        tinfo.State = TransferThreadState.Processing;
        bool forceModify = false;
        bool stopRequested = false;
        while (true) {
          // The first attempt passes forceModify as false for the forceModeValue argument; after a
          // pause it becomes true, so the interrupted item resumes rather than applying its
          // overwrite mode again.
          int result = HandleFile(item, tinfo, true, forceModify);
          if (result != 2)
            break;
          else {
            WriteLine((ITraceSource)tinfo._sourceItemList, TraceEventType.Transfer,
                String.Format("Transfer thread {0} paused by user. Waiting to process the canceled item again.",
                tinfo.ThreadId));
            // Result 2 means a pause interrupted the item; the worker parks until resumed, then
            // retries the same item.
            SignalThreadPause(tinfo);

            WriteLine((ITraceSource)tinfo._sourceItemList, TraceEventType.Transfer,
                String.Format("Transfer thread {0} waked up from a paused state. New state {1}",
                tinfo.ThreadId, tinfo.State));
            if (tinfo.State == TransferThreadState.Stopping) {
              stopRequested = true;
              break;
            }

            // Pause caused a canceled operation, so the item is transferred again.
            WriteLine((ITraceSource)tinfo._sourceItemList, TraceEventType.Transfer,
                String.Format("Transfer thread {0} retry transferring file {1}",
                tinfo.ThreadId, item.SourceFileInfo.FullName));

            forceModify = true;
          }
        }

        // The stop is handled at the top of the loop.
        if (stopRequested)
          continue;

        tinfo._currentItem = null;
        lock (TransferContext.Threads) {
          // For example, with four threads but only three requested, the next worker to finish an
          // item marks itself Stopped and leaves the list, which brings the count back to three.
          if (InternalInvokedCopyFromThreadsCount < TransferContext.Threads.Count) {
            tinfo.State = TransferThreadState.Stopped;
            TransferContext.Threads.Remove(tinfo);
            break;
          }
        }
      }
    }

    #endregion Thread methods.
  }
}
