/*
 * Opens and creates files through Windows.Storage while taking System.IO FileMode, FileAccess and
 * FileShare arguments. Every convenience overload funnels into the five-argument Open. That method
 * looks the path up with c_q, maps the mode onto an existing StorageFile or a
 * CreationCollisionOption, opens the file by blocking on the async call, and wraps the result in
 * c_r. GetFileName and GetFullPath read the name back from such a wrapper, and GetLocalPath maps a
 * relative path into the application's local folder.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Windows.Storage;
using Windows.Storage.Streams;

static class StorageHelper
{
	public static c_r Create(String path)
	{
		return StorageHelper.Open(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
	}

	public static c_r OpenRead(String path)
	{
		return StorageHelper.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
	}

	public static c_r Open(String path, FileMode mode, FileAccess access, FileShare share)
	{
		return StorageHelper.Open(path, mode, access, share, PassException);
	}

	public delegate Exception ExceptionHandler(String path, Exception exception);

	public static c_r CreateExclusive(String path, ExceptionHandler handler)
	{
		return StorageHelper.Open(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, handler);
	}

	private static Exception PassException(String path, Exception exception)
	{
		return exception;
	}

	public static c_r Open(String path, FileMode mode, FileAccess access, FileShare share, ExceptionHandler handler)
	{
		var item = new c_q(path);
		// Only FileAccess.Read opens read-only; Write and ReadWrite both open for reading and
		// writing.
		var accessMode = (access == FileAccess.Read) ? FileAccessMode.Read : FileAccessMode.ReadWrite;

		// Every defined FileMode goes through the case below, and any other value reaches the
		// ArgumentOutOfRangeException at the end.
		switch (mode)
		{
			case FileMode.CreateNew:
			case FileMode.Create:
			case FileMode.Open:
			case FileMode.OpenOrCreate:
			case FileMode.Truncate:
			case FileMode.Append:

				// The parent folder must already exist, because no mode creates missing
				// directories.
				StorageFolder folder = item.bp;

				if (folder == null)
				{
					throw new Exception(string.Format("Directory '{0}' does not exist.", Path.GetDirectoryName(path)));
				}

				StorageFile file = null;

				// When item.a is set, item.bq has to be a StorageFile; otherwise the path names
				// something else and an IOException follows.
				if (item.a)
				{
					file = item.bq as StorageFile;

					if (file == null)
					{
						throw new IOException(string.Format("Item '{0}' is not a file.", path));
					}

					// An existing file is reused for Open, OpenOrCreate, Truncate and Append.
					// Create drops it so it is recreated with ReplaceExisting below, and CreateNew
					// fails.
					switch (mode)
					{
						case FileMode.Open:
						case FileMode.OpenOrCreate:
						case FileMode.Truncate:
						case FileMode.Append:
							break;

						case FileMode.Create:
							file = null;
							break;

						default:
							throw new IOException(string.Format("File '{0}' already exists.", path));
					}
				}

				if (file == null)
				{
					CreationCollisionOption option;

					// Reached when no file exists or Create discarded it. For example, Open or
					// Truncate on a missing file throws "does not exist", while OpenOrCreate and
					// Append create the file.
					switch (mode)
					{
						case FileMode.CreateNew:
							option = CreationCollisionOption.FailIfExists;
							break;

						case FileMode.Create:
							option = CreationCollisionOption.ReplaceExisting;
							break;

						case FileMode.OpenOrCreate:
						case FileMode.Append:
							option = CreationCollisionOption.OpenIfExists;
							break;

						default:
							throw new IOException(string.Format("File '{0}' does not exist.", path));
					}

					// GetResultSync blocks the calling thread until the storage call finishes and
					// rethrows its base exception on failure.
					file = folder.CreateFileAsync(Path.GetFileName(path), option).AsTask().GetResultSync();
				}

				// The wrapper receives item.b and the requested mode and access along with the
				// opened stream.
				return new c_r(file.OpenAsync(accessMode).AsTask().GetResultSync(), item.b, mode, access);
		}

		throw new ArgumentOutOfRangeException("mode", "Unsupported file mode.");
	}

	public static string GetFileName(Stream stream)
	{
		var storageStream = stream as c_r;

		// Names starting with '[' are not treated as file names, so these get null, just like
		// streams of any other type.
		if (storageStream != null && !string.IsNullOrEmpty(storageStream.Name) && storageStream.Name[0] != '[')
			return Path.GetFileName(storageStream.Name);

		return null;
	}

	/// <summary>
	/// Returns the full path of the stream's file within the local folder.
	/// </summary>
	/// <param name="stream">The stream.</param>
	/// <returns></returns>
	public static string GetFullPath(Stream stream)
	{
		var storageStream = stream as c_r;

		if (storageStream != null && !string.IsNullOrEmpty(storageStream.Name) && storageStream.Name[0] != '[')
			return GetLocalPath(storageStream.Name);

		return null;
	}

	public static string GetLocalPath(string path)
	{
		// Paths starting with a dot are rooted first so NormalizePath drops leading ".." entries,
		// then the leading separator is trimmed again. For example, "../a/./b" becomes
		// "\../a/./b", normalizes to "\a\b" and ends as "a\b".
		if (path.StartsWith("."))
		{
			path = Path.Combine(Util.DirectorySeparatorChar.ToString(), path);
			path = Util.NormalizePath(path, Util.DirectorySeparators, true, false);
			path = path.TrimStart(Util.DirectorySeparatorChar);
		}
		else
		{
			// Other paths are normalized directly, so "x/./y/../z" becomes "x\z".
			path = Util.NormalizePath(path, Util.DirectorySeparators, true, false);
		}

		return Path.Combine(ApplicationData.Current.LocalFolder.Path, path);
	}

	public static void CreateDirectory(string path)
	{
		// Only the last segment, item.b, is created inside item.bp, and OpenIfExists means a
		// folder created meanwhile is simply opened.
		var item = new c_q(path);

		if (!item.a)
		{
			item.bp.CreateFolderAsync(item.b, CreationCollisionOption.OpenIfExists).AsTask().GetResultSync();
			return;
		}

		// An existing directory is left unchanged.
		if (item.IsDirectory)
			return;

		throw new IOException(string.Format("Item '{0}' exists and is not a directory.", path));
	}
}
