using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
#if !CFBUILD
namespace ComponentPro.IO
#else
namespace Sellaro.compact.framework.IO
#endif
{
	/// <summary>
	/// Represents an in-memory file system. The class is thread-safe.
	/// </summary>
	public class MemoryFileSystem: FileSystem
	{
		/// <summary>
		/// The default library wide instance of MemoryFileSystem class.
		/// </summary>
		public static MemoryFileSystem Default = new MemoryFileSystem();

		private const int DefaultBufferSize = 16384; // 16 KB
		Dictionary<string, MemoryFileInfo> _fileLookupTable;
		string _currentDirectory = "/";

		private Dictionary<string, MemoryFileInfo> FileLookupTable
		{
			get
			{
				if (_fileLookupTable == null)
				{
					_fileLookupTable = new Dictionary<string, MemoryFileInfo>();
				}
				return _fileLookupTable;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_GetSupportedChecksumTypes or self::file_System_GetSupportedChecksumTypes]/*'/>
		public override FileChecksumType[] GetSupportedChecksumTypes()
		{
			return new FileChecksumType[]{default(FileChecksumType), FileChecksumType.MD5, FileChecksumType.SHA1};
		}

		private void ValidateDestinationPath(string path)
		{
			if (path.Length == 1 && path[0] == DirectorySeparators[0])
			{
				return;
			}

			path = GetDirectoryName(path);

			if (!DirectoryExists(path))
			{
				throw new FileSystemItemNotFoundException(
						this,
						path,
						false);
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_DeleteFile or self::file_System_DeleteFile]/*'/>
		protected internal override void DeleteFileSync(
				string path,
				ProgressFileItem item,
				AsyncOperation asyncOp)
		{
			path = FullPath(path);

			MemoryFileInfo file;
			lock (FileLookupTable)
			{
				if (!FileLookupTable.TryGetValue(path, out file)
				        || !file.IsFile)
				{
					throw new FileSystemException(string.Format("File '{0}' not found.", path));
				}
				FileLookupTable.Remove(path);
			}
			file.Close();
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_FileExists or self::file_System_FileExists]/*'/>
		protected internal override bool FileExistsSync(
				string filePath,
				AsyncOperation asyncOp)
		{
			filePath = FullPath(filePath);

			MemoryFileInfo file;
			lock (FileLookupTable)
			{
				return FileLookupTable.TryGetValue(filePath, out file) && file.IsFile;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_Rename or self::file_System_Rename]/*'/>
		protected internal override void RenameSync(
				string path,
				string newPath,
				ProgressFileItem item,
				AsyncOperation asyncOp)
		{
			path = FullPath(path);
			newPath = FullPath(newPath);

			MemoryFileInfo file;
			lock (FileLookupTable)
			{
				if (!FileLookupTable.TryGetValue(path, out file))
				{
					throw new FileSystemException(string.Format("File '{0}' not found.", path));
				}
				file.UpdateFullName(newPath);
				FileLookupTable.Remove(path);
				FileLookupTable[newPath] = file;
				
				if (file.IsDirectory)
				{
					string topFolderPrefix = path + "/";
					Dictionary<string, MemoryFileInfo> newLookupTable = new Dictionary<string, MemoryFileInfo>();
					foreach (var info in FileLookupTable)
					{
						string fileFullName = info.Key;
						if (string.CompareOrdinal(fileFullName, path)==0)
						{
							fileFullName = newPath;
							info.Value.UpdateFullName(fileFullName);
						}
						else if (fileFullName.StartsWith(topFolderPrefix, StringComparison.Ordinal))
						{
							fileFullName = newPath + "/" + fileFullName.Substring(topFolderPrefix.Length);
							info.Value.UpdateFullName(fileFullName);
						}
						newLookupTable[fileFullName] = info.Value;
					}
					FileLookupTable.Clear();
					foreach (var info in newLookupTable)
						FileLookupTable[info.Key] = info.Value;
				}
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_SetLastWriteTimeSync or self::file_System_SetLastWriteTimeSync]/*'/>
		protected internal override void SetLastWriteTimeSync(
				string path,
				DateTime lastWriteTime,
				AsyncOperation asyncOp)
		{
			path = FullPath(path);

			MemoryFileInfo file;
			lock (FileLookupTable)
			{
				if (!FileLookupTable.TryGetValue(path, out file))
				{
					throw new FileSystemException(string.Format("File '{0}' not found.", path));
				}
				file._modifiedTime = lastWriteTime;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_GetLastWriteTimeSync or self::file_System_GetLastWriteTimeSync]/*'/>
		protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
		{
			path = FullPath(path);

			MemoryFileInfo file;
			lock (FileLookupTable)
			{
				if (!FileLookupTable.TryGetValue(path, out file))
				{
					throw new FileSystemException(string.Format("File '{0}' not found.", path));
				}
				return file.LastWriteTime;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_GetFileLengthSync or self::file_System_GetFileLengthSync]/*'/>
		protected internal override long GetFileLengthSync(string filePath, AsyncOperation asyncOp)
		{
			filePath = FullPath(filePath);

			MemoryFileInfo file;
			lock (FileLookupTable)
			{
				if (!FileLookupTable.TryGetValue(filePath, out file))
				{
					throw new FileSystemException(string.Format("File '{0}' not found.", filePath));
				}
				return file.Length;
			}
		}

		private string FullPath(string path)
		{
			if (!IsPathRooted(path))
			{
				path = CombinePath(_currentDirectory, path);
			}

			return FileSystemPath.NormalizePath(path, DirectorySeparators, true, OptionValue.Auto, OptionValue.No);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_CreateFileInfo_string_String_Boolean or self::file_System_CreateFileInfo_string_String_Boolean]/*'/>
		/// <internal/>
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
		{
			path = FullPath(path);
			MemoryFileInfo mfi = new MemoryFileInfo(
					this,
					path,
					isFile?FileAttributes.Normal:FileAttributes.Directory,
					-1,
					DateTime.MinValue,
					DateTime.MinValue,
					DateTime.MinValue);
			mfi._originalPath = originalPath;
			return mfi;
		}

		internal void RegisterItem(MemoryFileInfo fi)
		{
			string fullPath = FullPath(fi.FullName);
			if (fullPath != fi.FullName)
			{
				fi.UpdateFullName(fullPath);
			}
			lock (FileLookupTable)
			{
				FileLookupTable[fi.FullName] = fi;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_CreateFileInfoSync or self::file_System_CreateFileInfoSync]/*'/>
		protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
		{
			path = FullPath(path);

			MemoryFileInfo currentFileInfo;
			lock (FileLookupTable)
			{
				if (FileLookupTable.TryGetValue(path, out currentFileInfo))
				{
					return currentFileInfo;
				}
			}
			return CreateFileInfo(path, true);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::ListDirectoryAsync or self::FileSystem_CreateItemCollection or self::file_System_CreateItemCollection]/*'/>
		protected internal override FileInfoCollection CreateItemCollection()
		{
			return new FileInfoCollection<MemoryFileInfo>();
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_DeleteDirectory or self::file_System_DeleteDirectory]/*'/>
		protected internal override void DeleteDirectorySync(
				string path,
				ProgressFileItem item,
				AsyncOperation asyncOp)
		{
			path = FullPath(path);

			MemoryFileInfo currentFileInfo;
			lock (FileLookupTable)
			{
				if (FileLookupTable.TryGetValue(path, out currentFileInfo))
				{
					if(currentFileInfo.IsDirectory)
					{
						FileLookupTable.Remove(path);
					}
					else
					{
						throw new FileSystemException(string.Format("Directory '{0}' not found.", path));
					}
				}
				else
				{
					throw new FileSystemException(string.Format("Directory '{0}' not found.", path));
				}
			}
		}


		/// <summary>
		/// Paste the specified data stream to a specific destination stream.
		/// </summary>
		/// <param name="item">The progress file item.</param>
		/// <param name="source">The source stream.</param>
		/// <param name="destinationStream">Destination stream.</param>
		/// <param name="asyncOp">The async operation used for progress reporting and cancelation.</param>
		/// <returns>The number of bytes copied</returns>
		internal static long PasteDataFromStreamToFile(ProgressFileItem item, Stream source, Stream destinationStream, AsyncOperation asyncOp)
		{
			if (item.DestinationOffset > 0)
			{
				destinationStream.Seek(item.DestinationOffset, SeekOrigin.Begin);
			}

			byte[] fileBuffer = new byte[DefaultBufferSize];
			int bytesRead;
			long bytesCopied = 0;
			while (!item.CheckForCancellation())
			{
				// A Length of 0 or less means unknown size and reads until the source is exhausted.
				long lengthToRead = item.Length > 0
					? Math.Min(item.Length - bytesCopied, DefaultBufferSize)
					: DefaultBufferSize;
				bytesRead = source.Read(fileBuffer, 0, (int)lengthToRead);
				if (bytesRead == 0)
					break;

				destinationStream.Write(fileBuffer, 0, bytesRead);
				bytesCopied += bytesRead;
				FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(
						asyncOp,
						TransferState.Copying,
						bytesCopied,
						bytesRead,
						item
					);
				FileSystemProgressEventArgs.RaiseEvent(e);
				// A short read only means more data may follow.
				if (item.Length > 0 && bytesCopied >= item.Length)
					break;
			}
			return bytesCopied;
		}

		/// <summary>
		/// Reads data from the specified by this file item source position and writes it into the specified stream.
		/// </summary>
		/// <param name="forComparison"></param>
		/// <param name="item">The file item to be read.</param>
		/// <param name="source">The source stream.</param>
		/// <param name="destinationStream">The stream to be written into.</param>
		/// <param name="asyncOp">The object to be used for cancelation and progress reporting.</param>
		internal static long CopyDataFromFileToStream(
			bool forComparison,
			ProgressFileItem item, Stream source,
			Stream destinationStream,
			AsyncOperation asyncOp)
		{
			if (item.SourceOffset > 0)
			{
				source.Seek(item.SourceOffset, SeekOrigin.Begin);
			}

			TransferState state = forComparison ? TransferState.Comparing : TransferState.Copying;

			long bytesCopied = 0;

			if (item.SourceOffset > 0)
			{
				source.Seek(item.SourceOffset, SeekOrigin.Begin);
			}

			byte[] fileBuffer = new byte[DefaultBufferSize];
			while (!item.CheckForCancellation())
			{
				long lengthToRead = item.Length > 0
						? Math.Min(item.Length - bytesCopied, DefaultBufferSize)
								: DefaultBufferSize;

				int bytesRead = source.Read(fileBuffer, 0, (int)lengthToRead);
				if (bytesRead == 0)
					break;

				destinationStream.Write(fileBuffer, 0, bytesRead);
				bytesCopied += bytesRead;
				FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(asyncOp, state, bytesCopied, bytesRead, item);
				FileSystemProgressEventArgs.RaiseEvent(e);
				if (bytesRead < lengthToRead)
					break;
			}
			return bytesCopied;
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_TransferDataFromStreamToFileSync or self::file_System_TransferDataFromStreamToFileSync]/*'/>
		protected internal override long TransferDataFromStreamToFileSync(
				ProgressFileItem currentProgressFileItem,
				Stream source,
				AsyncOperation asyncOp)
		{
			MemoryFileInfo destination = (MemoryFileInfo)currentProgressFileItem.DestinationFileInfo;
			if (destination == null)
			{
				throw new ArgumentException(string.Format("{0} is not a memory file.", "Destination file"));
			}
			ValidateDestinationPath(currentProgressFileItem.DestinationFileInfo.FullName);
			using (Stream fileStream = destination.OpenWrite(currentProgressFileItem.DestinationOffset == 0, FileShare.Write))
			{
				return PasteDataFromStreamToFile(currentProgressFileItem, source, fileStream, asyncOp);
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_TransferDataFromFileToStreamSync or self::file_System_TransferDataFromFileToStreamSync]/*'/>
		protected internal override long TransferDataFromFileToStreamSync(
				bool forComparison,
				ProgressFileItem currentProgressFileItem,
				Stream destinationStream,
				AsyncOperation asyncOp)
		{
			MemoryFileInfo source = (MemoryFileInfo)currentProgressFileItem.SourceFileInfo;
			if (source == null)
			{
				throw new ArgumentException(string.Format("{0} is not a memory file.", "Source file"));
			}
			ValidateDestinationPath(currentProgressFileItem.SourceFileInfo.FullName);
			using (Stream fileStream = source.OpenRead(FileShare.Read))
			{
				return CopyDataFromFileToStream(forComparison, currentProgressFileItem, fileStream, destinationStream, asyncOp);
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_GetStreamForWritingSync or self::file_System_GetStreamForWritingSync]/*'/>
		protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
		{
			ValidateDestinationPath(file.FullName);
			Stream destinationStream = file.OpenWrite(offset==0, FileShare.ReadWrite);
			if (offset > 0)
			{
				destinationStream.Seek(offset, SeekOrigin.Begin);
			}
			return destinationStream;
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_GetStreamForReadingSync or self::file_System_GetStreamForReadingSync]/*'/>
		protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
		{
			ValidateDestinationPath(file.FullName);
			Stream destinationStream = file.OpenRead(FileShare.ReadWrite);
			if (offset > 0)
			{
				destinationStream.Seek(offset, SeekOrigin.Begin);
			}
			return destinationStream;
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_GetItemInfoSync or self::file_System_GetItemInfoSync]/*'/>
		protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
		{
			path = FullPath(path);

			MemoryFileInfo currentFileInfo;
			lock (FileLookupTable)
			{
				FileLookupTable.TryGetValue(path, out currentFileInfo);
				if (currentFileInfo == null)
				{
					return null;
				}
				currentFileInfo = currentFileInfo.DupNoRef();
				currentFileInfo._originalPath = null;
				return currentFileInfo;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_CreateDirectory or self::file_System_CreateDirectory]/*'/>
		protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			path = FullPath(path);

			MemoryFileInfo currentFileInfo;
			lock (FileLookupTable)
			{
				if (FileLookupTable.TryGetValue(path, out currentFileInfo))
				{
					return null;
				}
				FileLookupTable[path] = new MemoryFileInfo(
						this,
						path,
						FileAttributes.Directory,
						0, 
						DateTime.Now,
						DateTime.Now,
						DateTime.Now);
				return path;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_ListDirectory or self::file_System_ListDirectory]/*'/>
		protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
		{
			string originalPath = path;
			path = path == null ? GetCurrentDirectorySync(asyncOp) : FullPath(path);
			if (basePath == null)
			{
				basePath = path;
			}

			// this also tests the existance of the directory and hence there is no need to check afterword.
			FileInfoBase di = GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
			if (di == null && (path.Length != 1 || path[0] != '/') || di != null && !di.IsDirectory)
			{
				throw new FileSystemItemNotFoundException(this, path, false);
			}

			FileInfoCollection<MemoryFileInfo> list = new FileInfoCollection<MemoryFileInfo>();
			int totalCount = 0, index=0;;
			bool includeFolders = (flags & ListDirFlags.AlwaysIncludeDirs) != 0;
            lock(FileLookupTable)
			{
                foreach (KeyValuePair<string, MemoryFileInfo> info in FileLookupTable)
                {
                    string folder = GetDirectoryName(info.Value.FullName);
                    if (string.CompareOrdinal(folder, path) == 0)
                    {
                        totalCount++;
                        MemoryFileInfo fileOrFolder = info.Value;
						bool isDirectory = fileOrFolder.IsDirectory;
                        if ((includeFolders && isDirectory) || searchCondition == null || searchCondition.Matches(fileOrFolder, basePath, MatchOptions.CheckFileType)== MatchResult.Yes)
                        {
                            fileOrFolder = fileOrFolder.DupNoRef();
                            if (originalPath != null)
                            {
                                fileOrFolder._originalPath = CombinePath(originalPath, fileOrFolder.Name);
                            }
                            list.Insert(index, fileOrFolder);
							if (!isDirectory)
							{
                            	index++;
							}
                        }
                    }
                }
                list.UnfilteredCount = totalCount;
			}
			return list;
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_DirectoryExists or self::file_System_DirectoryExists]/*'/>
		protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
		{
			path = FullPath(path);
			if (path.Length == 1 && path[0] == DirectorySeparators[0])
			{
				return true;
			}
			MemoryFileInfo currentFileInfo;
			lock (FileLookupTable)
			{
				return FileLookupTable.TryGetValue(path, out currentFileInfo) && currentFileInfo.IsDirectory;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_GetCurrentDirectory or self::file_System_GetCurrentDirectory]/*'/>
		protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
		{
			return _currentDirectory;
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_SetCurrentDirectory or self::file_System_SetCurrentDirectory]/*'/>
		protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
		{
			if (IsPathRooted(path))
			{
				_currentDirectory = path;
			}
			else
			{
				_currentDirectory = CombinePath(_currentDirectory, path);
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_CreateSymlink or self::file_System_CreateSymlink]/*'/>
		protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
		{
			throw new NotSupportedException();
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_ResolveSymlink or self::file_System_ResolveSymlink]/*'/>
		protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
		{
			throw new NotSupportedException();
		}
		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_IsPathRooted or self::file_System_IsPathRooted]/*'/>
		public override bool IsPathRooted(string path)
		{
			return FileSystemPath.IsPathRooted(path, DirectorySeparators);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_DirectorySeparators or self::file_System_DirectorySeparators]/*'/>
		public override char[] DirectorySeparators
		{
			get { return FileSystemPath.DefaultDirectorySeparators; }
		}
		
		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_InvalidPathChars or self::file_System_InvalidPathChars]/*'/>
		public override char[] InvalidPathChars
		{
			get
			{
				return FileSystemPath.invalidPathChars;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_Clone or self::file_System_Clone]/*'/>
		protected internal override FileSystem Clone()
		{
			MemoryFileSystem clone = new MemoryFileSystem();
			CopyMembersToAnotherSystem(clone);

			clone._fileLookupTable = FileLookupTable;

			return clone;
		}

		protected internal override void ValidatePath(string path, string paramName)
		{
			FileSystemPath.ValidateRemotePath(path, paramName);
		}

		protected internal override void ValidatePathCanBeEmpty(string path, string paramName)
		{
			FileSystemPath.ValidateRemotePathCanBeEmpty(path, paramName);
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_CanGetStreamForWriting or self::file_System_CanGetStreamForWriting]/*'/>
		protected internal override CanGetStreamResult CanGetStreamForWriting
		{
			get
			{
				return CanGetStreamResult.Yes;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_CanGetStreamForReading or self::file_System_CanGetStreamForReading]/*'/>
		protected internal override CanGetStreamResult CanGetStreamForReading
		{
			get
			{
				return CanGetStreamResult.Yes;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/*[self::FileSystem_ProcessException or self::file_System_ProcessException]/*'/>
		protected internal override Exception ProcessException(Exception x)
		{
			return x;
		}

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>A string representation of this object.</returns>
		public override string ToString()
		{
			return string.Format("Memory File System: {0}, Thread Id: {1}, Total Items: {2}", UniqueId, ThreadId, FileLookupTable.Count);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override FileSystemFeatures FileSystemFeatures
		{
			get
			{
				FileSystemFeatures features = FileSystemFeatures.ReconnectAfterCancel |
						FileSystemFeatures.ListDirectory |
						FileSystemFeatures.CopyFileFromAnotherFileSystem |
						FileSystemFeatures.CopyFileToAnotherFileSystem |
						FileSystemFeatures.ResumeCopyFrom |
						FileSystemFeatures.ResumeCopyTo |
						FileSystemFeatures.RequirePathNormalization |
						FileSystemFeatures.MultipleOperationOnSingleInstance |
						FileSystemFeatures.InMemory |
						FileSystemFeatures.SameSystemFileCopy;
				return features;
			}
		}

		/// <include file='FileSystem.xml' path='csdoc/csdoc[self::FileSystem_GetFileChecksumSync or self::file_System_GetFileChecksumSync]/*'/>
		protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
		{
			path = FullPath(path);
			FileInfoBase fileInfo = GetItemInfo(path);
			if (fileInfo == null)
			{
				throw new FileSystemItemNotFoundException(this, path, true);
			}
			using (Stream fileContent = fileInfo.OpenRead(FileShare.Read))
			{
				if (offset > 0)
				{
					fileContent.Seek(offset, SeekOrigin.Begin);
				}
				return DiskFileSystem.CalculateLocalChecksum(type, fileContent, length);
			}
		}
	}
}
