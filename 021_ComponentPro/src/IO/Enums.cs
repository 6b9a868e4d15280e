using System;
using System.ComponentModel;
using System.IO;

namespace ComponentPro.IO;

/// <summary>  
/// Specifies the type of a file, used to indicate the file is a text or binary file.  
/// </summary>  
public enum FileTransferType
{
    /// <summary>  
    /// Binary file type.  
    /// </summary>  
    Binary,

    /// <summary>  
    /// ASCII type.  
    /// </summary>  
    Ascii
}

/// <summary>  
/// Specifies the errors that occur during transferring of files.  
/// </summary>  
public enum FileSystemExceptionStatus
{
    /// <summary>  
    /// Default and unrecognizable error.  
    /// </summary>  
    UnknownError,

    /// <summary>  
    /// Operation was canceled.  
    /// </summary>  
    OperationCanceled,

    /// <summary>  
    /// Both source file system and destination file system do not support data transfer.  
    /// </summary>  
    BothSourceAndDestinationDoNotSupportDataTransfer,

    /// <summary>  
    /// Invalid operation.  
    /// </summary>  
    InvalidOperation,

    /// <summary>  
    /// Operation not supported.  
    /// </summary>  
    NotSupported,

    /// <summary>  
    /// File already exists.  
    /// </summary>  
    FileAlreadyExists,

    /// <summary>  
    /// Directory already exists.  
    /// </summary>  
    DirectoryAlreadyExists,

    /// <summary>  
    /// Cannot resolve symlink  
    /// </summary>  
    CannotResolveSymlink,

    /// <summary>  
    /// Cannot create directory.  
    /// </summary>  
    CannotCreateDirectory,

    /// <summary>  
    /// Cannot delete file.  
    /// </summary>  
    CannotDeleteFile,

    /// <summary>  
    /// Cannot delete directory.  
    /// </summary>  
    CannotDeleteDirectory,

    /// <summary>  
    /// Cannot set file permissions.  
    /// </summary>  
    CannotSetFilePermissions,

    /// <summary>  
    /// Cannot set file attributes.  
    /// </summary>  
    CannotSetFileAttributes,

    /// <summary>  
    /// Cannot move item.  
    /// </summary>  
    CannotMoveItem,

    /// <summary>  
    /// Symlink found.  
    /// </summary>  
    LinkDetected,

    /// <summary>  
    /// Recursive symlink found.  
    /// </summary>  
    RecursiveLinkDetected,

    /// <summary>  
    /// File or directory cannot be transferred.  
    /// </summary>  
    TransferFailed,

    /// <summary>  
    /// File or directory not found.  
    /// </summary>  
    FileOrDirectoryNotFound,

    /// <summary>  
    /// Cannot open file.  
    /// </summary>  
    OpenFailed,

    /// <summary>  
    /// File is read-only.  
    /// </summary>  
    FileIsReadOnly,

    /// <summary>  
    /// Cannot get listing information for the input item.  
    /// </summary>  
    DirectoryStructureRetrievalFailed,
}

/// <summary>  
/// Specifies indicators for compare attributes such as length and creation time.  
/// </summary>  
public enum FileInfoComparisonMethod
{
    /// <summary>  
    /// Name.  
    /// </summary>  
    Name,

    /// <summary>  
    /// Size.  
    /// </summary>  
    Size,

    /// <summary>  
    /// Creation date.  
    /// </summary>  
    CreationDate,

    /// <summary>  
    /// Last write time.  
    /// </summary>  
    LastWriteTime,

    /// <summary>  
    /// Last access time.  
    /// </summary>  
    LastAccessTime,

    /// <summary>  
    /// File attributes.  
    /// </summary>  
    Attributes,

    /// <summary>  
    /// Type of the item, e.g. a directory or a file.  
    /// </summary>  
    Type
}

/// <summary>  
/// Specifies the type of a checksum.  
/// </summary>  
public enum FileChecksumType
{
    /// <summary>  
    /// CRC-32 checksum.  
    /// </summary>  
    Crc,

    /// <summary>  
    /// MD-5 checksum.  
    /// </summary>  
    MD5,

    /// <summary>  
    /// SHA-1 checksum.  
    /// </summary>  
    SHA1,

    /// <summary>  
    /// SHA-224 checksum.  
    /// </summary>  
    SHA224,

    /// <summary>  
    /// SHA-256 checksum.  
    /// </summary>  
    SHA256,

    /// <summary>  
    /// SHA-384 checksum.  
    /// </summary>  
    SHA384,

    /// <summary>  
    /// SHA-512 checksum.  
    /// </summary>  
    SHA512
}

/// <summary>  
/// Specifies the result of comparison of 2 files.  
/// </summary>  
public enum FileComparisonResult
{
    /// <summary>  
    /// Two files are likely equal.  
    /// </summary>  
    Equal,

    /// <summary>  
    /// Two files are likely not equal.  
    /// </summary>  
    NotEqual,

    /// <summary>  
    /// Two files are likely not equal but resumable.  
    /// </summary>  
    Resumable
}

/// <summary>  
/// Represents the method called when a file is found while browsing a file system.  
/// </summary>  
public delegate SearchAction FileFoundDelegate(FileInfoBase f);

/// <summary>  
/// Specifies the features that a file system supports.  
/// </summary>  
[Flags]
public enum FileSystemFeatures
{
    /// <summary>  
    /// The file system is compatible with a disk file system.  
    /// </summary>  
    DiskFileSystemCompatible = 1,

    /// <summary>  
    /// Files can be copied directly from a disk file system.  
    /// </summary>  
    DirectFileCopyFromDiskFileSystem = 2,

    /// <summary>  
    /// The file system reconnects after an operation is canceled.  
    /// </summary>  
    ReconnectAfterCancel = 4,

    /// <summary>  
    /// Directories can be listed.  
    /// </summary>  
    ListDirectory = 8,

    /// <summary>  
    /// Files can be copied from another file system.  
    /// </summary>  
    CopyFileFromAnotherFileSystem = 16,

    /// <summary>  
    /// Files can be copied to another file system.  
    /// </summary>  
    CopyFileToAnotherFileSystem = 32,

    /// <summary>  
    /// Symlinks can be resolved.  
    /// </summary>  
    ResolveSymlink = 64,

    /// <summary>  
    /// Copying from this file system can be resumed.  
    /// </summary>  
    ResumeCopyFrom = 128,

    /// <summary>  
    /// Copying to this file system can be resumed.  
    /// </summary>  
    ResumeCopyTo = 256,

    /// <summary>  
    /// Paths need to be normalized.  
    /// </summary>  
    RequirePathNormalization = 512,

    /// <summary>  
    /// Multiple operations can run on a single instance.  
    /// </summary>  
    MultipleOperationOnSingleInstance = 1024,

    /// <summary>  
    /// The file system resides in memory.  
    /// </summary>  
    InMemory = 2048,

    /// <summary>  
    /// Files can be copied within the same file system.  
    /// </summary>  
    /// <summary>Items carry their basic information (name, size, type) without a further request (Scp).</summary>
    BasicFileInfo = 4096,

    /// <summary>The last write time of an item can be read (Scp).</summary>
    GetLastWriteTime = 8192,

    SameSystemFileCopy = 16384,

    // named by the FTP client (094's Ftp.cs): lifecycle events, transfers, several threads, reconnection
    FileSystemLifecycleEvents = 32768,
    TransferLifecycleEvents = 65536,
    MultiThreading = 131072,
    SmartReconnection = 262144,
}

/// <summary>  
/// Indicates which part of information the FileSystem should get from a remote server.  
/// </summary>  
[Flags]
public enum GetItemInfoParts
{
    /// <summary>  
    /// No information needed. This could speed up getting listing information.  
    /// </summary>  
    None = 0,

    /// <summary>  
    /// Length of the item.  
    /// </summary>  
    Length = 1 << 1,

    /// <summary>  
    /// Time information of the item, e.g. creation time or last modified time.  
    /// e.g. FileSystem.CreationTime, DiskFileInfo.CreationTimeUtc  
    /// </summary>  
    Time = 1 << 2,

    /// <summary>  
    /// All information needed.  
    /// </summary>  
    All = 255
}

/// <summary>  
/// Indicates if a file resides on a disk file system.  
/// </summary>  
public interface IDiskCompatibleFileSystem
{
    /// <summary>  
    /// Sets the attributes for an existing file.  
    /// </summary>  
    /// <param name="info">  
    /// Specifies the file on which to set the attributes.  
    /// </param>  
    /// <param name="attributes">  
    /// Specifies the attributes to set.  
    /// </param>  
    void SetAttributes(FileInfoBase info, FileAttributes attributes);

    /// <summary>  
    /// Sets the attributes for an existing file.  
    /// </summary>  
    /// <param name="file">  
    /// Specifies the file on which to set the attributes.  
    /// </param>  
    /// <param name="attributes">  
    /// Specifies the attributes to set.  
    /// </param>  
    void SetAttributes(string file, FileAttributes attributes);

    /// <summary>
    /// Takes an AsyncOperation, unlike the public overloads above, which do not.
    /// </summary>
    void SetAttributesSync(string file, FileAttributes attributes, AsyncOperation asyncOp);

    void SetAttributesSync(FileInfoBase file, FileAttributes attributes, AsyncOperation asyncOp);
}

/// <summary>  
/// Specifies the search action takenplace when the file system is browsing files on  
/// a server.  
/// </summary>  
public enum SearchAction
{
    /// <summary>  
    /// Add the found item to the results and continue.  
    /// </summary>  
    Add,

    /// <summary>  
    /// Dive into the directory.  
    /// </summary>  
    Dive,

    /// <summary>  
    /// Leave the found item out of the results and continue.  
    /// </summary>  
    DontAdd,

    /// <summary>  
    /// Stop the search.  
    /// </summary>  
    Cancel
}

/// <summary>  
/// Specifies criteria when a source file and a destination file are identical.  
/// </summary>  
public enum FileOverwriteMode
{
    /// <summary>  
    /// Asks you whether to overwrite the destination file.  
    /// </summary>  
    Confirm,

    /// <summary>  
    /// Skip the file and do not overwrite the destination file.  
    /// </summary>  
    Skip,

    /// <summary>  
    /// Always overwrites the destination file.  
    /// </summary>  
    Overwrite,

    /// <summary>  
    /// Overwrites the destination file only if the source file is newer than the destination file.  
    /// </summary>  
    OverwriteOlderFiles,

    /// <summary>  
    /// Overwrites the destination file only if the source file is older than the destination file.  
    /// </summary>  
    OverwriteNewerFiles,

    /// <summary>  
    /// Overwrites the destination file only if the source file has different creation date, or last modified time  
    /// with the destination file.  
    /// </summary>  
    OverwriteFilesWithDifferentLastModifiedTime,

    /// <summary>  
    /// Overwrites the destination file only if the source file has different size with the destination file.  
    /// </summary>  
    OverwriteFilesWithDifferentSizes,

    /// <summary>  
    /// Overwrites the destination file only if the sources file has either different checksums, different creation dates,  
    /// different attributes or different names with the destination file. This mode doesn't work when the source and the  
    /// destination file has no checksums in common. In such a case, it's recommended to use DifferenceSearchAndTransfer  
    /// to do comparison or download all files using SynchronizationBatch.  
    /// </summary>  
    OverwriteFilesWithDifferentChecksums,

    /// <summary>  
    /// Overwrites the destination file according to a custom comparer.  
    /// When this mode is chosen, you should set the Comparer property to a non-null value.  
    /// </summary>  
    CustomCompare,

    /// <summary>  
    /// Resume the file transfer.  
    /// It's suitable for large file transfer where size of file exceedes 4GB  
    /// </summary>  
    ResumeFileTransfer,

    /// <summary>  
    /// Setting the option to rename the file, so the folder is similar to the source  
    /// </summary>  
    Rename,
}

/// <summary>  
/// Specifies result after a file transfer.  
/// </summary>  
public enum CanGetStreamResult
{
    /// <summary>  
    /// Both source and destination can get stream.  
    /// </summary>  
    Yes,

    /// <summary>  
    /// Neither source and destination can get stream.  
    /// </summary>  
    No,

    /// <summary>  
    /// Only source can get stream.  
    /// </summary>  
    TargetFirst,
}

/// <summary>  
/// Specifies the state that a <see cref="TransferThreadInfo"/> instance is in.  
/// </summary>  
public enum TransferThreadState
{
    /// <summary>  
    /// The thread is processing.  
    /// </summary>  
    Processing,

    /// <summary>  
    /// The thread wants to be stopped.  
    /// </summary>  
    Stopping,

    /// <summary>  
    /// The thread wants to be paused.  
    /// </summary>  
    Pausing,

    /// <summary>  
    /// The thread is paused.  
    /// </summary>  
    Paused,

    /// <summary>  
    /// The thread has stopped.  
    /// </summary>  
    Stopped,

    /// <summary>  
    /// The thread has nothing to do.  
    /// </summary>  
    Idle,
}
