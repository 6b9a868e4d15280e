namespace ComponentPro.IO
{
	/// <summary>
	/// Describes what caused an exception.
	/// </summary>
	/// <seealso cref="FileOperationException.Status"/>
	public enum FileOperationExceptionStatus
	{
		/// <summary>
		/// Unknown error (outside of our control).
		/// </summary>
		UnknownError,

		/// <summary>
		/// Operation was cancelled.
		/// </summary>
		OperationCancelled,

		/// <summary>
		/// Data cannot be transferred between the given file systems.
		/// Both source and destination file systems are non-local.
		/// </summary>
		BothSourceAndDestinationDoNotSupportDataTransfer,

		/// <summary>
		/// The requested operation cannot be performed.
		/// </summary>
		InvalidOperation,

		/// <summary>
		/// There was a problem in asynchronous call.
		/// </summary>
		AsyncCallError,

		/// <summary>
		/// File already exists.
		/// </summary>
		FileAlreadyExists,

		/// <summary>
		/// Directory already exists.
		/// </summary>
		DirectoryAlreadyExists,

		/// <summary>
		/// The symlink cannot be resolved.
		/// </summary>
		CannotResolveSymlink,

		/// <summary>
		/// The directory cannot be created.
		/// Check that the directory name does not contains illegal characters,
		/// and there is sufficient space for the directory.
		/// </summary>
		CannotCreateDirectory,

		/// <summary>
		/// The file cannot be deleted.
		/// Try restarting the application that is using the file or reboot the computer.
		/// </summary>
		CannotDeleteFile,

		/// <summary>
		/// The directory cannot be deleted.
		/// Try restarting the application that is using the new file or reboot the computer. 
		/// </summary>
		CannotDeleteDirectory,

		/// <summary>
		/// There was an abnormal problem with the requested operation.
		/// </summary>
		OperationFailed,

		/// <summary>
		/// A symlink is found.
		/// </summary>
		LinkDetected,

		/// <summary>
		/// A recursive symlink is found.
		/// </summary>
		RecursiveLinkDetected,

		/// <summary>
		/// The file cannot be transferred.
		/// </summary>
		TransferFailed,

		/// <summary>
		/// The file or directory does not exist.
		/// </summary>
		FileOrDirectoryNotFound,
	}
}
