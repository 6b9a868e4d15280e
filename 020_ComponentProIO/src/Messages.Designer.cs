namespace ComponentPro.IO {
    using System;
    
    
    /// <summary>
    ///   Message strings used by the file system classes.
    /// </summary>
    internal static class Messages {
        
        /// <summary>
        ///   FileInfoCollection already contains file &apos;{0}&apos;..
        /// </summary>
        public const string FileAlreadyExistsInList = "FileInfoCollection already contains file '{0}'.";
        
        /// <summary>
        ///   The file system does not allow copying files on the same file system..
        /// </summary>
        public const string CannotCopyFileToSameFileSystem = "The file system does not allow copying files on the same file system.";
        
        /// <summary>
        ///   File or directory &apos;{0}&apos; is invalid, it must be under &apos;{1}&apos;.
        /// </summary>
        public const string InputListContainsInvalidItem = "File or directory '{0}' is invalid, it must be under '{1}'. You may consider setting the sourceBasePath, baseDirectoryPath, localDirectoryPath, or remoteDirectoryPath parameter or a parameter with a similar name to null. That will avoid checking the input file list.";
        
        /// <summary>
        ///   Source file list contains an empty file name..
        /// </summary>
        public const string InputListContainsEmptyItem = "Source file list contains an empty file name.";
        
        /// <summary>
        ///   Source file list must comprise paths in String and FileInfoBase instances..
        /// </summary>
        public const string UnsupportedFileList = "Source file list must comprise paths in String and FileInfoBase instances.";
        
        /// <summary>
        ///   Unable to retrieve directory hierarchy of &apos;{0}&apos;..
        /// </summary>
        public const string UnableToGetDirectoryTree = "Unable to retrieve directory hierarchy of '{0}'.";
        
        /// <summary>
        ///   Cannot calculate checksums for &apos;{0}&apos; and &apos;{1}&apos; file..
        /// </summary>
        public const string UnableToCalculateChecksum = "Cannot calculate checksums for '{0}' and '{1}' file.";
        
        /// <summary>
        ///   Unable to delete empty directory &apos;{0}&apos;..
        /// </summary>
        public const string UnableToDeleteEmptyDirectory = "Unable to delete empty directory '{0}'.";
        
        /// <summary>
        ///   Timeout exceeded while deleting empty directory &apos;{0}&apos;..
        /// </summary>
        public const string TimeOutExceededWhileDeletingEmptyDirectory = "Timeout exceeded while deleting empty directory '{0}'.";
        
        /// <summary>
        ///   Unable to delete file &apos;{0}&apos;..
        /// </summary>
        public const string UnableToDeletefile = "Unable to delete file '{0}'.";
        
        /// <summary>
        ///   Unable to {0} file or directory &apos;{1}&apos;..
        /// </summary>
        public const string FileSystemOperationFailed = "Unable to {0} file or directory '{1}'.";
        
        /// <summary>
        ///   Unable to open file &apos;{0}&apos; for {1}..
        /// </summary>
        public const string OpenFileFailed = "Unable to open file '{0}' for {1}.";
        
        /// <summary>
        ///   Unable to move item &apos;{0}&apos; to &apos;{1}&apos;..
        /// </summary>
        public const string UnableToMoveItem = "Unable to move item '{0}' to '{1}'.";
        
        /// <summary>
        ///   Unable to restore properties for item &apos;{0}&apos;..
        /// </summary>
        public const string UnableToRestorePropertiesForItem = "Unable to restore properties for item '{0}'.";
        
        /// <summary>
        ///   Timeout exceeded..
        /// </summary>
        public const string TimeOutExceeded = "Timeout exceeded.";
        
        /// <summary>
        ///   The operation was canceled..
        /// </summary>
        public const string OperationCanceled = "The operation was canceled.";
        
        /// <summary>
        ///   Unable to create empty directory &apos;{0}&apos;..
        /// </summary>
        public const string UnableToCreateEmptyDirectory = "Unable to create empty directory '{0}'.";
        
        /// <summary>
        ///   Unable to copy file from {0} to {1}..
        /// </summary>
        public const string UnableToCopyFile = "Unable to copy file from {0} to {1}.";
        
        /// <summary>
        ///   File &apos;{0}&apos; already exists..
        /// </summary>
        public const string FileAlreadyExists = "File '{0}' already exists.";
        
        /// <summary>
        ///   Directory &apos;{0}&apos; already exists..
        /// </summary>
        public const string DirectoryAlreadyExists = "Directory '{0}' already exists.";
        
        /// <summary>
        ///   Symlink &apos;{0}&apos; found..
        /// </summary>
        public const string SymlinkFound = "Symlink '{0}' found.";
        
        /// <summary>
        ///   Recursive symlink &apos;{0}&apos; found. The directory is being added twice..
        /// </summary>
        public const string RecursiveSymlinkFound = "Recursive symlink '{0}' found. The directory is being added twice.";
        
        /// <summary>
        ///   Recursive link or duplicate item &apos;{0}&apos; detected.
        /// </summary>
        public const string RecursiveOrDuplicateItem = "Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTree property of the TransferOptions object does cause any confliction.";
        
        /// <summary>
        ///   Cannot resolve symlink &apos;{0}&apos;..
        /// </summary>
        public const string CannotResolveSymlink = "Cannot resolve symlink '{0}'.";
        
        /// <summary>
        ///   CustomCompare mode selected but the custom Comparer is null..
        /// </summary>
        public const string CustomCompareModeSelectedButCustomComparerIsNull = "CustomCompare mode selected but the custom Comparer is null.";
        
        /// <summary>
        ///   Comparer in SyncOptions is null..
        /// </summary>
        public const string CustomComparerIsNull = "Comparer in SyncOptions is null.";
        
        /// <summary>
        ///   Illegal characters in path..
        /// </summary>
        public const string IllegalCharactersInPath = "Illegal characters in path.";
        
        /// <summary>
        ///   Illegal characters in mask..
        /// </summary>
        public const string IllegalCharactersInMask = "Illegal characters in mask.";
        
        /// <summary>
        ///   Cannot cancel this item when it&apos;s not in a transfer..
        /// </summary>
        public const string CannotCancelItemNotInTransfer = "Cannot cancel this item when it's not in a transfer.";
        
        /// <summary>
        ///   Cannot copy to the same file..
        /// </summary>
        public const string CannotCopyToSameItem = "Cannot copy to the same file.";
        
        /// <summary>
        ///   An AndSearchCondition requires at least two conditions..
        /// </summary>
        public const string NotEnoughSearchConditionsInAndSearch = "An AndSearchCondition requires at least two conditions.";
        
        /// <summary>
        ///   The fileMasks is an empty string, or contains only whitespace..
        /// </summary>
        public const string FileMaskIsEmptyString = "The fileMasks is an empty string, or contains only whitespace.";
        
        /// <summary>
        ///   The fileMasks contains a path..
        /// </summary>
        public const string FileMaskContainsPath = "The fileMasks contains a path.";
        
        /// <summary>
        ///   The &apos;{0}&apos; operation is not supported..
        /// </summary>
        public const string NotSupportedOperation = "The '{0}' operation is not supported.";
        
        /// <summary>
        ///   This &apos;{0}&apos; property is not available for file &apos;{1}&apos; because it does not exist or inaccessible..
        /// </summary>
        public const string ItemPropertyIsUnavailable = "This '{0}' property is not available for file '{1}' because it does not exist or inaccessible.";
        
        /// <summary>
        ///   File or directory &apos;{0}&apos; not found..
        /// </summary>
        public const string FileOrDirectoryNotFound = "File or directory '{0}' not found.";
        
        /// <summary>
        ///   Directory &apos;{0}&apos; not found..
        /// </summary>
        public const string DirectoryNotFound = "Directory '{0}' not found.";
        
        /// <summary>
        ///   File &apos;{0}&apos; not found..
        /// </summary>
        public const string FileNotFound = "File '{0}' not found.";
        
        /// <summary>
        ///   File &apos;{0}&apos; is read-only..
        /// </summary>
        public const string InMemoryFileIsReadOnly = "File '{0}' is read-only.";
        
        /// <summary>
        ///   Unreadble stream..
        /// </summary>
        public const string StreamIsReadOnly = "Unreadble stream.";
        
        /// <summary>
        ///   Stream is read-only..
        /// </summary>
        public const string StreamIsUnreadable = "Stream is read-only.";
        
        /// <summary>
        ///   {0} is not a memory file..
        /// </summary>
        public const string PathIsNotInMemoryFile = "{0} is not a memory file.";
        
        /// <summary>
        ///   Failed to rename file &apos;{0}&apos; to &apos;{1}&apos;..
        /// </summary>
        public const string CopyFileNameFailed = "Failed to rename file '{0}' to '{1}'.";
        
        /// <summary>
        ///   Failed to copy file &apos;{0}&apos; to &apos;{1}&apos;..
        /// </summary>
        public const string CopyFileConstructorFailed = "Failed to copy file '{0}' to '{1}'.";
        
        /// <summary>
        ///   File name &apos;{0}&apos; contains one or more invalid characters..
        /// </summary>
        public const string InvalidCharactersInFileName = "File name '{0}' contains one or more invalid characters.";
        
        /// <summary>
        ///   Directory name &apos;{0}&apos; contains one or more invalid characters..
        /// </summary>
        public const string InvalidCharactersInDirectoryName = "Directory name '{0}' contains one or more invalid characters.";
        
        /// <summary>
        ///   Source and destination file do not support checksum types in common..
        /// </summary>
        public const string SourceFileDoesNotSupportChecksum = "Source and destination file do not support checksum types in common.";
        
        /// <summary>
        ///   Either source or destination file system doesn&apos;t support the preferred checksum &apos;{0}&apos;..
        /// </summary>
        public const string ChecksumTypeNotSupported = "Either source or destination file system doesn't support the preferred checksum '{0}'.";
        
        /// <summary>
        ///   The item must be a file..
        /// </summary>
        public const string ItemMustBeFile = "The item must be a file.";
        
        /// <summary>
        ///   The item must be a directory..
        /// </summary>
        public const string ItemMustBeDirectory = "The item must be a directory.";
        
        /// <summary>
        ///   Cannot apply attributes from an item to another one with a different type. e.g. from a File to a Directory or vice versa..
        /// </summary>
        public const string CannotApplyAttributesFromDifferentItemType = "Cannot apply attributes from an item to another one with a different type. e.g. from a File to a Directory or vice versa.";
        
        /// <summary>
        ///   Neither new name for the file nor renaming pattern is set..
        /// </summary>
        public const string NewFileNameNotSet = "Neither new name for the file nor renaming pattern is set.";
    }
}
