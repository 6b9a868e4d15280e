/*
 * Runs the per-thread work of a transfer. Each worker runs RunTransferLogic, which pulls items
 * from the shared statistics' file list and passes each one to ExecuteFileOperation until the
 * thread is told to pause or stop. ExecuteFileOperation resolves the destination and makes sure
 * its parent directories exist, through DoCreateParentDirectoryStructure and
 * DoCreateFileSystemStructure. It then applies the overwrite mode and copies or renames the item;
 * for moves it deletes the source and rolls emptied directories up through
 * FinishItemProcessingHelper. Threads share _globalTransferInfo and signal each other through
 * TransferThreadInfo.State, while per-item progress lives in ProgressFileItem.State and is changed
 * under locks on the item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ComponentPro.Diagnostics;
using System.Threading;

namespace ComponentPro.IO
{
	public partial class Transferrer
	{
		/// <summary>
		/// Sentinel compared with ProgressFileItem.TotalLength. Items that carry it are left out of
		/// processed-length and skip accounting below. A parent that carries it makes
		/// DoCreateParentDirectoryStructure create RelativeDestinationPath instead of a parent
		/// chain.
		/// </summary>
		private const long UndefinedSize = -2;

		/// <summary>
		/// ItemAdded handler, subscribed only in multithreaded mode. It moves at most one Idle
		/// thread to Processing; if no thread is Idle, nothing changes. After a wait,
		/// RunTransferLogic treats a state other than Idle as a cue to loop back and fetch items.
		/// </summary>
		internal void FileList_ItemAdded(ProgressFileItem obj)
		{
			for (int i = 0; i < _globalTransferInfo.ThreadList.Count; i++)
			{
				TransferThreadInfo threadInfo = _globalTransferInfo.ThreadList[i];
				if (threadInfo.State == TransferThreadState.Idle)
				{
					threadInfo.State = TransferThreadState.Processing;
					break;
				}
			}
		}

		/// <summary>
		/// Called when an item ends without being transferred. Callers pass either 0 or the length
		/// captured before processing began.
		/// </summary>
		private void IncreaseReadyLength(ProgressFileItem fileItem, long readyIncrease)
		{
			_globalTransferInfo.TransferStatistics.IncreaseReadyLength(fileItem, readyIncrease);
		}

		/// <summary>
		/// Creates the destination directory for a directory item at most once; the lock on the
		/// item keeps two threads from doing it twice. Returns false only when the create operation
		/// reports failure, and true when the directory was already created.
		/// </summary>
		private bool DoCreateParentDirectory(ProgressFileItem fileItem, TransferThreadInfo threadInfo, TransferState stateHint)
		{
			TransferOptions config = (TransferOptions)_globalTransferInfo.Options;
			lock (fileItem)
			{
				if (fileItem.State != TransferState.DirectoryCreated)
				{
					// The caller's stateHint is overwritten with the state read inside the lock,
					// and that is the value tested later.
					stateHint = fileItem.State;
					// Without flattening, the real directory is created on the thread's
					// destination file system.
					if (!config.Flatten)
					{
						if (FileSystem.ExecuteOperation(new CreateDirectoryContext(null, false, _globalTransferInfo.AsyncOperation, threadInfo.DestinationFileSystem, fileItem, CreateDirectoryContext.CreateDirectoryReason.ParentDirOfDestFile)) == false)
						{
							return false;
						}
					}
					else
					{
						// When flattening, no directory is made and the item is only marked
						// created, unless it is already marked deleted.
						if (fileItem.State != TransferState.DirectoryDeleted)
							fileItem.State = TransferState.DirectoryCreated;
					}
					// An item that had been moved keeps ItemMoved instead of the state set just
					// above, and it adds nothing to the processed count.
					if (stateHint != TransferState.ItemMoved)
					{
						// One processed unit is counted, except for a directory with children
						// during a move, or an item carrying the sentinel length.
						if ((config.MoveFiles == false || fileItem.ChildrenCount == 0) && fileItem.TotalLength != UndefinedSize)
						{
							_globalTransferInfo.TransferStatistics.IncreaseProcessedLength();
						}
					}
					else
					{
						fileItem.State = TransferState.ItemMoved;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Prepares a directory item and returns 1 when it is ready or deferred, or 0 when it was
		/// skipped or failed. A directory that is already created returns at once. One already
		/// mid-copy or mid-build only needs its directory created. Otherwise handlers may skip it,
		/// its contents may be listed and queued, and its destination directory is created now or
		/// left for its children to create on demand.
		/// </summary>
		private int DoCreateFileSystemStructure(ProgressFileItem fileItem, TransferThreadInfo threadInfo)
		{
			TransferState stateHint = fileItem.State;
			if (stateHint == TransferState.DirectoryCreated)
			{
				return 1;
			}
			else if (stateHint == TransferState.CopyingDirectory || stateHint == TransferState.BuildingDirectoryStructure)
			{
				if (!this.DoCreateParentDirectory(fileItem, threadInfo, stateHint))
				{
					return 0;
				}

				return 1;
			}
			else
			{
				// CopyingDirectory event raised before any work; a handler that sets Skip makes
				// the directory count as ready with no bytes and be reported as skipped.
				FileSystemProgressEventArgs itemPreProcessed = new FileSystemProgressEventArgs(_globalTransferInfo.AsyncOperation, TransferState.CopyingDirectory, fileItem);
				FileSystemProgressEventArgs.RaiseEvent(itemPreProcessed);
				if (itemPreProcessed.Skip)
				{
					IncreaseReadyLength(fileItem, 0);
					FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(_globalTransferInfo.AsyncOperation, TransferState.ItemSkipped, fileItem));
					return 0;
				}
				FileInfoCollection dirItemsList = null;
				TransferOptions config;
				// Listing happens only when the structure has not been built yet and relative
				// paths are not being preserved; in all other cases dirItemsList stays null.
				if (stateHint != TransferState.DirectoryStructureBuilt && _globalTransferInfo.PreserveRelativePath == false)
				{
					WriteDiag(TraceEventType.Verbose, "Browsing dir {0} for files and dirs to transfer", fileItem.SourceFileInfo.FullName);
					FileSystemProgressEventArgs buildingStructureArgs = new FileSystemProgressEventArgs(_globalTransferInfo.AsyncOperation, TransferState.BuildingDirectoryStructure, fileItem);
					FileSystemProgressEventArgs.RaiseEvent(buildingStructureArgs);
					if (!buildingStructureArgs.Skip)
					{
						string fullName = fileItem.SourceFileInfo.OriginalPath;
						while (true)
						{
							try
							{
								// Unfiltered listing, recursive when the options ask for it.
								// UnfilteredChildrenCount is what FinishItemProcessingHelper later
								// compares against to decide that the directory is empty.
								dirItemsList = threadInfo.SourceFileSystem.ListDirectorySync(fullName, _globalTransferInfo.SearchPattern, _globalTransferInfo.Options.SearchCondition, ListDirFlags.Unfiltered | (_globalTransferInfo.Options.Recursive ? ListDirFlags.Recursively : ListDirFlags.Default), _globalTransferInfo.AsyncOperation);
								fileItem.UnfilteredChildrenCount = dirItemsList.UnfilteredCount;
								goto LABEL_Proceed;
							}
							catch (Exception ex)
							{
								// The exception handler decides: Abort throws, Skip ends the item
								// as skipped, Retry lists again, and any other action goes on with
								// dirItemsList still null.
								switch (FileSystemTransferStatistics.OnFileException(_globalTransferInfo.SourceFileSystem, _globalTransferInfo.DestinationFileSystem, fileItem, fileItem.SourceFileInfo.FullName, ex, _globalTransferInfo.AsyncOperation))
								{
									case ExceptionHandlingActions.Abort:
										throw new FileSystemException(string.Format("Unable to retrieve directory hierarchy of '{0}'.", fullName), ex, FileSystemExceptionStatus.DirectoryStructureRetrievalFailed, false, fileItem);
									case ExceptionHandlingActions.Skip:
										goto LABEL_Exit;
									case ExceptionHandlingActions.Retry:
										continue;
									default:
										goto LABEL_Proceed;
								}
							}
						}
					}
				LABEL_Exit:
					IncreaseReadyLength(fileItem, 0);
					FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(_globalTransferInfo.AsyncOperation, TransferState.ItemSkipped, fileItem));
					return 0;
				}

			LABEL_Proceed:
				config = (TransferOptions)_globalTransferInfo.Options;
				// Decides whether the directory is worth handling. Example: with
				// CreateDirectoriesOnDemand on, TransferWholeDirectories off and a listing of
				// Count 0, the left part (ChildrenCount != 0 or list not null) is true but the
				// right part is false. The item then falls through to the ready-with-0-bytes exit,
				// so no empty directory is created.
				if (config.TransferWholeDirectories || !config.CreateDirectoriesOnDemand || (fileItem.ChildrenCount != 0 || dirItemsList != null) && (dirItemsList == null || dirItemsList.Count != 0))
				{
					// A non-empty listing is queued here. If queuing returns false while on-demand
					// mode is on, the directory is dropped through the bottom exit.
					if (dirItemsList == null || dirItemsList.Count <= 0 || _globalTransferInfo.TransferStatistics.AddMultipleFilesToTransferList(_globalTransferInfo.AsyncOperation, threadInfo.SourceFileSystem, threadInfo.DestinationFileSystem, fileItem, dirItemsList, false) || !config.CreateDirectoriesOnDemand)
					{
						// In on-demand mode the directory is not created here; its children create
						// it later through DoCreateParentDirectoryStructure.
						if (config.CreateDirectoriesOnDemand)
						{
							return 1;
						}

						// The directory is created when it has known children and no listing, when
						// empty directories are not disabled, or when the listing found entries.
						if (fileItem.ChildrenCount > 0 && dirItemsList == null || config.CreateEmptyDirectories != OptionValue.Disable || dirItemsList != null && dirItemsList.Count > 0)
						{
							if (!this.DoCreateParentDirectory(fileItem, threadInfo, stateHint))
							{
								return 0;
							}

							// With DeleteEmptyDirectories, an empty source can be finished at
							// once. When moving by renaming, that means an empty listing or no
							// children; for a copy-then-delete move, it means no unfiltered
							// children.
							if (config.DeleteEmptyDirectories)
							{
								if (config.MoveByRenaming)
								{
									if (dirItemsList != null && dirItemsList.Count == 0 || (dirItemsList == null && fileItem.ChildrenCount == 0))
									{
										this.FinishItemProcessing(fileItem, threadInfo.SourceFileSystem, _globalTransferInfo.AsyncOperation, true, false, _globalTransferInfo.Recursive);
									}
								}
								else
								{
									if (fileItem.UnfilteredChildrenCount == 0 && config.MoveFiles)
									{
										this.FinishItemProcessing(fileItem, threadInfo.SourceFileSystem, _globalTransferInfo.AsyncOperation, false, true, _globalTransferInfo.Recursive);
									}
								}
							}

							return 1;
						}
					}
				}
				// Reached when the directory is neither created nor deferred. It counts as ready
				// with 0 bytes, and 0 tells the caller that nothing was done.
				IncreaseReadyLength(fileItem, 0);
				return 0;
			}
		}

		/// <summary>
		/// Makes sure every ancestor of a non-flattened item exists at the destination. It walks up
		/// from the parent, collecting ancestors not yet created, and stops at the first one that
		/// is DirectoryCreated or ItemMoved. It fails at once if an ancestor failed or was skipped.
		/// It then processes the collected ancestors outermost first, so each one's own parent
		/// exists before it.
		/// </summary>
		private bool DoCreateParentDirectoryStructure(ProgressFileItem fileItem, TransferThreadInfo threadInfo)
		{
			if (fileItem.Parent.State == TransferState.DirectoryCreated)
			{
				return true;
			}

			List<ProgressFileItem> requiredParents = new List<ProgressFileItem>();
			ProgressFileItem item = fileItem.Parent;
			// A parent carrying the sentinel length stands for the transfer root. Creating the
			// relative destination path once is all that is needed for it, and the list of
			// required parents stays empty.
			if (item != null && item.TotalLength == UndefinedSize)
			{
				// The state is checked again inside the lock, so only the first thread to get the
				// lock creates the path.
				if (item.State == TransferState.DirectoryCreated)
				{
					goto LABEL_PARENTSNEEDED;
				}
				lock (item.SyncRoot)
				{
					if (item.State != TransferState.DirectoryCreated)
					{
						string path = _globalTransferInfo.RelativeDestinationPath;
						FileSystem fileSystem = fileItem.DestinationFileInfo.FileSystem;
						if (!_globalTransferInfo.RelativeDestinationCreated && path.Length > 0)
						{
							// Only "." and ".." are left out; for example "ab" (length 2) is
							// created, while ".." is not.
							if (path.Length > 2 || (path != "." && path != ".."))
							{
								ProgressFileItem directoryItem = new ProgressFileItem();
								directoryItem.DestinationFileInfo = fileSystem.CreateFileInfo(path, true);
								directoryItem.Owner = this._globalTransferInfo.TransferStatistics.FileList;
								FileSystem.ExecuteOperation(new CreateDirectoryContext(path, false, _globalTransferInfo.AsyncOperation, fileSystem, directoryItem, CreateDirectoryContext.CreateDirectoryReason.RelativeDestinationPath));
							}
						}
						item.State = TransferState.DirectoryCreated;
					}
				}
				goto LABEL_PARENTSNEEDED;
			}

			if (item == null)
				goto LABEL_PARENTSNEEDED;

		LABEL_GATHERPARENTS:
			switch (item.State)
			{
				case TransferState.DirectoryCreationFailed:
				case TransferState.ItemSkipped:
					return false;

				case TransferState.DirectoryCreated:
				case TransferState.ItemMoved:
					goto LABEL_PARENTSNEEDED;

				default:
					// Inserting at the front keeps the list root-first. For a file at a/b/c.txt,
					// where neither a nor b is created, the list ends up as [a, b].
					requiredParents.Insert(0, item);
					item = item.Parent;
					break;
			}
			if (item != null)
				goto LABEL_GATHERPARENTS;

		LABEL_PARENTSNEEDED:
			for (int i = 0; i < requiredParents.Count; i++)
			{
				item = requiredParents[i];
				// A parentless root whose structure is already built is created directly at
				// RelativeDestinationPath, and only in recursive mode. Every other ancestor goes
				// through ExecuteFileOperation.
				if (item.Parent == null && i == 0 && item.State == TransferState.DirectoryStructureBuilt)
				{
					if (_globalTransferInfo.Recursive)
					{
						item.DestinationFileInfo = threadInfo.Destination.CreateFileInfo(_globalTransferInfo.RelativeDestinationPath, false);
						if (FileSystem.ExecuteOperation(new CreateDirectoryContext(_globalTransferInfo.RelativeDestinationPath, false, _globalTransferInfo.AsyncOperation, threadInfo.DestinationFileSystem, item, CreateDirectoryContext.CreateDirectoryReason.ParentDirOfDestFile)) == false)
						{
							return false;
						}
					}
				}
				else if (this.ExecuteFileOperation(item, threadInfo, false, false) == 0)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Completes a move-by-rename. fileExists is -1 when unknown, 0 when absent and 1 when
		/// present. When it is -1, overwrite is allowed only if the effective mode is Overwrite and
		/// a refresh shows the destination exists. After the rename, a directory counts one
		/// processed unit and a file adds its length as pending. The parent's child count is then
		/// updated.
		/// </summary>
		private bool FinishFileTransfer(ProgressFileItem fileItem, int fileExists, TransferThreadInfo threadInfo)
		{
			bool overwrite;
			if (fileExists == -1)
			{
				overwrite = (fileItem.FileOverwriteMode == null ? ((TransferOptions)_globalTransferInfo.Options).FileOverwriteMode : fileItem.FileOverwriteMode.Value) == FileOverwriteMode.Overwrite && fileItem.DestinationFileInfo.Refresh();
			}
			else
			{
				overwrite = fileExists == 1;
			}

			if (FileSystem.ExecuteOperation(new RenameItemContext(fileItem.SourceFileInfo.OriginalPath, fileItem.DestinationFileInfo.FullName, overwrite, _globalTransferInfo.AsyncOperation, threadInfo.SourceFileSystem, fileItem)) == false)
			{
				return false;
			}

			if (fileItem.SourceFileInfo.IsDirectory)
			{
				this._globalTransferInfo.TransferStatistics.IncreaseProcessedLength();
			}
			else
			{
				this._globalTransferInfo.TransferStatistics.IncreasePendingLength(fileItem.SourceFileInfo.Length);
			}

			// Parent accounting is skipped for a parent carrying the sentinel length.
			if (fileItem.Parent != null && fileItem.Parent.TotalLength != UndefinedSize)
			{
				lock (fileItem.Parent)
				{
					fileItem.Parent.ProcessedChildrenCount++;
					// With DeleteEmptyDirectories, the parent is handed to FinishItemProcessing on
					// the source side, and the completion walk below is not done.
					if (((TransferOptions)_globalTransferInfo.Options).DeleteEmptyDirectories)
					{
						this.FinishItemProcessing(fileItem.Parent, threadInfo.SourceFileSystem, _globalTransferInfo.AsyncOperation, true, false, _globalTransferInfo.Recursive);
						goto LABEL_SUCCESS;
					}

					// Example: a parent with ChildrenCount 3 reaches 3 on its third renamed child.
					// One processed unit is then added for it and for each ancestor above it,
					// until an ancestor with the sentinel length is reached.
					if (fileItem.Parent.ProcessedChildrenCount == fileItem.Parent.ChildrenCount)
					{
						for (ProgressFileItem parent = fileItem.Parent; parent != null && parent.TotalLength != UndefinedSize; parent = parent.Parent)
						{
							this._globalTransferInfo.TransferStatistics.IncreaseProcessedLength();
						}
					}
				}
			}

		LABEL_SUCCESS: return true;
		}

		/// <summary>
		/// Deletes the source after a successful copy in move mode. Only when the delete succeeds
		/// is the parent's processed count raised and the parent offered for removal; a failed
		/// delete leaves the parent untouched.
		/// </summary>
		private void FinishFileMoving(ProgressFileItem fileItem, TransferThreadInfo threadInfo)
		{
			if (FileSystem.ExecuteOperation(new DeleteFileContext(fileItem.SourceFileInfo.FullName, false, _globalTransferInfo.AsyncOperation, threadInfo.SourceFileSystem, fileItem)))
			{
				if (fileItem.Parent != null)
				{
					lock (fileItem.Parent)
					{
						fileItem.Parent.ProcessedChildrenCount++;
						this.FinishItemProcessing(fileItem.Parent, threadInfo.SourceFileSystem, _globalTransferInfo.AsyncOperation, false, false, _globalTransferInfo.Recursive);
					}
				}
			}
		}

		/// <summary>
		/// Looks up destinationFileName on the first file system argument and fetches only the
		/// parts the mode compares: times for the time modes, length for the size and resume modes,
		/// and everything otherwise. ExecuteFileOperation passes the destination file system first
		/// and treats a null result as "no existing item".
		/// </summary>
		internal static FileInfoBase GetExistingFileInfoHelper(FileSystem sourceFileSystem, FileSystem destinationFileSystem, string destinationFileName, FileOverwriteMode fileOverwriteMode, AsyncOperation asyncOperation)
		{
			GetItemInfoParts part;
			switch (fileOverwriteMode)
			{
				case FileOverwriteMode.OverwriteOlderFiles:
				case FileOverwriteMode.OverwriteNewerFiles:
				case FileOverwriteMode.OverwriteFilesWithDifferentLastModifiedTime:
					part = GetItemInfoParts.Time;
					break;
				case FileOverwriteMode.OverwriteFilesWithDifferentSizes:
				case FileOverwriteMode.ResumeFileTransfer:
					part = GetItemInfoParts.Length;
					break;
				default:
					part = GetItemInfoParts.All;
					break;
			}

			return sourceFileSystem.GetItemInfoSync(destinationFileName, part, asyncOperation);
		}

		/// <summary>
		/// Used when RecheckItemExistence is set. It refreshes the source and, if the source has
		/// vanished, asks handlers what to do through an event offering Retry, Skip and Cancel,
		/// with Cancel as the default. Retry checks again. Skip reports the item ready with
		/// oldReady bytes and returns false. Any other action throws
		/// FileSystemItemNotFoundException. The item stays locked the whole time, including while
		/// the handlers run.
		/// </summary>
		private bool BeforeFileOperation(TransferThreadInfo threadInfo, ProgressFileItem fileItem, long oldReady)
		{
			FileInfoBase source;
			TransferConfirmReason reason;
			string confirmText;
			TransferConfirmNextActions availableActions;
			bool canProceed;
			lock (fileItem)
			{
				TransferConfirmNextActions nextAction;
				do
				{
					source = fileItem.SourceFileInfo;
					if (source.RefreshSync(_globalTransferInfo.AsyncOperation))
					{
						canProceed = true;
						goto LABEL_CLEANUP;
					}
					else
					{
						if (source.IsFile)
						{
							reason = TransferConfirmReason.FileNoLongerFound;
							confirmText = "File '{0}' not found.";
						}
						else
						{
							reason = TransferConfirmReason.DirectoryNoLongerFound;
							confirmText = "Directory '{0}' not found.";
						}
						confirmText = string.Format(confirmText, fileItem.SourceFileInfo.FullName, fileItem.DestinationFileInfo.FullName);
						availableActions = TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel;
						TransferConfirmEventArgs args = new TransferConfirmEventArgs(_globalTransferInfo.AsyncOperation, confirmText, fileItem, threadInfo.SourceFileSystem ?? fileItem.SourceFileInfo.FileSystem, fileItem.SourceFileInfo, threadInfo.DestinationFileSystem ?? fileItem.DestinationFileInfo.FileSystem, fileItem.DestinationFileInfo, TransferConfirmNextActions.Cancel, availableActions, null, reason);
						TransferConfirmEventArgs.RaiseEvent(args);
						nextAction = args.NextAction;
					}
				} while (nextAction == TransferConfirmNextActions.Retry);
				if (nextAction == TransferConfirmNextActions.Skip)
				{
					IncreaseReadyLength(fileItem, oldReady);
					WriteDiag(TraceEventType.Information, "File or directory {0} has been removed while transferring.", fileItem.SourceFileInfo.FullName);
					canProceed = false;
					goto LABEL_CLEANUP;
				}
				throw new FileSystemItemNotFoundException(source);
			}

		LABEL_CLEANUP: return canProceed;
		}

		/// <summary>
		/// Finds the first free destination name by filling the pattern with num = 1, 2, 3 and so
		/// on until FileExists reports false. The extension is split at the last dot: for example
		/// "a.tar.gz" becomes "a.tar(1).gz" under the default pattern, and "a.tar(2).gz" if that
		/// name is also taken.
		/// </summary>
		private void FileRenamingCallback(FileInfoBase destinationFileInfo)
		{
			string resultPathPattern = ((TransferOptions)_globalTransferInfo.Options).RenamingPattern ?? "{name}({num}).{ext}";
			FileSystem destinationFileSystem = destinationFileInfo.FileSystem;
			string originalDirectoryName, originalName;
			FileSystemPath.SplitPath(destinationFileInfo.FullName, destinationFileSystem.DirectorySeparators, out originalDirectoryName, out originalName);
			string formattedCandidateName, extension, nameWithoutExtension;
			int dotIndex = originalName.LastIndexOf('.');
			if (dotIndex == -1)
			{
				nameWithoutExtension = originalName;
				extension = null;
			}
			else
			{
				nameWithoutExtension = originalName.Substring(0, dotIndex);
				extension = originalName.Substring(dotIndex + 1);
			}

			int num = 1;
			string actualUsablePath;
			while (true)
			{
				formattedCandidateName = resultPathPattern.Replace("{name}", nameWithoutExtension).Replace("{ext}", extension).Replace("{num}", num.ToString());
				actualUsablePath = destinationFileInfo.FileSystem.CombinePath(originalDirectoryName, formattedCandidateName);
				if (destinationFileSystem.FileExists(actualUsablePath) == false)
					break;
				num++;
			}
			// The file info is updated in place; callers then restart their existence check with
			// the new name.
			destinationFileInfo.UpdateFullName(actualUsablePath);
		}

		/// <summary>
		/// Processes one item and returns 1 when it is done (transferred, left as is by the
		/// overwrite rules, or already finished), 0 when it failed, was skipped or the thread is
		/// stopping, and 2 when a pause interrupted it. On 2, RunTransferLogic pauses and calls
		/// again with hasPreviousException set. Each pass of the outer loop is one attempt, and a
		/// Retry chosen after an error starts another pass.
		/// </summary>
		internal virtual int ExecuteFileOperation(ProgressFileItem fileItem, TransferThreadInfo threadInfo, bool firstRun, bool hasPreviousException)
		{
			// Terminal states short-circuit, so callers such as DoCreateParentDirectoryStructure
			// can call this repeatedly on the same ancestor without redoing work.
			if (fileItem.State == TransferState.DirectoryCreated || fileItem.State == TransferState.ItemMoved)
			{
				return 1;
			}
			else if (fileItem.State == TransferState.FileCopyFailed || fileItem.State == TransferState.DirectoryCreationFailed || fileItem.State == TransferState.ItemMoveFailed || fileItem.State == TransferState.ItemSkipped)
			{
				return 0;
			}
			// With relative paths preserved, a directory that has not started waits until
			// ProcessingCompleted is signalled. A pause seen afterwards returns 1 here, because
			// PreserveRelativePath is true in this branch.
			if (fileItem.State == TransferState.None && _globalTransferInfo.PreserveRelativePath && fileItem.SourceFileInfo.IsDirectory == true)
			{
				fileItem.ProcessingCompleted.WaitOne();
				switch (threadInfo.State)
				{
					case TransferThreadState.Pausing:
						if (_globalTransferInfo.PreserveRelativePath == false)
						{
							return 2;
						}
						else
						{
							return 1;
						}
					case TransferThreadState.Stopping:
						return 0;
				}
			}

			// Children of a failed, skipped or unmoved parent are counted ready with no bytes and
			// reported as processed, without any file operation.
			if (fileItem.Parent != null)
			{
				TransferState parentState = fileItem.Parent.State;
				if (parentState == TransferState.DirectoryCreationFailed || parentState == TransferState.ItemMoveFailed || parentState == TransferState.ItemSkipped)
				{
					this.IncreaseReadyLength(fileItem, 0);
					this.OnItemProcessed(new TransferQueueItemProcessedEventArgs(fileItem));
					return 0;
				}
			}

			FileSystem originalSource = null, originalDestination = null;

			// In multithreaded mode a directory is held under its SyncRoot for the whole attempt.
			// The finally block releases it once per pass, so a retried pass must enter it again.
			if (fileItem.SourceFileInfo.IsDirectory == true && multiThreaded == true)
			{
				System.Threading.Monitor.Enter(fileItem.SyncRoot);
			}

			// Records whether the caller supplied the destination, so the finally block clears
			// only a destination created here when the file list is not retained.
			bool destinationFileWasSet = fileItem.DestinationFileInfo != null;
			// interrupted suppresses the ItemProcessed event in finally. While
			// itemCategorizationRequested is true, an exception goes straight to the error tail of
			// the catch block without asking handlers.
			bool interrupted = false, itemCategorizationRequested = false;
			TransferOptions effectiveOptions = (TransferOptions)_globalTransferInfo.Options;
			FileSystemTransferStatistics stats = this._globalTransferInfo.TransferStatistics;

			do
			{
				TransferConfirmReason transferFailedReason = TransferConfirmReason.FileTransferFailed;

				try
				{
					if (effectiveOptions.Flatten == false)
					{
						this.InitializeDestinationFileInfo(fileItem, threadInfo);
					}
					else
					{
						// Flattening drops the source hierarchy. For example,
						// RelativeDestinationPath sub and the name a.txt give sub/a.txt; because
						// that path is not rooted, it is then combined with Destination.
						string sourceRelativeDestinationPath = this._globalTransferInfo.DestinationFileSystem.CombinePath(this._globalTransferInfo.RelativeDestinationPath, fileItem.SourceFileInfo.Name);
						string absoluteDestinationPath = this._globalTransferInfo.DestinationFileSystem.IsPathRooted(sourceRelativeDestinationPath) ? sourceRelativeDestinationPath : this._globalTransferInfo.DestinationFileSystem.CombinePath(this._globalTransferInfo.Destination, sourceRelativeDestinationPath);
						FileInfoBase sourceRelativeBasedDestinationPath = this._globalTransferInfo.DestinationFileSystem.CreateFileInfo(absoluteDestinationPath, sourceRelativeDestinationPath, fileItem.SourceFileInfo.IsFile);
						fileItem.DestinationFileInfo = sourceRelativeBasedDestinationPath;
					}

					// The item's own file systems are saved here and put back in finally. The
					// thread's file systems are created only on the first run and used for every
					// operation in between.
					originalSource = fileItem.SourceFileInfo.FileSystem;
					originalDestination = fileItem.DestinationFileInfo.FileSystem;
					if (firstRun)
					{
						threadInfo.SourceFileSystem = InitializeFileSystem(originalSource, threadInfo, true);
						threadInfo.DestinationFileSystem = InitializeFileSystem(originalDestination, threadInfo, false);
						threadInfo.OngoingFile = fileItem;
					}
					fileItem.SourceFileInfo.FileSystem = threadInfo.SourceFileSystem;
					fileItem.DestinationFileInfo.FileSystem = threadInfo.DestinationFileSystem;
					// Captured before any work, so each skip path can report the item's full
					// length as ready.
					long oldReady = fileItem.Length;
					if (effectiveOptions.RecheckItemExistence)
					{
						itemCategorizationRequested = true;
						if (!BeforeFileOperation(threadInfo, fileItem, oldReady))
							return 0;
					}

					// Parent directories are needed only without flattening. Items flagged
					// CreateParentDirectory have the whole chain created from
					// DestinationFileInfo.DirectoryName. Other child items build missing ancestors
					// themselves, except when whole directories are transferred, or for
					// directories in on-demand mode.
					if (effectiveOptions.Flatten == false)
					{
						if (fileItem.CreateParentDirectory == false)
						{
							if (fileItem.Parent != null && effectiveOptions.TransferWholeDirectories == false)
							{
								if (fileItem.SourceFileInfo.IsDirectory == false || effectiveOptions.CreateDirectoriesOnDemand == false)
								{
									if (!DoCreateParentDirectoryStructure(fileItem, threadInfo))
									{
										IncreaseReadyLength(fileItem, oldReady);
										return 0;
									}
								}
							}
						}
						else
						{
							stats.CreateParentDirectoryStructure(threadInfo.DestinationFileSystem, fileItem.Parent, fileItem.DestinationFileInfo.DirectoryName, _globalTransferInfo.AsyncOperation);
						}
					}

					// Pause and stop requests are honoured only after setup, before anything is
					// transferred. A pause marks the pass as interrupted, so finally does not
					// report the item as processed.
					switch (threadInfo.State)
					{
						case TransferThreadState.Pausing:
							interrupted = true;
							if (_globalTransferInfo.PreserveRelativePath)
								return 1;
							else
								return 2;
						case TransferThreadState.Stopping:
							return 0;
					}

					// Directories are handed to DoCreateFileSystemStructure, unless whole
					// directories are transferred without flattening, in which case they are
					// copied like files.
					if (fileItem.SourceFileInfo.IsDirectory)
					{
						if (!effectiveOptions.TransferWholeDirectories || effectiveOptions.Flatten)
						{
							itemCategorizationRequested = true;
							return this.DoCreateFileSystemStructure(fileItem, threadInfo);
						}
					}

					TransferConfirmNextActions confirmNextAction = TransferConfirmNextActions.Cancel;
					// -1 means the destination is unknown, 0 absent and 1 present. The value is
					// passed to FinishFileTransfer and used by the resume path.
					int destinationItemExistenceState = -1;

					while (true)
					{
						// On a repeat after a pause, an item left in the Canceled state is resumed
						// instead of using its configured overwrite mode.
						FileOverwriteMode checkMode = hasPreviousException && fileItem.State == TransferState.Canceled ? FileOverwriteMode.ResumeFileTransfer : (fileItem.FileOverwriteMode ?? effectiveOptions.FileOverwriteMode);

						// Overwrite needs no lookup, so the existence state stays -1.
						if (checkMode == FileOverwriteMode.Overwrite)
							goto NON_CONFIRMABLE_MODE;

						FileInfoBase destinationFileInfo = GetExistingFileInfoHelper(threadInfo.DestinationFileSystem, threadInfo.SourceFileSystem, fileItem.DestinationFileInfo.OriginalPath, checkMode, _globalTransferInfo.AsyncOperation);
						if (destinationFileInfo == null)
						{
							destinationItemExistenceState = 0;
							goto NON_CONFIRMABLE_MODE;
						}
						else
						{
							destinationItemExistenceState = 1;
							// From here on, the fetched destination info replaces the item's, so
							// its size and offset are read from the real file.
							fileItem.DestinationFileInfo = destinationFileInfo;
							switch (checkMode)
							{
								case FileOverwriteMode.Skip:
									// Jumping to FINISH_TRANSFER leaves the destination as is and
									// counts the item as ready; the method still returns 1.
									goto FINISH_TRANSFER;
								case FileOverwriteMode.OverwriteFilesWithDifferentSizes:
									if (destinationFileInfo.Length != fileItem.SourceFileInfo.Length)
									{
										confirmNextAction = TransferConfirmNextActions.Overwrite;
										goto NON_CONFIRMABLE_MODE;
									}

									goto FINISH_TRANSFER;
								case FileOverwriteMode.OverwriteFilesWithDifferentChecksums:
									// Checksums are computed only when sizes match, because
									// different sizes already decide the case. The changed reason
									// makes a failure during checksums report
									// ChecksumCalculationFailed.
									if (destinationFileInfo.Length == fileItem.SourceFileInfo.Length)
									{
										transferFailedReason = TransferConfirmReason.ChecksumCalculationFailed;
										if (AreFileChecksumsEqual(destinationFileInfo, fileItem.SourceFileInfo))
										{
											goto FINISH_TRANSFER;
										}
									}
									confirmNextAction = TransferConfirmNextActions.Overwrite;
									goto NON_CONFIRMABLE_MODE;
								case FileOverwriteMode.OverwriteOlderFiles:
									// CompareDateTime uses TimeResolution, so times within that
									// resolution compare as equal. A destination that is as new as
									// the source, or newer, is kept.
									if (FileInfoComparer.CompareDateTime(destinationFileInfo.LastWriteTime, fileItem.SourceFileInfo.LastWriteTime, effectiveOptions.TimeResolution) >= 0)
									{
										goto FINISH_TRANSFER;
									}
									else
									{
										confirmNextAction = TransferConfirmNextActions.Overwrite;
										goto NON_CONFIRMABLE_MODE;
									}
								case FileOverwriteMode.OverwriteNewerFiles:
									if (FileInfoComparer.CompareDateTime(destinationFileInfo.LastWriteTime, fileItem.SourceFileInfo.LastWriteTime, effectiveOptions.TimeResolution) <= 0)
									{
										goto FINISH_TRANSFER;
									}
									else
									{
										confirmNextAction = TransferConfirmNextActions.Overwrite;
										goto NON_CONFIRMABLE_MODE;
									}
								case FileOverwriteMode.OverwriteFilesWithDifferentLastModifiedTime:
									if (FileInfoComparer.CompareDateTime(destinationFileInfo.LastWriteTime, fileItem.SourceFileInfo.LastWriteTime, effectiveOptions.TimeResolution) == 0)
									{
										goto FINISH_TRANSFER;
									}
									else
									{
										confirmNextAction = TransferConfirmNextActions.Overwrite;
										goto NON_CONFIRMABLE_MODE;
									}
								case FileOverwriteMode.ResumeFileTransfer:
									// Example: a source of 1000 bytes and a destination of 400
									// resume; equal sizes count as done.
									if (fileItem.SourceFileInfo.Length > destinationFileInfo.Length)
									{
										confirmNextAction = TransferConfirmNextActions.ResumeFileTransfer;
										goto NON_CONFIRMABLE_MODE;
									}
									else if (fileItem.SourceFileInfo.Length == destinationFileInfo.Length)
									{
										goto FINISH_TRANSFER;
									}
									break;
								case FileOverwriteMode.CustomCompare:
									if (effectiveOptions.Comparer == null)
										throw new System.ArgumentException("CustomCompare mode selected but the custom Comparer is null.");
									// Any non-zero comparer result overwrites. confirmNextAction
									// stays Cancel, so this is never treated as a resume.
									if (effectiveOptions.Comparer.Compare(fileItem.SourceFileInfo, new FileInfoBase[] { destinationFileInfo })[0] != 0)
									{
										goto NON_CONFIRMABLE_MODE;
									}
									goto FINISH_TRANSFER;
								case FileOverwriteMode.Confirm:
									string confirmText = string.Format("File '{0}' already exists.", destinationFileInfo.FullName);
									// Rename, Retry, Skip and Cancel are always offered. Files
									// also get the size and age rules, the checksum rule when a
									// common algorithm exists, and resume only when the source is
									// longer and both file systems support resumed copying.
									TransferConfirmNextActions availableActions = TransferConfirmNextActions.Overwrite | TransferConfirmNextActions.Rename | TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel;
									if (fileItem.SourceFileInfo.IsFile)
									{
										availableActions |= TransferConfirmNextActions.OverwriteFilesWithDifferentSizes | TransferConfirmNextActions.OverwriteOlderFiles;
										if (FileSystem.GetCommonChecksumAlgorithms(fileItem.SourceFileInfo.FileSystem, fileItem.DestinationFileInfo.FileSystem) != null)
										{
											availableActions |= TransferConfirmNextActions.OverwriteFilesWithDifferentChecksums;
										}
										if (fileItem.SourceFileInfo.Length > destinationFileInfo.Length && (threadInfo.DestinationFileSystem.FileSystemFeatures & FileSystemFeatures.ResumeCopyFrom) != 0 && (threadInfo.SourceFileSystem.FileSystemFeatures & FileSystemFeatures.ResumeCopyTo) != 0)
										{
											availableActions |= TransferConfirmNextActions.ResumeFileTransfer;
										}
									}

									TransferConfirmEventArgs args = new TransferConfirmEventArgs(_globalTransferInfo.AsyncOperation, confirmText, fileItem, threadInfo.SourceFileSystem, fileItem.SourceFileInfo, threadInfo.DestinationFileSystem, destinationFileInfo, TransferConfirmNextActions.Cancel, availableActions, null, TransferConfirmReason.FileAlreadyExists);
									TransferConfirmEventArgs.RaiseEvent(args);
									confirmNextAction = args.NextAction;
									if (args.NextAction == TransferConfirmNextActions.Retry)
									{
										continue;
									}

									itemCategorizationRequested = true;

									// A handler's NewName is joined to the current destination
									// directory; without one, the renaming pattern is used or the
									// call throws. Either way the loop checks the new name again.
									if (args.NextAction == TransferConfirmNextActions.Rename)
									{
										if (args.NewName == null)
										{
											if (((TransferOptions)_globalTransferInfo.Options).RenamingPattern != null)
											{
												FileRenamingCallback(destinationFileInfo);
												continue;
											}

											throw new FileSystemException("Neither new name for the file nor renaming pattern is set.", (Exception)null, FileSystemExceptionStatus.FileAlreadyExists);
										}

										fileItem.DestinationFileInfo.UpdateFullName(threadInfo.DestinationFileSystem.CombinePath(fileItem.DestinationFileInfo.DirectoryName, args.NewName));
										continue;
									}
									else if (args.NextAction == TransferConfirmNextActions.Cancel)
									{
										// Canceled is set before throwing, so a later pass with
										// hasPreviousException resumes the file. The exception
										// skips the prompt because itemCategorizationRequested is
										// already true.
										fileItem.State = TransferState.Canceled;
										throw new FileSystemItemAlreadyExistsException(destinationFileInfo);
									}

									if (args.NextAction == TransferConfirmNextActions.Overwrite || args.NextAction == TransferConfirmNextActions.ResumeFileTransfer)
									{
										goto NON_CONFIRMABLE_MODE;
									}

									// The remaining choices are flag tests that apply their rule
									// once for this file. Any other choice, such as Skip, leaves
									// the destination as is.
									if ((args.NextAction & TransferConfirmNextActions.OverwriteFilesWithDifferentSizes) != 0)
									{
										if (destinationFileInfo.Length != fileItem.SourceFileInfo.Length)
										{
											goto NON_CONFIRMABLE_MODE;
										}
										goto FINISH_TRANSFER;
									}
									else if ((args.NextAction & TransferConfirmNextActions.OverwriteOlderFiles) != 0)
									{
										if (destinationFileInfo.LastWriteTime < fileItem.SourceFileInfo.LastWriteTime)
										{
											goto NON_CONFIRMABLE_MODE;
										}
										goto FINISH_TRANSFER;
									}
									else if ((args.NextAction & TransferConfirmNextActions.OverwriteFilesWithDifferentChecksums) != 0)
									{
										if (destinationFileInfo.Length != fileItem.SourceFileInfo.Length || !AreFileChecksumsEqual(destinationFileInfo, fileItem.SourceFileInfo))
										{
											goto NON_CONFIRMABLE_MODE;
										}
										goto FINISH_TRANSFER;
									}
									goto FINISH_TRANSFER;
								case FileOverwriteMode.Rename:
									// After renaming, the next lookup normally finds nothing, so
									// the copy proceeds with existence state 0.
									FileRenamingCallback(destinationFileInfo);
									continue;
								default:
									goto NON_CONFIRMABLE_MODE;
							}
						}

					NON_CONFIRMABLE_MODE:
						if (effectiveOptions.MoveByRenaming == false)
						{
							// Resuming needs an existing destination. Both offsets are set to its
							// length; for example, with a 400-byte destination both become 400,
							// and TotalBytesSkipped grows by 400 on the first attempt only.
							if (confirmNextAction == TransferConfirmNextActions.ResumeFileTransfer)
							{
								if (destinationItemExistenceState == -1)
									destinationItemExistenceState = fileItem.DestinationFileInfo.RefreshSync(_globalTransferInfo.AsyncOperation) ? 1 : 0;
								if (destinationItemExistenceState == 0)
									throw new FileSystemItemNotFoundException(fileItem.DestinationFileInfo);
								fileItem.DestinationOffset = fileItem.SourceOffset = fileItem.DestinationFileInfo.Length;
								if (!hasPreviousException)
									this._globalTransferInfo.TransferStatistics.TotalBytesSkipped += fileItem.DestinationOffset;
							}
							itemCategorizationRequested = true;
							long transferredLength = FileSystem.CopyToSync(fileItem, _globalTransferInfo.AsyncOperation);
							itemCategorizationRequested = false;
							// A negative length means nothing was transferred. On a first resume
							// attempt, the skipped bytes added above are taken back so the totals
							// do not count them.
							if (transferredLength < 0)
							{
								if (confirmNextAction != TransferConfirmNextActions.ResumeFileTransfer || hasPreviousException)
								{
									goto FINISH_TRANSFER;
								}
								else
								{
									this._globalTransferInfo.TransferStatistics.TotalBytesSkipped -= fileItem.DestinationOffset;
								}
								goto FINISH_TRANSFER;
							}
							else
							{
								this._globalTransferInfo.TransferStatistics.IncreaseCompletedCount();
							}

							if (effectiveOptions.MoveFiles)
							{
								itemCategorizationRequested = true;
								this.FinishFileMoving(fileItem, threadInfo);
								itemCategorizationRequested = false;
							}

						}
						else
						{
							itemCategorizationRequested = true;
							bool fileFinisherResult = this.FinishFileTransfer(fileItem, destinationItemExistenceState, threadInfo);
							itemCategorizationRequested = false;
							if (!fileFinisherResult)
								goto FINISH_TRANSFER;
							else
								goto SUCCEEDED;
						}

						goto SUCCEEDED;
					// Jumps here report the item as ready with its original length instead of
					// transferred bytes.
					FINISH_TRANSFER:
						IncreaseReadyLength(fileItem, oldReady);
						goto SUCCEEDED;
					}
				}
				catch (Exception ex)
				{
					// The error is kept on the item. A FileSystemException that already names both
					// items is reused; any other exception is wrapped with the description.
					fileItem.Error = ex;
					FileSystemOperationCanceledException cancelEx = ex as FileSystemOperationCanceledException;

					string faultDescription = string.Format(transferFailedReason == TransferConfirmReason.ChecksumCalculationFailed ? "Cannot calculate checksums for '{0}' and '{1}' file." : (effectiveOptions.MoveByRenaming ? "Failed to rename file '{0}' to '{1}'." : "Failed to copy file '{0}' to '{1}'."), fileItem.SourceFileInfo.FullName, fileItem.DestinationFileInfo != null ? fileItem.DestinationFileInfo.FullName : null);
					FileSystemException fex = ex as FileSystemException;

					if (fex == null || fex.SourceItem == null || fex.DestinationItem == null)
						fex = new FileSystemException(faultDescription, ex, FileSystemExceptionStatus.TransferFailed, false, fileItem);
					this._globalTransferInfo.TransferStatistics.LastException = fex;
					// Handlers are asked only outside the categorized spans and only for errors
					// that are not cancellations. Skip counts the item ready and returns 1. Retry
					// takes the directory lock again and runs a new pass. Cancel throws unless
					// ContinueTransferOnError is set.
					if (itemCategorizationRequested == false && cancelEx == null)
					{
						TransferConfirmNextActions availableActions = TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel;
						TransferConfirmEventArgs args = new TransferConfirmEventArgs(_globalTransferInfo.AsyncOperation, faultDescription, fileItem, threadInfo.SourceFileSystem ?? fileItem.SourceFileInfo.FileSystem, fileItem.SourceFileInfo, threadInfo.DestinationFileSystem ?? fileItem.DestinationFileInfo.FileSystem, fileItem.DestinationFileInfo, TransferConfirmNextActions.Cancel, availableActions, ex, transferFailedReason);
						TransferConfirmEventArgs.RaiseEvent(args);

						switch (args.NextAction)
						{
							case TransferConfirmNextActions.Skip:
								this._globalTransferInfo.TransferStatistics.IncreaseReadyLength(fileItem, fileItem.Length);
								goto SUCCEEDED;
							case TransferConfirmNextActions.Retry:
								// The finally block releases the directory lock once per pass,
								// so it is taken again for the next pass.
								if (fileItem.SourceFileInfo.IsDirectory == true && multiThreaded == true)
								{
									System.Threading.Monitor.Enter(fileItem.SyncRoot);
								}
								continue;
							case TransferConfirmNextActions.Cancel:
								if (_globalTransferInfo.ContinueTransferOnError == false)
									throw fex;
								break;
						}
					}

					// With no worker threads configured, the exception propagates to the caller
					// instead of being stored on the thread.
					if (_maxThreadCount == 0)
					{
						throw cancelEx ?? (Exception)fex;
					}
					else if (cancelEx != null)
					{
						// A cancellation caused by a pause returns 2 so the item is redone after
						// the pause, unless it was already copied or relative paths are preserved.
						if (threadInfo.State == TransferThreadState.Pausing || threadInfo.State == TransferThreadState.Paused)
							if (fileItem.State != TransferState.FileCopied && !_globalTransferInfo.PreserveRelativePath)
							{
								interrupted = true;
								return 2;
							}
					}

					// Errors are stored on the thread for CheckForExceptiones to gather, and the
					// thread is set to Stopping so RunTransferLogic ends it.
					if (_globalTransferInfo.ContinueTransferOnError == false)
					{
						WriteDiag(TraceEventType.Verbose, "Thread {0} has error: {1}", threadInfo.ThreadId, ex);
						threadInfo.Exceptions.Add((Exception)fex);
						threadInfo.State = TransferThreadState.Stopping;
						return 0;
					}
					else if (cancelEx == null)
					{
						WriteDiag(TraceEventType.Verbose, "Error: " + ex.ToString());
						if (fileItem.State != TransferState.FileCopied)
						{
							fileItem.State = TransferState.FileCopyFailed;
						}

						threadInfo.Exceptions.Add((Exception)fex);
						return 0;
					}
					break;
				}
				finally
				{
					fileItem.SourceFileInfo.FileSystem = originalSource;
					if (fileItem.DestinationFileInfo != null)
					{
						fileItem.DestinationFileInfo.FileSystem = originalDestination;
					}

					if (!interrupted)
					{
						if (fileItem.SourceFileInfo.IsDirectory == false || fileItem.Error != null)
						{
							this.OnItemProcessed(new TransferQueueItemProcessedEventArgs(fileItem));
						}
					}
					if (fileItem.SourceFileInfo.IsDirectory == true && multiThreaded == true)
					{
						System.Threading.Monitor.Exit(fileItem.SyncRoot);
					}

					if (_globalTransferInfo.Options.RetainFileList == false)
					{
						if (destinationFileWasSet == false)
						{
							fileItem.DestinationFileInfo = null;
						}
						if (this._globalTransferInfo.TransferStatistics.FileList != null)
						{
							this._globalTransferInfo.TransferStatistics.FileList.RemoveItemFromList(fileItem);
						}
					}
				}
			} while (true);

		SUCCEEDED:

			return 1;
		}

		/// <summary>
		/// Compares with the preferred algorithm when both sides support it. Otherwise, if fallback
		/// is allowed, it sorts the common algorithms and tries them from the highest value down,
		/// ignoring case. It returns true at the first match and false only when every common
		/// algorithm differs.
		/// </summary>
		private bool AreFileChecksumsEqual(FileInfoBase destinationFileInfo, FileInfoBase sourceFileInfo)
		{
			List<FileChecksumType> availableChecksums = FileSystem.GetCommonChecksumAlgorithms(destinationFileInfo.FileSystem, sourceFileInfo.FileSystem);
			if (availableChecksums == null)
				throw new FileSystemNotSupportedException(null, "Source and destination file do not support checksum types in common.");

			TransferOptions effectiveOptions = (TransferOptions)_globalTransferInfo.Options;
			for (int i = 0; i < availableChecksums.Count; i++)
			{
				if (availableChecksums[i] == effectiveOptions.PreferredChecksumType)
					return sourceFileInfo.GetChecksum(effectiveOptions.PreferredChecksumType) == destinationFileInfo.GetChecksum(effectiveOptions.PreferredChecksumType);
			}

			if (effectiveOptions.AutoSelectFallbackChecksumAlgorithm == false)
				throw new FileSystemNotSupportedException(null, string.Format("Either source or destination file system doesn't support the preferred checksum '{0}'.", effectiveOptions.PreferredChecksumType));

			availableChecksums.Sort();
			for (int i = availableChecksums.Count - 1; i >= 0; i--)
			{
				if (string.Compare(sourceFileInfo.GetChecksum(availableChecksums[i]), destinationFileInfo.GetChecksum(availableChecksums[i]), StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Rolls completion up the directory tree. When all unfiltered children are processed and
		/// deletion is enabled, the directory is deleted. On success, its parent's count rises and
		/// the same check repeats one level up, with context.ChildItem reassigned each time; a
		/// failed delete counts a skip. Example: a directory with 2 unfiltered children, both
		/// processed, is deleted and its parent is checked next.
		/// </summary>
		internal static void FinishItemProcessingHelper(ProgressFileItem item, FileOperationContext context, bool deleteEmptyDirectories, bool isAlreadyDeleted, bool refreshGroupDeletion)
		{
			// Items with the sentinel length are left alone unless refreshGroupDeletion is set.
			if (refreshGroupDeletion == false && item.TotalLength == UndefinedSize)
				return;
			if (item.ProcessedChildrenCount == item.UnfilteredChildrenCount & deleteEmptyDirectories)
			{
				context.ChildItem = item;
				if (FileSystem.ExecuteOperation(context))
				{
					// isAlreadyDeleted only avoids counting this item twice; ancestors are always
					// counted as false.
					if (!isAlreadyDeleted)
					{
						if (!refreshGroupDeletion || item.TotalLength != UndefinedSize)
						{
							item.TransferStatistics.IncreaseProcessedLength();
						}
					}
					if (item.Parent != null)
					{
						item.Parent.ProcessedChildrenCount++;
						FinishItemProcessingHelper(item.Parent, context, deleteEmptyDirectories, false, refreshGroupDeletion);
					}
					return;
				}
				else if (!isAlreadyDeleted && (!refreshGroupDeletion || item.TotalLength != UndefinedSize))
				{
					item.TransferStatistics.IncreaseSkippedCount();
					return;
				}
			}
			else if (item.ProcessedChildrenCount == item.ChildrenCount)
			{
				for (ProgressFileItem parent = item; parent != null && (refreshGroupDeletion || parent.TotalLength != UndefinedSize) && parent.ProcessedChildrenCount == parent.ChildrenCount; parent = parent.Parent)
				{
					item.TransferStatistics.IncreaseSkippedCount();
					parent.State = TransferState.ItemSkipped;
				}
			}
		}

		internal void FinishItemProcessing(ProgressFileItem item, FileSystem sourceFileSystem, AsyncOperation asyncOperation, bool isSource, bool isAlreadyDeleted, bool refreshGroupDeletion)
		{
			// The context deletes on the source or the destination side according to isSource.
			// Whether deletion happens at all is taken from the current options.
			FinishItemProcessingHelper(item, new DeleteItemContext(null, true, asyncOperation, sourceFileSystem, item, isSource), ((TransferOptions)_globalTransferInfo.Options).DeleteEmptyDirectories, isAlreadyDeleted, refreshGroupDeletion);
		}

		/// <summary>
		/// States are flags: the method returns true when every other thread's state shares a bit
		/// with expectedState. The calling thread is ignored, so a single-thread list always
		/// returns true.
		/// </summary>
		internal virtual bool TestThreadState(TransferThreadState expectedState, TransferThreadInfo currentThreadInfo)
		{
			for (int i = 0; i < _globalTransferInfo.ThreadList.Count; i++)
			{
				if (_globalTransferInfo.ThreadList[i] != currentThreadInfo)
				{
					if ((expectedState & _globalTransferInfo.ThreadList[i].State) == 0)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// If all other threads are stopped or idle, there is no work left, so this thread moves to
		/// Stopping. Otherwise it blocks once on OperationNotifier and checks again. If other
		/// threads are still busy, its Idle or Paused state is left for RunTransferLogic to act on.
		/// </summary>
		internal void WaitForThreadToComplete(TransferThreadInfo threadInfo)
		{
			if (TestThreadState(TransferThreadState.Stopped | TransferThreadState.Idle, threadInfo))
			{
				threadInfo.State = TransferThreadState.Stopping;
				return;
			}
			else
			{
				threadInfo.OperationNotifier.WaitOne();
				if (TestThreadState(TransferThreadState.Stopped | TransferThreadState.Idle, threadInfo))
				{
					threadInfo.State = TransferThreadState.Stopping;
					return;
				}
			}
		}

		internal virtual void OnThreadWait(TransferThreadInfo threadInfo)
		{
			threadInfo.State = TransferThreadState.Idle;
			WaitForThreadToComplete(threadInfo);
		}

		internal virtual void OnThreadPause(TransferThreadInfo threadInfo)
		{
			threadInfo.State = TransferThreadState.Paused;
			WaitForThreadToComplete(threadInfo);
		}

		internal virtual void OnThreadQuit(TransferThreadInfo threadInfo)
		{
			threadInfo.State = TransferThreadState.Stopped;
		}

		/// <summary>
		/// Body of each worker thread. Stopping quits at once. Pausing waits, then fetches work
		/// unless a stop arrived meanwhile. With no item left, the thread waits and fetches again
		/// only if still Idle afterwards. Otherwise it loops back to read its new state.
		/// </summary>
		internal void RunTransferLogic(object threadInfo)
		{
			TransferThreadInfo context = ((TransferThreadInfo)threadInfo);
		LABEL_Start:
			while (true)
			{
				if (context.State == TransferThreadState.Stopping)
				{
					WriteDiag(TraceEventType.Verbose, "Transfer thread " + context.ThreadId + " quits on stop.");
					OnThreadQuit(context);
					return;
				}
				else if (context.State == TransferThreadState.Pausing)
				{
					WriteDiag(TraceEventType.Verbose, "Transfer thread " + context.ThreadId + " paused.");
					OnThreadPause(context);
					WriteDiag(TraceEventType.Verbose, "Transfer thread " + context.ThreadId + " waked up from the previous pause.");
					if (context.State == TransferThreadState.Stopping)
						continue;
					goto LABEL_NEXTITEM;
				}
				else
				{
					goto LABEL_NEXTITEM;
				}

			// States other than Idle or Processing, such as Pausing or Stopping, go back to the
			// top to be handled there.
			LABEL_WAIT:
				if (context.State != TransferThreadState.Idle && context.State != TransferThreadState.Processing)
				{
					continue;
				}
				OnThreadWait(context);
				if (context.State != TransferThreadState.Idle)
				{
					continue;
				}

			LABEL_NEXTITEM:
				ProgressFileItem item;
				if ((item = this._globalTransferInfo.TransferStatistics.GetNextItemToTransfer()) == null)
				{
					goto LABEL_WAIT;
				}

				context.State = TransferThreadState.Processing;
				bool hasPreviousException = false;
				for (; ; )
				{
					// A return of 2 pauses the thread and then repeats the same item with
					// hasPreviousException set, which lets a canceled file resume; a stop during
					// that pause restarts the loop, where the thread quits.
					if (ExecuteFileOperation(item, context, true, hasPreviousException) == 2)
					{
						WriteDiag(context.SourceFileSystem, TraceEventType.Verbose, "Transfer thread " + context.ThreadId + " paused by user. Waiting to process the canceled item again.");
						OnThreadPause(context);
						WriteDiag(context.SourceFileSystem, TraceEventType.Verbose, "Transfer thread " + context.ThreadId + " waked up from a paused state. New state " + context.State);
						if (context.State == TransferThreadState.Stopping)
						{
							goto LABEL_Start;
						}
						WriteDiag(context.SourceFileSystem, TraceEventType.Verbose, "Transfer thread " + context.ThreadId + " retry transferring file " + item.SourceFileInfo.FullName);
						hasPreviousException = true;
						continue;
					}
					break;
				}

				context.OngoingFile = null;

				// After each item, a surplus thread removes itself from the list under its lock
				// and ends, which shrinks the pool when _maxThreadCount was lowered.
				lock (this._globalTransferInfo.ThreadList)
				{
					if (_maxThreadCount < this._globalTransferInfo.ThreadList.Count)
					{
						context.State = TransferThreadState.Stopped;
						this._globalTransferInfo.ThreadList.Remove(context);
						break;
					}
				}
			}
		}
	}
}
