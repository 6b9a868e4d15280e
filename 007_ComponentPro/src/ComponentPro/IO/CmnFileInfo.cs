/*
 * Resolves a local path to a Windows Storage item and caches its file or directory metadata,
 * blocking on each asynchronous WinRT call through QCore.WaitTask. The constructor trims trailing
 * separators, opens the parent folder and fetches the named item, or uses the folder itself for
 * the app's local folder. It then reads attributes, times and length from a System.IO FileInfo or
 * DirectoryInfo through Set. A path that is not found leaves Exists false instead of throwing.
 * Delete, MoveTo, the listing methods and the date setters call FileIfExists first, so they throw
 * FileNotFoundException in that case.
 */
using System;
using System.IO;
using Windows.Storage;
using Windows.Storage.FileProperties;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using FileAttributes = System.IO.FileAttributes;

namespace ComponentPro.IO
{
	internal sealed class CmnFileInfo
	{
		#region Fields

		public bool Exists = false;
		public string FullName;
		public string Name;
		public string SrcName;
		public StorageFolder Folder;
		public IStorageItem StorageItem;
		BasicProperties properties = null;
		/// <summary>
		/// Loaded on first read by blocking on GetBasicPropertiesAsync, then cached and returned on
		/// later reads.
		/// </summary>
		public BasicProperties StorageItemProperties
		{
			get
			{
				if (properties == null)
					properties = QCore.WaitTask(this.StorageItem.GetBasicPropertiesAsync().AsTask<BasicProperties>());
				return properties;
			}
		}

		FileAttributes _Attributes;
		public FileAttributes Attributes
		{
			get
			{
				return _Attributes;
			}
		}

		public bool IsDirectory
		{
			get
			{
				// When the item was not found, _Attributes keeps its default of zero, so this
				// reports false.
				return (this.Attributes & FileAttributes.Directory) != 0;
			}
		}

		private DateTime _CreationTime;
		private DateTime _LastAccessTime;
		private DateTime _LastWriteTime;

		private bool _IsReadOnly;
		private bool _IsReparsePoint;
		private bool _IsTemporary;
		private bool _IsSystem;
		private long _Length;
		#endregion

		#region Constructors and Destructors

		internal CmnFileInfo(string path)
		{
			if (path == null)
				throw new ArgumentNullException("path", "Path cannot be null.");
			if (path.Length == 0)
				throw new ArgumentException("Path cannot be empty.", "path");

			// Non-null only when trailing separators were trimmed. It is appended back to SrcName
			// and FullName so that directory-style input keeps one trailing separator.
			char? dirSeparator = null;
			string TrimmedPath = path.TrimEnd(_Path.dirSeps);
			// A volume root is left untrimmed: "C:\" trims to "C:", which ends in the volume
			// separator, so path stays "C:\" and dirSeparator stays null. "C:\data\" becomes
			// "C:\data" with dirSeparator set.
			if (TrimmedPath.Length > 0 && TrimmedPath.Length < path.Length && TrimmedPath[TrimmedPath.Length - 1] != System.IO.Path.VolumeSeparatorChar)
			{
				dirSeparator = System.IO.Path.DirectorySeparatorChar;
				path = TrimmedPath;
			}
			this.SrcName = path + dirSeparator;

			this.Name = System.IO.Path.GetFileName(path);
			// The app's local folder is marked with Name "." so that its storage item is the
			// folder itself and not a child looked up in its parent.
			if (path == ApplicationData.Current.LocalFolder.Path)
				this.Name = ".";
			path = CmnDirectoryInfo.FormatPath(path);
			this.FullName = path + dirSeparator;

			// For a normal item the folder opened is the parent; for "." it is the path itself.
			if (this.Name != ".")
				path = System.IO.Path.GetDirectoryName(path);
			var task = StorageFolder.GetFolderFromPathAsync(path).AsTask<StorageFolder>();
			// A FileNotFoundException returns early with Exists false and Folder null; any other
			// failure throws UnauthorizedAccessException.
			if (!GetTaskState(task))
				return;
			this.Folder = QCore.WaitTask(task);


			if (this.Name != ".")
			{
				var itemTask = this.Folder.GetItemAsync(this.Name).AsTask<IStorageItem>();
				// Here Folder is set but StorageItem stays null if the named item is missing.
				if (!GetTaskState(itemTask))
					return;
				this.StorageItem = QCore.WaitTask(itemTask);
			}
			else
			{
				this.StorageItem = this.Folder;
			}
			this.FullName = StorageItem.Path + dirSeparator;

			// A trailing separator requires a folder. Naming a file with a trailing separator
			// leaves Exists false and StorageItem null.
			if (dirSeparator != null && !this.StorageItem.IsOfType(StorageItemTypes.Folder))
			{
				this.StorageItem = null;
				return;
			}

			this.Exists = true;
			path = this.FullName;
			bool notSupportedEx = false;
			FileSystemInfo sysInfo;
			try
			{
				sysInfo = new FileInfo(path);
			}
			catch (NotSupportedException)
			{
				notSupportedEx = true;
				sysInfo = null;
			}

			if (notSupportedEx)
			{
				throw new ArgumentException("Unsupported path format.", "path");
			}

			// FileInfo.Exists is false for a directory, so a directory path falls back to
			// DirectoryInfo.
			if (!sysInfo.Exists)
				sysInfo = new DirectoryInfo(path);
			this.Set(sysInfo, path, dirSeparator);
		}
		#endregion

		/// <summary>
		/// Blocks until the task ends and returns true on success and false when the inner
		/// exception is FileNotFoundException. Any other fault becomes UnauthorizedAccessException,
		/// carrying the original as its inner exception when there is one.
		/// </summary>
		private static bool GetTaskState(Task task)
		{
			((IAsyncResult)task).AsyncWaitHandle.WaitOne();
			if (task.IsFaulted)
			{
				var exp = task.Exception.InnerException;
				if (exp is System.IO.FileNotFoundException)
					return false;
				else if (exp == null)
					throw new UnauthorizedAccessException("Unable to access item.");
				else
					throw new UnauthorizedAccessException(exp.Message, exp);
			}
			return true;
		}

		/// <summary>
		/// Guard called before every operation that acts on the item; it throws when construction
		/// did not find it.
		/// </summary>
		private void FileIfExists()
		{
			if (!this.Exists)
				throw new FileNotFoundException("File not found", this.FullName);
		}


		#region Methods

		public void Delete()
		{
			this.FileIfExists();
			QCore.WaitTask(this.StorageItem.DeleteAsync().AsTask());
		}
		public void MoveTo(string destFileName)
		{
			this.FileIfExists();
			QCore.WaitTask(this.StorageItem.RenameAsync(destFileName).AsTask());
		}

		/// <summary>
		/// Names come from the folder this item refers to and are joined onto FullName. An empty
		/// folder gives an empty array.
		/// </summary>
		public string[] GetDirectories()
		{
			this.FileIfExists();
			// The item must be a folder; for a file item this cast throws InvalidCastException.
			var dirTask = ((StorageFolder)this.StorageItem).GetFoldersAsync().AsTask<System.Collections.Generic.IReadOnlyList<StorageFolder>>();
			var dirList = QCore.WaitTask<System.Collections.Generic.IReadOnlyList<StorageFolder>>(dirTask);

			var result = new string[dirList.Count];
			int i = 0;
			while (i < dirList.Count)
			{
				result[i] = System.IO.Path.Combine(this.FullName, dirList[i].Name);
				i++;
			}
			return result;
		}
		public string[] GetFiles()
		{
			this.FileIfExists();
			var fileTask = ((StorageFolder)this.StorageItem).GetFilesAsync().AsTask<System.Collections.Generic.IReadOnlyList<StorageFile>>();
			var fileList = QCore.WaitTask<System.Collections.Generic.IReadOnlyList<StorageFile>>(fileTask);


			var result = new string[fileList.Count];
			int i = 0;

			while (i < fileList.Count)
			{
				result[i] = System.IO.Path.Combine(this.FullName, fileList[i].Name);
				i++;
			}
			return result;
		}

		/// <summary>
		/// Copies System.IO metadata into the cached fields. A trailing separator paired with a
		/// FileInfo result means a file was named as a directory, so Exists is forced false and
		/// nothing is copied.
		/// </summary>
		private void Set(FileSystemInfo value, string name, char? dirSeparator)
		{
			var fi = value as FileInfo;
			this.FullName = value.FullName + dirSeparator;
			this.Exists = value.Exists;
			if (dirSeparator != null && fi != null)
				this.Exists = false;

			if (this.Exists)
			{
				// Files take their length from FileInfo; directories record a length of 0 and the
				// opposite read-only and temporary flags.
				if (fi != null)
				{
					_IsReadOnly = true;
					_IsTemporary = false;
					_Length = fi.Length;
				}
				else
				{
					_IsReadOnly = false;
					_IsTemporary = true;
					_Length = 0;
				}
				_IsReparsePoint = (value.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
				_LastWriteTime = value.LastWriteTime;
				_LastAccessTime = value.LastAccessTime;
				_CreationTime = value.CreationTime;
				_Attributes = value.Attributes;
			}
		}
		#endregion
		#region Dates

		/// <summary>
		/// Writes through System.IO.File on FullName first, so the cached value changes only if
		/// that call did not throw.
		/// </summary>
		public void SetCreationTime1(DateTime dt)
		{
			this.FileIfExists();
			System.IO.File.SetCreationTime(this.FullName, dt);
			this._CreationTime = dt;
		}

		/// <summary>
		/// Same order as SetCreationTime1: write to disk, then update the cache.
		/// </summary>
		public void SetLastAccessTime1(DateTime dt)
		{
			this.FileIfExists();
			System.IO.File.SetLastAccessTime(this.FullName, dt);
			this._LastAccessTime = dt;
		}
		/// <summary>
		/// Same order as SetCreationTime1: write to disk, then update the cache.
		/// </summary>
		public void SetLastWriteTime1(DateTime dt)
		{
			this.FileIfExists();
			System.IO.File.SetLastWriteTime(this.FullName, dt);
			this._LastWriteTime = dt;
		}
		#endregion
	}
}
