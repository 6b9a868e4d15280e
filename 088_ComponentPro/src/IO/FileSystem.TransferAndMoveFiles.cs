using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace ComponentPro.IO {
    public abstract partial class FileSystem : System.ComponentModel.Component, c_B {
        #region Public members
        #region Search
		/// <summary>
		/// Begins an asynchronous call to search a directory on the file system.
		/// </summary>
		/// <param name="directoryPath">The path to the directory to be searched for the specified files.</param>
		/// <param name="recursive">Determines whether subdirectories are searched.</param>
		/// <param name="includesFiles">Determines whether files are returned by the synchronous call. </param>
		/// <param name="includesDirectories">Determines whether directories are returned by the synchronous call.</param>
		/// <param name="searchCondition">The condition that determines which files in the specified directory to search. 
		/// The following search conditions are provided by ComponentPro.IO.FileSystem:
		/// ComponentPro.IO.NameSearchCondition - the search condition based on file name. 
		/// ComponentPro.IO.DateTimeSearchCondition - the search condition based on the date and time the file was created, accessed, or modified.
		/// ComponentPro.IO.SizeSearchCondition - the search condition based on file size.
		/// ComponentPro.IO.CompoundSearchCondition - the search condition that combines two or more conditions.
		/// ComponentPro.IO.GenericSearchCondition - the user-defined search condition.</param>
		/// <param name="fileFound">A delegate that receives data read from the file. May be a null reference (Nothing in Visual Basic .NET).</param>
		/// <param name="callback">The System.AsyncCallback to be called when the method completes.</param>
		/// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
		/// <returns></returns>
        public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, RecursionMode recursive, bool includesFiles, bool includesDirectories, SearchCondition searchCondition, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState) {
            // The path is validated before the operation is queued, so an invalid argument throws
            // on the calling thread rather than in the completion callback.
            c_FWB(directoryPath, "directoryPath");
            return c_A.c_VBA<FileInfoCollection>(this, callback, userState, c_NBA, 20, directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound);
        }
		/// <summary>
		/// Begins an asynchronous call to search a directory on the file system.
		/// </summary>
		/// <param name="directoryPath">The path to the directory to be searched for the specified files.</param>
		/// <param name="recursive">Determines whether subdirectories are searched.</param>
		/// <param name="includesFiles">Determines whether files are returned by the synchronous call. </param>
		/// <param name="includesDirectories">Determines whether directories are returned by the synchronous call.</param>
		/// <param name="searchCondition">The condition that determines which files in the specified directory to search. 
		/// The following search conditions are provided by ComponentPro.IO.FileSystem:
		/// ComponentPro.IO.NameSearchCondition - the search condition based on file name. 
		/// ComponentPro.IO.DateTimeSearchCondition - the search condition based on the date and time the file was created, accessed, or modified.
		/// ComponentPro.IO.SizeSearchCondition - the search condition based on file size.
		/// ComponentPro.IO.CompoundSearchCondition - the search condition that combines two or more conditions.
		/// ComponentPro.IO.GenericSearchCondition - the user-defined search condition.</param>
		/// <param name="fileFound">A delegate that receives data read from the file. May be a null reference (Nothing in Visual Basic .NET).</param>
		/// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
		/// <returns></returns>
        public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, RecursionMode recursive, bool includesFiles, bool includesDirectories, SearchCondition searchCondition, FileFoundDelegate fileFound, object userState) {
            // The default callback raises the search completed event on this instance.
            return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnSearchCompleted), userState);
        }
		/// <summary>
		/// Begins an asynchronous call to search a directory on the file system.
		/// </summary>
		/// <param name="directoryPath">The path to the directory to be searched for the specified files.</param>
		/// <param name="recursive">Determines whether subdirectories are searched.</param>
		/// <param name="includesFiles">Determines whether files are returned by the synchronous call. </param>
		/// <param name="includesDirectories">Determines whether directories are returned by the synchronous call.</param>
		/// <param name="searchCondition">The condition that determines which files in the specified directory to search. 
		/// The following search conditions are provided by ComponentPro.IO.FileSystem:
		/// ComponentPro.IO.NameSearchCondition - the search condition based on file name. 
		/// ComponentPro.IO.DateTimeSearchCondition - the search condition based on the date and time the file was created, accessed, or modified.
		/// ComponentPro.IO.SizeSearchCondition - the search condition based on file size.
		/// ComponentPro.IO.CompoundSearchCondition - the search condition that combines two or more conditions.
		/// ComponentPro.IO.GenericSearchCondition - the user-defined search condition.</param>
		/// <param name="fileFound">A delegate that receives data read from the file. May be a null reference (Nothing in Visual Basic .NET).</param>
		/// <returns></returns>
        public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, RecursionMode recursive, bool includesFiles, bool includesDirectories, SearchCondition searchCondition, FileFoundDelegate fileFound) {
            return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnSearchCompleted), null);
        }
        #endregion

        #region Transfer
        /// <summary>
        /// Connects and authenticates the specified file system if it is a remote file system that is not yet authenticated.
        /// </summary>
        /// <param name="fileSystem">The file system to connect.</param>
        /// <param name="connectionParameters">The array of parameters required for a connection of the file system. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="authenticationParameters">The array of parameters required for an authenticated connection of the file system. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns>True is the file system is connected successfully, otherwise false if the file system is not a remote file system or is already connected</returns>
        internal static bool ConnectAndAuthenticate(FileSystem fileSystem, object[] connectionParameters, object[] authenticationParameters) {
            // A file system that is not remote has nothing to connect, so the method returns false
            // and the caller treats it as not opened by this call.
            IRemoteFileSystem remoteFileSystem = fileSystem as IRemoteFileSystem;
            if (remoteFileSystem == null)
                return false;

            // An already authenticated file system is left as it is and also yields false; true is
            // returned only when this call opened the connection itself.
            if (!remoteFileSystem.IsAuthenticated) {
                // An empty array counts the same as null, and the file system's own stored
                // connection parameters are used instead.
                if (connectionParameters != null && connectionParameters.Length > 0)
                    remoteFileSystem.Connect(connectionParameters);
                else
                    remoteFileSystem.Connect(remoteFileSystem.GetConnectionParameters());

                // Authentication is guarded separately because a failure here would otherwise
                // leave a connection that is open but not authenticated.
                try {
                    // An empty array counts the same as null, and the stored authentication
                    // parameters are used instead.
                    if (authenticationParameters != null && authenticationParameters.Length > 0)
                        remoteFileSystem.Authenticate(authenticationParameters);
                    else
                        remoteFileSystem.Authenticate(remoteFileSystem.GetAuthenticationParameters());
                    return true;
                } catch {
                    // Disconnect before rethrowing so a failed login does not leave the connection
                    // open. A failure inside Connect itself propagates without this cleanup.
                    remoteFileSystem.Disconnect();
                    throw;
                }
            }
            return false;
        }

        /// <summary>
        /// Fetches the base directory at most once per call site. The ref argument acts as the
        /// cache, and null means it has not been fetched yet.
        /// </summary>
        private static string GetBaseDirectory(FileSystem fileSystem, ref string baseDirectory, AsyncOperation asyncOperation) {
            if (baseDirectory == null) {
                try {
                    baseDirectory = fileSystem.c_SUB(asyncOperation);
                } catch {
                    // An empty string instead of null marks the lookup as done, so a failing
                    // lookup is not retried on the next call, and combining with it leaves the
                    // relative path unchanged.
                    baseDirectory = "";
                }
            }
            return baseDirectory;
        }

        /// <summary>
        /// Transfers the specified files between the source file system on the source computer and the destination file system on the destination computer.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceBaseDirectoryPath">The path to the base directory containing the files to be transferred. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="sourceFilesToTransfer">Contains a collection of files to be transferred. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationFileSystem">The destination file system.</param>
        /// <param name="destinationDirectoryPath">The path to a directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be transferred as well as the behavior of the transfer operation.</param>
        /// <param name="threads">The maximum number of threads used to transfer the files. To use a single thread, set this parameter to zero.</param>
        /// <param name="waitForThreads">True to block the current thread until all threads have completed; otherwise, false.</param>
        /// <param name="asyncOperation">The asynchronous operation.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files transferred.</returns>
        internal static FileSystemTransferStatistics TransferFilesCore(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads, AsyncOperation asyncOperation) {
            // The base path and the search condition kept in options are adjusted together, so any
            // wildcard mask in the path can end up in the search condition. This must run before
            // options is read below.
            if (sourceBaseDirectoryPath != null)
                FileSystemPath.c_L0B(ref sourceBaseDirectoryPath, sourceFileSystem.DirectorySeparators, ref options.c_Q7B, options.SearchConditionCombinedWithMasksInSourcePath);
            // The flag is set only for a move whose source and destination are the same instance.
            // It governs the c_NYB call, the creation of the destination directory and the flag on
            // the next line.
            options.c_M7B = sourceFileSystem == destinationFileSystem && options.MoveFiles;
            // This flag can hold only when the flag above holds and the search condition is either
            // absent or a NameSearchCondition for which c_CAC returns true.
            options.c_N3B = options.c_M7B && (options.SearchCondition == null || (options.SearchCondition is NameSearchCondition && ((NameSearchCondition)options.SearchCondition).c_CAC()));
            if (!options.c_M7B)
                c_NYB(sourceFileSystem, destinationFileSystem);

            // The context is built for multithreaded use only when threads is above zero, and
            // threads of zero means the work runs inline on this thread.
            c_CE context = new c_CE(threads > 0);
            context.c_EAC.c_Q7 = options;
            context.c_EAC.c_F8B.c_Q7 = options;
            // The options object is stored both on the context and on the statistics object, so
            // both read the same flags that were set above.
            context.c_EAC.c_F8B.c_QD = c_QD.A;

            context.c_EAC.c_LBA = asyncOperation;

            context.c_EAC.c_FAC = Transferrer.c_KE.c_GAC(sourceFileSystem, destinationFileSystem);

            // The result records whether this call opened the source connection. It decides
            // whether the base directory is stored for the source and is later handed to the
            // worker threads.
            bool sourceConnected = ConnectAndAuthenticate(sourceFileSystem, options.SrcConnectionParameters, options.SrcAuthenticationParameters);
            string sourceBaseDirectory = null;
            if (sourceBaseDirectoryPath != null) {
                // A relative source path is resolved against the source file system's base
                // directory, which is fetched here only when it is needed.
                if (!sourceFileSystem.IsPathRooted(sourceBaseDirectoryPath))
                    sourceBaseDirectoryPath = sourceFileSystem.CombinePath(GetBaseDirectory(sourceFileSystem, ref sourceBaseDirectory, asyncOperation), sourceBaseDirectoryPath);
                // Only disk paths containing ".." are normalized. For example, "C:\a\..\b" becomes
                // "C:\b" before it is used as the base for relative names.
                if (sourceFileSystem is DiskFileSystem && sourceBaseDirectoryPath.IndexOf("..") != -1)
                    sourceBaseDirectoryPath = System.IO.Path.GetFullPath(sourceBaseDirectoryPath);
            }

            bool destinationConnected = ConnectAndAuthenticate(destinationFileSystem, options.DestConnectionParameters, options.DestAuthenticationParameters);
            string destinationBaseDirectory = null;
            // A relative destination path is resolved against the destination's base directory in
            // the same way as the source.
            if (destinationFileSystem != null && destinationDirectoryPath != null && !destinationFileSystem.IsPathRooted(destinationDirectoryPath))
                destinationDirectoryPath = destinationFileSystem.CombinePath(GetBaseDirectory(destinationFileSystem, ref destinationBaseDirectory, asyncOperation), destinationDirectoryPath);

            // Both base directories are fetched even when the given paths were already rooted.
            // Because of the ref cache, each file system is queried at most once per transfer.
            GetBaseDirectory(sourceFileSystem, ref sourceBaseDirectory, asyncOperation);
            if (destinationFileSystem != null)
                GetBaseDirectory(destinationFileSystem, ref destinationBaseDirectory, asyncOperation);

            context.c_E8B = sourceBaseDirectory;
            context.c_JAC = destinationBaseDirectory;

            context.c_EAC.c_Q8B = sourceFileSystem;
            context.c_EAC.c_KAC = sourceBaseDirectoryPath;
            // This is null when this call made the connection, and otherwise it is the base
            // directory that was fetched.
            context.c_EAC.c_H8B = sourceConnected ? null : sourceBaseDirectory;
            context.c_EAC.c_MAC = destinationFileSystem;
            context.c_EAC.c_LAC = destinationDirectoryPath;
            // This is null when this call made the connection, and otherwise it is the base
            // directory that was fetched.
            context.c_EAC.c_NAC = destinationConnected ? null : destinationBaseDirectory;

            context.c_OAC(threads, false);

            // The source is registered with c_OD.B and the destination with c_OD.A. When both are
            // the same instance it is registered only once, as the source.
            sourceFileSystem.c_XXB(c_OD.B, context.c_EAC.c_F8B);
            if (sourceFileSystem != destinationFileSystem)
                destinationFileSystem.c_XXB(c_OD.A, context.c_EAC.c_F8B);

            try {
                // This builds the list of items to transfer from the base path and/or the given
                // file list before any file is processed.
                context.c_EAC.c_F8B.c_X3B(sourceFileSystem, destinationFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationDirectoryPath, options.RetainFileList, asyncOperation);

                // Notify the source file system
                FileSystemProgressEventArgs progressArgs = new FileSystemProgressEventArgs(asyncOperation, TransferState.DirectoryStructureBuilt, context.c_EAC.c_F8B);
                // The same event args object is raised on both file systems, so a handler on
                // either one can set Skip.
                sourceFileSystem.OnProgress(progressArgs);

                // Notify the destination file system
                if (destinationFileSystem != sourceFileSystem) {
                    // Raised only when the destination is a different instance, so a single file
                    // system does not receive the event twice.
                    destinationFileSystem.OnProgress(progressArgs);
                }
                // If Skip is set, the statistics are returned at once and no file is transferred.
                if (progressArgs.Skip)
                    return context.c_EAC.c_F8B;

                // It is possible that the source directory contains no files. In such cases, the destination directory is not created automatically. To cover this case, do the following.
                if (!options.c_M7B && destinationDirectoryPath.Length > 0) {
                    ProgressFileItem directoryItem = new ProgressFileItem();
                    directoryItem.DestinationFileInfo = destinationFileSystem.CreateFileInfo(destinationDirectoryPath, FileAttributes.Directory, -1, DateTime.MinValue);
                    directoryItem.Owner = context.c_EAC.c_F8B.FileList;
                    c_C5B(new c_XD(destinationDirectoryPath, false, asyncOperation, destinationFileSystem, directoryItem, true));
                }

                // When threads is zero, every item is processed inline on the calling thread.
                if (threads == 0) {
                    TransferThreadInfo threadInfo = new TransferThreadInfo();
                    // Process files
                    ProgressFileItem item;
                    // The loop ends when c_R2B returns null. Cancellation is checked on both file
                    // systems before each item, and the exception carries the item that was about
                    // to be processed.
                    while ((item = context.c_EAC.c_F8B.c_R2B()) != null) {
                        // Check if the current transfer operation is cancelled.
                        if (destinationFileSystem.c_HYB() || sourceFileSystem.c_HYB())
                            throw new FileSystemOperationCancelledException("The operation was cancelled.", item);
                        context.c_QAC(item, threadInfo, true, false);
                    }
                } else {

                    // With multiple threads, the flags and connection results are set on the
                    // context before the workers are resumed, so that they see these values.
                    context.c_EAC.c_RAC = true;
                    context.c_SAC = sourceConnected;
                    context.c_TAC = destinationConnected;

                    // This resumes the worker threads. From here on they consume the item list set
                    // up above.
                    context.c_EAC.c_HLB.ResumeAll();

                    // Wait for all threads to finish
                    if (waitForThreads)
                        context.c_UAC.WaitOne();
                }
                return context.c_EAC.c_F8B;
            } catch (Exception e) {
                // The exception is recorded on the statistics object, which the context shares,
                // before it is rethrown.
                context.c_EAC.c_F8B.LastException = e;
                throw;
            } finally {
                // Only the inline path cleans up the context here. With worker threads, cleanup is
                // not done on this thread, because the workers may still be running.
                if (threads == 0)
                    context.c_VAC();
            }
        }

        /// <summary>
        /// Transfers the specified files between the source file system on the source computer and the destination file system on the destination computer.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceBaseDirectoryPath">The path to the base directory containing the files to be transferred. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="sourceFilesToTransfer">Contains a collection of files to be transferred. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationFileSystem">The destination file system.</param>
        /// <param name="destinationDirectoryPath">The path to a directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be transferred as well as the behavior of the transfer operation.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files transferred.</returns>
        public static FileSystemTransferStatistics TransferFiles(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {
            return TransferFiles(sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
        }
        /// <summary>
        /// Transfers the specified files between the source file system on the source computer and the destination file system on the destination computer.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFilesToTransfer">Contains a collection of files to be transferred.</param>
        /// <param name="destinationFileSystem">The destination file system.</param>
        /// <param name="destinationDirectoryPath">The path to a directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be transferred as well as the behavior of the transfer operation.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files transferred.</returns>
        public static FileSystemTransferStatistics TransferFiles(FileSystem sourceFileSystem, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {
            return TransferFiles(sourceFileSystem, null, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
        }
        /// <summary>
        /// Transfers the specified files between the source file system on the source computer and the destination file system on the destination computer using multiple threads to significantly improve performance.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceBaseDirectoryPath">The path to the base directory containing the files to be transferred. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="sourceFilesToTransfer">Contains a collection of files to be transferred. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationFileSystem">The destination file system.</param>
        /// <param name="destinationDirectoryPath">The path to a directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be transferred as well as the behavior of the transfer operation.</param>
        /// <param name="threads">The maximum number of threads used to transfer the files. To use a single thread, set this parameter to zero.</param>
        /// <param name="waitForThreads">True to block the current thread until all threads have completed; otherwise, false.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files transferred.</returns>
        public static FileSystemTransferStatistics TransferFiles(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
            CheckTransferArguments(sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, threads);
            return TransferFilesCore(sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, sourceFileSystem.c_ABA);
        }

        private static void CheckTransferArguments(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads) {
            if (sourceFileSystem == null)
                throw new ArgumentNullException("sourceFileSystem");
            // At least one of the base directory path and the file list must be given, and a base
            // path that is given is validated.
            if (sourceBaseDirectoryPath == null) {
                if (sourceFilesToTransfer == null)
                    throw new ArgumentException("No source directory path or files specified to transfer.");
            } else
                sourceFileSystem.c_FWB(sourceBaseDirectoryPath, "sourceBaseDirectoryPath");
            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");
            // The destination path is always validated, even when the source is only a file list.
            destinationFileSystem.c_FWB(destinationDirectoryPath, "destinationDirectoryPath");
            if (options == null)
                throw new ArgumentNullException("options");
            // Zero is valid and selects single-threaded processing, and only negative counts are
            // rejected.
            if (threads < 0)
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
        }

        /// <summary>
        /// Begins an asynchronous call to transfer the specified files between the source file system and the destination file system.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from where the file or files will be transferred.</param>
        /// <param name="sourceBaseDirectoryPath">The path to the base directory containing the files to be transferred. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="sourceFilesToTransfer">Contains a collection of files to be transferred. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationFileSystem">The destination file system where the file or files will be transferred.</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be transferred as well as the behavior of the transfer operation.</param>
        /// <param name="callback">The System.AsyncCallback to be called when the method completes.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public static ExtendedAsyncResult<FileSystemTransferStatistics> TransferFilesAsync(FileSystem sourceFileSystem, string sourceBaseDirectoryPath, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // The thread count passed here is always zero, so the asynchronous call uses a single
            // worker thread.
            CheckTransferArguments(sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0);
            return c_A.c_VBA<FileSystemTransferStatistics>(null, callback, userState, c_NBA, 0,
                        sourceFileSystem, sourceBaseDirectoryPath, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options);
        }
        /// <summary>
        /// Begins an asynchronous call to transfer the specified files between the source file system and the destination file system.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from where the file or files will be transferred.</param>
        /// <param name="sourceFilesToTransfer">Contains a collection of files to be transferred. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationFileSystem">The destination file system where the file or files will be transferred.</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be transferred as well as the behavior of the transfer operation.</param>
        /// <param name="callback">The System.AsyncCallback to be called when the method completes.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public static ExtendedAsyncResult<FileSystemTransferStatistics> TransferFilesAsync(FileSystem sourceFileSystem, IEnumerable sourceFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            return TransferFilesAsync(sourceFileSystem, null, sourceFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, callback, userState);
        }

        private void CheckMoveArguments(string directoryPath, IEnumerable filesToMove, string destinationDirectoryPath, TransferOptions options, int threads) {
            // At least one of the directory path and the file list must be given, and a directory
            // path that is given is validated.
            if (directoryPath == null) {
                if (filesToMove == null)
                    throw new ArgumentException("No directory path or files specified to move.");
            } else
                c_FWB(directoryPath, "directoryPath");

            c_FWB(destinationDirectoryPath, "destinationDirectoryPath");
            if (options == null)
                throw new ArgumentNullException("options");
            if (threads < 0)
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
        }
        #region MoveFiles
        /// <summary>
        /// Moves the specified files between this file system and another using multiple threads to significantly improve performance.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="filesToMove">Contains a collection of files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the destination directory.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <param name="threads">The maximum number of threads used to move the files. The default value is 4.</param>
        /// <param name="waitForThreads">true to block the current thread until all threads have completed; otherwise, false.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, IEnumerable filesToMove, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
            CheckMoveArguments(directoryPath, filesToMove, destinationDirectoryPath, options, threads);
            // This writes to the caller's options object, so an instance reused later for a copy
            // still has MoveFiles set.
            options.MoveFiles = true;
            // Passing this instance as both source and destination makes the same-file-system move
            // flags apply in TransferFilesCore.
            return TransferFilesCore(this, directoryPath, filesToMove, this, destinationDirectoryPath, options, threads, waitForThreads, c_ABA);
        }
        /// <summary>
        /// Moves the specified files between this file system and another using multiple threads to significantly improve performance.
        /// </summary>
        /// <param name="filesToMove">Contains a collection of files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the destination directory.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <param name="threads">The maximum number of threads used to move the files. The default value is 4.</param>
        /// <param name="waitForThreads">true to block the current thread until all threads have completed; otherwise, false.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public FileSystemTransferStatistics MoveFiles(IEnumerable filesToMove, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
            return MoveFiles(null, filesToMove, destinationDirectoryPath, options, threads, waitForThreads);
        }
        /// <summary>
        /// Moves the specified files between this file system and another using multiple threads to significantly improve performance.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <param name="threads">The maximum number of threads used to move the files. The default value is 4.</param>
        /// <param name="waitForThreads">true to block the current thread until all threads have completed; otherwise, false.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Moves the specified files between this file system and another using multiple threads to significantly improve performance.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="threads">The maximum number of threads used to move the files. The default value is 4.</param>
        /// <param name="waitForThreads">true to block the current thread until all threads have completed; otherwise, false.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public  FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, int threads, bool waitForThreads) {
            // Unless options are given, files already present at the destination are overwritten.
            TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, threads, waitForThreads);
        }
        /// <summary>
        /// Moves the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="filesToMove">Contains a collection of files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, IEnumerable filesToMove, string destinationDirectoryPath, TransferOptions options) {
            return MoveFiles(directoryPath, filesToMove, destinationDirectoryPath, options, 0, false);
        }
        /// <summary>
        /// Moves the specified files between this file system and another.
        /// </summary>
        /// <param name="filesToMove">Contains a collection of files to move.</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public FileSystemTransferStatistics MoveFiles(IEnumerable filesToMove, string destinationDirectoryPath, TransferOptions options) {
            return MoveFiles(null, filesToMove, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Moves the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to move.  May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, TransferOptions options) {
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Moves the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to move.  May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="searchPattern">A file or directory name that contains search wildcards (* and ?). A value of null causes all files in directoryPath to be moved. A filename with no wildcards is an exact match.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, string searchPattern) {
            TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, 0, false);
        }
        /// <summary>
        /// Moves the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to move.  May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="searchCondition">Condition to determine which files in the specified directory and its subdirectories to move. A null reference (Nothing in Visual Basic .NET) causes all files to be moved.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, SearchCondition searchCondition) {
            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, 0, false);
        }
        /// <summary>
        /// Moves the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to move.  May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="recursive">Determines whether to perform a recursive move including all child directories.</param>
        /// <param name="fileExistsResolveAction">Specifies how existing files in the destination file system are handled when the source file already exists.</param>
        /// <param name="symlinksResolveAction">Gets or sets the state that specifies how symbolic links are handled.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction) {
            // A recursive move searches at any depth including the base directory, and a
            // non-recursive move does not descend into subdirectories.
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.AnyDepthInclusive : RecursionMode.None, true, (SearchCondition)null, fileExistsResolveAction, symlinksResolveAction);
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Moves the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to move.  May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <returns>A FileSystemTransferStatistics value that provides information about the number of bytes and the number of files moved.</returns>
        public FileSystemTransferStatistics MoveFiles(string directoryPath, string destinationDirectoryPath) {
            TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return MoveFiles(directoryPath, null, destinationDirectoryPath, options, 0, false);
        }
        #endregion

        #region MoveFilesAsync
        /// <summary>
        /// Occurs when an asynchronous move operation completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> MoveFilesCompleted {
            // The synchronized accessors lock on this instance, so concurrent add and remove calls
            // do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                al = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(al, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                al = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(al, value);
            }
        }

        /// <summary>
        /// Raises the OnMoveFilesCompleted event.
        /// </summary>
        /// <param name="sender">An System.Object that contains a reference to the control making the call.</param>
        /// <param name="e">A ComponentPro.IO.FileSystemTransferStatisticsAsyncCompletedEventArgs which returns the result of the last asynchronous call. 
        /// If the underlying ComponentPro.IO.ExtendedAsyncResult instance represents a synchronous operation, use the ExtendedAsyncCompletedEventArgs.Exception
        /// property to get the exception occurred during the operation, and the ExtendedAsyncCompletedEventArgs.Cancelled property to get whether
        /// the operation was cancelled. A null reference (Nothing in Visual Basic .NET) means that the ExtendedAsyncResult instance passed to
        /// the callback method is returned the synchronous API.</param>
        protected virtual void OnMoveFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
            // Copying to a local means that a handler removed on another thread between the check
            // and the call cannot cause a null invocation.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = al;
            if (handler != null)
                handler(sender, e);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="filesToMove">Contains a collection of files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationRemoteDirectoryPath">The path to the destination directory.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <param name="callback">The System.AsyncCallback to be called when the method completes.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            CheckMoveArguments(directoryPath, filesToMove, destinationRemoteDirectoryPath, options, 0);
            // This writes to the caller's options object before the operation is queued.
            options.MoveFiles = true;
            // The thread count is fixed at zero and waitForThreads at false, so the background
            // operation runs the move on a single thread.
            return c_A.c_VBA<FileSystemTransferStatistics>(this, callback, userState, c_NBA, 0, this, directoryPath, filesToMove, this, destinationRemoteDirectoryPath, options, 0, false);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="filesToMove">Contains a collection of files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationRemoteDirectoryPath">The path to the destination directory.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options, object userState) {
            return MoveFilesAsync(directoryPath, filesToMove, destinationRemoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="filesToMove">Contains a collection of files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationRemoteDirectoryPath">The path to the destination directory.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options) {
            return MoveFilesAsync(directoryPath, filesToMove, destinationRemoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), null);
        }

        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="filesToMove">Contains a collection of files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationRemoteDirectoryPath">The path to the destination directory.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <param name="callback">The System.AsyncCallback to be called when the method completes.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            return MoveFilesAsync(null, filesToMove, destinationRemoteDirectoryPath, options, callback, userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="filesToMove">Contains a collection of files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationRemoteDirectoryPath">The path to the destination directory.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options, object userState) {
            return MoveFilesAsync(filesToMove, destinationRemoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="filesToMove">Contains a collection of files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationRemoteDirectoryPath">The path to the destination directory.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(IEnumerable filesToMove, string destinationRemoteDirectoryPath, TransferOptions options) {
            return MoveFilesAsync(filesToMove, destinationRemoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), null);
        }

        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <param name="callback">The System.AsyncCallback to be called when the method completes.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            return MoveFilesAsync(directoryPath, null, destinationDirectoryPath, options, callback, userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, TransferOptions options, object userState) {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="options">An option object that specifies to search conditions for files to be moved as well as the behavior of the move operation.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, TransferOptions options) {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), null);
        }

        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to move.  May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="callback">The System.AsyncCallback to be called when the method completes.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Unless options are given, files already present at the destination are overwritten.
            TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return MoveFilesAsync(directoryPath, null, destinationDirectoryPath, options, callback, userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to move.  May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, object userState) {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to move.  May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath) {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), null);
        }

        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to move.  May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="recursive">Determines whether to perform a recursive move including all child directories.</param>
        /// <param name="fileExistsResolveAction">Specifies how existing files in the destination file system are handled when the source file already exists.</param>
        /// <param name="symlinksResolveAction">Gets or sets the state that specifies how symbolic links are handled.</param>
        /// <param name="callback">The System.AsyncCallback to be called when the method completes.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // A recursive move searches at any depth including the base directory, and a
            // non-recursive move does not descend into subdirectories.
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.AnyDepthInclusive : RecursionMode.None, true, (SearchCondition)null, fileExistsResolveAction, symlinksResolveAction);
            return MoveFilesAsync(directoryPath, null, destinationDirectoryPath, options, callback, userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="recursive">Determines whether to perform a recursive move including all child directories.</param>
        /// <param name="fileExistsResolveAction">Specifies how existing files in the destination file system are handled when the source file already exists.</param>
        /// <param name="symlinksResolveAction">Gets or sets the state that specifies how symbolic links are handled.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState) {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="recursive">Determines whether to perform a recursive move including all child directories.</param>
        /// <param name="fileExistsResolveAction">Specifies how existing files in the destination file system are handled when the source file already exists.</param>
        /// <param name="symlinksResolveAction">Gets or sets the state that specifies how symbolic links are handled.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction) {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), null);
        }

        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="searchCondition">Condition to determine which files in the specified directory and its subdirectories to move. A null reference (Nothing in Visual Basic .NET) causes all files to be moved.</param>
        /// <param name="callback">The System.AsyncCallback to be called when the method completes.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return MoveFilesAsync(directoryPath, null, destinationDirectoryPath, options, callback, userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="searchCondition">Condition to determine which files in the specified directory and its subdirectories to move. A null reference (Nothing in Visual Basic .NET) causes all files to be moved.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, SearchCondition searchCondition, object userState) {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="searchCondition">Condition to determine which files in the specified directory and its subdirectories to move. A null reference (Nothing in Visual Basic .NET) causes all files to be moved.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, SearchCondition searchCondition) {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), null);
        }

        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="searchPattern">A file or directory name that contains search wildcards (* and ?). A value of null causes all files in directoryPath to be moved. A filename with no wildcards is an exact match.</param>
        /// <param name="callback">The System.AsyncCallback to be called when the method completes.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
            return MoveFilesAsync(directoryPath, null, destinationDirectoryPath, options, callback, userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="searchPattern">A file or directory name that contains search wildcards (* and ?). A value of null causes all files in directoryPath to be moved. A filename with no wildcards is an exact match.</param>
        /// <param name="userState">The user-defined object passed to the method. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, string searchPattern, object userState) {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), userState);
        }
        /// <summary>
        /// Begins an asynchronous call to move the specified files between this file system and another.
        /// </summary>
        /// <param name="directoryPath">The path to the base directory containing the files to be moved. May be a null reference (Nothing in Visual Basic .NET).</param>
        /// <param name="destinationDirectoryPath">The path to the directory in the destination file system.</param>
        /// <param name="searchPattern">A file or directory name that contains search wildcards (* and ?). A value of null causes all files in directoryPath to be moved. A filename with no wildcards is an exact match.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> MoveFilesAsync(string directoryPath, string destinationDirectoryPath, string searchPattern) {
            return MoveFilesAsync(directoryPath, destinationDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnMoveFilesCompleted), null);
        }
        #endregion

        #endregion
        #endregion
    }
}
