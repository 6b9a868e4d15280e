using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using ComponentPro.Diagnostics;


namespace ComponentPro.IO {
	#region class TransferQueueStateChangedEventArgs

	/// <summary>
	/// Provides data for the <see cref="TransferQueue.StateChanged"/> event.
	/// </summary>
	public class TransferQueueStateChangedEventArgs : EventArgs {
		private TransferQueueState oldState;
		private TransferQueueState newState;

		/// <summary>
		/// Internal so only the queue can create these; both states are captured before the event
		/// is raised.
		/// </summary>
		internal TransferQueueStateChangedEventArgs(TransferQueueState oldState, TransferQueueState newState) {
			this.oldState = oldState;
			this.newState = newState;
		}

		/// <summary>
		/// Gets the old state of the <see cref="TransferQueue"/>.
		/// </summary>
		public TransferQueueState OldState {
			get { return oldState; }
		}
		/// <summary>
		/// Gets the new state of the <see cref="TransferQueue"/>.
		/// </summary>
		public TransferQueueState State {
			get { return newState; }
		}
	}

	#endregion

	#region class TransferQueueItemProcessedEventArgs

	/// <summary>
	/// Provides data for both <see cref="P:TransferQueue.ItemCompleted"/>
	/// and <see cref="P:TransferQueue.ItemCanceled"/> events.
	/// </summary>
	public class TransferQueueItemProcessedEventArgs : EventArgs {
		private ProgressFileItem fileItem;

		/// <summary>
		/// The same item reference is passed on, not a copy, so handlers see later changes to it.
		/// </summary>
		internal TransferQueueItemProcessedEventArgs(ProgressFileItem fileItem) {
			this.fileItem = fileItem;
		}

		/// <summary>
		/// Gets the transfer item that has been processed.
		/// </summary>
		public ProgressFileItem Item {
			get { return fileItem; }
		}
	}
	#endregion

#if TRANSFER_QUEUE // left out of the build: nothing creates a TransferQueue, and it is written against another Transferrer (GetWorkingFileSystem, OnTransferBeginning, TransferHelper, ...)
	/// <summary>
	/// Represents an object that holds information about the transfer queue's state and
	/// also provides an interface for processing an on-demand transfer queue.
	/// </summary>
	public class TransferQueue : Transferrer, ITraceSource {
		#region class FileSystemManager

		// Using this class ensures that threads will reuse free cloned remote file system objects.
		// The class handles connection and initialization of the cloned file system objects
		// and closes connections that stay idle for too long.
		private sealed class FileSystemManager : IDisposable
		{
			/// <summary>
			/// A null trace is accepted; the queue constructor passes null.
			/// </summary>
			internal FileSystemManager(ITraceSource trace) {
				this.trace = trace;
			}
			/// <summary>
			/// Tracks one clone of a remote file system: which original it came from, when it was
			/// last released (ticks) and whether another thread may take it.
			/// </summary>
			private sealed class FileSystemInfo
			{
				public FileSystem original;
				public FileSystem clone;
				public int ticks;
				public bool isFree;
			}

			private List<FileSystemInfo> fileSystems = new List<FileSystemInfo>();
			
			private bool disposed;
			private bool isFinalizing;
			private ITraceSource trace;
			/// <summary>
			/// In milliseconds; a free clone is disconnected once it has been idle longer than
			/// this, as checked about once a second.
			/// </summary>
			public int IdleConnectionClosingTime = 60000;

			/// <summary>
			/// Returns a clone of a remote file system for the given thread, reusing a free,
			/// non-busy clone of the same original before creating a new one.
			/// </summary>
			public FileSystem ObtainFileSystem(FileSystem original, int threadId, bool isManualBackupThread) {

				IRemoteFileSystem remoteFileSystem = original as IRemoteFileSystem;
				// Non-remote file systems are always shared directly. The browsing thread also
				// uses the original directly when it is not busy, so no extra connection is
				// opened.
				if (remoteFileSystem == null || isManualBackupThread && !remoteFileSystem.IsBusy) {
					return original;
				}
				FileSystemInfo myfs;
				lock (fileSystems) {
					for (int i = 0; i < fileSystems.Count; i++) {
						myfs = fileSystems[i];
						// A clone is reused only if it was made from this exact original, is not
						// busy and was released through FreeFileSystem.
						if (myfs.original == original && !((IRemoteFileSystem)myfs.clone).IsBusy && myfs.isFree) {
							myfs.isFree = false;
							myfs.clone.ThreadId = threadId;
							return myfs.clone;
						}
					}
					// A new entry is created with isFree false, so no other thread can take this
					// clone while it is still connecting.
					myfs = new FileSystemInfo();
					myfs.original = original;
					FileSystem clone = original.Clone();
					myfs.clone = clone;
					clone.ThreadId = threadId;
					// The entry is added inside the lock, but the connection is made after the
					// lock is released so a slow connect does not block other threads.
					fileSystems.Add(myfs);
				}
				// Connects the clone and copies the original's current directory so relative paths
				// resolve the same way on both.
				myfs.clone.EnsureFileSystem(null, null, null);
				myfs.clone.SetCurrentDirectory(original.GetCurrentDirectory());
				myfs.ticks = Environment.TickCount;
				// The idle-cleanup thread starts only once, on the first clone created;
				// isFinalizing records that it is running.
				if (!isFinalizing) {
					Thread cleanupThread = new Thread(new ThreadStart(ConnectionManagement));
					cleanupThread.Start();
					isFinalizing = true;
				}
				return myfs.clone;
			}

			/// <summary>
			/// Marks the clones in remoteFileSystems as free (on true) or busy. Null entries and
			/// file systems that are not clones never match. Every match is updated.
			/// </summary>
			public bool FreeFileSystem(bool on, params FileSystem[] remoteFileSystems) {
				bool found = false;
				lock (fileSystems) {
					for (int i = 0; i < fileSystems.Count; i++) {
						FileSystemInfo info = fileSystems[i];
						for (int j = 0; j < remoteFileSystems.Length; j++) {
							FileSystem fileSystem = remoteFileSystems[j];
							if (info.clone == fileSystem) {
								info.isFree = on;

								if (on) {
									// Releasing a clone resets its idle timer, so the idle timeout
									// counts from release, not from creation.
									info.ticks = Environment.TickCount;
								}
								found = true;
							}
						}
					}
				}
				return found;
			}

			private void ConnectionManagement() {
				while (!disposed) {
					lock (fileSystems) {
						for (int i = 0; i < fileSystems.Count; i++) {
							FileSystemInfo info = fileSystems[i];
							// Environment.TickCount wraps around after about 24.9 days, but the
							// subtraction stays correct across a wrap as long as the idle time is
							// under that.
							if (info.isFree && Environment.TickCount - info.ticks > IdleConnectionClosingTime ) {
								((IRemoteFileSystem)info.clone).Disconnect();
								// Nested lock on the same object re-enters on the same thread, so
								// it adds no extra exclusion.
								lock (fileSystems) {
									fileSystems.RemoveAt(i);
									// Decrementing keeps the index correct after RemoveAt shifts
									// the later entries down.
									i--;
								}
							}
						}
					}  // end lock
					// Polls once a second until Dispose sets disposed; a clone can stay connected
					// up to about a second past the timeout.
					Thread.Sleep(1000);
				}
			}

			public void Dispose() {
				// Setting this first makes the cleanup loop exit on its next pass.
				disposed = true;
				lock (fileSystems) {
					for (int i = 0; i < fileSystems.Count; i++) {
						FileSystemInfo info = fileSystems[i];
						// Each clone is cancelled before it is disposed so that any operation in
						// progress stops first; failures while disposing are ignored so every
						// clone is still visited.
						info.clone.Cancel();
						try {
							((IRemoteFileSystem)info.clone).Dispose();
						}
						catch {}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Every clone used by the worker threads and the browsing thread comes from and returns to
		/// this manager.
		/// </summary>
		private FileSystemManager remoteFileSystems;
		private TransferQueueState state = TransferQueueState.Stopped;
		private TransferThreadInfo browsingInfo;
		private ProgressFileItem workingItem;
		private bool reuseRemoteConnection;
		private object traceSource;
		private XTrace traceListenerManager;
		private bool isDisposed;
		/// <summary>
		/// Holds queued directory items for the browsing thread; it is last-in first-out, so the
		/// most recently added directory is expanded first.
		/// </summary>
		private Stack<ProgressFileItem> outputStack = new Stack<ProgressFileItem>();
		private object sync = new object();
		#region ITraceSource Members

		/// <summary>
		/// Gets or sets the trace source object.
		/// </summary>
		public object TraceSource {
			get { return traceSource; }
			set { traceSource = value; }
		}

		/// <summary>
		/// Gets or sets the trace listener manager.
		/// </summary>
		public XTrace TraceListenerManager {
			get { return traceListenerManager; }
			set { traceListenerManager = value; }
		}
		#endregion

		/// <summary>
		/// Raises StateChanged while holding sync, so handlers run under the lock and must not wait
		/// on another thread that calls SetState.
		/// </summary>
		private void SetState(TransferQueueState newState) {
			lock (sync) {
				if (state == newState)
					return;

				switch (newState) {
					case TransferQueueState.Stopped:
					case TransferQueueState.Completed:
						// Stopped and Completed both record an end time; Processing records a new
						// start time and clears the end time.
						GlobalTransferInfo.Ended = DateTime.Now;
						break;

					case TransferQueueState.Processing:
						GlobalTransferInfo.Started = DateTime.Now;
						GlobalTransferInfo.Ended = DateTime.MinValue;
						break;
				}

				TransferQueueState oldState = state;
				state = newState;

				if (stateChanged != null) {
					TransferQueueStateChangedEventArgs args = new TransferQueueStateChangedEventArgs(oldState, newState);
					stateChanged(this, args);
				}
			}
		}

		/// <summary>
		/// Uses the thread's own cached file system when it has one; otherwise it obtains a clone
		/// from the manager.
		/// </summary>
		internal override FileSystem GetWorkingFileSystem(FileSystem fileSystem, TransferThreadInfo threadInfo, bool copiedToServerFileSystem)
		{
			if (copiedToServerFileSystem && threadInfo.copiedToServer == null || !copiedToServerFileSystem && threadInfo.server == null) {
				return remoteFileSystems.ObtainFileSystem(fileSystem, threadInfo.ThreadId, false);
			}
			else if (copiedToServerFileSystem) {
				return threadInfo.copiedToServer;
			} else {
				return threadInfo.server;
			}
		}

		/// <summary>
		/// Works out the destination path for a child item that has none: source names are
		/// collected upward until an ancestor with a destination is found, then the path is rebased
		/// there.
		/// </summary>
		internal override void OnTransferBeginning(ProgressFileItem fileItem, TransferThreadInfo thread)
		{
			if (fileItem.DestinationFileInfo != null) {
				return;
			}
			StringBuilder fullPath = new StringBuilder(fileItem.SourceFileInfo.Name);
			FileSystem oldFS = fileItem.SourceFileInfo.FileSystem;
			ProgressFileItem parent = fileItem.Parent;
			// Id -2 marks the top of the tree where the walk stops; without any ancestor
			// destination the item keeps a null DestinationFileInfo.
			for ( ; parent != null && parent.Id != -2; parent = parent.Parent) {
				if (parent.DestinationFileInfo != null) {
					FileSystem newFS = parent.DestinationFileInfo.FileSystem;
					// Separators are chosen for the old and new file system together, so a path
					// built with source separators still resolves on the destination.
					char[] separators = Transferrer.TransferHelper.SelectDirectorySeparators(oldFS, newFS);

					fullPath.Insert(0, parent.DestinationFileInfo.FullName + separators[0]);
					string path = FileSystemPath.CombineFullPath(fullPath.ToString(), separators, false, OptionValue.Optional, OptionValue.Optional);
					FileInfoBase destInfo = newFS.CreateFileInfo(path, fileItem.SourceFileInfo.IsFile);
					fileItem.DestinationFileInfo = destInfo;
					break;
				}
				// Ancestors without a destination add their source name, e.g. a/b/file.txt under a
				// parent mapped to /dst gives /dst/a/b/file.txt.
				fullPath.Insert(0, parent.SourceFileInfo.Name + oldFS.DirectorySeparators[0]);
			}
		}

		/// <summary>
		/// Occurs whenever the <b>State</b> property changes.
		/// </summary>
		public event EventHandler<TransferQueueStateChangedEventArgs> StateChanged {
			// Compare-and-swap loop keeps subscribe and unsubscribe atomic without a lock; it
			// retries if another thread changed the delegate in between.
			add {
				EventHandler<TransferQueueStateChangedEventArgs> handler = stateChanged;
				EventHandler<TransferQueueStateChangedEventArgs> previous;
				do {
					previous = handler;
					EventHandler<TransferQueueStateChangedEventArgs> value2 = (EventHandler<TransferQueueStateChangedEventArgs>)Delegate.Combine(previous, value);
					handler = Interlocked.CompareExchange<EventHandler<TransferQueueStateChangedEventArgs>>(ref this.stateChanged, value2, previous);
				} while (handler != previous);
			}
			remove {
				EventHandler<TransferQueueStateChangedEventArgs> handler = stateChanged;
				EventHandler<TransferQueueStateChangedEventArgs> previous;
				do {
					previous = handler;
					EventHandler<TransferQueueStateChangedEventArgs> value2 = (EventHandler<TransferQueueStateChangedEventArgs>)Delegate.Remove(previous, value);
					handler = Interlocked.CompareExchange<EventHandler<TransferQueueStateChangedEventArgs>>(ref this.stateChanged, value2, previous);
				} while (handler != previous);
			}
		}

		EventHandler<TransferQueueStateChangedEventArgs> stateChanged;

		/// <summary>
		/// Raises the <b>StateChanged</b> event.
		/// </summary>
		/// <param name="e">A <b>TransferQueueStateChangedEventArgs</b> that provides the event data.</param>
		protected virtual void OnStateChanged(TransferQueueStateChangedEventArgs e) {
			// SetState invokes stateChanged directly rather than through this method, so
			// overriding it does not affect the state changes made by the queue.
			if (stateChanged != null)
				stateChanged(this, e);
		}

		/// <summary>
		/// Occurs whenever the <see cref="TransferQueue.BrowsingThreadState"/> property of the transfer queue changes.
		/// </summary>
		public event EventHandler<TransferThreadStateChangedEventArgs> BrowsingThreadStateChanged {
			add {
				// Subscribers are attached to the browsing thread object itself.
				browsingInfo.StateChanged += value;
			}
			remove {
				browsingInfo.StateChanged -= value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TransferQueue"/> class.
		/// </summary>
		public TransferQueue()
			: this(3) {
		}

		/// <summary>
		/// Initializes a new instance of the <b>TransferQueue</b> class.
		/// </summary>
		/// <param name="threads">An integer that specifies the number of threads that will be
		/// used by the transfer queue to process the queued items.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <item><i>threads</i> is less than or equal to 0. </item>
		/// </exception>
		public TransferQueue(int threads)
			: base(null, 1, true) {
			
			// Set before the thread check and the rest of the setup, so the base class sees this
			// queue as its transferrer during initialization.
			fileSystemTransferrer = this;

			// Zero or negative thread counts are rejected; the parameterless constructor uses 3.
			if (threads <= 0)
				throw new ArgumentOutOfRangeException("threads");

			remoteFileSystems = new FileSystemManager(null);
			// init global info.
			GlobalTransferInfo.copyFiles = true;
			GlobalTransferInfo.overwriteExisting = true;
			GlobalTransferInfo.Options = new TransferOptions();

			GlobalTransferInfo.Statistics.GlobalTransferInfo = GlobalTransferInfo;
			// Bulk-load mode on the file list, since items are added one by one through Add.
			GlobalTransferInfo.Statistics.FileList.BulkLoad = true;

			// Workers are created in a non-running state; Start resumes them.
			InitNewThreads(threads, false);
			// start browsing thread.
			browsingInfo = new TransferThreadInfo(new ParameterizedThreadStart(DoTasks));
			// Created manual, meaning it runs only when Start resumes it or Add wakes it.
			browsingInfo.IsManualThread = true;
		}

		/// <summary>
		/// Gets a value indicating whether this <b>TransferQueue</b> instance
		/// is disposed and unusable.
		/// </summary>
		public bool IsDisposed {
			get { return isDisposed; }
		}

		/// <summary>
		/// Releases the resources used by this <see cref="TransferQueue"/> object.
		/// </summary>
		public override void Dispose() {
			// Order matters: the base class shuts down first, then the browsing thread stops, then
			// clones are disposed so no thread picks one up afterwards.
			base.Dispose();
			browsingInfo.Stop();
			// close the cloned remote file systems
			remoteFileSystems.Dispose();

			for (int i = 0; i < GlobalTransferInfo.Threads.Count; i++)
			{
				TransferThreadInfo info = GlobalTransferInfo.Threads[i];
				if (info.Thread.IsAlive)
				{
					// Threads that are still alive are aborted. Thread.Abort throws
					// PlatformNotSupportedException on .NET Core and later, so this step depends
					// on the runtime.
					info.Thread.Abort();
				}
			}
			if (browsingInfo.Thread.IsAlive) {
				browsingInfo.Thread.Abort();
			}
			// Always ends in Completed, even when the queue was stopped.
			SetState(TransferQueueState.Completed);
			isDisposed = true;
		}

		/// <summary>
		/// Adds a local-to-remote or remote-to-local file transfer task to this transfer queue.
		/// </summary>
		public ProgressFileItem Add(FileInfoBase sourceFileInfo, FileInfoBase destFileInfo, bool resume, FileOverwriteMode? fileExistsAction, int priority) {

			if (sourceFileInfo == null)
				throw new ArgumentNullException("sourceFileInfo");
			if (destFileInfo == null)
				throw new ArgumentNullException("destFileInfo");

			bool isSourceLink = sourceFileInfo.IsSymlink;
			ProgressFileItem fileItem = new ProgressFileItem(sourceFileInfo, null, true);
			fileItem.SourceStream = null;
			// When resuming, both offsets start at the destination's current length, so only the
			// remaining bytes of the source are sent.
			fileItem.SourceOffset = resume ? destFileInfo.Length : 0;
			fileItem.DestinationStream = null;
			fileItem.DestinationFileInfo = destFileInfo;
			fileItem.DestinationOffset = fileItem.SourceOffset;
			// Id -1 marks an item added directly by the caller.
			fileItem.Id = -1;
			fileItem.FileOverwriteMode = fileExistsAction;
			fileItem.Priority = priority;
			fileItem.Owner = GlobalTransferInfo.Statistics.FileList;

			// Directory items are also pushed for the browsing thread to expand; if the queue is
			// already processing, the browsing thread is woken at once.
			if (sourceFileInfo.IsDirectory) {
				lock (outputStack) {
					outputStack.Push(fileItem);
					if (State == TransferQueueState.Processing) {
						browsingInfo.State = TransferThreadState.Processing;
					}
				}
			}
			// Every item, file or directory, is added to the statistics file list.
			Statistics.FileList.Add(fileItem);
			return fileItem;
		}

		private void SetOptions() {
			// The file list is kept after processing so that the queued items stay visible.
			Options.RetainFileList = true;
		}

        /// <summary>
		/// Start processing the file transfers in this queue.
		/// </summary>
		/// <param name="resumeTransfer">Specify whether to resume transfer or not. Default is <b>false</b>.</param>
		public void Start(bool resumeTransfer = false)
		{
			// Calling Start again while processing has no effect.
			if (state == TransferQueueState.Processing)
			{
				return;
			}
			if (state == TransferQueueState.Stopping)
			{
				// Waits in 50 ms steps for the stop to finish; the loop ends early if the queue is
				// disposed meanwhile.
				while (state != TransferQueueState.Stopped && state != TransferQueueState.Completed)
				{
					if (isDisposed)
					{
						return;
					}
					Thread.Sleep(50);
				}
			}
			SetOptions();
			if (resumeTransfer)
			{
				for (int i = 0; i < GlobalTransferInfo.Statistics.FileList.Count; i++)
				{
					// Resume overrides every item's per-item overwrite mode, including ones set
					// explicitly in Add.
					GlobalTransferInfo.Statistics.FileList[i].FileOverwriteMode = FileOverwriteMode.ResumeFileTransfer;
				}
			}
			GlobalTransferInfo.Statistics.FileList.MarkFilesAsModifiedWithoutEvents();
			GlobalTransferInfo.Statistics.Started = DateTime.Now;
			// The state is set to Processing before the threads are resumed, so Add calls made
			// during startup see Processing and wake the browsing thread.
			SetState(TransferQueueState.Processing);
			browsingInfo.Resume();
			GlobalTransferInfo.Threads.ResumeAll();
		}

		/// <summary>
		/// Blocks the calling thread until the wait end condition is satisfied. 
		/// </summary>
		/// <param name="waitForCompletion">Specifies whether to wait even if the queue is stopped.</param>
		public override void Wait(bool waitForCompletion) {
			// Returns at once when already completed, or when stopped and the caller does not want
			// to wait for completion.
			if ((state == TransferQueueState.Stopped && !waitForCompletion ) || state == TransferQueueState.Completed )
				return;

			base.Wait(waitForCompletion);
			// After the workers finish, polls every 40 ms until the browsing thread is no longer
			// busy.
			while (true) {
				switch (browsingInfo.State) {
					case TransferThreadState.Stopped:
					case TransferThreadState.Idle:
					case TransferThreadState.Paused:
						return;
				}
				Thread.Sleep(40);
			}
		}

		internal override void OnBrowsingThreadEnding(TransferThreadInfo thread) {
			EndCurrentThread(thread);
			base.OnBrowsingThreadEnding(thread);
		}

		internal override void OnBrowsingThreadPausing(TransferThreadInfo thread) {
			EndCurrentThread(thread);
			base.OnBrowsingThreadPausing(thread);
		}

		internal override void OnBrowsingThreadStopped(TransferThreadInfo thread) {
			EndCurrentThread(thread);
			base.OnBrowsingThreadStopped(thread);

			// Acts only when every worker is Stopped or Idle; the browsing thread's state then
			// decides whether to stop browsing, complete or stop.
			if (AreThreadsStoppedOfState(TransferThreadState.Stopped | TransferThreadState.Idle, null)) {
				switch (browsingInfo.State) {
					case TransferThreadState.Idle:
						// all working threads idle, stop browsing.
						browsingInfo.Stop();
						break;

					case TransferThreadState.Stopped:
						// Completed only when at least one item produced output; otherwise the
						// queue is reported as Stopped.
						SetState(Statistics.FileList.HasAnyOutput() ? TransferQueueState.Completed : TransferQueueState.Stopped);
						break;

					case TransferThreadState.Paused:
						SetState(TransferQueueState.Stopped);
						break;
				}
			}
		}

		private void EndCurrentThread(TransferThreadInfo info) {
			// Releases the thread's cached clones back to the pool and clears them, so the next
			// task obtains fresh ones.
			remoteFileSystems.FreeFileSystem(true, info.copiedToServer, info.server);
			info.copiedToServer = null;
			info.server = null;
		}

		/// <summary>
		/// Browsing thread loop: pops directory items and lists them through Statistics.Transfer
		/// until it is stopped.
		/// </summary>
		private void DoTasks(object obj) {
			while (true) {

				if (browsingInfo.State == TransferThreadState.Stopping || browsingInfo.State == TransferThreadState.Stopped) {
					OnBrowsingThreadStopped(browsingInfo);
					return;
				}

				bool processAgain = true;
				while (processAgain) {
					processAgain = false;
					if (browsingInfo.State == TransferThreadState.Pausing) {
						OnBrowsingThreadPausing(browsingInfo);
						break;
					}

					browsingInfo.State = TransferThreadState.Processing;
					bool interrupted = false;
					// Count is read outside the lock; only Pop is locked.
					while (outputStack.Count > 0) {
						if (browsingInfo.State == TransferThreadState.Stopping) {
							interrupted = true;
							break;
						}
						if (browsingInfo.State == TransferThreadState.Pausing) {
							interrupted = true;
							processAgain = true;
							break;
						}
						ProgressFileItem fileItem;
						lock (outputStack) {
							fileItem = outputStack.Pop();
						}
						// The item's lock is held for the whole transfer; CheckPausing releases
						// and retakes it around a pause.
						Monitor.Enter(fileItem.SyncObject);
						workingItem = fileItem;
						FileSystem sourceFS = null, destFS = null;
						try {
							// Thread id 0 is used for the browsing thread; reuseRemoteConnection
							// lets it use the originals when they are not busy.
							sourceFS = remoteFileSystems.ObtainFileSystem(fileItem.SourceFileInfo.FileSystem, 0, reuseRemoteConnection);
							destFS = remoteFileSystems.ObtainFileSystem(fileItem.DestinationFileInfo.FileSystem, 0, reuseRemoteConnection);
							Statistics.Transfer(-1, sourceFS, destFS, fileItem, fileItem.SourceFileInfo.FullName, true, CheckPausing, null);
						}
						catch (FileSystemOperationCanceledException) {
							// A cancellation leaves the inner loop for the current pass; the
							// finally block still unlocks the item and frees the clones.
							break;
						}
						catch (Exception exc) {
							// Any other failure is recorded on the item and reported, and the loop
							// moves on to the next item.
							fileItem.Error = exc;
							OnItemProcessed(new TransferQueueItemProcessedEventArgs(fileItem));
						}
						finally {
							Monitor.Exit(fileItem.SyncObject);
							workingItem = null;
							remoteFileSystems.FreeFileSystem(true, sourceFS, destFS);
						}
					}
					if (!interrupted && browsingInfo.State != TransferThreadState.Stopping) {
						if (browsingInfo.State != TransferThreadState.Pausing) {
							OnBrowsingThreadEnding(browsingInfo);
						}
					}
				}
			}
		}

		/// <summary>
		/// Called during a transfer: when a pause is requested, the item lock is released for the
		/// pause and taken again afterwards; if the pause turns into a stop, it then throws to
		/// cancel.
		/// </summary>
		private void CheckPausing(ProgressFileItem item) {
			if (browsingInfo.State == TransferThreadState.Pausing ) {
				if (workingItem != null) {
					Monitor.Exit(workingItem.SyncObject);
				}
				OnBrowsingThreadPausing(browsingInfo);
				
				if (workingItem != null) {
					Monitor.Enter(workingItem.SyncObject);
				}

				if (browsingInfo.State == TransferThreadState.Stopping) {
					throw new FileSystemOperationCanceledException("The operation was canceled.", item);
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of threads that will be used by this queue.
		/// </summary>
		public int Threads {
			get { 
				return numberOfThreads; 
			}
			set { 
				// A positive difference adds threads (started right away if the queue is
				// processing); zero or negative shrinks the pool to the value.
				int newCount = value - numberOfThreads;
				if (newCount > 0) {
					InitNewThreads(newCount, state == TransferQueueState.Processing);
				}
				else {
					numberOfThreads = value;
					DeinitThreads(value);
				}
			}
		}

		/// <summary>
		/// Stops the execution of this <see cref="TransferQueue"/> object by pausing all threads
		/// associated with this queue.
		/// </summary>
		public override void Stop() {
			if (state == TransferQueueState.Stopping || state == TransferQueueState.Stopped || state == TransferQueueState.Completed)
				return;

			// The state is set to Stopping first so that Start waits for the stop to finish.
			SetState(TransferQueueState.Stopping);
			base.Stop();
			browsingInfo.Pause();
			for (int i = 0; i < GlobalTransferInfo.Statistics.FileList.Count; i ++) {
				// Sets each item's pause event so threads blocked on it wake up and see the stop.
				GlobalTransferInfo.Statistics.FileList[i].AgainPausEvent.Set();
			}
		}



		/// <summary>
		/// Gets a <see cref="TransferQueueState"/> value that indicates the state of
		/// this transfer queue.
		/// </summary>
		public TransferQueueState State {
			get { return state; }
		}

		/// <summary>
		/// Gets or sets the <see cref="TransferOptions"/> object associated with this queue.
		/// </summary>
		/// <exception cref="ArgumentNullException">The value specified is a null reference. </exception>
		public TransferOptions Options {
			get {
				return (TransferOptions)GlobalTransferInfo.Options;
			}
			set {
				// Null is rejected, so the getter never returns null through this setter.
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				GlobalTransferInfo.Options = value;
			}
		}

		/// <summary>
		/// Specifies whether the queue transfers all files by opening (and remembering ) a single connection for each local and remote file system, or by allowing Transfer to open and close connections for each file (when required).
		/// Tip: If you have hundreds of files to transfer over the same connection, try setting this property to True for more efficient transfers.
		/// </summary>
		public bool ReuseRemoteConnection {
			get { return reuseRemoteConnection; }
			set { reuseRemoteConnection = value; }
		}

		/// <summary>
		/// Gets information for this transfer queue's progress or successful and failed transfers.
		/// </summary>
		/// <remarks>
		/// Call the <see cref="TransferInformation.Reset" /> method before reusing this queue
		/// to initialize the information associated with the successful and failed transfers
		/// and also the progress status.
		/// </remarks>
		public FileSystemTransferStatistics Statistics {
			get { return GlobalTransferInfo.Statistics; }
		}

        /// <summary>
		/// Gets or sets how much time in milliseconds to wait before closing another cloned connection.
		/// </summary>
		public int IdleConnectionClosingTime
		{
			get { return remoteFileSystems.IdleConnectionClosingTime; }
			set { remoteFileSystems.IdleConnectionClosingTime = value; }
		}
	}
#endif
}
