namespace ComponentPro.IO
{
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;

    /// <summary>
    /// Failure classification.
    /// </summary>
    public enum FileSystemExceptionStatus
    {
        /// <summary>
        /// The first member, so it is the default value 0 of an unset status. Appending new members
        /// keeps the existing integer values stable.
        /// </summary>
        UnknownError,

        /// <summary>
        /// Operation is canceled manually by calling M:FileSystem.Cancel.
        /// </summary>
        OperationCanceled,

        /// <summary>
        /// Both source and destination do not support data transfer.
        /// </summary>
        BothSourceAndDestinationDoNotSupportDataTransfer,

        /// <summary>
        /// Trying an invalid operation in the upper level file system.
        /// </summary>
        InvalidOperation,

        /// <summary>
        /// Trying an unsupported operation in the file system SDK.
        /// </summary>
        NotSupported,

        /// <summary>
        /// Cannot overwrite an existing file.
        /// </summary>
        FileAlreadyExists,

        /// <summary>
        /// Cannot overwrite an existing directory.
        /// </summary>
        DirectoryAlreadyExists,

        /// <summary>
        /// Cannot resolve a symlink.
        /// </summary>
        CannotResolveSymlink,

        /// <summary>
        /// Cannot create a directory.
        /// </summary>
        CannotCreateDirectory,

        /// <summary>
        /// Cannot delete a file.
        /// </summary>
        CannotDeleteFile,

        /// <summary>
        /// Cannot delete a directory.
        /// </summary>
        CannotDeleteDirectory,

        /// <summary>
        /// Failed to set a file permission.
        /// </summary>
        CannotSetFilePermissions,

        /// <summary>
        /// Failed to set a file attributes.
        /// </summary>
        CannotSetFileAttributes,

        /// <summary>
        /// Cannot rename a file or directory.
        /// </summary>
        CannotMoveItem,

        /// <summary>
        /// Available in local file systems only. A link was encountered in a local file system.
        /// </summary>
        LinkDetected,

        /// <summary>
        /// A recursive link was detected in the file system
        /// </summary>
        RecursiveLinkDetected,

        /// <summary>
        /// Data transmission or file system error.
        /// </summary>
        TransferFailed,

        /// <summary>
        /// When a file or directory image is not accessible
        /// </summary>
        FileOrDirectoryNotFound,

        /// <summary>
        /// Failed to open a file.
        /// </summary>
        OpenFailed,

        /// <summary>
        /// Attempt to open an ReadOnly file in write mode.
        /// </summary>
        FileIsReadOnly,

        /// <summary>
        /// No summary is given. The message UnableToGetDirectoryTree describes the same situation
        /// as this status.
        /// </summary>
        DirectoryStructureRetrievalFailed,
    }
}
