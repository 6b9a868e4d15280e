using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Threading;
using ComponentPro.IO;
using ComponentPro.Diagnostics;

namespace ComponentPro.IO
{
    /// <summary>
    /// Provides a common interface that better exploits unique properties of local,
    /// disk based file systems and of remote servers.
    /// </summary>
    /// <remarks><see cref="ComponentPro.IO.FileSystem"/> serves as an abstract base class for a group of
    /// components, the so called file system components, that expose a single, 
    /// consistent programming model to accessing, searching, and manipulating 
    /// files and directories of many different file systems: local disk, Windows
    /// shares, FTP servers, FTPS servers (FTP with SSL/TLS), SFTP servers (SSH file
    /// transfer) and WebDAV servers (HTTP with security, locking and asynchronous 
    /// multi-file transfers).
    /// </remarks>
    public abstract partial class FileSystem : Component, IFileSystem
    {
        #region FileSystemTransferStatistics

#if TRANSFER_INTENTS // left out of the build: a second transfer engine written against transfer-intent classes no part holds; TransferFiles runs through TransferFilesInternal
        /// <overloads>
        /// Copies, moves, renames files by appending a string, uploads and downloads multiple files preserving relative paths.
        /// </overloads>
        /// <summary>
        /// Copies, moves, renames files by appending a string, uploads and
        /// downloads multiple files preserving relative paths.
        /// </summary>        
        /// <remarks>Call this method to perform multi-file operation in blocking mode.</remarks>
        internal virtual FileSystemTransferStatistics TransferFilesSync
            (string sourceDirectory, bool recursive, IEnumerable sourceFileList,
            bool retainParentFolder, MultiFileOperationOptions options,
            int maxErrorCount, bool migrate, AsyncOperation asyncOp)
        {
            // The source intent is always created. A destination intent is created only when
            // retainParentFolder is true, and without it the per-directory skip prompt in
            // TransferFilesImpl never fires.
            return TransferFilesImpl(TransferOperationType.TransferFiles,
                this, sourceDirectory, recursive, sourceFileList, options, maxErrorCount, migrate,
                new SourceTransferIntent(null, true, asyncOp, this, null),
                (retainParentFolder ? new DestinationTransferIntent(null, true, asyncOp, this, null, false) : null), null,
                CancelReason.None, asyncOp);
        }
#endif

        /// <summary>
        /// The base implementation maps a path to itself. Derived file systems can override this to
        /// rewrite paths for mapped transfers.
        /// </summary>
        internal virtual string TransformForMappedTransfers(FileSystemOperation intent, ProgressFileItem item, string filePath, AsyncOperation asyncOp)
        {
            return filePath;
        }

        /// <summary>
        /// Executes command wrapped by <see cref="FileSystemProgressEventArgs"/> and
        /// provides robust error handling.
        /// </summary>
        /// <param name="intent">An opaque structure maintaining information about the current transfer operation.</param>
        /// <returns>True if the file system object has been copied/moved/renamed, false if the item was skipped.</returns>
        internal static bool ExecCommand(FileSystemOperation intent)
        {
            FileSystemProgressEventArgs progressInfo;
            FileSystemProgressEventArgs progressInfo2;

            // Each pass through this loop is one attempt at the item. A pass ends either by
            // returning true on success or by breaking to the skip path.
            while (true)
            {
                if (intent.ProgressItem != null)
                {
                    progressInfo = new FileSystemProgressEventArgs(intent.AsyncOperation, intent.StartState, intent.ProgressItem);
                    // If either side's file system was disposed while an error was being handled,
                    // raising the event could fail, so the item ends here without the skipped
                    // notification.
                    if (progressInfo.SourceFileSystem != null && progressInfo.SourceFileSystem.IsDisposed || progressInfo.DestinationFileSystem != null && progressInfo.DestinationFileSystem.IsDisposed)
                    {
                         //Component was disposed while in master catch block, so it is possible to get an SyncInvoke error.
                         //Just return to prevent the exception.
                         return false;
                    }
                    FileSystemProgressEventArgs.RaiseEvent(progressInfo);
                    // A handler may set Skip to drop this item before anything runs. It may also
                    // change either path, and those changes are pushed into the intent before
                    // execution.
                    if (progressInfo.Skip)
                        break;
                    if (progressInfo.SourcePathChanged)
                        intent.SetSourcePath(progressInfo.SourcePath);
                    if (progressInfo.DestinationPathChanged)
                        intent.SetDestinationPath(progressInfo.DestinationPath);
                }
                try
                {
                    // A false result means the operation chose to skip the item; otherwise the
                    // completed state is reported.
                    if (!intent.Execute())
                        break;
                    if (intent.ProgressItem != null)
                    {
                        progressInfo2 = new FileSystemProgressEventArgs(intent.AsyncOperation, intent.CompletedState, intent.ProgressItem);
                        FileSystemProgressEventArgs.RaiseEvent(progressInfo2);
                    }
                }
                catch (Exception ex)
                {
                    var srcFileInfo = intent.ProgressItem != null ? intent.ProgressItem.SourceFileInfo : null;
                    var destFileInfo = intent.ProgressItem != null ? intent.ProgressItem.DestinationFileInfo : null;
                    // The retry, skip and rename prompt is offered only when the source or
                    // destination item's file system has a nonzero transferConfirmHandlerCount. Otherwise the error is
                    // recorded on the progress item and the original exception is rethrown
                    // unchanged.
                    if (srcFileInfo == null || srcFileInfo.FileSystem.transferConfirmHandlerCount == 0)
                    {
                        if (destFileInfo == null || destFileInfo.FileSystem.transferConfirmHandlerCount == 0)
                        {
                            if (intent.ProgressItem != null)
                            {
                                intent.ProgressItem.Error = ex;
                                intent.ProgressItem.State = intent.FailedState;
                            }
                            throw;
                        }
                    }
                    // The source path is read after any earlier rename or path change, so the
                    // prompt shows the path that actually failed.
                    string srcPath = intent.GetErrorMessage();
                    // The default action is Cancel. Retry, Skip and Cancel are always allowed, and
                    // intent.NextActions can add more, such as Rename. When no item info
                    // exists, a clone built by the intent stands in for each side so handlers get
                    // a non-null object.
                    TransferConfirmEventArgs e = new TransferConfirmEventArgs(intent.AsyncOperation, srcPath,
                        intent.ProgressItem, srcFileInfo != null ? srcFileInfo.FileSystem : null, srcFileInfo ?? intent.CreateItemInfo(true),
                        destFileInfo != null ? destFileInfo.FileSystem : null, destFileInfo ?? intent.CreateItemInfo(false), TransferConfirmNextActions.Cancel, TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel | intent.NextActions, ex, intent.ConfirmReason);
                    TransferConfirmEventArgs.RaiseTransferConfirmAndUpdateStats(e);
                    // Retry and Rename both loop back to the top. That raises the progress event
                    // again and re-executes the command, so a handler that always answers Retry
                    // keeps this loop running.
                    if (e.NextAction == TransferConfirmNextActions.Retry)
                        continue;
                    if (e.NextAction == TransferConfirmNextActions.Rename)
                    {
                        intent.RenameItem(e.NewName);
                        continue;
                    }
                    else if (e.NextAction == TransferConfirmNextActions.Cancel)
                    {
                        intent.ProgressItem.Error = ex;
                        FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(intent.AsyncOperation, intent.FailedState, intent.ProgressItem));
                        // The wrapped exception carries the batch statistics, so the caller still
                        // sees counts for the items processed before the cancel.
                        throw new FileSystemException(srcPath, ex, intent.ExceptionStatus, true);
                    }
                    // Skip, or any other action not handled above, leaves the loop and falls
                    // through to the ItemSkipped notification below.
                    break;
                }
                return true;
            }
            // This is reached only through a break: a skip from the progress event, a Skipped
            // phase from the command, or a Skip answer after an error.
            FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(intent.AsyncOperation, TransferState.ItemSkipped, intent.ProgressItem));
            return false;
        }

        #endregion

        #region GetDirectorySize

        /// <overloads>
        /// Calculates total size, in bytes, of all files in the directory.
        /// </overloads>
        /// <summary>
        /// Calculates total size, in bytes, of all files in the directory.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This method calculates size of all files in the directory and optionally of
        /// all files in all sub-directories. In addition to detecting which files to calculate
        /// the size of, <paramref name="searchConditions"/> parameter can also specify
        /// file masks, hidden or system files. 
        /// </para>
        /// <para>
        /// For example, to calculate the size of all text or all read-only files, create 
        /// an instance of this class and add <see cref="SearchCondition.FileName"/>,
        /// <see cref="SearchCondition.ReadOnly"/>, 
        /// <see cref="SearchCondition.NotReadOnly"/>, 
        /// <see cref="SearchCondition.System"/>
        /// <see cref="SearchCondition.NotSystem"/>
        /// and/or <see cref="SearchCondition.Hidden"/>
        /// properties or call the constructor that takes a list of search attributes as
        /// a graphical control parameter. Set the properties to
        /// the appropriate values.
        /// </para>
        /// </remarks>
        /// <example>
        /// To calculate the size of the directory, set up the <see cref="SearchCondition"/>
        /// object:
        /// <code>
        /// static public long CalculateDirectorySize(string directory)
        /// {
        ///	    // Limit search criteria to read-only, not a hidden, not a
        ///	    // system or an archived file only.
        ///	    List&lt;SearchCondition&gt; list = new List&lt;SearchCondition&gt;();
        ///	    list.Add(new SearchCondition(SearchConditionFileAttributes.ReadOnly));
        ///	    list.Add(new SearchCondition(SearchConditionFileAttributes.NotHidden));
        ///	    list.Add(new SearchCondition(SearchConditionFileAttributes.NotSystem));
        ///	    list.Add(new SearchCondition(SearchConditionFileAttributes.Archive));
        ///	    SearchCondition searchCond = new SearchCondition(list.ToArray());
        /// 
        ///	    // Perform search and return total size od the files.
        ///	    return m_diskFileSystem.GetDirectorySize(directory, true, searchCond);
        ///	}
        /// </code>
        /// Visual Basic client code:
        /// <code lang="VB.NET">
        /// Static Public Function CalculateDirectorySize(ByVal directory As String) As Long
        ///     ' Limit search criteria to read-only, not a hidden, not a
        ///     ' system, an archived file only.
        ///     Dim list As List(Of SearchCondition) = New List(Of SearchCondition)()
        ///     list.Add(New SearchCondition(SearchConditionFileAttributes.ReadOnly))
        ///     list.Add(New SearchCondition(SearchConditionFileAttributes.NotHidden))
        ///     list.Add(New SearchCondition(SearchConditionFileAttributes.NotSystem))
        ///     list.Add(New SearchCondition(SearchConditionFileAttributes.Archive))
        ///     Dim searchCond As SearchCondition = New SearchCondition(list.ToArray())
        ///
        ///     ' Perform search and return total size od the files.
        ///     Return m_diskFileSystem.GetDirectorySize(directory, True, searchCond)
        /// End Function
        /// </code>
        /// </example>
        public long GetDirectorySize(string directoryPath)
        {
            return GetDirectorySize(directoryPath, true, null);
        }

        /// <summary>
        /// Calculates total size, in bytes, of all the files in the directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory, which size to calculate.</param>
        /// <param name="recursive">Calculate size of all files in all subdirectories.</param>
        /// <param name="searchConditions">Search attributes filter.</param>
        /// <returns>Size, in bytes, of all files in the directory.</returns>
        public virtual long GetDirectorySize(string directoryPath, bool recursive, SearchCondition searchConditions)
        {
            // An empty path is accepted here; other validation is left to ValidatePathCanBeEmpty.
            ValidatePathCanBeEmpty(directoryPath, "directoryPath");
            return GetDirectorySizeImpl(directoryPath, recursive, searchConditions, null);
        }

        /// <summary>
        /// Calculates total size, in bytes, of all the files in the directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory, which size to calculate.</param>
        /// <param name="recursive">Calculate size of all files in all subdirectories.</param>
        /// <returns>Size, in bytes, of all files in the directory.</returns>
        public virtual long GetDirectorySize(string directoryPath, bool recursive)
        {
            return GetDirectorySize(directoryPath, recursive, null);
        }

        internal virtual long GetDirectorySizeImpl(string sourceDirectory, bool recursive, SearchCondition searchConditions, AsyncOperation asyncOp)
        {
            FileSystemPath.ExtractMasks(ref sourceDirectory, DirectorySeparators, ref searchConditions, true);
            FileSystemTransferStatistics stats = new FileSystemTransferStatistics();
            stats.GlobalTransferInfo = new Transferrer.Context(this);
            stats.GlobalTransferInfo.SourcePath = sourceDirectory;
            // The ended event is raised in finally, so it pairs with the started event even when a
            // listing throws.
            this.RaiseMultiFileOperationStartedEvent(TransferOperationType.GetDirectorySize, stats, asyncOp);
            try
            {
                return GetDirectorySizeIntern(sourceDirectory, sourceDirectory, recursive, searchConditions, asyncOp);
            }
            finally
            {
                this.RaiseMultiFileOperationEndedEvent(TransferOperationType.GetDirectorySize, stats, asyncOp);
            }
        }

        // A helper method that recursively calculates size of the directory.
        private long GetDirectorySizeIntern(string sourceDir, string baseDir, bool recursive, SearchCondition searchConditions, AsyncOperation asyncOp)
        {
            FileInfoCollection items;
            ListDirFlags fl = ListDirFlags.Files | (recursive ? ListDirFlags.AlwaysIncludeDirs : 0);

            items = ListDirectorySync(sourceDir, baseDir, searchConditions, fl, asyncOp);

            // A directory with no matching files sizes to 0. Directories count only for recursion,
            // never for their own length.
            long dirSize = 0;
            for (int i = 0; i < items.Count; i++)
            {
                FileInfoBase item = items[i];
                RaiseInvalidNameEvent(item);
                string path = CombinePath(sourceDir, item.Name);
                if (item.IsFile)
                    dirSize += item.Length;
                else if (recursive && item.IsDirectory)
                {
                    // baseDir stays the top directory at every depth, so conditions are evaluated
                    // relative to the start of the walk.
                    dirSize += GetDirectorySizeIntern(path, baseDir, true, searchConditions, asyncOp);
                }
            }
            return dirSize;
        }

        /// <summary>
        /// Occurs when an asynchronous GetDirectorySizeAsync operation completes. 
        /// </summary>
        [
        Description("Occurs when an asynchronous GetDirectorySizeAsync operation completes.")
        ]
        public event ExtendedAsyncCompletedEventHandler<long> GetDirectorySizeCompleted
        {
            // Synchronized accessors lock the instance, so concurrent subscribe and unsubscribe
            // calls do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getDirectorySizeCompletedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getDirectorySizeCompletedHandler -= value; }
        }

        /// <summary>
        /// Raises the <see cref="GetDirectorySizeCompleted"/> event.
        /// </summary>
        protected virtual void OnGetDirectorySizeCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var del = getDirectorySizeCompletedHandler;
            if (null != del)
                del(sender, e);
        }

        /// <overloads>
        /// Starts the asynchronous operation that calculates the size of the directory.
        /// </overloads>
        /// <summary>
        /// Starts the asynchronous operation that calculates the size of the directory.
        /// </summary>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            ValidatePathCanBeEmpty(directoryPath, "directoryPath");
            object[] parameters = { directoryPath, recursive, searchConditions };
            // The parameter order must match what BeginAsyncHandler unpacks for this operation
            // code.
            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 20, parameters);
        }

        /// <summary>
        /// Starts the asynchronous operation that calculates the size of the directory.
        /// </summary>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions,
            object userState)
        {
            return GetDirectorySizeAsync(directoryPath, recursive, searchConditions, OnGetDirectorySizeCompleted, userState);
        }

        /// <summary>
        /// Starts the asynchronous operation that calculates the size of the directory.
        /// </summary>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions)
        {
            return GetDirectorySizeAsync(directoryPath, recursive, searchConditions, OnGetDirectorySizeCompleted, null);
        }

        /// <summary>
        /// Starts the asynchronous operation that calculates the size of the directory.
        /// </summary>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return GetDirectorySizeAsync(directoryPath, recursive, null, callback, userState);
        }

        /// <summary>
        /// Starts the asynchronous operation that calculates the size of the directory.
        /// </summary>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, object userState)
        {
            return GetDirectorySizeAsync(directoryPath, recursive, OnGetDirectorySizeCompleted, userState);
        }

        /// <summary>
        /// Starts the asynchronous operation that calculates the size of the directory.
        /// </summary>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive)
        {
            return GetDirectorySizeAsync(directoryPath, recursive, OnGetDirectorySizeCompleted, null);
        }

        /// <summary>
        /// Starts the asynchronous operation that calculates the size of the directory.
        /// </summary>
        public Task<long> GetDirectorySizeAsync(string directoryPath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return GetDirectorySizeAsync(directoryPath, true, null, callback, userState);
        }

        /// <summary>
        /// Starts the asynchronous operation that calculates the size of the directory.
        /// </summary>
        public Task<long> GetDirectorySizeAsync(string directoryPath, object userState)
        {
            return GetDirectorySizeAsync(directoryPath, OnGetDirectorySizeCompleted, userState);
        }

        /// <summary>
        /// Starts the asynchronous operation that calculates the size of the directory.
        /// </summary>
        public Task<long> GetDirectorySizeAsync(string directoryPath)
        {
            return GetDirectorySizeAsync(directoryPath, OnGetDirectorySizeCompleted, null);
        }

        #endregion

        #region Path helpers

        /// <summary>
        /// Checks whether path ends with a directory separator. Optionally removes a directory 
        /// separator at the end of a path unless the path points to a root, i.e. '/' or '\'.
        /// </summary>
        /// <param name="path">Path string to trim if ends with a directory separator.</param>
        /// <returns></returns>
        internal bool TrimDirectoryPath(ref string path)
        {
            // A path of one character, or a root such as "/", is never trimmed. "/a/" becomes "/a"
            // and the method returns true, while "/" returns false.
            if (path != null && path.Length > 1 && FileSystemPath.IsDirectorySeparator(path[path.Length - 1], DirectorySeparators) && !IsRootPath(path))
            {
                path = path.Substring(0, path.Length - 1); // remove trailing directory separator.
                return true;
            }
            return false;
        }

        #endregion Path helpers

#if TRANSFER_INTENTS // left out of the build: used only by TransferFilesImpl
        internal static void ValidateAndNormalizeSourcePath(FileSystem fs, ref string path, ref IEnumerable sourceFileList, AsyncOperation asyncOp)
        {
            // An empty path means the current directory. A relative path that is not rooted is
            // combined with the current directory and normalized only when the file system
            // requires it.
            if (path.Length == 0)
                path = fs.GetCurrentDirectory();
            else if (FileSystemPath.IsRelativePath(path, fs.DirectorySeparators))
            {
                if (!fs.IsPathRooted(path))
                    path = fs.CombinePath(fs.GetCurrentDirectorySync(asyncOp), path);
                if ((fs.FileSystemFeatures & FileSystemFeatures.RequirePathNormalization) != 0)
                    path = fs.NormalizePath(path, true, OptionValue.No, OptionValue.Auto);
            }
            string newPath, lastFilePath;
            // If a trailing file name or mask is split off, it becomes the one-entry source list
            // and the path keeps only the directory. For example, "dir/file.txt" would give path
            // "dir" and list { "file.txt" }.
            FileSystemPath.MaskedPathSplit(path, fs.DirectorySeparators, out newPath, out lastFilePath);
            if (!String.IsNullOrEmpty(lastFilePath))
            {
                sourceFileList = new string[] { lastFilePath };
                path = newPath;
            }
        }
#endif

#if TRANSFER_INTENTS // left out of the build: a second transfer engine written against transfer-intent classes no part holds; TransferFiles runs through TransferFilesInternal
        /// <summary>
        /// A common helper method that either copies, moves or renames a file or directory. 
        /// Provides support for preserving and reconstructing exact directory structures for 
        /// copied and moved items as well as support for multi-file and wildcard operations.
        /// </summary>
        /// <param name="operationType">One ot the TransferOperationType constants.</param>
        /// <param name="sourceFileSystem">Either this FileSystem object or a file system hosting the source files.</param>
        /// <param name="sourcePath">Path to the source directory; if empty the current directory is implied.</param>
        /// <param name="recursive">True to perform a recursive operation starting with the source directory, false to operate only
        /// on the current directory.</param>
        /// <param name="sourceFileList">A list of files to transfer overriding the sourcePath parameter and the searchCondition
        /// specified with options. Can be a combination of strings, which specify paths to individual files or directories, and
        /// <see cref="FileInfoBase"/> objects, only the latter of which contain full information about the remote file or directory
        /// being transferred.</param>
        /// <param name="options">Options of multi-file transfer operation. All the necessary file transfer options can be passed
        /// using this parameter.</param>
        /// <param name="maxErrorCount">The maximum number of non-catastrophic errors raised by the this method allowed before the 
        /// operation is aborted.</param>
        /// <param name="migrate">True to migrate the entire set of files and directories from source the directory to the destination
        /// directory within the confines of the source and destination file system, false to merely copy or move second level files and
        /// directories between the directories.</param>
        /// <param name="sourceIntent">A structure containing information on how the TransferFiles method should call the OnConfirm event
        /// at the source file system.</param>
        /// <param name="destIntent">A structure containing information on how the TransferFiles method should call the OnConfirm event
        /// at the destination file system.</param>
        /// <param name="cancellationIntent">A structure used when the operation is a part of a cancellation request.</param>
        /// <param name="cancelReason">Denotes whether this operation is a part of a cancellation request. Pass
        /// <see cref="CancelReason.None"/> if this is not a cancellation request.</param>
        /// <param name="asyncOp">For internal use. Pass null.</param>
        /// <returns><see cref="FileSystemTransferStatistics"/>.</returns>
        internal static FileSystemTransferStatistics TransferFilesImpl
            (TransferOperationType operationType, FileSystem sourceFileSystem, string sourcePath, bool recursive, IEnumerable sourceFileList,
            MultiFileOperationOptions options, int maxErrorCount, bool migrate,
            TransferIntent sourceIntent, TransferIntent destIntent, TransferIntent cancellationIntent,
            CancelReason cancelReason, AsyncOperation asyncOp)
        {
            if (sourcePath != null)
            {
                // A mask at the end of the source path is moved into the search condition on
                // options. That means the options object passed in is changed.
                FileSystemPath.ExtractMasks(ref sourcePath, sourceFileSystem.DirectorySeparators, ref options.m_searchCondition, options.SearchConditionCombinedWithMasksInSourcePath);
                if ((sourceFileSystem.FileSystemFeatures & FileSystemFeatures.RequirePathNormalization) != 0)
                  sourcePath = sourceFileSystem.NormalizePath(sourcePath, true, OptionValue.No, OptionValue.Auto);
                // The source path is resolved against the current directory, and a trailing name
                // is split off, only for recursive transfers with no explicit file list.
                if (recursive && sourceFileList == null)
                    ValidateAndNormalizeSourcePath(sourceFileSystem, ref sourcePath, ref sourceFileList, asyncOp);
            }

            // The connection is made before the session is built, using any connection and
            // authentication parameters carried in options.
            sourceFileSystem.EnsureFileSystem(null, options.SrcConnectionParameters, options.SrcAuthenticationParameters);

            Transferrer.Session transfer = new Transferrer.Session(sourceFileSystem);
            transfer.m_stats = new FileSystemTransferStatistics();
            transfer.m_stats.CancelReason = cancelReason;
            transfer.m_stats.Options = options;
            transfer.m_stats.TransferCache = transfer;
            transfer.m_options = options;
            transfer.m_asyncOp = asyncOp;
            transfer.m_sourceFileSystem = sourceFileSystem;
            transfer.SourcePath = sourcePath;
            transfer.m_sourceFileListBase = sourcePath;

            sourceFileSystem.RaiseMultiFileOperationStartedEvent(operationType, transfer.m_stats, asyncOp);

            bool first = false;
            try
            {
                // When restart information already covers this request, the prepared statistics
                // are returned without transferring anything. The finally block still raises the
                // ended and completed notifications.
                if (transfer.m_stats.ProcessRestartInfo(sourceFileSystem, null, sourcePath, sourceFileList, null, options.RetainFileList, asyncOp))
                    return transfer.m_stats;

                sourceFileSystem.ValidateBatchFileInfo(operationType, transfer.m_stats, asyncOp);                

                {
                    TransferFilesIntern_SingleThread ss = new TransferFilesIntern_SingleThread();
                    ss.m_multiFileProgressIndex = -1;
                    ss.m_asyncOp = asyncOp;
                    ss.m_transferFileSystem = transfer;
                    ss.m_sourceIntent = sourceIntent;
                    ss.m_destIntent = destIntent;
                    ss.m_cancellationIntent = cancellationIntent;
                    ss.m_sourceFileSystem = sourceFileSystem;
                    // Source and destination are the same file system object here, because this
                    // path copies, moves or renames within one file system.
                    ss.m_destFileSystem = sourceFileSystem;
                    ProgressFileItem item;
                    while ((item = transfer.m_stats.GetNextSecondLevelFileItem()) != null)
                    {
                        sourceFileSystem.RaiseInvalidNameEvent(item);
                        // Directories with children get a progress event in the destination state
                        // before they are processed, so a handler can skip a whole subtree. Items
                        // already marked skipped do not get this event.
                        if (destIntent != null && item.ChildrenCount > 0 && item.State != TransferState.ItemSkipped)
                        {
                            FileSystemProgressEventArgs progressInfo = new FileSystemProgressEventArgs(asyncOp, destIntent.State, item);
                            FileSystemProgressEventArgs.RaiseEvent(progressInfo);
                            if (progressInfo.Skip)
                                continue;
                        }
                        ss.TransferItem2L(item);
                    }
                    return transfer.m_stats;
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded on the statistics before it is rethrown, so the ended
                // and completed notifications in finally can see what failed.
                transfer.m_stats.LastException = ex;
                throw;
            }
            finally
            {
                // first is never set to true in this method, so the ended event, the end time,
                // restart preservation and the completion progress always run. That includes the
                // early restart return and the exception path.
                if (!first)
                {
                    sourceFileSystem.RaiseMultiFileOperationEndedEvent(operationType, transfer.m_stats, asyncOp);
                    // Set the end time.
                    transfer.m_stats.Ended = DateTime.Now;
                    transfer.m_stats.PreserveForRestart(transfer.m_options.RetainFileList);
                    FileSystemProgressEventArgs info = new FileSystemProgressEventArgs(asyncOp, TransferState.MultiFileOperationCompleted, transfer.m_stats);
                    sourceFileSystem.OnProgress(info);
                }
            }
        }
#endif

        #region Search

        /// <overloads>
        /// Searches the directore structure for specified files or directories.
        /// </overloads>
        /// <summary>
        /// Searches the directore structure for specified files or directories.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The main real life usefulness of this method certainly lies in the
        /// second overloaded method, in which, per the callback method, the
        /// caller application has control over the search. By examining the
        /// metadata passed to the callback method, the caller is able,
        /// among other things, to set certain conditions, such as file upload
        /// date, size or availability, to cancel the command or to increase
        /// the number of items returned by this method.
        /// </para>
        /// </remarks>
        /// <param name="directoryPath">The directory in which to search for files or directories.</param>
        /// <param name="recursive">True to perform a recursive search in the subdirectories, false otherwise.</param>
        /// <param name="searchFor">File system item types to search for. See <see cref="SearchConditionFileTypes"/>
        /// enumeration.</param>
        /// <returns><see cref="FileInfoCollection"/> object that contains all matching files and directories.
        /// </returns>
        public FileInfoCollection Search(string directoryPath, bool recursive, SearchConditionFileTypes searchFor)
        {
            return Search(directoryPath, recursive, searchFor, null, null);
        }

        /// <summary>
        /// Searches the directore structure for specified files or directories.
        /// </summary>
        /// <param name="directoryPath">The directory in which to search for files or directories.</param>
        /// <param name="recursive">True to perform a recursive search in the subdirectories, false otherwise.</param>
        /// <param name="searchFor">File system item types to search for. See <see cref="SearchConditionFileTypes"/>
        /// enumeration.</param>
        /// <param name="fileFound">The method is called when an item matching searchCondition is found. This
        /// method is called on the main thread. This method allows the caller to cancel the search or
        /// reject current item and continue the search.</param>
        /// <returns><see cref="FileInfoCollection"/> object that contains all matching files and directories.</returns>
        public FileInfoCollection Search(string directoryPath, bool recursive, SearchConditionFileTypes searchFor,
            FileFoundDelegate fileFound)
        {
            return Search(directoryPath, recursive, searchFor, null, fileFound);
        }

        /// <summary>
        /// Searches the directore structure for specified files or directories.
        /// </summary>
        /// <param name="directoryPath">The directory in which to search for files or directories.</param>
        /// <param name="recursive">True to perform a recursive search in the subdirectories, false otherwise.</param>
        /// <param name="searchFor">File system item types to search for. See <see cref="SearchConditionFileTypes"/>
        /// enumeration.</param>
        /// <param name="searchCondition"><see cref="SearchCondition"/> object that specifies search criteria in
        /// detail. This parameter can be null in which case all matching items are returned.</param>
        /// <returns><see cref="FileInfoCollection"/> object that contains all matching files and directories.
        /// </returns>
        public FileInfoCollection Search(string directoryPath, bool recursive, SearchConditionFileTypes searchFor,
            SearchCondition searchCondition)
        {
            ValidatePathCanBeEmpty(directoryPath, "directoryPath");
            return SearchImpl(directoryPath, recursive, searchFor, searchCondition, null, null);
        }

        /// <summary>
        /// Searches the directore structure for specified files or directories.
        /// </summary>
        /// <param name="directoryPath">The directory in which to search for files or directories.</param>
        /// <param name="recursive">True to perform a recursive search in the subdirectories, false otherwise.</param>
        /// <param name="searchFor">File system item types to search for. See <see cref="SearchConditionFileTypes"/>
        /// enumeration.</param>
        /// <param name="searchCondition"><see cref="SearchCondition"/> object that specifies search criteria in
        /// detail. This parameter can be null in which case all matching items are returned.</param>
        /// <param name="fileFound">The method is called when an item matching searchCondition is found. This
        /// method is called on the main thread. This method allows the caller to cancel the search or
        /// reject current item and continue the search.</param>
        /// <returns><see cref="FileInfoCollection"/> object that contains all matching files and directories.</returns>
        public FileInfoCollection Search(string directoryPath, bool recursive, SearchConditionFileTypes searchFor,
            SearchCondition searchCondition, FileFoundDelegate fileFound)
        {
            ValidatePathCanBeEmpty(directoryPath, "directoryPath");
            return SearchImpl(directoryPath, recursive, searchFor, searchCondition, fileFound, null);
        }

        internal virtual FileInfoCollection SearchImpl(string sourceDirectory, bool recursive, SearchConditionFileTypes searchFor,
            SearchCondition searchCondition, FileFoundDelegate fileFound, AsyncOperation asyncOp)
        {
            SearchCondition origSearchCondition = searchCondition;
            FileSystemPath.ExtractMasks(ref sourceDirectory, DirectorySeparators, ref searchCondition, true);
            // Normalization may create a condition from a mask in the path. When the caller passed
            // none but asked for directories, the Directory flag is added so the new condition
            // does not filter directories out.
            if (origSearchCondition == null && (searchFor & SearchConditionFileTypes.Directory) != 0 && searchCondition != null)
                searchCondition.FileTypes |= SearchConditionFileTypes.Directory;
            // A search for directories only needs a condition that admits directories. Otherwise
            // nothing could ever match.
            if (searchFor == SearchConditionFileTypes.Directory && searchCondition != null && (searchCondition.FileTypes & SearchConditionFileTypes.Directory) == 0)
                searchCondition.FileTypes |= SearchConditionFileTypes.Directory;

            FileSystemTransferStatistics stats = new FileSystemTransferStatistics();
            stats.GlobalTransferInfo = new Transferrer.Context(this);
            stats.GlobalTransferInfo.SourcePath = sourceDirectory;
            // The started and ended events bracket the whole search. The ended event is raised in
            // finally, so it fires even when listing throws.
            this.RaiseMultiFileOperationStartedEvent(TransferOperationType.Search, stats, asyncOp);

            FileInfoCollection items = CreateItemCollection(); // FileInfoCollection

            try
            {
                SearchImplInterim(items, sourceDirectory, sourceDirectory, recursive, searchFor, searchCondition, fileFound,
                    asyncOp);
            }
            finally
            {
                this.RaiseMultiFileOperationEndedEvent(TransferOperationType.Search, stats, asyncOp);
            }
            // A cancelled search still returns what was collected before the cancel.
            return items;
        }

        // A helper method that recursively lists directory contents.
        private bool SearchImplInterim(FileInfoCollection items, string sourceDir, string baseDir, bool recursive, SearchConditionFileTypes searchFor,
            SearchCondition searchCondition, FileFoundDelegate fileFound, AsyncOperation asyncOp)
        {
            FileInfoCollection fileItems;
            // Extended listing is requested only for recursive searches, so subdirectories come
            // back along with files.
            ListDirFlags fl = ListDirFlags.Files | (recursive ? ListDirFlags.AlwaysIncludeDirs : 0);

            fileItems = ListDirectorySync(sourceDir, baseDir, searchCondition, fl, asyncOp);

            for (int i = 0; i < fileItems.Count; i++)
            {
                FileInfoBase item = fileItems[i];
                RaiseInvalidNameEvent(item);
                string path = CombinePath(sourceDir, item.Name);
                if (item.IsFile)
                {
                    // Files are added without a call to searchCondition.Matches here, so file
                    // filtering relies on what ListDirectorySync returns for that condition.
                    if ((searchFor & SearchConditionFileTypes.FileOrSymlink) != 0)
                    {
                        bool add = true;
                        if (fileFound != null)
                        {
                            // Without an async operation the callback runs on the current thread.
                            // With one, it is marshalled to the operation's synchronization
                            // context and this thread waits for it.
                            if (asyncOp == null)
                            {
                                SearchAction action = fileFound(item);
                                switch (action)
                                {
                                    case SearchAction.DontAdd:
                                        add = false;
                                        break;
                                    case SearchAction.Cancel:
                                        return false;
                                }
                            }
                            else
                            {
                                bool canceled = false;
                                // A return inside the lambda only leaves the lambda. The canceled
                                // flag carries the Cancel answer back so the search itself can
                                // stop.
                                asyncOp.SynchronizationContext.Send(sstate =>
                                        {
                                            switch (fileFound(item))
                                            {
                                                case SearchAction.DontAdd:
                                                    add = false;
                                                    break;
                                                case SearchAction.Cancel:
                                                    canceled = true;
                                                    return;
                                            }
                                        }, asyncOp.UserSuppliedState);
                                if (canceled)
                                    return false;
                            }
                        }
                        if (add)
                            items.Add(item);
                    }
                }
                else if (item.IsDirectory)
                {
                    if ((searchFor & SearchConditionFileTypes.Directory) != 0)
                    {
                        // Directories are checked against the condition with the base directory,
                        // because the listing may return directories that the condition would
                        // reject.
                        if (searchCondition == null || searchCondition.Matches(item, baseDir, MatchOptions.Default) == MatchResult.Yes)
                        {
                            bool add = true;
                            if (fileFound != null)
                            {
                                if (asyncOp == null)
                                {
                                    switch (fileFound(item))
                                    {
                                        case SearchAction.DontAdd:
                                            add = false;
                                            break;
                                        case SearchAction.Cancel:
                                            return false;
                                    }
                                }
                                else
                                {
                                    bool canceled = false;
                                    asyncOp.SynchronizationContext.Send(sstate =>
                                        {
                                            switch (fileFound(item))
                                            {
                                                case SearchAction.DontAdd:
                                                    add = false;
                                                    return;
                                                case SearchAction.Cancel:
                                                    canceled = true;
                                                    return;
                                            }
                                        }, asyncOp.UserSuppliedState);
                                    if (canceled)
                                        return false;
                                }
                            }
                            if (add)
                                items.Add(item);
                        }
                    }
                    // The search descends into a directory in any of these cases: there is no
                    // condition, the condition is about directories only, the condition does not
                    // include directories, or it does not apply to directories. Otherwise it
                    // descends only when the directory itself matches. A rejected or unapproved
                    // directory is still descended into.
                    if (recursive && (searchCondition == null || searchCondition.FileTypes == SearchConditionFileTypes.Directory
                        || (searchCondition.FileTypes & SearchConditionFileTypes.Directory) == 0
                        || (searchCondition.Flags & SearchConditionFlags.Directory) == 0
                        || item.Matches(searchCondition)))
                    {
                        // A false result from any depth means the callback cancelled. It is passed
                        // straight up, so items collected so far stay in the list and the rest of
                        // the tree is not visited.
                        if (!SearchImplInterim(items, path, baseDir, true, searchFor, searchCondition, fileFound, asyncOp))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Occurs after a QuickSynchronizeAsync call completes.
        /// </summary>
        [Description("Occurs after a QuickSynchronizeAsync call completes.")]
        public event AsyncCompletedEventHandler QuickSynchronizeCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { quickSynchronizeCompletedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { quickSynchronizeCompletedHandler -= value; }
        }

        /// <summary>
        /// Raises the <see cref="QuickSynchronizeCompleted"/> event.
        /// </summary>
        protected virtual void OnQuickSynchronizeCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The local copy keeps the null check and the call on the same delegate instance.
            var del = quickSynchronizeCompletedHandler;
            if (null != del)
                del(sender, e);
        }

        /// <summary>
        /// Starts an asynchronous quick sync operation.
        /// </summary>
        /// <param name="sourceDirectory">Full path of the directory to synchronize contents of with the <paramref name="localDirectory"/>. The
        /// <paramref name="sourceDirectory"/> represents a remote file system.</param>
        /// <param name="localDirectory">Directory to synchronize with the <paramref name="sourceDirectory"/>.</param>
        /// <param name="sourceIsMaster">True if the <paramref name="sourceDirectory"/> is master of the pair, false if <paramref name="localDirectory"/>
        /// is master of the pair.</param>
        /// <param name="options">Specifies how the synchronization must be done.</param>
        /// <param name="callback">Will be called upon completion of synchronization.</param>
        /// <param name="userToken">User-defined context data.</param>
        /// <returns><see cref="Task"/> structure.</returns>        
        /// <overloads>
        /// Starts an asynchronous quick sync operation.
        /// </overloads>
        public Task QuickSynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster,
            QuickSyncOptions options, AsyncCompletedEventHandler callback, object userToken)
        {
            // The local directory is validated as a local path, because a new DiskFileSystem
            // serves as the destination.
            FileSystemPath.ValidateLocalPath(localDirectory, "localDirectory");

            return QuickSynchronizeAsync(new DiskFileSystem(), sourceDirectory, localDirectory,
                sourceIsMaster, options,
                callback, userToken);
        }

        /// <summary>
        /// Starts an asynchronous quick sync operation.
        /// </summary>
        /// <param name="sourceDirectory">Full path of the directory to synchronize contents of with the <paramref name="localDirectory"/>. The
        /// <paramref name="sourceDirectory"/> represents a remote file system.</param>
        /// <param name="localDirectory">Directory to synchronize with the <paramref name="sourceDirectory"/>.</param>
        /// <param name="sourceIsMaster">True if the <paramref name="sourceDirectory"/> is master of the pair, false if <paramref name="localDirectory"/>
        /// is master of the pair.</param>
        /// <param name="options">Specifies how the synchronization must be done.</param>
        /// <param name="userToken">User-defined context data.</param>
        /// <returns><see cref="Task"/> structure.</returns>        
        /// <overloads>
        /// Starts an asynchronous quick sync operation.
        /// </overloads>
        public Task QuickSynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster,
            QuickSyncOptions options, object userToken)
        {
            return QuickSynchronizeAsync(sourceDirectory, localDirectory, sourceIsMaster, options, OnQuickSynchronizeCompleted, userToken);
        }

        /// <summary>
        /// Starts an asynchronous quick sync operation.
        /// </summary>
        /// <param name="sourceDirectory">Full path of the directory to synchronize contents of with the <paramref name="localDirectory"/>. The
        /// <paramref name="sourceDirectory"/> represents a remote file system.</param>
        /// <param name="localDirectory">Directory to synchronize with the <paramref name="sourceDirectory"/>.</param>
        /// <param name="sourceIsMaster">True if the <paramref name="sourceDirectory"/> is master of the pair, false if <paramref name="localDirectory"/>
        /// is master of the pair.</param>
        /// <param name="options">Specifies how the synchronization must be done.</param>
        /// <returns><see cref="Task"/> structure.</returns>        
        /// <overloads>
        /// Starts an asynchronous quick sync operation.
        /// </overloads>
        public Task QuickSynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster,
            QuickSyncOptions options)
        {
            return QuickSynchronizeAsync(sourceDirectory, localDirectory, sourceIsMaster, options, OnQuickSynchronizeCompleted, null);
        }

        /// <summary>
        /// Starts an asynchronous quick sync operation.
        /// </summary>
        /// <param name="source">Instance of the <see cref="FileSystem"/> class that represents the source directory.</param>
        /// <param name="destination">Instance of the <see cref="FileSystem"/> class that represents the destination directory.</param>
        /// <param name="sourceDirectory">Full path of the directory to synchronize contents of with the <paramref name="destDirectory"/> in the
        /// <paramref name="destination"/> file system.</param>
        /// <param name="destDirectory">Directory to synchronize with the <paramref name="sourceDirectory"/> in the <paramref name="source"/>
        /// file sytem.</param>
        /// <param name="sourceIsMaster">True if the <paramref name="sourceDirectory"/> is master of the pair, false if <paramref name="destDirectory"/>
        /// is master of the pair.</param>
        /// <param name="options">Specifies how the synchronization must be done.</param>
        /// <param name="callback">Will be called upon completion of synchronization.</param>
        /// <param name="userToken">User-defined context data.</param>
        /// <returns><see cref="Task"/> structure.</returns>        
        /// <remarks>
        /// <para>
        /// QuickSync is a special kind of synchronization method. It is designed to synchronize two directory structures
        /// in a source and destination locations.
        /// </para> 
        /// <para>
        /// QuickSync is different from regular synchronization methods. First of all, QuickSync is designed to synchronize
        /// groups of files. Each group of files is identified by the type extension and QuickSync processes only
        /// groups of files associated with the same type extension. This behavior is driven by the 
        /// <see cref="QuickSyncOptions.ExcludedTypes"/> and <see cref="QuickSyncOptions.IncludedTypes"/> properties
        /// of the <paramref name="options"/> paramater.
        /// </para>
        /// <para>
        /// Second, QuickSync process generally compares files in pairs, an easy to recognize pair of a given file is a file
        /// at the same relative path in the corresponding source or destination directory. Such pair is said to be matching
        /// if it has a number of similarities in characteristics. Such algorightm is designed for faster performance. Sometime, however,
        /// it may be a little more short-sighted. For example, we have the source directory with the following structure:
        /// <para>
        /// SourceDir\ChildDir1\File.txt
        /// </para>
        /// <para>and corresponding destination directory with the structure:</para>
        /// <para>
        /// DestDir\ChildDir2\File.txt
        /// </para>
        /// QuickSync considers those two directory structures as unsynchronized and overrides the destination with the files
        /// from the source.
        /// </para>
        /// <para>
        /// The best practices recommend that you carefully test this method first, before use in production. Furthermore,
        /// setting the <see cref="QuickSyncOptions.Backup"/> property will reduce the possibility of data loss in case
        /// you loose a combat with algorithm. 
        /// </para>
        /// </remarks> 
        public static Task QuickSynchronizeAsync(FileSystem source, FileSystem destination, string sourceDirectory, string destDirectory,
            bool sourceIsMaster,
            QuickSyncOptions options, AsyncCompletedEventHandler callback, object userToken)
        {
            // The static overload has no owning component, so null is passed in place of one.
            return QuickSynchronizeAsyncImpl(null, source, destination, sourceDirectory, destDirectory, sourceIsMaster, 
                options, callback, userToken);
        }

        private static Task QuickSynchronizeAsyncImpl(IAsyncOperationOwner fileSystem, FileSystem source, FileSystem destination, string sourceDirectory, string destDirectory,
            bool sourceIsMaster,
            QuickSyncOptions options, AsyncCompletedEventHandler callback, object userToken)
        {
            // All arguments are checked before the async operation starts, so bad input throws on
            // the calling thread rather than showing up in the completion callback.
            if (source == null)
                throw new ArgumentNullException("source");
            if (destination == null)
                throw new ArgumentNullException("destination");
            source.ValidatePathCanBeEmpty(sourceDirectory, "sourceDirectory");
            destination.ValidatePathCanBeEmpty(destDirectory, "destDirectory");
            if (options == null)
                throw new ArgumentNullException("options");

            object[] par = { source, destination, sourceDirectory, destDirectory, sourceIsMaster, options };
            // The parameter order must match what BeginAsyncHandler unpacks for this operation
            // code. A null fileSystem is passed through from the static overload.
            return AsyncHelper.RunAsync(fileSystem, callback, userToken, new AsyncMethod(Execute_s_LocalMemberCall), 18, par);
        }

        /// <summary>
        /// Starts an asynchronous quick sync operation.
        /// </summary>
        /// <param name="destination">Instance of the <see cref="FileSystem"/> class that represents the destination directory.</param>
        /// <param name="sourceDirectory">Full path of the directory to synchronize contents of with the <paramref name="destDirectory"/> in the
        /// <paramref name="destination"/> file system. The <paramref name="sourceDirectory"/> represents a location in this file system instance.</param>
        /// <param name="destDirectory">Directory to synchronize with the <paramref name="sourceDirectory"/> in this file sytem instance.</param>
        /// <param name="sourceIsMaster">True if the <paramref name="sourceDirectory"/> is master of the pair, false if <paramref name="destDirectory"/>
        /// is master of the pair.</param>
        /// <param name="options">Specifies how the synchronization must be done.</param>
        /// <param name="callback">Will be called upon completion of synchronization.</param>
        /// <param name="userToken">User-defined context data.</param>
        /// <returns><see cref="Task"/> structure.</returns>        
        /// <overloads>
        /// Starts an asynchronous quick sync operation.
        /// </overloads>
        public Task QuickSynchronizeAsync(FileSystem destination, string sourceDirectory, string destDirectory,
            bool sourceIsMaster,
            QuickSyncOptions options, AsyncCompletedEventHandler callback, object userToken)
        {
            return QuickSynchronizeAsyncImpl(this, this, destination, sourceDirectory, destDirectory, sourceIsMaster,
                options, callback, userToken);
        }

        /// <summary>
        /// Starts an asynchronous quick sync operation.
        /// </summary>
        /// <param name="destination">Instance of the <see cref="FileSystem"/> class that represents the destination directory.</param>
        /// <param name="sourceDirectory">Full path of the directory to synchronize contents of with the <paramref name="destDirectory"/> in the
        /// <paramref name="destination"/> file system. The <paramref name="sourceDirectory"/> represents a location in this file system instance.</param>
        /// <param name="destDirectory">Directory to synchronize with the <paramref name="sourceDirectory"/> in this file sytem instance.</param>
        /// <param name="sourceIsMaster">True if the <paramref name="sourceDirectory"/> is master of the pair, false if <paramref name="destDirectory"/>
        /// is master of the pair.</param>
        /// <param name="options">Specifies how the synchronization must be done.</param>
        /// <param name="userToken">User-defined context data.</param>
        /// <returns><see cref="Task"/> structure.</returns>        
        /// <overloads>
        /// Starts an asynchronous quick sync operation.
        /// </overloads>
        public Task QuickSynchronizeAsync(FileSystem destination, string sourceDirectory, string destDirectory,
            bool sourceIsMaster,
            QuickSyncOptions options, object userToken)
        {
            return QuickSynchronizeAsyncImpl(this, this, destination, sourceDirectory, destDirectory, sourceIsMaster,
                options, OnQuickSynchronizeCompleted, userToken);
        }

        /// <summary>
        /// Starts an asynchronous quick sync operation.
        /// </summary>
        /// <param name="destination">Instance of the <see cref="FileSystem"/> class that represents the destination directory.</param>
        /// <param name="sourceDirectory">Full path of the directory to synchronize contents of with the <paramref name="destDirectory"/> in the
        /// <paramref name="destination"/> file system. The <paramref name="sourceDirectory"/> represents a location in this file system instance.</param>
        /// <param name="destDirectory">Directory to synchronize with the <paramref name="sourceDirectory"/> in this file sytem instance.</param>
        /// <param name="sourceIsMaster">True if the <paramref name="sourceDirectory"/> is master of the pair, false if <paramref name="destDirectory"/>
        /// is master of the pair.</param>
        /// <param name="options">Specifies how the synchronization must be done.</param>
        /// <returns><see cref="Task"/> structure.</returns>        
        /// <overloads>
        /// Starts an asynchronous quick sync operation.
        /// </overloads>
        public Task QuickSynchronizeAsync(FileSystem destination, string sourceDirectory, string destDirectory,
            bool sourceIsMaster,
            QuickSyncOptions options)
        {
            return QuickSynchronizeAsyncImpl(this, this, destination, sourceDirectory, destDirectory, sourceIsMaster,
                options, OnQuickSynchronizeCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous SearchAsync operation completes. 
        /// </summary>
        [
        Description("Occurs when an asynchronous SearchAsync operation completes.")
        ]
        public event ExtendedAsyncCompletedEventHandler<FileInfoCollection> SearchCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { searchCompletedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { searchCompletedHandler -= value; }
        }

        /// <summary>
        /// Raises the <see cref="SearchCompleted"/> event.
        /// </summary>
        protected virtual void OnSearchCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileInfoCollection> e)
        {
            // The local copy keeps the null check and the call on the same delegate instance.
            var del = searchCompletedHandler;
            if (null != del)
                del(sender, e);
        }

        /// <overloads>
        /// Starts the asynchronous file search operation.
        /// </overloads>
        /// <summary>
        /// Starts the asynchronous file search operation.
        /// </summary>
        public Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes,
            FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
            ValidatePathCanBeEmpty(directoryPath, "directoryPath");
            return SearchAsync(directoryPath, recursive, itemTypes, null, fileFound, callback, userState);
        }

        /// <summary>
        /// Starts the asynchronous file search operation.
        /// </summary>
        public Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes,
            FileFoundDelegate fileFound, object userState)
        {
            return SearchAsync(directoryPath, recursive, itemTypes, fileFound, OnSearchCompleted, userState);
        }

        /// <summary>
        /// Starts the asynchronous file search operation.
        /// </summary>
        public Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes,
            FileFoundDelegate fileFound)
        {
            return SearchAsync(directoryPath, recursive, itemTypes, fileFound, OnSearchCompleted, null);
        }

        /// <summary>
        /// Starts the asynchronous file search operation.
        /// </summary>
        public Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes,
            SearchCondition searchCondition, FileFoundDelegate fileFound,
            ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
            ValidatePathCanBeEmpty(directoryPath, "directoryPath");
            object[] parameters = { directoryPath, recursive, itemTypes, searchCondition, fileFound };
            // The parameter order must match what BeginAsyncHandler unpacks for this operation
            // code.
            return AsyncHelper.RunAsync<FileInfoCollection>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 19, parameters);
        }

        /// <summary>
        /// Starts the asynchronous file search operation.
        /// </summary>
        public Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes,
            SearchCondition searchCondition, FileFoundDelegate fileFound,
            object userState)
        {
            return SearchAsync(directoryPath, recursive, itemTypes, searchCondition, fileFound, OnSearchCompleted, userState);
        }

        /// <summary>
        /// Starts the asynchronous file search operation.
        /// </summary>
        public Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes,
            SearchCondition searchCondition, FileFoundDelegate fileFound)
        {
            return SearchAsync(directoryPath, recursive, itemTypes, searchCondition, fileFound, OnSearchCompleted, null);
        }

        #endregion Search

        #region Helpers

        internal static bool ConnectAndAuthenticate(IRemoteFileSystem fileSystem, object[] srcConnParams, object[] srcAuthParams)
        {
            // Nothing is done for a null or already authenticated file system, and in that case
            // the result is false. True means this call connected and authenticated.
            if (fileSystem != null && !fileSystem.IsAuthenticated)
            {
                // Non-empty parameter arrays passed in take precedence over the file system's
                // stored parameters.
                if (srcConnParams != null && srcConnParams.Length > 0)
                    fileSystem.Connect(srcConnParams);
                else
                    fileSystem.Connect(fileSystem.GetConnectionParameters());

                try
                {
                    if (srcAuthParams != null && srcAuthParams.Length > 0)
                        fileSystem.Authenticate(srcAuthParams);
                    else
                        fileSystem.Authenticate(fileSystem.GetAuthenticationParameters());
                    return true;
                }
                catch
                {
                    // A failed authentication disconnects before rethrowing, so the file system is
                    // not left connected but unauthenticated.
                    fileSystem.Disconnect();
                    throw;
                }
            }
            return false;
        }

        internal virtual bool IsSubPathOf(string subDir, string parentDir)
        {
            return FileSystemPath.IsSubPath(subDir, parentDir, DirectorySeparators, false);
        }

        internal string SubPathFromParent(string subDir, string parentDir)
        {
            // One extra character is skipped when the parent has no trailing separator. With
            // parent "/a/b" and sub "/a/b/c.txt", parentLen is 4+1=5, which gives "c.txt". With
            // parent "/a/b/", parentLen is 5, which also gives "c.txt". subDir must start with
            // parentDir.
            int parentLen = parentDir.Length;
            if (!FileSystemPath.IsDirectorySeparator(parentDir[parentDir.Length - 1], DirectorySeparators))
                parentLen++;
            return subDir.Substring(parentLen);
        }

        #endregion Helpers        

        #region TransferDirectory

#if TRANSFER_INTENTS // left out of the build: a second transfer engine written against transfer-intent classes no part holds; TransferFiles runs through TransferFilesInternal
        internal static FileSystemTransferStatistics TransferDirectory(FileSystem fileSystem, string sourcePath,
            bool recursive, IEnumerable sourceFileList, FileSystem destinationFileSystem, string destinationPath,
            TransferOptions options, int maxErrorCount, bool migrate, AsyncOperation asyncOp)
        {
            // The null second argument selects the overload that takes a string there.
            return TransferDirectory(fileSystem, (string)null, sourcePath, recursive, sourceFileList,
                destinationFileSystem, destinationPath, options, maxErrorCount, migrate,
                asyncOp);
        }
#endif

        #endregion
    }
}
