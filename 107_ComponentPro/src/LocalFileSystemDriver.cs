/*
 * Carries out file system operations on the local disk through System.IO: copy, move, create and
 * delete directories, open files and look up items. Each public operation first rejects null
 * arguments. It then runs its System.IO call inside a try block and rethrows any failure through
 * ConvertException. Item lookup tries the path as a file first and then as a directory. Two nested
 * classes complete the driver: an enumerator that yields two leading items and then an item for
 * each path that still exists, and a handle that owns an open FileStream.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// File system driver working on the local disk.
/// </summary>
internal partial class LocalFileSystemDriver : FileSystemDriver
{
	/// <summary>
	/// Copies a single file; File.Copy without an overwrite flag fails when targetPath already
	/// exists.
	/// </summary>
	public override void CopyFile(string sourcePath, string targetPath)
	{
		if (sourcePath == null)
		{
			throw new ArgumentNullException("sourcePath");
		}
		if (targetPath == null)
		{
			throw new ArgumentNullException("targetPath");
		}

		try
		{
			// A directory source is refused here; because the throw sits inside the try, the
			// NotSupportedException also passes through ConvertException.
			if (Directory.Exists(sourcePath))
			{
				throw new NotSupportedException("COPY is not supported for directories.");
			}
			File.Copy(sourcePath, targetPath);
		}
		catch (Exception ex)
		{
			throw ConvertException(ex);
		}
	}

	/// <summary>
	/// Tries the path as a file first and only then as a directory, so it is reported as a
	/// directory only when no file of that name exists; returns null when neither exists. Being
	/// static, it is also callable from the nested enumerator.
	/// </summary>
	internal static FileSystemItem GetItemInfo(string path)
	{
		if (path == null)
		{
			throw new ArgumentNullException("path");
		}

		FileSystemInfo info = CreateFileInfo(path);
		if (!info.Exists)
		{
			info = CreateDirectoryInfo(path);
			if (!info.Exists)
			{
				return null;
			}
		}

		return GetItemInfo(info, (string)null);
	}

	public override void CreateDirectory(string path)
	{
		if (path == null)
		{
			throw new ArgumentNullException("path");
		}

		try
		{
			// Creates any missing parent directories and does not fail when the directory already
			// exists.
			Directory.CreateDirectory(path);
		}
		catch (Exception ex)
		{
			throw ConvertException(ex);
		}
	}

	public override PathFormat GetPathFormat()
	{
		return new PathFormat(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar,
			Path.VolumeSeparatorChar, false, Path.GetInvalidPathChars());
	}

	public override void DeleteDirectory(string path)
	{
		if (path == null)
		{
			throw new ArgumentNullException("path");
		}

		try
		{
			// This non-recursive overload fails on a directory that still has entries.
			Directory.Delete(path);
		}
		catch (Exception ex)
		{
			throw ConvertException(ex);
		}
	}

	/// <summary>
	/// Returns null rather than throwing when nothing exists at the path.
	/// </summary>
	public override FileSystemItem GetItem(string path)
	{
		return GetItemInfo(path);
	}

	public override FileHandle OpenFile(string path, FileOpenMode mode, FileAccessMode access)
	{
		if (path == null)
		{
			throw new ArgumentNullException("path");
		}

		// Runs outside the try, so its exceptions reach the caller without ConvertException.
		FileSystemDriver.ValidateOpenArguments(mode, access);
		FileHandle handle;
		try
		{
			FileAccessMode fileAccess = access;
			// When only read access is requested, modes that create or truncate the file are
			// widened to ReadWrite, because FileStream rejects Create, CreateNew and Truncate with
			// read-only access; the handle below still records the caller's original access.
			if ((access & FileAccessMode.ReadWrite) == FileAccessMode.Read)
			{
				switch (mode)
				{
					case FileOpenMode.CreateNew:
					case FileOpenMode.Create:
					case FileOpenMode.Truncate:
						fileAccess = FileAccessMode.ReadWrite;
						break;
				}
			}

			// The casts rely on FileOpenMode and FileAccessMode values matching FileMode and
			// FileAccess.
			FileStream stream = File.Open(path, (FileMode)mode, (FileAccess)fileAccess);
			handle = new LocalFileHandle(stream, access);
		}
		catch (Exception ex)
		{
			throw ConvertException(ex);
		}

		return handle;
	}

	public override void Move(string sourcePath, string targetPath)
	{
		if (sourcePath == null)
		{
			throw new ArgumentNullException("sourcePath");
		}
		if (targetPath == null)
		{
			throw new ArgumentNullException("targetPath");
		}

		try
		{
			// Directory.Move is used for every move, whatever the source is.
			Directory.Move(sourcePath, targetPath);
		}
		catch (Exception ex)
		{
			throw ConvertException(ex);
		}
	}

	public LocalFileSystemDriver()
	{
	}

	/// <summary>
	/// Enumerates two leading items and then the items of the given paths.
	/// </summary>
	private class LocalItemEnumerator : IItemEnumerator, IItemEnumeratorCloseable
	{
		/// <summary>
		/// Remaining paths; set to null by Close, after which NextPath throws
		/// ObjectDisposedException.
		/// </summary>
		private IEnumerator<string> paths;
		/// <summary>
		/// True while paths.Current holds a path not yet handed out.
		/// </summary>
		private bool hasNext;
		/// <summary>
		/// Each leading item is cleared once returned, so it is yielded only one time.
		/// </summary>
		private FileSystemItem firstItem;
		private FileSystemItem secondItem;

		public LocalItemEnumerator(FileSystemItem firstItem, FileSystemItem secondItem, IEnumerable<string> paths)
		{
			this.firstItem = firstItem;
			this.secondItem = secondItem;
			this.paths = paths.GetEnumerator();
			// Primes the enumerator so hasNext is valid before the first NextPath call; an empty
			// sequence leaves it false.
			hasNext = this.paths.MoveNext();
		}

		public void Close(bool disposing)
		{
			if (paths != null)
			{
				// Clearing the field makes repeated Close calls do nothing.
				paths.Dispose();
				paths = null;
			}
		}

		private string NextPath()
		{
			if (paths == null)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}

			// Reads Current before advancing, so the returned path is the one found by the
			// previous MoveNext; null signals the end.
			if (hasNext)
			{
				string current = paths.Current;
				hasNext = paths.MoveNext();
				return current;
			}

			return null;
		}

		/// <summary>
		/// Returns the two leading items first, each only once, then the items for the paths; null
		/// means the end. A path that no longer exists is skipped.
		/// </summary>
		public FileSystemItem GetNext()
		{
			FileSystemItem item = firstItem;
			if (item != null)
			{
				firstItem = null;
				return item;
			}

			item = secondItem;
			if (item != null)
			{
				secondItem = null;
				return item;
			}

			string path = null;
			do
			{
				try
				{
					path = NextPath();
				}
				catch (Exception ex)
				{
					throw LocalFileSystemDriver.ConvertException(ex);
				}

				// A null path, whether from the end or from a null entry in the sequence, ends the
				// enumeration.
				if (path == null)
				{
					return null;
				}

				// A path that no longer exists yields null and the loop moves on; exceptions
				// thrown by GetItemInfo itself are not converted.
				item = LocalFileSystemDriver.GetItemInfo(path);
			} while (item == null);

			return item;
		}

		public void SetInfo(FileSystemItem item)
		{
		}
	}

	/// <summary>
	/// Handle of a file opened on the local disk.
	/// </summary>
	private class LocalFileHandle : FileHandleBase
	{
		private FileStream stream;

		public LocalFileHandle(FileStream stream, FileAccessMode access) : base(access)
		{
			this.stream = stream;
		}

		/// <summary>
		/// Flushes through to disk, closes the stream and clears the field, so a second Close does
		/// nothing and later SetInfo calls throw ObjectDisposedException.
		/// </summary>
		public override void Close(bool disposing)
		{
			if (stream != null)
			{
				stream.Flush(true);
				stream.Close();
				stream = null;
			}
		}

		private void EnsureNotDisposed()
		{
			if (stream == null)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
		}

		private SeekOrigin ToSeekOrigin(FileSeekOrigin origin)
		{
			switch (origin)
			{
				case FileSeekOrigin.Begin:
					return SeekOrigin.Begin;
				case FileSeekOrigin.Current:
					return SeekOrigin.Current;
				case FileSeekOrigin.End:
					return SeekOrigin.End;
				default:
					throw new InvalidOperationException(string.Format("Unknown FileSeekOrigin: {0}", origin));
			}
		}

		public override void SetInfo(FileSystemItem item)
		{
			EnsureNotDisposed();
			try
			{
				// Only the Size flag is applied; SetLength truncates or extends the file to
				// item.Size, and every other flag is ignored.
				if ((item.Flags & FileItemFlags.Size) != 0)
				{
					stream.SetLength(item.Size);
				}
			}
			catch (Exception ex)
			{
				throw LocalFileSystemDriver.ConvertException(ex);
			}
		}
	}
}
