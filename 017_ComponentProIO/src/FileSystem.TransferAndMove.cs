/*
 * Copies or moves files from one FileSystem to another, and starts asynchronous directory and file
 * deletions. Every synchronous transfer and move overload ends up in TransferFilesInternal. That
 * method normalises the paths and decides whether a same-system move can be done as a single
 * rename. If not, it fills a FileTransferrer context, connects both systems, raises the started
 * events and builds the list of items. It then handles the items on the calling thread or on
 * worker threads, and raises the ended events. The asynchronous overloads check their arguments
 * first and then pass positional argument arrays to AsyncHelper.RunAsync with RunAsyncOperation.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ComponentPro.IO
{
	partial class FileSystem
	{
		/// <summary>
		/// Central transfer routine. It returns null when a same-system move is done as one
		/// directory rename. Otherwise it returns the transferrer's statistics, which may still be
		/// changing if worker threads were started without waiting. It writes TryRenameDirectory,
		/// RenameSourceBaseDirectory and ShouldCreateEmptyDirectories onto the caller's options
		/// object. Any exception is stored in the statistics and then rethrown.
		/// </summary>
		internal static FileSystemTransferStatistics TransferFilesInternal(FileSystem sourceFileSystem, string sourceRootPath, string sourceBaseDirectoryPath, bool includeBaseDirectory, System.Collections.IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads, AsyncOperation asyncOp)
		{
			// ExtractMasks takes both the path and the options' search condition by ref, so masks
			// written in the source path may end up in the search condition and be removed from
			// the path.
			if (!string.IsNullOrEmpty(sourceBaseDirectoryPath))
			{
				FileSystemPath.ExtractMasks(ref sourceBaseDirectoryPath, sourceFileSystem.DirectorySeparators, ref options.m_searchCondition,
					options.SearchConditionCombinedWithMasksInSourcePath);

				// Normalization runs only for file systems that set the RequirePathNormalization
				// feature. Other systems keep the path exactly as given.
				if ((sourceFileSystem.FileSystemFeatures & FileSystemFeatures.RequirePathNormalization) != 0)
					sourceBaseDirectoryPath = sourceFileSystem.NormalizePath(sourceBaseDirectoryPath, true, OptionValue.Auto, OptionValue.Yes);
			}

			// sourceFsPath is used only to pick the folder name that is appended to the
			// destination when the base directory itself is included.
			string sourceFsPath;
			if (includeBaseDirectory && sourceBaseDirectoryPath != null)
			{
				sourceFsPath = sourceBaseDirectoryPath;

				// An empty base path has no last segment to name the destination subfolder, so it
				// is first expanded to a full path.
				if (sourceFsPath.Length == 0)
				{
					sourceFsPath = sourceFileSystem.GetFullPathSync(sourceBaseDirectoryPath, asyncOp);
				}
				else
				{
					string dirName = sourceFileSystem.GetFileName(FileSystemPath.RemoveTrailingSlash(sourceFsPath, sourceFileSystem.DirectorySeparators));
					// A last segment of "." or ".." is not a real folder name. The path is
					// expanded so that GetFileName returns an actual directory name instead of the
					// dot form.
					if ((dirName.Length == 1 && dirName[0] == '.') || (dirName.Length == 2 && dirName[0] == '.' && dirName[1] == '.'))
						sourceFsPath = sourceFileSystem.GetFullPathSync(sourceBaseDirectoryPath, asyncOp);
				}

				// Example: base "/data/logs/" with destination "/backup". The trailing slash is
				// removed, GetFileName gives "logs", and the destination becomes "/backup/logs".
				destinationDirectoryPath = destinationFileSystem.CombinePath(destinationDirectoryPath, sourceFileSystem.GetFileName(FileSystemPath.RemoveTrailingSlash(sourceFsPath, sourceFileSystem.DirectorySeparators)));
			}

			if ((destinationFileSystem.FileSystemFeatures & FileSystemFeatures.RequirePathNormalization) != 0)
				destinationDirectoryPath = destinationFileSystem.NormalizePath(destinationDirectoryPath, true, OptionValue.Auto, OptionValue.Yes);

			// Renaming is only tried for a move inside one FileSystem instance. A copy, or a move
			// across systems, always goes item by item through the transferrer.
			options.TryRenameDirectory = sourceFileSystem == destinationFileSystem && options.MoveFiles;
			// True when there is no search condition, or when its Flags include File. It is used
			// below only to rule out creating empty directories.
			bool atLeastOneFilePassed = options.SearchCondition == null || (options.SearchCondition.Flags & SearchConditionFlags.File) != 0;
			// The base directory can be renamed as a unit only when no search condition applies.
			// Otherwise renaming it would also carry along entries the condition excludes.
			options.RenameSourceBaseDirectory = options.TryRenameDirectory && (options.SearchCondition == null);

			// Conflict checks run only when no rename is tried. A same-system move skips them,
			// including the case where it falls through to the per-item path.
			if (!options.TryRenameDirectory)
				CheckConflictingParameters(sourceFileSystem, destinationFileSystem);
			else if (options.RenameSourceBaseDirectory)
			{
				// The shortcut returns before the transferrer exists. No started or ended events
				// are raised and the caller receives null. Without includeBaseDirectory the code
				// continues and the items are moved one by one.
				if (includeBaseDirectory)
				{
					sourceFileSystem.RenameSync(sourceBaseDirectoryPath, destinationDirectoryPath, null, asyncOp);
					return null;
				}
			}
			// Example: with CreateEmptyDirectories set to Auto and no search condition,
			// atLeastOneFilePassed is true, so the result is false. With Yes, empty directories
			// are created only when the condition's Flags lack File. With Auto, the condition must
			// also select the File type and lack the Directory flag.
			options.ShouldCreateEmptyDirectories = options.CreateEmptyDirectories != OptionValue.No && !atLeastOneFilePassed &&
																			 (options.CreateEmptyDirectories == OptionValue.Yes ||
																			 (options.SearchCondition != null && (options.SearchCondition.FileTypes & SearchConditionFileTypes.File) != 0 &&
																			 (options.SearchCondition.Flags & SearchConditionFlags.Directory) == 0));

			// Worker-thread mode is chosen by threads > 0. The options, statistics, start time and
			// async operation are stored on the context so every handler reads the same values.
			var transferrer = new FileTransferrer(sourceFileSystem, threads > 0);
			transferrer.TransferContext.Options = options;
			transferrer.TransferContext.TransferStatistics.Options = options;
			transferrer.TransferContext.TransferStatistics.Started = DateTime.Now;
			transferrer.TransferContext.AsyncOperation = asyncOp;

			// The separators depend on both file systems. They are computed once here and shared
			// by all later item handling.
			transferrer.TransferContext.NewSeparators = Transferrer.Context.GetAlternateSeparators(sourceFileSystem, destinationFileSystem);

			// The source connects with the Src parameters. The destination connects with the Dest
			// parameters only when it is a different instance, so a single system is never set up
			// twice.
			sourceFileSystem.EnsureFileSystem(null, options.SrcConnectionParameters, options.SrcAuthenticationParameters);
			if (sourceFileSystem != destinationFileSystem)
				destinationFileSystem.EnsureFileSystem(null, options.DestConnectionParameters, options.DestAuthenticationParameters);

			transferrer.TransferContext.SourceFileSystem = sourceFileSystem;
			transferrer.TransferContext.SourcePath = sourceBaseDirectoryPath;
			// A relative base path is also kept in its full form, resolved against the source's
			// current directory at this moment.
			if (sourceBaseDirectoryPath != null && !sourceFileSystem.IsPathRooted(sourceBaseDirectoryPath))
				transferrer.TransferContext.OriginalSourcePath = sourceFileSystem.GetFullPathSync(sourceBaseDirectoryPath, asyncOp);

			transferrer.TransferContext.SourceCurrentDirectory = sourceFileSystem.GetCurrentDirectorySync(asyncOp);
			transferrer.TransferContext.IncludeRootDirectory = includeBaseDirectory;

			// With no explicit root, the base directory serves as the root. This value is what
			// SourcePath finally holds, replacing the base path stored a few lines above.
			if (sourceRootPath == null)
				sourceRootPath = sourceBaseDirectoryPath;
			else
			{
				if ((sourceFileSystem.FileSystemFeatures & FileSystemFeatures.RequirePathNormalization) != 0)
					sourceRootPath = sourceFileSystem.NormalizePath(sourceRootPath, true, OptionValue.Auto, OptionValue.Yes);
			}

			transferrer.TransferContext.SourcePath = sourceRootPath;

			transferrer.TransferContext.DestinationFileSystem = destinationFileSystem;
			transferrer.TransferContext.CurrentDirectory = destinationFileSystem.GetCurrentDirectorySync(asyncOp);

			// For per-item renames inside one system, a relative destination is made absolute.
			// Example: current directory "/home/u" with destination "out" gives "/home/u/out".
			if (options.TryRenameDirectory && !options.RenameSourceBaseDirectory)
			{
				if (!destinationFileSystem.IsPathRooted(destinationDirectoryPath))
					destinationDirectoryPath = destinationFileSystem.CombinePath(transferrer.TransferContext.CurrentDirectory, destinationDirectoryPath);
			}
			transferrer.TransferContext.DestinationPath = destinationDirectoryPath;

			// This flag is true when the destination's current directory counts as a rooted path
			// on that system.
			transferrer.TransferContext.DestinationLocalFileSystem = destinationFileSystem.IsPathRooted(transferrer.TransferContext.CurrentDirectory);
			// Started events go to the source, and to the destination only when it is a separate
			// instance. The ended events in finally follow the same rule.
			sourceFileSystem.RaiseMultiFileOperationStartedEvent(TransferOperationType.TransferFiles, transferrer.TransferContext.TransferStatistics, asyncOp);
			if (sourceFileSystem != destinationFileSystem)
				destinationFileSystem.RaiseMultiFileOperationStartedEvent(TransferOperationType.TransferFiles, transferrer.TransferContext.TransferStatistics, asyncOp);

			// The worker threads are registered here, before the item list is built. They are only
			// resumed further down, once there is at least one item.
			transferrer.AddParticipatingThreads(threads, false);

			bool waitInvolved = false;
			try
			{
				// When BuildDirectoryStructure returns true, the statistics are returned at once.
				// EndTransfer and creation of the destination directory are skipped. The finally
				// block still raises the ended events and disposes the transferrer, because
				// waitInvolved is false.
				if (transferrer.TransferContext.TransferStatistics.BuildDirectoryStructure(sourceFileSystem, destinationFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationDirectoryPath, true, asyncOp))
					return transferrer.TransferContext.TransferStatistics;

				// EndTransfer is called on each distinct file system after the list is built and
				// before any item is handled.
				sourceFileSystem.EndTransfer(TransferOperationType.TransferFiles, transferrer.TransferContext.TransferStatistics, asyncOp);
				if (sourceFileSystem != destinationFileSystem)
					destinationFileSystem.EndTransfer(TransferOperationType.TransferFiles, transferrer.TransferContext.TransferStatistics, asyncOp);

				// The destination directory is created up front unless empty directories will be
				// created later. Flattening with the base directory included still creates it.
				if (!options.ShouldCreateEmptyDirectories || (options.Flatten && includeBaseDirectory))
				{
					// Empty paths, ".", ".." and renames are skipped. Any path longer than two
					// characters passes the length test. Example: "ab" has length 2 but is neither
					// "." nor "..", so it is created.
					if (!options.TryRenameDirectory && destinationDirectoryPath.Length > 0 && (destinationDirectoryPath.Length > 2 || (destinationDirectoryPath != "." && destinationDirectoryPath != "..")))
					{
						var item = new ProgressFileItem();
						item.DestinationFileInfo = destinationFileSystem.CreateFileInfo(destinationDirectoryPath, false);
						item.Owner = transferrer.TransferContext.TransferStatistics.FileList;
						ExecCommand(new CreateDirectoryOperation(destinationDirectoryPath, false, asyncOp, destinationFileSystem, item, true));
						// Records that the destination directory now exists.
						transferrer.TransferContext.DestinationDirectoryExists = true;
					}
				}

				ProgressFileItem fileItem;

				// Sequential mode: each item is taken from the statistics and handled on the
				// calling thread with one shared TransferThreadInfo.
				if (threads == 0)
				{
					var threadInfo = new TransferThreadInfo();
					while ((fileItem = transferrer.TransferContext.TransferStatistics.GetNextProgressItemToTransfer()) != null)
					{
						// Cancellation is checked before each item, on both file systems. The
						// exception carries the item that was about to be handled.
						if (destinationFileSystem.IsCanceling() || sourceFileSystem.IsCanceling())
							throw new FileSystemOperationCanceledException("The operation was canceled.", fileItem);
						transferrer.HandleFile(fileItem, threadInfo, true, false);
					}
					return transferrer.TransferContext.TransferStatistics;
				}

				// With threads but no items, waitInvolved stays false, so finally raises the ended
				// events and disposes at once. When waitForThreads is false, the statistics are
				// returned while the threads are still working.
				if (transferrer.TransferContext.TransferStatistics.FileList.Count > 0)
				{
					waitInvolved = true;
					transferrer.TransferContext.InThreadedMode = true;
					transferrer.TransferContext.Threads.ResumeAll();
					if (waitForThreads) transferrer.Wait(true);
				}
				return transferrer.TransferContext.TransferStatistics;
			}
			catch (Exception ex)
			{
				// The failure is stored in the statistics before rethrowing. The bare throw keeps
				// the original stack trace.
				transferrer.TransferContext.TransferStatistics.LastException = ex;
				throw;
			}
			finally
			{
				// Ended events and disposal happen here only in sequential mode, or when no worker
				// threads were resumed. Once threads were resumed, this block does neither.
				if (threads == 0 || !waitInvolved)
				{
					sourceFileSystem.RaiseMultiFileOperationEndedEvent(TransferOperationType.TransferFiles, transferrer.TransferContext.TransferStatistics, asyncOp);
					if (sourceFileSystem != destinationFileSystem)
						destinationFileSystem.RaiseMultiFileOperationEndedEvent(TransferOperationType.TransferFiles, transferrer.TransferContext.TransferStatistics, asyncOp);
					transferrer.Dispose();
				}
			}
		}

		/// <summary>
		/// Synchronous copy without worker threads. It uses the caller's includeBaseDirectory flag
		/// and explicit item list unchanged.
		/// </summary>
		public static FileSystemTransferStatistics TransferFiles(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, bool includeBaseDirectory, System.Collections.IEnumerable sourceFilesToTransfer,
			FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
		{
			return TransferFiles(sourceFileSystem, sourceBaseDirectoryPath, includeBaseDirectory, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// The base path is trimmed in place, and the result of TrimDirectoryPath decides whether
		/// the base directory itself is part of the transfer. The null check comes first because
		/// trimming needs the source instance.
		/// </summary>
		public static FileSystemTransferStatistics TransferFiles(FileSystem sourceFileSystem, string sourceBaseDirectoryPath,
			FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
		{
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");

			bool includeBaseDirectory = sourceFileSystem.TrimDirectoryPath(ref sourceBaseDirectoryPath);
			return TransferFiles(sourceFileSystem, sourceBaseDirectoryPath, includeBaseDirectory, null, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Transfers only the listed items. There is no base directory, so none is included.
		/// </summary>
		public static FileSystemTransferStatistics TransferFiles(FileSystem sourceFileSystem, System.Collections.IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
		{
			return TransferFiles(sourceFileSystem, null, false, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Arguments are checked before any path work. No separate root is passed, so the base
		/// directory doubles as the root.
		/// </summary>
		public static FileSystemTransferStatistics TransferFiles(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, bool includeBaseDirectory, System.Collections.IEnumerable sourceFilesToTransfer,
			FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
		{
			PrepareParametersForTransferFiles(sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, threads);
			return TransferFilesInternal(sourceFileSystem, null, sourceBaseDirectoryPath, includeBaseDirectory, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, null);
		}

		/// <summary>
		/// At least one of base path and item list must be given. A base path, when given, may be
		/// empty, as may the destination path. Options are required, and a negative thread count is
		/// rejected while zero is allowed.
		/// </summary>
		static void PrepareParametersForTransferFiles(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, System.Collections.IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads)
		{
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");

			if (sourceBaseDirectoryPath == null)
			{
				if (sourceFilesToTransfer == null)
					throw new ArgumentException("No source directory path or files specified to transfer.");
			}
			else
				sourceFileSystem.ValidatePathCanBeEmpty(sourceBaseDirectoryPath, "sourceBaseDirectoryPath");

			if (destinationFileSystem == null)
				throw new ArgumentNullException("destinationFileSystem");

			destinationFileSystem.ValidatePathCanBeEmpty(destinationDirectoryPath, "destinationDirectoryPath");

			if (options == null)
				throw new ArgumentNullException("options");

			if (threads < 0)
				throw new ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
		}

		/// <summary>
		/// The trimming step matches the synchronous overload, so both decide includeBaseDirectory
		/// the same way.
		/// </summary>
		public static Task<FileSystemTransferStatistics> TransferFilesAsync(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");

			bool includeBaseDirectory = sourceFileSystem.TrimDirectoryPath(ref sourceBaseDirectoryPath);
			return TransferFilesAsync(sourceFileSystem, sourceBaseDirectoryPath, includeBaseDirectory, null, destinationFileSystem, destinationDirectoryPath, options, callback, userState);
		}

		public static Task<FileSystemTransferStatistics> TransferFilesAsync(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, bool includeBaseDirectory, System.Collections.IEnumerable sourceFilesToTransfer,
			FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// The check runs on the caller's thread, so bad arguments throw from this call instead
			// of faulting the returned task. The thread count checked is fixed at 0.
			PrepareParametersForTransferFiles(sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0);

			// No FileSystem instance is passed as owner. The object array is positional, so its
			// order must stay in step with what RunAsyncOperation reads.
			return AsyncHelper.RunAsync<FileSystemTransferStatistics>(null,
				callback, userState, new AsyncMethod(RunAsyncOperation),
				0,
				new object[] { sourceFileSystem, sourceBaseDirectoryPath, includeBaseDirectory, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options }
				);
		}

		public static Task<FileSystemTransferStatistics> TransferFilesAsync(FileSystem sourceFileSystem, System.Collections.IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return TransferFilesAsync(sourceFileSystem, null, false, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Instance form of the transfer check. Only this instance is involved, so source and
		/// destination are both this file system.
		/// </summary>
		void PrepareParametersForMove(string sourcePath, System.Collections.IEnumerable itemsToMove, string destinationPath, TransferOptions options, int threads)
		{
			if (sourcePath == null)
			{
				if (itemsToMove == null)
					throw new ArgumentException("No directory path or files specified to move.");
			}
			else
				ValidatePathCanBeEmpty(sourcePath, "sourcePath");

			ValidatePathCanBeEmpty(destinationPath, "destinationPath");

			if (options == null)
				throw new ArgumentNullException("options");

			if (threads < 0)
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}

		/// <summary>
		/// The source path is trimmed before the check, so an empty or trimmed form is what gets
		/// checked. MoveFiles is set on the caller's options object, which stays in move mode
		/// afterwards. Passing this as both systems makes TryRenameDirectory true.
		/// </summary>
		public FileSystemTransferStatistics Move(string sourcePath, System.Collections.IEnumerable itemsToMove, string destinationPath, TransferOptions options, int threads, bool waitForThreads)
		{
			bool includeSourceBasePath = TrimDirectoryPath(ref sourcePath);
			PrepareParametersForMove(sourcePath, itemsToMove, destinationPath, options, threads);
			options.MoveFiles = true;
			return TransferFilesInternal(this, null, sourcePath, includeSourceBasePath, itemsToMove, this, destinationPath, options, threads, waitForThreads, null);
		}

		public FileSystemTransferStatistics Move(System.Collections.IEnumerable itemsToMove, string destinationPath, TransferOptions options, int threads, bool waitForThreads)
		{
			return Move(null, itemsToMove, destinationPath, options, threads, waitForThreads);
		}

		public FileSystemTransferStatistics Move(string sourcePath, string destinationPath, TransferOptions options, int threads, bool waitForThreads)
		{
			return Move(sourcePath, null, destinationPath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Defaults to no search condition and overwriting. With no search condition, an included
		/// base directory can be moved with a single rename, which returns null.
		/// </summary>
		public FileSystemTransferStatistics Move(string sourcePath, string destinationPath, int threads, bool waitForThreads)
		{
			var options = new TransferOptions(null, FileOverwriteMode.Overwrite);
			return Move(sourcePath, null, destinationPath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Runs without worker threads and resolves symlinks as requested. The explicit null search
		/// condition again allows the whole-directory rename.
		/// </summary>
		public FileSystemTransferStatistics Move(string sourcePath, string destinationPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction)
		{
			var options = new TransferOptions(true, recursive, OptionValue.Auto, null, fileExistsAction, symlinksResolveAction);
			return Move(sourcePath, null, destinationPath, options, 0, false);
		}

		/// <summary>
		/// A non-null search condition disables the base-directory rename, so matching items are
		/// moved one at a time.
		/// </summary>
		public FileSystemTransferStatistics Move(string sourcePath, string destinationPath, SearchCondition searchCondition)
		{
			var options = new TransferOptions(searchCondition, FileOverwriteMode.Overwrite);
			return Move(sourcePath, null, destinationPath, options, 0, false);
		}

		public FileSystemTransferStatistics Move(string sourcePath, System.Collections.IEnumerable itemsToMove, string destinationPath, TransferOptions options)
		{
			return Move(sourcePath, itemsToMove, destinationPath, options, 0, false);
		}

		public FileSystemTransferStatistics Move(System.Collections.IEnumerable itemsToMove, string destinationPath, TransferOptions options)
		{
			return Move(null, itemsToMove, destinationPath, options, 0, false);
		}

		public FileSystemTransferStatistics Move(string sourcePath, string destinationPath, TransferOptions options)
		{
			return Move(sourcePath, null, destinationPath, options, 0, false);
		}

		public FileSystemTransferStatistics Move(string sourcePath, string destinationPath)
		{
			return Move(sourcePath, destinationPath, 0, false);
		}

		/// <summary>
		/// Add and remove are synchronized on the instance, so handlers attached from several
		/// threads combine without losing one.
		/// </summary>
		[Description("Occurs after a MoveAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> MoveCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { moveCompletedHandler = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(moveCompletedHandler, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { moveCompletedHandler = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(moveCompletedHandler, value); }
		}

		/// <summary>
		/// The handler is copied to a local first. A handler removed between the null check and the
		/// call therefore cannot cause a null invocation.
		/// </summary>
		protected virtual void OnMoveFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = moveCompletedHandler;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// Like the synchronous Move, the path is trimmed, checked and MoveFiles set before
		/// scheduling. This instance is passed as the AsyncHelper owner, and the array has nine
		/// positional entries.
		/// </summary>
		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, System.Collections.IEnumerable itemsToMove, string destinationPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			bool includeSourceBasePath = TrimDirectoryPath(ref sourcePath);
			PrepareParametersForMove(sourcePath, itemsToMove, destinationPath, options, 0);
			options.MoveFiles = true;

			return AsyncHelper.RunAsync<FileSystemTransferStatistics>((FileSystem)this,
							callback, userState, new AsyncMethod(RunAsyncOperation),
							0,
							new object[] { this, sourcePath, includeSourceBasePath, itemsToMove, this, destinationPath, options, 0, false }
							);
		}

		/// <summary>
		/// With no explicit callback, completion goes through OnMoveFilesCompleted, which raises
		/// MoveCompleted for subscribers.
		/// </summary>
		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, System.Collections.IEnumerable itemsToMove, string destinationPath,
			TransferOptions options, object userState)
		{
			return MoveAsync(sourcePath, itemsToMove, destinationPath, options, OnMoveFilesCompleted, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, System.Collections.IEnumerable itemsToMove, string destinationPath,
			TransferOptions options)
		{
			return MoveAsync(sourcePath, itemsToMove, destinationPath, options, OnMoveFilesCompleted, null);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(System.Collections.IEnumerable itemsToMove, string destinationPath, TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return MoveAsync(null, itemsToMove, destinationPath, options, callback, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(System.Collections.IEnumerable itemsToMove, string destinationPath,
			TransferOptions options, object userState)
		{
			return MoveAsync(itemsToMove, destinationPath, options, OnMoveFilesCompleted, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(System.Collections.IEnumerable itemsToMove, string destinationPath,
			TransferOptions options)
		{
			return MoveAsync(itemsToMove, destinationPath, options, OnMoveFilesCompleted, null);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return MoveAsync(sourcePath, null, destinationPath, options, callback, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, TransferOptions options, object userState)
		{
			return MoveAsync(sourcePath, destinationPath, options, OnMoveFilesCompleted, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationDirectoryPath, TransferOptions options)
		{
			return MoveAsync(sourcePath, destinationDirectoryPath, options, OnMoveFilesCompleted, null);
		}

		/// <summary>
		/// Uses the same defaults as the synchronous two-path Move: no search condition and
		/// overwrite.
		/// </summary>
		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			var options = new TransferOptions(null, FileOverwriteMode.Overwrite);
			return MoveAsync(sourcePath, null, destinationPath, options, callback, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, object userState)
		{
			return MoveAsync(sourcePath, destinationPath, OnMoveFilesCompleted, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationDirectoryPath)
		{
			return MoveAsync(sourcePath, destinationDirectoryPath, OnMoveFilesCompleted, null);
		}

		/// <summary>
		/// Builds options the same way as the synchronous recursive Move overload before scheduling
		/// the move.
		/// </summary>
		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, bool recursive, FileOverwriteMode fileExistsAction,
			SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			var options = new TransferOptions(true, recursive, OptionValue.Auto, null, fileExistsAction, symlinksResolveAction);
			return MoveAsync(sourcePath, null, destinationPath, options, callback, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, bool recursive, FileOverwriteMode fileExistsAction,
			SymlinksResolveAction symlinksResolveAction, object userState)
		{
			return MoveAsync(sourcePath, destinationPath, recursive, fileExistsAction, symlinksResolveAction, OnMoveFilesCompleted, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, bool recursive,
			FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction)
		{
			return MoveAsync(sourcePath, destinationPath, recursive, fileExistsAction, symlinksResolveAction, OnMoveFilesCompleted, null);
		}

		/// <summary>
		/// Because a search condition is given, the base-directory rename is off for this move.
		/// </summary>
		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, SearchCondition searchCondition,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			var options = new TransferOptions(searchCondition, FileOverwriteMode.Overwrite);
			return MoveAsync(sourcePath, null, destinationPath, options, callback, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, SearchCondition searchCondition,
			object userState)
		{
			return MoveAsync(sourcePath, destinationPath, searchCondition, OnMoveFilesCompleted, userState);
		}

		public Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, SearchCondition searchCondition)
		{
			return MoveAsync(sourcePath, destinationPath, searchCondition, OnMoveFilesCompleted, null);
		}

		/// <summary>
		/// Synchronized like MoveCompleted. It is raised only through OnDeleteDirectoryCompleted,
		/// which the callback-less overloads use.
		/// </summary>
		[Description("Occurs when an asynchronous DeleteDirectoryAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteDirectoryCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { deleteDirectoryCompletedHandler = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(deleteDirectoryCompletedHandler, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { deleteDirectoryCompletedHandler = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(deleteDirectoryCompletedHandler, value); }
		}

		protected virtual void OnDeleteDirectoryCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = deleteDirectoryCompletedHandler;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// An empty path is accepted. The task is created by the general DeleteAsync overload, not
		/// by AsyncHelper directly.
		/// </summary>
		public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			ValidatePathCanBeEmpty(directoryPath, "directoryPath");
			// This runs as a deletion that also removes empty directories, with the base
			// directory included, recursing only when requested.
			return DeleteAsync(directoryPath, true, null, false, recursive, true, null, callback, userState);
		}

		public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath, bool recursive, object userState)
		{
			return DeleteDirectoryAsync(directoryPath, recursive, OnDeleteDirectoryCompleted, userState);
		}

		public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath, bool recursive)
		{
			return DeleteDirectoryAsync(directoryPath, recursive, OnDeleteDirectoryCompleted, null);
		}

		/// <summary>
		/// This overload uses the stricter ValidatePath and passes the single path in a one-element
		/// array to RunAsyncOperation, with a different integer than the transfer overloads.
		/// </summary>
		public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			ValidatePath(path, "path");
			return AsyncHelper.RunAsync<FileSystemTransferStatistics>((FileSystem)this,
							callback, userState, new AsyncMethod(RunAsyncOperation),
							10,
							new object[] { path }
							);
		}

		public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string path, object userState)
		{
			return DeleteDirectoryAsync(path, OnDeleteDirectoryCompleted, userState);
		}

		public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string path)
		{
			return DeleteDirectoryAsync(path, OnDeleteDirectoryCompleted, null);
		}

		[Description("Occurs when an asynchronous DeleteAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { deleteCompletedHandler = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(deleteCompletedHandler, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { deleteCompletedHandler = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(deleteCompletedHandler, value); }
		}

		/// <summary>
		/// Copies the handler to a local before invoking, for the same reason as
		/// OnMoveFilesCompleted.
		/// </summary>
		protected virtual void OnDeleteCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = deleteCompletedHandler;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// Deletes only the listed items. There is no base directory, so the base-directory flag is
		/// false.
		/// </summary>
		public Task<FileSystemTransferStatistics> DeleteAsync(System.Collections.IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory,
			SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return DeleteAsync(null, false, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
		}

		public Task<FileSystemTransferStatistics> DeleteAsync(System.Collections.IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory,
			SearchCondition searchCondition, object userState)
		{
			return DeleteAsync(filesToDelete, recursive, deleteEmptyDirectory, searchCondition, OnDeleteCompleted, userState);
		}

		public Task<FileSystemTransferStatistics> DeleteAsync(System.Collections.IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory,
			SearchCondition searchCondition)
		{
			return DeleteAsync(filesToDelete, recursive, deleteEmptyDirectory, searchCondition, OnDeleteCompleted, null);
		}

		/// <summary>
		/// The base path is trimmed in place. The result of TrimDirectoryPath decides whether the
		/// base directory itself is deleted, as with the transfer overloads.
		/// </summary>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory,
			SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			bool includeBaseDirectory = TrimDirectoryPath(ref baseDirectoryPath);
			return DeleteAsync(baseDirectoryPath, includeBaseDirectory, null, false, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
		}

		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory,
			SearchCondition searchCondition, object userState)
		{
			return DeleteAsync(baseDirectoryPath, recursive, deleteEmptyDirectory, searchCondition, OnDeleteCompleted, userState);
		}
	}
}
