using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using System.Security;
using ComponentPro;
using ComponentPro.IO;

namespace ComponentPro.IO
{
    public abstract partial class FileSystem : IDisposable, c_SU
    {
        #region Events

        /// <summary>
        /// Occurs after a MoveFilesAsync call has been completed. The callback delegates are also called after this event.
        /// </summary>
        /// <remarks>
        /// MoveFilesAsync methods' default implementation calls MoveFiles; therefore, changing MoveFiles, e.g. when overriding, affects the MoveFilesAsync's result.
        /// </remarks>
        [Description("Occurs after a MoveFilesAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> MoveFilesCompleted
        {
            // Lock-free subscribe: the delegate is combined from a snapshot and published only if
            // no other thread changed the field in the meantime. If another thread did, the loop
            // retries with the newer value, so no concurrent subscription is lost.
            add
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> current=ar;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> original;

                do
                {
                    original=current;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> combined=(ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(original, value);
                    current=Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref ar, combined, original);
                } while (current!=original);
            }
            // Same compare-and-swap loop as add. Removing a handler that was never added leaves
            // the delegate unchanged, and the loop ends after one pass.
            remove
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> current=ar;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> original;
                do
                {
                    original=current;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> combined=(ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(original, value);
                    current=Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref ar, combined, original);
                } while (current!=original);
            }
        }

        /// <summary>
        /// Raises the <see cref="MoveFilesCompleted"/> event.
        /// </summary>
        protected virtual void OnMoveFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // Reads the field once into a local, so an unsubscribe on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler=ar;

            // Event will be null if there are no subscribers
            if(handler!=null)
                handler(sender, e);
        }

        #endregion


        #region Transfers

        /// <summary>
        /// Transfers files in a directory of the specified <paramref name="sourceFileSystem">file system</paramref> to another directory of the specified <paramref name="destinationFileSystem">file system</paramref>.
        /// </summary>
        /// <param name="sourceFileSystem">File system containing the files to transfer.</param>
        /// <param name="sourceBaseDirectoryPath">Path to the directory to transfer files from.</param>
        /// <param name="sourceFilesToTransfer">Files to transfer.</param>
        /// <param name="destinationFileSystem">File system containing the destination directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to transfer files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object</param>
        /// <param name="threads">The max number of worker threads.</param>
        /// <param name="waitForThreads">Whether the calling thread should be blocked until the transfer operation is completed.</param>
        /// <returns><see cref="FileSystemTransferStatistics"/> object containing information about the transfer operation.</returns>
        /// <remarks><para>By specifying 0 through max for the <i>threads</i> arg, you can set the number of threads that are responsible for transferring files/directories in the file list (+1 for the main thread).
        /// You can also pass the whole operation to a background worker thread by setting <i>waitForThreads</i> to false.
        /// This allows you to continue on the calling thread; otherwise statistics would not be complete when this method returns.</para>
        /// <note type="caution">
        /// Some servers only allow a limited number of connections to a site, in order to provide fast service to all customers.
        /// So if you get connection errors, e.g. connection refused exceptions, set the threads argument to 1, 2 or 3.
        /// </note>
        /// </remarks>
        /// <exception cref="ArgumentNullException"><i>sourceFileSystem</i>, <i>destinationFileSystem</i> or <i>options</i> is null.</exception>
        /// <exception cref="FileSystemException">There are multiple problems including file system access errors. FileSystemException contains detailed information about the causing problems.</exception>
        public static FileSystemTransferStatistics TransferFiles(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
        {
            // Arguments are validated before anything else, so invalid input throws on the
            // caller's thread before any connection or worker is touched.
            ValidateTransferArguments(sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, threads);
            return TransferFilesInternal(sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, sourceFileSystem.c_FAA);
        }
        
        /// <summary>
        /// Shared engine for copy, move and sync. With threads 0 the whole list is processed on the
        /// calling thread. With threads above 0 the work is handed to workers, and the method
        /// blocks only if waitForThreads is set. This method mutates the options it is given (the
        /// c_LLA and c_NLA flags), so a TransferOptions instance should not be shared by concurrent
        /// transfers.
        /// </summary>
        internal static FileSystemTransferStatistics TransferFilesInternal(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFiles, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads, System.ComponentModel.AsyncOperation asyncOperation)
        {
            if(sourceDirectoryPath!=null)
                FileSystemPath.c_BLA(ref sourceDirectoryPath, sourceFileSystem.DirectorySeparators, ref options.c_SLA, options.SearchConditionCombinedWithMasksInSourcePath);

            // c_LLA marks a move within one file system. In that case items are moved in place,
            // and the destination root is not created in advance.
            options.c_LLA=sourceFileSystem==destinationFileSystem && options.MoveFiles;
            // c_NLA can be set only when c_LLA is set, and then only with no search condition or a
            // NameSearchCondition that passes c_DQA.
            options.c_NLA=options.c_LLA && (options.SearchCondition==null || options.SearchCondition is NameSearchCondition nameSC && nameSC.c_DQA());

            // The c_QEA check between the two file systems is needed only when data actually
            // crosses between them, so it is skipped for an in-place move.
            if(!options.c_LLA)
                c_QEA(sourceFileSystem, destinationFileSystem);

            // The flag tells the statistics object whether worker threads will be used (any
            // threads value above 0).
            c_Q stats=new c_Q(threads>0);
            stats.c_FQA.c_G7=options;
            stats.c_FQA.c_JNA.c_G7=options;
            stats.c_FQA.c_JNA.c_R=c_R.A;
            stats.c_FQA.c_KNA=asyncOperation;
            stats.c_FQA.c_GQA=Transferrer.c_KA.c_HQA(sourceFileSystem, destinationFileSystem);

            // When srcIsBlack is set, the source current directory is not stored in the job below
            // (null is stored instead); the same applies to destIsBlack for the destination.
            bool srcIsBlack=c_GNA(sourceFileSystem, options.SrcConnectionParameters, options.SrcAuthenticationParameters);

            string sourceCurrentDirectory=null;
            if(sourceDirectoryPath!=null)
            {
                // Relative source paths are resolved against the file system's current directory.
                // The directory is fetched through c_XPA and cached in sourceCurrentDirectory for
                // reuse below.
                if(!sourceFileSystem.IsPathRooted(sourceDirectoryPath))
                    sourceDirectoryPath=sourceFileSystem.CombinePath(c_XPA(sourceFileSystem, ref sourceCurrentDirectory, asyncOperation), sourceDirectoryPath);

                // Only the local disk collapses ".." segments. On other file systems the path is
                // kept as given.
                if(sourceFileSystem is DiskFileSystem && sourceDirectoryPath.IndexOf("..")!= -1)
                    sourceDirectoryPath=Path.GetFullPath(sourceDirectoryPath);
            }

            bool destIsBlack=c_GNA(destinationFileSystem, options.DestConnectionParameters, options.DestAuthenticationParameters);

            string destinationCurrentDirectory=null;
            if(destinationFileSystem!=null && destinationDirectoryPath!=null && !destinationFileSystem.IsPathRooted(destinationDirectoryPath))
                destinationDirectoryPath=destinationFileSystem.CombinePath(c_XPA(destinationFileSystem, ref destinationCurrentDirectory, asyncOperation), destinationDirectoryPath);

            // Called for both sides even when the path was already rooted, so both
            // current-directory variables have been through c_XPA before they are stored in the
            // statistics.
            c_XPA(sourceFileSystem, ref sourceCurrentDirectory, asyncOperation);
            if(destinationFileSystem!=null)
                c_XPA(destinationFileSystem, ref destinationCurrentDirectory, asyncOperation);

            stats.c_HNA=sourceCurrentDirectory;
            stats.c_KQA=destinationCurrentDirectory;

            stats.c_FQA.c_WNA=sourceFileSystem;
            stats.c_FQA.c_MQA=sourceDirectoryPath;//SourceDirectory
            stats.c_FQA.c_NNA=srcIsBlack ? null : sourceCurrentDirectory;
            stats.c_FQA.c_LQA=destinationFileSystem;
            stats.c_FQA.c_NQA=destinationDirectoryPath;//DestDirectory
            stats.c_FQA.c_OQA=destIsBlack ? null : destinationCurrentDirectory;

            stats.c_PQA(threads, false);
            // Ownership is registered on the source first. The destination is registered
            // separately only when it is a different instance, so a same-system transfer is not
            // registered twice.
            sourceFileSystem.c_SCA(c_D.B, stats.c_FQA.c_JNA);//Source fs is new owner.
            if(sourceFileSystem!=destinationFileSystem)
                destinationFileSystem.c_SCA(c_D.A, stats.c_FQA.c_JNA);
            bool workersResumed=false;

            try
            {
                stats.c_FQA.c_JNA.c_LNA(sourceFileSystem, destinationFileSystem, sourceDirectoryPath, sourceFiles, destinationDirectoryPath, options.RetainFileList, asyncOperation);

                // A single event object is raised on both file systems, so a Skip set by either
                // handler stops the transfer. When both are the same instance, it is raised only
                // once.
                FileSystemProgressEventArgs prgrE=new FileSystemProgressEventArgs(asyncOperation, TransferState.DirectoryStructureBuilt, stats.c_FQA.c_JNA);
                sourceFileSystem.OnProgress(prgrE);
                if(destinationFileSystem!=sourceFileSystem)
                    destinationFileSystem.OnProgress(prgrE);

                // Returning here still runs the finally block, so the cleanup happens
                // even when the transfer is skipped.
                if(prgrE.Skip)
                    return stats.c_FQA.c_JNA;

                ProgressFileItem root;
                //If the files in directory are moved (the entire directory instead), the directory is not created in advance and the action throws an exception, as the directory cannot be found.
                if(!options.c_LLA && destinationDirectoryPath.Length>0)
                {
                    root=new ProgressFileItem();
                    root.DestinationFileInfo=destinationFileSystem.CreateFileInfo(destinationDirectoryPath, FileAttributes.Directory, -1, DateTime.MinValue);
                    root.Owner=stats.c_FQA.c_JNA.FileList;
                    c_LJA(new c_M(destinationDirectoryPath, false, asyncOperation, destinationFileSystem, root, true));
                }

                // Single-threaded path: items are dequeued one at a time until c_RQA returns null.
                // Cancellation on either side is checked before each item and ends the transfer
                // with an exception.
                if(threads==0)
                {
                    TransferThreadInfo threadInfo=new TransferThreadInfo();
                    while((root=stats.c_FQA.c_JNA.c_RQA())!=null)
                    {
                        if(destinationFileSystem.c_JDA() || sourceFileSystem.c_JDA())
                            throw new FileSystemOperationCancelledException("The operation was cancelled.", root);
                        stats.c_SQA(root, threadInfo, true, false);
                    }

                    return stats.c_FQA.c_JNA;
                }

                // Multi-threaded path: configuration is stored before ResumeAll releases the
                // workers, so no worker can see a partly set up job.
                stats.c_FQA.c_TQA=true;
                stats.c_UQA=srcIsBlack;
                stats.c_VQA=destIsBlack;
                stats.c_FQA.c_WQA.ResumeAll();
                workersResumed=true;

                // Without waitForThreads the method returns at once, and the returned statistics
                // keep changing until the workers finish.
                if(waitForThreads)
                    stats.c_XQA.WaitOne();

                return stats.c_FQA.c_JNA;
            }
            catch(Exception ex)
            {
                // The failure is recorded on the statistics before rethrowing. The bare throw
                // keeps the original stack trace.
                stats.c_FQA.c_JNA.LastException=ex;
                throw;
            }
            finally
            {
                // Cleanup here happens for the calling-thread mode, and for worker mode when the
                // workers were never resumed. Once resumed, the transfer may still be running when
                // this method returns.
                if(threads==0 || !workersResumed)
                    stats.c_YQA();
            }
        }

        /// <summary>
        /// Transfers files in a directory of the specified <paramref name="sourceFileSystem">file system</paramref> to another directory of the specified <paramref name="destinationFileSystem">file system</paramref>.
        /// </summary>
        /// <param name="sourceFileSystem">File system containing the files to transfer.</param>
        /// <param name="sourceBaseDirectoryPath">Path to the directory to transfer files from.</param>
        /// <param name="sourceFilesToTransfer">Files to transfer.</param>
        /// <param name="destinationFileSystem">File system containing the destination directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to transfer files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object</param>
        /// <returns><see cref="FileSystemTransferStatistics"/> object containing information about the transfer operation.</returns>
        /// <exception cref="ArgumentNullException"><i>sourceFileSystem</i>, <i>destinationFileSystem</i> or <i>options</i> is null.</exception>
        /// <exception cref="FileSystemException">There are multiple problems including file system access errors. FileSystemException contains detailed information about the causing problems.</exception>
        public static FileSystemTransferStatistics TransferFiles(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            // Convenience overload that runs the transfer on the calling thread (threads 0) and
            // blocks until it is done.
            return TransferFiles(sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Transfers files in a directory of the specified <paramref name="sourceFileSystem">file system</paramref> to another directory of the specified <paramref name="destinationFileSystem">file system</paramref>.
        /// </summary>
        /// <param name="sourceFileSystem">File system containing the files to transfer.</param>
        /// <param name="sourceFilesToTransfer">Files to transfer.</param>
        /// <param name="destinationFileSystem">File system containing the destination directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to transfer files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object</param>
        /// <returns><see cref="FileSystemTransferStatistics"/> object containing information about the transfer operation.</returns>
        /// <exception cref="ArgumentNullException"><i>sourceFileSystem</i>, <i>destinationFileSystem</i> or <i>options</i> is null.</exception>
        /// <exception cref="FileSystemException">There are multiple problems including file system access errors. FileSystemException contains detailed information about the causing problems.</exception>
        public static FileSystemTransferStatistics TransferFiles(FileSystem sourceFileSystem, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            // Null base directory: the transfer is driven entirely by sourceFilesToTransfer, which
            // must then be non-null.
            return TransferFiles(sourceFileSystem, null, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// At least one of sourceDirectoryPath and sourceFiles must be given. Both paths are
        /// checked by the file system they belong to, and threads must not be negative.
        /// </summary>
        private static void ValidateTransferArguments(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFiles, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads)
        {
            if(sourceFileSystem==null)
                throw new ArgumentNullException("sourceFileSystem");
            if(sourceDirectoryPath==null)
            {
                if(sourceFiles==null)
                    throw new ArgumentException("No source directory path or files specified to transfer.");
            }
            else
                sourceFileSystem.c_TDA(sourceDirectoryPath, "sourceBaseDirectoryPath");

            if(destinationFileSystem==null)
                throw new ArgumentNullException("destinationFileSystem");
            destinationFileSystem.c_TDA(destinationDirectoryPath, "destinationDirectoryPath");
            if(options==null)
                throw new ArgumentNullException("options");
            if(threads < 0)
                throw new ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
        }
        
        #region Asynchronous

        /// <summary>
        /// Asynchronous version of <see cref="TransferFiles"/> method. Starts an asynchronous operation to transfers files to another directory of the specified <paramref name="destinationFileSystem">file system</paramref>.
        /// </summary>
        /// <param name="sourceFileSystem">File system containing the files to transfer.</param>
        /// <param name="sourceBaseDirectoryPath">Path to the directory to transfer files from.</param>
        /// <param name="sourceFilesToTransfer">Files to transfer.</param>
        /// <param name="destinationFileSystem">File system containing the destination directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to transfer files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <param name="callback">Delegate that encapsulates the method to call after operation completes.</param>
        /// <param name="userState">Object that contains information about the asynchronous operation.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException"><i>sourceFileSystem</i>, <i>destinationFileSystem</i> or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">Possible error causes are:
        /// <list type="bullet">
        /// <item><i>sourceBaseDirectoryPath</i> path cannot contain directory chars at the end of the path.</item>
        /// <item><i>sourceBaseDirectoryPath</i> char array contains an invalid character. Note that <see cref="FileSystem.InvalidDirectorySeparatorChar"/> and <see cref="FileSystem.InvalidPathChars"/> arrays indicate the invalid chars.</item>
        /// </list></exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="TransferFiles"/> methods.
        /// </remarks>
        public static Task<FileSystemTransferStatistics> TransferFilesAsync(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Validates on the caller's thread with threads 0, so argument errors are thrown
            // directly instead of being reported through the task.
            ValidateTransferArguments(sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0);

            // No owner instance is passed because the method is static, so completion reaches only
            // the supplied callback.
            return c_RU.c_WHA<FileSystemTransferStatistics>(null, callback, userState, new c_NA(c_LHA), 0, new object[] { sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false });
        }

        /// <summary>
        /// Asynchronous version of <see cref="TransferFiles"/> method. Starts an asynchronous operation to transfers files to another directory of the specified <paramref name="destinationFileSystem">file system</paramref>.
        /// </summary>
        /// <param name="sourceFileSystem">File system containing the files to transfer.</param>
        /// <param name="sourceFilesToTransfer">Files to transfer.</param>
        /// <param name="destinationFileSystem">File system containing the destination directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to transfer files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <param name="callback">Delegate that encapsulates the method to call after operation completes.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException"><i>sourceFileSystem</i>, <i>destinationFileSystem</i> or <i>options</i> is null.</exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="TransferFiles"/> methods.
        /// </remarks>
        public static Task<FileSystemTransferStatistics> TransferFilesAsync(FileSystem sourceFileSystem, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return TransferFilesAsync(sourceFileSystem, null, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, callback, userState);
        }

        #endregion

        #endregion
      
        #region Transfer Helper Methods

        /// <summary>
        /// Same rules as ValidateTransferArguments, except that both paths are checked by this file
        /// system, since a move never leaves it.
        /// </summary>
        private void ValidateMoveArguments(string directoryPath, IEnumerable filesToMove, string destinationDirectoryPath, TransferOptions options, int threads)
        {
            if(directoryPath==null)
            {
                if(filesToMove==null)
                    throw new ArgumentException("No directory path or files specified to move.");
            }
            else
                c_TDA(directoryPath, "directoryPath");

            c_TDA(destinationDirectoryPath, "destinationDirectoryPath");
            if(options==null)
                throw new ArgumentNullException("options");
            if(threads < 0)
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
        }
        #region MoveFiles

        /// <summary>
        /// Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="filesToMove">Files to be moved.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <param name="threads">The max number of worker threads.</param>
        /// <param name="waitForThreads">Whether the calling thread should be blocked until the transfer operation is completed.</param>
        /// <returns><see cref="FileSystemTransferStatistics"/> object containing information about the move operation.</returns>
        /// <remarks>
        /// <para>If the overwrite and resuming are disabled and the destination directory contains a file with the same name of a file that will be moved to the directory, an exception will be thrown in most cases.
        /// The reason is that the operation translates into RENAME command by the default implementation or some similar method by the overridden implementations based on the underlying file system, but any of those will fail as the directory contains a file with the same name of a file that will be moved.</para>
        /// </remarks>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null and <i>filesToMove</i> is null too, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, IEnumerable filesToMove, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
        {
            ValidateMoveArguments(directoryPath, filesToMove, destinationDirectoryPath, options, threads);

            // Forces move mode on the caller's options object; the change stays on that object
            // after the call returns.
            options.MoveFiles=true;
            // This instance is both source and destination, so TransferFilesInternal treats the
            // request as an in-place move.
            return TransferFilesInternal(this, directoryPath, filesToMove, this, destinationDirectoryPath, options, threads, waitForThreads, c_FAA);
        }

        public FileSystemTransferStatistics MoveFiles(IEnumerable filesToMove, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
        {
            return MoveFiles(null, filesToMove, destinationDirectoryPath, options, threads, waitForThreads);
        }
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
        {
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, threads, waitForThreads);
        }
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, int threads, bool waitForThreads)
        {
            // Defaults used when no options are given: no search condition, and existing
            // destination files are overwritten.
            TransferOptions options=new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="filesToMove">Files to be moved.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>If the overwrite and resuming are disabled and the destination directory contains a file with the same name of a file that will be moved to the directory, an exception will be thrown in most cases.
        /// The reason is that the operation translates into RENAME command by the default implementation or some similar method by the overridden implementations based on the underlying file system, but any of those will fail as the directory contains a file with the same name of a file that will be moved.</para>
        /// </remarks>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null and <i>filesToMove</i> is null too, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, IEnumerable filesToMove, string destinationDirectoryPath, TransferOptions options)
        {
            return MoveFiles(directoryPath, filesToMove, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="filesToMove">Files to be moved.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>filesToMove</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        public FileSystemTransferStatistics MoveFiles(IEnumerable filesToMove, string destinationDirectoryPath, TransferOptions options)
        {
            return MoveFiles(null, filesToMove, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, TransferOptions options)
        {
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="searchPattern">A pattern used for searching items and including them into the list (max length 260 chars; see <see cref="FileSystem.ValidateSearchPattern"/>).</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, string searchPattern)
        {
            TransferOptions options=new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="searchCondition">Defines the conditions used for searching and including files to the list (see <see cref="SearchCondition"/>).</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, SearchCondition searchCondition)
        {
            TransferOptions options=new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="recursive">Indicates whether all sub-directories in the directory located at the <i>directoryPath'</i> should be included in the file list. Valid only if <i>files</i> parameter is null. Default value is false.</param>
        /// <param name="fileExistsResolveAction">A value indicating what to do when a file with the same fully qualified name already exists in the destination directory.</param>
        /// <param name="symlinksResolveAction">A value indicating how to transfer the files and directories that are symbolic links to other files or directories.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
        {
            TransferOptions options=new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, (SearchCondition)null, fileExistsResolveAction, symlinksResolveAction);
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Moves all files in a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath)
        {
            TransferOptions options=new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, 0, false);
        }

        #region Asynchronous MoveFiles

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="filesToMove">Files to be moved.</param>
        /// <param name="destinationRemoteDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <param name="callback">Delegate that encapsulates the method to call after operation completes.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null and <i>filesToMove</i> is null too, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            ValidateMoveArguments(directoryPath, filesToMove, destinationRemoteDirectoryPath, options, 0);

            options.MoveFiles=true;
            // The first argument is this instance. The argument array mirrors
            // TransferFilesInternal with threads 0 and waitForThreads false.
            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, new c_NA(c_LHA), 0, new object[] { this, directoryPath, filesToMove, this, destinationRemoteDirectoryPath, options, 0, false });
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="filesToMove">Files to be moved.</param>
        /// <param name="destinationRemoteDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null and <i>filesToMove</i> is null too, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options, object userState)
        {
            // Overloads without a callback route completion through OnMoveFilesCompleted, so the
            // MoveFilesCompleted event is raised.
            return MoveFilesAsync(directoryPath, filesToMove, destinationRemoteDirectoryPath, options, OnMoveFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="filesToMove">Files to be moved.</param>
        /// <param name="destinationRemoteDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null and <i>filesToMove</i> is null too, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, returns to the caller immediately and finally fires the <see cref="MoveFilesCompleted"/> event. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options)
        {
            return MoveFilesAsync(directoryPath, filesToMove, destinationRemoteDirectoryPath, options, OnMoveFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="filesToMove">Files to be moved.</param>
        /// <param name="destinationRemoteDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <param name="callback">Delegate that encapsulates the method to call after operation completes.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>filesToMove</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return MoveFilesAsync(null, filesToMove, destinationRemoteDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="filesToMove">Files to be moved.</param>
        /// <param name="destinationRemoteDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>filesToMove</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options, object userState)
        {
            return MoveFilesAsync(filesToMove, destinationRemoteDirectoryPath, options, OnMoveFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="filesToMove">Files to be moved.</param>
        /// <param name="destinationRemoteDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>filesToMove</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately, and fires the <see cref="MoveFilesCompleted"/> event after completion. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options)
        {
            return MoveFilesAsync(filesToMove, destinationRemoteDirectoryPath, options, OnMoveFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <param name="callback">Delegate that encapsulates the method to call after operation completes.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            //Args are verified in ValidateMoveArguments
            return MoveFilesAsync(directoryPath, null, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, options, OnMoveFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="options"><see cref="TransferOptions"/> object.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately, and fires the <see cref="MoveFilesCompleted"/> event after completion. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, TransferOptions options)
        {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, options, OnMoveFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="callback">Delegate that encapsulates the method to call after operation completes.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options=new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return MoveFilesAsync(directoryPath, null, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, object userState)
        {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, OnMoveFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty or <i>options</i> is null.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately, and fires the <see cref="MoveFilesCompleted"/> event after completion. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath)
        {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, OnMoveFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="recursive">Indicates whether all sub-directories in the directory located at the <i>directoryPath'</i> should be included in the file list. Valid only if <i>files</i> parameter is null. Default value is false.</param>
        /// <param name="fileExistsResolveAction">A value indicating what to do when a file with the same fully qualified name already exists in the destination directory.</param>
        /// <param name="symlinksResolveAction">A value indicating how to transfer the files and directories that are symbolic links to other files or directories.</param>
        /// <param name="callback">Delegate that encapsulates the method to call after operation completes.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately, and fires the <see cref="MoveFilesCompleted"/> event after completion. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // The first constructor argument is true here, while directory creation during sync
            // passes false (see SynchronizeDirectory).
            TransferOptions options=new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, (SearchCondition)null, fileExistsResolveAction, symlinksResolveAction);
            return MoveFilesAsync(directoryPath, null, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="recursive">Indicates whether all sub-directories in the directory located at the <i>directoryPath'</i> should be included in the file list. Valid only if <i>files</i> parameter is null. Default value is false.</param>
        /// <param name="fileExistsResolveAction">A value indicating what to do when a file with the same fully qualified name already exists in the destination directory.</param>
        /// <param name="symlinksResolveAction">A value indicating how to transfer the files and directories that are symbolic links to other files or directories.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately, and fires the <see cref="MoveFilesCompleted"/> event after completion. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState)
        {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, OnMoveFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="recursive">Indicates whether all sub-directories in the directory located at the <i>directoryPath'</i> should be included in the file list. Valid only if <i>files</i> parameter is null. Default value is false.</param>
        /// <param name="fileExistsResolveAction">A value indicating what to do when a file with the same fully qualified name already exists in the destination directory.</param>
        /// <param name="symlinksResolveAction">A value indicating how to transfer the files and directories that are symbolic links to other files or directories.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately, and fires the <see cref="MoveFilesCompleted"/> event after completion. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
        {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, OnMoveFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="searchCondition">Defines the conditions used for searching and including files to the list (see <see cref="SearchCondition"/>).</param>
        /// <param name="callback">Delegate that encapsulates the method to call after operation completes.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options=new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return MoveFilesAsync(directoryPath, null, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="searchCondition">Defines the conditions used for searching and including files to the list (see <see cref="SearchCondition"/>).</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, SearchCondition searchCondition, object userState)
        {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, searchCondition, OnMoveFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="searchCondition">Defines the conditions used for searching and including files to the list (see <see cref="SearchCondition"/>).</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately, and fires the <see cref="MoveFilesCompleted"/> event after completion. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, SearchCondition searchCondition)
        {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, searchCondition, OnMoveFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="searchPattern">A pattern used for searching items and including them into the list (max length 260 chars; see <see cref="FileSystem.ValidateSearchPattern"/>).</param>
        /// <param name="callback">Delegate that encapsulates the method to call after operation completes.</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options=new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
            return MoveFilesAsync(directoryPath, null, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="searchPattern">A pattern used for searching items and including them into the list (max length 260 chars; see <see cref="FileSystem.ValidateSearchPattern"/>).</param>
        /// <param name="userState">Object that contains information about the async operation.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, string searchPattern, object userState)
        {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, searchPattern, OnMoveFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronous version of <see cref="MoveFiles"/> method. Moves files from a directory to another directory in the same file system.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to remove the files from, i.e. it's the source directory.</param>
        /// <param name="destinationDirectoryPath">Path of the destination directory to move files to.</param>
        /// <param name="searchPattern">A pattern used for searching items and including them into the list (max length 260 chars; see <see cref="FileSystem.ValidateSearchPattern"/>).</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><i>directoryPath</i> is null, <i>destinationDirectoryPath</i> is either null or empty.</exception>
        /// <exception cref="ArgumentException">See the Remarks section for the <paramref name="destinationDirectoryPath"/> parameter in <see cref="FileSystem.c_TDA"/> for the possible error causes. Other possible reasons:
        /// <list type="bullet">
        /// <item><i>directoryPath</i> file name is &quot;.&quot; or empty.</item>
        /// <item><i>filesToMove</i> file name is &quot;.&quot;, &quot;&quot; or many other illegal characters.</item>
        /// <item><i>filesToMove</i> file is not moved, because of an error.</item></list>
        /// </exception>
        /// <remarks>
        /// This method operates asynchronously, therefore, it returns to the caller immediately, and fires the <see cref="MoveFilesCompleted"/> event after completion. Additional info is in the Remarks section for <see cref="MoveFiles"/> methods.
        /// </remarks>
        public Task<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, string searchPattern)
        {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, searchPattern, OnMoveFilesCompleted, null);
        }
        #endregion
        #endregion
        #endregion

        #region Synchronize Helper Methods

        /// <summary>
        /// Mirrors one directory level from fsA into fsB, then recurses into subdirectories present
        /// on both sides. aPath and tfPath are the parent directories that fsA and fsB are returned
        /// to at the end; aDirPath and tfDirPath are the directories handled at this level.
        /// Cancellation is checked per item and ends the walk with
        /// FileSystemOperationCancelledException.
        /// </summary>
        private static void SynchronizeDirectory(FileSystem fsA, FileSystem fsB, string aPath, string aDirPath, string tfPath, string tfDirPath, SyncOptions options, AsyncOperation fsMainOp)
        {
            // The names are crossed over: itemsA collects the listing of fsB (the target), and
            // itemsB collects the listing of fsA (the source). The rest of the method relies on
            // this, so renaming one dictionary means renaming every use.
            Dictionary<string, AbstractFileInfo> itemsA=new Dictionary<string, AbstractFileInfo>();
            Dictionary<string, AbstractFileInfo> itemsB=new Dictionary<string, AbstractFileInfo>();

            // When either flag is set, the side is listed by first calling c_YDA on the directory
            // and then listing with a null path, and the transfers below use bare names instead of
            // full paths.
            bool isFTPA=fsA.c_VDA || fsA.c_HHA;
            bool isFTPB=fsB.c_VDA || fsB.c_HHA;

            FileInfoCollection items;
            if(isFTPB)
            {
                fsB.c_YDA(tfDirPath, fsMainOp);
                items=fsB.c_LDA(null, options.SearchCondition, false, fsMainOp);
            }
            else
                items=fsB.c_LDA(tfDirPath, options.SearchCondition, false, fsMainOp);

            // Symlinks on the target are left out, so they are never compared with source items or
            // deleted. Dictionary.Add throws ArgumentException if two listed items share a Name.
            for(int i=0; i < items.Count; i++)
            {
                AbstractFileInfo itemInfo=items[i];
                if(!itemInfo.IsSymlink)
                    itemsA.Add(itemInfo.Name, itemInfo);
            }

            if(isFTPA)
            {
                fsA.c_YDA(aDirPath, fsMainOp);
                items=fsA.c_LDA(null, options.SearchCondition, false, fsMainOp);
            }
            else
                items=fsA.c_LDA(aDirPath, options.SearchCondition, false, fsMainOp);

            // Each source item is compared by Name against the target listing. This works only
            // because both listings were built from the same directory level.
            for(int i=0; i < items.Count; i++)
            {
                AbstractFileInfo itemInfoFromA=items[i];
                if(fsB.c_JDA() || fsA.c_JDA())
                    throw new FileSystemOperationCancelledException("The operation was cancelled.", itemInfoFromA);

                // Records every source name, symlinks included, so the deletion pass below keeps
                // any target item whose name still exists in the source.
                itemsB.Add(itemInfoFromA.Name, itemInfoFromA);

                string tfItemPath=fsB.CombinePath(tfDirPath, itemInfoFromA.Name);

                AbstractFileInfo itemInfoFromB;
                itemsA.TryGetValue(itemInfoFromA.Name, out itemInfoFromB);

                // The item exists only in the source, so it is created on the target when
                // AllowCreation is set. Otherwise it is skipped.
                if(itemInfoFromB==null)
                {
                    if(options.AllowCreation)
                    {
                        if(itemInfoFromA.IsFile)
                        {
                            AbstractFileInfo sourceFileToTransfer=isFTPA ? null : itemInfoFromA;
                            string sourceFileNameToTransfer=isFTPA ? itemInfoFromA.Name : null;
                            string destinationFileNameToTransfer=isFTPB ? itemInfoFromA.Name : tfItemPath;
                            // Copies a single file with zero offsets on both sides, so the copy
                            // starts from the beginning of the file.
                            fsA.c_WAA(sourceFileToTransfer, sourceFileNameToTransfer, 0, fsB, null, destinationFileNameToTransfer, 0, -1, fsMainOp);
                        }
                        else if(itemInfoFromA.IsDirectory && options.Recursive!=RecursionMode.NonRecursive)
                        {
                            // A missing directory is copied whole by a full transfer. It
                            // overwrites existing files, skips symlinks and runs on the calling
                            // thread (threads 0), so it is finished before the next item is
                            // examined.
                            TransferOptions tmpTransferOptions=new TransferOptions(false, options.Recursive, true, options.SearchCondition, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
                            TransferFilesInternal(fsA, itemInfoFromA.FullName, null, fsB, tfItemPath, tmpTransferOptions, 0, false, fsMainOp);
                        }
                    }
                }
                else
                {
                    if(itemInfoFromA.IsFile)
                    {
                        // A file already on both sides is touched only when AllowResuming is set.
                        // Otherwise it is kept unchanged even if it differs.
                        if(!options.AllowResuming)
                            continue;

                        // A comparer is required only when there is an existing file to compare. A
                        // sync in which every file is new, or one without AllowResuming, runs
                        // without it.
                        FileComparer comparer=options.Comparer;
                        if(comparer==null)
                            throw new FileSystemException("Comparer in SyncOptions is null.", FileSystemExceptionStatus.InvalidOperation);

                        ProgressFileItem proFileItem=FileSystemTransferStatistics.c_VAA(fsMainOp, fsA, itemInfoFromA, null, null, 0, fsB, itemInfoFromB, null, null, 0, -1);//just used for Transfer Event.
                        // Compare takes an array of candidates and returns one result per
                        // candidate; only the single target file is passed here, so index 0 is its
                        // result.
                        FileComparisonResult cr=comparer.Compare(itemInfoFromA, new AbstractFileInfo[] { itemInfoFromB })[0];
                        if(cr==FileComparisonResult.Equal)//skip equal files
                            continue;

                        AbstractFileInfo sourceFileToTransfer=isFTPA ? null : itemInfoFromA;
                        string sourceFileNameToTransfer=isFTPA ? itemInfoFromA.Name : null;
                        string destinationFileNameToTransfer=isFTPB ? itemInfoFromA.Name : tfItemPath;

                        switch(cr)
                        {
                            case FileComparisonResult.NotEqual:
                                proFileItem=FileSystemTransferStatistics.c_VAA(fsMainOp, fsA, sourceFileToTransfer, sourceFileNameToTransfer, null, 0, fsB, null, destinationFileNameToTransfer, null, 0, -1);
                                c_WAA(proFileItem, fsMainOp);
                                break;
                            // Resumes from the length already on the target, using it as the
                            // offset for both source and destination. Example: if the target holds
                            // 4096 bytes, the transfer starts at byte 4096 of both files.
                            case FileComparisonResult.Resumable:
                                proFileItem=FileSystemTransferStatistics.c_VAA(fsMainOp, fsA, sourceFileToTransfer, sourceFileNameToTransfer, null, itemInfoFromB.Length, fsB, null, destinationFileNameToTransfer, null, itemInfoFromB.Length, -1);
                                c_WAA(proFileItem, fsMainOp);
                                break;
                            default: //wont happen at the moment.
                                break;
                        }
                    }
                    else if(itemInfoFromA.IsDirectory && options.Recursive!=RecursionMode.NonRecursive)
                        SynchronizeDirectory(fsA, fsB, aDirPath, itemInfoFromA.FullName, tfDirPath, tfItemPath, options, fsMainOp);
                }
            }

            // Deletion pass: target items whose names are not in the source, which also match the
            // search condition, are removed only when AllowDeletion is set.
            foreach(var item in itemsA.Values)
            {
                if(fsB.c_JDA() || fsA.c_JDA())//Check whether the worker has cancelled.
                    throw new FileSystemOperationCancelledException("The operation was cancelled.", item);

                if(!itemsB.ContainsKey(item.Name) && item.Matches(options.SearchCondition) && options.AllowDeletion)
                {
                    if(item.IsFile)
                    {
                        ProgressFileItem proFileItem=FileSystemTransferStatistics.c_VAA(fsMainOp, fsB, item, null, null, 0, null, null, null, null, 0, -1);
                        c_LJA(new c_O(item.FullName, true, fsMainOp, fsB, proFileItem));
                    }
                    else if(isFTPB)
                        fsB.c_NAA(item.Name, false, options.Recursive, true, null, SymlinksResolveAction.Skip, 0, false, fsMainOp);
                    else
                        fsB.c_NAA(fsB.CombinePath(tfDirPath, item.Name), false, options.Recursive, true, null, SymlinksResolveAction.Skip, 0, false, fsMainOp);
                }
            }

            // Returns each side to its parent directory after c_YDA moved it into this level, so
            // the caller's bare-name operations resolve correctly.
            if(fsB.c_HHA || fsB.c_VDA)
                fsB.c_YDA(tfPath, fsMainOp);
            if(fsA.c_HHA || fsA.c_VDA)
                fsA.c_YDA(aPath, fsMainOp);
        }

        /// <summary>
        /// Synchronizes this file system with a directory on the local disk. The local path is
        /// validated before the DiskFileSystem is created.
        /// </summary>
        public void Synchronize(string sourceDirectory, string localDirectory, bool sourceIsMaster, SyncOptions options)
        {
            FileSystemPath.ValidateLocalPath(localDirectory, "localDirectory");
            Synchronize(this, new DiskFileSystem(), sourceDirectory, localDirectory, sourceIsMaster, options);
        }

        public void Synchronize(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster, SyncOptions options)
        {
            Synchronize(this, destination, sourceDirectory, destDirectory, sourceIsMaster, options);
        }
        #endregion
    }
}
