/*
 * Lists the status codes a file system exception can carry, each naming the failed operation or
 * condition.
 */
using System.Security;


namespace ComponentPro.IO
{
    public enum FileSystemExceptionStatus
    {
        /// <summary>
        /// Being first, UnknownError has the value zero, which is also the default of an unset
        /// status.
        /// </summary>
        UnknownError,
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
}
