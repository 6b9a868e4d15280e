/*
 * Holds the message texts used for exceptions and errors as compile-time constants; items like {0}
 * and {1} are composite-format placeholders that the caller fills with the path, name or method
 * involved.
 */
using System;

namespace ComponentPro.IO
{
	/// <summary>
	/// Being const, each value is copied into the calling code at compile time, so editing a
	/// message only takes effect where that calling code is rebuilt.
	/// </summary>
	internal static class StringResources
	{
		/// <summary>
		/// {0} receives the file name, e.g. "a.txt" gives "SftpFileInfoCollection already contains
		/// file 'a.txt'."
		/// </summary>
		public const string SftpFileInfoCollectionAlreadyContains = "SftpFileInfoCollection already contains file '{0}'.";
		public const string SftpFileInfoCollectionDoesNotContain = "SftpFileInfoCollection does not contain file '{0}'.";
		public const string SftpFileInfoCollectionDoesNotContainItem = "SftpFileInfoCollection does not contain the item.";
		public const string UnableToDeleteEmptyDirectory = "Unable to delete empty directory '{0}'.";
		public const string UnableToDeleteFile = "Unable to delete file '{0}'.";
		public const string TimeoutExceeded2 = "Timeout exceeded.";
		public const string Cancelled = "The operation was cancelled.";
		public const string UnableToCreateDirectory = "Unable to create directory '{0}'.";
		public const string UnableToTransferFile = "Unable to transfer file '{0}'.";
		public const string FileAlreadyExists = "File '{0}' already exists.";
		public const string DirectoryAlreadyExists = "Directory '{0}' already exists.";
		public const string SymlinkFound = "Symlink '{0}' found.";
		/// <summary>
		/// The verbatim prefix has no effect here, since the text holds no backslashes or escapes.
		/// </summary>
		public const string RecursiveSymlinkFound = @"Recursive symlink '{0}' found. The directory is being added twice.";
		public const string CircularLinkedDirectoryDetected = @"Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTreeBeforeTransfer parameter does cause any confliction.";
		public const string CannotResolveSymlink = "Cannot resolve symlink '{0}'.";
		public const string SyncOptions_CustomCompareButNullComparer = "CustomCompare mode selected but the custom Comparer is null reference.";
		public const string SyncOptions_NullComparer = "Comparer in SyncOptions is null reference.";
		public const string IllegalCharactersInPath = "Illegal characters in path.";
		public const string PathEmpty = "Path cannot be empty.";
		public const string PathNull = "Path cannot be null.";
		public const string IllegalCharactersInMask = "Illegal characters in mask.";
		public const string AndSearchConditionArgumentNullException = "An AndSearchCondition requires at least two conditions.";
		public const string FileMasksIsEmptyString = "The fileMasks is an empty string, or contains only whitespace.";
		public const string FileMaskContainsPath = "The fileMasks contains a path.";
		public const string OperationNotSupported = "The '{0}' operation is not supported.";
		/// <summary>
		/// Takes two arguments in order: {0} is the property and {1} the file, e.g. "Length" and
		/// "x.log" yield "This 'Length' property is not available for file 'x.log' because it does
		/// not exist or inaccessible."
		/// </summary>
		public const string PropertiesUnavailable = "This '{0}' property is not available for file '{1}' because it does not exist or inaccessible.";
		public const string AsyncCallError = "Asynchronous call exception.";
		/// <summary>
		/// {0} is the operation suffix that follows End, e.g. "Read" produces "EndRead can only be
		/// called once for each asynchronous operation."
		/// </summary>
		public const string Async_EndCalledTwice = "End{0} can only be called once for each asynchronous operation.";
		public const string Async_MethodNotFound = "Unable to asynchronously call non-existant method {0}.";
		/// <summary>
		/// The same argument fills both {0} items, so "Read" names both EndRead and BeginRead in
		/// one message.
		/// </summary>
		public const string Async_WrongIAsyncResult = "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.";
		public const string FileOrDirectoryNotFound = "File or directory '{0}' not found.";
		/// <summary>
		/// Unlike OperationNotSupported, this text has no placeholder and is used without any
		/// argument.
		/// </summary>
		public const string OperationNotSupported3 = "The requested operation is not supported.";
	}
}
