/*
 * Holds the English text of the error messages as constants. Several carry composite-format
 * placeholders such as {0} and {1}, which callers fill with paths, operation names or other
 * values, and messages without placeholders are used as they stand. The order of the arguments is
 * fixed by the text, so changing or reordering a placeholder needs the same change wherever that
 * message is formatted.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace ComponentPro.IO.Resources
{
    /// <summary>
    /// Error message strings.
    /// </summary>
    internal static class Messages
    {
        /// <summary>
        /// {0} is the file that the collection already holds.
        /// </summary>
        internal const String FileAlreadyInCollection                = "FileInfoCollection already contains file '{0}'.";
        internal const String CopyOnSameFileSystemNotAllowed               = "The file system does not allow copying files on the same file system.";
        /// <summary>
        /// {0} is the rejected item and {1} is the base directory it must lie under; the text tells
        /// the caller to pass a null base path to skip the check.
        /// </summary>
        internal const String InvalidSourceItemPath = "File or directory '{0}' is invalid, it must be under '{1}'. You may consider setting the sourceBasePath, baseDirectoryPath, localDirectoryPath, or remoteDirectoryPath parameter or a parameter with similar name to null. That will avoid checking the input file list.";
        internal const String EmptyFileNameInSourceList = "Source file list contains an empty file name.";
        internal const String InvalidSourceListItemType = "Source file list must comprise paths in String and/or FileInfoBase instances.";
        internal const String CannotRetrieveDirectoryHierarchy  = "Unable to retrieve directory hierarchy of '{0}'.";
        /// <summary>
        /// Takes two file names, one for each side of the checksum comparison.
        /// </summary>
        internal const String CannotCalculateChecksums              = "Cannot calculate checksums for '{0}' and/or '{1}' file.";
        internal const String CannotDeleteEmptyDirectory      = "Unable to delete empty directory '{0}'.";
        internal const String DeleteEmptyDirectoryTimeout       = "Timeout exceeded while deleting empty directory '{0}'.";
        internal const String CannotDeleteFile              = "Unable to delete file '{0}'.";
        /// <summary>
        /// {0} is an operation word that reads correctly after 'Unable to', and {1} is the item
        /// path.
        /// </summary>
        internal const String CannotProcessItem   = "Unable to {0} file or directory '{1}'.";
        /// <summary>
        /// {0} is the file path and {1} is the purpose, which completes the phrase 'for ...'.
        /// </summary>
        internal const String CannotOpenFile        = "Unable to open file '{0}' for {1}.";
        /// <summary>
        /// The source comes first and the destination second; CannotCopyFile, RenameFileFailed and
        /// CopyFileFailed use the same order.
        /// </summary>
        internal const String CannotMoveItem            = "Unable to move item '{0}' to '{1}'.";
        internal const String CannotRestoreProperties = "Unable to restore properties for item '{0}'.";
        internal const String TimeoutExceeded                     = "Timeout exceeded.";
        internal const String OperationCancelled                   = "The operation was cancelled.";
        internal const String CannotCreateEmptyDirectory       = "Unable to create empty directory '{0}'.";
        internal const String CannotCopyFile    = "Unable to copy file from {0} to {1}.";
        internal const String FileAlreadyExists               = "File '{0}' already exists.";
        internal const String DirectoryAlreadyExists          = "Directory '{0}' already exists.";
        internal const String SymlinkFound               = "Symlink '{0}' found.";
        /// <summary>
        /// {0} is the symlink through which a directory already added would be added a second time.
        /// </summary>
        internal const String RecursiveSymlinkFound     = "Recursive symlink '{0}' found. The directory is being added twice.";
        internal const String RecursiveLinkOrDuplicateItem = "Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTreeBeforeTransfer parameter does cause any confliction.";
        internal const String CannotResolveSymlink      = "Cannot resolve symlink '{0}'.";
        /// <summary>
        /// Fixed text for the CustomCompare value of FileExistsAction when no comparer has been
        /// supplied.
        /// </summary>
        internal const String CustomComparerNull     = "CustomCompare mode selected but the custom Comparer is null.";
        internal const String SyncComparerNull               = "Comparer in SyncOptions is null.";
        internal const String IllegalCharactersInPath                 = "Illegal characters in path.";
        internal const String IllegalCharactersInMask                 = "Illegal characters in mask.";
        internal const String CannotCancelItem    = "Cannot cancel this item when it's not in a transfer.";
        internal const String CannotCopyToSameFile                 = "Cannot copy to the same file.";
        /// <summary>
        /// Has no placeholder; the minimum of two conditions is written into the text itself.
        /// </summary>
        internal const String AndConditionRequiresTwo               = "An AndSearchCondition requires at least two conditions.";
        internal const String EmptyFileMasks               = "The fileMasks is an empty string, or contains only whitespace.";
        internal const String FileMasksContainPath                  = "The fileMasks contains a path.";
        /// <summary>
        /// {0} is the name of the operation that is not supported.
        /// </summary>
        internal const String OperationNotSupported             = "The '{0}' operation is not supported.";
        /// <summary>
        /// {0} names the property and {1} is the file it was requested for.
        /// </summary>
        internal const String PropertyNotAvailable      = "This '{0}' property is not available for file '{1}' because it does not exist or inaccessible.";
        internal const String ItemNotFound        = "File or directory '{0}' not found.";
        internal const String DirectoryNotFound             = "Directory '{0}' not found.";
        internal const String FileNotFound                  = "File '{0}' not found.";
        internal const String FileReadOnly              = "File '{0}' is read-only.";
        internal const String StreamNotReadable              = "Unreadble stream.";
        internal const String StreamReadOnly              = "Stream is read-only.";
        internal const String NotMemoryFile                   = "{0} is not a memory file.";
        internal const String RenameFileFailed = "Failed to rename file '{0}' to '{1}'.";
        internal const String CopyFileFailed                 = "Failed to copy file '{0}' to '{1}'.";
        internal const String InvalidFileNameCharacters = "File name '{0}' contains one or more invalid characters.";
        internal const String InvalidDirectoryNameCharacters = "Directory name '{0}' contains one or more invalid characters.";
        internal const String NoCommonChecksumType = "Source and destination file do not support checksum types in common.";
        /// <summary>
        /// {0} is the preferred checksum name that one side does not support; NoCommonChecksumType
        /// is the message with no arguments for when the two sides share no checksum type at all.
        /// </summary>
        internal const String PreferredChecksumNotSupported = "Either source or destination file system doesn't support the preferred checksum '{0}'.";
    }
}
