using System;
using System.IO;
using System.ComponentModel;
using System.Threading;
using ComponentPro;
using ComponentPro.IO;
using System.Threading.Tasks;
using ComponentPro.Net;
using System.ComponentModel.Design;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides secure file system access over an SSH channel.
    /// </summary>
    public partial class Sftp
    {
        #region GetStream method

        /// <summary>
        /// The stream provides a structured way to access a remote file on an SSH channel.
        /// </summary>
        /// <returns>A System.IO.Stream object you can use to write or read data synchronously from the remote
        /// host.</returns>
        /// <param name="remotePath">Specifies the name and path of the remote file.</param>
        /// <param name="mode">Specifies whether the file should be overwritten, appended, or created.</param>
        public Stream GetStream(string remotePath, FileMode mode)
        {
            // Append has to map to Write alone, because ValidateStreamParameters rejects Append
            // with any other access.
            FileAccess access;
            if (mode == FileMode.Append)
            {
                access = FileAccess.Write;
            }
            else
            {
                // Every other mode opens for both reading and writing, so the Read-only and
                // Write-only combinations are reachable only through the three-argument overload.
                access = FileAccess.ReadWrite;
            }

            return this.GetStream(remotePath, mode, access);
        }

        /// <summary>
        /// Rejects the mode and access pairs that have no meaning together, before any flags are
        /// built.
        /// </summary>
        private static void ValidateStreamParameters(FileMode mode, FileAccess access)
        {
            if ((mode == FileMode.Truncate) && (access == FileAccess.Read))
            {
                throw new ArgumentException("Cannot use Truncate mode with Read access.");
            }
            if ((mode == FileMode.Append) && (access != FileAccess.Write))
            {
                throw new ArgumentException("Append mode has to be used only with Write access.");
            }
        }

        /// <summary>
        /// Turns a FileMode and FileAccess pair into SFTP open flags. The truncate output is set
        /// only for FileMode.Truncate; FileMode.Create puts Truncate into the mask instead.
        /// </summary>
        private void ReadStreamParameters(string remotePath, FileMode mode, FileAccess access, out FileAccessMask desiredAccess, out bool truncate)
        {
            ValidatePath(remotePath, "remotePath");
            ValidateStreamParameters(mode, access);

            desiredAccess = FileAccessMask.None;
            truncate = false;

            // Each creating mode adds its own flags and then falls through to the Open case with
            // goto, so the read and write bits are always added last. For example, CreateNew with
            // Write gives Create | Exclusive | Write.
            switch (mode)
            {
                case FileMode.Append:
                    desiredAccess |= FileAccessMask.Append | FileAccessMask.Create;
                    goto case FileMode.Open;

                case FileMode.Create:
                    desiredAccess |= FileAccessMask.Create | FileAccessMask.Truncate;
                    goto case FileMode.Open;

                case FileMode.CreateNew:
                    desiredAccess |= FileAccessMask.Create | FileAccessMask.Exclusive;
                    goto case FileMode.Open;

                case FileMode.OpenOrCreate:
                    desiredAccess |= FileAccessMask.Create;
                    goto case FileMode.Open;

                // Truncate adds no Create flag, so a file that does not exist is not created here;
                // truncation is carried by the separate flag.
                case FileMode.Truncate:
                    truncate = true;
                    goto case FileMode.Open;

                case FileMode.Open:
                    switch (access)
                    {
                        case FileAccess.Read:
                            desiredAccess |= FileAccessMask.Read;
                            break;
                        case FileAccess.ReadWrite:
                            desiredAccess |= FileAccessMask.Read | FileAccessMask.Write;
                            break;
                        case FileAccess.Write:
                            desiredAccess |= FileAccessMask.Write;
                            break;
                        // Reached only when a value outside the defined FileAccess members is cast
                        // in.
                        default:
                            throw new ArgumentOutOfRangeException(
                                "access", access, "Argument is out of range of valid values.");
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(
                        "mode", mode, "Argument is out of range of valid values.");
            }
        }

        /// <summary>
        /// The stream provides a structured way to access a remote file on an SSH channel.
        /// </summary>
        /// <returns>A System.IO.Stream object you can use to write or read data synchronously from the remote
        /// host.</returns>
        /// <param name="remotePath">Specifies the name and path of the remote file.</param>
        /// <param name="mode">Specifies whether the file should be overwritten, appended, or created.</param>
        /// <param name="access">An enumeration that specifies read or write access to the file.</param>
        public Stream GetStream(string remotePath, FileMode mode, FileAccess access)
        {
            FileAccessMask desiredAccess;
            bool truncate;

            ReadStreamParameters(remotePath, mode, access, out desiredAccess, out truncate);

            // The stream is opened synchronously, with no async operation attached.
            return OpenFileSync(remotePath, desiredAccess, truncate, null);
        }
        #endregion

        #region GetCurrentDirectory method

        /// <summary>
        /// Retrieves the current directory path.
        /// </summary>
        /// <returns></returns>
        public override string GetCurrentDirectory()
        {
            return this.dp;
        }
        #endregion

        #region ListDirectory method

        /// <summary>
        /// Lists the contents of the current directory, including information about each item.
        /// </summary>
        /// <remarks>For each item the name, size, modified date, permissions and owner user name and group name are provided.</remarks>
        public override FileInfoCollection ListDirectory()
        {
            // Null paths list the current directory. The 0 and the trailing null are passed the
            // same way by every overload.
            return this.ListDirectorySync(null, null, null, 0, null);
        }

        /// <summary>
        /// Lists the contents of the current directory with the given filter, including information about each item.
        /// </summary>
        /// <remarks>For each item the name, size, modified date, permissions and owner user name and group name are provided.</remarks>
        public override FileInfoCollection ListDirectory(SearchCondition searchCondition)
        {
            return this.ListDirectorySync(null, null, searchCondition, 0, null);
        }

        /// <summary>
        /// Lists the contents of the specified directory, including information about each item.
        /// </summary>
        /// <param name="path">The path to the directory to be listed. The path can be either a relative or an absolute path.</param>
        public override FileInfoCollection ListDirectory(string path)
        {
            // The path is passed twice, once as the directory to list and once for the second path
            // argument.
            return this.ListDirectorySync(path, path, null, 0, null);
        }

        /// <summary>
        /// Lists the contents of the specified directory with the given filter, including information about each item.
        /// </summary>
        /// <param name="path">The path to the directory to be listed. The path can be either a relative or an absolute path.</param>
        public override FileInfoCollection ListDirectory(string path, SearchCondition searchCondition)
        {
            return this.ListDirectorySync(path, path, searchCondition, 0, null);
        }
        #endregion

        #region ListRawName method

        /// <summary>
        /// Lists only the names of all files and directories in the current directory.
        /// </summary>
        public string[] ListRawName()
        {
            return this.ListRawName(null, null, null);
        }

        /// <summary>
        /// Lists only the names of all files and directories in the specified directory.
        /// </summary>
        /// <param name="path">The path to the directory to be listed. The path can be either a relative or an absolute path.</param>
        public string[] ListRawName(string path)
        {
            return this.ListRawName(path, null, null);
        }

        /// <summary>
        /// Lists only the names of all files and directories in the specified directory matching with the given filter.
        /// </summary>
        /// <param name="path">The path to the directory to be listed. The path can be either a relative or an absolute path.</param>
        public string[] ListRawName(string path, SearchCondition searchCondition)
        {
            return this.ListRawName(path, searchCondition, null);
        }
        #endregion

        #region ListName method

        /// <summary>
        /// Returns only the names of all files and directories in the current directory.
        /// </summary>
        public override string[] ListName()
        {
            return this.ListNameSync(null, null, null);
        }

        /// <summary>
        /// Returns only the names of all files and directories in the specified directory.
        /// </summary>
        /// <param name="path">The path to the directory to be listed. The path can be either a relative or an absolute path.</param>
        public override string[] ListName(string path)
        {
            return this.ListNameSync(path, null, null);
        }

        /// <summary>
        /// Returns only the names of all files and directories in the specified directory matching with the given filter.
        /// </summary>
        /// <param name="path">The path to the directory to be listed. The path can be either a relative or an absolute path.</param>
        public override string[] ListName(string path, SearchCondition searchCondition)
        {
            return this.ListNameSync(path, searchCondition, null);
        }
        #endregion

        #region FileExists method

        /// <summary>
        /// Determines whether the given file exists.
        /// </summary>
        /// <param name="filePath">The path to check.</param>
        /// <returns></returns>
        public override bool FileExists(string filePath)
        {
            // Path validation runs before any request goes to the server, so an invalid path
            // throws on the caller's thread.
            FileSystemPath.ValidateRemotePath(filePath, "filePath");
            return this.FileExistsSync(filePath, null);
        }
        #endregion

        #region DirectoryExists method

        /// <summary>
        /// Determines whether the given directory exists.
        /// </summary>
        /// <param name="directoryPath">The path to check.</param>
        public override bool DirectoryExists(string directoryPath)
        {
            FileSystemPath.ValidateRemotePath(directoryPath, "directoryPath");
            return this.DirectoryExistsSync(directoryPath, null);
        }
        #endregion

        #region GetServerTimeDifference method

        /// <summary>
        /// Retrieves the time difference between client and remote machine in addition to time zone differences.
        /// The difference is used to adjust dates of listed file system items.
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetServerTimeDifference()
        {
            return this.GetServerTimeDifferenceSync(null);
        }
        #endregion

        #region SetMultipleFilesAttributes method
        /// <summary>
        /// Sets attributes of the files under the given directory to given attributes based on the searchCondition.
        /// </summary>
        /// <param name="remotePath">The path that contains files to be changed.</param>
        /// <param name="attributes">The attributes you want to change.</param>
        /// <param name="recursive">Set true to search into subdirectories.</param>
        /// <param name="searchCondition">Used to filter the files to be changed.</param>
        public FileSystemTransferStatistics SetMultipleFilesAttributes(string remotePath, SftpFileAttributes attributes, bool recursive, SearchCondition searchCondition)
        {
            // Passing false for buildTree means children are read only when the search finds
            // matches.
            return SetMultipleFilesAttributes(remotePath, attributes, false, recursive, searchCondition);
        }

        /// <summary>
        /// Sets attributes of the files under the given directory to given attributes based on the searchCondition.
        /// </summary>
        /// <param name="remotePath">The path that contains files to be changed.</param>
        /// <param name="attributes">The attributes you want to change.</param>
        /// <param name="buildTree">Set true if you want a treeview of file system items. When true, the file system children will be read always, not just when matches are found in search.</param>
        /// <param name="recursive">Set true to search into subdirectories.</param>
        /// <param name="searchCondition">Used to filter the files to be changed.</param>
        public FileSystemTransferStatistics SetMultipleFilesAttributes(string remotePath, SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition)
        {
            return SetMultipleFilesAttributes(remotePath, null, attributes, buildTree, recursive, searchCondition);
        }

        /// <summary>
        /// At least one source is needed: either a directory path, or a non-empty list of files
        /// when the path is null. An empty string path is accepted because it goes through
        /// ValidateRemotePathCanBeEmpty. The attributes are always required.
        /// </summary>
        private void ValidateSetMultipleFilesAttributesArgs(string remotePath, object[] filesToSet, SftpFileAttributes attributes)
        {
            if (remotePath == null)
            {
                if (filesToSet == null || filesToSet.Length == 0)
                {
                    throw new ArgumentException("No directory path or files specified to set attributes.");
                }
            }
            else
            {
                FileSystemPath.ValidateRemotePathCanBeEmpty(remotePath, "remotePath");
            }
            if (attributes == null)
            {
                throw new ArgumentNullException("attributes");
            }
        }

        /// <summary>
        /// Sets attributes of the given files under the given directory to given attributes based on the searchCondition.
        /// </summary>
        /// <param name="remotePath">The path that contains files to be changed.</param>
        /// <param name="filesToSet">The files that will be changed.</param>
        /// <param name="attributes">The attributes you want to change.</param>
        /// <param name="buildTree">Set true if you want a tree of file system items. When true, the file system children will be read always, not just when matches are found in search.</param>
        /// <param name="recursive">Set true to search into subdirectories.</param>
        /// <param name="searchCondition">Used to filter the files to be changed.</param>
        public FileSystemTransferStatistics SetMultipleFilesAttributes(string remotePath, object[] filesToSet, SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition)
        {
            ValidateSetMultipleFilesAttributesArgs(remotePath, filesToSet, attributes);
            // Symlinks are resolved and treated as files. The remaining arguments are fixed
            // defaults for the synchronous call.
            return SetMultipleFilesAttributesSync(remotePath, filesToSet, attributes, buildTree, recursive, searchCondition, SymlinksResolveAction.ResolveAndProcessAsFile, 0, false, null);
        }
        #endregion

        #region SetMultipleFilesAttributes events

        /// <summary>
        /// Occurs after a SetMultipleFilesAttributesAsync call has been completed.
        /// </summary>
        [Description("Occurs after a SetMultipleFilesAttributesAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> SetMultipleFilesAttributesCompleted
        {
            add { es += value; }
            remove { es -= value; }
        }

        /// <summary>
        /// Raises the SetMultipleFilesAttributesCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The ExtendedAsyncCompletedEventArgs containing event data.</param>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnSetMultipleFilesAttributesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null dereference.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = es;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion

        #region SetMultipleFilesAttributesAsync methods

        /// <summary>
        /// Sets attributes of the given files under the given directory to given attributes based on the searchCondition.
        /// </summary>
        /// <param name="remotePath">The path that contains files to be changed.</param>
        /// <param name="filesToSet">The files that will be changed.</param>
        /// <param name="attributes">The attributes you want to change.</param>
        /// <param name="buildTree">Set true if you want a tree of file system items. When true, the file system children will be read always, not just when matches are found in search.</param>
        /// <param name="recursive">Set true to search into subdirectories.</param>
        /// <param name="searchCondition">Used to filter the files to be changed.</param>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, object[] filesToSet, SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition, object userState = null)
        {
            return SetMultipleFilesAttributesAsync(remotePath, filesToSet, attributes, buildTree, recursive, searchCondition, this.OnSetMultipleFilesAttributesCompleted, userState);
        }

        /// <summary>
        /// Sets attributes of the files under the given directory to given attributes based on the searchCondition.
        /// </summary>
        /// <param name="remotePath">The path that contains files to be changed.</param>
        /// <param name="attributes">The attributes you want to change.</param>
        /// <param name="recursive">Set true to search into subdirectories.</param>
        /// <param name="searchConditions">Used to filter the files to be changed.</param>
        /// <param name="callback">A callback method to be called after operation completed.</param>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool recursive, SearchCondition searchConditions, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return SetMultipleFilesAttributesAsync(remotePath, null, attributes, false, recursive, searchConditions, callback, userState);
        }

        /// <summary>
        /// Sets attributes of the files under the given directory to given attributes based on the searchCondition.
        /// </summary>
        /// <param name="remotePath">The path that contains files to be changed.</param>
        /// <param name="attributes">The attributes you want to change.</param>
        /// <param name="recursive">Set true to search into subdirectories.</param>
        /// <param name="searchConditions">Used to filter the files to be changed.</param>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool recursive, SearchCondition searchConditions, object userState = null)
        {
            return SetMultipleFilesAttributesAsync(remotePath, attributes, recursive, searchConditions, this.OnSetMultipleFilesAttributesCompleted, userState);
        }

        /// <summary>
        /// Sets attributes of the files under the given directory to given attributes based on the searchCondition.
        /// </summary>
        /// <param name="remotePath">The path that contains files to be changed.</param>
        /// <param name="attributes">The attributes you want to change.</param>
        /// <param name="buildTree">Set true if you want a tree of file system items. When true, the file system children will be read always, not just when matches are found in search.</param>
        /// <param name="recursive">Set true to search into subdirectories.</param>
        /// <param name="searchCondition">Used to filter the files to be changed.</param>
        /// <param name="callback">A callback method to be called after operation completed.</param>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return SetMultipleFilesAttributesAsync(remotePath, null, attributes, buildTree, recursive, searchCondition, callback, userState);
        }

        /// <summary>
        /// Sets attributes of the files under the given directory to given attributes based on the searchCondition.
        /// </summary>
        /// <param name="remotePath">The path that contains files to be changed.</param>
        /// <param name="attributes">The attributes you want to change.</param>
        /// <param name="buildTree">Set true if you want a tree of file system items. When true, the file system children will be read always, not just when matches are found in search.</param>
        /// <param name="recursive">Set true to search into subdirectories.</param>
        /// <param name="searchCondition">Used to filter the files to be changed.</param>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition, object userState = null)
        {
            return SetMultipleFilesAttributesAsync(remotePath, attributes, buildTree, recursive, searchCondition, this.OnSetMultipleFilesAttributesCompleted, userState);
        }
        #endregion

        #region Multi-part download

        /// <summary>
        /// Shared by every part worker of one download. CompletedParts and BytesTransferred are
        /// updated with Interlocked, and Complete reads the rest under a lock on this object.
        /// FileLength stays at -1 until it is known.
        /// </summary>
        private sealed class MultiPartDownloadState
        {
            public bool Aborted;
            public int CompletedParts;
            public ManualResetEvent CompletedEvent;
            public long StartOffset;
            public bool Finished;
            public MultiPartDownloadResult Result;
            public string CurrentDirectory;
            public Sftp Owner;
            public bool UseSeparateConnections;
            public ProgressFileItem FileItem;
            public long LastReportedBytes;
            public int LastProgressTick;
            public long BytesTransferred;
            public MultiPartDownloadErrorEventHandler ErrorHandler;
            public MultiPartDownloadCompletedEventHandler CompletedHandler;
            public MultiPartDownloadWorker[] Parts;
            public long FileLength = -1L;
        }

        /// <summary>
        /// Downloads the byte range starting at Offset and running Length bytes into its own Output
        /// stream. After a read failure that the handler chooses to retry, it reopens the remote
        /// file at the point it had reached.
        /// </summary>
        private sealed class MultiPartDownloadWorker
        {
            /// <summary>
            /// These cast values are the error kinds reported to the error handler, and the two
            /// TransferState values are the kinds reported with the progress events.
            /// </summary>
            private const MultiPartDownloadErrorType ConnectError = (MultiPartDownloadErrorType)0;
            private const MultiPartDownloadErrorType ReadError = (MultiPartDownloadErrorType)1;
            private const MultiPartDownloadErrorType WriteError = (MultiPartDownloadErrorType)2;
            private const TransferState DownloadingState = (TransferState)40;
            private const TransferState DownloadCompletedState = (TransferState)61;

            internal long Offset;
            internal long Length;
            private readonly MultiPartDownloadState _state;
            private Sftp _client;
            private int _threadId;
            private string _remotePath;
            internal Exception Error;
            private long _bytesDownloaded;
            internal Stream Output;

            public MultiPartDownloadWorker(MultiPartDownloadState state, int threadId, string remotePath)
            {
                _state = state;
                _threadId = threadId;
                _remotePath = remotePath;
            }

            /// <summary>
            /// Always finishes by closing Output and calling Complete, even when no client could be
            /// obtained, so the shared count of completed parts reaches the number of parts.
            /// </summary>
            public void Run()
            {
                bool ownsClient = false;
                _bytesDownloaded = 0;
                Stream input = null;

                if (AcquireClient(ref ownsClient))
                {
                    int blockSize = _client._settings.DownloadBlockSize;
                    byte[] buffer = new byte[blockSize];
                    bool restart;

                    // Each pass opens a new remote stream. A restart resumes at Offset +
                    // _bytesDownloaded, so bytes that were already written are not fetched again.
                    do
                    {
                        restart = false;

                        // A stream left over from a failed pass is closed before reopening. Errors
                        // from closing it are ignored, because it is being discarded anyway.
                        if (input != null)
                        {
                            try
                            {
                                input.Close();
                            }
                            catch
                            {
                            }
                            input = null;
                        }

                        try
                        {
                            input = _client.OpenDownloadStreamSync(_remotePath, SeekOrigin.Begin, Offset + _bytesDownloaded, null);
                        }
                        catch (Exception ex)
                        {
                            if (ShouldRetry(ReadError, ex))
                            {
                                restart = true;
                                // continue goes to the while (restart) test, and because restart
                                // is true, the loop tries to open the stream again.
                                continue;
                            }
                            Error = ex;
                            _state.Aborted = true;
                            break;
                        }

                        // Every worker stops after its current block once any part sets Aborted.
                        while (!_state.Aborted)
                        {
                            // The last read is cut down so the part never reads past its range.
                            // For example, with Length 100000, 98304 bytes already downloaded and
                            // a block size of 32768, the read asks for 1696 bytes.
                            int count = _bytesDownloaded + blockSize > Length ? (int)(Length - _bytesDownloaded) : blockSize;
                            int read;
                            try
                            {
                                read = input.Read(buffer, 0, count);
                            }
                            catch (Exception ex)
                            {
                                if (ShouldRetry(ReadError, ex))
                                {
                                    restart = true;
                                    break;
                                }
                                Error = ex;
                                _state.Aborted = true;
                                break;
                            }

                            // A read of zero bytes means the remote end has no more data for this
                            // range, so the part ends with what it has.
                            if (read == 0)
                                break;

                            if (!WriteBlock(buffer, read))
                                break;

                            _bytesDownloaded += read;
                            // The shared total is updated atomically because every part adds to it
                            // at the same time.
                            Interlocked.Add(ref _state.BytesTransferred, (long)read);

                            // Progress is raised at most once per ProgressInterval milliseconds
                            // across all parts. The delta reported is the number of bytes since
                            // the last report.
                            if (Environment.TickCount - _state.LastProgressTick >= _client.ProgressInterval)
                            {
                                _state.LastProgressTick = Environment.TickCount;
                                FileSystemProgressEventArgs progress = new FileSystemProgressEventArgs((AsyncOperation)null, DownloadingState, _state.BytesTransferred, _state.BytesTransferred - _state.LastReportedBytes, _state.FileItem);
                                _state.FileItem.TransferStatistics.TotalBytesTransferred = _state.BytesTransferred;
                                FileSystemProgressEventArgs.RaiseEvent(progress);
                                _state.LastReportedBytes = _state.BytesTransferred;
                            }

                            // The part is done once its whole range has been written.
                            if (_bytesDownloaded >= Length)
                                break;
                        }
                    } while (restart);
                }

                // Cleanup runs whether the loop ended normally, through an abort, or without a
                // client.
                if (input != null)
                {
                    try
                    {
                        input.Close();
                    }
                    catch
                    {
                    }
                }

                // Only a cloned connection is disconnected; the owner's connection is left open.
                // Errors raised during cleanup are recorded only when no earlier error exists, so
                // the first failure is the one kept.
                if (ownsClient)
                {
                    try
                    {
                        _client.Disconnect();
                    }
                    catch (Exception ex)
                    {
                        if (Error == null)
                            Error = ex;
                    }
                }

                try
                {
                    Output.Close();
                }
                catch (Exception ex)
                {
                    if (Error == null)
                        Error = ex;
                }

                Complete();
            }

            /// <summary>
            /// Part 0, and every part when separate connections are off, shares the owner's client.
            /// Any other part clones the owner and connects with the same credentials, and keeps
            /// retrying for as long as the error handler asks.
            /// </summary>
            private bool AcquireClient(ref bool ownsClient)
            {
                if (_threadId == 0 || !_state.UseSeparateConnections)
                {
                    _client = _state.Owner;
                    return true;
                }

                while (true)
                {
                    try
                    {
                        _client = (Sftp)_state.Owner.Clone();
                        _client.EnsureFileSystem(_state.Owner, _state.Owner._userName, _state.Owner._password);
                        // A failure to change into the owner's current directory is ignored. The
                        // part still proceeds on the new connection.
                        try
                        {
                            _client.SetCurrentDirectorySync(_state.CurrentDirectory, (AsyncOperation)null);
                        }
                        catch
                        {
                        }
                        // The thread id is applied only after a successful connect, so ownsClient
                        // is set only for a client that has to be disconnected later.
                        _client.ThreadId = _threadId;
                        ownsClient = true;
                        return true;
                    }
                    catch (Exception ex)
                    {
                        if (ShouldRetry(ConnectError, ex))
                            continue;

                        _state.Aborted = true;
                        Error = ex;
                        return false;
                    }
                }
            }

            /// <summary>
            /// Remembers the output position before writing. On a retry it seeks back there, so a
            /// partly written block is overwritten instead of duplicated. If that seek fails, the
            /// part aborts and keeps the write error rather than the seek error.
            /// </summary>
            private bool WriteBlock(byte[] buffer, int count)
            {
                long position = Output.Position;
                while (true)
                {
                    try
                    {
                        Output.Write(buffer, 0, count);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        if (ShouldRetry(WriteError, ex))
                        {
                            try
                            {
                                Output.Position = position;
                            }
                            catch (Exception)
                            {
                                Error = ex;
                                _state.Aborted = true;
                                return false;
                            }
                            continue;
                        }

                        Error = ex;
                        _state.Aborted = true;
                        return false;
                    }
                }
            }

            /// <summary>
            /// With no error handler, every error is final. Otherwise the handler's Retry flag
            /// decides whether to try again.
            /// </summary>
            private bool ShouldRetry(MultiPartDownloadErrorType errorType, Exception ex)
            {
                if (_state.ErrorHandler == null)
                    return false;

                MultiPartDownloadErrorEventArgs args = new MultiPartDownloadErrorEventArgs(errorType, ex, (IRemoteFileSystem)_client, _threadId);
                _state.ErrorHandler(args);
                return args.Retry;
            }

            /// <summary>
            /// The count is increased under the lock, so exactly one worker, the last one to
            /// finish, sees CompletedParts equal to the number of parts. Finished prevents the
            /// result from being built twice.
            /// </summary>
            private void Complete()
            {
                lock (_state)
                {
                    Interlocked.Increment(ref _state.CompletedParts);
                    if (_state.CompletedParts == _state.Parts.Length && !_state.Finished)
                    {
                        FileSystemProgressEventArgs progress = new FileSystemProgressEventArgs((AsyncOperation)null, DownloadCompletedState, _state.BytesTransferred, 0L, _state.FileItem);
                        FileSystemProgressEventArgs.RaiseEvent(progress);

                        // The errors array is indexed by part. It is returned only when the
                        // download failed. Aborted by itself marks the download as failed, so some
                        // entries of the array can be null.
                        Exception[] errors = new Exception[_state.Parts.Length];
                        long total = 0L;
                        bool failed = _state.Aborted;
                        for (int i = 0; i < _state.Parts.Length; i++)
                        {
                            MultiPartDownloadWorker part = _state.Parts[i];
                            if (part.Error != null)
                            {
                                errors[i] = part.Error;
                                failed = true;
                            }
                            // The total is the sum of the bytes each part wrote, including parts
                            // that failed partway.
                            total += part._bytesDownloaded;
                        }

                        MultiPartDownloadResult result = new MultiPartDownloadResult(total, failed ? errors : null);
                        _state.Result = result;
                        if (_state.CompletedHandler != null)
                        {
                            _state.CompletedHandler(result);
                        }
                        _state.Finished = true;
                        // The completed handler has already been called, and Result is set, before
                        // waiters are released.
                        _state.CompletedEvent.Set();
                    }
                }
            }
        }

        private enum InternalOperation : int
        {
            Operation0 = 0,
            Operation1 = 1,
            Operation2 = 2,
            Operation3 = 3,
            Operation4 = 4,
            Operation5 = 5,
            Operation6 = 6,
            Operation7 = 7,
            Operation8 = 8,
            Operation9 = 9,
            Operation10 = 10,
            Operation11 = 11,
            Operation12 = 12,
            Operation13 = 13,
            Operation14 = 14,
            Operation15 = 15,
            Operation16 = 16,
            Operation17 = 17,
            Operation18 = 18,
            Operation19 = 19,
            Operation20 = 20,
            Operation21 = 21,
            Operation22 = 22,
        }
        #endregion
    }
}
