namespace ComponentPro.IO
{
    public abstract partial class FileSystem : System.ComponentModel.Component, IAsyncOperationOwner, IFileSystem, ComponentPro.Diagnostics.ITraceSource
    {
#if TRANSFER_MULTI_QUICK // left out of the build: the multi-thread quick transfer is never constructed
        sealed partial class TransferrerMultiQuick : Transferrer
        {
            /// <summary>
            /// Returns the file system a worker thread should use for one side of the transfer,
            /// caching it in the thread info so later calls return the same instance.
            /// </summary>
            internal override FileSystem SetupThreadFileSystem(FileSystem fileSystem, TransferThreadInfo threadInfo, bool source)
            {
                FileSystem clone;
                if (source)
                {
                    if (threadInfo._sourceItemList == null)
                    {
                        // With no worker list, or when threadInfo.threadId is 0, the caller's own
                        // instance is shared rather than cloned.
                        if (TransferContext.Threads.Count == 0 || threadInfo._threadId == 0)
                        {
                            threadInfo._sourceItemList = fileSystem;
                        }
                        else
                        {
                            // Other threads get their own clone, connected with the source
                            // connection and authentication parameters and tagged with the thread
                            // id.
                            clone = fileSystem.Clone();
                            clone.ThreadId = threadInfo.ThreadId;
                            clone.EnsureFileSystem(fileSystem, TransferContext.Options.SrcConnectionParameters, TransferContext.Options.SrcAuthenticationParameters);
                            if (TransferContext.SourcePath != null)
                            {
                                // A failure to change into TransferContext.c_WCM is swallowed, so the clone
                                // keeps whatever current directory it got from connecting.
                                try
                                {
                                    clone.SetCurrentDirectorySync(TransferContext.SourcePath, null);
                                }
                                catch
                                {
                                }
                            }
                            threadInfo._sourceItemList = clone;
                        }
                    }
                    return threadInfo._sourceItemList;
                }

                // Destination side, handled the same way as the source but with the destination
                // parameters and TransferContext.c_T0K as the starting directory.
                if (threadInfo._destination == null)
                {
                    if (TransferContext.Threads.Count == 0 || threadInfo._threadId == 0)
                    {
                        threadInfo._destination = fileSystem;
                    }
                    else
                    {
                        clone = fileSystem.Clone();
                        clone.ThreadId = threadInfo.ThreadId;
                        clone.EnsureFileSystem(fileSystem, TransferContext.Options.DestConnectionParameters, TransferContext.Options.DestAuthenticationParameters);
                        if (TransferContext.DestinationPath != null)
                        {
                            try
                            {
                                clone.SetCurrentDirectorySync(TransferContext.DestinationPath, null);
                            }
                            catch
                            {
                            }
                        }
                        threadInfo._destination = clone;
                    }
                }
                return threadInfo._destination;
            }
            
            /// <summary>
            /// Order matters here. Workers are told to stop, their clones are disposed, the totals
            /// are passed to both file systems, and only then is completion reported.
            /// </summary>
            internal void FinishTransfer()
            {
                TransferContext.Threads.PauseAll(TransferThreadState.Stopping);

                int index;
                TransferThreadInfo threadInfo;
                // Starts at 1, so the entry at index 0 is never disposed here. Entries whose
                // Source is the main source instance are skipped as well.
                for (index = 1; index < TransferContext.Threads.Count; index++)
                {
                    threadInfo = TransferContext.Threads[index];
                    if (threadInfo.Source != TransferContext.SourceFileSystem)
                    {
                        if (threadInfo._sourceItemList != null)
                        {
                            threadInfo._sourceItemList.Dispose();
                        }
                        if (threadInfo._destination != null)
                        {
                            threadInfo._destination.Dispose();
                        }
                    }
                }

                FileSystem source = TransferContext.SourceFileSystem;
                FileSystem destination = TransferContext.DestinationFileSystem;
                // The source is always told Download and the destination Upload. When both sides
                // are the same instance, the destination call is skipped so the totals are not
                // applied twice.
                source.c_P6K(FileSystemOperationKind.Download, TransferContext.TransferStatistics, TransferContext.AsyncOperation);
                if (source != destination)
                {
                    destination.c_P6K(FileSystemOperationKind.Upload, TransferContext.TransferStatistics, TransferContext.AsyncOperation);
                }
                TransferContext.TransferStatistics.Ended = System.DateTime.Now;
                TransferContext.TransferStatistics.c_NE(TransferContext.Options.RetainFileList);
                FileSystemProgressEventArgs args = new FileSystemProgressEventArgs(TransferContext.AsyncOperation, TransferState.MultiFileOperationCompleted, TransferContext.TransferStatistics);
                source.OnProgress(args);
                // The same event args go to each distinct side, so a same-instance transfer raises
                // MultiFileOperationCompleted only once.
                if (source != destination) { destination.OnProgress(args); }
                if (c_HCM != null)
                {
                    // Polls every 40 ms, including index 0. c_HCM is only set after every thread
                    // reports Stopped, and this loop has no timeout.
                    while (true)
                    {
                        bool allStopped = true;
                        for (int i = 0; i < TransferContext.Threads.Count; i++)
                        {
                            if (TransferContext.Threads[i].State != TransferThreadState.Stopped)
                            {
                                allStopped = false;
                                break;
                            }
                        }
                        if (allStopped)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(40);
                    }
                    c_HCM.Set();
                }
            }
        }
#endif
		/// <summary>
		/// Values are explicit, so reordering members does not change them. New members need fresh
		/// numbers.
		/// </summary>
		internal enum FeatureKind
        {
			Core = 0,
            ListDirectory = 1,
            GetItemInfo = 2,
            CreateDirectory = 3,
            DeleteDirectory = 4,
            DeleteFile = 5,
            Rename = 6,
            OpenRead = 7,
            OpenWrite = 8,
            SetCurrentDirectory = 9,
            GetCurrentDirectory = 10,
            Exists = 11,
            GetLength = 12,
            GetLastWriteTime = 13,
			SetLastWriteTime = 14,
            Checksum = 15,
            Copy = 16,
            Move = 17,
            Async = 18,
            ThreadSafe = 19,
            AsyncThreadSafe = 20,
            AsyncThreadSafeExtended = 21,
            AsyncThreadSafeAdvanced = 22,
			FileAttributeHandler = 23,
            Authentication = 24,
            SshTunnel = 25,
            SshAuthentication = 26,
            SshPrivateKeyAuthentication = 27,
            DriveMap = 28,
            RdsAuthentication = 29,
            HttpAuthentication = 30,
        }
        protected enum ItemProcessState
        {
            None,
            Processing,
            Completed,
        }
    }
}

#if GLOBAL_FILE_OPERATIONS // left out of the build: a second copy of the item operations in ComponentPro.IO (SinglePathOperation.cs, ...), nothing uses these
/// <summary>
/// Carries two sets of states, the Second ones for a second phase on the same item.
/// </summary>
internal abstract class ItemOperation
{
    public string Description;
    public System.ComponentModel.AsyncOperation AsyncOperation;
    public ComponentPro.IO.ProgressFileItem Item;
    public ComponentPro.IO.TransferConfirmNextActions AllowedActions;
    public ComponentPro.IO.TransferState StartingState, CompletedState, FailedState, SecondStartingState, SecondCompletedState, SecondFailedState;
    public ComponentPro.IO.TransferConfirmReason ConfirmReason;
    public ComponentPro.IO.FileSystemExceptionStatus ExceptionStatus;
    public ItemOperation(string description, System.ComponentModel.AsyncOperation asyncOperation, ComponentPro.IO.ProgressFileItem item, ComponentPro.IO.TransferConfirmNextActions allowedActions, ComponentPro.IO.TransferState startingState, ComponentPro.IO.TransferState completedState, ComponentPro.IO.TransferState failedState, ComponentPro.IO.TransferState secondStartingState, ComponentPro.IO.TransferState secondCompletedState, ComponentPro.IO.TransferState secondFailedState, ComponentPro.IO.TransferConfirmReason confirmReason, ComponentPro.IO.FileSystemExceptionStatus exceptionStatus)
    {
        Description = description;
        AsyncOperation = asyncOperation;
        Item = item;
        AllowedActions = allowedActions;
        StartingState = startingState;
        CompletedState = completedState;
        FailedState = failedState;
        SecondStartingState = secondStartingState;
        SecondCompletedState = secondCompletedState;
        SecondFailedState = secondFailedState;
        ConfirmReason = confirmReason;
        ExceptionStatus = exceptionStatus;
    }
    /// <summary>
    /// Unlike FileOperation.Execute, this returns no Result.
    /// </summary>
    public abstract void Execute();
    public virtual void SetSourcePath(string path)
    {
    }
    public virtual void SetDestinationPath(string path)
    {
    }
    public virtual void Rename(string newName)
    {
    }
    public abstract string GetErrorMessage();
    public abstract ComponentPro.IO.FileInfoBase GetFileInfo(bool source);
}
internal abstract class FileOperation
{
    public string Description;
    public System.ComponentModel.AsyncOperation AsyncOperation;
    public ComponentPro.IO.FileSystem TargetFileSystem;
    public ComponentPro.IO.ProgressFileItem Item;
    public ComponentPro.IO.TransferConfirmNextActions AllowedActions;
    public ComponentPro.IO.TransferState StartingState, CompletedState, FailedState;
    public ComponentPro.IO.TransferConfirmReason ConfirmReason;
    public ComponentPro.IO.FileSystemExceptionStatus ExceptionStatus;
    /// <summary>
    /// Skipped lets an operation report that nothing had to be done, as distinct from success or
    /// failure.
    /// </summary>
    internal enum Result
    {
        Failed,
        Succeeded,
        Skipped
    }
    public FileOperation(string description, System.ComponentModel.AsyncOperation asyncOperation, ComponentPro.IO.FileSystem fileSystem, ComponentPro.IO.ProgressFileItem item, ComponentPro.IO.TransferConfirmNextActions allowedActions, ComponentPro.IO.TransferState startingState, ComponentPro.IO.TransferState completedState, ComponentPro.IO.TransferState failedState, ComponentPro.IO.TransferConfirmReason confirmReason, ComponentPro.IO.FileSystemExceptionStatus exceptionStatus)
    {
        Description = description;
        AsyncOperation = asyncOperation;
        TargetFileSystem = fileSystem;
        Item = item;
        AllowedActions = allowedActions;
        StartingState = startingState;
        CompletedState = completedState;
        FailedState = failedState;
        ConfirmReason = confirmReason;
        ExceptionStatus = exceptionStatus;
    }
    public abstract FileOperation.Result Execute();
    public abstract void SetSourcePath(string path);
    public virtual void SetDestinationPath(string path)
    {
    }
    public virtual void Rename(string newName)
    {
    }
    public abstract string GetErrorMessage();
    public abstract ComponentPro.IO.FileInfoBase GetFileInfo(bool source);
    /// <summary>
    /// Null when no AsyncOperation is attached.
    /// </summary>
    public object UserState
    {
        get
        {
            if (AsyncOperation == null)
            {
                return null;
            }
            return AsyncOperation.UserSuppliedState;
        }
    }
    /// <summary>
    /// The default returns the exception unchanged. Overrides can add context before it is raised.
    /// </summary>
    public virtual System.Exception PrepareException(ComponentPro.IO.FileSystemException exception)
    {
        return exception;
    }
}
internal abstract class PathOperation : FileOperation
{
    private string path;
    protected string resolvedPath;
    private string messageFormat;
    private bool isFile;
    protected bool isSource;
    public PathOperation(string path, string messageFormat, bool isFile, bool isSource, System.ComponentModel.AsyncOperation asyncOperation, ComponentPro.IO.FileSystem fileSystem, ComponentPro.IO.ProgressFileItem item, ComponentPro.IO.TransferConfirmNextActions allowedActions, ComponentPro.IO.TransferState startingState, ComponentPro.IO.TransferState completedState, ComponentPro.IO.TransferState failedState, ComponentPro.IO.TransferConfirmReason confirmReason, ComponentPro.IO.FileSystemExceptionStatus exceptionStatus) : base(null, asyncOperation, fileSystem, item, allowedActions, startingState, completedState, failedState, confirmReason, exceptionStatus)
    {
        this.path = path;
        this.messageFormat = messageFormat;
        this.isFile = isFile;
        this.isSource = isSource;
    }
    protected internal string FullPath
    {
        get
        {
            // An explicit path always wins over the item. With neither a path nor an item, this
            // returns null.
            if (path != null || Item == null)
            {
                return path;
            }
            // isSource chooses which side of the item supplies the path.
            if (!isSource)
            {
                return Item.DestinationFileInfo.FullName;
            }
            return Item.SourceFileInfo.FullName;
        }
    }
    protected internal string OriginalPath
    {
        get
        {
            if (path != null || Item == null)
            {
                return path;
            }
            if (!isSource)
            {
                return Item.DestinationFileInfo.OriginalPath;
            }
            return Item.SourceFileInfo.OriginalPath;
        }
    }
    public override FileOperation.Result Execute()
    {
        // Resolves OriginalPath, not FullPath, into resolvedPath. Subclasses must call this before
        // using resolvedPath, which is null until then.
        resolvedPath = TargetFileSystem.TransformForMappedTransfers(this, Item, OriginalPath, AsyncOperation);
        return FileOperation.Result.Succeeded;
    }
    /// <summary>
    /// Ignored unless this operation targets the source side, so one call can be made on every
    /// operation of a transfer.
    /// </summary>
    public override void SetSourcePath(string path)
    {
        if (isSource)
        {
            this.path = path;
        }
    }
    public override void SetDestinationPath(string path)
    {
        if (!isSource)
        {
            this.path = path;
        }
    }
    /// <summary>
    /// Keeps the directory of FullPath and replaces only the name. With '/' as separator,
    /// '/a/b.txt' and "c.txt" give directory "/a" combined with "c.txt". The result is stored as an
    /// explicit path, so it overrides the item from then on.
    /// </summary>
    public override void Rename(string newName)
    {
        string directory, name;
        ComponentPro.IO.FileSystemPath.SplitPath(FullPath, TargetFileSystem.DirectorySeparators, out directory, out name);
        path = TargetFileSystem.CombinePath(directory, newName);
    }
    public override string GetErrorMessage()
    {
        return string.Format(messageFormat, FullPath);
    }
    /// <summary>
    /// Returns null for the side this operation does not target.
    /// </summary>
    public override ComponentPro.IO.FileInfoBase GetFileInfo(bool source)
    {
        if (source != isSource)
        {
            return null;
        }
        return TargetFileSystem.CreateFileInfo(FullPath, isFile);
    }
}
internal sealed class CreateDirectoryOperation : PathOperation
{
    /// <summary>
    /// Values start at 1, so default(Mode) is 0 and matches neither member. Such a mode falls to
    /// the else branch and creates the directory without an existence check.
    /// </summary>
    internal enum Mode
    {
        SkipIfExists = 1,
        EnsureCreated
    }
    private CreateDirectoryOperation.Mode mode;
    public CreateDirectoryOperation(string path, bool isSource, System.ComponentModel.AsyncOperation asyncOperation, ComponentPro.IO.FileSystem fileSystem, ComponentPro.IO.ProgressFileItem item, CreateDirectoryOperation.Mode mode) : base(path, "Unable to create empty directory '{0}'.", false, isSource, asyncOperation, fileSystem, item, ComponentPro.IO.TransferConfirmNextActions.Rename, ComponentPro.IO.TransferState.CreatingDirectory, ComponentPro.IO.TransferState.DirectoryCreated, ComponentPro.IO.TransferState.DirectoryCreationFailed, ComponentPro.IO.TransferConfirmReason.DirectoryCreationFailed, ComponentPro.IO.FileSystemExceptionStatus.CannotCreateDirectory)
    {
        this.mode = mode;
    }
    /// <summary>
    /// Renames through the item instead of the stored path, unlike PathOperation.Rename.
    /// </summary>
    public override void Rename(string newName)
    {
        ComponentPro.IO.FileSystem.RenameItem(Item, isSource, newName);
    }
    public override FileOperation.Result Execute()
    {
        // A false result from ValidateItemName ends the operation as Failed before anything is created.
        if (!ComponentPro.IO.FileSystem.ValidateItemName(Item, isSource, AsyncOperation))
        {
            return FileOperation.Result.Failed;
        }
        if (mode == CreateDirectoryOperation.Mode.EnsureCreated)
        {
            // EnsureCreated uses FullPath directly and skips the TransformForMappedTransfers resolution done by
            // base.Execute.
            resolvedPath = FullPath;
            // A true result is reported as Skipped rather than Succeeded.
            if (TargetFileSystem.EnsuresDirectoryCreatedSync(resolvedPath, Item, AsyncOperation))
            {
                return FileOperation.Result.Skipped;
            }
        }
        else
        {
            base.Execute();
            if (mode == CreateDirectoryOperation.Mode.SkipIfExists && TargetFileSystem.DirectoryExistsSync(resolvedPath, AsyncOperation))
            {
                return FileOperation.Result.Skipped;
            }
            TargetFileSystem.CreateDirectorySync(resolvedPath, Item, AsyncOperation);
        }
        return FileOperation.Result.Succeeded;
    }
}
internal sealed class DeleteDirectoryOperation : PathOperation
{
    /// <summary>
    /// removingSource chooses between two sets of state values for starting, completed and failed.
    /// </summary>
    public DeleteDirectoryOperation(string path, bool isSource, System.ComponentModel.AsyncOperation asyncOperation, ComponentPro.IO.FileSystem fileSystem, ComponentPro.IO.ProgressFileItem item, bool removingSource) : base(path, "Unable to delete empty directory '{0}'.", false, isSource, asyncOperation, fileSystem, item, default(ComponentPro.IO.TransferConfirmNextActions), (ComponentPro.IO.TransferState)(removingSource ? 6 : 45), (ComponentPro.IO.TransferState)(removingSource ? 68 : 67), (ComponentPro.IO.TransferState)(removingSource ? 97 : 95), ComponentPro.IO.TransferConfirmReason.EmptyDirectoryDeletionFailed, ComponentPro.IO.FileSystemExceptionStatus.CannotDeleteDirectory)
    {
    }
    public override FileOperation.Result Execute()
    {
        base.Execute();
        TargetFileSystem.DeleteDirectorySync(resolvedPath, Item, AsyncOperation);
        return FileOperation.Result.Succeeded;
    }
}
internal sealed class MoveOperation : FileOperation
{
    private string sourcePath, destinationPath;
    private bool overwrite;
    public MoveOperation(string sourcePath, string destinationPath, bool overwrite, System.ComponentModel.AsyncOperation asyncOperation, ComponentPro.IO.FileSystem fileSystem, ComponentPro.IO.ProgressFileItem item) : base(null, asyncOperation, fileSystem, item, ComponentPro.IO.TransferConfirmNextActions.Rename, ComponentPro.IO.TransferState.MovingItem, ComponentPro.IO.TransferState.ItemMoved, ComponentPro.IO.TransferState.ItemMoveFailed, ComponentPro.IO.TransferConfirmReason.ItemMoveFailed, ComponentPro.IO.FileSystemExceptionStatus.CannotMoveItem)
    {
        this.sourcePath = sourcePath;
        this.destinationPath = destinationPath;
        this.overwrite = overwrite;
    }
    public override FileOperation.Result Execute()
    {
        ComponentPro.IO.FileSystemTransferStatistics statistics;
        if (overwrite)
        {
            // When overwriting a directory, the statistics returned by DeleteInternal decide success. If 2
            // directories and 5 files were counted but only 1 and 5 processed (6 < 7), the move
            // fails before any rename.
            if (Item.SourceFileInfo.IsDirectory)
            {
                statistics = TargetFileSystem.DeleteInternal(Item.DestinationFileInfo.FullName, true, null, true, new ComponentPro.IO.MultiFileOperationOptions(), 0, false, AsyncOperation);
                if (statistics.TotalDirectories + statistics.TotalFiles > statistics.DirectoriesProcessed + statistics.FilesProcessed)
                {
                    return FileOperation.Result.Failed;
                }
            }
            else if (!ComponentPro.IO.FileSystem.ExecCommand(new DeleteFileOperation(Item.DestinationFileInfo.FullName, false, AsyncOperation, TargetFileSystem, Item)))
            {
                return FileOperation.Result.Failed;
            }
        }
        // Only the source path goes through TransformForMappedTransfers. The destination is passed to RenameSync as
        // given.
        string resolvedSource = TargetFileSystem.TransformForMappedTransfers(this, Item, sourcePath, AsyncOperation);
        string destination = destinationPath;
        // RenameSync takes no overwrite flag, so the existing destination has to be removed first,
        // as done above.
        TargetFileSystem.RenameSync(resolvedSource, destination, Item, AsyncOperation);
        return FileOperation.Result.Succeeded;
    }
    public override void SetSourcePath(string path)
    {
        sourcePath = path;
    }
    public override void SetDestinationPath(string path)
    {
        destinationPath = path;
    }
    public override string GetErrorMessage()
    {
        return string.Format("Unable to move item '{0}' to '{1}'.", sourcePath, destinationPath);
    }
    /// <summary>
    /// Both sides are built with isFile set to true, whatever the item is.
    /// </summary>
    public override ComponentPro.IO.FileInfoBase GetFileInfo(bool source)
    {
        if (source)
        {
            return TargetFileSystem.CreateFileInfo(sourcePath, true);
        }
        return TargetFileSystem.CreateFileInfo(destinationPath, true);
    }
    /// <summary>
    /// Attaches both sides of the item to the exception, and only when an item exists.
    /// </summary>
    public override System.Exception PrepareException(ComponentPro.IO.FileSystemException exception)
    {
        if (Item != null)
        {
            exception.SourceItem = Item.SourceFileInfo;
            exception.DestinationItem = Item.DestinationFileInfo;
        }
        return exception;
    }
}
internal sealed class DeleteFileOperation : PathOperation
{
    public DeleteFileOperation(string path, bool isSource, System.ComponentModel.AsyncOperation asyncOperation, ComponentPro.IO.FileSystem fileSystem, ComponentPro.IO.ProgressFileItem item) : base(path, "Unable to delete file '{0}'.", true, isSource, asyncOperation, fileSystem, item, default(ComponentPro.IO.TransferConfirmNextActions), ComponentPro.IO.TransferState.DeletingFile, ComponentPro.IO.TransferState.FileDeleted, ComponentPro.IO.TransferState.FileDeletionFailed, ComponentPro.IO.TransferConfirmReason.FileDeletionFailed, ComponentPro.IO.FileSystemExceptionStatus.CannotDeleteFile)
    {
    }
    public override FileOperation.Result Execute()
    {
        base.Execute();
        // Any failure of the first delete leads to one retry, but only on a disk-compatible file
        // system and only when the item is marked ReadOnly.
        try
        {
            TargetFileSystem.DeleteFileSync(resolvedPath, Item, AsyncOperation);
        }
        catch
        {
            ComponentPro.IO.IDiskCompatibleFileSystem diskFileSystem = TargetFileSystem as ComponentPro.IO.IDiskCompatibleFileSystem;
            ComponentPro.IO.FileInfoBase info;
            // Attributes come from the cached item info when there is an item. Otherwise the item
            // is looked up again by resolvedPath.
            if (Item != null)
            {
                if (isSource)
                {
                    info = Item.SourceFileInfo;
                }
                else
                {
                    info = Item.DestinationFileInfo;
                }
            }
            else
            {
                info = TargetFileSystem.GetItemInfo(resolvedPath);
            }
            if (diskFileSystem != null && info != null && (info.Attributes & System.IO.FileAttributes.ReadOnly) != 0)
            {
                // Clears ReadOnly by setting Normal, then retries once. An exception from the
                // retry propagates instead of the original one.
                diskFileSystem.SetAttributesSync(info, System.IO.FileAttributes.Normal, AsyncOperation);
                TargetFileSystem.DeleteFileSync(resolvedPath, Item, AsyncOperation);
            }
            else
            {
                // Rethrows the original exception with its stack trace when the read-only case
                // does not apply.
                throw;
            }
        }
        return FileOperation.Result.Succeeded;
    }
}

#endif
/// <summary>
/// Wraps a stream that is not created until a member first needs it, so a stream that is never used
/// is never opened.
/// </summary>
internal class LazyStream : System.IO.Stream
{
    public LazyStream(System.Func<System.IO.Stream> factory)
    {
        this.factory = factory;
    }
    private System.Func<System.IO.Stream> factory;
    private System.IO.Stream stream;
    public System.IO.Stream InnerStream
    {
        get
        {
            // The factory runs again on a later access if it returned null.
            if (stream == null)
            {
                stream = factory();
            }
            return stream;
        }
    }
    /// <summary>
    /// Lets a caller force the stream open ahead of time, for example to surface open errors early.
    /// </summary>
    public void EnsureOpened()
    {
        if (stream == null)
        {
            stream = factory();
        }
    }
    public override void Flush()
    {
        InnerStream.Flush();
    }
    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
        return InnerStream.Seek(offset, origin);
    }
    public override void SetLength(long value)
    {
        InnerStream.SetLength(value);
    }
    public override int Read(byte[] buffer, int offset, int count)
    {
        return InnerStream.Read(buffer, offset, count);
    }
    public override void Write(byte[] buffer, int offset, int count)
    {
        InnerStream.Write(buffer, offset, count);
    }
    public override bool CanRead
    {
        get
        {
            return InnerStream.CanRead;
        }
    }
    public override bool CanSeek
    {
        get
        {
            return InnerStream.CanSeek;
        }
    }
    public override bool CanWrite
    {
        get
        {
            return InnerStream.CanWrite;
        }
    }
    public override long Length
    {
        get
        {
            return InnerStream.Length;
        }
    }
    public override long Position
    {
        get
        {
            return InnerStream.Position;
        }
        set
        {
            InnerStream.Position = value;
        }
    }
    /// <summary>
    /// Does not open the stream, and returns null while it is unopened.
    /// </summary>
    public override string ToString()
    {
        if (stream == null)
        {
            return null;
        }
        return stream.ToString();
    }
    /// <summary>
    /// Closes only a stream that was actually created. Disposing an unused wrapper never calls the
    /// factory.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && stream != null)
        {
            stream.Close();
        }
    }
}

internal sealed class AsyncOperationState
{
    public AsyncOperationStatus Status;
    public System.ComponentModel.AsyncOperation AsyncOperation;
    public AsyncOperationState(System.ComponentModel.AsyncOperation asyncOperation)
    {
        AsyncOperation = asyncOperation;
    }
    /// <summary>
    /// Null when no AsyncOperation is attached.
    /// </summary>
    public object UserState
    {
        get
        {
            if (AsyncOperation != null)
            {
                return AsyncOperation.UserSuppliedState;
            }
            return null;
        }
    }
}
/// <summary>
/// None is 0, so a new AsyncOperationState starts as None until it is marked Canceled or Failed.
/// </summary>
internal enum AsyncOperationStatus
{
    None,
    Canceled,
    Failed,
}

/// <summary>
/// Members are single bits, so they combine. Files | Directories is 3, and all three kinds together
/// are 7.
/// </summary>
[System.Flags]
internal enum ItemKinds
{
    Files = 1,
    Directories = 2,
    Links = 4
}

/// <summary>
/// FinishTransfer passes Download for the source side and Upload for the destination side.
/// </summary>
internal enum FileSystemOperationKind
{
    Upload = 0,
    Download = 1,
    Delete = 2,
    Move = 3,
    Synchronize = 4,
    Search = 5,
    SetAttributes = 6,
    CalculateChecksum = 7,
}

internal static class Messages
{
    /// <summary>
    /// Entries containing {0} or {1} are string.Format templates, so callers must supply that many
    /// arguments.
    /// </summary>
    public const string
        FileAlreadyInCollection = "FileInfoCollection already contains file '{0}'.",
        SameFileSystemCopyNotAllowed = "The file system does not allow copying files on the same file system.",
        ItemNotUnderBasePath = "File or directory '{0}' is invalid, it must be under '{1}'. You may consider setting the sourceBasePath, baseDirectoryPath, localDirectoryPath, or remoteDirectoryPath parameter or a parameter with a similar name to null. That will avoid checking the input file list.",
        EmptyFileNameInList = "Source file list contains an empty file name.",
        InvalidSourceListItem = "Source file list must comprise paths in String and FileInfoBase instances.",
        CannotRetrieveHierarchy = "Unable to retrieve directory hierarchy of '{0}'.",
        CannotCalculateChecksums = "Cannot calculate checksums for '{0}' and '{1}' file.",
        CannotDeleteEmptyDirectory = "Unable to delete empty directory '{0}'.",
        DeleteEmptyDirectoryTimeout = "Timeout exceeded while deleting empty directory '{0}'.",
        CannotDeleteFile = "Unable to delete file '{0}'.",
        CannotProcessItem = "Unable to {0} file or directory '{1}'.",
        CannotOpenFile = "Unable to open file '{0}' for {1}.",
        CannotMoveItem = "Unable to move item '{0}' to '{1}'.",
        CannotRestoreProperties = "Unable to restore properties for item '{0}'.",
        TimeoutExceeded = "Timeout exceeded.",
        OperationCanceled = "The operation was canceled.",
        CannotCreateEmptyDirectory = "Unable to create empty directory '{0}'.",
        CannotCopyFile = "Unable to copy file from {0} to {1}.",
        FileAlreadyExists = "File '{0}' already exists.",
        DirectoryAlreadyExists = "Directory '{0}' already exists.",
        SymlinkFound = "Symlink '{0}' found.",
        RecursiveSymlinkFound = "Recursive symlink '{0}' found. The directory is being added twice.",
        RecursiveLinkOrDuplicate = "Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTree property of the TransferOptions object does cause any confliction.",
        CannotResolveSymlink = "Cannot resolve symlink '{0}'.",
        CustomComparerNull = "CustomCompare mode selected but the custom Comparer is null.",
        SyncComparerNull = "Comparer in SyncOptions is null.",
        IllegalPathCharacters = "Illegal characters in path.",
        IllegalMaskCharacters = "Illegal characters in mask.",
        CannotCancelItem = "Cannot cancel this item when it's not in a transfer.",
        CannotCopyToSameFile = "Cannot copy to the same file.",
        AndConditionTooFew = "An AndSearchCondition requires at least two conditions.",
        FileMasksEmpty = "The fileMasks is an empty string, or contains only whitespace.",
        FileMasksContainsPath = "The fileMasks contains a path.",
        OperationNotSupported = "The '{0}' operation is not supported.",
        PropertyNotAvailable = "This '{0}' property is not available for file '{1}' because it does not exist or inaccessible.",
        ItemNotFound = "File or directory '{0}' not found.",
        DirectoryNotFound = "Directory '{0}' not found.",
        FileNotFound = "File '{0}' not found.",
        FileReadOnly = "File '{0}' is read-only.",
        UnreadableStream = "Unreadble stream.",
        StreamReadOnly = "Stream is read-only.",
        NotMemoryFile = "{0} is not a memory file.",
        RenameFailed = "Failed to rename file '{0}' to '{1}'.",
        CopyFailed = "Failed to copy file '{0}' to '{1}'.",
        InvalidFileNameChars = "File name '{0}' contains one or more invalid characters.",
        InvalidDirectoryNameChars = "Directory name '{0}' contains one or more invalid characters.",
        NoCommonChecksum = "Source and destination file do not support checksum types in common.",
        PreferredChecksumNotSupported = "Either source or destination file system doesn't support the preferred checksum '{0}'.",
        ItemMustBeFile = "The item must be a file.",
        ItemMustBeDirectory = "The item must be a directory.",
        AttributeTypeMismatch = "Cannot apply attributes from an item to another one with a different type. e.g. from a File to a Directory or vice versa.",
        NoNewNameOrPattern = "Neither new name for the file nor renaming pattern is set.";
}

/// <summary>
/// Any is 0, so a default value accepts both files and directories.
/// </summary>
internal enum PathItemType
{
    Any = 0,
    File = 1,
    Directory = 2
}
/// <summary>
/// A bit flag, so new members must use further powers of two.
/// </summary>
[System.Flags]
internal enum TransferFlags
{
    Overwrite = 1,
}
