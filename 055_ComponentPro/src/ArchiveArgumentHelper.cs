/*
 * Checks the argument sets of archive store and extract operations, and turns archive path names
 * into one canonical form. Each validator is static and keeps no state. It checks its arguments in
 * a fixed order and throws on the first bad one: an ArgumentNullException or ArgumentException for
 * missing values, an ArgumentOutOfRangeException for a negative thread count, or a
 * FileSystemException when the destination cannot give a writable stream. Path text is checked
 * through ValidatePathCanBeEmpty, either on the FileSystem involved or on FileSystemPath with its
 * invalid character set. NormalizeArchivePath works without any file system, one character at a
 * time.
 */
using System;
using System.Text;
using System.Collections;
using ComponentPro.IO;
using System.Security;

/// <summary>
/// Validates arguments of archive operations and normalizes archive path names.
/// </summary>
internal class ArchiveArgumentHelper
{
	/// <summary>
	/// The file system must be non-null before its own path check can be called. After that, only a
	/// CanGetStreamResult of No is rejected, so every other result passes.
	/// </summary>
	public static void ValidateDestination(FileSystem destinationFileSystem, string destinationDirectoryPath)
	{
		if(destinationFileSystem == null) {
			throw new ArgumentNullException("destinationFileSystem");
		}
		destinationFileSystem.ValidatePathCanBeEmpty(destinationDirectoryPath, "destinationDirectoryPath");
 
		if(destinationFileSystem.CanGetStreamForWriting == CanGetStreamResult.No) {
			throw new FileSystemException("Destination file system does not support getting a stream for writing.", FileSystemExceptionStatus.NotSupported);
		}
	}

	/// <summary>
	/// The checks run in the order shown, so when several arguments are bad, the first one in that
	/// order decides the exception. A thread count of zero is accepted; only negative values throw.
	/// </summary>
	public static void ValidateExtractArguments(SearchFileList fileList, FileSystem destinationFileSystem, string destinationDirectoryPath,
		TransferOptions options, int threads)
	{
		if(fileList == null) {
			throw new ArgumentNullException("fileList");
		}
		if(destinationFileSystem == null) {
			throw new ArgumentNullException("destinationFileSystem");
		}
		destinationFileSystem.ValidatePathCanBeEmpty(destinationDirectoryPath, "destinationDirectoryPath");
		if(options == null) {
			throw new ArgumentNullException("options");
		}
		if(threads < 0) {
			throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}
	}

	public static void ValidateExtractArguments(string directoryPath, IEnumerable files, 
		FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads)
	{
		// A null directoryPath is allowed only when a files sequence is supplied. When both are
		// given, only directoryPath is checked and files is not inspected. When both are null, an
		// ArgumentException is thrown.
		if(directoryPath == null) {
			if(files == null)
				throw new ArgumentException("No directory path or files specified to extract.");
		}
		else {
			FileSystemPath.ValidatePathCanBeEmpty(directoryPath, "archiveDirectoryPath",
				FileSystemPath.invalidPathChars);
		}
		if(destinationFileSystem == null) {
			throw new ArgumentNullException("destinationFileSystem");
		}
		destinationFileSystem.ValidatePathCanBeEmpty(destinationDirectoryPath, "destinationDirectoryPath");
		if(options == null) {
			throw new ArgumentNullException("options");
		}
		if(threads < 0) {
			throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}
	}

	/// <summary>
	/// The caller passes the parameter name for directoryPath, so a path error reports the public
	/// parameter the caller exposed. Either directoryPath or files must be present, as in the
	/// extract overload.
	/// </summary>
	public static void ValidateStoreArguments(FileSystem sourceFileSystem, string directoryPath, string directoryPathParameterName, 
		IEnumerable files, string archiveDirectoryPath, TransferOptions options, int threads)
	{
		if(sourceFileSystem == null) {
			throw new ArgumentNullException("sourceFileSystem");
		}
		if(directoryPath == null) {
			if(files == null)
				throw new ArgumentException("No directory path or files specified to store.");
		}
		else {
			sourceFileSystem.ValidatePathCanBeEmpty(directoryPath, directoryPathParameterName);
		}
		// The archive-side path is checked with FileSystemPath and its invalidPathChars, not with
		// the source file system, because it names a location inside the archive.
		FileSystemPath.ValidatePathCanBeEmpty(archiveDirectoryPath, "archiveDirectoryPath",
			FileSystemPath.invalidPathChars);
		if(options == null) {
			throw new ArgumentNullException("options");
		}
		if(threads < 0) {
			throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}
	}

	public static void ValidateStoreArguments(FileSystem sourceFileSystem, SearchFileList fileList, string archiveDirectoryPath, 
		TransferOptions options, int threads)
	{
		if(sourceFileSystem == null) {
			throw new ArgumentNullException("sourceFileSystem");
		}
		if(fileList == null) {
			throw new ArgumentNullException("fileList");
		}
		FileSystemPath.ValidatePathCanBeEmpty(archiveDirectoryPath, "archiveDirectoryPath",
			FileSystemPath.invalidPathChars);
		if(options == null) {
			throw new ArgumentNullException("options");
		}
		if(threads < 0) {
			throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}
	}


	/// <summary>
	/// There is no files fallback here, so directoryPath always goes through the source file
	/// system's path check.
	/// </summary>
	public static void ValidateStoreDirectoryArguments(FileSystem sourceFileSystem, string directoryPath, string directoryPathParameterName, 
		string archiveDirectoryPath, TransferOptions options, int threads) 
	{
		if(sourceFileSystem == null) {
			throw new ArgumentNullException("sourceFileSystem");
		}
		sourceFileSystem.ValidatePathCanBeEmpty(directoryPath, directoryPathParameterName);
		FileSystemPath.ValidatePathCanBeEmpty(archiveDirectoryPath, "archiveDirectoryPath",
			FileSystemPath.invalidPathChars);
		if(options == null) {
			throw new ArgumentNullException("options");
		}
		if(threads < 0) {
			// This overload also passes the rejected value, so the exception's ActualValue holds
			// the negative thread count.
			throw new ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
		}

	}

	public static void ValidateExtractItemArguments(string archiveItemPath, FileSystem destinationFileSystem, string destinationPath, 
		string destinationPathParameterName, TransferOptions options, int threads)
	{
		FileSystemPath.ValidatePathCanBeEmpty(archiveItemPath, "archiveItemPath",
			FileSystemPath.invalidPathChars);
		if(destinationFileSystem == null) {
			throw new ArgumentNullException("destinationFileSystem");
		}
		destinationFileSystem.ValidatePathCanBeEmpty(destinationPath, destinationPathParameterName);
		if(options == null) {
			throw new ArgumentNullException("options");
		}
		if(threads < 0) {
			throw new ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
		}
	}

	/// <summary>
	/// Rewrites a path character by character. Both slash kinds become '/', runs of separators
	/// collapse to one, tab, newline, vertical tab and carriage return become spaces, and ':'
	/// becomes '_'. For example, "\\a\\\\b:c/" as a file gives "a/b_c", and "a/b" as a directory
	/// gives "a/b/". A null pathName fails at its Length.
	/// </summary>
	public static string NormalizeArchivePath(string pathName, bool isDirectory) {
		StringBuilder builder = new StringBuilder();
		int i = 0;
		// Starting as true means leading separators are never written, so the result never begins
		// with '/'.
		bool seperatorEmpty = true;
		for (; i < pathName.Length; ++i) {
			char ch = pathName[i];
			switch (ch) {
				case '/':
				case '\\':
					if (!seperatorEmpty)
					{ // Only allow one consecutive directory separator.
						builder.Append('/');
					}
					seperatorEmpty = true;
					continue;
				case '\t':
				case '\n':
				case (char)0x0B:
				case '\r':
					builder.Append(' ');
					seperatorEmpty = false;
					continue;
				case ':':
					builder.Append('_');
					seperatorEmpty = false;
					continue;
			}
			seperatorEmpty = false;
			builder.Append(ch);
		}
		// A trailing separator is dropped for files. For directories one is added only if the text
		// did not already end in one. Empty input gives "" in both cases, because no separator is
		// added to an empty builder.
		if (seperatorEmpty && !isDirectory && builder.Length > 0) {
			--builder.Length;
		}
		else if (!seperatorEmpty & isDirectory) {
			builder.Append('/');
		}
		return builder.ToString();
	}

    public static int GetCodePage(string encodingName)
    {
        return 0;
    }

    [SecuritySafeCritical]
    public static string ResolveArchivePath(string archiveLocalPath)
    {
        return string.Empty;
    }

    public static int GetPathFlags(string pathName)
    {
        return 0;
    }

    public static string ResolvePathName(string pathName)
    {
        return string.Empty;
    }
} // end of class ArchiveArgumentHelper
