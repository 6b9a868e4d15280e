using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// Specifies the state of a file operation, as reported by the progress events.
    /// </summary>
    public enum TransferState
    {
        None,
        Ready,
        Searching,
        BuildingDirectoryStructure,
        DirectoryStructureBuilt,
        DirectoryStructureRetrievalFailed,
        CreatingDirectory,
        DirectoryCreated,
        DirectoryCreationFailed,
        CopyingDirectory,
        StartCopyingFile,
        Copying,
        FileCopied,
        FileCopyFailed,
        StartComparingFile,
        Comparing,
        FileCompared,
        StartUploadingFile,
        Uploading,
        UploadingData,
        FileUploaded,
        FileUploadFailed,
        StartDownloadingFile,
        Downloading,
        DownloadingData,
        FileDownloaded,
        FileDownloadFailed,
        WaitingForTransfer,
        ItemSkipped,
        MovingItem,
        ItemMoved,
        ItemMoveFailed,
        DeletingFile,
        FileDeleted,
        FileDeletionFailed,
        DeletingEmptyDirectory,
        EmptyDirectoryDeleted,
        EmptyDirectoryDeletionFailed,
        DirectoryDeleted,
        EmptyingDirectory,
        DirectoryEmptied,
        DirectoryEmptyingFailed,
        FileAttributeSet,
        SetFileAttributeFailed,
        FilePermissionSet,
        Synchronizing,
        EnterCheckForHasChanged,
        NoActionTaken,
        MultiFileOperationCompleted,
        Canceled,
        Completed,
        Done,
        /// <summary>A listed item that waits for its copy: the state an item has when the file list is built.</summary>
        WaitingForCopy = None,
        // the names program 120 (the FTP console client) reads the data and completion states of a file under
        FileUpload = Uploading,
        FileDownload = Downloading,
        FileUploadComplete = FileUploaded,
        FileDownloadComplete = FileDownloaded
    }

    /// <summary>
    /// Specifies the kinds of items a search condition applies to.
    /// </summary>
    [Flags]
    public enum SearchConditionFileTypes
    {
        None = 0,
        File = 1,
        Directory = 2,
        Symlink = 4,
        FileOrDirectory = File | Directory,
        FileOrSymlink = File | Symlink,
        Any = File | Directory | Symlink
    }

    /// <summary>
    /// Specifies which time of an item a time search condition compares.
    /// </summary>
    public enum SearchConditionFileTimeTypes
    {
        LastWrite,
        LastAccess,
        Creation
    }

    /// <summary>
    /// The result of evaluating a search condition on an item.
    /// </summary>
    public enum SearchConditionResult
    {
        No,
        Yes,
        OutOfScope
    }

    /// <summary>
    /// The result of matching an item against a search condition.
    /// </summary>
    [Flags]
    public enum MatchResult
    {
        No = 0,
        Yes = 1,
        Success = Yes,
        BasePathMatch = 2,
        NotBasePathMatch = 4,
        Irrelerant = 8
    }

    /// <summary>
    /// Options for matching an item against a search condition.
    /// </summary>
    [Flags]
    public enum MatchOptions
    {
        Default = 0,
        CheckFileType = 1,
        MatchBasePath = 2
    }

    /// <summary>
    /// Specifies why a transfer asks the user for confirmation.
    /// </summary>
    public enum TransferConfirmReason
    {
        None,
        FileAlreadyExists,
        FileTransferFailed,
        FileDeletionFailed,
        FileNoLongerFound,
        DirectoryNoLongerFound,
        DirectoryCreationFailed,
        DirectoryStructureRetrievalFailed,
        EmptyDirectoryDeletionFailed,
        ItemMoveFailed,
        ChecksumCalculationFailed,
        SetFileAttributesFailed,
        InvalidFileName,
        SymlinkDetected,
        RecursiveSymlinkDetected,
        CannotResolveSymlink
    }

    /// <summary>
    /// Specifies the actions that can follow a transfer confirmation.
    /// </summary>
    [Flags]
    public enum TransferConfirmNextActions
    {
        None = 0,
        Cancel = 1,
        Skip = 2,
        Retry = 4,
        Rename = 8,
        Overwrite = 16,
        ResumeFileTransfer = 32,
        OverwriteOlderFiles = 64,
        OverwriteFilesWithDifferentSizes = 128,
        OverwriteFilesWithDifferentChecksums = 256,
        FollowLink = 512
    }

    /// <summary>
    /// Specifies the condition under which an existing destination file is overwritten.
    /// </summary>
    public enum TransferFileOverwriteCondition
    {
        None,
        Older,
        SizeDiffers,
        ChecksumDiffers
    }

    /// <summary>
    /// Specifies how symbolic links are handled during multi-file operations.
    /// </summary>
    public enum SymlinksResolveAction
    {
        Skip,
        Follow,
        FollowAndIgnoreRecursiveSymlinks,
        Dereference
    }

    /// <summary>
    /// The operating system of a remote server, as a remote file system detects or is told it.
    /// </summary>
    public enum RemoteServerOs
    {
        Unknown, None, Autodetect, Unix, Windows, CrossPlatformDotNet, ZOpenSystemsProfile, Other
    }

    /// <summary>
    /// Flags that control directory listing.
    /// </summary>
    [Flags]
    public enum ListDirFlags
    {
        None = 0,
        AlwaysIncludeDirs = 1,
        Recursive = 2,
        Files = 4,
        IncludeInfo = 16,
        DirectoriesOnly = 32,
        RetrieveAllParts = 64
    }

    /// <summary>
    /// Specifies the precision used when comparing times of files.
    /// </summary>
    public enum TimeResolution
    {
        None,
        Milliseconds,
        TwoSeconds,
        Minutes
    }

    /// <summary>
    /// Specifies the state of a transfer queue.
    /// </summary>
    public enum TransferQueueState
    {
        Stopped,
        Processing,
        Stopping,
        Completed
    }

    /// <summary>
    /// Specifies the state of a remote file system.
    /// </summary>
    public enum RemoteFileSystemState
    {
        Disconnected,
        Connecting,
        Connected,
        Authenticated,
        Ready,
        Idle,
        Busy,
        Sending,
        Receiving,
        Reading,
        Processing,
        Transferring,
        Waiting,
        Cancelling,
        Closing,
        Closed,
        Disposed
    }
}
