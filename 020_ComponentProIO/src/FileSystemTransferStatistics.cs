using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace ComponentPro.IO
{

	/// <summary>
	/// Exposes statistics, events and other relevant information regarding the file transfer
	/// operation through an instance of the <see cref="FileSystemTransferStatistics"/> class.
	/// </summary>
	/// <remarks>
	/// <para>
	/// An instance of the<see cref="FileSystemTransferStatistics"/> class provides abundant
	/// statistics, events and other relevant information regarding a file transfer operation.
	/// This class enables users to view various parameters of the operation such as TotalBytes,
	/// TotalFiles, TotalDirectories, FilesProcessed, FilesSkipped, DirectoriesProcessed, DirectoriesSkipped,
	/// TotalBytesTransferred, TotalBytesSkipped, FileList and so forth so as to provide better
	/// monitoring of the file operation's progress. Users will only have read-only
	/// access to the variables of this object.
	/// </para>
	/// <para>
	/// <see cref="FileSystemTransferStatistics"/> class works with a class named
	/// <see cref="ProgressFileItem"/>. A <see cref="ProgressFileItem"/> instance exposes
	/// statistics and events regarding a file being transferred. It provides the same level of
	/// details as the <see cref="FileSystemTransferStatistics"/> object but focuses on a
	/// single file being transferred, whereas <see cref="FileSystemTransferStatistics"/> class provides
	/// statistics about the transfer as a whole. A <see cref="ProgressFileItem"/> object can be accessed
	/// through the FileList property of a <see cref="FileSystemTransferStatistics"/> object. FileList is a
	/// collection of instances of the <see cref="ProgressFileItem"/> class, each item representing a file
	/// being transferred sequentially in a multi-file transfer operation.
	/// </para>
	/// <para>
	/// Events regarding the transfer operation fall into three categories: <see cref="FileSystemTransferStatistics"/>
	/// class level Progress event, <see cref="ProgressFileItem"/> class level Progress event and TransferConfirm event.
	/// Class level Progress event is triggered when a single file in the multi-file transfer finishes its transfer.
	/// This type of event then tracks the overall progress of the transfer operation.
	/// <see cref="ProgressFileItem"/> class level Progress event is triggered when a chunk of bytes
	/// is transferred in a single-file transfer operation. With this class level of event, a user
	/// can track the progress of a single-file transfer operation.
	/// </para>
	/// </remarks>
	public sealed partial class FileSystemTransferStatistics {

		private long totalBytes;
		private int totalFiles;
		private int totalDirectories;
		private int filesProcessed;
		private int filesSkipped;
		private int directoriesProcessed;
		private int directoriesSkipped;
		private long totalBytesSkipped;
		private long totalBytesTransferred;
		private DateTime started;
		private DateTime ended;
		private long bytesPerSecond;
		private Exception lastException;
		private ProgressFileList fileList;
		private Transferrer.Context globalTransferInfo;
		private MultiFileOperationOptions options;
		private EventHandler<FileSystemProgressEventArgs> progress;
		private EventHandler<TransferConfirmEventArgs> transferConfirm;
		private CompoundMap<string, bool> symlinkEncounteredInResolving = new CompoundMap<string, bool>();

		private CompoundMap<string, bool> DirectoriesCreated = new CompoundMap<string, bool>();

		internal FileSystemTransferStatistics templateStatistics;

		internal bool isManualStatistics;
		internal ScalingFactor scalingFactor;

		private const int ABORT_STRUCTURE_BUILDING = 0;
		private const int SKIP_DIRECTORY = 1;
		private const int REPEAT_FAILED_CALL = 2;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileSystemTransferStatistics"/> class.
		/// </summary>
		public FileSystemTransferStatistics()
			: this(true) {
		}

		internal FileSystemTransferStatistics(bool setStartTime) {
			fileList = new ProgressFileList(this);
			if (setStartTime) {
				started = DateTime.Now;
			}
		}

		/// <summary>
		/// Merges several per-part statistics into one: counters are added up, the earliest start
		/// and the latest end are kept, and FileLists are joined. A single entry is returned as it
		/// is rather than copied. If any part uses the Individual scale, the result uses it too.
		/// </summary>
		internal static FileSystemTransferStatistics CreateFrom(IList<FileSystemTransferStatistics> ss) {
			if (ss.Count == 1) {
				if (ss[0].FileList == null) {
					ss[0].FileList = new ProgressFileList(ss[0]);
				}
				return ss[0];
			}
			FileSystemTransferStatistics fts = new FileSystemTransferStatistics();
			DateTime started = DateTime.MaxValue, ended = DateTime.MinValue;
			ScalingFactor scalingFactor = ScalingFactor.ItemsScaled;
			for (int i = 0; i < ss.Count; i++) {
				FileSystemTransferStatistics s = ss[i];
				if (s.Started < started) {
					started = s.Started;
				}
				if (s.Ended > ended) {
					ended = s.Ended;
				}
				Interlocked.Add(ref fts.totalBytes, s.TotalBytes);
				Interlocked.Add(ref fts.totalFiles, s.TotalFiles);
				Interlocked.Add(ref fts.totalDirectories, s.TotalDirectories);
				Interlocked.Add(ref fts.filesSkipped, s.FilesSkipped);
				Interlocked.Add(ref fts.directoriesSkipped, s.DirectoriesSkipped);
				Interlocked.Add(ref fts.totalBytesSkipped, s.TotalBytesSkipped);
				Interlocked.Add(ref fts.totalBytesTransferred, s.TotalBytesTransferred);
				Interlocked.Add(ref fts.directoriesProcessed, s.DirectoriesProcessed);
				Interlocked.Add(ref fts.filesProcessed, s.FilesProcessed);

				if (s.fileList != null) {
					lock (fts.fileList) {
						fts.fileList.AddRange(s.fileList);
					}
				}
				if (s.scalingFactor == ScalingFactor.Individual) {
					scalingFactor = ScalingFactor.Individual;
				}
			}
			// Setting Ended after Started lets the setter work out bytes per second from the
			// merged times.
			fts.Started = started;
			fts.Ended = ended;
			fts.scalingFactor = scalingFactor;
			return fts;
		}

		/// <summary>
		/// The lookup maps are dropped on every call; the file list is dropped only when the caller
		/// no longer needs it.
		/// </summary>
		internal void PrivateDispose(bool keepFileList) {
			symlinkEncounteredInResolving = null;
			DirectoriesCreated = null;
			if (!keepFileList) {
				fileList = null;
			}
		}

		// The transfer options.

		/// <summary>
		/// Gets or sets the transfer options. For more information, please refer to the <b>Options</b>
		/// property of the <see cref="Transferrer"/> class.
		/// </summary>
		/// <seealso cref="Transferrer"/>.<see cref="CopyFileInfo"/>
		/// <seealso cref="FileList"/>
		/// <seealso cref="DownloadFileInfo"/>
		/// <seealso cref="UploadFileInfo"/>

		public MultiFileOperationOptions Options {
			get { return options; }
			internal set { options = value; }
		}

		/// <summary>
		/// A destination directory is created at most once per job even when many items share it.
		/// The lock covers both the check and the creation, so two threads cannot create the same
		/// path. An empty path is never created.
		/// </summary>
		internal void EnsureDirectoryCreatedCounted(FileSystem fileSystem, ProgressFileItem owner, string path, AsyncOperation ao) {
			if (path.Length > 0) {
				lock (DirectoriesCreated) {
					if (!DirectoriesCreated.Exists(path)) {
						fileSystem.EnsuresDirectoryCreatedSync(path, owner, ao);
						DirectoriesCreated.Add(path, true);
					}
				}
			}
		}

		internal bool ChildrenAvailable(AsyncOperation ao, FileSystem fileSystem, FileSystem dstFs, ProgressFileItem parent, FileInfoCollection items, bool createDirectory) {
			lock (FileList) {
				int index = 0;
				// Once the whole list has been built, new children go to the end; before that they
				// go right after the parent's already listed children. For example, with 3 listed
				// children a new child goes in at position 4.
				int start = FileList.ItemsListed ? FileList.Count : (parent.ListedFileCount + 1);
				ProgressFileItem child = null, prev = null;
				for (int i = 0; i < items.Count; i++) {
					FileInfoBase fi = items[i];
					if (!fi.IsDirectory) {
						child = CreateProgressItem(ao, start + index, fileSystem, dstFs, ref fi
							, parent, null, createDirectory, false);
						if (child == null) {
							continue;
						}
						if (prev != null) {
							prev.NextSibling = child;
						}
						prev = child;
						index++;
					} else if (Options.Recursive && FileSystem.CanTransferDirectory(Options.SearchCondition, fi, globalTransferInfo.SourcePath, false)) {
						child = CreateProgressItem(ao, start + index, fileSystem, dstFs, ref fi
							, parent, null, createDirectory, false);
						if (child == null) {
							continue;
						}
						if (prev != null) {
							prev.NextSibling = child;
						}
						prev = child;
						index++;
					}
				}
				// The result is true when at least one child was added.
				return prev != null;
			}
		}

		internal ProgressFileItem CreateProgressItem(AsyncOperation ao, int position, FileSystem sourceFileSystem, FileSystem destinationFileSystem, ref FileInfoBase sourceItem, ProgressFileItem ownerItem, string destinationDirectoryPath, bool createDirectory, bool fromJob) {
			ProgressFileItem destinationItem = null;
			// A link may point at another link, so resolution repeats until the item is no longer
			// a symlink; each step replaces sourceItem through the ref parameter, so the caller
			// sees the resolved target afterwards.
			while (sourceItem.IsSymlink) {
				if (Options.SymlinksResolveAction == SymlinksResolveAction.Skip) {
					return null;
				}
				if (Options.SymlinksResolveAction != SymlinksResolveAction.Follow) {
					string message = String.Format("Symlink '{0}' found.", sourceItem.FullName);
					TransferConfirmEventArgs e = new TransferConfirmEventArgs(ao, message, null,
						sourceFileSystem, sourceItem, destinationFileSystem, null,
						TransferConfirmNextActions.FollowLink, TransferConfirmNextActions.FollowLink | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, null,
						TransferConfirmReason.SymlinkDetected);
					sourceFileSystem.OnTransferConfirm(e);
					// Handlers on both file systems are asked, but a single shared file system is
					// asked only once so its handler does not see the same event twice.
					if (sourceFileSystem != destinationFileSystem && destinationFileSystem != null) {
						destinationFileSystem.OnTransferConfirm(e);
					}
					// The chosen action is applied before NextAction is read, so the branches
					// below see the final decision.
					PerformTransferConfirmingAction(sourceFileSystem, e);
					if (e.NextAction == TransferConfirmNextActions.Skip) {
						return null;
					}
					if (e.NextAction == TransferConfirmNextActions.Cancel) {
						throw new FileSystemOperationCanceledException(message,
							FileSystemExceptionStatus.LinkDetected, sourceItem);
					}
				}
				// A file system that cannot resolve links gives no way to reach the target, so the
				// item is dropped instead of being copied as a link.
				if ((sourceFileSystem.FileSystemFeatures & FileSystemFeatures.ResolveSymlink) == 0) {
					return null;
				}
				FileInfoBase symlink = sourceItem;
				string itemPath;
				// The loop repeats the lookup only when a TransferConfirm handler answers Retry;
				// Cancel throws, and any other answer drops the item by returning null.
				while (true) {
					try {
						var symlinkPath = symlink.SymlinkPath;
						sourceItem = sourceFileSystem.GetItemInfoSync(symlinkPath, sourceFileSystem.FileInfoPartsToGetBeforeTransferring, ao);
						if (sourceItem == null) {
							throw new FileSystemException(String.Format("Cannot resolve symlink '{0}'.", symlinkPath),
								FileSystemExceptionStatus.CannotResolveSymlink);
						}
						// The resolved item keeps its own name but is placed in the link's
						// directory, so the destination tree mirrors where the link sits rather
						// than where its target lives.
						itemPath = sourceFileSystem.CombinePath(sourceFileSystem.GetDirectoryName(symlink.FullName), sourceItem.Name);
					} catch (Exception ex) {
						var message = String.Format("Cannot resolve symlink '{0}'.", symlink.FullName);
						TransferConfirmEventArgs raw = new TransferConfirmEventArgs(ao, message, null,
							sourceFileSystem, sourceItem, destinationFileSystem, null,
							TransferConfirmNextActions.Cancel, TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, ex,
							TransferConfirmReason.CannotResolveSymlink);
						sourceFileSystem.OnTransferConfirm(raw);
						if (sourceFileSystem != destinationFileSystem && destinationFileSystem != null) {
							destinationFileSystem.OnTransferConfirm(raw);
						}
						if (raw.NextAction == TransferConfirmNextActions.Retry) {
							continue;
						}
						if (raw.NextAction == TransferConfirmNextActions.Cancel) {
							throw new FileSystemException(message,
								ex, FileSystemExceptionStatus.CannotResolveSymlink, true);
						}
						return null;
					}
					break;
				}
				// Every resolved target path is remembered for the life of these statistics;
				// reaching the same path twice means a link loop or an item listed twice, and
				// carrying on would add the same subtree again without end.
				lock (symlinkEncounteredInResolving) {
					if (symlinkEncounteredInResolving.Exists(itemPath)) {
						// Under plain Follow a repeated target is a hard error, while
						// FollowAndIgnoreRecursiveSymlinks drops the repeated item quietly; any
						// other action asks the handlers and throws unless they choose Skip.
						if (Options.SymlinksResolveAction == SymlinksResolveAction.Follow) {
							var message = String.Format("Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTree property of the TransferOptions object does cause any confliction.", symlink.FullName);
							throw new FileSystemException(message,
								FileSystemExceptionStatus.RecursiveLinkDetected);
						} else if (Options.SymlinksResolveAction == SymlinksResolveAction.FollowAndIgnoreRecursiveSymlinks) {
							return null;
						}
						var message2 = String.Format("Recursive symlink '{0}' found. The directory is being added twice.", symlink.FullName);
						TransferConfirmEventArgs e = new TransferConfirmEventArgs(ao, message2, null,
							sourceFileSystem, sourceItem, destinationFileSystem, null,
							TransferConfirmNextActions.Skip, TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, null,
							TransferConfirmReason.RecursiveSymlinkDetected);
						sourceFileSystem.OnTransferConfirm(e);
						if (sourceFileSystem != destinationFileSystem && destinationFileSystem != null) {
							destinationFileSystem.OnTransferConfirm(e);
						}
						if (e.NextAction == TransferConfirmNextActions.Skip) {
							return null;
						}
						message2 = String.Format("Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTree property of the TransferOptions object does cause any confliction.", symlink.FullName);
						throw new FileSystemException(message2,
							FileSystemExceptionStatus.RecursiveLinkDetected);
					}
					symlinkEncounteredInResolving.Add(itemPath, true);
				}
			}
			destinationItem = new ProgressFileItem(sourceItem, ownerItem, fromJob);
			if (createDirectory && destinationFileSystem != null) {
				// An explicit destination directory wins over the owner's destination path. A
				// relative result is put under the job's destination root only when custom
				// destination paths are in use.
				string destinationPath = destinationFileSystem.CombinePath(destinationDirectoryPath ?? ownerItem.DestinationFileInfo.OriginalPath, sourceItem.Name);
				string destFullPath = destinationFileSystem.IsPathRooted(destinationPath) || !globalTransferInfo.ReplacePrefix
					? destinationPath : destinationFileSystem.CombinePath(globalTransferInfo.DestinationPath, destinationPath);
				destinationItem.DestinationFileInfo = destinationFileSystem.CreateFileInfo(destFullPath, destinationPath, sourceItem.IsFile);
			}
			// A position of -1 appends; any other value inserts at that index and moves later
			// items up.
			if (position != -1) {
				FileList.Insert(position, destinationItem);
			} else {
				FileList.Add(destinationItem);
			}
			// Top-level items have no owner, so there is no child count to update for them.
			if (ownerItem != null) {
				ownerItem.ChildrenCount++;
				ownerItem.HasFiles = OptionValue.Yes;
			}
			return destinationItem;
		}

		private ProgressFileItem CreateProgressItem(int position, FileSystem sourceFileSystem, FileSystem destinationFileSystem,
				ProgressFileItem ownerItem, FileInfoBase sourceItem, bool createDirectory, SingularProgressHandler singularProgressHandler, AsyncOperation ao) {
			// A cancel request on either file system stops the build before another item is
			// created.
			if (destinationFileSystem != null && destinationFileSystem.IsCanceling() || sourceFileSystem.IsCanceling()) {
				throw new FileSystemOperationCanceledException("The operation was canceled.", sourceItem);
			}
			ProgressFileItem pfd = CreateProgressItem(ao, position, sourceFileSystem, destinationFileSystem, ref sourceItem
				, ownerItem, null, createDirectory, false);
			// Directory trees are expanded right away only when BuildDirectoryTree is set and
			// expansion is not left for later; otherwise the directory stays as a single entry.
			if (pfd != null && sourceItem.IsDirectory && Options.BuildDirectoryTree && !Options.searchDirOnlyForExpansion) {
				BuildDirectoryStructure(position != -1 ? position + 1 : -1, sourceFileSystem, destinationFileSystem, pfd, sourceItem.FullName, createDirectory, singularProgressHandler, ao);
			}
			return pfd;
		}

		private ProgressFileItem CreateDirectoryProgressItem(int position, FileSystem sourceFileSystem, FileSystem destinationFileSystem,
				ProgressFileItem ownerItem, FileInfoBase sourceItem, bool createDirectory, SingularProgressHandler singularProgressHandler, AsyncOperation ao) {
			if (destinationFileSystem != null && destinationFileSystem.IsCanceling() || sourceFileSystem.IsCanceling()) {
				throw new FileSystemOperationCanceledException("The operation was canceled.", sourceItem);
			}
			var parent = new ProgressFileItem(sourceItem, ownerItem, false);
			if (createDirectory && destinationFileSystem != null) {
				var destinationPath = destinationFileSystem.CombinePath(ownerItem.DestinationFileInfo.OriginalPath, sourceItem.Name);
				// As for a file item: the owner's path already holds the destination root, so a
				// relative result is put under it again only when custom destination paths are in use.
				string destFullPath = destinationFileSystem.IsPathRooted(destinationPath) || !globalTransferInfo.ReplacePrefix
					? destinationPath : destinationFileSystem.CombinePath(globalTransferInfo.DestinationPath, destinationPath);
				parent.DestinationFileInfo = destinationFileSystem.CreateFileInfo(destFullPath, destinationPath, sourceItem.IsFile);
			}
			if (position != -1) {
				FileList.Insert(position, parent);
			} else {
				FileList.Add(parent);
			}
			if (ownerItem != null) {
				ownerItem.ChildrenCount++;
			}
			// Children are inserted just after the directory entry, so the directory always comes
			// before its contents in FileList.
			if (Options.BuildDirectoryTree && !Options.searchDirOnlyForExpansion && Options.Recursive) {
				BuildDirectoryStructure(position != -1 ? position + 1 : -1, sourceFileSystem, destinationFileSystem, parent, sourceItem.OriginalPath, createDirectory, singularProgressHandler, ao);
			}
			return parent;
		}

		/// <summary>
		/// Asks the TransferConfirm handlers how to go on after a listing fails, and answers with
		/// REPEAT_FAILED_CALL, SKIP_DIRECTORY or ABORT_STRUCTURE_BUILDING. Cancel is the default
		/// action, so with no handler the result is to abort, after the error is stored on the
		/// owner and a failure progress event is raised.
		/// </summary>
		internal static int RaiseFailureEvent(FileSystem sourceFileSystem, FileSystem destinationFileSystem,
			ProgressFileItem owner, string sourcePath, Exception exception, AsyncOperation ao) {
			string message = String.Format("Unable to retrieve directory hierarchy of '{0}'.", sourcePath);
			TransferConfirmEventArgs raw = new TransferConfirmEventArgs(ao, message, owner,
				sourceFileSystem, owner.SourceFileInfo, destinationFileSystem, owner.DestinationFileInfo,
				TransferConfirmNextActions.Cancel, TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, exception,
				TransferConfirmReason.DirectoryStructureRetrievalFailed);
			TransferConfirmEventArgs.RaiseTransferConfirmAndUpdateStats(raw);
			if (raw.NextAction == TransferConfirmNextActions.Retry) {
				return REPEAT_FAILED_CALL;
			}
			if (raw.NextAction == TransferConfirmNextActions.Skip) {
				return SKIP_DIRECTORY;
			}
			owner.Error = exception;
			FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(ao
				, TransferState.DirectoryStructureRetrievalFailed, owner));
			return ABORT_STRUCTURE_BUILDING;
		}

		/// <summary>
		/// Lists one source directory and adds its children to FileList at the given position,
		/// going down into subdirectories when the job is recursive. A handler of the
		/// BuildingDirectoryStructure event can set Skip to leave the directory out; it is then
		/// counted as skipped.
		/// </summary>
		internal void BuildDirectoryStructure(int position, FileSystem sourceFileSystem, FileSystem destinationFileSystem,
			ProgressFileItem ownerItem, string sourcePath, bool createDirectory, SingularProgressHandler singularProgressHandler, AsyncOperation ao) {
			try {
				FileInfoCollection fiCollection;
				FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(ao
					, TransferState.BuildingDirectoryStructure, ownerItem, destinationFileSystem);
				FileSystemProgressEventArgs.RaiseEvent(e);
				if (!e.Skip) {
					FileInfoBase fiChild;
					ProgressFileItem pFine, prev;

					while (true) {
						if (singularProgressHandler != null) {
							singularProgressHandler(ownerItem);
						}
						try {
							fiCollection = sourceFileSystem.ListDirectorySync(sourcePath, globalTransferInfo.SourcePath, Options.SearchCondition,
								FileSystem.GetFetchingCondition(true, Options.Recursive, Options.SearchCondition), ao);
							// When the listing of the root path holds exactly one file with the
							// same name as the path, the path named a file rather than a
							// directory. The destination then becomes the parent folder of the
							// file path given by the caller.
							if (position == 0 && fiCollection.Count == 1) {
								fiChild = fiCollection[0];
								if (fiChild.IsFile && String.CompareOrdinal(fiChild.Name, sourceFileSystem.GetFileName(sourcePath)) == 0) {
									FileInfoBase file = sourceFileSystem.GetItemInfo(sourcePath);
									if (file != null && file.IsFile) {
										fiCollection.Clear();
										fiCollection.Add(file);
										globalTransferInfo.OriginalDestinationPath = sourceFileSystem.GetDirectoryName(globalTransferInfo.OriginalDestinationPath);
										break;
									}
								}
							}
							ownerItem.ExpectedChildrenCount = ownerItem.EstimatedChildrenCount = fiCollection.UnfilteredCount;
							break;
						} catch (FileSystemOperationCanceledException) {
							throw;
						} catch (Exception retrievalException) {
							// A listing may fail simply because the path is a file; in that case
							// the file alone is transferred and no failure event is raised.
							if (!String.IsNullOrEmpty(sourcePath)) {
								FileInfoBase file = sourceFileSystem.GetItemInfo(sourcePath);
								if (file != null && file.IsFile) {
									fiCollection = sourceFileSystem.CreateItemCollection();
									fiCollection.Add(file);
									globalTransferInfo.OriginalDestinationPath = sourceFileSystem.GetDirectoryName(globalTransferInfo.OriginalDestinationPath);
									break;
								}
							}
							// This info is built only to describe the failed path in the exception
							// thrown below.
							fiChild = sourceFileSystem.CreateFileInfo(sourcePath, false);
							// The handler's answer decides the loop: Retry lists again, Skip
							// counts the directory as skipped and stops, and anything else throws.
							switch (RaiseFailureEvent(sourceFileSystem, destinationFileSystem, ownerItem, sourcePath, retrievalException, ao)) {
								case REPEAT_FAILED_CALL:
									continue;
								case SKIP_DIRECTORY:
									ownerItem.TransferStatistics.EndMonitoringFile(ownerItem, 0L);
									return;
								default:
									throw new FileSystemException(String.Format("Unable to retrieve directory hierarchy of '{0}'.", sourcePath)
										, retrievalException, FileSystemExceptionStatus.DirectoryStructureRetrievalFailed, fiChild, null);
							}
						}
					}
					if (position == -1) {
						position = FileList.Count;
					}
					prev = null;
					// Children are walked backwards and each is inserted at the same position, so
					// they end up in listing order. For example, children A, B, C inserted at 5 in
					// the order C, B, A leave A at 5, B at 6 and C at 7.
					for (int i = fiCollection.Count - 1; i >= 0; i--) {
						fiChild = fiCollection[i];
						if (!fiChild.IsDirectory) {
							pFine = CreateProgressItem(position, sourceFileSystem, destinationFileSystem
								, ownerItem, fiChild, createDirectory, singularProgressHandler, ao);
							if (prev != null) {
								// NextSibling links run in the order items are created, which for
								// this backward walk is from the last listed child to the first.
								prev.NextSibling = pFine;
							}
							prev = pFine;
						} else if (Options.Recursive && FileSystem.CanTransferDirectory(Options.SearchCondition, fiChild, globalTransferInfo.SourcePath, false)) {
							pFine = CreateDirectoryProgressItem(position, sourceFileSystem, destinationFileSystem
								, ownerItem, fiChild, createDirectory, singularProgressHandler, ao);
							if (prev != null) {
								prev.NextSibling = pFine;
							}
							prev = pFine;
						}
					}
					// A directory already marked skipped during expansion keeps that state instead
					// of being reported as built.
					if (ownerItem.State != TransferState.ItemSkipped) {
						ownerItem.State = TransferState.DirectoryStructureBuilt;
					}
					return;
				}
				ownerItem.TransferStatistics.EndMonitoringFile(ownerItem, 0L);
			} catch (Exception exception) {
				var ocException = exception as FileSystemOperationCanceledException;
				if (ocException != null) {
					ownerItem.State = TransferState.Canceled;
					throw;
				}
				ownerItem.Error = exception;
				FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(ao
					, TransferState.DirectoryStructureRetrievalFailed, ownerItem, destinationFileSystem));
				throw;
			} finally {
				// The signal is raised on every path, including skip and failure, so code waiting
				// for this directory to finish expanding is never left blocked.
				ownerItem.DirectoryStructureExpanded.Set();
			}
		}

		/// <summary>
		/// Builds the FileList for a whole job. With no explicit file list the base path itself is
		/// expanded. Otherwise each named item is resolved, checked to lie under the base path and
		/// added with its own destination directory. The return value is the Skip flag set by
		/// DirectoryStructureBuilt handlers.
		/// </summary>
		internal bool BuildDirectoryStructure(FileSystem sourceFileSystem, FileSystem destinationFileSystem,
			string sourceBasePath, System.Collections.IEnumerable sourceFilesToTransfer, string destinationPath,
			bool createDirectory, AsyncOperation ao) {

			List<FileInfoBase> itemsToTransfer = null;
			string basePath = sourceBasePath;
			ProgressFileItem baseItem;

			if (sourceFilesToTransfer != null) {
				itemsToTransfer = new List<FileInfoBase>();
				foreach (object itemObject in sourceFilesToTransfer) {
					var itemPath = itemObject as String;
					if (sourceFileSystem.IsCanceling()) {
						throw new FileSystemOperationCanceledException("The operation was canceled.", (FileInfoBase)null);
					}
					FileInfoBase item;
					if (itemPath != null) {
						// An empty name would resolve to the base directory itself, so it is
						// rejected outright.
						if (itemPath.Length == 0) {
							throw new ArgumentException("Source file list contains an empty file name.");
						}
						if (!sourceFileSystem.IsPathRooted(itemPath)) {
							itemPath = FileSystemPath.Combine(sourceBasePath, itemPath, sourceFileSystem.DirectorySeparators);
						}
						item = sourceFileSystem.GetItemInfoSync(itemPath, sourceFileSystem.FileInfoPartsToGetBeforeTransferring, ao);
						if (item == null) {
							throw new FileSystemItemNotFoundException(itemPath);
						}
					} else {
						item = itemObject as FileInfoBase;
						if (item == null) {
							throw new ArgumentException("Source file list must comprise paths in String and FileInfoBase instances.");
						}
						if (!sourceFileSystem.IsPathRooted(item.FullName)) {
							item.UpdateFullName(FileSystemPath.Combine(sourceBasePath, item.OriginalPath, sourceFileSystem.DirectorySeparators));
						}
					}
					itemsToTransfer.Add(item);
				}
			}

			if (sourceBasePath != null) {
				baseItem = new ProgressFileItem();
				baseItem.SourceFileInfo = sourceFileSystem.CreateFileInfo(sourceBasePath, false);
				if (createDirectory && destinationFileSystem != null) {
					baseItem.DestinationFileInfo = destinationFileSystem.CreateFileInfo(destinationPath, false);
				}
				baseItem.Owner = FileList;
				baseItem.State = TransferState.DirectoryCreated;
				// The base item is a placeholder for the root directory rather than a real
				// transfer entry; it starts in the DirectoryCreated state so it is never created
				// or counted as skipped.
				baseItem._length = -2L;
			} else {
				baseItem = null;
			}

			if (itemsToTransfer == null) {
				BuildDirectoryStructure(0, sourceFileSystem, destinationFileSystem,
					baseItem, sourceBasePath, createDirectory, null, ao);
			} else if (itemsToTransfer.Count > 0) {
				string sourceBasePath2;
				if (basePath != null) {
					int sourceBasePathLength = sourceBasePath.Length;
					// A trailing separator is removed so that exactly one separator can be added
					// back in the prefix test. For example, "/data/" becomes "/data", and an item
					// must then contain "/data/" under one of the supported separators.
					sourceBasePath2 = sourceBasePathLength > 0 && FileSystemPath.IsDirectorySeparator(sourceBasePath[sourceBasePathLength - 1], sourceFileSystem.DirectorySeparators)
						? sourceBasePath.Substring(0, sourceBasePathLength - 1) : sourceBasePath;
				} else {
					sourceBasePath2 = null;
				}

				// Items are taken from last to first and each is inserted at index 0, so FileList
				// keeps the caller's order.
				for (int i = itemsToTransfer.Count - 1; i >= 0; i--) {
					FileInfoBase itemInfo = itemsToTransfer[i];
					if (itemInfo != null) {
						if (sourceFileSystem.IsCanceling()) {
							throw new FileSystemOperationCanceledException("The operation was canceled.", itemInfo);
						}
						if (sourceBasePath2 != null && sourceFileSystem.IsPathRooted(itemInfo.FullName)) {
							bool found = false;
							for (int sc = 0; sc < sourceFileSystem.DirectorySeparators.Length; sc++) {
								if (itemInfo.FullName.IndexOf(sourceBasePath2 + sourceFileSystem.DirectorySeparators[sc].ToString(), 0, StringComparison.OrdinalIgnoreCase) != -1) {
									found = true;
									break;
								}
							}
							if (!found) {
								throw new ArgumentException(String.Format("File or directory '{0}' is invalid, it must be under '{1}'. You may consider setting the sourceBasePath, baseDirectoryPath, localDirectoryPath, or remoteDirectoryPath parameter or a parameter with a similar name to null. That will avoid checking the input file list."
									, itemInfo.FullName
									, sourceBasePath
									), "sourceFilesToTransfer");
							}
						}
						string destinationPath2;
						if (createDirectory) {
							string parentPath = itemInfo.DirectoryName;
							if (destinationPath != null) {
								string sourceBasePath3 = globalTransferInfo.SourcePath ?? sourceBasePath;
								if (sourceBasePath3 != null && sourceFileSystem.IsSubPathOf(parentPath, sourceBasePath3)) {
									int index = sourceBasePath3.Length;
									// Separators after the base prefix are skipped so the rest is
									// relative. For example, base "/src" and parent "/src/a/b"
									// give "a/b", which is then put under the destination path.
									for (; index < parentPath.Length && FileSystemPath.IsDirectorySeparator(parentPath[index], sourceFileSystem.DirectorySeparators); index++) {
									}
									string rest = parentPath.Substring(index);
									destinationPath2 = destinationFileSystem.NormalizePath(destinationFileSystem.CombinePath(destinationPath, rest));
								} else {
									destinationPath2 = destinationPath;
								}
							} else {
								destinationPath2 = null;
							}
						} else {
							destinationPath2 = null;
						}
						ProgressFileItem tthr = CreateProgressItem(ao, 0, sourceFileSystem, destinationFileSystem, ref itemInfo
							, null, destinationPath2, createDirectory, true);
						if (tthr != null && itemInfo.IsDirectory && Options.BuildDirectoryTree && !Options.searchDirOnlyForExpansion) {
							// Children of a top-level directory go in at index 1, right after that
							// directory, which was itself just put at index 0.
							BuildDirectoryStructure(1
								, sourceFileSystem
								, destinationFileSystem
								, tthr
								, sourceFileSystem.IsPathRooted(itemInfo.OriginalPath) ? itemInfo.OriginalPath : sourceFileSystem.CombinePath(sourceBasePath, itemInfo.OriginalPath)
								, createDirectory, null, ao
							);
						}
					}
				}
			}
			FileList.ItemsListed = true;
			FileSystemProgressEventArgs e2 = baseItem != null ? new FileSystemProgressEventArgs(ao
				, TransferState.DirectoryStructureBuilt, baseItem)
				: new FileSystemProgressEventArgs(ao, TransferState.DirectoryStructureBuilt, this);
			FileSystemProgressEventArgs.RaiseEvent(e2, sourceFileSystem, destinationFileSystem);
			return e2.Skip;
		}

		/// <summary>
		/// Occurs when part or all the transfer operation completes.
		/// </summary>
		public event EventHandler<FileSystemProgressEventArgs> Progress {
			// Handlers are added and removed with a compare-and-swap loop, so callers on several
			// threads can subscribe at once without a lock and without losing a handler.
			add {
				EventHandler<FileSystemProgressEventArgs> ea = this.progress;
				EventHandler<FileSystemProgressEventArgs> ea2;
				do {
					ea2 = ea;
					var ea3 = (EventHandler<FileSystemProgressEventArgs>)System.Delegate.Combine(ea2, value);
					ea = System.Threading.Interlocked.CompareExchange(ref this.progress, ea3, ea2);
				} while ((object)ea != (object)ea2);
			}
			remove {
				EventHandler<FileSystemProgressEventArgs> ea = this.progress;
				EventHandler<FileSystemProgressEventArgs> ea2;
				do {
					ea2 = ea;
					var ea3 = (EventHandler<FileSystemProgressEventArgs>)System.Delegate.Remove(ea2, value);
					ea = System.Threading.Interlocked.CompareExchange(ref this.progress, ea3, ea2);
				} while ((object)ea != (object)ea2);
			}
		}

		/// <summary>
		/// Occurs when an error is encountered during the transfer operation.
		/// </summary>
		public event EventHandler<TransferConfirmEventArgs> TransferConfirm {
			add {
				EventHandler<TransferConfirmEventArgs> ea = this.transferConfirm;
				EventHandler<TransferConfirmEventArgs> ea2;
				do {
					ea2 = ea;
					var ea3 = (EventHandler<TransferConfirmEventArgs>)System.Delegate.Combine(ea2, value);
					ea = System.Threading.Interlocked.CompareExchange(ref this.transferConfirm, ea3, ea2);
				} while ((object)ea != (object)ea2);
			}
			remove {
				EventHandler<TransferConfirmEventArgs> ea = this.transferConfirm;
				EventHandler<TransferConfirmEventArgs> ea2;
				do {
					ea2 = ea;
					var ea3 = (EventHandler<TransferConfirmEventArgs>)System.Delegate.Remove(ea2, value);
					ea = System.Threading.Interlocked.CompareExchange(ref this.transferConfirm, ea3, ea2);
				} while ((object)ea != (object)ea2);
			}
		}

		/// <summary>
		/// For a path, item details are fetched only on the source side and only when the file
		/// system asks for some parts; otherwise a plain info object is made without contacting the
		/// file system. For a stream, a FileStream whose file is found on disk is treated as that
		/// disk file. Any failure in that check, like any other stream, falls back to wrapping the
		/// stream.
		/// </summary>
		internal static FileInfoBase CreateStreamOrItemInfo(bool source, AsyncOperation ao, FileSystem fileSystem, string itemPath, Stream itemStream, FileSystem itemFileSystem) {
			FileInfoBase item = null;
			if (itemPath != null) {
				GetItemInfoParts parts = fileSystem.GetItemInfoPartsBeforeTransferring(itemFileSystem, source);
				if (!source || parts == GetItemInfoParts.None) {
					item = fileSystem.CreateFileInfo(itemPath, true);
				} else {
					item = fileSystem.CreateFileInfoSync(itemPath, parts, ao);
				}
				return item;
			} else {
				FileStream fs = itemStream as FileStream;
				if (fs != null) {
					try {
						string path = fs.Name;
						if (fileSystem == null) {
							fileSystem = new DiskFileSystem();
						}
						if (fileSystem.FileExists(path)) {
							return new DiskFileInfo(path, true, (DiskFileSystem)fileSystem, default(OptionValue));
						}
					} catch {
					}
				}
				return new StreamItem(itemStream, fileSystem);
			}
		}

		/// <summary>
		/// Builds a single-item job for a copy between a stream and a path, or two streams, with
		/// its own standalone statistics holding one file and that file's length.
		/// </summary>
		internal static ProgressFileItem CreateStreamItem(AsyncOperation ao, FileSystem sourceFileSystem, FileInfoBase sourceFileInfo,
			string sourcePath, Stream sourceStream, long sourceStreamOffset, FileSystem destinationFileSystem, FileInfoBase destinationFileInfo,
			string destinationPath, Stream destinationStream, long destinationStreamOffset, long length) {
			FileSystemTransferStatistics fstats = new FileSystemTransferStatistics();
			fstats.isManualStatistics = true;
			if (sourceFileInfo == null) {
				sourceFileInfo = CreateStreamOrItemInfo(true, ao, sourceFileSystem, sourcePath, sourceStream, destinationFileSystem);
				if (sourceFileInfo == null) {
					throw new FileSystemItemNotFoundException(sourcePath);
				}
			}
			if (destinationFileInfo == null) {
				destinationFileInfo = CreateStreamOrItemInfo(false, ao, destinationFileSystem, destinationPath, destinationStream, destinationFileSystem);
				if (destinationFileInfo == null) {
					throw new FileSystemItemNotFoundException(destinationPath);
				}
			}
			// Copying a file onto itself would destroy the source as the destination is written,
			// so it is refused.
			if (sourceFileInfo.IsSameAs(destinationFileInfo)) {
				throw new InvalidOperationException("Cannot copy to the same file.");
			}
			var pfd = new ProgressFileItem(sourceFileInfo, null, false);
			pfd.SourceStream = sourceStream;
			pfd.SourceOffset = sourceStreamOffset;
			pfd.DestinationStream = destinationStream;
			pfd.DestinationFileInfo = destinationFileInfo;
			pfd.DestinationOffset = destinationStreamOffset;
			pfd._length = length;
			fstats.FileList.Add(pfd);
			fstats.totalBytes = pfd.Length;
			fstats.totalFiles = 1;
			return pfd;
		}

		// Updates the total bytes to transfer by the difference between the new and the old size.
		internal void UpdateBytesToTransfer(long oldSize, long newSize) {
			Interlocked.Add(ref totalBytes, newSize - oldSize);
		}

		// Adds the specified amount of bytes to the total bytes to transfer
		// and increases the total number of files.
		internal void ReduceTransferingBytes(long size) {
			// A negative total means the size is unknown, so no bytes are added to it; the file
			// count still goes up.
			if (totalBytes >= 0 && size > 0) {
				Interlocked.Add(ref totalBytes, size);
			}
			Interlocked.Increment(ref totalFiles);
		}

		internal void UpdateTotalDirectories() {
			Interlocked.Increment(ref totalDirectories);
		}

		/// <summary>
		/// Takes a file that was already counted out of the totals, including the processed or
		/// skipped counter matching its final state.
		/// </summary>
		internal void UpdateOnSkipingDirectory(ProgressFileItem item) {
			Interlocked.Add(ref totalBytes, -item.SourceFileInfo.Length);
			Interlocked.Decrement(ref totalFiles);
			switch (item.State) {
				case TransferState.FileCopied:
				case TransferState.FileUploaded:
				case TransferState.FileDownloaded:
				case TransferState.FileDeleted:
				case TransferState.ItemMoved:
				case TransferState.FilePermissionSet:
				case TransferState.FileAttributeSet:
					Interlocked.Decrement(ref filesProcessed);
					break;
				case TransferState.ItemSkipped:
					Interlocked.Decrement(ref filesSkipped);
					break;
			}
		}

		internal void UpdateOnSkipingDirectory2(ProgressFileItem item) {
			Interlocked.Decrement(ref totalDirectories);
			switch (item.State) {
				case TransferState.DirectoryCreated:
				case TransferState.DirectoryDeleted:
				case TransferState.ItemMoved:
					Interlocked.Decrement(ref directoriesProcessed);
					break;
				case TransferState.ItemSkipped:
					Interlocked.Decrement(ref directoriesSkipped);
					break;
			}
		}

		internal void UpdateByFileSkip(long size) {
			Interlocked.Increment(ref filesSkipped);
			if (size > 0) {
				Interlocked.Add(ref totalBytesSkipped, size);
			}
		}

		internal void UpdateTotalBytesSkipped(long size) {
			if (size > 0) {
				Interlocked.Add(ref totalBytesSkipped, size);
			}
		}

		/// <summary>
		/// Counts an item as skipped and raises ItemSkipped. For a canceled file only the bytes not
		/// yet sent are counted as skipped. When every child of a parent has been skipped, the
		/// parent is skipped too, and this can pass up through several levels.
		/// </summary>
		internal void EndMonitoringFile(ProgressFileItem item, long length) {
			bool isDir = item.SourceFileInfo.IsDirectory;
			if (isDir) {
				UpdateByDirectorySkip();
			} else {
				if (item.State == TransferState.Canceled) {
					UpdateByFileSkip(length - item.BytesTransferred);
				} else {
					UpdateByFileSkip(length);
				}
			}
			var e = new FileSystemProgressEventArgs(globalTransferInfo == null ? (AsyncOperation)null : globalTransferInfo.AsyncOperation
				, TransferState.ItemSkipped, item);
			FileSystemProgressEventArgs.RaiseEvent(e);
			if (item.Parent != null) {
				Interlocked.Increment(ref item.Parent.skippedFileCount);
				// A parent already skipped, or a root placeholder in the DirectoryCreated state,
				// is left alone so it is not counted twice.
				if (item.Parent.skippedFileCount == item.Parent.ChildrenCount && item.Parent.State != TransferState.ItemSkipped && item.Parent.State != TransferState.DirectoryCreated) {
					EndMonitoringFile(item.Parent, 0L);
				}
			}
		}

		internal void UpdateByFileCopied() {
			Interlocked.Increment(ref filesProcessed);
		}

		internal void UpdateByFileCopied(long size) {
			Interlocked.Increment(ref filesProcessed);
			Interlocked.Add(ref totalBytesTransferred, size);
		}

		internal void UpdateByDirectorySkip() {
			Interlocked.Increment(ref directoriesSkipped);
		}

		internal void UpdateByDirectoryCreated() {
			Interlocked.Increment(ref directoriesProcessed);
		}

		/// <summary>
		/// Gets the total number of bytes in the current transfer operation.
		/// </summary>
		/// <remarks>
		/// This property exposes the total number of bytes in a multi-file transfer operation.
		/// TotalBytes is the byte count of all files being transferred.
		/// </remarks>
		public long TotalBytes {
			// When a template is set, every reading comes from the template, so several objects
			// can report one shared set of numbers.
			get {
				return this.templateStatistics == null ? totalBytes : this.templateStatistics.totalBytes;
			}
			internal set { totalBytes = value; }
		}

		/// <summary>
		/// Gets the total number of files that will be transferred in the current transfer operation.
		/// </summary>
		/// <remarks>
		/// This property exposes the total number of files in a multi-file transfer operation.
		/// TotalFiles is the count of files to be copied excluding directories.
		/// </remarks>
		public int TotalFiles {
			get {
				return this.templateStatistics == null ? totalFiles : this.templateStatistics.totalFiles;
			}
			internal set { totalFiles = value; }
		}

		/// <summary>
		/// Gets the total number of directories that will be created (for copying/uploading/downloading)
		/// or will be deleted (for deleting) in the current transfer operation.
		/// </summary>
		/// <remarks>
		/// This property exposes the total number of directories in a multi-file transfer operation.
		/// </remarks>
		public int TotalDirectories {
			get {
				return this.templateStatistics == null ? totalDirectories : this.templateStatistics.totalDirectories;
			}
			internal set { totalDirectories = value; }
		}

		/// <summary>
		/// Gets the total number files that have been copied in the current transfer operation.
		/// </summary>
		/// <remarks>
		/// This property exposes the count of files (excluding directories) that have been
		/// successfully copied in a multi-file transfer operation.
		/// </remarks>
		public int FilesProcessed {
			get {
				return this.templateStatistics == null ? filesProcessed : this.templateStatistics.filesProcessed;
			}
			internal set { filesProcessed = value; }
		}

		/// <summary>
		/// Gets the total number files that have been skipped.
		/// </summary>
		/// <seealso cref="FilesProcessed"/>
		public int FilesSkipped {
			get {
				return this.templateStatistics == null ? filesSkipped : this.templateStatistics.filesSkipped;
			}
			internal set { filesSkipped = value; }
		}

		/// <summary>
		/// Gets the total number of directories that have been created (for copying/uploading/downloading)
		/// or deleted (for deleting) in the current transfer operation.
		/// </summary>
		/// <remarks>
		/// This property exposes the count of directories that have been created (for copying/uploading/downloading)
		/// or deleted (for deleting) in a multi-file transfer operation.
		/// </remarks>
		public int DirectoriesProcessed {
			get {
				return this.templateStatistics == null ? directoriesProcessed : this.templateStatistics.directoriesProcessed;
			}
			internal set { directoriesProcessed = value; }
		}

		/// <summary>
		/// Gets the directories skipped because they are identical to those at the destination.
		/// </summary>
		public int DirectoriesSkipped {
			get {
				return this.templateStatistics == null ? directoriesSkipped : this.templateStatistics.directoriesSkipped;
			}
			internal set { directoriesSkipped = value; }
		}

		/// <summary>
		/// Gets the total number of bytes that have been transferred in the current transfer operation.
		/// This count does not include bytes skipped or saved by resuming an aborted data transfer.
		/// </summary>
		/// <remarks>
		/// This property exposes the count of bytes that have been transferred in a multi-file transfer operation
		/// and <b>excludes</b> the number of bytes that are skipped due to various reasons.
		/// </remarks>
		/// <seealso cref="TotalBytesSkipped"/>
		public long TotalBytesTransferred {
			get {
				return this.templateStatistics == null ? totalBytesTransferred : this.templateStatistics.totalBytesTransferred;
			}
			internal set { totalBytesTransferred = value; }
		}

		/// <summary>
		/// Gets the total number of bytes that have been skipped in the current transfer operation.
		/// This count does not include bytes saved by resuming an aborted data transfer or bytes already
		/// existing in a file or a directory.
		/// </summary>
		/// <remarks>
		/// This property exposes the count of bytes that have been skipped in a multi-file transfer operation
		/// and <b>excludes</b> the bytes that have been transferred or existing.
		/// </remarks>
		/// <seealso cref="TotalBytesTransferred"/>
		public long TotalBytesSkipped {
			get {
				return this.templateStatistics == null ? totalBytesSkipped : this.templateStatistics.totalBytesSkipped;
			}
			internal set { totalBytesSkipped = value; }
		}

		/// <summary>
		/// Gets the current percentage of the data that is transferred in the current transfer operation.
		/// Bytes transferred, bytes skipped and bytes in total are counted individually to generate this value.
		/// </summary>
		/// <value>The percentage of the data that is transferred.</value>
		/// <remarks>
		/// This property exposes the percentage of bytes transferred on the full transfer process of all the files.
		/// </remarks>
		public float TotalPercentage {
			get {
				if (templateStatistics != null) {
					return templateStatistics.TotalPercentage;
				}
				// When the total size is 0 a byte ratio would divide by zero, so progress falls
				// back to counting items; a size of -1 means unknown and reads as 0 percent.
				ScalingFactor sf = scalingFactor;
				if (sf == ScalingFactor.Individual) {
					if (totalBytes == -1) {
						return 0f;
					}
					if (totalBytes == 0) {
						sf = ScalingFactor.ItemsScaled;
					}
				}
				float percentage = 0;
				switch (sf) {
					case ScalingFactor.Individual: {
							long nBytesTransferredAndSkipped = totalBytesTransferred + totalBytesSkipped;
							// An exact match is reported as 100 so float rounding cannot stop
							// short of it. For example, 512 of 2048 bytes reads as 25.
							if (nBytesTransferredAndSkipped == totalBytes) {
								percentage = 100;
							} else {
								percentage = ((float)nBytesTransferredAndSkipped) * 100 / totalBytes;
							}
							break;
						}
					case ScalingFactor.FilesScaled:
						if (totalFiles > 0) {
							int nFilesProcessedAndSkipped = filesProcessed + filesSkipped;
							if (nFilesProcessedAndSkipped == totalFiles) {
								percentage = 100;
							} else {
								percentage = ((float)nFilesProcessedAndSkipped) * 100 / totalFiles;
							}
						}
						break;
					default:
						// With the item-count scale every file and directory weighs the same, so 3
						// of 4 items done reads as 75 percent whatever their sizes.
						int sourceCount = totalFiles + totalDirectories;
						if (sourceCount > 0) {
							int processedFiles = filesProcessed + directoriesProcessed + filesSkipped + directoriesSkipped;
							if (processedFiles == sourceCount) {
								percentage = 100;
							} else {
								percentage = ((float)processedFiles) * 100 / sourceCount;
							}
						}
						break;
				}
				// Counts can run past their totals while items are still being discovered, so the
				// value is capped at 100.
				if (percentage > 100) {
					percentage = 100;
				}
				return percentage;
			}
		}

		/// <summary>
		/// Gets the last exception encountered by the current file transfer operation.
		/// </summary>
		/// <value>The last occurred exception.</value>
		/// <remarks>
		/// The value of this property is useful to those who want to handle exceptions in the
		/// TransferConfirm event handler method.
		/// </remarks>
		public Exception LastException {
			get { return lastException; }
			internal set { lastException = value; }
		}

		/// <summary>
		/// Clears only what a new attempt will count again; totals and skipped counts are kept.
		/// </summary>
		internal void ResetCounters() {
			filesProcessed = 0;
			directoriesProcessed = 0;
			totalBytesTransferred = 0;
		}

		internal void Reset() {
			symlinkEncounteredInResolving.Clear();
			started = DateTime.MinValue;
			ended = DateTime.MinValue;
			bytesPerSecond = 0;
			fileList.Clear();
			DirectoriesCreated.Clear();
			filesSkipped = 0;
			directoriesSkipped = 0;
			filesProcessed = 0;
			directoriesProcessed = 0;
			totalBytesSkipped = 0;
			totalBytesTransferred = 0;
			totalDirectories = 0;
			totalFiles = 0;
			totalBytes = 0;
		}

		/// <summary>
		/// Gets the start time of the file transfer operation.
		/// </summary>
		/// <value>The start time of the file transfer operation.</value>
		/// <seealso cref="Ended"/>
		/// <seealso cref="ElapsedTime"/>
		public DateTime Started {
			get {
				return templateStatistics == null ? started : templateStatistics.started;
			}
			internal set { started = value; }
		}

		/// <summary>
		/// Gets the end time of the file transfer operation.
		/// </summary>
		/// <value>The end time of the file transfer operation.</value>
		/// <seealso cref="Started"/>
		/// <seealso cref="ElapsedTime"/>
		public DateTime Ended {
			get {
				return templateStatistics == null ? ended : templateStatistics.ended;
			}
			internal set {
				ended = value;
				// The speed is fixed when the end time is set, and only under the byte scale. For
				// example, 10,485,760 bytes over 4 seconds gives 2,621,440 bytes per second. A
				// zero or negative time span leaves the last value unchanged.
				if (scalingFactor == ScalingFactor.Individual) {
					TimeSpan elapsed = ended - started;
					double seconds = elapsed.TotalSeconds;
					if (seconds > 0) {
						bytesPerSecond = (long)(totalBytesTransferred / seconds);
					}
				}
			}
		}

		/// <summary>
		/// Gets the total elapsed time for the current transfer operation.
		/// </summary>
		/// <value>The total elapsed time for the current transfer operation.</value>
		/// <remarks>
		/// This property exposes the time elapse from the beginning to the end of a multi-file
		/// transfer operation. It also includes the time that the file transfer operation
		/// has been paused.
		/// </remarks>
		/// <seealso cref="Started"/>
		/// <seealso cref="Ended"/>
		public TimeSpan ElapsedTime {
			get {
				if (templateStatistics != null) {
					return templateStatistics.ElapsedTime;
				}
				DateTime now = DateTime.Now;
				// While a job runs, or when no end time is set, the time is measured up to now;
				// after the end it is fixed at the end time.
				return (now < ended || ended == DateTime.MinValue ? now : ended) - started;
			}
		}

		/// <summary>
		/// Gets the average throughput, that is bytes per second, the current transfer operation has gained.
		/// </summary>
		/// <value>The number of bytes the current transfer operation has been performing per second.</value>
		/// <remarks>
		/// This property exposes the average transfer speed in bytes of a multi-file
		/// transfer operation. Normally people uses KBps for kilobytes per second, MBps
		/// for megabytes per second and GBps for gigabytes per second (one kilobyte equals
		/// 1024 bytes, one megabyte equals 1024 kilobytes and one gigabyte equals 1024 megabytes).
		/// </remarks>
		/// <seealso cref="ElapsedTime"/>
		public long BytesPerSecond {
			get {
				if (templateStatistics != null) {
					return templateStatistics.bytesPerSecond;
				}
				return bytesPerSecond;
			}
		}

		/// <summary>
		/// Gets the <see cref="ProgressFileList"/> instance for the file transfer operation.
		/// </summary>
		/// <value>The file list being processed in the current transfer operation.</value>
		/// <remarks>
		/// This property exposes a buffer containing the list of files being processed in a
		/// multi-file transfer operation. FileList is of the the <b>read-only</b> type <see cref="ProgressFileList"/>.
		/// When the Progress event fires, you can view the full list of files being processed
		/// in the current transfer operation.
		/// </remarks>
		public ProgressFileList FileList {
			get {
				if (templateStatistics != null) {
					return templateStatistics.fileList;
				}
				return fileList;
			}
			internal set { fileList = value; }
		}

		/// <summary>
		/// Gets the read only collection containing the <see cref="ITransferThreadInfo"/> objects.
		/// </summary>
		/// <value>The read only collection containing the <see cref="ITransferThreadInfo"/> objects.</value>
		public ITransferThreadInfoCollection Threads {
			get {
				if (globalTransferInfo == null) {
					return null;
				}
				return globalTransferInfo.Threads;
			}
		}

		internal Transferrer.Context GlobalTransferInfo {
			get { return globalTransferInfo; }
			set { globalTransferInfo = value; }
		}

		private CompoundMap<int, object> tagMap;

		/// <summary>
		/// Sets a user tag to this FileSystemTransferStatistics object. If a key identifier has previously been
		/// associated with a tag on this FileSystemTransferStatistics object, the key identifier is then
		/// associated with the new value, replacing the old one.
		/// </summary>
		/// <param name="keyId">The key identifier of a tag.</param>
		/// <param name="userTag">A tag that can be specified to this <see cref="FileSystemTransferStatistics"/> object. When you pass null to this parameter, the existing tag registered with this keyId is removed; no exception is thrown if there is no tag registered with this keyId.</param>
		/// <remarks>
		/// <see cref="FileSystemTransferStatistics"/> manages a collection of tags (key/value pairs) where key is
		/// a keyId of type int and value is an instance of <see cref="object"/>.
		/// SetTag method maps a key identifier to a tag (a user value) on this
		/// <see cref="FileSystemTransferStatistics"/> object. GetTag allows you to retrieve a tag (a user value)
		/// associated with a key identifier on this <see cref="FileSystemTransferStatistics"/> object.
		/// </remarks>
		public void SetTag(int keyId, object userTag) {
			// The first call only creates the map; a later null tag removes the key, and the check
			// is repeated under the lock because another thread may have removed it in between.
			if (tagMap == null) {
				tagMap = new CompoundMap<int, object>();
			} else if (userTag == null && tagMap.Exists(keyId)) {
				lock (tagMap) {
					if (tagMap.Exists(keyId)) {
						tagMap.Remove(keyId);
					}
				}
			}
			if (userTag != null) {
				lock (tagMap) {
					tagMap[keyId] = userTag;
				}
			}
		}

		/// <summary>
		/// Gets a tag (a user value) associated with a key identifier on this <see cref="FileSystemTransferStatistics"/> object.
		/// </summary>
		/// <param name="keyId">The key identifier of a tag.</param>
		/// <remarks>
		/// <see cref="FileSystemTransferStatistics"/> manages a collection of tags (key/value pairs) where key is
		/// a keyId of type int and value is an instance of <see cref="object"/>.
		/// SetTag method maps a key identifier to a tag (a user value) on this
		/// <see cref="FileSystemTransferStatistics"/> object. GetTag allows you to retrieve a tag (a user value)
		/// associated with a key identifier on this <see cref="FileSystemTransferStatistics"/> object.
		/// </remarks>
		public object GetTag(int keyId) {
			if (tagMap == null) {
				return null;
			}
			object result;
			tagMap.TryGetValue(keyId, out result);
			return result;
		}

		internal ProgressFileItem GetNextProgressItemToTransfer() {
			if (fileList != null) {
				return fileList.GetNextProgressItemToTransfer();
			}
			return null;
		}

		internal delegate void SingularProgressHandler(ProgressFileItem item);

	}

}
