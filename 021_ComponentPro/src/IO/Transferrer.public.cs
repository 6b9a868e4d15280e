using System;
using System.Collections.Generic;
using ComponentPro.Diagnostics;
using System.Threading;

namespace ComponentPro.IO
{
    /// <summary>
    /// Represents the base class for file transfer and deletion operations. You cannot instantiate objects of this class directly.
    /// </summary>
    public abstract partial class Transferrer : IDisposable
    {
        /// <summary>
        /// Thread ids are the start value plus the thread's index in the list, so removing threads
        /// can let a later thread reuse an id.
        /// </summary>
        internal int _nextThreadId;
        private bool multiThreaded;
        internal int _maxThreadCount;
        internal TransferGlobalInfo _globalTransferInfo;
        internal ITraceSource _owner;

        /// <summary>
        /// In multi-threaded mode, adding an item to the file list wakes one idle worker. In
        /// single-threaded mode no such handler is attached.
        /// </summary>
        protected Transferrer(ITraceSource owner, int threadIdStart, bool multiThreads)
        {
            _owner = owner;
            _nextThreadId = threadIdStart;
            _globalTransferInfo = new TransferGlobalInfo(owner);
            _globalTransferInfo.TransferStatistics = new FileSystemTransferStatistics();
            _globalTransferInfo.TransferStatistics.GlobalTransferInfo = _globalTransferInfo;
            if (multiThreads)
            {
                // Subscribed before any thread exists, so items queued before threads are added
                // leave no idle worker to wake until threads start.
                _globalTransferInfo.TransferStatistics.FileList.ItemAdded += new Action<ProgressFileItem>(FileList_ItemAdded);
            }
            multiThreaded = multiThreads;
        }

        internal void WriteDiag(TraceEventType eventType, string description)
        {
            XTrace.WriteLine(_owner, eventType, GetType().Name, description);
        }

        internal void WriteDiag(TraceEventType eventType, string description, params object[] args)
        {
            this.WriteDiag(eventType, string.Format(description, args));
        }

        internal void WriteDiag(ITraceSource eTraceSource, TraceEventType eventType, string description)
        {
            XTrace.WriteLine(eTraceSource, eventType, GetType().Name, description);
        }

        /// <summary>
        /// Occurs when a file or directory is processed by the TransferQueue, whether it is transferred, skipped or deleted.
        /// </summary>
        public event EventHandler<TransferQueueItemProcessedEventArgs> ItemProcessed;

        /// <summary>
        /// Raises the <see cref="ItemProcessed"/> event.
        /// </summary>
        protected virtual void OnItemProcessed(TransferQueueItemProcessedEventArgs e)
        {
            if (ItemProcessed != null)
                ItemProcessed(this, e);
        }

        /// <summary>
        /// Raises the thread budget by newThreadCount and creates that many workers. With
        /// resumeAfterStart false they stay Stopped and unstarted.
        /// </summary>
        internal virtual void IncreaseThreadCountHelper(int newThreadCount, bool resumeAfterStart)
        {
            // The budget is raised before the threads are added. A running worker compares it with
            // the list size and removes itself when the list is larger.
            _maxThreadCount += newThreadCount;
            for (int i = 0; i < newThreadCount; i++)
            {
                TransferThreadInfo newThreadInfo = new TransferThreadInfo(new Action<object>(RunTransferLogic));
                // For example, with a start of 10 and 3 existing threads, the new thread gets id
                // 13.
                newThreadInfo.ThreadId = _nextThreadId + _globalTransferInfo.ThreadList.Count;
                _globalTransferInfo.ThreadList.Add(newThreadInfo);
                if (resumeAfterStart)
                {
                    newThreadInfo.State = TransferThreadState.Processing;
                    newThreadInfo.ThreadMainLogicOperation.Start(newThreadInfo);
                }
                else
                {
                    newThreadInfo.State = TransferThreadState.Stopped;
                }
            }
        }

        /// <summary>
        /// Suspends all transfer and deleting threads.
        /// </summary>
        public virtual void Stop()
        {
            _globalTransferInfo.ThreadList.Suspend(TransferThreadState.Pausing);
        }

        /// <summary>
        /// Stops all transfer operations, deletes the file list and aborts file transfers and directory deletion in progress.
        /// </summary>
        public void Clear()
        {
            // Threads are paused first so that Wait only has to wait until each one is Paused,
            // Stopped or Idle before the statistics are cleared.
            this.Stop();
            this.Wait(false);
            _globalTransferInfo.TransferStatistics.ClearQuiet();
        }

        /// <summary>
        /// Waits until all transfer and deleting threads have completed transfers or deletions.
        /// </summary>
        /// <param name="waitForCompletion">Determines whether the wait is until the last thread quits, or until the last threads pauses. Set it to true if you call this method after you add all the items to the TransferQueue.</param>
        public virtual void Wait(bool waitForCompletion)
        {
            _globalTransferInfo.ThreadList.WaitAll(waitForCompletion);
        }

        /// <summary>
        /// Resets the file transfer.
        /// </summary>
        public void Reset()
        {
            Stop();
            // Only the statistics object is replaced. The thread list stays, and the new statistics
            // get the same global-info link, options and file-list handler.
            var options = _globalTransferInfo.Options;
            _globalTransferInfo.TransferStatistics = new FileSystemTransferStatistics();
            _globalTransferInfo.TransferStatistics.GlobalTransferInfo = _globalTransferInfo;
            _globalTransferInfo.Options = options;
            if (multiThreaded)
            {
                _globalTransferInfo.TransferStatistics.FileList.ItemAdded += new Action<ProgressFileItem>(FileList_ItemAdded);
            }
        }

        /// <summary>
        /// Sorts the file list in ascending or descending order.
        /// </summary>
        /// <param name="ascending">true for ascending order, false for descending order.</param>
        public void Sort(bool ascending)
        {
            this._globalTransferInfo.TransferStatistics.FileList.Sort(ascending);
        }

        /// <summary>
        /// Sorts the file list based on a custom comparer.
        /// </summary>
        /// <param name="comparer">The custom comparer.</param>
        public void Sort(IComparer<ProgressFileItem> comparer)
        {
            this._globalTransferInfo.TransferStatistics.FileList.Sort(comparer);
        }

        /// <summary>
        /// Only shrinks the list. It removes from the end, takes only threads that are not actively
        /// Processing or whose thread is no longer alive, and stops once the count is reached. If
        /// too many threads are busy, more than count may remain.
        /// </summary>
        internal void SetThreadCount(int count)
        {
            if (_globalTransferInfo.ThreadList.Count > count)
            {
                for (int i = _globalTransferInfo.ThreadList.Count - 1; i >= 0; i--)
                {
                    TransferThreadInfo threadInfo = _globalTransferInfo.ThreadList[i];
                    if (threadInfo.State != TransferThreadState.Processing || !threadInfo.ThreadMainLogicOperation.IsAlive)
                    {
                        if (threadInfo.ThreadMainLogicOperation.IsAlive)
                        {
                            threadInfo.ThreadMainLogicOperation.Abort();
                        }
                        _globalTransferInfo.ThreadList.RemoveAt(i);

                        if (_globalTransferInfo.ThreadList.Count == count)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes this instance of the Transferrer class.
        /// </summary>
        public virtual void Dispose()
        {
            WriteDiag(TraceEventType.Verbose, "Disposing Transferrer");
            for (int i = 0; i < _globalTransferInfo.ThreadList.Count; i++)
            {
                TransferThreadInfo threadInfo = _globalTransferInfo.ThreadList[i];
                // Every thread is marked for stopping and its transfers are cancelled. Only threads
                // that are not Running are reported as woken.
                threadInfo.State = TransferThreadState.Stopping;
                // Only the destination is checked for null, so the source file system is
                // assumed to be set whenever the destination is.
                if (threadInfo.DestinationFileSystem != null)
                {
                    threadInfo.DestinationFileSystem.Cancel();
                    threadInfo.SourceFileSystem.Cancel();
                }
                if (threadInfo.ThreadMainLogicOperation.ThreadState != ThreadState.Running)
                {
                    WriteDiag(TraceEventType.Verbose, string.Format("Waking up thread {0} on disposal", threadInfo.ThreadId));
                }
            }
        }
    }
}
