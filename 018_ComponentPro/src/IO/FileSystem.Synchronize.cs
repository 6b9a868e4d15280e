using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ComponentPro.IO
{
	#region FileSystem
	/// <summary>
	/// Provides support for managing file systems.
	/// </summary>
	public abstract partial class FileSystem : IDisposable, ISynchronizable
	{
		#region Synchronize: Synchronizes the file systems synchronously

		/// <summary>
		/// Synchronizes the two file systems by transferring newer files from the source file system to the destination
		/// file system. Also transfers files that only exist in the source and optionally deletes files that only exist in the destination.
		/// Only one of the file systems can be a remote file system.
		/// </summary>
		/// <param name="source">Source file system.</param>
		/// <param name="destination">Destination file system.</param>
		/// <param name="sourceDirectory">Source directory to be synchronized. If this path is not absolute, it will be
		/// considered relative to the current working directory in the source file system.</param>
		/// <param name="destDirectory">Destination directory to be synchronized. If this path is not absolute, it will be
		/// considered relative to the current working directory in the destination file system.</param>
		/// <param name="sourceIsMaster">If <b>true</b> the source becomes master,
		/// otherwise the destination becomes master.</param>
		/// <param name="options">Synchronization options.</param>
		public static void Synchronize( FileSystem source, FileSystem destination, string sourceDirectory, string destDirectory,
			bool sourceIsMaster, SyncOptions options )
		{
			// Null checks run before CheckValidPath because that call is made on the file system
			// instances themselves.
			if(source == null)
				throw new ArgumentNullException("source");
			if(destination == null)
				throw new ArgumentNullException("destination");

			source.CheckValidPath(sourceDirectory, "sourceDirectory");
			destination.CheckValidPath(destDirectory, "destDirectory");

			if(options == null)
				throw new ArgumentNullException("options");

			// The async operation is taken from whichever file system has one, preferring the
			// source; it may be null when neither has one.
			SynchronizeProtected(source, destination, sourceDirectory, destDirectory,
				sourceIsMaster, options, source.c_FAA ?? destination.c_FAA);
		}

		private static void SynchronizeProtected(FileSystem localFileSystem, FileSystem remoteFileSystem,
			string localDirectory, string remoteDirectory,
			bool localIsMaster, SyncOptions options, AsyncOperation asyncOp)
		{
			// The comparer reports through the same async operation as the transfer, so it must be
			// set before any comparison runs.
			options.Comparer.AsyncOp = asyncOp;

			//File systems can change drives depending on which paths they won't handle
			//so we need to save the current drive to be restored later
			//If the file system handles absolute paths it will automatically
			//convert the relative to absolute paths
			string localBaseDir = null;
			// A base directory is captured here only for file systems flagged by c_HHA or c_VDA,
			// and only those get it restored in the finally block.
			if(localFileSystem.c_HHA || localFileSystem.c_VDA)
			{
				//These two types can reference only items in the current dir so we need 
				//to set the current dir before we call any methods
				localBaseDir = localFileSystem.c_XDA(asyncOp);
			}

			// An empty or whitespace-only path resolves to the current directory, fetched at most
			// once and reused as the base.
			if(localDirectory.Trim().Length == 0)
			{
				//empty path means current dir
				if(localBaseDir == null)
				{
					localBaseDir = localFileSystem.c_XDA(asyncOp);
				}
				localDirectory = localBaseDir;
			}
			else if(!localFileSystem.IsPathRooted(localDirectory))
			{
				// A relative path is combined with the current directory; a rooted path is used as
				// given and leaves the base directory null unless captured above.
				if(localBaseDir == null)
				{
					localBaseDir = localFileSystem.c_XDA(asyncOp);
				}
				localDirectory = localFileSystem.CombinePath(localBaseDir, localDirectory);
			}

			string remoteBaseDir = null;
			// The remote side follows the same rules as the local side, kept separately because
			// each file system has its own current directory.
			if(remoteFileSystem.c_HHA || remoteFileSystem.c_VDA)
			{
				//These two types can reference only items in the current dir so we need 
				//to set the current dir before we call any methods
				remoteBaseDir = remoteFileSystem.c_XDA(asyncOp);
			}

			if(remoteDirectory.Trim().Length == 0)
			{
				//empty path means current dir
				if(remoteBaseDir == null)
				{
					remoteBaseDir = remoteFileSystem.c_XDA(asyncOp);
				}
				remoteDirectory = remoteBaseDir;
			}
			else if(!remoteFileSystem.IsPathRooted(remoteDirectory))
			{
				if(remoteBaseDir == null)
				{
					remoteBaseDir = remoteFileSystem.c_XDA(asyncOp);
				}
				remoteDirectory = remoteFileSystem.CombinePath(remoteBaseDir, remoteDirectory);
			}
			// Both file systems enter the transfer state before the try, so the finally block
			// always has a matching exit for each.
			localFileSystem.EnterStateForTransfer(TransferType.Synchronization, null);
			remoteFileSystem.EnterStateForTransfer(TransferType.Synchronization, null);

			try
			{
				// The master side is always passed first, as the transfer source; the other side
				// is overwritten.
				if(localIsMaster)
				{
					//local is master, overwrite remote
					TransferDirectory(localFileSystem, remoteFileSystem, localBaseDir, localDirectory,
						remoteBaseDir, remoteDirectory, options, asyncOp);
				}
				else
				{
					//remote is master, overwrite local
					TransferDirectory(remoteFileSystem, localFileSystem, remoteBaseDir, remoteDirectory,
						localBaseDir, localDirectory, options, asyncOp);
				}
			}
			finally
			{
				// Restoring the working directory is best effort; a failure here is swallowed so
				// it cannot hide an exception from the transfer or skip the exit calls below.
				if(localFileSystem.c_HHA || localFileSystem.c_VDA)
				{
					try
					{
						localFileSystem.c_YDA(localBaseDir,asyncOp);
					}
					catch
					{
					}
				}

				if(remoteFileSystem.c_HHA || remoteFileSystem.c_VDA)
				{
					try
					{
						remoteFileSystem.c_YDA(remoteBaseDir,asyncOp);
					}
					catch
					{
					}
				}
				
				// The exits run after the directory restore so the restore still happens while
				// each file system is in the transfer state.
				localFileSystem.ExitStateForTransfer(TransferType.Synchronization, null);
				remoteFileSystem.ExitStateForTransfer(TransferType.Synchronization, null);

			}

		}

		#endregion

		#region SynchronizeAsync

		#region SynchronizeCompleted event

		/// <summary>
		/// Occurs after a <see cref="SynchronizeAsync(string, string, bool, SyncOptions)">SynchronizeAsync</see>
		/// call completes.
		/// </summary>
		[Description( "Occurs after a SynchronizeAsync call completes." )]
		public event AsyncCompletedEventHandler SynchronizeCompleted 
		{ 
			// This is a lock-free add: combine with the snapshot and retry until no other thread
			// has replaced the delegate in between.
			add 
			{ 
				AsyncCompletedEventHandler multicastDelegate = at; 
				while(true) 
				{ 
					AsyncCompletedEventHandler old = multicastDelegate; 
					AsyncCompletedEventHandler comparand = (AsyncCompletedEventHandler) Delegate.Combine(old, value); 
					multicastDelegate = Interlocked.CompareExchange(ref at, comparand, old); 
					if(multicastDelegate == old) 
						break;
				}
			} 
			remove 
			{ 
				// Removal uses the same compare-and-swap retry as add, so concurrent add and
				// remove calls cannot lose each other's handlers.
				AsyncCompletedEventHandler multicastDelegate = at; 
				while(true) 
				{ 
					AsyncCompletedEventHandler old = multicastDelegate; 
					AsyncCompletedEventHandler comparand = (AsyncCompletedEventHandler) Delegate.Remove(old, value); 
					multicastDelegate = Interlocked.CompareExchange(ref at, comparand, old); 
					if(multicastDelegate == old) 
						break;
				}
			} 
		}
		/// <summary>
		///  Called by non-sync methods whenever the operation completes.
		/// </summary>
		protected virtual void OnSynchronizeCompleted(object sender, AsyncCompletedEventArgs e) 
		{ 
			// Reading the field once into a local keeps a handler removed on another thread from
			// turning the null check and the call into a race.
			AsyncCompletedEventHandler multicastDelegate = at; 
			if (multicastDelegate != null) 
				multicastDelegate(sender, e); 
		}

		#endregion
		
		#region SynchronizeAsync overloads (from a remote to a local directory)

		/// <summary>
		/// Synchronizes asynchronously the current remote file system with the specified local directory by transferring only newer files.
		/// Also transfers files that only exist in the remote directory and optionally deletes files that only exist in the local directory.
		/// </summary>
		/// <param name="sourceDirectory">Remote directory to be synchronized.</param>
		/// <param name="localDirectory">Local directory to be synchronized.</param>
		/// <param name="sourceIsMaster">If <b>true</b> indicates that the remote directory is the master.</param>
		/// <param name="options">Synchronization options.</param>
		/// <param name="callback">An optional system-supplied <see cref="AsyncCompletedEventHandler">delegate</see> to be invoked when the asynchronous operation completes.</param>
		/// <param name="userToken">A user-supplied object that distinguishes this specific call from other calls made on the same thread.</param>
		public Task SynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster, SyncOptions options, 
																		AsyncCompletedEventHandler callback, object userToken)
		{
			// The local path is validated before a DiskFileSystem is created for it, so an invalid
			// path fails without one being built.
			FileSystemPath.ValidateLocalPath(localDirectory, "localDirectory");
			// The local side always becomes a new DiskFileSystem and this instance is the remote
			// side.
			return SynchronizeAsync(new DiskFileSystem(), sourceDirectory, localDirectory, sourceIsMaster, options, callback, userToken);
		}
		/// <summary>
		/// Synchronizes asynchronously the current remote file system with the specified local directory by transferring only newer files.
		/// Also transfers files that only exist in the remote directory and optionally deletes files that only exist in the local directory.
		/// </summary>
		/// <param name="sourceDirectory">Remote directory to be synchronized.</param>
		/// <param name="localDirectory">Local directory to be synchronized.</param>
		/// <param name="sourceIsMaster">If <b>true</b> indicates that the remote directory is the master.</param>
		/// <param name="options">Synchronization options.</param>
		/// <param name="userToken">A user-supplied object that distinguishes this specific call from other calls made on the same thread.</param>
		/// <returns>A task that represents the synchronization.</returns>
		public Task SynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster, SyncOptions options, 
			object userToken)
		{
			return SynchronizeAsync(sourceDirectory, localDirectory, sourceIsMaster, options, new AsyncCompletedEventHandler(OnSynchronizeCompleted), userToken);
		}
		/// <summary>
		/// Synchronizes asynchronously the current remote file system with the specified local directory by transferring only newer files.
		/// Also transfers files that only exist in the remote directory and optionally deletes files that only exist in the local directory.
		/// </summary>
		/// <param name="sourceDirectory">Remote directory to be synchronized.</param>
		/// <param name="localDirectory">Local directory to be synchronized.</param>
		/// <param name="sourceIsMaster">If <b>true</b> indicates that the remote directory is the master.</param>
		/// <param name="options">Synchronization options.</param>
		public Task SynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster, SyncOptions options)
		{
			return SynchronizeAsync(sourceDirectory, localDirectory, sourceIsMaster, options, new AsyncCompletedEventHandler(OnSynchronizeCompleted), null);
		}

		#endregion

		#region SynchronizeAsync overloads (static member)

		/// <summary>
		/// Synchronizes asynchronously the two file systems by transferring only newer files from the source file system to the destination
		/// file system. Also transfers files that only exist in the source and optionally deletes files that only exist in the destination.
		/// Only one of the file systems can be a remote file system.
		/// </summary>
		/// <param name="source">Source file system.</param>
		/// <param name="destination">Destination file system.</param>
		/// <param name="sourceDirectory">Source directory to be synchronized.</param>
		/// <param name="destDirectory">Destination directory to be synchronized.</param>
		/// <param name="sourceIsMaster">If <b>true</b> indicates that the remote directory is the master.</param>
		/// <param name="options">Synchronization options.</param>
		/// <param name="callback">An optional system-supplied <see cref="AsyncCompletedEventHandler">delegate</see> to be invoked when the asynchronous operation completes.</param>
		/// <param name="userToken">A user-supplied object that distinguishes this specific call from other calls made on the same thread.</param>
		public static Task SynchronizeAsync(FileSystem source, FileSystem destination, string sourceDirectory, string destDirectory,
			bool sourceIsMaster, SyncOptions options, AsyncCompletedEventHandler callback, object userToken)
		{
			return SynchronizeAsyncAux(null, source, destination, sourceDirectory, destDirectory,
				sourceIsMaster, options, callback, userToken);
		}
		/// <summary>
		/// synchronizable is null for the static overload and the instance otherwise; it is passed
		/// through to TaskManager.CreateTask.
		/// </summary>
		private static Task SynchronizeAsyncAux(ISynchronizable synchronizable, FileSystem source, FileSystem destination, 
			string sourceDirectory, string destDirectory,
			bool sourceIsMaster, SyncOptions options, AsyncCompletedEventHandler callback, object userToken)
		{
			// Arguments are checked on the calling thread, so bad input throws here instead of
			// surfacing later through the task.
			if(source == null)
				throw new ArgumentNullException("source");
			if(destination == null)
				throw new ArgumentNullException("destination");

			source.CheckValidPath(sourceDirectory, "sourceDirectory");
			destination.CheckValidPath(destDirectory, "destDirectory");

			if(options == null)
				throw new ArgumentNullException("options");

			// 19 matches the position of Synchronize in AsyncOperationKind (Connect is 0).
			return TaskManager.CreateTask(synchronizable, callback, userToken,
				new DoOperation(SynchronizeAsyncCore),
				19,
				source, destination, sourceDirectory, destDirectory, sourceIsMaster, options);
		}

		#endregion
		
		#region SynchronizeAsync overloads (from local to remote)

		/// <summary>
		/// Synchronizes asynchronously the current local file system with the specified remote directory by transferring only newer files.
		/// Also transfers files that only exist in the current directory and optionally deletes files that only exist in the remote directory.
		/// </summary>
		/// <param name="destination">Remote file system.</param>
		/// <param name="sourceDirectory">Local directory to be synchronized.</param>
		/// <param name="destDirectory">Remote directory to be synchronized.</param>
		/// <param name="sourceIsMaster">If <b>true</b> indicates that the remote directory is the master.</param>
		/// <param name="options">Synchronization options.</param>
		/// <param name="callback">An optional system-supplied <see cref="AsyncCompletedEventHandler">delegate</see> to be invoked when the asynchronous operation completes.</param>
		/// <param name="userToken">A user-supplied object that distinguishes this specific call from other calls made on the same thread.</param>
		public Task SynchronizeAsync(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster,
			SyncOptions options, AsyncCompletedEventHandler callback, object userToken)
		{
			return SynchronizeAsyncAux(this, this , destination, sourceDirectory, destDirectory,
				sourceIsMaster, options, callback, userToken);
		}
		/// <summary>
		/// Synchronizes asynchronously the current local file system with the specified remote directory by transferring only newer files.
		/// Also transfers files that only exist in the current directory and optionally deletes files that only exist in the remote directory.
		/// </summary>
		/// <param name="destination">Remote file system.</param>
		/// <param name="sourceDirectory">Local directory to be synchronized.</param>
		/// <param name="destDirectory">Remote directory to be synchronized.</param>
		/// <param name="sourceIsMaster">If <b>true</b> indicates that the remote directory is the master.</param>
		/// <param name="options">Synchronization options.</param>
		/// <param name="userToken">A user-supplied object that distinguishes this specific call from other calls made on the same thread.</param>
		/// <returns>A task that represents the synchronization.</returns>
		public Task SynchronizeAsync(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster,
			SyncOptions options, object userToken)
		{
			return SynchronizeAsyncAux(this, this , destination, sourceDirectory, destDirectory,
				sourceIsMaster, options, new AsyncCompletedEventHandler(OnSynchronizeCompleted), userToken);
		}
		/// <summary>
		/// Synchronizes asynchronously the current local file system with the specified remote directory by transferring only newer files.
		/// Also transfers files that only exist in the current directory and optionally deletes files that only exist in the remote directory.
		/// </summary>
		/// <param name="destination">Remote file system.</param>
		/// <param name="sourceDirectory">Local directory to be synchronized.</param>
		/// <param name="destDirectory">Remote directory to be synchronized.</param>
		/// <param name="sourceIsMaster">If <b>true</b> indicates that the remote directory is the master.</param>
		/// <param name="options">Synchronization options.</param>
		public Task SynchronizeAsync(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster,
			SyncOptions options)
		{
			return SynchronizeAsyncAux(this, this , destination, sourceDirectory, destDirectory,
				sourceIsMaster, options, new AsyncCompletedEventHandler(OnSynchronizeCompleted), null);
		}
		
		#endregion
		
		#region Transfer helpers

		private static int InitialUpdatableFileListSize=400;

		/// <summary>
		/// Runs one queued item: lists a directory when needed, chooses the empty-directory or
		/// directory operation, runs it, and updates statistics and the parent's child counters.
		/// </summary>
		private sealed class ItemProcessor
		{
			private Exception lastError;
			public TransferType transferType;
			public int callerOperationId;
			public ComponentPro.IO.Transferrer.TransferFactoryData factoryData;
			public FileSystem rootFileSystem;
			public FileSystem helperFileSystem;
			public AsyncOperation asyncOp;
			public PathOperation fileOperation;
			public PathOperation emptyDirectoryOperation;
			public PathOperation directoryOperation;

			/// <summary>
			/// Returns false for an item already skipped or for an error that is kept; returns true
			/// otherwise, including after a cancellation.
			/// </summary>
			public bool ProcessItem(ProgressFileItem item)
			{
				if(item.State == TransferState.ItemSkipped)
					return false;

				// The helper file system gets the source connection and authentication context
				// before any listing or operation.
				FileSystem.SetContext(helperFileSystem, factoryData.TransferParameters.SrcConnectionParameters, factoryData.TransferParameters.SrcAuthenticationParameters);
				try
				{
					bool executed = false;
					if(item.SourceFileInfo.IsDirectory)
					{
						FileInfoCollection entries = null;
						int operationResult = -1;
						// When the directory tree is already built, listing is skipped and the
						// child count recorded earlier is used instead.
						if(!factoryData.TransferParameters.BuildDirectoryTree)
						{
							try
							{
								// For c_VDA file systems the current directory is changed first
								// and the listing is taken from it with a null path.
								if(helperFileSystem.c_VDA)
								{
									helperFileSystem.c_YDA(item.SourceFileInfo.FullName, asyncOp);
									entries = helperFileSystem.GetFiles(null, factoryData.TransferParameters.SearchCondition, factoryData.TransferParameters.Recursive == RecursionMode.Recursive, asyncOp);
								}
								else
								{
									entries = helperFileSystem.GetFiles(item.SourceFileInfo.FullName, factoryData.TransferParameters.SearchCondition, factoryData.TransferParameters.Recursive == RecursionMode.Recursive, asyncOp);
								}
								item.DirItemsCount = entries.ItemsCount;
							}
							catch(Exception ex)
							{
								item.Error = ex;
								rootFileSystem.OnProgress(new FileSystemProgressEventArgs(asyncOp, TransferState.DirectoryStructureRetrievalFailed, item));
								// The failure is reported as a progress event first and then
								// rethrown to the outer handler, which records it on the item.
								throw;
							}

							if(factoryData.Statistics.GetDirectlyTransferableItem(asyncOp, helperFileSystem, null, item, entries, false))
							{
								operationResult = 1;
							}
							else
							{
								operationResult = 0;
							}
						}

						PathOperation operation;
						// A directory counts as empty either from the fresh listing or from the
						// prebuilt tree count; empty ones take the empty-directory operation.
						if((entries != null && entries.ItemsCount == 0) ||
							(factoryData.TransferParameters.BuildDirectoryTree && item.DirItemsCount == 0))
						{
							operation = emptyDirectoryOperation;
						}
						else
						{
							operation = directoryOperation;
						}

						if(operation != null)
						{
							operation.Path = item.SourceFileInfo.FullName;
							operation.Item = item;
							// When a separate empty-directory operation targets a c_VDA file
							// system, the helper moves to the parent directory first so the
							// operation works in the right place.
							if(operation == emptyDirectoryOperation && directoryOperation != emptyDirectoryOperation && operation.TargetFileSystem.c_VDA)
							{
								helperFileSystem.c_YDA(helperFileSystem.GetDirectoryName(operation.Path), asyncOp);
							}
							executed = FileSystem.ExecuteOperation(operation);
							if(executed)
							{
								factoryData.Statistics.AddProcessedDirectory();
							}
							else
							{
								factoryData.Statistics.AddSkippedDirectory();
							}
						}
						else if(operationResult == 0 ||
							(operationResult != 1 && emptyDirectoryOperation == null && directoryOperation == null))
						{
							for(ProgressFileItem i = item; i != null && i.type != -2; i = i.Parent)
							{
								if(i.State != TransferState.ItemSkipped)
								{
									factoryData.Statistics.AddSkippedDirectory();
									i.State = TransferState.ItemSkipped;
								}
							}
						}
					}
					else if(fileOperation != null)
					{
						fileOperation.Path = item.SourceFileInfo.FullName;
						fileOperation.Item = item;
						executed = FileSystem.ExecuteOperation(fileOperation);
						if(executed)
						{
							factoryData.Statistics.AddProcessedFile(item.Length);
						}
						else
						{
							factoryData.Statistics.AddSkippedFile(item.Length);
						}
					}

					if(executed && item.Parent != null)
					{
						// The parent is locked because sibling items can finish on different
						// transfer threads and update the same counter.
						lock(item.Parent)
						{
							item.Parent.ProcessedChildrenCount++;
							if(emptyDirectoryOperation != null && emptyDirectoryOperation != directoryOperation)
							{
								// With a separate empty-directory operation, the parent is
								// re-queued after each processed child.
								ComponentPro.IO.Transferrer.QueueParentOperation(factoryData.OperationQueue, item.Parent, emptyDirectoryOperation, true);
							}
							else if(item.Parent.ProcessedChildrenCount == item.Parent.ChildrenCount)
							{
								// Otherwise, once every child has been processed, the parent and
								// its ancestors up to the root are marked skipped so they are not
								// processed again.
								for(ProgressFileItem i = item.Parent; i != null && i.type != -2; i = i.Parent)
								{
									if(i.State != TransferState.ItemSkipped)
									{
										factoryData.Statistics.AddSkippedDirectory();
										i.State = TransferState.ItemSkipped;
									}
								}
							}
						}
					}
				}
				catch(Exception e)
				{
					item.Error = e;
					factoryData.Statistics.LastException = e;
					// A callerOperationId of -1 means errors go straight to the caller; otherwise
					// they are kept and the item fails.
					if(callerOperationId == -1)
						throw;
					FileSystemException fse = e as FileSystemException;
					// A cancellation is not kept as an error and falls through to return true.
					if(fse == null || fse.Status != FileSystemExceptionStatus.OperationCancelled)
					{
						lastError = e;
						return false;
					}
				}
				finally
				{
					// Unless the list is retained, each handled item is taken off the front of the
					// file list, even on failure.
					if(!factoryData.TransferParameters.RetainFileList && factoryData.Statistics.FileList != null)
						factoryData.Statistics.FileList.RemoveFirst(item.ListNode);
				}
				
				return true;
			}
		}

		private sealed class Transferrer : ComponentPro.IO.Transferrer
		{
			internal ManualResetEvent endEvent;

			internal bool disconnectSource;
			internal bool disconnectDestination;
			internal string currentDirSource;
			internal string currentDirDestination;

			object internalSyncObject;
			private bool streamsClosed;

			/// <summary>
			/// endEvent exists only when streams are closed here, and TransferStreamFinishedWork
			/// sets it only when it was created.
			/// </summary>
			public Transferrer(bool closeStreams) : base(0,closeStreams) 
			{
				if (closeStreams)
				{
					endEvent = new ManualResetEvent(false);
				}
				internalSyncObject = new object();
			}

			internal override void CalculateDestinationFileInfo(ProgressFileItem item, TransferThreadInfo thread)
			{
				// A destination already set is kept, so the computation runs at most once per
				// item.
				if(item.DestinationFileInfo != null)
					return;
				string itemDir = item.SourceFileInfo.DirectoryName;
				string destItemPath;
				// check whether an ancestor already has a destination
				ProgressFileItem curr = item.Parent;
				bool hasDest = false;
				while(curr != null && curr.type != -2)
				{
					if(curr.DestinationFileInfo != null)
					{
						hasDest = true;
						break;
					}
					curr = curr.Parent;
				}
				// When no ancestor has a destination yet, the path is rebuilt from the part of the
				// item's directory below SrcFSParentOfDestFS. For example, a parent /a and item
				// directory /a/b/c give relative directory b/c.
				if(!hasDest && transferFactoryData.SrcFSParentOfDestFS != null && itemDir.Length > transferFactoryData.SrcFSParentOfDestFS.Length)
				{
					// calculate destination dir

					// ignore any separators at the beginning of the relative path
					int startIndex = transferFactoryData.SrcFSParentOfDestFS.Length;
					// Leading separators are skipped so the relative part does not combine as a
					// rooted path.
					while(startIndex < itemDir.Length && FileSystemPath.IsSeparator(itemDir[startIndex], transferFactoryData.SourceRootFileSystem.DirectorySeparators))
						startIndex++;
					
					string server_relativeDir = itemDir.Substring(startIndex);

					string complete_destDir = FileSystemPath.MakeConformToOptions(
							transferFactoryData.DestinationRootFileSystem.CombinePath(transferFactoryData.relativeDestination, server_relativeDir), transferFactoryData.DestinationSeparators, false, default(OptionValue), default(OptionValue));
 
					destItemPath = transferFactoryData.DestinationRootFileSystem.CombinePath(complete_destDir, item.SourceFileInfo.Name);
				}
				else
				{
					// construct the destination path from the 
					// destination of the first ancestor that has one

					System.Text.StringBuilder sb = new System.Text.StringBuilder(item.SourceFileInfo.Name);
					destItemPath = null;
					curr = item.Parent;
					while( curr!= null && curr.type != -2)
					{
						if(curr.DestinationFileInfo != null)
						{
							// Names collected so far are prefixed with the nearest ancestor
							// destination, joined by the first destination separator.
							sb.Insert(0, curr.DestinationFileInfo.FullName + transferFactoryData.DestinationSeparators[0]);
							destItemPath = sb.ToString();
							break;
						}
						else
						{
							sb.Insert(0,curr.SourceFileInfo.Name + transferFactoryData.DestinationSeparators[0]);
						}
						curr = curr.Parent;
					}
					// With no ancestor destination, the collected relative path is placed under
					// relativeDestination.
					if(destItemPath == null)
						destItemPath = transferFactoryData.DestinationRootFileSystem.CombinePath(
							transferFactoryData.relativeDestination, sb.ToString());
				}
				// Size -1 and DateTime.MinValue mark the destination entry as not yet known.
				AbstractFileInfo destInfo = transferFactoryData.DestinationRootFileSystem.CreateFileInfo(destItemPath, item.SourceFileInfo.Attributes, -1, DateTime.MinValue);
				item.DestinationFileInfo = destInfo;
			}

			internal override bool OnFinalizingTransfer(TransferThreadInfo thread)
			{
				// The lock and the streamsClosed flag make the finishing work run once, even if
				// this path and OnStopped both reach it.
				if(base.OnFinalizingTransfer(thread))
				{
					bool lockTaken = false;
					object syncObj = null;
					try
					{
						Monitor.Enter(syncObj = this.internalSyncObject, ref lockTaken);
						if(!this.streamsClosed)
						{
							this.streamsClosed = true;
							this.TransferStreamFinishedWork();
						}
					}
					finally
					{
						if (lockTaken) Monitor.Exit(syncObj);
					}
					return true;
				}
				return false;
			}

			internal override void OnStopped(TransferThreadInfo thread)
			{
				base.OnStopped(thread);
				bool lockTaken = false;
				object syncObj = null;
				// The finishing work runs only once every thread is stopped or idle.
				if (this.AreThreadsInState(TransferThreadState.Stopped | TransferThreadState.Idle, null))
				{
					try
					{
						Monitor.Enter(syncObj = this.internalSyncObject, ref lockTaken);
						if(!this.streamsClosed)
						{
							this.streamsClosed = true;
							this.TransferStreamFinishedWork();
						}
					}
					finally
					{
						if (lockTaken) Monitor.Exit(syncObj);
					}
				}
			}

			internal override FileSystem GetHelperFileSystem(FileSystem source, TransferThreadInfo thread, bool getSrcFS)
			{
				if(getSrcFS)
				{
					if(thread.helperSourceFS == null) 
					{
						// Thread 0, or a transfer with no thread list, reuses the root file
						// system; other threads get their own clone with the same context.
						if(transferFactoryData.transferThreads.Count == 0 || thread.index == 0)
						{
							// there is only one thread or 1 item or this is the main thread
							// so no need to create a new file system at the remote site
							thread.helperSourceFS = source;
						} 
						else 
						{
							thread.helperSourceFS = source.Clone();
							thread.helperSourceFS.ThreadId = thread.ThreadId;
							FileSystem.SetContext(thread.helperSourceFS, transferFactoryData.TransferParameters.SrcConnectionParameters, transferFactoryData.TransferParameters.SrcAuthenticationParameters);
						}
					}
					return thread.helperSourceFS;
				} 
				else 
				{
					if(thread.helperDestFS == null) 
					{
						if(transferFactoryData.transferThreads.Count == 0 || thread.index == 0)
						{
							// there is only one thread or 1 item or this is the main thread
							// so no need to create a new file system at the remote site
							thread.helperDestFS = source;
						} 
						else 
						{
							thread.helperDestFS = source.Clone();
							thread.helperDestFS.ThreadId = thread.ThreadId;
							FileSystem.SetContext(thread.helperDestFS, transferFactoryData.TransferParameters.DestConnectionParameters, transferFactoryData.TransferParameters.DestAuthenticationParameters );
						}
					}
					return thread.helperDestFS;
				}
			}

			/// <summary>
			/// The order matters: stop the threads, release the clones, restore or disconnect,
			/// leave the transfer state, report completion, then signal endEvent.
			/// </summary>
			internal void TransferStreamFinishedWork()
			{
				// 1. STOP ALL ACTIVE THREADS PROGRAMMATICALLY

				transferFactoryData.transferThreads.PauseAll(TransferThreadState.Stopping);

				// dispose the helper file systems of the other threads
				for(int i = 1; i < transferFactoryData.transferThreads.Count; i++)
				{
					TransferThreadInfo thread = transferFactoryData.transferThreads[i];
					if(thread.Source != transferFactoryData.SourceRootFileSystem)
					{
						if(thread.helperSourceFS != null)
							thread.helperSourceFS.Dispose();
						if(thread.helperDestFS != null)
							thread.helperDestFS.Dispose();
					}
				}

				// 2. RESTORE THE CURRENT DIRECTORIES OR DESTROY THE CONNECTIONS

				FileSystem sourceFS = transferFactoryData.SourceRootFileSystem;
				IRemoteFileSystem source = sourceFS as IRemoteFileSystem;
				if(!disconnectSource && currentDirSource != null)
				{
					if(sourceFS.c_HHA || sourceFS.c_VDA)
					{
						// The directory is restored only after a non-fatal run, because a
						// connection with a fatal error may not accept commands.
						if(!source.EncounteredFatalError)
						{
							try
							{
								sourceFS.c_YDA(currentDirSource, transferFactoryData.AsyncOp);
							}
							catch
							{
							}
						}
					}
				}
				if(disconnectSource && source.IsConnected)
				{
					try
					{
						source.Disconnect();
					} 
					catch 
					{
					}
				}

				FileSystem destFS = transferFactoryData.DestinationRootFileSystem;
				// When source and destination are the same object, the restore, disconnect and
				// exit are done only once.
				if(destFS != sourceFS)
				{
					IRemoteFileSystem dest = destFS as IRemoteFileSystem;
					if(!disconnectDestination && currentDirDestination != null)
					{
						if(destFS.c_HHA || destFS.c_VDA)
						{
							if(!dest.EncounteredFatalError)
							{
								try
								{
									destFS.c_YDA(currentDirDestination, transferFactoryData.AsyncOp);
								}
								catch
								{
								}
							}
						}
					}
				
					if(disconnectDestination && dest.IsConnected)
					{
						try
						{
							dest.Disconnect();
						} 
						catch 
						{
						}
					}
				}

				// 3. FIRE COMPLETED EVENT
				sourceFS.ExitStateForTransfer(TransferType.Outgoing, transferFactoryData.Statistics);
				// exit the transfer state of the other file system too
				if(sourceFS != destFS)
				{
					destFS.ExitStateForTransfer(TransferType.Incoming, transferFactoryData.Statistics);
				}
				// Ended is stamped before the completion event so handlers see the final
				// statistics.
				transferFactoryData.Statistics.Ended = DateTime.Now;
				transferFactoryData.Statistics.RemoveCompletedItems(transferFactoryData.TransferParameters.RetainFileList);
				FileSystemProgressEventArgs args = new FileSystemProgressEventArgs(transferFactoryData.AsyncOp, TransferState.MultiFileOperationCompleted, transferFactoryData.Statistics);
				sourceFS.OnProgress(args);
				if(sourceFS != destFS)
				{
					destFS.OnProgress(args);
				}
				if(this.endEvent != null)
				{
					// wait until all threads have stopped
					bool allStopped;
					// Polls every 40 ms until all threads are stopped and only then sets endEvent,
					// so a waiter never resumes while a thread is still running.
					do
					{
						allStopped = true;
						for(int i = 0; i < transferFactoryData.transferThreads.Count; i++)
						{
							if(transferFactoryData.transferThreads[i].State != TransferThreadState.Stopped)
							{
								allStopped = false;
								System.Threading.Thread.Sleep(40);
								break;
							}
						}
					}
					while(!allStopped);
					endEvent.Set();
				}
			}
		}

		private enum ProcessingStage
		{
			None,
			Pending,
			Completed,
		}

		internal enum AsyncOperationKind
		{
			Connect,
			Disconnect,
			Authenticate,
			CreateDirectory,
			DeleteDirectory,
			DeleteFile,
			RenameItem,
			MoveItem,
			CopyItem,
			ItemExists,
			GetFileInfo,
			SetFileInfo,
			ListDirectory,
			GetCurrentDirectory,
			SetCurrentDirectory,
			UploadFile,
			DownloadFile,
			Upload,
			Download,
			Synchronize,
			GetFileLength,
			GetFileDateTime,
			SetFileDateTime,
			DeleteItems,
			CalculateTotalSize,
		}

		#endregion

		#endregion
	}
	#endregion

	#region Operations
	/// <summary>
	/// An operation bundles a target, the item and the progress states to report when it starts,
	/// completes or fails.
	/// </summary>
	internal abstract class FileSystemOperation
	{
		public string Message;
		public AsyncOperation AsyncOp;
		public FileSystem TargetFileSystem;
		public ProgressFileItem Item;
		public TransferConfirmNextActions DefaultAction;
		public TransferState StartState;
		public TransferState CompletedState;
		public TransferState FailedState;
		public TransferConfirmReason Reason;
		public FileSystemExceptionStatus Status;

		public abstract void SetSourcePath(string path);
		public abstract bool Execute();
		public abstract string GetErrorMessage();
		public abstract AbstractFileInfo GetFileInfo(bool source);

		public FileSystemOperation(string message, AsyncOperation asyncOp, FileSystem fileSystem, ProgressFileItem item,
			TransferConfirmNextActions defaultAction, TransferState startState, TransferState completedState, TransferState failedState,
			TransferConfirmReason reason, FileSystemExceptionStatus status)
		{
			Message = message;
			AsyncOp = asyncOp;
			TargetFileSystem = fileSystem;
			Item = item;
			DefaultAction = defaultAction;
			StartState = startState;
			CompletedState = completedState;
			FailedState = failedState;
			Reason = reason;
			Status = status;
		}

		public virtual void SetDestinationPath(string path)
		{
		}

		public virtual void SetNewName(string newName)
		{
		}

		/// <summary>
		/// Gets the user state that identifies the asynchronous operation.
		/// </summary>
		public object UserToken
		{
			get { return AsyncOp == null ? null : AsyncOp.UserSuppliedState; }
		}
	}

	internal abstract class PathOperation : FileSystemOperation
	{
		protected internal string Path;
		protected string ResolvedPath;
		private string errorFormat;
		private bool isFile;
		protected bool isSource;

		public PathOperation(string path, string errorFormat, bool isFile, bool isSource, AsyncOperation asyncOp, FileSystem fileSystem,
			ProgressFileItem item, TransferConfirmNextActions defaultAction, TransferState startState, TransferState completedState,
			TransferState failedState, TransferConfirmReason reason, FileSystemExceptionStatus status)
			: base(null, asyncOp, fileSystem, item, defaultAction, startState, completedState, failedState, reason, status)
		{
			Path = path;
			this.errorFormat = errorFormat;
			this.isFile = isFile;
			this.isSource = isSource;
		}

		public override bool Execute()
		{
			// c_HHA file systems work on names only, so the current directory is moved to the
			// parent and ResolvedPath becomes just the name.
			if(TargetFileSystem.c_HHA)
			{
				string directory, name;
				FileSystemPath.SplitPath(Path, TargetFileSystem.DirectorySeparators, out directory, out name);
				if(!TargetFileSystem.IsPathRooted(directory))
				{
					directory = TargetFileSystem.CombinePath(TargetFileSystem.c_XDA(AsyncOp), directory);
				}
				// An empty directory part means the path is a bare name, so the current directory
				// stays as it is.
				if(directory.Length > 0)
				{
					TargetFileSystem.c_YDA(directory, AsyncOp);
				}
				ResolvedPath = name;
			}
			else
			{
				ResolvedPath = Path;
			}
			return true;
		}

		/// <summary>
		/// Only the path on this operation's own side is replaced; an update for the other side is
		/// ignored.
		/// </summary>
		public override void SetSourcePath(string path)
		{
			if(isSource)
			{
				Path = path;
			}
		}

		public override void SetDestinationPath(string path)
		{
			if(!isSource)
			{
				Path = path;
			}
		}

		public override void SetNewName(string newName)
		{
			string directory, name;
			FileSystemPath.SplitPath(Path, TargetFileSystem.DirectorySeparators, out directory, out name);
			Path = TargetFileSystem.CombinePath(directory, newName);
		}

		public override string GetErrorMessage()
		{
			return string.Format(errorFormat, Path);
		}

		public override AbstractFileInfo GetFileInfo(bool source)
		{
			// Returns null for the side this operation does not work on.
			if(source != isSource)
			{
				return null;
			}
			return TargetFileSystem.CreateFileInfo(Path, isFile ? FileAttributes.Normal : FileAttributes.Directory, -1, DateTime.MinValue);
		}
	}

	internal sealed class CreateDirectoryOperation : PathOperation
	{
		private bool createFullPath;

		public CreateDirectoryOperation(string path, bool isSource, AsyncOperation asyncOp, FileSystem fileSystem, ProgressFileItem item, bool createFullPath)
			: base(path, "Unable to create empty directory '{0}'.", false, isSource, asyncOp, fileSystem, item,
				TransferConfirmNextActions.Rename, TransferState.CreatingDirectory, TransferState.DirectoryCreated, TransferState.DirectoryCreationFailed,
				TransferConfirmReason.DirectoryCreationFailed, FileSystemExceptionStatus.CannotCreateDirectory)
		{
			this.createFullPath = createFullPath;
		}

		public override bool Execute()
		{
			// With createFullPath the whole path is created in one call and the per-directory
			// change in base.Execute is skipped.
			if(createFullPath)
			{
				ResolvedPath = Path;
				TargetFileSystem.CreateDirectoryTree(ResolvedPath, Item, AsyncOp);
			}
			else
			{
				// base.Execute must run first because it sets ResolvedPath, which may be just the
				// name.
				base.Execute();
				TargetFileSystem.CreateSingleDirectory(ResolvedPath, Item, AsyncOp);
			}
			return true;
		}
	}

	internal sealed class DeleteEmptyDirectoryOperation : PathOperation
	{
		public DeleteEmptyDirectoryOperation(string path, bool isSource, AsyncOperation asyncOp, FileSystem fileSystem, ProgressFileItem item, bool isDeletion)
			: base(path, "Unable to delete empty directory '{0}'.", false, isSource, asyncOp, fileSystem, item,
				default(TransferConfirmNextActions),
				isDeletion ? TransferState.DeletingDirectory : TransferState.RemovingEmptyDirectory,
				isDeletion ? TransferState.DirectoryDeleted : TransferState.EmptyDirectoryRemoved,
				isDeletion ? TransferState.DirectoryDeletionFailed : TransferState.EmptyDirectoryRemovalFailed,
				TransferConfirmReason.EmptyDirectoryDeletionFailed, FileSystemExceptionStatus.CannotDeleteDirectory)
		{
		}

		public override bool Execute()
		{
			base.Execute();
			TargetFileSystem.DeleteDirectory(ResolvedPath, Item, AsyncOp);
			return true;
		}
	}

	internal sealed class MoveOperation : FileSystemOperation
	{
		private string sourcePath;
		private string destinationPath;
		private bool overwrite;

		public MoveOperation(string sourcePath, string destinationPath, bool overwrite, AsyncOperation asyncOp, FileSystem fileSystem, ProgressFileItem item)
			: base(null, asyncOp, fileSystem, item, TransferConfirmNextActions.Rename, TransferState.MovingItem, TransferState.ItemMoved,
				TransferState.ItemMoveFailed, TransferConfirmReason.ItemMoveFailed, FileSystemExceptionStatus.CannotMoveItem)
		{
			this.sourcePath = sourcePath;
			this.destinationPath = destinationPath;
			this.overwrite = overwrite;
		}

		public override bool Execute()
		{
			// With overwrite, the existing destination is deleted first; the move is not attempted
			// if the deletion was incomplete.
			if(overwrite)
			{
				if(Item.SourceFileInfo.IsDirectory)
				{
					FileSystemTransferStatistics statistics = TargetFileSystem.DeleteDirectory(Item.DestinationFileInfo.FullName, false, RecursionMode.Recursive, true, (SearchCondition)null, SymlinksResolveAction.Skip, 0, false, AsyncOp);
					// Any item counted but not deleted means a partial deletion, so the method
					// returns false before moving.
					if(statistics.TotalDirectories + statistics.TotalFiles > statistics.DirectoriesTransferred + statistics.FilesTransferred)
					{
						return false;
					}
				}
				else if(!FileSystem.ExecuteOperation(new DeleteFileOperation(Item.DestinationFileInfo.FullName, false, AsyncOp, TargetFileSystem, Item)))
				{
					return false;
				}
			}
			TargetFileSystem.MoveItem(sourcePath, destinationPath, Item, AsyncOp);
			return true;
		}

		public override void SetSourcePath(string path)
		{
			sourcePath = path;
		}

		public override void SetDestinationPath(string path)
		{
			destinationPath = path;
		}

		public override string GetErrorMessage()
		{
			return string.Format("Unable to move item '{0}' to '{1}'.", sourcePath, destinationPath);
		}

		public override AbstractFileInfo GetFileInfo(bool source)
		{
			if(source)
			{
				return TargetFileSystem.CreateFileInfo(sourcePath, default(FileAttributes), -1, DateTime.MinValue);
			}
			return TargetFileSystem.CreateFileInfo(destinationPath, default(FileAttributes), -1, DateTime.MinValue);
		}
	}
	#endregion
	
}
