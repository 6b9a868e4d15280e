/*
 * Shared format strings for error and status text. Entries with {0} or {1} are meant for
 * string.Format, which throws FormatException when given fewer arguments than the highest
 * placeholder needs.
 */
using System.IO;

namespace ComponentPro.IO
{
    internal static class Messages
    {
        public const string FileAlreadyInCollection = "FileInfoCollection already contains file '{0}'.";

        public const string SameFileSystemCopyNotAllowed = "The file system does not allow copying files on the same file system.";

        public const string CannotGetDirectoryHierarchy = "Unable to retrieve directory hierarchy of '{0}'.";

        /// <summary>
        /// DeleteEmptyDirectoryOperation passes its own literal with this same text, so editing
        /// this constant does not change that operation's message.
        /// </summary>
        public const string CannotDeleteEmptyDirectory = "Unable to delete empty directory '{0}'.";

        /// <summary>
        /// DeleteFileOperation likewise repeats this text as a literal instead of using the
        /// constant.
        /// </summary>
        public const string CannotDeleteFile = "Unable to delete file '{0}'.";

        /// <summary>
        /// The first argument is the action verb and the second the item path.
        /// </summary>
        public const string CannotProcessItem = "Unable to {0} file or directory '{1}'.";

        /// <summary>
        /// Takes the file path first; the second argument completes the phrase after "for".
        /// </summary>
        public const string CannotOpenFile = "Unable to open file '{0}' for {1}.";

        /// <summary>
        /// MoveItemOperation.GetErrorMessage builds the same text from its own literal, with the
        /// source path first.
        /// </summary>
        public const string CannotMoveItem = "Unable to move item '{0}' to '{1}'.";

        /// <summary>
        /// The text itself tells users to handle the TransferConfirm event and set NextAction to
        /// Skip, so keep it in step if that event or enum changes.
        /// </summary>
        public const string CannotApplyProperties = "Unable to apply properties on item '{0}'. You may ignore this error by handling the TransferConfirm event and set e.NextAction to Skip.";

        public const string TimeoutExceeded = "Timeout exceeded.";

        public const string OperationCancelled = "The operation was cancelled.";

        /// <summary>
        /// CreateDirectoryOperation repeats this text as a literal.
        /// </summary>
        public const string CannotCreateEmptyDirectory = "Unable to create empty directory '{0}'.";

        public const string CannotCopyFile = "Unable to copy file from {0} to {1}.";

        public const string FileAlreadyExists = "File '{0}' already exists.";

        public const string DirectoryAlreadyExists = "Directory '{0}' already exists.";

        public const string SymlinkFound = "Symlink '{0}' found.";

        /// <summary>
        /// Both recursion messages take only the offending path.
        /// </summary>
        public const string RecursiveSymlinkFound = "Recursive symlink '{0}' found. The directory is being added twice.";

        public const string RecursiveLinkOrDuplicateItem = "Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTreeBeforeTransfer parameter does cause any confliction.";

        public const string CannotResolveSymlink = "Cannot resolve symlink '{0}'.";

        public const string CustomComparerNull = "CustomCompare mode selected but the custom Comparer is null.";

        public const string SyncComparerNull = "Comparer in SyncOptions is null.";

        public const string IllegalPathCharacters = "Illegal characters in path.";

        public const string IllegalMaskCharacters = "Illegal characters in mask.";

        public const string CannotCancelItem = "Cannot cancel this item when it's not in a transfer.";

        public const string CannotCopyToSameFile = "Cannot copy to the same file.";

        public const string AndConditionNeedsTwoConditions = "An AndSearchCondition requires at least two conditions.";

        public const string FileMasksEmpty = "The fileMasks is an empty string, or contains only whitespace.";

        public const string FileMasksContainsPath = "The fileMasks contains a path.";

        public const string OperationNotSupported = "The '{0}' operation is not supported.";

        /// <summary>
        /// Takes the property name first and the file name second.
        /// </summary>
        public const string PropertyNotAvailable = "This '{0}' property is not available for file '{1}' because it does not exist or inaccessible.";

        public const string ItemNotFound = "File or directory '{0}' not found.";

        public const string DirectoryNotFound = "Directory '{0}' not found.";

        public const string FileNotFound = "File '{0}' not found.";

        public const string FileReadOnly = "File '{0}' is read-only.";

        public const string UnreadableStream = "Unreadble stream.";

        public const string StreamReadOnly = "Stream is read-only.";

        public const string NotMemoryFile = "{0} is not a memory file.";
    }
}
