#pragma warning restore 1591
#region Outlined Types

/// <summary>
/// Thin wrapper over System.Threading.Thread that tracks its own alive flag and WorkerThreadState.
/// The state is kept by hand, so it is readable without relying on Thread.ThreadState.
/// </summary>
internal sealed class TransferWorkerThread
{
    private System.Threading.Thread thread;

    public TransferWorkerThread(System.Action<object> action)
    {
        TransferWorkerThread.StartClosure closure = new TransferWorkerThread.StartClosure();
        closure.action = action;
        closure.owner = this;
        System.Threading.ThreadStart start = new System.Threading.ThreadStart(closure.Run);
        thread = new System.Threading.Thread(start);
    }

    public void Start(object argument)
    {
        // The argument is stored before Start so the new thread reads it in StartClosure.Run. A
        // Thread can be started only once, so Start must be called at most once per instance.
        startArgument = argument;
        isAlive = true;
        thread.Start();
    }

    public WorkerThreadState ThreadState
    {
        get { return state; }
    }

    public void Abort()
    {
        thread.Abort();
    }

    public bool IsAlive
    {
        get { return isAlive; }
    }

    private object startArgument;

    private WorkerThreadState state;

    private bool isAlive;

    #region Nested Types

    private sealed class StartClosure
    {
        /// <summary>
        /// The finally block always resets the flags, even if the action throws or the thread is
        /// aborted, so Resume sees Stopped and creates a fresh thread.
        /// </summary>
        public void Run()
        {
            try
            {
                // ThreadState becomes Running only once the new thread actually runs. IsAlive is
                // already true from Start, so a started thread is not started again.
                owner.isAlive = true;
                owner.state = WorkerThreadState.Running;
                action.Invoke(owner.startArgument);
            }
            finally
            {
                owner.isAlive = false;
                owner.state = WorkerThreadState.Stopped;
            }
        }

        public TransferWorkerThread owner;

        public System.Action<object> action;
    }

    #endregion Nested Types
}

internal enum InternalOperationKind
{
    Kind0 = 0,

    Kind1 = 1,

    Kind2 = 2,

    Kind3 = 3,

    Kind4 = 4,

    Kind5 = 5,

    Kind6 = 6,

    Kind7 = 7
}

internal enum InternalMode
{
    Mode0 = 0,

    Mode1 = 1,

    Mode2 = 2
}

[System.Flags]
internal enum InternalFlags
{
    Flag1 = 1
}

internal enum InternalState
{
    State0 = 0,

    State1 = 1,

    State2 = 2
}

[System.Flags]
internal enum InternalOptions
{
    Option1 = 1,

    Option2 = 2,

    Option4 = 4,

    Option8 = 8
}

internal enum WorkerThreadState
{
    Unstarted = 0,

    Running = 1,

    Stopped = 2
}

internal static class ErrorMessages
{
    public const string FileAlreadyInCollection = "FileInfoCollection already contains file '{0}'.";

    public const string SameFileSystemCopyNotAllowed = "The file system does not allow copying files on the same file system.";

    public const string ItemNotUnderBasePath = "File or directory '{0}' is invalid, it must be under '{1}'. You may consider setting the sourceBasePath, baseDirectoryPath, localDirectoryPath, or remoteDirectoryPath parameter or a parameter with a similar name to null. That will avoid checking the input file list.";

    public const string EmptyFileNameInSourceList = "Source file list contains an empty file name.";

    public const string InvalidSourceListItem = "Source file list must comprise paths in String and FileInfoBase instances.";

    public const string DirectoryHierarchyRetrievalFailed = "Unable to retrieve directory hierarchy of '{0}'.";

    public const string ChecksumCalculationFailed = "Cannot calculate checksums for '{0}' and '{1}' file.";

    public const string DeleteEmptyDirectoryFailed = "Unable to delete empty directory '{0}'.";

    public const string DeleteEmptyDirectoryTimeout = "Timeout exceeded while deleting empty directory '{0}'.";

    public const string DeleteFileFailed = "Unable to delete file '{0}'.";

    public const string ItemOperationFailed = "Unable to {0} file or directory '{1}'.";

    public const string OpenFileFailed = "Unable to open file '{0}' for {1}.";

    public const string MoveItemFailed = "Unable to move item '{0}' to '{1}'.";

    public const string RestorePropertiesFailed = "Unable to restore properties for item '{0}'.";

    public const string TimeoutExceeded = "Timeout exceeded.";

    public const string OperationCanceled = "The operation was canceled.";

    public const string CreateEmptyDirectoryFailed = "Unable to create empty directory '{0}'.";

    public const string CopyFileFailed = "Unable to copy file from {0} to {1}.";

    public const string FileAlreadyExists = "File '{0}' already exists.";

    public const string DirectoryAlreadyExists = "Directory '{0}' already exists.";

    public const string SymlinkFound = "Symlink '{0}' found.";

    public const string RecursiveSymlinkFound = "Recursive symlink '{0}' found. The directory is being added twice.";

    public const string RecursiveLinkOrDuplicateItem = "Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTree property of the TransferOptions object does cause any confliction.";

    public const string CannotResolveSymlink = "Cannot resolve symlink '{0}'.";

    public const string CustomComparerIsNull = "CustomCompare mode selected but the custom Comparer is null.";

    public const string SyncOptionsComparerIsNull = "Comparer in SyncOptions is null.";

    public const string IllegalCharactersInPath = "Illegal characters in path.";

    public const string IllegalCharactersInMask = "Illegal characters in mask.";

    public const string CannotCancelItemNotInTransfer = "Cannot cancel this item when it's not in a transfer.";

    public const string CannotCopyToSameFile = "Cannot copy to the same file.";

    public const string AndConditionRequiresTwoConditions = "An AndSearchCondition requires at least two conditions.";

    public const string FileMasksEmpty = "The fileMasks is an empty string, or contains only whitespace.";

    public const string FileMasksContainsPath = "The fileMasks contains a path.";

    public const string OperationNotSupported = "The '{0}' operation is not supported.";

    public const string PropertyNotAvailable = "This '{0}' property is not available for file '{1}' because it does not exist or inaccessible.";

    public const string ItemNotFound = "File or directory '{0}' not found.";

    public const string DirectoryNotFound = "Directory '{0}' not found.";

    public const string FileNotFound = "File '{0}' not found.";

    public const string FileIsReadOnly = "File '{0}' is read-only.";

    public const string UnreadableStream = "Unreadble stream.";

    public const string StreamIsReadOnly = "Stream is read-only.";

    public const string NotAMemoryFile = "{0} is not a memory file.";

    public const string RenameFileFailed = "Failed to rename file '{0}' to '{1}'.";

    public const string CopyFileToFailed = "Failed to copy file '{0}' to '{1}'.";

    public const string InvalidCharactersInFileName = "File name '{0}' contains one or more invalid characters.";

    public const string InvalidCharactersInDirectoryName = "Directory name '{0}' contains one or more invalid characters.";

    public const string NoCommonChecksumType = "Source and destination file do not support checksum types in common.";

    public const string PreferredChecksumNotSupported = "Either source or destination file system doesn't support the preferred checksum '{0}'.";

    public const string ItemMustBeFile = "The item must be a file.";

    public const string ItemMustBeDirectory = "The item must be a directory.";

    public const string CannotApplyAttributesToDifferentType = "Cannot apply attributes from an item to another one with a different type. e.g. from a File to a Directory or vice versa.";

    public const string NoNewNameOrPattern = "Neither new name for the file nor renaming pattern is set.";
}

#endregion Outlined Types
#region Regular Source File

namespace ComponentPro.IO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Per-worker control object for a multi-threaded transfer. State changes go through the State
    /// setter under syncRoot, and processingEvent is the gate the worker waits on: set means run or
    /// observe a request, reset means block.
    /// </summary>
    public sealed class TransferThreadInfo
    {
        private object syncRoot = new object();

        /// <summary>
        /// A new instance starts as Stopped, so the first Resume takes the thread-start path.
        /// </summary>
        private TransferThreadState state = TransferThreadState.Stopped;

        internal global::TransferWorkerThread thread;

        internal int threadId;

        internal System.Action<object> threadProc;

        internal FileSystem source;

        internal string sourceDirectory;

        internal FileSystem destination;

        internal string destinationDirectory;

        private readonly IList<Exception> exceptions = new List<Exception>();

        internal ProgressFileItem currentItem;

        internal bool skipCancelOnPause;

        private EventHandler<TransferThreadStateChangedEventArgs> stateChanged;

        internal TransferThreadInfo()
        {
        }

        internal TransferThreadInfo(System.Action<object> proc)
        {
            threadProc = proc;
            thread = new global::TransferWorkerThread(proc);
        }

        /// <summary>
        /// Occurs when thread state is changed.
        /// A thread end state is Paused or Stopped.
        /// </summary>
        public event EventHandler<TransferThreadStateChangedEventArgs> StateChanged
        {
            // Synchronized accessors lock the instance, the same monitor Resume takes with lock
            // (this).
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { stateChanged += value; }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { stateChanged -= value; }
        }

        /// <summary>
        /// Gets thread state.
        /// </summary>
        public TransferThreadState State
        {
            get
            {
                TransferThreadState stateLocal;
                lock (syncRoot)
                {
                    stateLocal = state;
                }
                return stateLocal;
            }

            internal set
            {
                lock (syncRoot)
                {
                    if (state == value)
                    {
                        return;
                    }

                    // A stop or pause request is dropped when the thread is already Stopped, so
                    // Stop or Pause on an idle, never-resumed object raises no event and leaves it
                    // Stopped.
                    if (((value == TransferThreadState.Stopping) || (value == TransferThreadState.Pausing)) && (state == TransferThreadState.Stopped))
                    {
                        return;
                    }

                    if ((value == TransferThreadState.Pausing) && (state == TransferThreadState.Paused))
                    {
                        return;
                    }

                    // While a pause or stop is pending, the worker's own Idle/Processing reports
                    // are ignored, so the worker cannot overwrite the request before it reaches
                    // its checkpoint.
                    if (value == TransferThreadState.Idle || value == TransferThreadState.Processing)
                    {
                        if (state == TransferThreadState.Pausing || state == TransferThreadState.Stopping)
                        {
                            // A pending pause or stop takes precedence
                            return;
                        }
                    }

                    // oldState is captured here because the switch below needs the pre-change
                    // value (e.g. Pausing from Idle).
                    TransferThreadState oldState = state;

                    switch (value)
                    {
                        case TransferThreadState.Idle:
                            processingEvent.Reset();
                            break;

                        case TransferThreadState.Processing:
                            processingEvent.Set();
                            break;

                        // Pausing from Idle sets the event so a worker blocked on it wakes up,
                        // sees Pausing and moves itself to Paused; from Processing the event is
                        // reset so the worker blocks once it finishes its current file.
                        case TransferThreadState.Pausing:
                            if (oldState == TransferThreadState.Idle)
                            {
                                processingEvent.Set();
                            }
                            else
                            {
                                processingEvent.Reset();
                            }

                            break;

                        default:
                            // Stopping or Paused
                            if (value == TransferThreadState.Stopping)
                            {
                                processingEvent.Set();
                            }

                            if (value == TransferThreadState.Paused)
                            {
                                // Both file systems are logged out on Paused. Only Source is
                                // null-checked, so Destination is expected to be set whenever
                                // Source is.
                                if (Source != null)
                                {
                                    Source.Logout();
                                    Destination.Logout();
                                }

                                processingEvent.Reset();
                            }

                            break;

                    }

                    // The field is assigned before OnStateChanged runs, so listeners reading State
                    // or the args see the new value. Listeners run inside the syncRoot lock; the
                    // lock is re-entrant on the same thread, but a handler that waits on another
                    // thread that needs this lock will deadlock.
                    state = value;
                    OnStateChanged(oldState);
                }
            }
        }

        internal global::TransferWorkerThread Thread
        {
            get { return thread; }
        }

        public int ThreadId
        {
            get { return threadId; }
        }

        public FileSystem Source
        {
            get { return source; }
        }

        public FileSystem Destination
        {
            get { return destination; }
        }

        public IList<Exception> Exceptions
        {
            get { return exceptions; }
        }

        public ProgressFileItem CurrentItem
        {
            get { return currentItem; }
        }

        /// <summary>
        /// Created unsignalled, so a worker waiting on it blocks until the state becomes
        /// Processing, Stopping, or Pausing from Idle.
        /// </summary>
        internal ManualResetEvent processingEvent = new ManualResetEvent(false);

        /// <summary>
        /// Pause thread.
        /// </summary>
        /// <remarks>If the thread is not transferring files, it is paused immediately, otherwise it'll 
        /// be paused after the current file is transferred.</remarks>
        public void Pause()
        {
            RequestState(TransferThreadState.Pausing);
        }

        /// <summary>
        /// Stop thread.
        /// </summary>
        /// <remarks>
        /// Stop thread will automatically call <see cref="FileSystem.Cancel()"/> methods of both <see cref="Source"/> and <see cref="Destination" />
        /// file systems.
        /// </remarks>
        public void Stop()
        {
            RequestState(TransferThreadState.Stopping);
        }

        /// <summary>
        /// Resume a paused or stopped thread.
        /// </summary>
        public void Resume()
        {
            // State is read once, so a concurrent change after this read is not reflected in the
            // branch chosen. Pausing and Stopping fall through with no effect.
            TransferThreadState stateLocal = State;

            switch (stateLocal)
            {
                case TransferThreadState.Idle:
                case TransferThreadState.Paused:
                    State = TransferThreadState.Processing;
                    break;

                // A Stopped info may belong to a worker that has finished or one never started.
                // Locking this serializes concurrent Resume calls so at most one new worker is
                // created.
                case TransferThreadState.Stopped:
                    // Only one thread can start a stopped thread
                    lock (this)
                    {
                        // State is set to Processing before the thread starts, so the processing
                        // event is already signalled when the worker first runs.
                        State = TransferThreadState.Processing;
                        switch (thread.ThreadState)
                        {
                            // A finished Thread cannot be restarted, so a fresh
                            // TransferWorkerThread is built from the saved threadProc; this is why
                            // the constructor keeps the delegate in threadProc.
                            case global::WorkerThreadState.Stopped:
                            case global::WorkerThreadState.Running:
                                thread = new global::TransferWorkerThread(threadProc);
                                thread.Start(this);
                                break;

                            case global::WorkerThreadState.Unstarted:
                                // IsAlive guards against starting the same thread twice. A second
                                // Start on the same thread object throws.
                                if (!thread.IsAlive)
                                {
                                    thread.Start(this);
                                }

                                break;
                        }
                    }

                    break;
            }
        }

        internal void RequestState(TransferThreadState newState)
        {
            lock (syncRoot)
            {
                // Pausing is refused when already Paused, Stopped or Stopping. Other requests go
                // straight to the State setter, which applies its own rules.
                if (newState == TransferThreadState.Pausing)
                {
                    if (state == TransferThreadState.Paused || state == TransferThreadState.Stopped || state == TransferThreadState.Stopping)
                    {
                        ComponentPro.Diagnostics.XTrace.WriteLine(source, ComponentPro.Diagnostics.TraceEventType.Verbose, GetType().Name, string.Format("Thread {0} is {1}. Cant pause this thread.", threadId, state));
                        return;
                    }
                }

                // This trace reads State while syncRoot is already held; this works because
                // Monitor locks are re-entrant.
                ComponentPro.Diagnostics.XTrace.WriteLine(source, ComponentPro.Diagnostics.TraceEventType.Verbose, GetType().Name, string.Format("{1} thread {0}. Current state: {2}", threadId, newState, State));
                State = newState;

                if (destination != null)
                {
                    // Cancelling both file systems interrupts any in-flight operation so the
                    // worker reaches its pause or stop point quickly. With skipCancelOnPause set,
                    // a pause waits for the current file to finish instead. Only destination is
                    // null-checked before calling source.Cancel().
                    if ((newState == TransferThreadState.Pausing && !skipCancelOnPause) || newState == TransferThreadState.Stopping)
                    {
                        destination.Cancel();
                        source.Cancel();
                    }
                }
            }
        }

        private void OnStateChanged(TransferThreadState oldState)
        {
            TransferThreadStateChangedEventArgs args = new TransferThreadStateChangedEventArgs(oldState, state);

            // The delegate is invoked directly; this is consistent because the caller holds
            // syncRoot and add/remove are synchronized. Handlers still run while syncRoot is held.
            if (stateChanged != null)
            {
                stateChanged(this, args);
            }

            if (source != null)
            {
                source.OnThreadStateChanged(args);
            }

            // The reference comparison keeps a file system from being notified twice when the same
            // instance serves as both source and destination.
            if (destination != null && (object)source != destination)
            {
                destination.OnThreadStateChanged(args);
            }
        }
    }

    public class TransferThreadStateChangedEventArgs : EventArgs
    {
        private readonly TransferThreadState oldState;

        private readonly TransferThreadState newState;

        internal TransferThreadStateChangedEventArgs(TransferThreadState oldValue, TransferThreadState newValue)
        {
            oldState = oldValue;
            newState = newValue;
        }

        /// <summary>
        /// Gets the old state.
        /// </summary>
        public TransferThreadState OldState
        {
            get { return oldState; }
        }

        /// <summary>
        /// Gets the new state.
        /// </summary>
        public TransferThreadState State
        {
            get { return newState; }
        }
    }

    public enum CanGetStreamResult
    {
        /// <summary>
        /// Yes indicates that it is allowed to get streams from this file 
        /// system object ignores the target file system object instance.
        /// </summary>
        Yes,

        /// <summary>
        /// No indicates that this file system doesn't provide streams. It
        /// offers direct file copy functionality. However, it's still
        /// possible the target file system objects allows that if
        /// GetStreamFromSource returns Yes against this file system.
        /// </summary>
        No,

        /// <summary>
        /// TargetFirst means the result depends on the target file
        /// system instance.
        /// </summary>
        TargetFirst,
    }

    public enum FileSystemExceptionStatus
    {
        UnknownError = 0,
        OperationCanceled,
        BothSourceAndDestinationDoNotSupportDataTransfer,
        InvalidOperation,
        NotSupported,
        FileAlreadyExists,
        DirectoryAlreadyExists,
        CannotResolveSymlink,
        CannotCreateDirectory,
        CannotDeleteFile,
        CannotDeleteDirectory,
        CannotSetFilePermissions,
        CannotSetFileAttributes,
        CannotMoveItem,
        LinkDetected,
        RecursiveLinkDetected,
        TransferFailed,
        FileOrDirectoryNotFound,
        OpenFailed,
        FileIsReadOnly,
        DirectoryStructureRetrievalFailed
    }

    /// <summary>
    /// Defines various functionalities that a file system can support.
    /// </summary>
    [Flags]
    public enum FileSystemFeatures
    {
        /// <summary>
        /// Transferring files to or from disk.
        /// </summary>
        DiskFileSystemCompatible = 0x00000001,


        /// <summary>
        /// Directly transferring a file in this file system from a disk file system.
        /// </summary>
        DirectFileCopyFromDiskFileSystem = 0x00000002,

        /// <summary>
        /// In the implementation of one Connect/ConnectSync, reconnect happens after
        /// one Cancel has been called previously.
        /// </summary>
        ReconnectAfterCancel = 0x00000004,

        /// <summary>
        /// Lists directory.
        /// </summary>
        ListDirectory = 0x00000008,

        /// <summary>
        /// CopyFileFromAnotherFileSystem is supported.
        /// </summary>
        CopyFileFromAnotherFileSystem = 0x00000010,

        /// <summary>
        /// CopyFileToAnotherFileSystem is supported.
        /// </summary>
        CopyFileToAnotherFileSystem = 0x00000020,

        /// <summary>
        /// Bits 0x1000 and 0x2000 are skipped; SameSystemFileCopy is 0x4000.
        /// </summary>
        ResolveSymlink = 0x00000040,

        /// <summary>
        /// GetFileStreamFromSource is supported, such that source file can be resumed at a position.
        /// </summary>
        ResumeCopyFrom = 0x00000080,

        /// <summary>
        /// destination file stream wrapper will implement Seek and Length so that legacy seek operations are automatically supported.
        /// </summary>
        ResumeCopyTo = 0x00000100,

        /// <summary>
        /// Normalization is necessary such as a full path returned from GetDirectories.
        /// </summary>
        RequirePathNormalization = 0x00000200,

        /// <summary>
        /// Multiple operation is posted on a file system object.
        /// </summary>
        MultipleOperationOnSingleInstance = 0x00000400,

        /// <summary>
        /// In-memory file system.
        /// </summary>
        InMemory = 0x00000800,

        SameSystemFileCopy = 0x00004000,
    }

    /// <summary>
    /// Specifies the file comparison result between a source and destination file.
    /// </summary>
    public enum FileComparisonResult
    {
        Equal,
        NotEqual,
        Resumable
    }

    public enum FileTransferType
    {
        /// <summary>
        /// Binary transfer mode
        /// </summary>
        Binary,

        /// <summary>
        /// Ascii transfer mode
        /// </summary>
        Ascii,
    }

    /// <summary>
    /// Specifies the options for getting item information.
    /// </summary>
    [Flags]
    public enum GetItemInfoParts
    {
        /// <summary>
        /// Length is 0x02 and Time is 0x04; bit 0x01 is unused here. All covers every bit, not only
        /// the named ones.
        /// </summary>
        None = 0x00,
        Length = 0x02,
        Time = 0x04,
        All = 0xff
    }

    public enum FileInfoComparisonMethod
    {
        Name,
        Size,
        CreationDate,
        LastWriteTime,
        LastAccessTime,
        Attributes,
        Type
    }

    /// <summary>
    /// Specifies actions to be done when the destination file already exists.
    /// </summary>
    public enum FileOverwriteMode
    {
        /// <summary>
        /// A FileAlreadyExists event will be raised.
        /// </summary>
        Confirm,

        /// <summary>
        /// The source file will be skipped when its destination file already
        /// exists.
        /// </summary>
        Skip,

        /// <summary>
        /// The existing file will be overwritten.
        /// </summary>
        Overwrite,

        /// <summary>
        /// The existing file will be overwritten when the CreationTime of source
        /// file is newer than that of the destination file.
        /// </summary>
        OverwriteOlderFiles,

        /// <summary>
        /// The existing file will be overwritten when the ModifiedTime of source
        /// file is newer than that of the destination file.
        /// </summary>
        OverwriteNewerFiles,

        /// <summary>
        /// The existing file will be overwritten when the LastWriteTime of
        /// source file is different from that of the destination file.
        /// </summary>
        OverwriteFilesWithDifferentLastModifiedTime,

        /// <summary>
        /// The existing file will be overwritten when the Length of source
        /// file is different from that of the destination file.
        /// </summary>
        OverwriteFilesWithDifferentSizes,

        /// <summary>
        /// The existing file will be overwritten when the Checksum of source
        /// file is different from that of the destination file.
        /// </summary>
        OverwriteFilesWithDifferentChecksums,

        /// <summary>
        /// CustomCompare will compare two files with the comparer object
        /// attached to the sync options property.
        /// </summary>
        CustomCompare,

        /// <summary>
        /// ResumeFileTranser.
        /// </summary>
        ResumeFileTransfer,

        Rename
    }

    /// <summary>
    /// A delegate used to customize searching action.
    /// </summary>
    /// <param name="f">A file system entry information.</param>
    public delegate SearchAction FileFoundDelegate(FileInfoBase f);

    public enum FileChecksumType
    {
        /// <summary>
        /// Cyclical redundancy check.
        /// </summary>
        Crc,

        /// <summary>
        /// MD5.
        /// </summary>
        MD5,

        /// <summary>
        /// SHA1.
        /// </summary>
        SHA1,

        /// <summary>
        /// SHA224.
        /// </summary>
        SHA224,

        /// <summary>
        /// SHA256.
        /// </summary>
        SHA256,

        /// <summary>
        /// SHA384.
        /// </summary>
        SHA384,

        /// <summary>
        /// SHA512.
        /// </summary>
        SHA512
    }

    public interface IDiskCompatibleFileSystem
    {
        void SetAttributes(FileInfoBase info, System.IO.FileAttributes attributes);

        void SetAttributes(string file, System.IO.FileAttributes attributes);

        void SetAttributesSync(string file, System.IO.FileAttributes attributes, AsyncOperation asyncOp);

        void SetAttributesSync(FileInfoBase file, System.IO.FileAttributes attributes, AsyncOperation asyncOp);
    }
}

#pragma warning restore 1591
#endregion Regular Source File
