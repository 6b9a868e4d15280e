namespace ComponentPro.IO
{
    /// <summary>
    /// Defines the action the file system should take when the file being written/copied/moved to the destination file and the destination file exists.
    /// </summary>
    public enum FileExistsResolveAction
    {
        /// <summary>
        /// Read <see cref="E:ComponentPro.IO.FileSystem.TransferConfirm"/> to decide what to do next.
        /// </summary>
        Confirm = 0,
        /// <summary>
        /// Skips the item and continues the operation.
        /// </summary>
        Skip = 1,
        /// <summary>
        /// Overwrites the destination item with the source item.
        /// </summary>
        Overwrite = 2,
        /// <summary>
        /// Only overwrites destination items that are older than the corresponding source items. Otherwise, the item is skipped.
        /// </summary>
        OverwriteOlderFiles = 3,
        /// <summary>
        /// Only overwrites destination items that are different in size from the corresponding source items. Otherwise, the item is skipped.
        /// </summary>
        OverwriteFilesWithDifferentSizes = 4,
        /// <summary>
        /// Use the <see cref="P:ComponentPro.IO.TransferOptions.CustomComparer"/> FileComparer to compare the source item and destination item.
        /// </summary>
        CustomCompare = 5,
        /// <summary>
        /// If the destination file is smaller than the source file and is a prefix of the source file, 
        /// then the operation attempts to resume the file transfer from the destination file by writing 
        /// the remaining data of the source file to the destination file. In all other cases the file gets overwritten. 
        /// </summary>
        ResumeFileTransfer = 6,
    }
}
