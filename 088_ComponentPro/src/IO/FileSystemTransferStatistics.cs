/*
 * Tracks counts, byte totals and timing for a multi-item file transfer, and builds the ordered
 * list of items that the transfer works through. The list-based AddFilesToTransfer resolves the
 * sources and adds each one through AddItemToTransfer. AddFilesToListOverride then lists each
 * directory and recurses through AddToParent and AddToParentOverride, inserting children right
 * after their parent in the shared ProgressFileList. Symlinks are resolved with confirmation
 * events, and the symlinksChecked table catches targets that come up twice. During the transfer,
 * the counter methods update fields that TotalPercentage and the properties read; when record is
 * set, every reading property forwards to that other instance instead.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ComponentPro;
using ComponentPro.Io;

namespace ComponentPro.IO {
	/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/Type/*" />
	public sealed partial class FileSystemTransferStatistics {
		/// <summary>
		/// Return codes of RetrieveDirectoryStructureRetrievalFailedLiteral, tested by
		/// AddFilesToListOverride: abort throws, skip marks the directory as skipped, and retry
		/// lists it again.
		/// </summary>
		const int AbortListing = 0;
		const int SkipListing = 1;
		const int RetryListing = 2;
		/// <summary>
		/// Takes one placeholder, which is filled with the link's full name when a resolved symlink
		/// target has already been recorded in symlinksChecked.
		/// </summary>
		const string RecursiveLinkMessage = "Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTree property of the TransferOptions object does cause any confliction.";

		MultiFileOperationOptions options;
		/// <summary>
		/// Resolved symlink target paths already accepted by AddItemToTransfer; finding a key here
		/// a second time means a loop or a duplicate. Access is guarded by locking the table
		/// itself.
		/// </summary>
		SafeTable<string, bool> symlinksChecked = new SafeTable<string, bool>();
		/// <summary>
		/// Destination directory paths already handled by EnsuresDirectoryCreated, so each exact
		/// path string is created at most once per instance.
		/// </summary>
		SafeTable<string, bool> createdDirectories = new SafeTable<string, bool>();
		#region FileSystemTransferStatistics(bool setStartTime) constructor
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/FileSystemTransferStatistics/*" />
		public FileSystemTransferStatistics() : this(true) {
		}
		/// <summary>
		/// Passing false leaves started at its default value until a caller assigns Started; the
		/// public constructor always passes true.
		/// </summary>
		internal FileSystemTransferStatistics(bool setStartTime) {
			fileList = new ProgressFileList(this);
			if (setStartTime)
				started = DateTime.Now;
		}
		#endregion FileSystemTransferStatistics(bool setStartTime) constructor

		#region FromSubTos(IList<FileSystemTransferStatistics> subTos) method
		/// <summary>
		/// With exactly one part, that same instance is returned (given a file list if it lacks
		/// one), not a copy. Otherwise every counter is summed, the earliest start and latest end
		/// are kept, and the parts' file lists are appended in order. The merged comparison target
		/// is ItemCount, unless any part uses Auto, in which case it becomes TotalBytes.
		/// </summary>
		internal static FileSystemTransferStatistics FromSubTos(IList<FileSystemTransferStatistics> subTos) {
			if (subTos.Count == 1) {
				if (subTos[0].FileList == null)
					subTos[0].FileList = new ProgressFileList(subTos[0]);
				return subTos[0];
			}
			// This constructor stamps the start time, but that value is overwritten with the
			// earliest part's start below.
			FileSystemTransferStatistics result = new FileSystemTransferStatistics();
			// Sentinels that any real value beats. For example, parts started at 5 s and 2 s and
			// ended at 20 s and 15 s give a merged span of 2 s to 20 s.
			DateTime earliest = DateTime.MaxValue;
			DateTime latest = DateTime.MinValue;
			TransferStatisticsComparisonTarget target = TransferStatisticsComparisonTarget.ItemCount;
			for (int i = 0; i < subTos.Count; i++) {
				FileSystemTransferStatistics sub = subTos[i];
				if (sub.Started < earliest)
					earliest = sub.Started;
				if (sub.Ended > latest)
					latest = sub.Ended;
				// Reading a part's property returns its record's value when record is set, so
				// forwarded parts contribute the values they forward to.
				result.TotalBytes += sub.TotalBytes;
				result.TotalFiles += sub.TotalFiles;
				result.TotalDirectories += sub.TotalDirectories;
				result.FilesSkipped += sub.FilesSkipped;
				result.DirectoriesSkipped += sub.DirectoriesSkipped;
				result.TotalBytesSkipped += sub.TotalBytesSkipped;
				result.TotalBytesTransferred += sub.TotalBytesTransferred;
				result.DirectoriesProcessed += sub.DirectoriesProcessed;
				result.FilesProcessed += sub.FilesProcessed;
				if (sub.fileList != null) {
					// Locks the list object itself, which is the same object the list-building
					// code locks.
					lock (result.fileList) {
						result.fileList.AddRange(sub.fileList);
					}
				}
				// A single Auto part is enough to switch the merged result to byte-based
				// percentages.
				if (sub.fileComparisonTarget == TransferStatisticsComparisonTarget.Auto)
					target = TransferStatisticsComparisonTarget.TotalBytes;
			}
			result.Started = earliest;
			result.Ended = latest;
			result.fileComparisonTarget = target;
			return result;
		}
		#endregion FromSubTos(IList<FileSystemTransferStatistics> subTos) method

		#region FreeBody() method
		/// <summary>
		/// Releases the symlink and created-directory tables, and the file list unless keepFileList
		/// is true. Listing, EnsuresDirectoryCreated and ClearData all lock or clear these tables,
		/// so call this only after they are done.
		/// </summary>
		internal void FreeBody(bool keepFileList) {
			symlinksChecked = null;
			createdDirectories = null;
			if (!keepFileList)
				fileList = null;
		}
		#endregion FreeBody() method

		#region Options Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/Options/*" />
		public MultiFileOperationOptions Options { 
			get { return options; } 
			internal set { options = value; }
		}
		#endregion Options Property

		#region EnsuresDirectoryCreated(FileSystem fileSystem, fileItem, path, AsyncOperation operation) method
		/// <summary>
		/// An empty path creates nothing. The lock is held across the creation call, so concurrent
		/// callers wait for each other. The path is recorded only after creation returns, so a
		/// creation that throws leaves the path unrecorded, and a later call tries again.
		/// </summary>
		internal void EnsuresDirectoryCreated(FileSystem fileSystem, ProgressFileItem fileItem, string path, 
			AsyncOperation operation) {
			if (path.Length > 0) {
				lock (createdDirectories) {
					if (!createdDirectories.ContainsKey(path)) {
						fileSystem.EnsuresDirectoryCreatedSync(path, fileItem, operation);
						createdDirectories.Add(path, true);
					}
				}
			}
		}
		#endregion EnsuresDirectoryCreated(FileSystem fileSystem, fileItem, path, AsyncOperation operation) method

		#region AddFilesToTransfer(AsyncOperation operation, FileSystem sourceFileSystem, FileSystem destFileSystem, ProgressFileItem parent, FileInfoCollection subItems, bool buildDestPath) method
		/// <summary>
		/// Adds the already-listed children of parent. Files are always added; directories are
		/// added only when Recursive is on and they match the search condition. Items go at the end
		/// of the list when AddToEnd is set, otherwise right after parent. For example, with parent
		/// at index 4, three files land at 5, 6 and 7. Added items are chained in order through
		/// NextSibling. Returns true when at least one item was added.
		/// </summary>
		internal bool AddFilesToTransfer(AsyncOperation operation, FileSystem sourceFileSystem, FileSystem destFileSystem,
			ProgressFileItem parent, FileInfoCollection subItems, bool buildDestPath) {
			ProgressFileItem previous;
			// The whole batch is inserted under the list lock, so no other thread that locks the
			// list sees a partly added set.
			lock (FileList) {
				int count = 0;
				int start = FileList.AddToEnd ? FileList.Count : parent.Index + 1;
				previous = null;
				for (int i = 0; i < subItems.Count; i++) {
					FileInfoBase item = subItems[i];
					if (!item.IsDirectory ||
						Options.Recursive && FileSystem.IsMatch(Options.SearchCondition, item, GlobalTransferInfo.searchPattern, false)) {
						// AddItemToTransfer returns null for a skipped symlink. In that case count
						// does not advance, and the next item takes the same slot.
						ProgressFileItem added = AddItemToTransfer(operation, start + count, sourceFileSystem, destFileSystem, ref item, parent, null, buildDestPath, false);
						if (added == null)
							continue;
						if (previous != null)
							previous.NextSibling = added;
						previous = added;
						count++;
					}
				}
			}
			return previous != null;
		}
		#endregion AddFilesToTransfer(AsyncOperation operation, FileSystem sourceFileSystem, FileSystem destFileSystem, ProgressFileItem parent, FileInfoCollection subItems, bool buildDestPath) method

		#region AddItemToTransfer(AsyncOperation operation, int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, ref FileInfoBase fileToAdd, ProgressFileItem parent, string destDirPath, bool buildDestPath, bool isSourcePath) method
		/// <summary>
		/// Resolves symlinks first, then creates the item, optionally computes its destination
		/// path, inserts it at idx (or appends it for -1), and increments the parent's
		/// ChildrenCount. Returns null whenever the item is skipped. fileToAdd is passed by ref, so
		/// the caller ends up holding the resolved target's info rather than the link's.
		/// </summary>
		internal ProgressFileItem AddItemToTransfer(AsyncOperation operation, int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, 
			ref FileInfoBase fileToAdd, ProgressFileItem parent, string destDirPath, bool buildDestPath, bool isSourcePath) {
			// This is a loop because a resolved target can itself be a symlink; each hop goes
			// through the same confirmation and repeat checks.
			while (fileToAdd.IsSymlink) {
				string message;
				TransferConfirmEventArgs e;
				// Skip drops links silently. Follow and FollowAndIgnoreRecursiveSymlinks go
				// straight to resolution. Any other setting asks the handlers first, with
				// FollowLink as the default answer.
				if (Options.SymlinksResolveAction == SymlinksResolveAction.Skip)
					return null;
				if (Options.SymlinksResolveAction != SymlinksResolveAction.Follow) {
					message = string.Format("Symlink '{0}' found.", fileToAdd.FullName);
					e = new TransferConfirmEventArgs(operation, message, null, sourceFileSystem, fileToAdd, destFileSystem, null,
						TransferConfirmNextActions.FollowLink,
						TransferConfirmNextActions.FollowLink | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel,
						null, TransferConfirmReason.SymlinkDetected);
					// The same event object goes to the source system, to the destination system
					// if it is a different non-null one, and then to this instance's handlers. A
					// later handler sees, and can overwrite, an earlier handler's NextAction.
					sourceFileSystem.OnTransferConfirm(e);
					if (sourceFileSystem != destFileSystem && destFileSystem != null)
						destFileSystem.OnTransferConfirm(e);
					RaiseTransferConfirm(sourceFileSystem, e);
					if (e.NextAction == TransferConfirmNextActions.Skip)
						return null;
					if (e.NextAction == TransferConfirmNextActions.Cancel)
						throw new FileSystemOperationCanceledException(message, FileSystemExceptionStatus.LinkDetected, fileToAdd);
				}
				// A source system without the ResolveSymlink feature cannot follow links, so the
				// link is dropped.
				if ((sourceFileSystem.FileSystemFeatures & FileSystemFeatures.ResolveSymlink) == 0)
					return null;

				FileInfoBase link = fileToAdd;
				string resolvedPath;
				// Repeats until the target resolves, or until the handlers choose skip or cancel.
				// The default answer on failure is Cancel.
				while (true) {
					try {
						string target = link.SymlinkPath;
						fileToAdd = sourceFileSystem.GetItemInfoSync(target, sourceFileSystem.FileInfoPartsToGetBeforeTransferring, operation);
						if (fileToAdd == null)
							throw new FileSystemException(string.Format("Cannot resolve symlink '{0}'.", target), FileSystemExceptionStatus.CannotResolveSymlink);
						// The key is built from the link's own directory plus the target's name.
						// For example, link /data/l whose target item is named docs gives
						// /data/docs.
						resolvedPath = sourceFileSystem.CombinePath(sourceFileSystem.GetDirectoryName(link.FullName), fileToAdd.Name);
						break;
					} catch (Exception ex) {
						message = string.Format("Cannot resolve symlink '{0}'.", link.FullName);
						e = new TransferConfirmEventArgs(operation, message, null, sourceFileSystem, fileToAdd, destFileSystem, null,
							TransferConfirmNextActions.Cancel,
							TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel,
							ex, TransferConfirmReason.CannotResolveSymlink);
						sourceFileSystem.OnTransferConfirm(e);
						if (sourceFileSystem != destFileSystem && destFileSystem != null)
							destFileSystem.OnTransferConfirm(e);
						// Retry loops back to GetItemInfoSync on the same link.
						if (e.NextAction == TransferConfirmNextActions.Retry)
							continue;
						if (e.NextAction == TransferConfirmNextActions.Cancel)
							throw new FileSystemException(message, ex, FileSystemExceptionStatus.CannotResolveSymlink, true);
						// Any remaining answer, in practice Skip, drops the item.
						return null;
					}
				}

				// Checking and recording under one lock stops two threads that resolve to the same
				// path from both passing.
				lock (symlinksChecked) {
					if (symlinksChecked.ContainsKey(resolvedPath)) {
						// With plain Follow, a repeat is fatal. With
						// FollowAndIgnoreRecursiveSymlinks, it is silently dropped. Any other
						// setting asks, defaulting to Skip, and every answer other than Skip
						// throws.
						if (Options.SymlinksResolveAction == SymlinksResolveAction.Follow)
							throw new FileSystemException(string.Format(RecursiveLinkMessage, link.FullName), FileSystemExceptionStatus.RecursiveLinkDetected);
						if (Options.SymlinksResolveAction == SymlinksResolveAction.FollowAndIgnoreRecursiveSymlinks)
							return null;
						message = string.Format("Recursive symlink '{0}' found. The directory is being added twice.", link.FullName);
						e = new TransferConfirmEventArgs(operation, message, null, sourceFileSystem, fileToAdd, destFileSystem, null,
							TransferConfirmNextActions.Skip,
							TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel,
							null, TransferConfirmReason.RecursiveSymlinkDetected);
						sourceFileSystem.OnTransferConfirm(e);
						if (sourceFileSystem != destFileSystem && destFileSystem != null)
							destFileSystem.OnTransferConfirm(e);
						if (e.NextAction == TransferConfirmNextActions.Skip)
							return null;
						throw new FileSystemException(string.Format(RecursiveLinkMessage, link.FullName), FileSystemExceptionStatus.RecursiveLinkDetected);
					}
					// The key stays recorded for the life of the instance, until ClearData or
					// FreeBody.
					symlinksChecked.Add(resolvedPath, true);
				}
			}

			// By this point fileToAdd is no longer a symlink.
			ProgressFileItem fileItem = new ProgressFileItem(fileToAdd, parent, isSourcePath);
			if (buildDestPath && destFileSystem != null) {
				// Without destDirPath, parent must be non-null and have a DestinationFileInfo. For
				// example, a parent destination of out/sub and the name a.txt give out/sub/a.txt.
				// That result is then prefixed with DestDirAbsPath, unless it is already rooted or
				// CombineDestPath is off.
				string relDestPath = destFileSystem.CombinePath(destDirPath ?? parent.DestinationFileInfo.OriginalPath, fileToAdd.Name);
				string fullDestPath = destFileSystem.IsPathRooted(relDestPath) || !GlobalTransferInfo.CombineDestPath
					? relDestPath
					: destFileSystem.CombinePath(GlobalTransferInfo.DestDirAbsPath, relDestPath);
				fileItem.DestinationFileInfo = destFileSystem.CreateFileInfo(fullDestPath, relDestPath, fileToAdd.IsFile);
			}
			// Inserting shifts every later item down by one.
			if (idx != -1)
				FileList.Insert(idx, fileItem);
			else
				FileList.Add(fileItem);
			// ChildrenCount is compared with skippedChildren in ItemSkipped, which skips a parent
			// once all of its children are skipped.
			if (parent != null)
				parent.ChildrenCount++;
			return fileItem;
		}
		#endregion AddItemToTransfer(AsyncOperation operation, int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, ref FileInfoBase fileToAdd, ProgressFileItem parent, string destDirPath, bool buildDestPath, bool isSourcePath) method

		#region AddToParent(int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, 
		// ProgressFileItem parent, FileInfoBase fileToAdd, bool buildDestPath, Action overrideOperation, AsyncOperation operation) method
		ProgressFileItem AddToParent(int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, 
			ProgressFileItem parent, FileInfoBase fileToAdd, bool buildDestPath, Action overrideOperation, AsyncOperation operation) {
			// For local file copy
			if (destFileSystem != null && destFileSystem.ExecutionCanceled() || sourceFileSystem.ExecutionCanceled()) {
				// The check runs before every item, so a deep listing stops promptly. Because &&
				// binds tighter than ||, the source is checked even when there is no destination
				// system.
				throw new FileSystemOperationCanceledException("The operation was canceled.", fileToAdd);
			}
			// fileToAdd is passed by ref, so the directory test below applies to the resolved
			// target.
			ProgressFileItem fileItem = AddItemToTransfer(operation, idx, sourceFileSystem, destFileSystem, ref fileToAdd, parent, null, buildDestPath, false);
			// Only real directories, while building a tree that is not an optimized clone, are
			// expanded here, and their children go at idx + 1, right after them.
			if (fileItem != null && fileToAdd.IsDirectory && Options.BuildDirectoryTree && !Options.OptimizeClone)
				AddFilesToListOverride(idx != -1 ? idx + 1 : -1, sourceFileSystem, destFileSystem, fileItem, fileToAdd.FullName, 
					buildDestPath, overrideOperation, operation);
			// Null when AddItemToTransfer skipped the item.
			return fileItem;
		}
		#endregion AddToParent(int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, 
		// ProgressFileItem parent, FileInfoBase fileToAdd, bool buildDestPath, Action overrideOperation, AsyncOperation operation) method

		#region AddToParentOverride(int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, 
		// ProgressFileItem parent, FileInfoBase fileToAdd, bool buildDestPath, Action overrideOperation, AsyncOperation operation) method
		ProgressFileItem AddToParentOverride(int idx, FileSystem sourceFileSystem, FileSystem destFileSystem,
			ProgressFileItem parent, FileInfoBase fileToAdd, bool buildDestPath, Action overrideOperation, AsyncOperation operation) {
			// For uploading/downloading/servers to servers
			if (destFileSystem != null && destFileSystem.ExecutionCanceled() || sourceFileSystem.ExecutionCanceled()) {
				// The same cancellation check as AddToParent, run before every directory.
				throw new FileSystemOperationCanceledException("The operation was canceled.", fileToAdd);
			}
			// Unlike AddToParent, no symlink resolution happens here. The destination always
			// combines the parent's destination path with DestDirAbsPath, read through the
			// parent's own statistics, without a rooted-path test.
			ProgressFileItem fileItem = new ProgressFileItem(fileToAdd, parent, false);
			if (buildDestPath && destFileSystem != null) {
				string relDestPath = destFileSystem.CombinePath(parent.DestinationFileInfo.OriginalPath, fileToAdd.Name);
				string fullDestPath = destFileSystem.CombinePath(parent.TransferStatistics.GlobalTransferInfo.DestDirAbsPath, relDestPath);
				fileItem.DestinationFileInfo = destFileSystem.CreateFileInfo(fullDestPath, relDestPath, fileToAdd.IsFile);
			}
			if (idx != -1)
				FileList.Insert(idx, fileItem);
			else
				FileList.Add(fileItem);
			if (parent != null)
				parent.ChildrenCount++;
			// The children are listed from the item's OriginalPath, and their insertion starts
			// right after this directory.
			if (Options.BuildDirectoryTree && !Options.OptimizeClone && Options.Recursive) {
				AddFilesToListOverride(
					idx != -1 ? idx + 1 : -1, 
					sourceFileSystem, destFileSystem, 
					fileItem, fileToAdd.OriginalPath, 
					buildDestPath, overrideOperation, operation);
			}
			return fileItem;
		}
		#endregion AddToParentOverride(int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, 
		// ProgressFileItem parent, FileInfoBase fileToAdd, bool buildDestPath, Action overrideOperation, AsyncOperation operation) method

		#region RetrieveDirectoryStructureRetrievalFailedLiteral(FileSystem sourceFileSystem, FileSystem destFileSystem, ProgressFileItem fileItem, string sourceDir, Exception e, AsyncOperation operation) method
		internal static int RetrieveDirectoryStructureRetrievalFailedLiteral(FileSystem sourceFileSystem, FileSystem destFileSystem, ProgressFileItem fileItem, string sourceDir, Exception e, AsyncOperation operation) {
			// Maps the handlers' answer on a listing failure to one of the three codes. The
			// default answer, Cancel, maps to abort. On abort, the error is stored on the item and
			// a DirectoryStructureRetrievalFailed progress event is raised.
			string str = string.Format("Unable to retrieve directory hierarchy of '{0}'.", sourceDir);
			TransferConfirmEventArgs eventArgs = new TransferConfirmEventArgs(operation, str, fileItem, sourceFileSystem, fileItem.SourceFileInfo, destFileSystem, 
				fileItem.DestinationFileInfo, TransferConfirmNextActions.Cancel, 
				TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, e,
				TransferConfirmReason.DirectoryStructureRetrievalFailed);
			TransferConfirmEventArgs.Raise(eventArgs);
			if (eventArgs.NextAction == TransferConfirmNextActions.Retry)
				return RetryListing;
			if (eventArgs.NextAction == TransferConfirmNextActions.Skip)
				return SkipListing;
			fileItem.Error = e;
			FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(operation, TransferState.DirectoryStructureRetrievalFailed, fileItem));
			return AbortListing;
		}
		#endregion RetrieveDirectoryStructureRetrievalFailedLiteral(FileSystem sourceFileSystem, FileSystem destFileSystem, ProgressFileItem fileItem, string sourceDir, Exception e, AsyncOperation operation) method

		#region AddFilesToListOverride(int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, ProgressFileItem fileItem, string sourceDir, bool buildDestPath, Action overrideOperation, AsyncOperation operation) method
		/// <summary>
		/// Lists sourceDir and inserts its entries under fileItem starting at idx. It first raises
		/// BuildingDirectoryStructure, whose Skip flag can bypass the listing entirely. Each
		/// directory's children are inserted right after that directory before its earlier siblings
		/// are placed, so the list ends up depth-first: a directory, its contents, then the next
		/// sibling.
		/// </summary>
		internal void AddFilesToListOverride(int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, ProgressFileItem fileItem,
			string sourceDir, bool buildDestPath, Action overrideOperation, AsyncOperation operation) {
			try {
				try {
					FileSystemProgressEventArgs building = new FileSystemProgressEventArgs(operation, TransferState.BuildingDirectoryStructure, fileItem, destFileSystem);
					FileSystemProgressEventArgs.RaiseEvent(building);
					bool skipped = building.Skip;
					FileInfoCollection items = null;
					while (!skipped) {
						// Runs before every listing attempt, retries included.
						if (overrideOperation != null)
							overrideOperation(fileItem);
						try {
							items = sourceFileSystem.ListDirectorySync(sourceDir, GlobalTransferInfo.searchPattern, Options.SearchCondition,
								FileSystem.GetListFlags(true, Options.Recursive, Options.SearchCondition), operation);
							FileInfoBase single;
							// Only at index 0: when the listing holds one file whose name equals
							// sourceDir's last segment, and sourceDir itself is a file, the path
							// named a file rather than a directory. For example, /in/report.txt
							// becomes a one-item list of that file, and SourceDirPath moves up to
							// its parent.
							if (idx == 0 && items.Count == 1 && items[0].IsFile &&
								string.CompareOrdinal(items[0].Name, sourceFileSystem.GetFileName(sourceDir)) == 0 &&
								(single = sourceFileSystem.GetItemInfo(sourceDir)) != null && single.IsFile) {
								items.Clear();
								items.Add(single);
								GlobalTransferInfo.SourceDirPath = sourceFileSystem.GetDirectoryName(GlobalTransferInfo.SourceDirPath);
							} else
								fileItem.totalChildren = items.UnfilteredCount;
							break;
						} catch (FileSystemOperationCanceledException) {
							throw;
						} catch (Exception ex) {
							// A failed listing of a path that turns out to be a file is handled
							// like the single-file case above, this time at any idx.
							if (!string.IsNullOrEmpty(sourceDir)) {
								FileInfoBase info = sourceFileSystem.GetItemInfo(sourceDir);
								if (info != null && info.IsFile) {
									items = sourceFileSystem.CreateItemCollection();
									items.Add(info);
									GlobalTransferInfo.SourceDirPath = sourceFileSystem.GetDirectoryName(GlobalTransferInfo.SourceDirPath);
									break;
								}
							}
							// dirInfo is used only in the exception thrown on abort.
							FileInfoBase dirInfo = sourceFileSystem.CreateFileInfo(sourceDir, false);
							int action = RetrieveDirectoryStructureRetrievalFailedLiteral(sourceFileSystem, destFileSystem, fileItem, sourceDir, ex, operation);
							if (action == SkipListing)
								skipped = true;
							else if (action != RetryListing)
								throw new FileSystemException(string.Format("Unable to retrieve directory hierarchy of '{0}'.", sourceDir), ex,
									FileSystemExceptionStatus.DirectoryStructureRetrievalFailed, dirInfo, null);
						}
					}
					// A skipped listing is counted through ItemSkipped with 0 bytes; the finally
					// block still signals builtEvent.
					if (skipped) {
						fileItem.TransferStatistics.ItemSkipped(fileItem, 0);
						return;
					}

					// -1 becomes the current end of the list, so the reverse insertion below still
					// works.
					if (idx == -1)
						idx = FileList.Count;
					ProgressFileItem previous = null;
					// Walking backwards while inserting every entry at the same idx restores
					// listing order. For example, with idx 5 and entries a, b, c, inserting c,
					// then b, then a leaves a, b, c at 5, 6 and 7. NextSibling therefore links
					// each entry to the one before it in listing order.
					for (int i = items.Count - 1; i >= 0; i--) {
						FileInfoBase item = items[i];
						ProgressFileItem added;
						// Files go through AddToParent, which resolves symlinks. Directories go
						// through AddToParentOverride only when Recursive is on and they match the
						// search condition. Other entries are ignored.
						if (!item.IsDirectory)
							added = AddToParent(idx, sourceFileSystem, destFileSystem, fileItem, item, buildDestPath, overrideOperation, operation);
						else if (Options.Recursive && FileSystem.IsMatch(Options.SearchCondition, item, GlobalTransferInfo.searchPattern, false))
							added = AddToParentOverride(idx, sourceFileSystem, destFileSystem, fileItem, item, buildDestPath, overrideOperation, operation);
						else
							continue;
						if (previous != null)
							previous.NextSibling = added;
						previous = added;
					}
					// A skipped state, for example one set by ItemSkipped's upward cascade, is
					// kept.
					if (fileItem.State != TransferState.ItemSkipped)
						fileItem.State = TransferState.DirectoryStructureBuilt;
				} catch (Exception ex) {
					// On a nested failure, each enclosing level runs this catch in turn, so every
					// ancestor item gets the error and its own failure event before the exception
					// leaves.
					if (ex is FileSystemOperationCanceledException) {
						fileItem.State = TransferState.Canceled;
						throw;
					}
					fileItem.Error = ex;
					FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(operation, TransferState.DirectoryStructureRetrievalFailed, fileItem, destFileSystem));
					throw;
				}
			} finally {
				// Signalled in every outcome, so any thread waiting for this item's structure is
				// released.
				fileItem.builtEvent.Set();
			}
		}
		#endregion AddFilesToListOverride(int idx, FileSystem sourceFileSystem, FileSystem destFileSystem, ProgressFileItem fileItem, string sourceDir, bool buildDestPath, Action overrideOperation, AsyncOperation operation) method

		#region AddFilesToTransfer(FileSystem sourceFileSystem, FileSystem destFileSystem, string sourceBasePath, IEnumerable sourceFilesToTransfer, string localDirectoryPath, bool buildDestPath, AsyncOperation operation) method
		/// <summary>
		/// Entry point for a whole directory or an explicit list. List entries may be path strings
		/// or FileInfoBase objects; relative ones are resolved against sourceBasePath. Returns the
		/// Skip flag that handlers set on the final DirectoryStructureBuilt event.
		/// </summary>
		internal bool AddFilesToTransfer(FileSystem sourceFileSystem, FileSystem destFileSystem, string sourceBasePath, IEnumerable sourceFilesToTransfer,
			string localDirectoryPath, bool buildDestPath, AsyncOperation operation) {
			List<FileInfoBase> files = null;
			if (sourceFilesToTransfer != null) {
				files = new List<FileInfoBase>();
				// Cancellation is checked once per entry while resolving.
				foreach (object source in sourceFilesToTransfer) {
					string path = source as string;
					if (sourceFileSystem.ExecutionCanceled())
						throw new FileSystemOperationCanceledException("The operation was canceled.", (FileInfoBase) null);
					FileInfoBase info;
					if (path != null) {
						// A null entry is not a string, so it falls to the other branch and is
						// rejected there as neither type.
						if (path.Length == 0)
							throw new ArgumentException("Source file list contains an empty file name.");
						if (!sourceFileSystem.IsPathRooted(path))
							path = FileSystemPath.Combine(sourceBasePath, path, sourceFileSystem.DirectorySeparators);
						info = sourceFileSystem.GetItemInfoSync(path, sourceFileSystem.FileInfoPartsToGetBeforeTransferring, operation);
						if (info == null)
							throw new FileSystemItemNotFoundException(path);
					} else {
						info = source as FileInfoBase;
						if (info == null)
							throw new ArgumentException("Source file list must comprise paths in String and FileInfoBase instances.");
						// A relative FileInfoBase entry has its full name rebuilt from
						// sourceBasePath and its OriginalPath.
						if (!sourceFileSystem.IsPathRooted(info.FullName))
							info.UpdateFullName(FileSystemPath.Combine(sourceBasePath, info.OriginalPath, sourceFileSystem.DirectorySeparators));
					}
					files.Add(info);
				}
			}

			ProgressFileItem root;
			if (sourceBasePath != null) {
				// The root stands for sourceBasePath itself. It is given an owner, but it is not
				// inserted into the list.
				root = new ProgressFileItem();
				root.SourceFileInfo = sourceFileSystem.CreateFileInfo(sourceBasePath, false);
				if (buildDestPath && destFileSystem != null)
					root.DestinationFileInfo = destFileSystem.CreateFileInfo(localDirectoryPath, false);
				root.Owner = FileList;
				// ItemSkipped's upward cascade stops at parents in DirectoryCreated state, so the
				// root is never counted as a skipped directory.
				root.State = TransferState.DirectoryCreated;
				root.specifiedLength = -2;
			} else
				root = null;

			// A null or empty list means the whole of sourceBasePath is listed under the root,
			// starting at index 0.
			if (files != null && files.Count > 0) {
				string basePath;
				if (sourceBasePath != null) {
					// One trailing separator is trimmed so that basePath plus a separator can be
					// searched for below. For example, /in/ becomes /in, and /in/ is then looked
					// for.
					int length = sourceBasePath.Length;
					basePath = length > 0 && FileSystemPath.IsSeparator(sourceBasePath[length - 1], sourceFileSystem.DirectorySeparators)
						? sourceBasePath.Substring(0, length - 1)
						: sourceBasePath;
				} else
					basePath = null;

				// Entries are taken in reverse and each is inserted at index 0, so the list keeps
				// the input order. Directory contents go in at index 1, right behind their
				// directory, before earlier entries are placed in front.
				for (int i = files.Count - 1; i >= 0; i--) {
					FileInfoBase file = files[i];
					if (file == null)
						continue;
					if (sourceFileSystem.ExecutionCanceled())
						throw new FileSystemOperationCanceledException("The operation was canceled.", file);
					if (basePath != null && sourceFileSystem.IsPathRooted(file.FullName)) {
						bool underBase = false;
						// An entry passes when basePath followed by any separator appears anywhere
						// in its full name, compared ordinally and ignoring case.
						for (int j = 0; j < sourceFileSystem.DirectorySeparators.Length && !underBase; j++)
							underBase = file.FullName.IndexOf(basePath + sourceFileSystem.DirectorySeparators[j], 0, StringComparison.OrdinalIgnoreCase) != -1;
						if (!underBase)
							throw new ArgumentException(string.Format("File or directory '{0}' is invalid, it must be under '{1}'. You may consider setting the sourceBasePath, baseDirectoryPath, localDirectoryPath, or remoteDirectoryPath parameter or a parameter with a similar name to null. That will avoid checking the input file list.", file.FullName, sourceBasePath), "sourceFilesToTransfer");
					}

					string destDirPath = null;
					// The destination directory mirrors the entry's position under the root. For
					// example, root /in and directory /in/a/b give localDirectoryPath plus a/b,
					// after the separators following the root are skipped. Entries outside the
					// root go straight into localDirectoryPath.
					if (buildDestPath && localDirectoryPath != null) {
						string dirName = file.DirectoryName;
						string rootPath = GlobalTransferInfo.BasePath ?? sourceBasePath;
						if (rootPath != null && sourceFileSystem.PathStartsWith(dirName, rootPath)) {
							int start = rootPath.Length;
							while (start < dirName.Length && FileSystemPath.IsSeparator(dirName[start], sourceFileSystem.DirectorySeparators))
								start++;
							destDirPath = destFileSystem.NormalizePath(destFileSystem.CombinePath(localDirectoryPath, dirName.Substring(start)));
						} else
							destDirPath = localDirectoryPath;
					}

					// Explicit entries have no parent and are marked as source paths.
					ProgressFileItem fileItem = AddItemToTransfer(operation, 0, sourceFileSystem, destFileSystem, ref file, null, destDirPath, buildDestPath, true);
					if (fileItem != null && file.IsDirectory && Options.BuildDirectoryTree && !Options.OptimizeClone)
						AddFilesToListOverride(1, sourceFileSystem, destFileSystem, fileItem,
							sourceFileSystem.IsPathRooted(file.OriginalPath) ? file.OriginalPath : sourceFileSystem.CombinePath(sourceBasePath, file.OriginalPath),
							buildDestPath, null, operation);
				}
			} else
				AddFilesToListOverride(0, sourceFileSystem, destFileSystem, root, sourceBasePath, buildDestPath, null, operation);

			// The event carries the root when there is one, and this instance otherwise.
			FileSystemProgressEventArgs built = root != null
				? new FileSystemProgressEventArgs(operation, TransferState.DirectoryStructureBuilt, root)
				: new FileSystemProgressEventArgs(operation, TransferState.DirectoryStructureBuilt, this);
			FileSystemProgressEventArgs.Raise(built, sourceFileSystem, destFileSystem);
			return built.Skip;
		}
		#endregion AddFilesToTransfer(FileSystem sourceFileSystem, FileSystem destFileSystem, string sourceBasePath, IEnumerable sourceFilesToTransfer, string localDirectoryPath, bool buildDestPath, AsyncOperation operation) method

		#region Fields
		/// <summary>
		/// When set, every public reading property forwards to this instance, but the internal
		/// setters and counter methods still write to this object's own fields.
		/// </summary>
		internal FileSystemTransferStatistics record;
		/// <summary>
		/// Set to true on the single-item statistics that RecordStreamBasedCopy builds.
		/// </summary>
		internal bool body;
		/// <summary>
		/// Chooses what TotalPercentage measures, and whether setting Ended computes BytesPerSecond
		/// (only for Auto).
		/// </summary>
		internal TransferStatisticsComparisonTarget fileComparisonTarget;
		internal ProgressFileList fileList;
		EventHandler<FileSystemProgressEventArgs> progress;
		EventHandler<TransferConfirmEventArgs> warned;
		/// <summary>
		/// TotalPercentage treats -1 as an unknown size.
		/// </summary>
		long totalBytes;
		int totalFiles;
		int totalDirectories;
		int filesProcessed;
		int filesSkipped;
		int dirsProcessed;
		int dirsSkipped;
		long totalBytesTransferred;
		long totalBytesSkipped;
		DateTime started;
		DateTime ended;
		/// <summary>
		/// Computed only in the Ended setter.
		/// </summary>
		long bytesPerSecond;
		Exception lastException;
		/// <summary>
		/// Created on the first SetTag call.
		/// </summary>
		SafeTable<int, object> tags;
		#endregion Fields

		#region Methods for raising events
		/// <summary>
		/// Inside this class, this nested delegate takes precedence over System.Action. It receives
		/// the item before each listing attempt.
		/// </summary>
		internal delegate void Action(ProgressFileItem file);

		#region AllocateFile(long prevLength, long newLength) method
		/// <summary>
		/// Applies only the difference. For example, a file growing from 100 to 150 bytes adds 50.
		/// </summary>
		internal void AllocateFile(long prevLength, long newLength) {
			totalBytes += (newLength - prevLength);
		}
		#endregion AllocateFile(long prevLength, long newLength) method

		#region AllocateFile(long allocatedLength) method
		/// <summary>
		/// Only positive lengths are added, and only while the total is non-negative, so an unknown
		/// total of -1 stays -1. The file count always rises.
		/// </summary>
		internal void AllocateFile(long allocatedLength) {
			if (totalBytes >= 0 && allocatedLength > 0)
				totalBytes += allocatedLength;
			Interlocked.Increment(ref totalFiles);
		}
		#endregion AllocateFile(long allocatedLength) method

		#region AllocateDirectory() method
		internal void AllocateDirectory() {
			Interlocked.Increment(ref totalDirectories);
		}
		#endregion AllocateDirectory() method
	
		#region TransferFailed(ProgressFileItem fileItem) method
		/// <summary>
		/// Undoes a failed file's share of the totals and, depending on its state, its skipped or
		/// processed count. Other states change only the totals.
		/// </summary>
		internal void TransferFailed(ProgressFileItem file) {
			totalBytes -= file.SourceFileInfo.Length;
			totalFiles--;
			switch (file.State) {
				case TransferState.ItemSkipped:
					Interlocked.Decrement(ref filesSkipped);
					break;
				case TransferState.FileCopied:
				case TransferState.FileUploaded:
				case TransferState.FileDownloaded:
				case TransferState.FileDeleted:
				case TransferState.ItemMoved:
				case TransferState.FilePermissionSet:
				case TransferState.FileAttributeSet:
					Interlocked.Decrement(ref filesProcessed);
					break;
			}
		}
		#endregion TransferFailed(ProgressFileItem fileItem) method

		#region DirectoryFailed(ProgressFileItem fileItem) method
		/// <summary>
		/// The directory counterpart: removes the directory from the total, and from the skipped or
		/// processed count depending on its state.
		/// </summary>
		internal void DirectoryFailed(ProgressFileItem dir) {
			Interlocked.Decrement(ref totalDirectories);
			switch (dir.State) {
				case TransferState.ItemSkipped:
					Interlocked.Decrement(ref dirsSkipped);
					break;

				case TransferState.DirectoryCreated:
				case TransferState.DirectoryDeleted:
				case TransferState.ItemMoved:
					Interlocked.Decrement(ref dirsProcessed);
					break;
			}
		}
		#endregion DirectoryFailed(ProgressFileItem fileItem) method

		#region PushSkippedBytes(long skippedBytes) method
		/// <summary>
		/// Counts one skipped file; a zero or negative byte count adds no bytes.
		/// </summary>
		internal void PushSkippedBytes(long skippedBytes) {
			Interlocked.Increment(ref filesSkipped);
			if (skippedBytes > 0)
				totalBytesSkipped += skippedBytes;
		}
		#endregion PushSkippedBytes(long skippedBytes) method

		#region AddSkippedBytes(long skippedBytes) method
		/// <summary>
		/// Adds bytes without counting a file, for a file already counted as skipped.
		/// </summary>
		internal void AddSkippedBytes(long skippedBytes) {
			if (skippedBytes > 0)
				totalBytesSkipped += skippedBytes;
		}
		#endregion AddSkippedBytes(long skippedBytes) method
		
		#region ItemSkipped(ProgressFileItem fileItem, long skippedBytes) method
		/// <summary>
		/// A skipped directory counts no bytes. A canceled file counts only its untransferred part;
		/// for example, 1000 bytes with 400 already sent adds 600. The parent's skippedChildren is
		/// then incremented, and once it equals ChildrenCount, the parent is skipped too with 0
		/// bytes, and this can cascade further up.
		/// </summary>
		internal void ItemSkipped(ProgressFileItem file, long skippedBytes) {
			bool isDirectory = file.SourceFileInfo.IsDirectory;
			if (isDirectory)
				DirectorySkipped();
			else {
				if (file.State == TransferState.Canceled)
					PushSkippedBytes(skippedBytes - file.BytesTransferred);
				else
					PushSkippedBytes(skippedBytes);
			}
			// Without GlobalTransferInfo, the event carries no async operation.
			FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(GlobalTransferInfo != null ? GlobalTransferInfo.asyncOperation : null, 
				TransferState.ItemSkipped, file));
			if (file.Parent != null) {
				Interlocked.Increment(ref file.Parent.skippedChildren);
				if (file.Parent.skippedChildren == file.Parent.ChildrenCount &&  
					file.Parent.State != TransferState.ItemSkipped &&
					file.Parent.State != TransferState.DirectoryCreated) {
					ItemSkipped(file.Parent, 0);
				}
			}
		}
		#endregion ItemSkipped(ProgressFileItem fileItem, long skippedBytes) method

		#region FileProcessed() method
		internal void FileProcessed() {
			Interlocked.Increment(ref filesProcessed);
		}
		#endregion FileProcessed() method

		#region FileProcessed(long processedBytes) method
		/// <summary>
		/// The counts and byte totals feed the TotalBytes and FilesOnly branches of
		/// TotalPercentage.
		/// </summary>
		internal void FileProcessed(long processedBytes) {
			Interlocked.Increment(ref filesProcessed);
			totalBytesTransferred += processedBytes;
		}
		#endregion FileProcessed(long processedBytes) method

		#region DirectorySkipped() method
		internal void DirectorySkipped() {
			Interlocked.Increment(ref dirsSkipped);
		}
		#endregion DirectorySkipped() method

		#region DirectoryProcessed() method
		internal void DirectoryProcessed() {
			Interlocked.Increment(ref dirsProcessed);
		}
		#endregion DirectoryProcessed() method
		#endregion Methods for raising events

		#region TotalBytes Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/TotalBytes/*" />
		public long TotalBytes { 
			// This pattern repeats in each counter property: the getter forwards to record, while
			// the setter always writes here.
			get {
				if (record != null)
					return record.totalBytes;
				return totalBytes; 
			}
			internal set { totalBytes = value; }
		}
		#endregion TotalBytes Property

		#region TotalFiles Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/TotalFiles/*" />
		public int TotalFiles { 
			get {
				if (record != null)
					return record.totalFiles;
				return totalFiles; 
			}
			internal set { totalFiles = value; }
		}
		#endregion TotalFiles Property

		#region TotalDirectories Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/TotalDirectories/*" />
		public int TotalDirectories { 
			get {
				if (record != null)
					return record.totalDirectories;
				return totalDirectories; 
			}
			internal set { totalDirectories = value; }
		}
		#endregion TotalDirectories Property

		#region FilesProcessed Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/FilesProcessed/*" />
		public int FilesProcessed {
			get {
				if (record != null)
					return record.filesProcessed;
				return filesProcessed; 
			}
			internal set { filesProcessed = value; }
		}
		#endregion FilesProcessed Property

		#region FilesSkipped Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/FilesSkipped/*" />
		public int FilesSkipped {
			get {
				if (record != null)
					return record.filesSkipped;
				return filesSkipped; 
			}
			internal set { filesSkipped = value; }
		}
		#endregion FilesSkipped Property

		#region DirectoriesProcessed Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/DirectoriesProcessed/*" />
		public int DirectoriesProcessed {
			get {
				if (record != null)
					return record.dirsProcessed;
				return dirsProcessed; 
			}
			internal set { dirsProcessed = value; }
		}
		#endregion DirectoriesProcessed Property

		#region DirectoriesSkipped Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/DirectoriesSkipped/*" />
		public int DirectoriesSkipped {
			get {
				if (record != null)
					return record.dirsSkipped;
				return dirsSkipped; 
			}
			internal set { dirsSkipped = value; }
		}
		#endregion DirectoriesSkipped Property

		#region TotalBytesTransferred Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/TotalBytesTransferred/*" />
		public long TotalBytesTransferred { 
			get {
				if (record != null)
					return record.totalBytesTransferred;
				return totalBytesTransferred; 
			}
			internal set { totalBytesTransferred = value; }
		}
		#endregion TotalBytesTransferred Property

		#region TotalBytesSkipped Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/TotalBytesSkipped/*" />
		public long TotalBytesSkipped { 
			get {
				if (record != null)
					return record.totalBytesSkipped;
				return totalBytesSkipped; 
			}
			internal set { totalBytesSkipped = value; }
		}
		#endregion TotalBytesSkipped Property

		#region TotalPercentage Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/TotalPercentage/*" />
		public float TotalPercentage {
			get {
				if (record != null)
					return record.TotalPercentage;
				TransferStatisticsComparisonTarget target = fileComparisonTarget;
				// Auto counts bytes, and falls back to item count when the total size is 0. A
				// total of -1 (unknown) reports 0 percent.
				if (target == TransferStatisticsComparisonTarget.Auto) {
					if (totalBytes == 0)
						target = TransferStatisticsComparisonTarget.ItemCount;
					else if (totalBytes == -1)
						return 0;
					else if (totalBytes > 0)
						target = TransferStatisticsComparisonTarget.TotalBytes;
				}
				float percentage = 0;
				switch (target) {
					// Skipped bytes count as done. An exact match yields exactly 100, avoiding
					// float rounding. For example, 200 transferred plus 50 skipped out of 1000
					// gives 25.
					case TransferStatisticsComparisonTarget.TotalBytes:
						long bytesProcessed = totalBytesTransferred + totalBytesSkipped;
						if (bytesProcessed == totalBytes)
							percentage = 100;
						else
							percentage = ((float) bytesProcessed) * 100 / totalBytes;
						break;

					// Directories are ignored here, and zero files gives 0 percent.
					case TransferStatisticsComparisonTarget.FilesOnly:
						if (totalFiles > 0) {
							int filesDone = this.filesProcessed + this.filesSkipped;
							if (filesDone == totalFiles)
								percentage = 100;
							else
								percentage =  ((float) filesDone) * 100 / totalFiles;
						}
						break;

					// Covers ItemCount: files and directories, processed or skipped, count
					// equally. For example, 2 of 3 files plus 0 of 1 directory gives 50.
					default:
						int totalItems = totalFiles + totalDirectories;
						if (totalItems > 0) {
							int nItemProcessed = filesProcessed + dirsProcessed + filesSkipped + dirsSkipped;
							if (nItemProcessed == totalItems)
								percentage = 100;
							else
								percentage =  ((float) nItemProcessed) * 100 / totalItems;
						}
						break;
					}
				// Clamped, since the counters can exceed their totals.
				if (percentage > 100)
					percentage = 100;
				return percentage;
			}
		}
		#endregion TotalPercentage Property

		#region LastException Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/LastException/*" />
		public Exception LastException {
			get { return lastException; } 
			internal set { lastException = value; }
		}
		#endregion LastException Property

		#region ResetTransferProgress() method
		/// <summary>
		/// Clears only the processed counts and transferred bytes; the totals and skipped counts
		/// remain.
		/// </summary>
		internal void ResetTransferProgress() {
			filesProcessed = 0;
			dirsProcessed = 0;
			totalBytesTransferred = 0;
		}
		#endregion ResetTransferProgress() method

		#region ClearData() method
		/// <summary>
		/// Resets every counter, the times and the rate, and empties the tables and the list.
		/// Options, tags, record, thread info, comparison target and last exception are left
		/// unchanged. This requires that FreeBody has not yet nulled the tables.
		/// </summary>
		internal void ClearData() {
			createdDirectories.Clear();
			started = DateTime.MinValue;
			ended = DateTime.MinValue;
			bytesPerSecond = 0;
			fileList.Clear();
			symlinksChecked.Clear();
			dirsSkipped = 0;
			dirsProcessed = 0;
			filesSkipped = 0;
			filesProcessed = 0;
			totalBytesSkipped = 0;
			totalBytesTransferred = 0;
			totalDirectories = 0;
			totalFiles = 0;
			totalBytes = 0;
		}
		#endregion ClearData() method

		#region Started Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/Started/*" />
		public DateTime Started { 
			get {
				if (record != null)
					return record.started;
				return started; 
			}
			internal set { started = value; }
		}
		#endregion Started Property

		#region Ended Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/Ended/*" />
		public DateTime Ended { 
			get {
				if (record != null)
					return record.ended;
				return ended; 
			}
			// For example, 1,000,000 bytes transferred over 4 seconds gives 250,000. A zero or
			// negative span leaves the previous rate unchanged.
			internal set { 
				ended = value; 
				if (fileComparisonTarget == TransferStatisticsComparisonTarget.Auto) {
					TimeSpan et = ended - started;
					double total = (double) et.TotalSeconds;
					if (total > 0)
						bytesPerSecond = (long) (totalBytesTransferred / total);
				}
			}
		}
		#endregion Ended Property

		#region ElapsedTime Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/ElapsedTime/*" />
		public TimeSpan ElapsedTime {
			// While no end is set, or the end lies in the future, elapsed time is measured up to
			// now.
			get {
				if (record != null)
					return record.ElapsedTime;
				DateTime now = DateTime.Now;
				if (now < ended || ended == DateTime.MinValue)
					return now - started;
				return ended - started;
			}
		}
		#endregion ElapsedTime Property

		#region BytesPerSecond Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/BytesPerSecond/*" />
		public long BytesPerSecond {
			get { 
				if (record != null)
					return record.bytesPerSecond;
				return bytesPerSecond;
			}
		}
		#endregion BytesPerSecond Property

		#region FileList Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/FileList/*" />
		public ProgressFileList FileList { 
			get { 
				if (record != null)
					return record.fileList;
				return fileList; 
			}
			internal set { fileList = value; }
		}
		#endregion FileList Property

		#region Threads Property
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/Threads/*" />
		public ITransferThreadInfoCollection Threads {
			// Null until thread info has been assigned.
			get {
				if (threadsInfo == null)
					return null;
				return threadsInfo.TransferThreads;
			}
		}
		#endregion Threads Property

		#region GlobalTransferInfo Property
		internal Transferrer.Info threadsInfo;
		internal Transferrer.Info GlobalTransferInfo {
			get { return threadsInfo; }
			set { threadsInfo = value; }
		}
		#endregion GlobalTransferInfo Property

		#region SetTag(int keyId, object userTag) method
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/SetTag/*" />
		public void SetTag(int keyId, object userTag) {
			// A null userTag removes the key and a non-null one stores or replaces it, both under
			// the table's lock. The first call only creates the table.
			if (tags == null)
				tags = new SafeTable<int, object>();
			else if (userTag == null && tags.ContainsKey(keyId)) {
				lock (tags) {
					if (tags.ContainsKey(keyId))
						tags.Remove(keyId);
				}
			}
			if (userTag != null) {
				lock (tags) {
					tags[keyId] = userTag;
				}
			}
		}
		#endregion SetTag(int keyId, object userTag) method

		#region GetTag(int keyId) method
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/GetTag/*" />
		public object GetTag(int keyId) {
			if (tags == null)
				return null;
			object tag;
			// A missing key leaves tag null.
			tags.TryGetValue(keyId, out tag);
			return tag;
		}
		#endregion GetTag(int keyId) method

		#region GetNextFile() method
		internal ProgressFileItem GetNextFile() {
			if (fileList != null)
				return fileList.GetNextFile();
			return null;
		}
		#endregion GetNextFile() method

		#region Events

		#region Progress Event
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/Progress/*" />
		public event EventHandler<FileSystemProgressEventArgs> Progress {
			// Synchronized locks the instance for add and remove, so concurrent subscription
			// changes do not lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { progress += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { progress -= value; }
		}
		#endregion

		#region Warned Event
		/// <include file='CFDocs.xml' path="//IO/FileSystemTransferStatistics/TransferConfirm/*" />
		public event EventHandler<TransferConfirmEventArgs> TransferConfirm {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { warned += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { warned -= value; }
		}
		#endregion
		#endregion Events

		#region CreateTotalContextStraightly(bool getInfo, AsyncOperation operation, FileSystem fileSystem, string path, Stream str, FileSystem context) method
		/// <summary>
		/// Describes one side of a single copy. A path gets info parts fetched only when getInfo is
		/// set and the system asks for any. A FileStream whose named file exists on disk becomes a
		/// DiskFileInfo; any exception in that probe, including a failed cast when fileSystem is
		/// not a DiskFileSystem, falls back to wrapping the stream in a StreamItem.
		/// </summary>
		internal static FileInfoBase CreateTotalContextStraightly(bool getInfo, AsyncOperation operation, FileSystem fileSystem, string path, Stream str, FileSystem context) {
			FileInfoBase fileInfo;
			GetItemInfoParts parts;
			if (path != null) {
				parts = fileSystem.GetItemInfoPartsBeforeTransferring(context, getInfo);
				if (!getInfo || parts == GetItemInfoParts.None)
					fileInfo = fileSystem.CreateFileInfo(path, true);
				else
					fileInfo = fileSystem.CreateFileInfoSync(path, parts, operation);
			} else {
				FileStream fs = str as FileStream;
				if (fs != null) {
					try {
						string name = fs.Name;
						if (fileSystem == null)
							fileSystem = new DiskFileSystem();
						if (fileSystem.FileExists(name))
							return new DiskFileInfo(name, true, (DiskFileSystem) fileSystem, OptionValue.NotSpecified);
					} catch {
					}
				}
				fileInfo = new StreamItem(str, fileSystem);
			}

			return fileInfo;
		}
		#endregion CreateTotalContextStraightly(bool getInfo, AsyncOperation operation, FileSystem fileSystem, string path, Stream str, FileSystem context) method

		#region RecordStreamBasedCopy(AsyncOperation operation, FileSystem fileSystem, FileInfoBase info, string srcFullName, Stream input, long sourceOffset, FileSystem destFileSystem, FileInfoBase destInfo, string destPath, Stream destStream, long destOffset, long length) method
		/// <summary>
		/// Builds a stand-alone statistics instance holding this one item for a single path- or
		/// stream-based copy. The item is returned, and the totals are set from its Length.
		/// </summary>
		internal static ProgressFileItem RecordStreamBasedCopy(AsyncOperation operation, FileSystem fileSystem, FileInfoBase info, string srcFullName, Stream input, 
			long sourceOffset, FileSystem destFileSystem, FileInfoBase destInfo, string destPath, Stream destStream, long destOffset, long length) {
			FileSystemTransferStatistics statistics = new FileSystemTransferStatistics();
			statistics.body = true;
			if (info == null) {
				info = CreateTotalContextStraightly(true, operation, fileSystem, srcFullName, input, destFileSystem);
				if (info == null)
					throw new FileSystemItemNotFoundException(srcFullName);
			}
			if (destInfo == null) {
				destInfo = CreateTotalContextStraightly(false, operation, destFileSystem, destPath, destStream, destFileSystem);
				if (destInfo == null)
					throw new FileSystemItemNotFoundException(destPath);
			}
			// Refuses a copy whose source and destination describe the same item.
			if (info.IsSameAs(destInfo))
				throw new InvalidOperationException("Cannot copy to the same file.");
			ProgressFileItem fileItem = new ProgressFileItem(info, null, false);
			fileItem.SourceStream = input;
			fileItem.SourceOffset = sourceOffset;
			fileItem.DestinationStream = destStream;
			fileItem.DestinationFileInfo = destInfo;
			fileItem.DestinationOffset = destOffset;
			fileItem.specifiedLength = length;
			statistics.fileList.Add(fileItem);
			statistics.totalBytes = fileItem.Length;
			statistics.totalFiles = 1;
			return fileItem;
		}
		#endregion RecordStreamBasedCopy(AsyncOperation operation, FileSystem fileSystem, FileInfoBase info, string srcFullName, Stream input, 
		//long sourceOffset, FileSystem destFileSystem, FileInfoBase destInfo, string destPath, Stream destStream, long destOffset, long length) method
	}
}
