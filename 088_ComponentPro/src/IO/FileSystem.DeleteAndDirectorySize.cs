using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using ComponentPro.Threading;
using System.ComponentModel;
using ComponentPro.Diagnostics;

namespace ComponentPro.IO
{
    /// <summary>
    /// The <see cref="FileSystem"/> class is the abstract base class 
    /// for <see cref="ComponentPro.IO.DirectFileSystem"/> and 
    /// <see cref="ComponentPro.Net.FtpFileSystem"/> classes.
    /// </summary>
    public abstract partial class FileSystem : System.ComponentModel.Component, IAsyncOperationOwner
    {
        /// <summary>
        /// Each subclass decides how progress is shown. The value is labelled in KB, and the async
        /// operation it is given may be null.
        /// </summary>
        internal abstract void DisplayProgress(string operationName, ProgressFileItem progressInKB, AsyncOperation asyncOp);

        #region Copy

        #region CopyFromAsync

        #region Source Stream and dest AbstractFileInfo

        /// <overloads>Copies specified <paramref name="length" /> bytes from source stream starting from <paramref name="sourceOffset" />
        /// to destination file starting from <paramref name="destinationOffset" />.</overloads>
        /// <summary>
        /// Copies specified <paramref name="length" /> bytes from source stream offset to destination file 
        /// starting from specified offsets.
        /// </summary>
        /// <param name="source">The <see cref="System.IO.Stream" /> object to read data from.</param>
        /// <param name="sourceOffset">The position in the input stream where the read operation begins.</param>
        /// <param name="destinationFile">The destination file.</param>
        /// <param name="destinationOffset">The position in the destination stream where the write operation begins.</param>
        /// <param name="length">The number of bytes to copy from source and write to the current stream.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> CopyFromAsync(System.IO.Stream source, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length, object userState)
        {
            // The overload without a callback raises CopyFromCompleted through
            // OnCopyFromCompleted.
            return CopyFromAsync(source, sourceOffset, destinationFile, destinationOffset, length, OnCopyFromCompleted, userState);
        }

        /// <summary>
        /// Copies specified <paramref name="length" /> bytes from source stream offset to destination file 
        /// starting from specified offsets.
        /// </summary>
        /// <param name="source">The <see cref="System.IO.Stream" /> object to read data from.</param>
        /// <param name="sourceOffset">The position in the input stream where the read operation begins.</param>
        /// <param name="destinationFile">The destination file.</param>
        /// <param name="destinationOffset">The position in the destination stream where the write operation begins.</param>
        /// <param name="length">The number of bytes to copy from source and write to the current stream.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> CopyFromAsync(System.IO.Stream source, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length)
        {
            // This is the same as the overload above with no user state, so handlers get null as
            // the user state.
            return CopyFromAsync(source, sourceOffset, destinationFile, destinationOffset, length, OnCopyFromCompleted, null);
        }

        #endregion

        #region Source Stream and dest file path

        /// <overloads>Copies all input stream to destination file.</overloads>
        /// <summary>
        /// Copies all input stream to destination file.
        /// </summary>
        /// <param name="source">The <see cref="System.IO.Stream" /> object to read data from.</param>
        /// <param name="destFilePath">The full path of the file, to write input stream to.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}" /> delegate, which will be executed when the operation is completed.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> CopyFromAsync(System.IO.Stream source, string destFilePath,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // The stream is checked here, on the caller's thread, so a bad argument throws at once
            // and not later inside the background worker.
            if (source == null)
                throw new ArgumentNullException("source");
            // The destination path is also checked before queuing, so the caller gets the
            // exception directly and the completion event does not carry it.
            CheckPathNotNull(destFilePath, "destFilePath");
            // The argument array is positional and has the same layout as the ranged overload
            // below: source, source offset, this, null, destination path, destination offset,
            // length. Here both offsets are 0 and length is -1, which this overload's docs
            // describe as copying the whole input stream. Keep the order and the long types (0L,
            // -1L) as they are. Boxed ints in their place would not unbox as long on the worker
            // side.
            return AsyncRunner.RunAsyncOnThreadPool<long>(this, callback, userState, new AsyncWorker(ExecuteAsyncOperation), 23,
                new object[] { source, 0L, this, null, destFilePath, 0L, -1L });
        }

        /// <summary>
        /// Copies all input stream to destination file.
        /// </summary>
        /// <param name="source">The <see cref="System.IO.Stream" /> object to read data from.</param>
        /// <param name="destFilePath">The full path of the file, to write input stream to.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> CopyFromAsync(System.IO.Stream source, string destFilePath, object userState)
        {
            // Completion goes to OnCopyFromCompleted, which raises the CopyFromCompleted event for
            // subscribers.
            return CopyFromAsync(source, destFilePath, OnCopyFromCompleted, userState);
        }

        /// <summary>
        /// Copies all input stream to destination file.
        /// </summary>
        /// <param name="source">The <see cref="System.IO.Stream" /> object to read data from.</param>
        /// <param name="destFilePath">The full path of the file, to write input stream to.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> CopyFromAsync(System.IO.Stream source, string destFilePath)
        {
            // With no callback and no user state, handlers of CopyFromCompleted receive null as
            // the user state.
            return CopyFromAsync(source, destFilePath, OnCopyFromCompleted, null);
        }

        /// <overloads>Copies specified <paramref name="length" /> bytes from source stream starting from <paramref name="sourceOffset" />
        /// to destination file starting from <paramref name="destinationOffset" />.</overloads>
        /// <summary>
        /// Copies specified <paramref name="length" /> bytes from source stream offset to destination file 
        /// starting from specified offsets.
        /// </summary>
        /// <param name="source">The <see cref="System.IO.Stream" /> object to read data from.</param>
        /// <param name="sourceOffset">The position in the input stream where the read operation begins.</param>
        /// <param name="destFilePath">The full path of the file, to write input stream to.</param>
        /// <param name="destinationOffset">The position in the destination stream where the write operation begins.</param>
        /// <param name="length">The number of bytes to copy from source and write to the current stream.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}" /> delegate, which will be executed when the operation is completed.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> CopyFromAsync(System.IO.Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length,
           ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // All arguments are validated synchronously, before any thread-pool work is queued.
            if (source == null)
                throw new ArgumentNullException("source");
            CheckPathNotNull(destFilePath, "destFilePath");
            // A negative destination offset is rejected here. Zero is allowed and means writing
            // starts at the beginning of the file.
            if (destinationOffset < 0)
                throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");
            // The source offset and length go through the shared file-offset check, so the rules
            // for them match the other file-system operations.
            Utilities.FileSystems.CheckFileOffsetArguments(sourceOffset, "sourceOffset", length, "length");
            // This uses the same positional layout as the whole-stream overload above. It must be
            // passed with the same operation number (23) so the worker reads the elements in this
            // order.
            return AsyncRunner.RunAsyncOnThreadPool<long>(this, callback, userState, new AsyncWorker(ExecuteAsyncOperation), 23,
                new object[] { source, sourceOffset, this, null, destFilePath, destinationOffset, length });
        }

        /// <summary>
        /// Copies specified <paramref name="length" /> bytes from source stream offset to 
        /// destination file starting from specified offsets.
        /// </summary>
        /// <param name="source">The <see cref="System.IO.Stream" /> object to read data from.</param>
        /// <param name="sourceOffset">The position in the input stream where the read operation begins.</param>
        /// <param name="destFilePath">The full path of the file, to write input stream to.</param>
        /// <param name="destinationOffset">The position in the destination stream where the write operation begins.</param>
        /// <param name="length">The number of bytes to copy from source and write to the current stream.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> CopyFromAsync(System.IO.Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length, object userState)
        {
            // Completion is routed to OnCopyFromCompleted, which raises the CopyFromCompleted
            // event.
            return CopyFromAsync(source, sourceOffset, destFilePath, destinationOffset, length, OnCopyFromCompleted, userState);
        }

        /// <summary>
        /// Copies specified <paramref name="length" /> bytes from source stream offset to 
        /// destination file starting from specified offsets.
        /// </summary>
        /// <param name="source">The <see cref="System.IO.Stream" /> object to read data from.</param>
        /// <param name="sourceOffset">The position in the input stream where the read operation begins.</param>
        /// <param name="destFilePath">The full path of the file, to write input stream to.</param>
        /// <param name="destinationOffset">The position in the destination stream where the write operation begins.</param>
        /// <param name="length">The number of bytes to copy from source and write to the current stream.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> CopyFromAsync(System.IO.Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length)
        {
            // This is the same as the overload above with a null user state.
            return CopyFromAsync(source, sourceOffset, destFilePath, destinationOffset, length, OnCopyFromCompleted, null);
        }


        #endregion

        #endregion

        #endregion

        #region Delete

        #region DeleteDirectory
        /// <overloads>
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>        
        /// </overloads>
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <returns>Statistics of deleted directory.</returns>
        /// <exception cref="ArgumentException">File <paramref name="directoryPath"/> doesn't exist.</exception>
        /// <exception cref="ArgumentException">Directory <paramref name="directoryPath"/> is not empty and <paramref name="recursive"/> parameter is false.</exception>
        /// <exception cref="IOException">Error occurred while deleting specified directory. Use the Exception property of the object thrown
        /// to get more information regarding the causing error. </exception>
        public FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool recursive)
        {
            // True maps to RecursionMode.Full and false to RecursionMode.None. The tree is not
            // pre-scanned, the directory itself is also removed, and with no search condition
            // every file is deleted.
            return DeleteDirectory(directoryPath, false, recursive ? RecursionMode.Full : RecursionMode.None, true, null);
        }

        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns>Statistics of deleted directory.</returns>
        public FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool recursive, SearchCondition searchCondition)
        {
            // This is the same mapping as the overload above. Only files matching the search
            // condition are deleted, and a null condition deletes all files.
            return DeleteDirectory(directoryPath, false, recursive ? RecursionMode.Full : RecursionMode.None, true, searchCondition);
        }

        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <param name="searchPattern">The search string, such as "*.txt", to filter out which files are deleted - null if all files are to be deleted.</param>
        /// <returns>Statistics of deleted directory.</returns>
        public FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool recursive, string searchPattern)
        {
            // A null pattern becomes a null condition, meaning all files. Any other pattern is
            // wrapped in a NameSearchCondition, so "*.txt" matches by file name only.
            return DeleteDirectory(directoryPath, false, recursive ? RecursionMode.Full : RecursionMode.None, true, searchPattern == null ? null : new NameSearchCondition(searchPattern));
        }

        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Defines recursive mode.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directory itself, or only its empty contents.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns>Statistics of deleted directory.</returns>
        public virtual FileSystemTransferStatistics DeleteDirectory(string directoryPath, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // This forwards with buildTree set to false. The null check on directoryPath happens
            // in the next overload.
            return DeleteDirectory(directoryPath, 
                false, //Files are not pre-scanned
                recursive, 
                deleteEmptyDirectory, 
                searchCondition);
        }

        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="buildTree">Specifies whether files and directories are pre-scanned.</param>
        /// <param name="recursive">Defines recursive mode.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directory itself, or only its empty contents.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns>Statistics of deleted directory.</returns>
        public virtual FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // The path is checked here, before it is split, so a null or invalid path fails with
            // the parameter name "directoryPath".
            CheckPathNotNull(directoryPath, "directoryPath");
            // The defaults used here are: symbolic links are skipped, progress is reported with a
            // 0 ms interval, and read-only files are not force-deleted. Callers needing other
            // values must use the internal overload.
            return DeleteDirectory(directoryPath, buildTree, recursive, deleteEmptyDirectory, searchCondition,
                SymlinksResolveAction.Skip,  //Do not resolve symbolic links by default for performance reason.
                0,                        //Interval of updating current delete progress is 0 milliseconds
                false,                    //Enables or disables deleting files which cannot be opened for writing by the process making the request, in order to delete them.
                c_ABA);
        }
        /// <summary>
        /// Every synchronous and asynchronous DeleteDirectory path ends here. The path may carry a
        /// trailing file pattern, which is split off before deleting.
        /// </summary>
        internal virtual FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, SymlinksResolveAction resolveSymlinks, int progressInterval, bool deleteReadOnlyFiles, AsyncOperation asyncOperation)
        {
            string dirPath;
            string pattern;
            // A path may end in a file pattern. The directory part and the pattern part are
            // separated using this file system's own separators.
            FileSystemPath.SplitPathAndPattern(directoryPath, DirectorySeparators, out dirPath, out pattern);

            //Prepare options argument.
            MultiFileOperationOptions options = new MultiFileOperationOptions(buildTree,
                recursive,
                searchCondition,
                resolveSymlinks);
            //Perform actual delete operation.

            return DeleteFiles(dirPath, string.IsNullOrEmpty(pattern) ? null : new object[] { pattern }, deleteEmptyDirectory, options, progressInterval, deleteReadOnlyFiles, asyncOperation);
        }
        #endregion

        #region DeleteFiles
        /// <overloads>
        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <remarks>
        /// If <paramref name="filesToDelete" /> is null, all files in <paramref name="baseDirectoryPath" /> are prepared for deleting, 
        /// according to provided options.
        /// </remarks>
        /// </overloads>
        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="filesToDelete">Collection of file paths to delete.</param>
        /// <param name="buildTree">Specifies whether files and directories are pre-scanned.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        public virtual FileSystemTransferStatistics DeleteFiles(System.Collections.IEnumerable filesToDelete, bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // A null base directory means each entry in filesToDelete must identify its own
            // target. The argument check rejects the case where both are null.
            return DeleteFiles(null, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="filesToDelete">Collection of file paths to delete.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        public virtual FileSystemTransferStatistics DeleteFiles(System.Collections.IEnumerable filesToDelete, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // This is the same as the overload above, with pre-scanning turned off.
            return DeleteFiles(null, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="filesToDelete">Collection of file paths (relative to <paramref name="baseDirectoryPath" /> specified in <paramref name="filesToDelete" />).</param>
        /// <param name="buildTree">Specifies whether files and directories are pre-scanned.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        /// <exception cref="ArgumentException">File <paramref name="baseDirectoryPath" /> doesn't exist.</exception>
        /// <exception cref="ArgumentException">File <paramref name="filesToDelete" /> doesn't exist.</exception>
        /// <exception cref="DirectoryNotFoundException"><paramref name="baseDirectoryPath"/> not found.</exception>
        /// <exception cref="FileNotFoundException"><paramref name="filesToDelete"/> not found.</exception>
        /// <exception cref="IOException">Error occurred while deleting specified directory or file. Use the Exception property of the object thrown
        /// to get more information regarding the causing error.</exception>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // Public callers always get SymlinksResolveAction.Skip. Only the overload that takes a
            // full MultiFileOperationOptions can change link handling.
            MultiFileOperationOptions options = new MultiFileOperationOptions(buildTree, recursive, searchCondition, SymlinksResolveAction.Skip);
            // Arguments are validated before any deletion starts, so a call with neither a base
            // directory nor a file list throws without touching the file system.
            CheckDeleteFilesArguments(baseDirectoryPath, filesToDelete, options);
            // This uses a 0 ms progress interval and does not force-delete read-only files.
            return DeleteFiles(baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options, 0, false, c_ABA);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="filesToDelete">Collection of file paths (relative to <paramref name="baseDirectoryPath" /> specified in <paramref name="filesToDelete" />).</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // Pre-scanning is off by default for this overload.
            return DeleteFiles(baseDirectoryPath, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // A null file list means every file under baseDirectoryPath that matches the condition
            // is deleted.
            return DeleteFiles(baseDirectoryPath, null, false, recursive, deleteEmptyDirectory, searchCondition);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // Boolean recursion is mapped to RecursionMode.Full or RecursionMode.None, and the
            // whole directory is the target.
            return DeleteFiles(baseDirectoryPath, null, false, recursive ? RecursionMode.Full : RecursionMode.None, deleteEmptyDirectory, searchCondition);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, bool recursive, SearchCondition searchCondition)
        {
            // This overload always removes the emptied directories as well (deleteEmptyDirectory
            // is true).
            return DeleteFiles(baseDirectoryPath, null, false, recursive ? RecursionMode.Full : RecursionMode.None, true, searchCondition);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="searchPattern">The search string, such as "*.txt", to filter out which files are deleted - null if all files are to be deleted.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, bool recursive, string searchPattern)
        {
            // A null pattern deletes every file. Otherwise only files whose names match the
            // pattern are deleted, and directories are still removed when empty.
            return DeleteFiles(baseDirectoryPath, null, false, recursive ? RecursionMode.Full : RecursionMode.None, true, searchPattern == null ? null : new NameSearchCondition(searchPattern));
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        /// <exception cref="ArgumentException">File <paramref name="baseDirectoryPath" /> doesn't exist.</exception>
        /// <exception cref="DirectoryNotFoundException"><paramref name="baseDirectoryPath"/> not found.</exception>
        /// <exception cref="IOException">Error occurred while deleting specified directory or file. Use the Exception property of the object thrown
        /// to get more information regarding the causing error.</exception>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory)
        {
            // No search condition is applied, so every file in the directory (and its
            // subdirectories, when recursive) is deleted.
            return DeleteFiles(baseDirectoryPath, null, false, recursive ? RecursionMode.Full : RecursionMode.None, deleteEmptyDirectory, null);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        /// <exception cref="ArgumentException">File <paramref name="baseDirectoryPath" /> doesn't exist.</exception>
        /// <exception cref="DirectoryNotFoundException"><paramref name="baseDirectoryPath"/> not found.</exception>
        /// <exception cref="IOException">Error occurred while deleting specified directory or file. Use the Exception property of the object thrown
        /// to get more information regarding the causing error.</exception>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, bool recursive)
        {
            // This deletes all files and also removes the directories, which is the broadest form
            // of DeleteFiles.
            return DeleteFiles(baseDirectoryPath, null, false, recursive ? RecursionMode.Full : RecursionMode.None, true, null);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="filesToDelete">Collection of file paths (relative to <paramref name="baseDirectoryPath" /> specified in <paramref name="filesToDelete" />).</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="options">The <see cref="MultiFileOperationOptions" /> object specifying the options, such as whether to build tree and the recursion mode, how symbolic links should be handled, whether to scan files only or folders, etc., to be used in deleting operation.</param>
        /// <returns>Statistics of directory being deleted.</returns>
        /// <exception cref="ArgumentException">File <paramref name="baseDirectoryPath" /> doesn't exist.</exception>
        /// <exception cref="ArgumentException">File <paramref name="filesToDelete" /> doesn't exist.</exception>
        /// <exception cref="DirectoryNotFoundException"><paramref name="baseDirectoryPath"/> not found.</exception>
        /// <exception cref="FileNotFoundException"><paramref name="filesToDelete"/> not found.</exception>
        /// <exception cref="IOException">Error occurred while deleting specified directory or file. Use the Exception property of the object thrown
        /// to get more information regarding the causing error.</exception>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options)
        {
            // The caller supplies the options, so they are checked for null here along with the
            // paths.
            CheckDeleteFilesArguments(baseDirectoryPath, filesToDelete, options);
            // This uses the same fixed defaults as the other public overloads: 0 ms progress
            // interval and no forced deletion of read-only files.
            return DeleteFiles(baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options, 0, false, c_ABA);
        }

        /// <summary>
        /// At least one of baseDirectoryPath and filesToDelete must be non-null. Options must never
        /// be null. A non-null base directory must also pass the directory-path check.
        /// </summary>
        private void CheckDeleteFilesArguments(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, MultiFileOperationOptions options)
        {
            // A null base directory is allowed only when an explicit list of files is given,
            // because each entry must then name its own target.
            if (baseDirectoryPath == null)
            {
                if (filesToDelete == null)
                {
                    // This rejects the call when there is no base directory and no file list,
                    // since there would be nothing to resolve paths against.
                    throw new ArgumentException("No directory path or files specified to delete.");
                }
            }
            else
            {
                // When a base directory is given, it must be a valid directory path, even if a
                // file list is also given.
                CheckDirectoryPathNotNull(baseDirectoryPath, "baseDirectoryPath");
            }
            // The options object is dereferenced by the delete code, so null is rejected up front.
            if (options == null)
                throw new ArgumentNullException("options");
        }

        /// <summary>
        /// This internal entry point does no argument checks. Public callers must run
        /// CheckDeleteFilesArguments first; DeleteDirectory only checks the path.
        /// </summary>
        internal virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options, int progressInterval, bool deleteReadOnlyFiles, AsyncOperation asyncOperation)
        {
            // Directory progress data is created only when directories are to be removed. When
            // deleteEmptyDirectory is false it is null, and the work runs on the current thread.
            return InternalDelete(DeleteFileOperation.Instance,
                this, baseDirectoryPath, filesToDelete,
                options, progressInterval, deleteReadOnlyFiles,
                new FsE_ProgressData(null, true, asyncOperation, this, null),
                deleteEmptyDirectory ? new FolderProgressData(null, true, asyncOperation, this, null, false) : null,
                null,
                CurrentThreadOperation.Instance, asyncOperation);
        }
        #endregion

        #region GetDirectorySizeAsync
        /// <summary>
        ///  Occurs when the GetDirectorySizeAsync operation has completed.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<long> GetDirectorySizeCompleted
        {
            // Subscribing and unsubscribing lock on this instance, so the multicast delegate is
            // not corrupted by concurrent changes.
            add { lock (this) { ae += value; } }
            remove { lock (this) { ae -= value; } }
        }
        /// <summary>
        /// Raises the <see cref="FileSystem.GetDirectorySizeCompleted" /> event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{T}" /> containing event data.</param>
        protected virtual void OnGetDirectorySizeCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // The handler is copied to a local first. A concurrent unsubscribe between the null
            // check and the call then cannot cause a NullReferenceException.
            ExtendedAsyncCompletedEventHandler<long> handler = ae;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="recursive">Specifies whether to include the files in subdirectories.</param>
        /// <param name="searchConditions">The <see cref="SearchCondition" /> object containing conditions the files should be matched against - null if all files are to be counted.</param>
        /// <param name="callback">The <see cref="GetDirectorySizeCompleted" /> event delegate, which will be executed when the background operation is completed.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // The directory path is validated on the calling thread, so an invalid path throws
            // here and is not reported through the completion event.
            CheckDirectoryPathNotNull(directoryPath, "directoryPath");
            // The argument array is positional: directory path, recursive flag, search condition.
            // Its order must match what the worker expects for operation number 21.
            return AsyncRunner.RunAsyncOnThreadPool<long>(this, callback, userState, new AsyncWorker(ExecuteAsyncOperation), 21,
                new object[] { directoryPath, recursive, searchConditions });
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="recursive">Specifies whether to include the files in subdirectories.</param>
        /// <param name="searchConditions">The <see cref="SearchCondition" /> object containing conditions the files should be matched against - null if all files are to be counted.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions, object userState)
        {
            // With no callback given, completion goes to OnGetDirectorySizeCompleted and raises
            // the GetDirectorySizeCompleted event.
            return GetDirectorySizeAsync(directoryPath, recursive, searchConditions, OnGetDirectorySizeCompleted, userState);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="recursive">Specifies whether to include the files in subdirectories.</param>
        /// <param name="searchConditions">The <see cref="SearchCondition" /> object containing conditions the files should be matched against - null if all files are to be counted.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions)
        {
            // This is the same as the overload above with a null user state.
            return GetDirectorySizeAsync(directoryPath, recursive, searchConditions, OnGetDirectorySizeCompleted, null);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="recursive">Specifies whether to include the files in subdirectories.</param>
        /// <param name="searchPattern">The search string, such as "*.txt", to filter out which files are counted - null if all files are to be counted.</param>
        /// <param name="callback">The <see cref="GetDirectorySizeCompleted" /> event delegate, which will be executed when the background operation is completed.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath, bool recursive, string searchPattern,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // A null pattern becomes a null condition, so every file is counted. Otherwise a
            // NameSearchCondition filters files by name.
            return GetDirectorySizeAsync(directoryPath, recursive, searchPattern == null ? null : new NameSearchCondition(searchPattern), callback, userState);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="recursive">Specifies whether to include the files in subdirectories.</param>
        /// <param name="searchPattern">The search string, such as "*.txt", to filter out which files are counted - null if all files are to be counted.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath, bool recursive, string searchPattern, object userState)
        {
            // Completion is routed to the GetDirectorySizeCompleted event.
            return GetDirectorySizeAsync(directoryPath, recursive, searchPattern, OnGetDirectorySizeCompleted, userState);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="recursive">Specifies whether to include the files in subdirectories.</param>
        /// <param name="searchPattern">The search string, such as "*.txt", to filter out which files are counted - null if all files are to be counted.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath, bool recursive, string searchPattern)
        {
            // This is the same as the overload above with no user state.
            return GetDirectorySizeAsync(directoryPath, recursive, searchPattern, OnGetDirectorySizeCompleted, null);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="recursive">Specifies whether to include the files in subdirectories.</param>
        /// <param name="callback">The <see cref="GetDirectorySizeCompleted" /> event delegate, which will be executed when the background operation is completed.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath, bool recursive,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // The cast to SearchCondition selects the condition-based overload. Without it, a bare
            // null would be ambiguous between the string and SearchCondition overloads.
            return GetDirectorySizeAsync(directoryPath, recursive, (SearchCondition)null, callback, userState);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="recursive">Specifies whether to include the files in subdirectories.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath, bool recursive, object userState)
        {
            // Completion is raised through the GetDirectorySizeCompleted event.
            return GetDirectorySizeAsync(directoryPath, recursive, OnGetDirectorySizeCompleted, userState);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="recursive">Specifies whether to include the files in subdirectories.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath, bool recursive)
        {
            // No filter and no user state are given, so all files are counted.
            return GetDirectorySizeAsync(directoryPath, recursive, OnGetDirectorySizeCompleted, null);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory and all its subdirectories.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="callback">The <see cref="GetDirectorySizeCompleted" /> event delegate, which will be executed when the background operation is completed.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // Recursion is always on here, so the size includes every subdirectory. The cast again
            // resolves the null-argument ambiguity.
            return GetDirectorySizeAsync(directoryPath, true, (SearchCondition)null, callback, userState);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory and all its subdirectories.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath, object userState)
        {
            // This is recursive, counts all files, and reports through the
            // GetDirectorySizeCompleted event.
            return GetDirectorySizeAsync(directoryPath, OnGetDirectorySizeCompleted, userState);
        }

        /// <summary>
        /// Calculates the total size of the files in the specified directory and all its subdirectories.
        /// </summary>
        /// <param name="directoryPath">Path to the directory.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{long}" /> object that represents the status of the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> GetDirectorySizeAsync(string directoryPath)
        {
            // This is the simplest form: recursive, no filter, and a null user state.
            return GetDirectorySizeAsync(directoryPath, OnGetDirectorySizeCompleted, null);
        }
        #endregion


        #region DeleteDirectory with callback

        #region delete entire directory path

        #region With callback
        /// <summary>
        ///  Occurs when the DeleteDirectoryAsync operation has completed.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteDirectoryCompleted
        {
            // Accessor changes are serialised on this instance, as with the other completion
            // events.
            add { lock (this) { af += value; } }
            remove { lock (this) { af -= value; } }
        }
        /// <summary>
        /// Raises the <see cref="FileSystem.DeleteDirectoryCompleted" /> event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{T}" /> containing event data.</param>
        protected virtual void OnDeleteDirectoryCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The local copy keeps the invocation safe if the last handler is removed on another
            // thread in the meantime.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = af;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="buildTree">Specifies whether to pre-scan the files and directories.</param>
        /// <param name="recursive">Defines recursive mode.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete all empty directories in the tree, or also the directory itself.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="callback">The <see cref="DeleteDirectoryCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
           ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Only the path is checked before queuing. Recursion, pre-scan and condition values
            // are passed through unchanged.
            CheckPathNotNull(directoryPath, "directoryPath");
            // The argument array is positional: path, pre-scan flag, recursion mode,
            // delete-directory flag, condition. It pairs with operation number 11, whereas the
            // single-path form below uses 10.
            return AsyncRunner.RunAsyncOnThreadPool<FileSystemTransferStatistics>(this, callback, userState, new AsyncWorker(ExecuteAsyncOperation), 11,
                new object[] { directoryPath, buildTree, recursive, deleteEmptyDirectory, searchCondition });
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="buildTree">Specifies whether to pre-scan the files and directories.</param>
        /// <param name="recursive">Defines recursive mode.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete all empty directories in the tree, or also the directory itself.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState)
        {
            // With no callback given, completion raises the DeleteDirectoryCompleted event.
            return DeleteDirectoryAsync(directoryPath, buildTree, recursive, deleteEmptyDirectory, searchCondition, OnDeleteDirectoryCompleted, userState);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="buildTree">Specifies whether to pre-scan the files and directories.</param>
        /// <param name="recursive">Defines recursive mode.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete all empty directories in the tree, or also the directory itself.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // This is the same as the overload above with a null user state.
            return DeleteDirectoryAsync(directoryPath, buildTree, recursive, deleteEmptyDirectory, searchCondition, OnDeleteDirectoryCompleted, null);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <param name="callback">The <see cref="DeleteDirectoryCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Boolean recursion is mapped to Full or None, with no pre-scan. The directory itself
            // is removed, and with a null condition every file is deleted.
            return DeleteDirectoryAsync(directoryPath, false, recursive ? RecursionMode.Full : RecursionMode.None, true, null, callback, userState);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool recursive, object userState)
        {
            // Completion is routed to the DeleteDirectoryCompleted event.
            return DeleteDirectoryAsync(directoryPath, recursive, OnDeleteDirectoryCompleted, userState);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool recursive)
        {
            // This is the same as the overload above with no user state.
            return DeleteDirectoryAsync(directoryPath, recursive, OnDeleteDirectoryCompleted, null);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="callback">The <see cref="DeleteDirectoryCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Only files matching the condition are deleted. The directory is still requested for
            // removal (deleteEmptyDirectory is true).
            return DeleteDirectoryAsync(directoryPath, false, recursive ? RecursionMode.Full : RecursionMode.None, true, searchCondition, callback, userState);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool recursive, SearchCondition searchCondition, object userState)
        {
            // Completion is raised through the DeleteDirectoryCompleted event.
            return DeleteDirectoryAsync(directoryPath, recursive, searchCondition, OnDeleteDirectoryCompleted, userState);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool recursive, SearchCondition searchCondition)
        {
            // This is the same as the overload above with a null user state.
            return DeleteDirectoryAsync(directoryPath, recursive, searchCondition, OnDeleteDirectoryCompleted, null);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <param name="searchPattern">The search string, such as "*.txt", to filter out which files are deleted - null if all files are to be deleted.</param>
        /// <param name="callback">The <see cref="DeleteDirectoryCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool recursive, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // A null pattern becomes a null condition, meaning all files. Otherwise files are
            // filtered by name.
            return DeleteDirectoryAsync(directoryPath, false, recursive ? RecursionMode.Full : RecursionMode.None, true, searchPattern != null ? new NameSearchCondition(searchPattern) : null, callback, userState);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <param name="searchPattern">The search string, such as "*.txt", to filter out which files are deleted - null if all files are to be deleted.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool recursive, string searchPattern, object userState)
        {
            // Completion is raised through the DeleteDirectoryCompleted event.
            return DeleteDirectoryAsync(directoryPath, recursive, searchPattern, OnDeleteDirectoryCompleted, userState);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Specifies whether to delete the entire directory tree, or delete only this directory if empty.</param>
        /// <param name="searchPattern">The search string, such as "*.txt", to filter out which files are deleted - null if all files are to be deleted.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           bool recursive, string searchPattern)
        {
            // This is the same as the overload above with no user state.
            return DeleteDirectoryAsync(directoryPath, recursive, searchPattern, OnDeleteDirectoryCompleted, null);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Defines recursive mode.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directory itself, or only its empty contents.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="callback">The <see cref="DeleteDirectoryCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // This is the full form with pre-scanning turned off.
            return DeleteDirectoryAsync(directoryPath, false, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Defines recursive mode.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directory itself, or only its empty contents.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState)
        {
            // Completion is routed to OnDeleteDirectoryCompleted.
            return DeleteDirectoryAsync(directoryPath, recursive, deleteEmptyDirectory, searchCondition, OnDeleteDirectoryCompleted, userState);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">Path to directory to delete.</param>
        /// <param name="recursive">Defines recursive mode.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directory itself, or only its empty contents.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath,
           RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // This is the same as the overload above with a null user state.
            return DeleteDirectoryAsync(directoryPath, recursive, deleteEmptyDirectory, searchCondition, OnDeleteDirectoryCompleted, null);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="path">Directory to delete.</param>
        /// <param name="callback">The <see cref="DeleteDirectoryCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string path,
           ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // The parameter name "path" is what appears in the exception. It differs from the
            // "directoryPath" used by the other overloads.
            CheckPathNotNull(path, "path");
            // Only the path is passed, with operation number 10. Any other options are decided by
            // the worker for that number, not by this method.
            return AsyncRunner.RunAsyncOnThreadPool<FileSystemTransferStatistics>(this, callback, userState, new AsyncWorker(ExecuteAsyncOperation), 10,
                new object[] { path });
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="path">Directory to delete.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string path, object userState)
        {
            // Completion raises the DeleteDirectoryCompleted event.
            return DeleteDirectoryAsync(path, OnDeleteDirectoryCompleted, userState);
        }
        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="path">Directory to delete.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteDirectoryAsync(string path)
        {
            // This is the single-path form with no user state.
            return DeleteDirectoryAsync(path, OnDeleteDirectoryCompleted, null);
        }
        #endregion
        #endregion

        #endregion

        #region DeleteFiles with callback

        #region files in directory path

        #region With callback
        /// <summary>
        ///  Occurs when the DeleteFilesAsync operation has completed.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteFilesCompleted
        {
            // The event accessors lock on this instance, matching the other completion events.
            add { lock (this) { ag += value; } }
            remove { lock (this) { ag -= value; } }
        }
        /// <summary>
        /// Raises the <see cref="FileSystem.DeleteFilesCompleted" /> event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{T}" /> containing event data.</param>
        protected virtual void OnDeleteFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The handler is copied to a local before the null check, so a concurrent unsubscribe
            // cannot cause a null invocation.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = ag;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="filesToDelete">Collection of file paths to delete.</param>
        /// <param name="buildTree">Specifies whether files and directories are pre-scanned.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="callback">The <see cref="DeleteFilesCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(System.Collections.IEnumerable filesToDelete,
            bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // A null base directory means each entry in filesToDelete must identify its own
            // target.
            return DeleteFilesAsync(null, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="filesToDelete">Collection of file paths to delete.</param>
        /// <param name="buildTree">Specifies whether files and directories are pre-scanned.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(System.Collections.IEnumerable filesToDelete,
            bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState)
        {
            // With no callback given, completion raises the DeleteFilesCompleted event.
            return DeleteFilesAsync(null, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="filesToDelete">Collection of file paths to delete.</param>
        /// <param name="buildTree">Specifies whether files and directories are pre-scanned.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(System.Collections.IEnumerable filesToDelete,
            bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // This is the same as the overload above with a null user state.
            return DeleteFilesAsync(null, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="filesToDelete">Collection of file paths to delete.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="callback">The <see cref="DeleteFilesCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(System.Collections.IEnumerable filesToDelete,
            RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Pre-scanning is off by default for the file-list overloads without a buildTree
            // argument.
            return DeleteFilesAsync(null, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="filesToDelete">Collection of file paths to delete.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(System.Collections.IEnumerable filesToDelete,
            RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
            object userState)
        {
            // Completion is raised through the DeleteFilesCompleted event.
            return DeleteFilesAsync(null, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="filesToDelete">Collection of file paths to delete.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(System.Collections.IEnumerable filesToDelete,
            RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // This is the same as the overload above with no user state.
            return DeleteFilesAsync(null, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="callback">The <see cref="DeleteFilesCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath,
            RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // A null file list means the whole base directory is the target, filtered by the
            // condition.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath,
            RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
            object userState)
        {
            // Completion is routed to OnDeleteFilesCompleted.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, userState);
        }
        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath,
            RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // This is the same as the overload above with a null user state.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, null);
        }
        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="callback">The <see cref="DeleteFilesCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath,
            bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Boolean recursion is mapped to RecursionMode.Full or RecursionMode.None, and
            // pre-scanning is off.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Full : RecursionMode.None, deleteEmptyDirectory, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath,
            bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
            object userState)
        {
            // Completion raises the DeleteFilesCompleted event.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Full : RecursionMode.None, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, userState);
        }
        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition" /> object containing conditions the files to be deleted should be matched against - null if all files are to be deleted.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath,
            bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // This is the same as the overload above with no user state.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Full : RecursionMode.None, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, null);
        }
        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="callback">The <see cref="DeleteFilesCompleted" /> event delegate, which will be exexuted when the background operation is completed.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath,
            bool recursive, bool deleteEmptyDirectory,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // No search condition is applied, so every file under the directory is deleted.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Full : RecursionMode.None, deleteEmptyDirectory, null, callback, userState);
        }

        /// <summary>
        /// Deletes the specified collection of files (and optionally directories) from file system.
        /// </summary>
        /// <param name="baseDirectoryPath">Base directory path used to construct paths to delete relative to this directory.</param>
        /// <param name="recursive">Specifies whether to delete a directory in the entire directory tree.</param>
        /// <param name="deleteEmptyDirectory">Specifies whether to delete also the directories, or only the files within it.</param>
        /// <param name="userState">Optional parameter to distinguish the asynchronous request for a 
        /// particular progress changed operation from other operations. 
        /// This object is passed to the delegate registered with the <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate.</param>
        /// <returns></returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath,
            bool recursive, bool deleteEmptyDirectory, object userState)
        {
            // Completion goes to OnDeleteFilesCompleted, which raises the DeleteFilesCompleted
            // event.
            return DeleteFilesAsync(baseDirectoryPath, recursive, deleteEmptyDirectory, OnDeleteFilesCompleted, userState);
        }
        #endregion

        #endregion

        #endregion

        #endregion     

    }
}
