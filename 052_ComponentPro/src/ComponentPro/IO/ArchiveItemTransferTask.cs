/*
 * Provides static argument checks and path helpers for archive transfer operations. Each Validate
 * method checks its arguments in a fixed order and throws on the first failure. Null file systems
 * or options raise ArgumentNullException, paths are checked by the file system or by
 * FileSystemPath, and a negative thread count raises ArgumentOutOfRangeException. A thread count
 * of zero passes every check.
 */
using System;
using System.Collections;

using ComponentPro.Compression;
using ComponentPro.IO;
using ComponentPro.Diagnostics;

namespace ComponentPro.IO
{
	internal class ArchiveItemTransferTask
	{

		#region Static Methods / Constructors

		static public void ValidateDestination(
			FileSystem destinationFileSystem,
			string destinationDirectoryPath)
		{
			if (destinationFileSystem == null)
				throw new ArgumentNullException("destinationFileSystem");
			destinationFileSystem.ValidatePath(destinationDirectoryPath, "destinationDirectoryPath");

			// A destination with read-only stream access is rejected with a NotSupported
			// FileSystemException.
			if (destinationFileSystem.StreamAccess == FileSystemStreamAccess.ReadOnly)
				throw new FileSystemException(
					"Destination file system does not support getting a stream for writing.",
					FileSystemExceptionStatus.NotSupported);
		}

		static public void ValidateRetrieveParameters(
			string archiveItemPath,
			FileSystem destinationFileSystem,
			string destinationPath,
			string destinationParamName,
			TransferOptions options,
			int maxThreads)
		{
			// The archive-side path is checked by FileSystemPath with the default maximum length,
			// while the destination path is checked by its own file system.
			FileSystemPath.ValidatePathCanBeEmpty(
				archiveItemPath,
				"archiveItemPath",
				FileSystemPath.DefaultPathMaxLength);

			if (destinationFileSystem == null)
				throw new ArgumentNullException("destinationFileSystem");
			destinationFileSystem.ValidatePath(destinationPath, destinationParamName);

			if (options == null)
				throw new ArgumentNullException("options");			

			// The reported parameter name is "threads", not maxThreads.
			if (maxThreads < 0)
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}

		static public void ValidateExtractParameters(
			string archiveDirectoryPath,
			IEnumerable filesToRetrieve,
			FileSystem destinationFileSystem,
			string destinationDirectoryPath,
			TransferOptions options,
			int maxThreads)
		{	
			// A null directory path is allowed only when a file list is given; if both are null,
			// ArgumentException is thrown. A non-null path is validated even when a list is also
			// given.
			if (archiveDirectoryPath == null)
			{
				if (filesToRetrieve == null)
					throw new ArgumentException("No directory path or files specified to extract.");
			}
			else
				FileSystemPath.ValidatePathCanBeEmpty(
					archiveDirectoryPath,
					"archiveDirectoryPath",
					FileSystemPath.DefaultPathMaxLength);

			if (destinationFileSystem == null)
				throw new ArgumentNullException("destinationFileSystem");
			destinationFileSystem.ValidatePath(destinationDirectoryPath, "destinationDirectoryPath");

			if (options == null)
				throw new ArgumentNullException("options");			

			if (maxThreads < 0)
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}

		static public void ValidateStoreParameters(
			FileSystem sourceFileSystem,
			string sourceDirectoryPath,
			string sourceParamName,
			IEnumerable filesToStore,
			string archiveDirectoryPath,
			TransferOptions options,
			int maxThreads)
		{
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");

			// The same rule applies on the source side. Without a directory path a file list is
			// required, and a given path is validated by the source file system under the
			// parameter name the caller supplies.
			if (sourceDirectoryPath == null)
			{
				if (filesToStore == null)
					throw new ArgumentException("No directory path or files specified to store.");
			}
			else
				sourceFileSystem.ValidatePath(
					sourceDirectoryPath,
					sourceParamName);

			FileSystemPath.ValidatePathCanBeEmpty(
				archiveDirectoryPath,
				"archiveDirectoryPath",
				FileSystemPath.DefaultPathMaxLength);

			if (options == null)
				throw new ArgumentNullException("options");			

			if (maxThreads < 0)
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}

		static public void ValidateAddParameters(
			FileSystem sourceFileSystem,
			string sourcePath,
			string sourceParamName,
			string archiveDirectoryPath,
			TransferOptions options,
			int maxThreads)
		{
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");

			// A single source path is always validated here; unlike store, there is no file-list
			// alternative.
			sourceFileSystem.ValidatePath(
				sourcePath,
				sourceParamName);

			FileSystemPath.ValidatePathCanBeEmpty(
				archiveDirectoryPath,
				"archiveDirectoryPath",
				FileSystemPath.DefaultPathMaxLength);

			if (options == null)
				throw new ArgumentNullException("options");			

			if (maxThreads < 0)
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}

		static public string NormalizePath(string path, bool isDirectory)
		{
			// isDirectory becomes OptionValue.Yes or No for the last option passed to Normalize.
			return FileSystemPath.Normalize(
				path,
				FileSystemPath.DefaultDirectorySeparators,
				false,
				OptionValue.No,
				isDirectory ? OptionValue.Yes : OptionValue.No);
		}

		/// <summary>
		/// Returns 0 for every path without looking at it.
		/// </summary>
		static public int GetItemIndex(string path)
		{
			return 0;
		}

		/// <summary>
		/// Returns an empty string for every path, as GetItemExtraData does; GetItemFlags returns
		/// 0.
		/// </summary>
		static public string GetItemComment(string path)
		{
			return string.Empty;
		}

		static public int GetItemFlags(string path)
		{
			return 0;
		}

		static public string GetItemExtraData(string path)
		{
			return string.Empty;
		}

        #endregion
	}
}
