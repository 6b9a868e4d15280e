using System;
using System.Text;
using Sellaro;
using ComponentPro.IO;
using System.IO;
using System.ComponentModel;

#if !CFBUILD
namespace ComponentPro.IO
#else
namespace Sellaro.compact.framework.IO
#endif
{
	/// <summary>
	/// <para>Base class for file system items such as file and directory.</para>
	/// </summary>
	/// <seealso cref="DiskFileInfo"/>
	/// <seealso cref="MemoryFileInfo"/>
	public abstract class FileInfoBase
	{
		/// <summary>
		/// Returns the name of the file/directory
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Returns the symlink path.
		/// </summary>
		public abstract string SymlinkPath { get; }

		/// <summary>
		/// Gets the full path of the file.
		/// </summary>
		public abstract string FullName { get; }

		/// <summary>
		/// Gets the parent folder of this item
		/// </summary>
		public virtual string DirectoryName
		{
			get
			{
				if (FullName != null && FileSystem != null)
				{
					return FileSystem.GetDirectoryName(FullName);
				}
				return null;
			}
		}

		/// <summary>
		/// <para>Gets the item name the way it was entered by the user.</para>
		/// <para>See <see cref="DiskFileInfo.OriginalPath"/> for more info.</para>
		/// </summary>
		[System.ComponentModel.Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public virtual string OriginalPath { get { return FullName; } }

		/// <summary>
		/// Updates the item info with the specified new file name. This is usefull when the file system
		/// updates the name of the file.
		/// </summary>
		/// <param name="newFullName">The new full path of the file.</param>
		[System.ComponentModel.Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public abstract void UpdateFullName(string newFullName);

		/// <summary>
		/// Returns the creation time of the file/directory.
		/// </summary>
		public abstract DateTime CreationTime
		{
			get;
		}

		/// <summary>
		/// Returns the last access time of the file/directory.
		/// </summary>
		public abstract DateTime LastAccessTime
		{
			get;
		}

		/// <summary>
		/// Returns the last write time of the file/directory.
		/// </summary>
		public abstract DateTime LastWriteTime
		{
			get;
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_Attributes or self::file_System_FileInfoBase_Attributes]/*'/>
		public abstract FileAttributes Attributes
		{ get; }

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_Length or self::file_System_FileInfoBase_Length]/*'/>
		public abstract long Length
		{
			get;
		}

		/// <summary>
		/// Returns true if the item is a file, false if its a directory.
		/// </summary>
		public abstract bool IsFile
		{
			get;
		}

		/// <summary>
		/// Returns true if the item is a directory, false if its a file.
		/// </summary>
		public abstract bool IsDirectory
		{
			get;
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_IsSymlink or self::file_System_FileInfoBase_IsSymlink]/*'/>
		public abstract bool IsSymlink { get; }

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_FileSystem or self::file_System_FileInfoBase_FileSystem]/*'/>
		public abstract FileSystem FileSystem { get; protected internal set; }


		/// <summary>
		/// Resets all properties of this FileInfo instance so that they have to be re-retrived.
		/// </summary>
		protected abstract void Reset();

		/// <summary>
		/// Refresh the status of this FileInfo - Updates information stored in this object with the actual status in the file system.
		/// </summary>
		/// <returns>True if the file/directory exists.</returns>
		protected internal abstract bool RefreshSync(AsyncOperation asyncOp);

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_IsSameAs or self::file_System_FileInfoBase_IsSameAs]/*'/>
		public abstract bool IsSameAs(FileInfoBase target);

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_OpenRead or self::file_System_FileInfoBase_OpenRead]/*'/>
		public abstract Stream OpenRead(FileShare share);

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_OpenWrite or self::file_System_FileInfoBase_OpenWrite]/*'/>
		public abstract Stream OpenWrite(bool overwrite, FileShare share);

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_ApplyPropertiesFrom or self::file_System_FileInfoBase_ApplyPropertiesFrom]/*'/>
		protected internal abstract void ApplyPropertiesFromSync(FileInfoBase source, AsyncOperation asyncOp);

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_Matches or self::file_System_FileInfoBase_Matches]/*'/>
		public virtual bool Matches(SearchCondition conditions)
		{
			return conditions == null || conditions.Matches(this);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_MatchesOne or self::file_System_FileInfoBase_MatchesOne]/*'/>
		public virtual bool MatchesOne(SearchCondition[] conditions)
		{
			return SearchCondition.MatchesOneCondition(this, conditions);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_MatchesAll or self::file_System_FileInfoBase_MatchesAll]/*'/>
		public virtual bool MatchesAll(SearchCondition[] conditions)
		{
			return SearchCondition.MatchesAllConditions(this, conditions);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_Matches_ string   or self::file_System_FileInfoBase_Matches_ string  ]/*'/>
		public bool Matches(string pattern)
		{
			return WildcardMatch.Matches(pattern, this.Name, true);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_Matches_ string  _ bool   or self::file_System_FileInfoBase_Matches_ string _ bool  ]/*'/>
		public bool Matches(string pattern, bool ignoreCase)
		{
			return WildcardMatch.Matches(pattern, this.Name, ignoreCase);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_Exists or self::file_System_FileInfoBase_Exists]/*'/>
		public virtual bool Exists
		{
			get
			{
				if (IsDirectory)
				{
					return FileSystem.DirectoryExistsSync(FullName, null);
				}
				else
				{
					return FileSystem.FileExistsSync(FullName, null);
				}
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_Delete or self::file_System_FileInfoBase_Delete]/*'/>
		public virtual FileSystemTransferStatistics Delete()
		{
			if (IsDirectory)
			{
				return FileSystem.DeleteDirectory(FullName, true);
			}
			FileSystem.DeleteFileSync(FullName, null, null);
			Reset();
			return null;
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_Create or self::file_System_FileInfoBase_Create]/*'/>
		public virtual void Create()
		{
			if (Exists)
			{
				throw new FileSystemItemAlreadyExistsException(this);
			}

			if (IsDirectory)
			{
				FileSystem.CreateDirectorySync(FullName, null, null);
				return;
			}

			byte[] data = new byte[0];
			using (MemoryStream mem = new MemoryStream(data))
			{
				FileSystem.CopyFrom(mem, this);
			}
			Refresh();
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_Refresh or self::file_System_FileInfoBase_Refresh]/*'/>
		public bool Refresh()
		{
			return RefreshSync(null);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_ParentFolder or self::file_System_FileInfoBase_ParentFolder]/*'/>
		public virtual FileInfoBase ParentFolder
		{
			get
			{
				string parentDir, file;
				FileSystemPath.SplitDirectoryAndFileNames(FullName, FileSystem.DirectorySeparators, out parentDir, out file);
				if (parentDir.Length == 0 || parentDir == FullName)
				{
					return null;
				}
				return FileSystem.CreateFileInfo(parentDir);
			}
		}

		internal FileInfoBase GetChildFileInfo(string relativePath)
		{
			string newPath = FileSystem.CombinePath(FullName, relativePath);
			FileInfoBase reference = FileSystem.GetItemInfoSync(newPath, GetItemInfoParts.All, null);
			if (reference == null)
			{
				reference = FileSystem.CreateFileInfo(newPath, false);
			}
			return reference;
		}

		internal FileInfoBase GetChildDirectoryInfo(string relativePath)
		{
			string newPath = FileSystem.CombinePath(FullName, relativePath);
			FileInfoBase reference = FileSystem.GetItemInfoSync(newPath, GetItemInfoParts.All, null);
			if (reference == null)
			{
				reference = FileSystem.CreateFileInfo(newPath, true);
			}
			return reference;
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_GetFiles_bool_SearchCondition or self::file_System_FileInfoBase_GetFiles_bool_SearchCondition]/*'/>
		public FileInfoCollection GetFiles(bool recursive, SearchCondition searchCondition)
		{
			return FileSystem.ListDirectoryInternalSync(this.FullName, recursive, SearchConditionFileTypes.File, searchCondition, null, null);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_GetDirectories_bool_SearchCondition or self::file_System_FileInfoBase_GetDirectories_bool_SearchCondition]/*'/>
		public FileInfoCollection GetFolders(bool recursive, SearchCondition searchCondition)
		{
			return FileSystem.ListDirectoryInternalSync(this.FullName, recursive, SearchConditionFileTypes.Directory, searchCondition, null, null);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileInfoBase_GetFileSystemItems_bool_SearchCondition or self::file_System_FileInfoBase_GetFileSystemItems_bool_SearchCondition]/*'/>
		public FileInfoCollection GetItems(bool recursive, SearchCondition searchCondition)
		{
			return FileSystem.ListDirectoryInternalSync(this.FullName, recursive, SearchConditionFileTypes.Any, searchCondition, null, null);
		}

		/// <summary>
		/// Copies this file to the specified location.
		/// </summary>
		public virtual long CopyTo(FileInfoBase destinationFileInfo, bool overwriteIfExists)
		{
			if (destinationFileInfo == null)
			{
				throw new ArgumentNullException("destinationFileInfo");
			}
			if (!IsFile)
			{
				throw new InvalidOperationException("The item must be a file.");
			}

			if (!overwriteIfExists)
			{
				if (destinationFileInfo.Exists)
				{
					throw new FileSystemItemAlreadyExistsException(destinationFileInfo);
				}
			}

			ProgressFileItem item = FileSystemTransferStatistics.CreateProgressItem(
						null,
						FileSystem,
						this,
						null,
						null,
						0,
						destinationFileInfo.FileSystem,
						destinationFileInfo,
						null,
						null,
						0,
						-1);

			return FileSystem.CopyToSync(item, null);
		}

		/// <summary>
		/// Copies this file to the specified local file.
		/// </summary>
		public virtual long CopyTo(string localDestinationFile, bool overwriteIfExists)
		{
			if (localDestinationFile == null)
				throw new ArgumentNullException("localDestinationFile");

			FileInfoBase fi = new DiskFileInfo(localDestinationFile);
			return CopyTo(fi, overwriteIfExists);
		}

		/// <summary>
		/// Applies the properties of this file system item from the specified source. The source and this items types must be the same(i.e. files or directories).
		/// </summary>
		/// <param name="sourceFile">The file to copy properties from.</param>
		public virtual void ApplyPropertiesFrom(FileInfoBase sourceFile)
		{
			if (sourceFile == null)
				throw new ArgumentNullException("sourceFile");

			ApplyPropertiesFromSync(sourceFile, null);
		}


		// FILE METHODS

		/// <summary>
		/// Copies the content of this file to the specified stream.
		/// </summary>
		/// <param name="outputStream">The stream where this file content to be copied into.</param>
		public virtual long Read(Stream outputStream)
		{
			if (outputStream == null)
				throw new ArgumentNullException("outputStream");
			if (!IsFile)
				throw new InvalidOperationException("The item must be a file.");
			return FileSystem.CopyToSync(this, null, outputStream, 0, -1, null);
		}

		/// <summary>
		/// Reads the content of this file and returns it.
		/// </summary>
		public virtual byte[] Read()
		{
			if (!IsFile)
				throw new InvalidOperationException("The item must be a file.");
			using (MemoryStream mem = new MemoryStream())
			{
				FileSystem.CopyToSync(this, null, mem, 0, -1, null);
				return mem.ToArray();
			}
		}

		/// <summary>
		/// Writes the specified data array into this file.
		/// </summary>
		/// <param name="data">The data to be written into this file.</param>
		/// <returns>The number of bytes written into the file.</returns>
		public virtual long Write(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (!IsFile)
				throw new InvalidOperationException("The item must be a file.");
			using (MemoryStream mem = new MemoryStream(data))
			{
				return FileSystem.PasteFromSync(mem, 0, FileSystem, this, null, 0, -1, null);
			}
		}

		/// <summary>
		/// Writes the specified data string into this file.
		/// </summary>
		/// <param name="data">The data string to be written into this file.</param>
		/// <param name="encoding">The encoding used to convert the data string into array of bytes.</param>
		/// <returns>The number of bytes written into the file.</returns>
		public virtual long Write(string data, Encoding encoding)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (encoding == null)
				throw new ArgumentNullException("encoding");
			if (!IsFile)
				throw new InvalidOperationException("The item must be a file.");
			byte[] arr = encoding.GetBytes(data);
			using (MemoryStream mem = new MemoryStream(arr))
			{
				return FileSystem.PasteFromSync(mem, 0, FileSystem, this, null, 0, -1, null);
			}
		}

		/// <summary>
		/// Writes the data read from the specified stream into this file.
		/// </summary>
		/// <param name="inputStream">The input stream to read data to be written into this file from.</param>
		/// <returns>The number of bytes written into the file.</returns>
		public virtual long Write(Stream inputStream)
		{
			if (inputStream == null)
				throw new ArgumentNullException("inputStream");
			if (!IsFile)
				throw new InvalidOperationException("The item must be a file.");
			return FileSystem.PasteFromSync(inputStream, 0, FileSystem, this, null, 0, -1, null);
		}

		/// <summary>
		/// Calculates and returns the checksum of this file.
		/// </summary>
		/// <param name="type">The checksum type.</param>
		/// <returns>Returns the checksum string.</returns>
		public virtual string GetChecksum(FileChecksumType type)
		{
			if (!IsFile)
			{
				throw new InvalidOperationException("The item must be a file.");
			}
			return (string)FileSystem.GetFileChecksumSync(type, FullName, 0, -1, null);
		}

		// DIRECTORY METHODS

		/// <summary>
		/// Copies the content of this directory to the specified destination directory path in the specified destination file system.
		/// </summary>
		/// <param name="destinationFileSystem">The destination file system.</param>
		/// <param name="destinationDirectoryPath">The destination path in the specified file system. If empty or null is specified, then the content of this directory is copied to the current directory in the file system.</param>
		/// <param name="options">The copy options. Flags can be combined to specify multiple options.</param>
		public virtual FileSystemTransferStatistics CopyTo(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
		{
			if (!IsDirectory)
			{
				throw new InvalidOperationException("The item must be a directory.");
			}
			return FileSystem.TransferFiles(FileSystem, FullName, false, null, destinationFileSystem, destinationDirectoryPath, options);
		}

		/// <summary>
		/// Copies the content of this directory to the specified destination directory path on the disk.
		/// </summary>
		/// <param name="destinationDirectoryPath">The local destination directory.</param>
		/// <param name="options">The copy options. Flags can be combined to specify multiple options.</param>
		public virtual FileSystemTransferStatistics CopyTo(string destinationDirectoryPath, TransferOptions options)
		{
			if (!IsDirectory)
			{
				throw new InvalidOperationException("The item must be a directory.");
			}
#if !CFBUILD
			return FileSystem.TransferFiles(FileSystem, FullName, false, null, new DiskFileSystem(), destinationDirectoryPath, options);
#else
			return FileSystem.TransferFiles(FileSystem, FullName, false, null, new CompactDiskFileSystem(), destinationDirectoryPath, options);
#endif
		}
	}
}
