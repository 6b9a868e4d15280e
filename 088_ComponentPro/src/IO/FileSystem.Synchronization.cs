using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CP = ComponentPro;

namespace ComponentPro.IO
{
    public abstract partial class FileSystem : Component, IAsyncSender
    {
        private static int defaultInterval = 400;

        private static void DoSyncHelper(FileSystem source, FileSystem dest, string sourceBase, string destBase, 
            string sourcePath, string destPath, SyncOptions options, AsyncOperation operation)
        {
            System.Collections.Generic.Dictionary<string, AbstractFileInfo> destFiles = new System.Collections.Generic.Dictionary<string, AbstractFileInfo>();
            System.Collections.Generic.Dictionary<string, AbstractFileInfo> sourceFiles = new System.Collections.Generic.Dictionary<string, AbstractFileInfo>();
            // When c_NUB or c_OUB is set, this side is listed after c_CWB with a null path, and
            // items are then passed on by bare name instead of by their file info.
            bool sourceFullPath = source.c_NUB || source.c_OUB;
            bool destFullPath = dest.c_NUB || dest.c_OUB;

            // Get the destination files
            FileInfoCollection fileInfos;
            if (destFullPath)
            {
                dest.c_CWB(destPath, operation);
                // Listed with a null path because c_CWB was just called with destPath; names in
                // the result are used as relative to that call.
                fileInfos = dest.c_RVB(null, options.SearchCondition, false, operation);
            }
            else
            {
                fileInfos = dest.c_RVB(destPath, options.SearchCondition, false, operation);
            }

            // Keys are item names, so a second item with the same name makes Add throw
            // ArgumentException. Destination symlinks are left out, so they are never compared or
            // deleted, and a source item with the same name counts as missing.
            for (int i = 0; i < fileInfos.Count; i++)
            {
                AbstractFileInfo destFile = fileInfos[i];
                if (!destFile.IsSymlink)
                {
                    destFiles.Add(destFile.Name, destFile);
                }
            }

            // Get the source files
            if (sourceFullPath)
            {
                source.c_CWB(sourcePath, operation);
                fileInfos = source.c_RVB(null, options.SearchCondition, false, operation);
            }
            else
            {
                fileInfos = source.c_RVB(sourcePath, options.SearchCondition, false, operation);
            }

            // Check each source file and directory. Take actions if conditions are satisfied.
            for (int i = 0; i < fileInfos.Count; i++)
            {
                AbstractFileInfo sourceFile = fileInfos[i];

                // Checked once per source item, so a fatal error on either side ends the pass at
                // the next item instead of running to the end of the listing.
                if (dest.IsFatalErrorEncountered() || source.IsFatalErrorEncountered())
                {
                    throw new FileSystemOperationCancelledException("The operation was cancelled.", sourceFile);
                }

                // Every source name is recorded, including ones that are skipped below. The
                // deletion pass relies on this to keep destination items that still have a source
                // match.
                sourceFiles.Add(sourceFile.Name, sourceFile);
                string destItemPath = dest.CombinePath(destPath, sourceFile.Name);
                AbstractFileInfo destFile;
                destFiles.TryGetValue(sourceFile.Name, out destFile);
                if (destFile == null)
                {
                    if (options.AllowCreation)
                    {
                        if (sourceFile.IsFile)
                        {
                            // In bare-name mode no file info is passed, only the name. The
                            // destination likewise gets the bare name in place of the combined
                            // path.
                            AbstractFileInfo srcFileInfo = (sourceFullPath ? null : sourceFile);
                            string srcFileName = (sourceFullPath ? sourceFile.Name : null);
                            string localDir = (destFullPath ? sourceFile.Name : destItemPath);
                            source.DownloadFile(srcFileInfo, srcFileName, 0, dest, null, localDir, 0L, -1, operation);
                        }
                        else if (sourceFile.IsDirectory && options.Recursive != RecursionMode.None)
                        {
                            // A directory missing on the destination is copied whole through
                            // TransferFile, overwriting any files already there and skipping
                            // symlinks. It is not walked item by item here.
                            TransferOptions trnOptions = new TransferOptions(false, options.Recursive, true, options.SearchCondition, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
                            TransferFile(source, sourceFile.FullName, null, dest, destItemPath, trnOptions, 0, false, operation);
                        }
                    }
                }
                else 
                {
                    if (sourceFile.IsFile) 
                    {
                        // Without AllowResuming, a file present on both sides is never touched,
                        // even if it differs.
                        if (!options.AllowResuming)
                        {
                            continue;
                        }

                        // A null Comparer fails only here, once a file exists on both sides and
                        // resuming is allowed. A sync that only creates or deletes never reaches
                        // this check.
                        FileComparer comparer = options.Comparer;
                        if (comparer == null)
                        {
                            throw new FileSystemException("Comparer in SyncOptions is null.", FileSystemExceptionStatus.InvalidOperation);
                        }

                        ProgressFileItem info = FileSystemTransferStatistics.CreateProgressFileItem(operation,
                            source, sourceFile, null, null, 0L, dest, destFile, null, null, 0L, -1);
                        // The comparer takes an array of candidates. Only one is passed, so only
                        // the first result is read.
                        FileComparisonResult result = comparer.Compare(sourceFile, new AbstractFileInfo[] { destFile })[0];
                        // Only NotEqual and Resumable lead to a transfer. Any other result leaves
                        // the destination file as it is.
                        if (result != FileComparisonResult.NotEqual && result != FileComparisonResult.Resumable)
                        {
                            continue;
                        }

                        AbstractFileInfo srcFileInfo = (sourceFullPath ? null : sourceFile);
                        string srcFileName = (sourceFullPath ? sourceFile.Name : null);
                        string localDir = (destFullPath ? sourceFile.Name : destItemPath);

                        // NotEqual: both offsets are 0, so the whole file is sent again.
                        if (result == FileComparisonResult.NotEqual)
                        {
                            info = FileSystemTransferStatistics.CreateProgressFileItem(operation,
                                source, srcFileInfo, srcFileName, null, 0L, dest, null, localDir, null, 0L, -1);
                            ModifyItemState(info, operation);
                            continue;
                        }

                        // Resumable: both offsets start at the destination's current length. For
                        // example, a 10000-byte source with 4096 bytes already on the destination
                        // is sent from byte 4096 on.
                        if (result == FileComparisonResult.Resumable)
                        {
                            info = FileSystemTransferStatistics.CreateProgressFileItem(operation,
                                source, srcFileInfo, srcFileName, null, destFile.Length, dest, null, localDir, null, destFile.Length, -1);
                            ModifyItemState(info, operation);
                            continue;
                        }
                    }
                    else if (sourceFile.IsDirectory && options.Recursive != RecursionMode.None)
                    {
                        // The parent's paths are passed as the base arguments. The child's closing
                        // c_CWB then returns to this level's directory, not the top-level base.
                        // The rest of this loop still passes bare names, so that matters.
                        DoSyncHelper(source, dest, sourcePath, destPath, sourceFile.FullName, destItemPath, options, operation);
                    }// end if(sourceFile.IsDirectory...
                }// end else (from if (destFile == null)...
            }

            // Deal with files which exist in the destination but not in the source.
            foreach (AbstractFileInfo destFile in destFiles.Values)
            {
                // The same fatal-error check is repeated per item during deletion.
                if (dest.IsFatalErrorEncountered() || source.IsFatalErrorEncountered())
                {
                    throw new FileSystemOperationCancelledException("The operation was cancelled.", destFile);
                }

                // If this item is not contained in sourceFiles, and passes the search condition
                if (sourceFiles.ContainsKey(destFile.Name) || !destFile.Matches(options.SearchCondition) || !options.AllowDeletion)
                {
                    continue;
                }

                if (destFile.IsFile)
                {
                    ProgressFileItem info = FileSystemTransferStatistics.CreateProgressFileItem(operation,
                        dest, destFile, null, null, 0, null, null, null, null, 0L, -1);
                    // Files go through ExecuteAction with a progress item, so deletions are
                    // reported like transfers.
                    DeleteFileAction delItem = new DeleteFileAction(destFile.FullName, true, 
                        operation, dest, info);
                    ExecuteAction(delItem);
                }
                else
                {
                    // Delete the directory recursively, just in case it isn't empty.
                    if (destFullPath)
                    {
                        // In bare-name mode the directory is given by name alone; otherwise by its
                        // combined path. The last call made here on dest was c_CWB with destPath,
                        // or a child's closing c_CWB with the same path.
                        dest.c_DVB(destFile.Name, false, options.Recursive, true, null, SymlinksResolveAction.Skip, 0, false, operation);
                    }
                    else
                    {
                        dest.c_DVB(dest.CombinePath(destPath, destFile.Name), false, options.Recursive, true, null, SymlinksResolveAction.Skip, 0, false, operation);
                    }
                }
            }// end iteration of the files in the destination

            // Restore current directories to the original directories
            if (dest.c_OUB || dest.c_NUB)
            {
                // On the top-level call these bases come from DoSync. On a recursive call they are
                // the parent's paths, as passed at the recursion above.
                dest.c_CWB(destBase, operation);
            }
            if (source.c_OUB || source.c_NUB)
            {
                source.c_CWB(sourceBase, operation);
            }
        }

        /// <summary>
        /// Recursively synchronizes the local directory from/to the source directory.
        /// </summary>
        /// <param name="sourceDirectory">The source directory to be synchronized from/to. The source directory can be an absolute path 
        /// or a relative path. When relative, it is relative to the current working directory.</param>
        /// <param name="localDirectory">The local directory to be synchronized from/to. The local directory can be an absolute path 
        /// or a relative path. When relative, it is relative to the current working directory.</param>
        /// <param name="sourceIsMaster">If true, the <tt>source</tt> is the master directory (synchronizes from source to local);
        /// if false, the <tt>localDirectory</tt> is the master directory (synchronizes from local to source)</param>
        /// <param name="options">The sync options, which specify what resume condition to use, whether file creation and file 
        /// deletion are allowed, as well as some other options.</param>
        public void Synchronize(string sourceDirectory, string localDirectory, bool sourceIsMaster, SyncOptions options)
        {
            // The local path is checked before a DiskFileSystem is built for it, so an invalid
            // path throws before anything else is created.
            FileSystemPath.ValidateLocalPath(localDirectory, "localDirectory");
            Synchronize(this, new DiskFileSystem(), sourceDirectory, localDirectory, sourceIsMaster, options);
        }

        /// <summary>
        /// Recursively synchronizes the destination directory from/to the source directory.
        /// </summary>
        /// <param name="destination">The destination file system.</param>
        /// <param name="sourceDirectory">The source directory to be synchronized from/to. The source directory can be an absolute path 
        /// or a relative path. When relative, it is relative to the current working directory of the source file system.</param>
        /// <param name="destDirectory">The destination directory to be synchronized from/to. The destination directory can be an absolute path 
        /// or a relative path. When relative, it is relative to the current working directory of the source file system.</param>
        /// <param name="sourceIsMaster">If true, the <tt>source</tt> is the master directory (synchronizes from source to local);
        /// if false, the <tt>destDirectory</tt> is the master directory (synchronizes from local to source)</param>
        /// <param name="options">The sync options, which specify what resume condition to use, whether file creation and file 
        /// deletion are allowed, as well as some other options.</param>
        public void Synchronize(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster, SyncOptions options)
        {
            Synchronize(this, destination, sourceDirectory, destDirectory, sourceIsMaster, options);
        }

        /// <summary>
        /// Recursively synchronizes the destination directory from/to the source directory.
        /// </summary>
        /// <param name="source">The source file system.</param>
        /// <param name="destination">The destination file system.</param>
        /// <param name="sourceDirectory">The source directory to be synchronized from/to. The source directory can be an absolute path 
        /// or a relative path. When relative, it is relative to the current working directory of the source file system.</param>
        /// <param name="destDirectory">The destination directory to be synchronized from/to. The destination directory can be an absolute path 
        /// or a relative path. When relative, it is relative to the current working directory of the source file system.</param>
        /// <param name="sourceIsMaster">If true, the <tt>source</tt> is the master directory (synchronizes from source to local);
        /// if false, the <tt>destination</tt> is the master directory (synchronizes from local to source)</param>
        /// <param name="options">The sync options, which specify what resume condition to use, whether file creation and file 
        /// deletion are allowed, as well as some other options.</param>
        public static void Synchronize(FileSystem source, FileSystem destination,
            string sourceDirectory, string destDirectory, bool sourceIsMaster, SyncOptions options)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            source.ValidateDirectoryPath(sourceDirectory, "sourceDirectory");
            destination.ValidateDirectoryPath(destDirectory, "destDirectory");
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            // The operation passed down is source's c_ABA, or destination's when that is null. The
            // comparer, listings and transfers all receive this one value.
            DoSync(source, destination, sourceDirectory, destDirectory, sourceIsMaster, options, source.c_ABA ?? destination.c_ABA);
        }

        private static void DoSync(FileSystem source, FileSystem dest,
            string sourceDirectory, string destDirectory, bool sourceIsMaster, SyncOptions options, AsyncOperation operation)
        {
            // The comparer is handed the operation before any comparison runs.
            if (options.Comparer != null)
            {
                options.Comparer.AsyncOperation = operation;
            }

            // The base is read up front only for c_OUB/c_NUB file systems, because those need it
            // to restore at the end. Others read it only when an empty or relative path has to be
            // resolved.
            string sourceBase = null;
            if (source.c_OUB || source.c_NUB)
            {
                sourceBase = source.c_SUB(operation);
            }

            // An empty or whitespace-only path means the base itself. A relative path is combined
            // with the base. An absolute path is used as given and may leave the base null.
            if (sourceDirectory.Trim().Length == 0)
            {
                if (sourceBase == null)
                {
                    sourceBase = source.c_SUB(operation);
                }
                sourceDirectory = sourceBase;
            }
            else if (!source.IsPathRooted(sourceDirectory))
            {
                if (sourceBase == null)
                {
                    sourceBase = source.c_SUB(operation);
                }
                sourceDirectory = source.CombinePath(sourceBase, sourceDirectory);
            }

            string destBase = null;
            if (dest.c_OUB || dest.c_NUB)
            {
                destBase = dest.c_SUB(operation);
            }

            if (destDirectory.Trim().Length == 0)
            {
                if (destBase == null)
                {
                    destBase = dest.c_SUB(operation);
                }
                destDirectory = destBase;
            }
            else if (!dest.IsPathRooted(destDirectory))
            {
                if (destBase == null)
                {
                    destBase = dest.c_SUB(operation);
                }
                destDirectory = dest.CombinePath(destBase, destDirectory);
            }

            // It is important to enable save/restore after base directories are obtained.
            source.OnOperationStarted(OperationKind.Synchronize, null);
            dest.OnOperationStarted(OperationKind.Synchronize, null);
            try
            {
                // When the destination is master, the helper gets both file systems, bases and
                // paths swapped. The destination's items are then created on, resent to, or
                // deleted from the source.
                if (sourceIsMaster)
                {
                    DoSyncHelper(source, dest, sourceBase, destBase, sourceDirectory, destDirectory, options, operation);
                }
                else
                {
                    // Reverse the operation because the dest files are in charge
                    DoSyncHelper(dest, source, destBase, sourceBase, destDirectory, sourceDirectory, options, operation);
                }
            }
            finally
            {
                // Configure back the original status configuration
                if (source.c_OUB || source.c_NUB)
                {
                    // Restore failures are swallowed. This keeps them from hiding an exception
                    // from the sync itself and lets both OnOperationCompleted calls still run.
                    try
                    {
                        source.c_CWB(sourceBase, operation);
                    }
                    catch
                    {
                    }
                }
                if (dest.c_OUB || dest.c_NUB)
                {
                    try
                    {
                        dest.c_CWB(destBase, operation);
                    }
                    catch
                    {
                    }
                }
                // Runs on every exit path, so each OnOperationStarted above is always paired with
                // a completion, including on error or cancellation.
                source.OnOperationCompleted(OperationKind.Synchronize, null);
                dest.OnOperationCompleted(OperationKind.Synchronize, null);
            }
        }

        #region Events

        /// <summary>
        /// Occurs when the SynchronizeAsync operation completes or is cancelled.
        /// </summary>
        public event AsyncCompletedEventHandler SynchronizeCompleted
        {
            // The Synchronized attribute makes add and remove lock on the instance, so concurrent
            // subscriptions do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                am += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                am -= value;
            }
        }

        /// <summary>
        /// Raises the SynchronizeCompleted event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Specifies the operation token and exception or cancellation of the operation that completed, if any.</param>
        protected virtual void OnSynchronizeCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Copied to a local first, so a handler removed on another thread between the null
            // check and the call cannot cause a null invocation.
            AsyncCompletedEventHandler handler = am;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion

        #region Asynchronous methods

        /// <summary>
        /// Begins an asynchronous operation to recursively synchronizes the 
        /// remote source directory from/to the local directory.
        /// In the callback, user can call EndInvoke() to end the call. If the execution thrown an exception,
        /// the exception will be rethrown when the thread calls EndInvoke().
        /// If the execution is cancelled, FileSystem.IsOperationCancelled() will return true and EndInvoke() will return null.
        /// You can also use FileSystem.SynchronizeCompleted event rather than callback, the semantics is similar.
        /// </summary>
        /// <param name="sourceDirectory">The source directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="localDirectory">The local directory, which can be an absolute path or a relative path.
        /// If relative, the path will be combined with the current working directory of the current local directory.</param>
        /// <param name="sourceIsMaster">If true, the <tt>source</tt> is the master directory (synchronizes from source to local);
        /// if false, the <tt>localDirectory</tt> is the master directory (synchronizes from local to source)</param>
        /// <param name="options">The sync options, which specify what resume condition to use, whether file creation and file 
        /// deletion are allowed, as well as some other options.</param>
        /// <param name="callback">The thread/method to be called when the async call returns or is cancelled.</param>
        /// <param name="userToken">An argument that can be retrieved by this.AsyncOperationState when the callback gets called.</param>
        /// <returns>A IAsyncResult representing the status of the async operation</returns>
        public ExtendedAsyncResult SynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster, SyncOptions options,
            AsyncCompletedEventHandler callback, object userToken)
        {
            // Validated here, before a DiskFileSystem is created for the local side.
            FileSystemPath.ValidateLocalPath(localDirectory, "localDirectory");
            return SynchronizeAsync(new DiskFileSystem(), sourceDirectory, localDirectory, sourceIsMaster, options, callback, userToken);
        }

        /// <summary>
        /// Begins an asynchronous operation to recursively synchronizes the 
        /// remote source directory from/to the local directory, using the pre-installed event OnSynchronizeCompleted() as the callback.
        /// In the callback, user can call EndInvoke() to end the call. If the execution thrown an exception,
        /// the exception will be rethrown when the thread calls EndInvoke().
        /// If the execution is cancelled, this.IsOperationCancelled() will return true and EndInvoke() will return null.
        /// You can also use FileSystem.SynchronizeCompleted event rather than callback, the semantics is similar.
        /// </summary>
        /// <param name="sourceDirectory">The source directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="localDirectory">The local directory, which can be an absolute path or a relative path.
        /// If relative, the path will be combined with the current working directory of the current local directory.</param>
        /// <param name="sourceIsMaster">If true, the <tt>source</tt> is the master directory (synchronizes from source to local);
        /// if false, the <tt>localDirectory</tt> is the master directory (synchronizes from local to source)</param>
        /// <param name="options">The sync options, which specify what resume condition to use, whether file creation and file 
        /// deletion are allowed, as well as some other options.</param>
        /// <param name="userToken">An argument that can be retrieved by this.AsyncOperationState when the callback gets called.</param>
        /// <returns>A IAsyncResult representing the status of the async operation</returns>
        public ExtendedAsyncResult SynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster, SyncOptions options, object userToken)
        {
            // OnSynchronizeCompleted is the callback, so completion reaches SynchronizeCompleted
            // subscribers.
            return this.SynchronizeAsync(sourceDirectory, localDirectory, sourceIsMaster, options, OnSynchronizeCompleted, userToken);
        }

        /// <summary>
        /// Begins an asynchronous operation to recursively synchronizes the 
        /// remote source directory from/to the local directory, using the pre-installed event OnSynchronizeCompleted() as the callback,
        /// and using null as the user token.
        /// In the callback, user can call EndInvoke() to end the call. If the execution thrown an exception,
        /// the exception will be rethrown when the thread calls EndInvoke().
        /// If the execution is cancelled, this.IsOperationCancelled() will return true and EndInvoke() will return null.
        /// You can also use FileSystem.SynchronizeCompleted event rather than callback, the semantics is similar.
        /// </summary>
        /// <param name="sourceDirectory">The source directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="localDirectory">The local directory, which can be an absolute path or a relative path.
        /// If relative, the path will be combined with the current working directory of the current local directory.</param>
        /// <param name="sourceIsMaster">If true, the <tt>source</tt> is the master directory (synchronizes from source to local);
        /// if false, the <tt>localDirectory</tt> is the master directory (synchronizes from local to source)</param>
        /// <param name="options">The sync options, which specify what resume condition to use, whether file creation and file 
        /// deletion are allowed, as well as some other options.</param>
        /// <returns>A IAsyncResult representing the status of the async operation</returns>
        public ExtendedAsyncResult SynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster, SyncOptions options)
        {
            return this.SynchronizeAsync(sourceDirectory, localDirectory, sourceIsMaster, options, OnSynchronizeCompleted, null);
        }

        /// <summary>
        /// Begins an asynchronous operation to recursively synchronizes the 
        /// destination directory from/to the source directory.
        /// </summary>
        /// <param name="source">The source file system.</param>
        /// <param name="destination">The destination file system.</param>
        /// <param name="sourceDirectory">The source directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="destDirectory">The destination directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="sourceIsMaster">If true, the <tt>source</tt> is the master directory (synchronizes from source to local);
        /// if false, the <tt>destination</tt> is the master directory (synchronizes from local to source)</param>
        /// <param name="options">The sync options, which specify what resume condition to use, whether file creation and file 
        /// deletion are allowed, as well as some other options.</param>
        /// <param name="callback">The thread/method to be called when the async call returns or is cancelled.</param>
        /// <param name="userToken">An argument that can be retrieved by this.AsyncOperationState when the callback gets called.</param>
        /// <returns>A IAsyncResult representing the status of the async operation</returns>
        public static ExtendedAsyncResult SynchronizeAsync(FileSystem source, FileSystem destination,
            string sourceDirectory, string destDirectory, bool sourceIsMaster, SyncOptions options,
            AsyncCompletedEventHandler callback, object userToken)
        {
            // The static form passes a null immediate sender. The instance overloads pass this.
            return DoSyncAsync(null, source, destination, sourceDirectory, destDirectory, sourceIsMaster, options, callback, userToken);
        }

        private static ExtendedAsyncResult DoSyncAsync(IAsyncSender immediateSender, FileSystem source, FileSystem destination,
            string sourceDirectory, string destDirectory, bool sourceIsMaster, SyncOptions options,
            AsyncCompletedEventHandler callback, object userToken)
        {
            // Arguments are checked before DoAsync is called, so bad arguments throw straight to
            // the caller.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            source.ValidateDirectoryPath(sourceDirectory, "sourceDirectory");
            destination.ValidateDirectoryPath(destDirectory, "destDirectory");
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            object[] parameters = new object[] { source, destination, sourceDirectory, destDirectory, sourceIsMaster, options };

            // 19 is AsyncMethodId.Synchronize.
            return ExtendedAsyncResult.DoAsync(immediateSender, callback, userToken, new AsyncMethodInvoker(InvokeAsyncMethod), 19, parameters);
        }

        /// <summary>
        /// Begins an asynchronous operation to recursively synchronizes the 
        /// destination directory from/to the source directory.
        /// In the callback, user can call EndInvoke() to end the call. If the execution thrown an exception,
        /// the exception will be rethrown when the thread calls EndInvoke().
        /// If the execution is cancelled, this.IsOperationCancelled() will return true and EndInvoke() will return null.
        /// You can also use FileSystem.SynchronizeCompleted event rather than callback, the semantics is similar.
        /// </summary>
        /// <param name="destination">The destination file system.</param>
        /// <param name="sourceDirectory">The source directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="destDirectory">The destination directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="sourceIsMaster">If true, the <tt>source</tt> is the master directory (synchronizes from source to local);
        /// if false, the <tt>destination</tt> is the master directory (synchronizes from local to source)</param>
        /// <param name="options">The sync options, which specify what resume condition to use, whether file creation and file 
        /// deletion are allowed, as well as some other options.</param>
        /// <param name="callback">The thread/method to be called when the async call returns or is cancelled.</param>
        /// <param name="userToken">An argument that can be retrieved by this.AsyncOperationState when the callback gets called.</param>
        /// <returns>A IAsyncResult representing the status of the async operation</returns>
        public ExtendedAsyncResult SynchronizeAsync(FileSystem destination,
            string sourceDirectory, string destDirectory, bool sourceIsMaster, SyncOptions options,
            AsyncCompletedEventHandler callback, object userToken)
        {
            return DoSyncAsync(this, this, destination, sourceDirectory, destDirectory, sourceIsMaster, options, callback, userToken);
        }

        /// <summary>
        /// Begins an asynchronous operation to recursively synchronizes the
        /// destination directory from/to the source directory.
        /// In the callback, user can call EndInvoke() to end the call. If the execution thrown an exception,
        /// the exception will be rethrown when the thread calls EndInvoke().
        /// If the execution is cancelled, this.IsOperationCancelled() will return true and EndInvoke() will return null.
        /// You can also use FileSystem.SynchronizeCompleted event rather than callback, the semantics is similar.
        /// </summary>
        /// <param name="destination">The destination file system.</param>
        /// <param name="sourceDirectory">The source directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="destDirectory">The destination directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="sourceIsMaster">If true, the <tt>source</tt> is the master directory (synchronizes from source to local);
        /// if false, the <tt>destination</tt> is the master directory (synchronizes from local to source)</param>
        /// <param name="options">The sync options, which specify what resume condition to use, whether file creation and file 
        /// deletion are allowed, as well as some other options.</param>
        /// <param name="userToken">An argument that can be retrieved by this.AsyncOperationState when the callback gets called.</param>
        /// <returns>A IAsyncResult representing the status of the async operation</returns>
        public ExtendedAsyncResult SynchronizeAsync(FileSystem destination,
            string sourceDirectory, string destDirectory, bool sourceIsMaster, SyncOptions options, object userToken)
        {
            return DoSyncAsync(this, this, destination, sourceDirectory, destDirectory, sourceIsMaster, options,
                OnSynchronizeCompleted, userToken);
        }

        /// <summary>
        /// Begins an asynchronous operation to recursively synchronizes the
        /// destination directory from/to the source directory, using the pre-installed event OnSynchronizeCompleted() as the callback,
        /// and using null as the user token.
        /// In the callback, user can call EndInvoke() to end the call. If the execution thrown an exception,
        /// the exception will be rethrown when the thread calls EndInvoke().
        /// If the execution is cancelled, this.IsOperationCancelled() will return true and EndInvoke() will return null.
        /// You can also use FileSystem.SynchronizeCompleted event rather than callback, the semantics is similar.
        /// </summary>
        /// <param name="destination">The destination file system.</param>
        /// <param name="sourceDirectory">The source directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="destDirectory">The destination directory, which can be an absolute path or a relative path. 
        /// If relative, the path will be combined with the current working directory of the current remote connection.</param>
        /// <param name="sourceIsMaster">If true, the <tt>source</tt> is the master directory (synchronizes from source to local);
        /// if false, the <tt>destination</tt> is the master directory (synchronizes from local to source)</param>
        /// <param name="options">The sync options, which specify what resume condition to use, whether file creation and file 
        /// deletion are allowed, as well as some other options.</param>
        /// <returns>A IAsyncResult representing the status of the async operation</returns>
        public ExtendedAsyncResult SynchronizeAsync(FileSystem destination,
            string sourceDirectory, string destDirectory, bool sourceIsMaster, SyncOptions options)
        {
            return DoSyncAsync(this, this, destination, sourceDirectory, destDirectory, sourceIsMaster, options,
                OnSynchronizeCompleted, null);
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Does the work for one progress item on a transfer thread: lists directories, picks the
        /// file, directory or empty-directory action, updates statistics and the parent's child
        /// count.
        /// </summary>
        private sealed class ItemProcessor
        {
            private Exception lastError;
            public OperationKind Kind;
            public int ThreadIndex;
            public Transferrer.TransferContext Context;
            public FileSystem Source;
            public FileSystem WorkingFileSystem;
            public AsyncOperation Operation;
            public PathAction FileAction;
            public PathAction EmptyDirectoryAction;
            public PathAction DirectoryAction;

            /// <summary>
            /// Returns false for skipped items and for failures caught on worker threads, and true
            /// otherwise. A cancellation caught on a worker thread also ends in true.
            /// </summary>
            public bool Process(ProgressFileItem item)
            {
                if (item.State == TransferState.ItemSkipped)
                {
                    return false;
                }

                // Connection is checked before every item with the source parameters, since a
                // thread's file system may have dropped between items.
                FileSystem.EnsureConnected(WorkingFileSystem, Context.Options.SrcConnectionParameters, Context.Options.SrcAuthenticationParameters);
                try
                {
                    try
                    {
                        bool processed = false;
                        if (item.SourceFileInfo.IsDirectory)
                        {
                            FileInfoCollection list = null;
                            int listed = -1;
                            // When the tree was built beforehand, the directory is not listed
                            // again and TotalChildCount must already be set. Otherwise it is
                            // listed here and the count taken from the result.
                            if (!Context.Options.BuildDirectoryTree)
                            {
                                try
                                {
                                    if (WorkingFileSystem.c_NUB)
                                    {
                                        WorkingFileSystem.c_CWB(item.SourceFileInfo.FullName, Operation);
                                        list = WorkingFileSystem.c_RVB(null, Context.Options.SearchCondition, Context.Options.Recursive == RecursionMode.Recursive, Operation);
                                    }
                                    else
                                    {
                                        list = WorkingFileSystem.c_RVB(item.SourceFileInfo.FullName, Context.Options.SearchCondition, Context.Options.Recursive == RecursionMode.Recursive, Operation);
                                    }
                                    item.TotalChildCount = list.TotalCount;
                                }
                                catch (Exception ex)
                                {
                                    // The failure is reported as DirectoryStructureRetrievalFailed
                                    // before rethrowing. The outer catch then records it again as
                                    // the item error.
                                    item.Error = ex;
                                    Source.OnProgress(new FileSystemProgressEventArgs(Operation, TransferState.DirectoryStructureRetrievalFailed, item));
                                    throw;
                                }

                                // listed is -1 when no listing was made, 1 when
                                // AddDirectoryContents returned true, and 0 when it returned
                                // false.
                                if (Context.Statistics.AddDirectoryContents(Operation, WorkingFileSystem, null, item, list, false))
                                {
                                    listed = 1;
                                }
                                else
                                {
                                    listed = 0;
                                }
                            }

                            PathAction action;
                            // && binds tighter than ||. A directory counts as empty when the fresh
                            // listing found nothing, or when the prebuilt tree records zero
                            // children.
                            if (list != null && list.TotalCount == 0 || Context.Options.BuildDirectoryTree && item.TotalChildCount == 0)
                            {
                                action = EmptyDirectoryAction;
                            }
                            else
                            {
                                action = DirectoryAction;
                            }

                            if (action != null)
                            {
                                action.Path = item.SourceFileInfo.FullName;
                                action.Item = item;
                                // The c_CWB call here happens only when a separate empty-directory
                                // action is set up and its target has c_NUB set. The parent
                                // directory of the path is passed.
                                if (action == EmptyDirectoryAction && DirectoryAction != EmptyDirectoryAction && action.TargetFileSystem.c_NUB)
                                {
                                    WorkingFileSystem.c_CWB(WorkingFileSystem.GetDirectoryName(action.Path), Operation);
                                }
                                processed = FileSystem.ExecuteAction(action);
                                if (processed)
                                {
                                    Context.Statistics.OnDirectoryProcessed();
                                }
                                else
                                {
                                    Context.Statistics.OnDirectorySkipped();
                                }
                            }
                            else if (listed == 0 || (listed == -1 && EmptyDirectoryAction == null && DirectoryAction == null))
                            {
                                for (ProgressFileItem current = item; current != null && current.ItemId != -2L; current = current.Parent)
                                {
                                    if (current.State != TransferState.ItemSkipped)
                                    {
                                        Context.Statistics.OnDirectorySkipped();
                                        current.State = TransferState.ItemSkipped;
                                    }
                                }
                            }
                        }
                        else if (FileAction != null)
                        {
                            FileAction.Path = item.SourceFileInfo.FullName;
                            FileAction.Item = item;
                            processed = FileSystem.ExecuteAction(FileAction);
                            if (processed)
                            {
                                Context.Statistics.OnFileProcessed(item.Length);
                            }
                            else
                            {
                                Context.Statistics.OnFileSkipped(item.Length);
                            }
                        }

                        if (processed && item.Parent != null)
                        {
                            // Siblings may be processed on different threads, so the parent's
                            // counter is changed only under a lock on the parent.
                            lock (item.Parent)
                            {
                                item.Parent.ProcessedChildCount++;
                                if (EmptyDirectoryAction != null && EmptyDirectoryAction != DirectoryAction)
                                {
                                    // With a separate empty-directory action, the parent is
                                    // enqueued for it after each processed child.
                                    Transferrer.EnqueueDirectoryAction(Context.Owner, item.Parent, EmptyDirectoryAction, true);
                                }
                                else if (item.Parent.ProcessedChildCount == item.Parent.ChildrenCount)
                                {
                                    for (ProgressFileItem current = item.Parent; current != null && current.ItemId != -2L; current = current.Parent)
                                    {
                                        if (current.State != TransferState.ItemSkipped)
                                        {
                                            Context.Statistics.OnDirectorySkipped();
                                            current.State = TransferState.ItemSkipped;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        item.Error = ex;
                        Context.Statistics.LastException = ex;
                        // With ThreadIndex -1 the error propagates to the caller. On other threads
                        // it is kept in lastError and the item reports false, except for
                        // OperationCancelled, which falls through to true.
                        if (ThreadIndex == -1)
                        {
                            throw;
                        }

                        FileSystemException fileSystemException = ex as FileSystemException;
                        if (fileSystemException == null || fileSystemException.Status != FileSystemExceptionStatus.OperationCancelled)
                        {
                            lastError = ex;
                            return false;
                        }
                    }
                }
                finally
                {
                    // In a finally block, so the list slot is released after failed items too,
                    // unless RetainFileList asks to keep the list.
                    if (!Context.Options.RetainFileList && Context.Statistics.FileList != null)
                    {
                        Context.Statistics.FileList.ReleaseItem(item.ListIndex);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Multi-threaded transfer driver. Builds destination paths, gives each thread its own file
        /// system instances, and runs Finish exactly once when the threads are done.
        /// </summary>
        private sealed class FileTransferrer : Transferrer
        {
            internal ManualResetEvent CompletedEvent;
            internal bool DisconnectSource;
            internal bool DisconnectDestination;
            internal string SourceOriginalDirectory;
            internal string DestinationOriginalDirectory;
            private bool finished;
            private object syncRoot = new object();

            public FileTransferrer(bool waitable) : base(0, waitable)
            {
                if (waitable)
                {
                    // Only waitable instances get an event. It is set at the end of Finish.
                    CompletedEvent = new ManualResetEvent(false);
                }
            }

            internal override void BuildDestinationInfo(ProgressFileItem item, TransferThreadInfo thread)
            {
                // A destination already assigned is kept as is.
                if (item.DestinationFileInfo != null)
                {
                    return;
                }

                string directoryName = item.SourceFileInfo.DirectoryName;
                string destPath = null;
                ProgressFileItem parent = item.Parent;
                bool parentHasDestination = false;
                // Finds whether any ancestor below the -2 item already has a destination. If one
                // does, the path is built from that ancestor instead of from SourceDirectory.
                for (; parent != null && parent.ItemId != -2L; parent = parent.Parent)
                {
                    if (parent.DestinationFileInfo != null)
                    {
                        parentHasDestination = true;
                        break;
                    }
                }

                // Only the lengths are compared: directoryName is taken to begin with
                // SourceDirectory. A directory no longer than SourceDirectory uses the ancestor
                // walk below.
                if (!parentHasDestination && Context.SourceDirectory != null && directoryName.Length > Context.SourceDirectory.Length)
                {
                    // Separators after the prefix are skipped. For example, SourceDirectory
                    // "/data" and directoryName "/data/a/b" give index 6 and relativePath "a/b",
                    // which is then placed under DestinationDirectory.
                    int index = Context.SourceDirectory.Length;
                    while (index < directoryName.Length && FileSystemPath.IsSeparator(directoryName[index], Context.Source.DirectorySeparators))
                    {
                        index++;
                    }
                    string relativePath = directoryName.Substring(index);
                    string destDirectory = FileSystemPath.Normalize(Context.Destination.CombinePath(Context.DestinationDirectory, relativePath), Context.DestinationSeparators, false, OptionValue.Auto, OptionValue.Auto);
                    destPath = Context.Destination.CombinePath(destDirectory, item.SourceFileInfo.Name);
                }
                else
                {
                    // Ancestor names are prepended with the first destination separator until an
                    // ancestor with a destination is met. For example, "f.txt" under "sub" under
                    // an ancestor whose destination is "/out/x" gives "/out/x/sub/f.txt".
                    StringBuilder builder = new StringBuilder(item.SourceFileInfo.Name);
                    for (parent = item.Parent; parent != null && parent.ItemId != -2L; parent = parent.Parent)
                    {
                        if (parent.DestinationFileInfo != null)
                        {
                            builder.Insert(0, parent.DestinationFileInfo.FullName + Context.DestinationSeparators[0]);
                            destPath = builder.ToString();
                            break;
                        }
                        builder.Insert(0, parent.SourceFileInfo.Name + Context.DestinationSeparators[0]);
                    }
                    // No ancestor had a destination, so the collected relative path goes under
                    // DestinationDirectory.
                    if (destPath == null)
                    {
                        destPath = Context.Destination.CombinePath(Context.DestinationDirectory, builder.ToString());
                    }
                }

                // Created with the source attributes, length -1 and DateTime.MinValue. Storing it
                // on the item lets descendants stop their ancestor walk here.
                AbstractFileInfo destInfo = Context.Destination.CreateFileInfo(destPath, item.SourceFileInfo.Attributes, -1L, DateTime.MinValue);
                item.DestinationFileInfo = destInfo;
            }

            internal override bool OnThreadCompleted(TransferThreadInfo thread)
            {
                if (base.OnThreadCompleted(thread))
                {
                    // Completion and stop notifications can arrive from several threads. The flag
                    // under syncRoot ensures Finish runs only once.
                    lock (syncRoot)
                    {
                        if (!finished)
                        {
                            finished = true;
                            Finish();
                        }
                    }
                    return true;
                }
                return false;
            }

            internal override void OnThreadStopped(TransferThreadInfo thread)
            {
                base.OnThreadStopped(thread);
                // Finishes only when every thread is Stopped or Idle.
                if (AreAllThreadsInState(TransferThreadState.Stopped | TransferThreadState.Idle, null))
                {
                    lock (syncRoot)
                    {
                        if (!finished)
                        {
                            finished = true;
                            Finish();
                        }
                    }
                }
            }

            internal override FileSystem GetThreadFileSystem(FileSystem fileSystem, TransferThreadInfo thread, bool isSource)
            {
                if (isSource)
                {
                    if (thread.SourceFileSystem == null)
                    {
                        // Thread 0, or a transfer with no thread list, uses the caller's instance.
                        // Every other thread gets its own clone with its ThreadId, connected with
                        // that side's parameters. Clones are cached on the thread info.
                        if (Context.Threads.Count == 0 || thread.Index == 0)
                        {
                            thread.SourceFileSystem = fileSystem;
                        }
                        else
                        {
                            thread.SourceFileSystem = fileSystem.CloneInstance();
                            thread.SourceFileSystem.ThreadId = thread.ThreadId;
                            FileSystem.EnsureConnected(thread.SourceFileSystem, Context.Options.SrcConnectionParameters, Context.Options.SrcAuthenticationParameters);
                        }
                    }
                    return thread.SourceFileSystem;
                }

                if (thread.DestinationFileSystem == null)
                {
                    if (Context.Threads.Count == 0 || thread.Index == 0)
                    {
                        thread.DestinationFileSystem = fileSystem;
                    }
                    else
                    {
                        thread.DestinationFileSystem = fileSystem.CloneInstance();
                        thread.DestinationFileSystem.ThreadId = thread.ThreadId;
                        FileSystem.EnsureConnected(thread.DestinationFileSystem, Context.Options.DestConnectionParameters, Context.Options.DestAuthenticationParameters);
                    }
                }
                return thread.DestinationFileSystem;
            }

            internal void Finish()
            {
                // All threads are told to stop before any file system is disposed.
                Context.Threads.PauseAll(TransferThreadState.Stopping);
                // Starts at 1 because thread 0 uses the caller's instances, which are never
                // disposed here.
                for (int i = 1; i < Context.Threads.Count; i++)
                {
                    TransferThreadInfo thread = Context.Threads[i];
                    if (thread.Source != Context.Source)
                    {
                        if (thread.SourceFileSystem != null)
                        {
                            thread.SourceFileSystem.Dispose();
                        }
                        if (thread.DestinationFileSystem != null)
                        {
                            thread.DestinationFileSystem.Dispose();
                        }
                    }
                }

                FileSystem source = Context.Source;
                IRemoteFileSystem remoteSource = source as IRemoteFileSystem;
                // The original directory is restored only if the source stays connected, an
                // original directory was recorded, and no fatal error was reported. Failures are
                // swallowed so Finish still completes.
                if (!DisconnectSource && SourceOriginalDirectory != null)
                {
                    if (source.c_OUB || source.c_NUB)
                    {
                        if (!remoteSource.EncounteredFatalError)
                        {
                            try
                            {
                                source.c_CWB(SourceOriginalDirectory, Context.Operation);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                if (DisconnectSource && remoteSource.IsConnected)
                {
                    try
                    {
                        remoteSource.Disconnect();
                    }
                    catch
                    {
                    }
                }

                FileSystem destination = Context.Destination;
                // When source and destination are the same instance, restore, disconnect,
                // completion and progress run once, not twice.
                if (destination != source)
                {
                    IRemoteFileSystem remoteDestination = destination as IRemoteFileSystem;
                    if (!DisconnectDestination && DestinationOriginalDirectory != null)
                    {
                        if (destination.c_OUB || destination.c_NUB)
                        {
                            if (!remoteDestination.EncounteredFatalError)
                            {
                                try
                                {
                                    destination.c_CWB(DestinationOriginalDirectory, Context.Operation);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    if (DisconnectDestination && remoteDestination.IsConnected)
                    {
                        try
                        {
                            remoteDestination.Disconnect();
                        }
                        catch
                        {
                        }
                    }
                }

                // The source is completed as a Download and the destination as an Upload.
                source.OnOperationCompleted(OperationKind.Download, Context.Statistics);
                if (source != destination)
                {
                    destination.OnOperationCompleted(OperationKind.Upload, Context.Statistics);
                }

                // End time is set before Finish(RetainFileList), so statistics are complete when
                // MultiFileOperationCompleted is raised.
                Context.Statistics.Ended = DateTime.Now;
                Context.Statistics.Finish(Context.Options.RetainFileList);
                FileSystemProgressEventArgs args = new FileSystemProgressEventArgs(Context.Operation, TransferState.MultiFileOperationCompleted, Context.Statistics);
                source.OnProgress(args);
                if (source != destination)
                {
                    destination.OnProgress(args);
                }

                // Waiters are released only once every thread reports Stopped, polling every 40
                // ms. A thread that never stops keeps this loop running.
                if (CompletedEvent != null)
                {
                    bool running = true;
                    while (running)
                    {
                        running = false;
                        for (int i = 0; i < Context.Threads.Count; i++)
                        {
                            if (Context.Threads[i].State != TransferThreadState.Stopped)
                            {
                                running = true;
                                break;
                            }
                        }
                        if (running)
                        {
                            Thread.Sleep(40);
                        }
                    }
                    CompletedEvent.Set();
                }
            }
        }

        /// <summary>
        /// Values are passed to DoAsync as plain integers (Synchronize as 19), so existing numbers
        /// must not change.
        /// </summary>
        internal enum AsyncMethodId : int
        {
            CreateDirectory = 0,
            DeleteDirectory = 1,
            DeleteFile = 2,
            Delete = 3,
            Move = 4,
            Rename = 5,
            Copy = 6,
            GetFileInfo = 7,
            ListDirectory = 8,
            GetCurrentDirectory = 9,
            SetCurrentDirectory = 10,
            DirectoryExists = 11,
            FileExists = 12,
            GetFileLength = 13,
            GetLastWriteTime = 14,
            SetLastWriteTime = 15,
            DownloadFile = 16,
            UploadFile = 17,
            TransferFiles = 18,
            Synchronize = 19,
            CalculateTotalSize = 20,
            GetFileStream = 21,
            SetFileAttributes = 22,
            GetFileAttributes = 23,
            QuickSynchronize = 24,
        }

        private enum ItemResult : int
        {
            None = 0,
            Succeeded = 1,
            Failed = 2,
        }

        #endregion
    }
}
