namespace ComponentPro;

internal static class Strings
{
    public static string Duplicate_Item { get; } = "FileInfoCollection already contains file '{0}'.";

    public static string Inside_The_Same_File_System { get; } =
        "The file system does not allow copying files on the same file system.";

    public static string Input_Item_Invalid { get; } =
        "File or directory '{0}' is invalid, it must be under '{1}'. You may consider setting the sourceBasePath, baseDirectoryPath, localDirectoryPath, or remoteDirectoryPath parameter or a parameter with a similar name to null. That will avoid checking the input file list.";

    public static string Input_Item_Null { get; } = "Source file list contains an empty file name.";

    public static string Input_Item_Type_Invalid { get; } =
        "Source file list must comprise paths in String and FileInfoBase instances.";

    public static string Cannot_Get_Listing { get; } = "Unable to retrieve directory hierarchy of '{0}'.";

    public static string Cannot_Get_Checksum { get; } = "Cannot calculate checksums for '{0}' and '{1}' file.";

    public static string Cannot_Delete_Empty_Directory { get; } = "Unable to delete empty directory '{0}'.";

    public static string Cannot_Delete_Empty_Directory_Timeout { get; } =
        "Timeout exceeded while deleting empty directory '{0}'.";

    public static string Cannot_Delete_File { get; } = "Unable to delete file '{0}'.";

    public static string Cannot_Ensure_Paths { get; } = "Unable to {0} file or directory '{1}'.";

    public static string Cannot_Open_File { get; } = "Unable to open file '{0}' for {1}.";

    public static string Cannot_Move_Item { get; } = "Unable to move item '{0}' to '{1}'.";

    public static string Cannot_Restore_Properties { get; } = "Unable to restore properties for item '{0}'.";

    public static string Operation_Aborted { get; } = "Timeout exceeded.";

    public static string Operation_Canceled { get; } = "The operation was canceled.";

    public static string Cannot_Create_Directory { get; } = "Unable to create empty directory '{0}'.";

    public static string Cannot_Copy_File { get; } = "Unable to copy file from {0} to {1}.";

    public static string File_Already_Exists { get; } = "File '{0}' already exists.";

    public static string Directory_Already_Exists { get; } = "Directory '{0}' already exists.";

    public static string Recognized_As_Link { get; } = "Symlink '{0}' found.";

    public static string Recognized_As_Recursive_Link { get; } =
        "Recursive symlink '{0}' found. The directory is being added twice.";

    public static string Recognized_As_Recursive_Link_General { get; } =
        "Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTree property of the TransferOptions object does cause any confliction.";

    public static string Cannot_Resolve_Link { get; } = "Cannot resolve symlink '{0}'.";

    public static string Custom_Comparer_Is_Null { get; } =
        "CustomCompare mode selected but the custom Comparer is null.";

    public static string Comparer_Is_Null { get; } = "Comparer in SyncOptions is null.";

    public static string Illegal_Characters_In_Path { get; } = "Illegal characters in path.";

    public static string Illegal_Characters_In_Mask { get; } = "Illegal characters in mask.";

    public static string Cannot_Cancel_Item { get; } =
        "Cannot cancel this item when it's not in a transfer.";

    public static string Cannot_Copy_To_The_Same_File { get; } = "Cannot copy to the same file.";

    public static string Not_Enough_Conditions_In_And_Search { get; } =
        "An AndSearchCondition requires at least two conditions.";

    public static string Invalid_Masks_Value { get; } =
        "The fileMasks is an empty string, or contains only whitespace.";

    public static string Not_Supported_Mask_Value { get; } = "The fileMasks contains a path.";

    public static string InvalidOperation_ExpectNotReadOnlyStream { get; } = "The '{0}' operation is not supported.";

    public static string IO_PathNotFoundException_Path_WithPathPropertyDetails { get; } =
        "This '{0}' property is not available for file '{1}' because it does not exist or inaccessible.";

    public static string IO_PathNotFoundException_NoPath { get; } = "File or directory '{0}' not found.";

    public static string IO_PathNotFoundException_Path { get; } = "Directory '{0}' not found.";

    public static string IO_FileNotFound_FileName { get; } = "File '{0}' not found.";

    public static string Access_To_The_File_Is_Denied { get; } = "File '{0}' is read-only.";

    public static string InvalidOperation_ExpectReadableStream { get; } = "Unreadble stream.";

    public static string InvalidOperation_ExpectWritableStream { get; } = "Stream is read-only.";

    public static string Argument_ExpectMemoryFileSystem { get; } = "{0} is not a memory file.";

    public static string RenameFileFailed_Source_Dest { get; } = "Failed to rename file '{0}' to '{1}'.";

    public static string copyFileFailed_Source_Dest { get; } = "Failed to copy file '{0}' to '{1}'.";

    public static string IO_InvalidFileNameChars_FileName { get; } =
        "File name '{0}' contains one or more invalid characters.";

    public static string IO_InvalidDirectoryNameChars_DirectoryName { get; } =
        "Directory name '{0}' contains one or more invalid characters.";

    public static string ChecksumTypes_Not_Common { get; } =
        "Source and destination file do not support checksum types in common.";

    public static string Checksum_Not_Supported { get; } =
        "Either source or destination file system doesn't support the preferred checksum '{0}'.";

    public static string Expect_File { get; } = "The item must be a file.";

    public static string Expect_Directory { get; } = "The item must be a directory.";

    public static string Cannot_Apply_Attributes_To_Different_Item_Type { get; } =
        "Cannot apply attributes from an item to another one with a different type. e.g. from a File to a Directory or vice versa.";

    public static string At_Least_One_File_Or_Rename_Mode_Must_Be_Specified { get; } =
        "Neither new name for the file nor renaming pattern is set.";
}
