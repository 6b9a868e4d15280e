using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.IO;
using ComponentPro;
using ComponentPro.IO;
using System.Threading.Tasks;

namespace ComponentPro.Compression {
	/// <summary>
	/// Provides a base class for all archive format implementation.
	/// </summary>
	public abstract partial class ArchiverBase : FileSystem, IDiskCompatibleFileSystem {
		internal EventHandler<SaveProgressEventArgs> m_saveProgress;

		internal static int DefaultOemCodePage;

		internal int m_codePage;

		internal bool m_modified;

		internal bool m_canceled;

		internal bool m_opened = false;

		Stream m_backupFileStream;

		string m_backupFileName;

		internal Stream m_mainStream;

		internal string m_fileName;

		internal FileAccess m_fileAccess;

		internal FileMode m_fileMode;

		internal FileShare m_fileShareMode;

		internal bool m_fileExist = false;

		internal bool m_save = true;

		internal bool m_inMemoryArchive;

		/// <summary>
		/// Indicates whether to use flush buffers after each write operation.
		/// </summary>
		public bool FlushBuffers {
			get { return m_flushBuffers; }
			set { m_flushBuffers = value; }
		}
		bool m_flushBuffers = true;
		internal bool m_isStreamCreated;

		internal CentralDirectory m_centralDirectory;
		internal int m_updateCount = 0;
		internal string m_curDir;
		ZipPathStoringMode m_pathStoringMode = ZipPathStoringMode.RelativePath;
		internal FileShare m_shareMode = FileShare.ReadWrite;

		const int TagInTransaction = 731;
		const int TagMoveOperation = 732;

		List<FileSystemTransferStatistics> m_pendingStatistics;

		internal abstract ArchiveItem CreateArchiveItem();
		internal abstract void SaveCentralDirectoryItem(Stream originalArchive, Stream destArchive, int originalItemIndex, int item);
		internal abstract long CalcOffsetForWriteData(int centralDirectoryItemIndex);
		internal abstract void CompressData(ProgressFileItem progressFileItem, bool isDirectory, CentralDirectoryItem item, int offset, Stream source, Stream destination, ref long bytesRead, ref long bytesWritten, ref uint crc);
		internal abstract CentralDirectory ReadCentralDirectory(Stream stream, bool create);
		internal abstract CentralDirectoryItem CreateCentralDirectoryItem();
		internal abstract long CalcOffsetForNewCentralDirectoryItem(CentralDirectoryItem item);

		static ArchiverBase() {
			DefaultOemCodePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage;
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		/// <summary>
		/// Initializes a new instance of the archive class.
		/// </summary>
		public ArchiverBase() {
			InitializeValues();
		}
#if !NO_FILENAME
		/// <summary>
		/// Initializes a new instance of the ZipFile class.
		/// </summary>
		/// <param name="archiveFile">The full path of the zip file.</param>
		public ArchiverBase(string archiveFile) {
			InitializeValues();
			Open(archiveFile);
		}
#endif
		#region List
		/// <summary>
		/// Lists all the file items in the ZIP file.
		/// </summary>
		/// <returns>A collection contains all the items in the ZIP file.</returns>
		public ArchiveItemCollection ListAll() {
			return ListAll((SearchCondition)null);
		}

		/// <summary>
		/// Lists the file items in the ZIP file which match the specified search pattern.
		/// </summary>
		/// <param name="searchPattern">The search pattern string, either a single directory/file name or a match search expression.
		/// The '*' characters means to match any characters. The '?' characters means to match one character.
		/// If the searchPattern is a single directory/file name, the search is case sensitive on NonWindows platforms
		/// and case insensitive on Windows platforms.</param>
		/// <returns>A file info collection contains information of all the file items which match the search pattern in the ZIP file.</returns>
		public virtual ArchiveItemCollection ListAll(string searchPattern) {
			return ListAll(new NameSearchCondition(searchPattern, SearchConditionFileTypes.FileOrDirectory));
		}

		/// <summary>
		/// Lists the file items in the ZIP file which match the specified search condition.
		/// </summary>
		/// <param name="searchCondition">The search condition, either null or SearchCondition object. If null or empty then there is no condition for the search.</param>
		/// <returns>A file item collection contains information of all the file items which match the search condition in the ZIP file.</returns>
		public virtual ArchiveItemCollection ListAll(SearchCondition searchCondition) {
			int centralDirectoryItemIndex = 0;
			ArchiveItemCollection fileInfos = new ArchiveItemCollection();
			for (; centralDirectoryItemIndex < m_centralDirectory.ItemsArray.Count; centralDirectoryItemIndex++) {
				ArchiveItem fileInfo = m_centralDirectory.ItemsArray[centralDirectoryItemIndex].AsArchiveItem(this, null);
				if (fileInfo.Name.Length > 0) {
					if (searchCondition == null || searchCondition.Matches(fileInfo, "/", MatchOptions.Default) == MatchResult.Yes) {
						fileInfos.Add(fileInfo);
					}
				}
			}
			return fileInfos;
		}
		#endregion
		#region DeleteAll

		/// <summary>
		/// Deletes all the files which match the specified search pattern in the archive.
		/// </summary>
		/// <param name="searchPattern">The search pattern string, either a single directory/file name or a match search expression.
		/// The '*' characters means to match any characters. The '?' characters means to match one character.
		/// If the searchPattern is a single directory/file name, the search is case sensitive on NonWindows platforms
		/// and case insensitive on Windows platforms.</param>
		public void DeleteAll(string searchPattern) {
			DeleteAll(new NameSearchCondition(searchPattern));
		}

		/// <summary>
		/// Deletes all the item in the archive.
		/// </summary>
		public virtual void DeleteAll() {
			CheckOpened();
			CheckReadOnlyMode();
			DeleteAll(AsyncOperation);
		}
		internal virtual void DeleteAll(AsyncOperation asyncOp) {
			BeginUpdate();
			try {
				m_centralDirectory.ItemsArray.Clear();
				EndUpdate();
			} catch {
				CancelUpdate();
				throw;
			}
		}
		/// <summary>
		/// Deletes item which matches the specified search condition in the archive.
		/// </summary>
		/// <param name="searchCondition">The search condition.</param>
		public void DeleteAll(SearchCondition searchCondition) {
			CheckOpened();
			CheckReadOnlyMode();
			DeleteAll(searchCondition, AsyncOperation);
		}

		internal virtual void DeleteAll(SearchCondition searchCondition, AsyncOperation asyncOp) {
			BeginUpdate();
			try {
				for (int i = 0; i < m_centralDirectory.ItemsArray.Count; i++) {
					CentralDirectoryItem item = m_centralDirectory.ItemsArray[i];
					ArchiveItem fileInfo = item.AsArchiveItem(this, null);
					if (searchCondition == null || searchCondition.Matches(fileInfo, "/", MatchOptions.Default) == MatchResult.Yes)
						m_centralDirectory.ItemsArray.MarkAsDeleted(item);
				}
				EndUpdate();
			} catch {
				CancelUpdate();
				throw;
			}
		}
		#endregion

		/// <summary>
		/// Gets the current directory path of the zip file system.
		/// </summary>
		/// <returns>The current directory path.</returns>
		public override string GetCurrentDirectory() {
			return GetCurrentDirectorySync(AsyncOperation);
		}

		protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp) {
			return m_curDir;
		}

		internal static string BuildCurrentDirectoryPath(string path, string currentDirectory) {
			if (path == null || path.Length == 0)
				return currentDirectory;
			if (String.Compare(path, ".", StringComparison.Ordinal) == 0)
				path = currentDirectory;
			else if (path[0] != '/')
				path = FileSystemPath.Combine(currentDirectory, path);
			path = FileSystemPath.NormalizePath(path, FileSystemPath.DefaultDirectorySeparators, true, OptionValue.Auto, OptionValue.No);
			return path;
		}

		internal string BuildCurrentDirectoryPath(string path) {
			return BuildCurrentDirectoryPath(path, m_curDir);
		}

		internal virtual CentralDirectoryItem GetCentralDirItem(string iname) {
			iname = BuildCurrentDirectoryPath(iname);
			return m_centralDirectory.ItemsArray.Find(iname);
		}

		#region AddFiles (sync)
		/// <summary>
		/// Adds files from a specified source file system directory into this archive.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(FileSystem sourceFileSystem, string sourceDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options) {
			CheckOpened();
			CheckReadOnlyMode();

			return FileSystem.TransferFiles(sourceFileSystem, sourceDirectoryPath, includeBaseDirectory, sourceFilesToAdd, this, archiveDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Adds files from a specified local directory into this archive.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(string localDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options) {
			CheckOpened();
			CheckReadOnlyMode();
			DiskFileSystem sourceFileSystem = new DiskFileSystem();

			return FileSystem.TransferFiles(sourceFileSystem, localDirectoryPath, includeBaseDirectory, sourceFilesToAdd, this, archiveDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Adds the specified files into this archive.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options) {
			return AddFiles(null, false, sourceFilesToAdd, archiveDirectoryPath, options);
		}

		/// <summary>
		/// Adds files from a specified search file list into this archive.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(SearchFileList fileList, string archiveDirectoryPath) {
			return AddFiles(fileList, archiveDirectoryPath, new TransferOptions());
		}

		/// <summary>
		/// Adds files from a specified search file list into this archive.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(SearchFileList fileList, string archiveDirectoryPath, TransferOptions options) {
			CheckOpened();
			CheckReadOnlyMode();
			DiskFileSystem sourceFileSystem = new DiskFileSystem();

			return FileSystem.TransferFiles(sourceFileSystem, null, false, fileList, this, archiveDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Adds files from a local directory into this archive.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options) {
			bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
			return AddFiles(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options);
		}

		/// <summary>
		/// Adds files from a local directory into this archive.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition) {
			bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
			TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Skip);
			return AddFiles(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options);
		}

		/// <summary>
		/// Adds files from a local directory into this archive.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, bool recursive, FileOverwriteMode fileExistsAction) {
			TransferOptions options = new TransferOptions(true, recursive, OptionValue.Auto, null, fileExistsAction, SymlinksResolveAction.Skip);
			return AddFiles(localDirectoryPath, archiveDirectoryPath, options);
		}

		/// <summary>
		/// Adds files from a local directory into this archive.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath) {
			TransferOptions options = new TransferOptions(true, true, OptionValue.Auto, null, FileOverwriteMode.Skip, SymlinksResolveAction.Skip);
			bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
			return AddFiles(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options);
		}

		/// <summary>
		/// Adds files from a local directory into the current archive directory.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(string localDirectoryPath, bool recursive) {
			TransferOptions options = new TransferOptions();
			options.FileOverwriteMode = FileOverwriteMode.Skip;
			options.Recursive = recursive;
			bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
			return AddFiles(localDirectoryPath, includeBaseDirectory, null, m_curDir, options);
		}

		/// <summary>
		/// Adds files from a local directory into the current archive directory.
		/// </summary>
		public FileSystemTransferStatistics AddFiles(string localDirectoryPath) {
			return AddFiles(localDirectoryPath, m_curDir);
		}
		#endregion

		internal virtual void CopyUnchangedItem(int itemIndex, Stream source, long baseOffset, Stream destination) {
			CentralDirectoryItem item = m_centralDirectory.ItemsArray[itemIndex];
			int backupIndex = GetBackupIndex(item);
			CentralDirectoryItem backupItem = m_centralDirectory.ItemsArrayBackup[backupIndex];
			long position = backupItem.RelativeLocalHeaderOffset - baseOffset;
			item.RelativeLocalHeaderOffset = destination.Position;
			source.Seek(position, SeekOrigin.Begin);
			if (item.IsModified) {
				if (item.Operation == ItemOperation.Rename || item.Operation == ItemOperation.Comment) {
					source.Seek(backupItem.GetLocalHeaderLength(), SeekOrigin.Current);
					SaveCentralDirectoryItem(source, destination, itemIndex, backupIndex);
					return;
				}
			}
			long length;
			if (backupIndex < m_centralDirectory.ItemsArrayBackup.Count - 1)
				length = m_centralDirectory.ItemsArrayBackup[backupIndex + 1].RelativeLocalHeaderOffset - source.Position - baseOffset;
			else
				length = CalcOffsetForWriteData(itemIndex) - source.Position - baseOffset;
			SaveProgressEventArgs e = new SaveProgressEventArgs(m_asyncOp, SaveProgressState.PreserveFile, length);
			e.FileName = item.SystemFileName;
			ZipUtil.CopyStream(source, destination, length, m_saveProgress, this, e);
		}

		internal int GetBackupIndex(CentralDirectoryItem item) {
			int index = m_centralDirectory.ItemsArrayBackup.IndexOf(item.Name);
			if (index != -1)
				return index;
			if (item.Operation == ItemOperation.Rename) {
				for (int i = 0; i < m_centralDirectory.ItemsArrayBackup.Count; i++) {
					if (m_centralDirectory.ItemsArrayBackup[i].Name == item.OldName)
						return i;
				}
			}
			return -1;
		}

		internal bool StartItemProgress(AsyncOperation asyncOp, bool isDirectory, bool reserved, CentralDirectoryItem item, ref ProgressFileItem progressFileItem, FileSystemTransferStatistics statistics) {
			ComponentPro.Licensing.Common.LicenseManager.CheckLicense("ComponentPro.Zip.NetCore");
			if (isDirectory && progressFileItem == null) {
				FileInfoBase destinationInfo = item.AsArchiveItem(this, null);
				progressFileItem = new ProgressFileItem();
				progressFileItem.DestinationFileInfo = destinationInfo;
				statistics.FileList.Add(progressFileItem);
			} else if (progressFileItem.DestinationFileInfo == null) {
				FileInfoBase destinationInfo = item.AsArchiveItem(this, null);
				progressFileItem.DestinationFileInfo = destinationInfo;
			}
			FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(AsyncOperation, isDirectory ? TransferState.CreatingDirectory : TransferState.StartCopyingFile, progressFileItem);
			FileSystemProgressEventArgs.RaiseEvent(e);
			if (e.Skip) {
				if (isDirectory)
					statistics.UpdateByDirectorySkip();
				else
					statistics.UpdateByFileSkip(item.UncompressedSize);
				return false;
			}
			int changes = 0;
			if (e.SourcePathChanged)
				changes = 2;
			if (e.DestinationPathChanged) {
				item.SystemFileName = e.DestinationPath;
				changes |= 4;
			}
			if (changes > 0) {
				FileSystem.ApplyPathChanges(changes, progressFileItem);
				if ((changes & 2) != 0)
					CopyItemInfo(progressFileItem.SourceFileInfo, item);
			}
			return true;
		}

		internal void EndItemProgress(AsyncOperation asyncOp, bool isDirectory, ProgressFileItem progressFileItem, CentralDirectoryItem item) {
			if (isDirectory) {
				// A transfer's directory (one with a source) is counted by the transfer itself.
				if (progressFileItem.SourceFileInfo == null)
					progressFileItem.TransferStatistics.UpdateByDirectoryCreated();
			} else {
				progressFileItem.TransferStatistics.UpdateByFileCopied();
			}
			if (progressFileItem.State != TransferState.DirectoryCreated && progressFileItem.State != TransferState.FileCopied) {
				FileSystemProgressEventArgs e;
				if (isDirectory)
					e = new FileSystemProgressEventArgs(asyncOp, TransferState.DirectoryCreated, progressFileItem);
				else
					e = new FileSystemProgressEventArgs(asyncOp, TransferState.FileCopied, item.UncompressedSize, 0, progressFileItem);
				FileSystemProgressEventArgs.RaiseEvent(e);
			}
		}

		internal void HandleItemError(CentralDirectoryItem item, int itemIndex, ProgressFileItem progressFileItem, Exception error, ref TransferConfirmNextActions nextAction, long length) {
			if (error is FileSystemOperationCanceledException) {
				nextAction = TransferConfirmNextActions.Cancel;
				throw error;
			}
			ArchiveItem destinationInfo = item.AsArchiveItem(this, null);
			string message = string.Format("Cannot add file '{0}'.", progressFileItem.SourceFileInfo.FullName);
			TransferConfirmEventArgs e = new TransferConfirmEventArgs(AsyncOperation, message, progressFileItem, progressFileItem.SourceFileInfo != null ? progressFileItem.SourceFileInfo.FileSystem : null, progressFileItem.SourceFileInfo, this, destinationInfo, TransferConfirmNextActions.Cancel, TransferConfirmNextActions.Cancel | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Retry, error, TransferConfirmReason.FileTransferFailed);
			OnTransferConfirm(e);
			if (e.NextAction == TransferConfirmNextActions.Cancel)
				throw error;
			if (e.NextAction == TransferConfirmNextActions.Skip)
				progressFileItem.TransferStatistics.EndMonitoringFile(progressFileItem, length >= 0 ? length : 0);
			nextAction = e.NextAction;
		}

		internal virtual bool WriteModifiedItem(int itemIndex, Stream destination, ref TransferConfirmNextActions nextAction, FileSystemTransferStatistics statistics) {
			Stream source = null;
			long originalPosition = 0;
			bool result;
			int index = itemIndex;
			CentralDirectoryItem item = m_centralDirectory.ItemsArray[index];
			ProgressFileItem progressFileItem = item.ProgressFileItem;
			bool started = progressFileItem != null && progressFileItem.State == TransferState.StartCopyingFile;
			long length = item.UncompressedSize;
			try {
				bool isDirectory = item.IsDirectory();
				if (m_canceled || !started && !StartItemProgress(AsyncOperation, isDirectory, false, item, ref progressFileItem, statistics)) {
					FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(AsyncOperation, TransferState.ItemSkipped, progressFileItem));
					return false;
				}
				originalPosition = 0;
				if (item.Stream == null) {
					if ((item.ExternalAttributes & FileAttributes.Directory) == 0) {
						try {
							source = new FileStream(progressFileItem.SourceFileInfo.FullName, FileMode.Open, FileAccess.Read, m_shareMode);
						} catch (Exception x) {
							throw new ZipException(string.Format("Cannot open file '{0}'.", progressFileItem.SourceFileInfo.FullName), ZipExceptionStatus.CannotOpenFile, x);
						}
					}
				} else {
					source = item.Stream;
					originalPosition = source.Position;
					source.Position = item.StreamPosition;
				}
				item.RelativeLocalHeaderOffset = destination.Position;
				item.UncompressedSize = source != null ? (uint)source.Length : 0;
				destination.Seek(item.GetLocalHeaderLength(), SeekOrigin.Current);
				if (source != null)
					CompressItem(progressFileItem, source, destination, item);
				destination.Position = item.RelativeLocalHeaderOffset;
				item.WriteLocalHeader(destination, 0);
				if (m_canceled) {
					ReleaseItemStream(index, ref source, originalPosition);
					return false;
				}
				destination.Seek(0, SeekOrigin.End);
				ReleaseItemStream(index, ref source, originalPosition);
				if (!started)
					EndItemProgress(AsyncOperation, isDirectory, progressFileItem, item);
				result = true;
			} catch (Exception ex) {
				ReleaseItemStream(index, ref source, originalPosition);
				if (m_mainStream == null)
					nextAction = TransferConfirmNextActions.Cancel;
				HandleItemError(item, itemIndex, progressFileItem, ex, ref nextAction, length);
				return false;
			}
			return result;
		}

		internal virtual void BackupArchive(int itemIndex, ref string backupFileName, ref Stream backupStream) {
			backupFileName = Path.GetTempFileName();
			backupStream = new FileStream(backupFileName, FileMode.Create);
			long offset = m_centralDirectory.ItemsArrayBackup[itemIndex].RelativeLocalHeaderOffset;
			m_mainStream.Seek(offset, SeekOrigin.Begin);
			SaveProgressEventArgs e = new SaveProgressEventArgs(AsyncOperation, SaveProgressState.BackupArchive, m_mainStream.Length - offset);
			ZipUtil.CopyStream(m_mainStream, backupStream, m_mainStream.Length - offset, m_saveProgress, this, e);
		}

		internal void ReleaseItemStream(int itemIndex, ref Stream stream, long position) {
			CentralDirectoryItem item = m_centralDirectory.ItemsArray[itemIndex];
			if (item.Stream == null) {
				if (stream != null) {
					stream.Close();
					stream = null;
				}
			} else {
				if (item.NeedDestroyStream) {
					item.Stream.Close();
					item.Stream = null;
					return;
				}
				if (stream != null)
					stream.Position = position;
			}
		}

		internal static void DeleteTempFile(string fileName) {
			DiskFileSystem.Default.DeleteFile(fileName);
		}

		internal void DeleteBackup(ref Stream backupStream, string backupFileName) {
			if (backupStream != null) {
				backupStream.Close();
				backupStream = null;
			}
			if (backupFileName != null && DiskFileSystem.Default.FileExists(backupFileName))
				DeleteTempFile(backupFileName);
		}

		internal int GetFirstChangedIndex() {
			int count = m_centralDirectory.ItemsArrayBackup.Count < m_centralDirectory.ItemsArray.Count ? m_centralDirectory.ItemsArrayBackup.Count : m_centralDirectory.ItemsArray.Count;
			int firstChanged = count;
			for (int i = 0; i < count; i++) {
				if (m_centralDirectory.ItemsArrayBackup[i].SystemFileName != m_centralDirectory.ItemsArray[i].SystemFileName || m_centralDirectory.ItemsArray[i].IsModified) {
					firstChanged = i;
					break;
				}
			}
			return firstChanged;
		}

		internal virtual bool CompressItem(ProgressFileItem progressFileItem, Stream source, Stream destination, CentralDirectoryItem item) {
			bool result;
			long sourceLength = source.Length;
			source.Position = 0;
			long bytesRead = 0;
			long bytesWritten = 0;
			uint crc = uint.MaxValue;
			int offset = (int)CalcOffsetForNewCentralDirectoryItem(item);
			CompressData(progressFileItem, false, item, offset, source, destination, ref bytesRead, ref bytesWritten, ref crc);
			if (bytesRead == sourceLength) {
				result = true;
			} else {
				if (!m_canceled)
					throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
				result = false;
			}
			return result;
		}

		internal void RestoreBackup(int itemIndex, ref Stream backupFileStream, long offset, string backupFileName) {
			if (backupFileStream == null)
				throw new ArgumentNullException("backupFileStream");
			m_mainStream.Position = offset;
			m_mainStream.SetLength(m_mainStream.Position);
			backupFileStream.Position = 0;
			SaveProgressEventArgs e = new SaveProgressEventArgs(AsyncOperation, SaveProgressState.Rollback, backupFileStream.Length);
			ZipUtil.CopyStream(backupFileStream, m_mainStream, backupFileStream.Length, m_saveProgress, this, e);
			DeleteBackup(ref backupFileStream, backupFileName);
		}

		internal void Rollback(ref Stream backupFileStream, int itemIndex, long offset, string backupFileName) {
			m_centralDirectory.ItemsArray = m_centralDirectory.ItemsArrayBackup.Clone();
			if (m_mainStream != null) {
				if (backupFileStream != null) {
					RestoreBackup(itemIndex, ref backupFileStream, offset, backupFileName);
					return;
				}
				m_mainStream.SetLength(offset);
				m_centralDirectory.WriteCentralDirectory();
			}
		}

		internal virtual CentralDirectoryItem AddOrUpdateItem(ArchiveItem archiveItem) {
			CentralDirectoryItem item = m_centralDirectory.ItemsArray.Find(archiveItem.FullName);
			if (item != null && item.Operation != ItemOperation.Delete) {
				bool wasAdded = item.Operation == ItemOperation.Add && item.IsModified;
				InitializeItem(item, archiveItem.IsDirectory);
				CopyItemInfo(archiveItem, item);
				item.IsModified = true;
				if (!wasAdded)
					item.Operation = ItemOperation.Replace;
				return item;
			}
			item = CreateCentralDirectoryItem();
			m_centralDirectory.ItemsArray.Add(item);
			InitializeItem(item, archiveItem.Name == string.Empty);
			CopyItemInfo(archiveItem, item);
			item.Operation = ItemOperation.Add;
			return item;
		}

		internal virtual void CopyItemInfo(ArchiveItem info, CentralDirectoryItem item) {
			item.UpdateProperties(info);
		}

		internal virtual void CopyItemInfo(FileInfoBase info, CentralDirectoryItem item) {
			item.UpdateProperties(info);
		}

		internal void CheckOpened() {
			if (!m_opened)
				throw new ZipException("The archive is not opened.", ZipExceptionStatus.InvalidOperation);
		}

		internal void CheckNotInUpdate() {
			if (InUpdate)
				throw new ZipException("In transaction process. The EndUpdate needs to be called.", ZipExceptionStatus.InvalidOperation);
		}

		internal virtual void DeleteItem(CentralDirectoryItem item) {
			if (item.ProgressFileItem != null && !item.ProgressFileItem.Owner.Remove(item.ProgressFileItem)) {
				if (item.ProgressFileItem.SourceFileInfo.IsDirectory)
					item.ProgressFileItem.TransferStatistics.UpdateOnSkipingDirectory2(item.ProgressFileItem);
				else
					item.ProgressFileItem.TransferStatistics.UpdateOnSkipingDirectory(item.ProgressFileItem);
			}
			m_centralDirectory.ItemsArray.MarkAsDeleted(item);
		}

		internal virtual void GetStartOffset(int itemIndex, out long offset) {
			if (itemIndex < m_centralDirectory.ItemsArrayBackup.Count) {
				offset = m_centralDirectory.ItemsArrayBackup[itemIndex].RelativeLocalHeaderOffset;
				return;
			}
			if (m_centralDirectory.ItemsArrayBackup.Count > 0) {
				offset = CalcOffsetForWriteData(itemIndex);
				return;
			}
			offset = 0;
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (disposing)
				Close();
		}

		internal string GetArchiveFileNameFromLocalPath(FileInfoBase sourceInfo, FileInfoBase destinationInfo) {
			string name;
			switch (PathStoringMode) {
				case ZipPathStoringMode.NoPath:
					name = destinationInfo.Name;
					break;
				case ZipPathStoringMode.FullPath:
					name = sourceInfo.FullName.Replace('\\', '/');
					if (name.Length > 4 && name[1] == ':') {
						if (name[2] == '\\' || name[2] == '/')
							name = name.Substring(3);
					}
					break;
				case ZipPathStoringMode.RelativePath:
					name = destinationInfo.FullName;
					break;
				default:
					name = sourceInfo.FullName.Replace('\\', '/').Replace(':', '_');
					break;
			}
			return name;
		}

		internal string GetArchiveFileNameFromLocalPath(string localPath) {
			string name;
			switch (PathStoringMode) {
				case ZipPathStoringMode.NoPath:
					name = DiskFileSystem.Default.GetFileName(localPath);
					break;
				case ZipPathStoringMode.FullPath:
					name = DiskFileSystem.Default.GetFullPath(localPath).Replace('\\', '/');
					if (name.Length > 4 && name[1] == ':') {
						if (name[2] == '\\' || name[2] == '/')
							name = name.Substring(2);
					}
					break;
				case ZipPathStoringMode.RelativePath:
					name = CombinePath(m_curDir, DiskFileSystem.Default.GetFileName(localPath));
					break;
				default:
					name = DiskFileSystem.Default.GetFullPath(localPath).Replace('\\', '/').Replace(':', '_');
					break;
			}
			return name;
		}

		internal ArchiveItem GetItem(int index) {
			if (index < 0 || index >= m_centralDirectory.ItemsArray.Count)
				return null;
			return m_centralDirectory.ItemsArray[index].AsArchiveItem(this, null);
		}

		internal virtual void UpdateItemTimes(FileInfoBase info, CentralDirectoryItem item) {
			TimeSpan timeDiff = FileSystem.CalculateTimeDiff(info.FileSystem, this);
			item.LastFileModificationTime = info.LastWriteTime + timeDiff;
			item.ExternalAttributes = info.Attributes;
		}

		internal virtual void UpdateItemInfo(FileInfoBase info, string path) {
			CentralDirectoryItem item = GetCentralDirItem(path);
			if (item == null)
				throw new FileSystemItemNotFoundException(this, path, info.IsFile);
			BeginUpdate();
			try {
				bool modified = item.IsModified;
				UpdateItemTimes(info, item);
				if (!modified) {
					item.IsModified = true;
					item.Operation = ItemOperation.LastWriteTime;
				}
				EndUpdate();
			} catch {
				CancelUpdate();
				throw;
			}
		}

#region AddFile
		/// <summary>
		/// Adds file data in the buffer into the archive.
		/// </summary>
		/// <param name="buffer">A byte buffer contains the file data to be added into the archive.</param>
		/// <param name="count">The number of bytes to be written. If the count is -1, the entire buffer gets written.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <returns>The number of bytes written.</returns>
		public long AddFile(byte[] buffer, int count, string archiveItemName) {
			CheckOpened();
			CheckReadOnlyMode();
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (count > buffer.Length)
				throw new ArgumentOutOfRangeException("count", "Argument is out of range of valid values.");
			if (count == -1)
				count = buffer.Length;
			ValidatePath(archiveItemName, "archiveItemName");
			return AddFile(buffer, count, archiveItemName, null);
		}

		internal virtual long AddFile(byte[] buffer, int count, string archiveItemName, AsyncOperation asyncOp) {
			using (MemoryStream stream = new MemoryStream()) {
				stream.Write(buffer, 0, count);
				return AddFile(stream, archiveItemName);
			}
		}

		/// <summary>
		/// Adds file data in the text into the archive.
		/// </summary>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <param name="s">The string contains the file data to be added into the archive.</param>
		/// <returns>The number of bytes written.</returns>
		public virtual long AddFileFromString(string archiveItemName, string s) {
			using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(s))) {
				return AddFile(ms, archiveItemName);
			}
		}

#if !NO_FILENAME
		/// <summary>
		/// Adds a file on the local file system into the archive.
		/// </summary>
		/// <param name="localFileName">The physical path of the source file which will be added into the archive.</param>
		/// <returns>The number of bytes written.</returns>
		public long AddFile(string localFileName) {
			FileSystemPath.ValidateLocalPath(localFileName, "localFileName");
			return AddFile(localFileName, GetArchiveFileNameFromLocalPath(localFileName));
		}


		/// <summary>
		/// Adds a file on the local file system into the archive.
		/// </summary>
		/// <param name="localFileName">The physical path of the source file which will be added into the archive.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <returns>The number of bytes written.</returns>
		public long AddFile(string localFileName, string archiveItemName) {
			CheckOpened();
			CheckReadOnlyMode();
			FileSystem sourceFileSystem = new DiskFileSystem();
			sourceFileSystem.ValidatePath(localFileName, "localFileName");
			ValidatePath(archiveItemName, "archiveItemName");
			return sourceFileSystem.CopyToSync(null, localFileName, 0, this, null, archiveItemName, 0, -1, null);
		}

		/// <summary>
		/// Adds a file from specified file system into the archive.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system where the source file will be added into the archive.</param>
		/// <param name="sourceFileName">The full path name of the source file in the source file system.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <returns>The number of bytes written.</returns>
		public long AddFile(FileSystem sourceFileSystem, string sourceFileName, string archiveItemName) {
			CheckOpened();
			CheckReadOnlyMode();
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");
			sourceFileSystem.ValidatePath(sourceFileName, "sourceFileName");
			ValidatePath(archiveItemName, "archiveItemName");
			return sourceFileSystem.CopyToSync(null, sourceFileName, 0, this, null, archiveItemName, 0, -1, null);
		}

		/// <summary>
		/// Adds a file from specified file system into the archive.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system where the source file will be added into the archive.</param>
		/// <param name="sourceFileName">The full path name of the source file in the source file system.</param>
		/// <returns>The number of bytes written.</returns>
		public long AddFile(FileSystem sourceFileSystem, string sourceFileName) {
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");
			sourceFileSystem.ValidatePath(sourceFileName, "sourceFileName");
			return AddFile(sourceFileSystem, sourceFileName, GetArchiveFileNameFromLocalPath(sourceFileName));
		}
#endif

		/// <summary>
		/// Adds a file into the zip file.
		/// </summary>
		/// <param name="sourceFile">The file to be added.</param>
		/// <param name="archiveItemName">The file name in the archive. The path of the archive item name must be relative path.</param>
		/// <returns>The number of bytes written.</returns>
		public long AddFile(FileInfoBase sourceFile, string archiveItemName) {
			CheckOpened();
			CheckReadOnlyMode();
			if (sourceFile == null)
				throw new ArgumentNullException("sourceFile");
			ValidatePath(archiveItemName, "archiveItemName");
			return sourceFile.FileSystem.CopyToSync(sourceFile, null, 0, this, null, archiveItemName, 0, -1, null);
		}

		/// <summary>
		/// Adds a file into the zip file.
		/// </summary>
		/// <param name="sourceFile">The file to be added.</param>
		/// <returns>The number of bytes written.</returns>
		public long AddFile(FileInfoBase sourceFile) {
			if (sourceFile == null)
				throw new ArgumentNullException("sourceFile");
			return AddFile(sourceFile, GetArchiveFileNameFromLocalPath(sourceFile.FullName));
		}

		/// <summary>
		/// Adds file data in the stream and into the archive.
		/// </summary>
		/// <param name="stream">The source stream contains the file data to be added into the archive.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <returns>The number of bytes written.</returns>
		public long AddFile(Stream stream, string archiveItemName) {
			return AddFile(stream, archiveItemName, 0, -1);
		}

		internal long AddFile(Stream stream, string archiveItemName, long offset) {
			return AddFile(stream, archiveItemName, offset, -1);
		}
#endregion
		void InitializeValues() {
			m_codePage = DefaultOemCodePage;
			m_fileName = string.Empty;
			m_save = true;
			m_curDir = "/";
		}

		internal virtual void CheckReadOnlyMode() {
		}

		internal virtual void InitializeItem(CentralDirectoryItem item, bool isDirectory) {
			item.Clear();
			item.IsModified = true;
		}

#if !NO_STREAM
		/// <summary>
		/// Open an archive from a stream containing archive data.
		/// </summary>
		/// <param name="stream">The stream from which open the archive.</param>
		/// <param name="create">Whether create new archive or open existing one</param>
		public virtual void Open(Stream stream, bool create) {
			if(stream == null)
				throw new ArgumentNullException("stream");
			Close();
			m_isStreamCreated = true;
			if (create)
				stream.SetLength(0);
			m_centralDirectory = ReadCentralDirectory(stream, create);
			m_mainStream = stream;
			if (create)
				m_centralDirectory.WriteCentralDirectory();
			else
				m_centralDirectory.EnsureCentralDirectoryRead();
			m_opened = true;
			m_curDir = "/";
		}
#endif

#if !NO_FILENAME
		/// <summary>
		/// Open an archive file with specified open flags.
		/// </summary>
		/// <param name="archiveFileName">The full path of the archive file.</param>
		/// <param name="fileMode">A System.IO.FileMode value that specifies whether a file is created if one does not exist, and determines whether
		/// the contents of existing files are retained or overwritten.</param>
		/// <param name="fileAccess">A System.IO.FileAccess value that specifies whether the archive can be read, written, or both.</param>
		public virtual void Open(string archiveFileName, FileMode fileMode, FileAccess fileAccess) {
			Open(archiveFileName, fileMode, fileAccess, FileShare.ReadWrite);
		}

		/// <summary>
		/// Open an archive file: Create a new archive file, or open an existing one in auto mode.
		/// </summary>
		/// <param name="archiveFileName">The full path of the archive file.</param>
		public virtual void Open(string archiveFileName) {
			m_fileName = archiveFileName;
			DetermineFileAttributes();
			OpenFile(m_fileMode, m_fileAccess, m_fileShareMode);
		}

		/// <summary>
		/// Open an archive file using a specific file mode.
		/// </summary>
		/// <param name="archiveFileName">The full path of the archive file.</param>
		/// <param name="fileMode">A System.IO.FileMode value that specifies whether a file is created if one does not exist, and determines whether
		/// the contents of existing files are retained or overwritten.</param>
		public virtual void Open(string archiveFileName, FileMode fileMode) {
			Open(archiveFileName, fileMode, FileAccess.ReadWrite, FileShare.ReadWrite);
		}

		/// <summary>
		///Opens an archive file with specified System.IO.FileMode, System.IO.FileAccess, and System.IO.FileShare values.
		/// </summary>
		/// <param name="fileName">A relative or absolute path for the file that the current ZipFile will open.</param>
		/// <param name="fileMode">A System.IO.FileMode value that specifies whether a file is created if one does not exist, and determines whether
		/// the contents of existing files are retained or overwritten.</param>
		/// <param name="fileAccess">A System.IO.FileAccess value that specifies whether the archive can be read, written, or both.</param>
		/// <param name="fileShare">A System.IO.FileShare value specifying the type of access other threads have to the archive.</param>
		public virtual void Open(string fileName, FileMode fileMode, FileAccess fileAccess, FileShare fileShare) {
			if (!m_inMemoryArchive && String.IsNullOrEmpty(fileName))
				throw new ArgumentNullException("fileName");
			m_fileName = fileName;
			OpenFile(fileMode, fileAccess, fileShare);
		}
#endif

#if !NO_FILENAME
		/// <summary>
		/// Creates a new archive file.
		/// </summary>
		/// <param name="archiveFileName">A relative or absolute path for the file that the current ZipFile will create.</param>
		public virtual void Create(string archiveFileName) {
			m_fileName = archiveFileName;
			OpenFile(FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
		}

		internal virtual void OpenFile(FileMode fileMode, FileAccess fileAccess, FileShare fileShare) {
			m_fileExist = false;
			if (fileMode != FileMode.Create && fileMode != FileMode.CreateNew && fileMode != FileMode.OpenOrCreate) {
				if (!DiskFileSystem.Default.FileExists(m_fileName))
					throw new ZipException(String.Format("File '{0}' not found.", m_fileName), ZipExceptionStatus.FileNotFound);
				m_fileExist = true;
			}
			if (fileMode != FileMode.Create && m_inMemoryArchive)
				throw new ZipException(String.Format("In memory archive can be created only: '{0}'.", m_fileName), ZipExceptionStatus.InvalidOperation);
			if (fileMode == FileMode.CreateNew && DiskFileSystem.Default.FileExists(m_fileName))
				throw new ZipException(String.Format("File '{0}' already exists.", m_fileName), ZipExceptionStatus.FileAlreadyExists);
			string fileName = m_fileName;
			Close();
			m_fileName = fileName;
			m_isStreamCreated = false;
			m_fileMode = fileMode;
			m_fileAccess = fileAccess;
			m_fileShareMode = fileShare;
			try {
				CreateFileStream();
			} catch {
				Close();
				throw;
			}
		}

		void DetermineFileAttributes() {
			if (!m_inMemoryArchive && String.IsNullOrEmpty(m_fileName))
				throw new ArgumentNullException("FileName");
			if (m_inMemoryArchive || !DiskFileSystem.Default.FileExists(FileName)) {
				m_fileAccess = FileAccess.ReadWrite;
				m_fileShareMode = FileShare.ReadWrite;
				m_fileMode = FileMode.Create;
				return;
			}

			if ((new DiskFileInfo(FileName).Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
				m_fileAccess = FileAccess.Read;
				m_fileShareMode = FileShare.ReadWrite;
				m_fileMode = FileMode.Open;
			} else {
				m_fileAccess = FileAccess.ReadWrite;
				m_fileShareMode = FileShare.ReadWrite;
				m_fileMode = FileMode.Open;
			}
		}
#endif

		internal virtual void CreateFileStream() {
			if (m_fileMode == FileMode.Create || m_fileMode == FileMode.OpenOrCreate && !DiskFileSystem.Default.FileExists(m_fileName) || m_inMemoryArchive) {
				if (m_inMemoryArchive) {
					m_mainStream = new MemoryStream();
					m_centralDirectory = ReadCentralDirectory(m_mainStream, true);
				} else {
					if (m_mainStream == null)
						m_mainStream = new FileStream(m_fileName, m_fileMode, m_fileAccess, m_fileShareMode);
					m_centralDirectory = ReadCentralDirectory(m_mainStream, true);
				}
			} else {
				if (m_mainStream == null)
					m_mainStream = new FileStream(m_fileName, m_fileMode, m_fileAccess, m_fileShareMode);
				m_centralDirectory = ReadCentralDirectory(m_mainStream, false);
				m_centralDirectory.EnsureCentralDirectoryRead();
			}
			m_opened = true;
			m_curDir = "/";
		}
		#region Close
		/// <summary>
		/// Closes the current system resource and cancels any pending data tansfering.
		/// </summary>
		public virtual void Close() {
			if (!m_opened) {
				if (m_mainStream != null)
					m_mainStream.Close();
				m_mainStream = null;
				m_centralDirectory = null;
			} else {
				CommitUpdate();
				if (m_mainStream != null && m_mainStream.CanWrite && m_mainStream.Length == 0)
					m_centralDirectory.WriteCentralDirectory();
				m_opened = false;
				m_fileName = null;
			}
			if (!m_isStreamCreated && m_mainStream != null)
				m_mainStream.Close();
			m_mainStream = null;
			m_centralDirectory = null;
		}
		#endregion

		/// <summary>
		/// Gets the size of the archive.
		/// </summary>
		public long Size {
			get {
				CheckOpened();
				return m_mainStream.Length;
			}
		}

		/// <summary>
		/// Gets a value indicating whether an update is in progress.
		/// </summary>
		public bool InUpdate {
			get { return m_updateCount != 0; }
		}

		/// <summary>
		/// Gets a value indicating whether the archive is opened.
		/// </summary>
		public virtual bool Opened {
			get { return m_opened; }
		}

		/// <summary>
		/// Gets the OEM code page.
		/// </summary>
		public int OemCodePage {
			get { return m_codePage; }
		}

		/// <summary>
		/// Gets the file name of the archive.
		/// </summary>
		public string FileName {
			get { return m_fileName; }
		}

		/// <summary>
		/// Gets or sets how paths of added files are stored in the archive.
		/// </summary>
		public ZipPathStoringMode PathStoringMode {
			get { return m_pathStoringMode; }
			set { m_pathStoringMode = value; }
		}

		/// <summary>
		/// Gets or sets the share mode used when opening source files.
		/// </summary>
		public FileShare ShareMode {
			get { return m_shareMode; }
			set { m_shareMode = value; }
		}

		/// <summary>
		/// Gets the number of files in the archive.
		/// </summary>
		/// <returns>The number of files.</returns>
		public virtual long GetFileCount() {
			int count = 0;
			for (int i = 0; i < m_centralDirectory.ItemsArray.Count; i++) {
				if (!m_centralDirectory.ItemsArray[i].IsDirectory())
					count++;
			}
			return count;
		}

		public override bool Cancel(object state) {
			CancelUpdate();
			m_canceled = true;
			return base.Cancel(state);
		}

		#region AddFileAync
		/// <summary>
		/// Adds a file from a file system into the archive asynchronously.
		/// </summary>
		/// <param name="localFileName">The full path name of the source file in the local file system.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(string localFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			FileSystemPath.ValidateLocalPath(localFileName, "localFileName");
			return AddFileAsync(localFileName, GetArchiveFileNameFromLocalPath(localFileName), callback, userState);
		}
		/// <summary>
		/// Adds a file from a file system into the archive asynchronously.
		/// </summary>
		/// <param name="localFileName">The full path name of the source file in the local file system.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(string localFileName, object userState = null) {
			return AddFileAsync(localFileName, OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Adds a file to the archive asynchronously.
		/// </summary>
		/// <param name="localFileName">The full path name of the source file in the local file system.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(string localFileName, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			FileSystem sourceFileSystem = new DiskFileSystem();
			sourceFileSystem.ValidatePath(localFileName, "localFileName");
			ValidatePath(archiveItemName, "archiveItemName");
			return sourceFileSystem.CopyToAsync(localFileName, -1, this, archiveItemName, 0, 0, callback, userState);
		}

		/// <summary>
		/// Adds file to the archive.
		/// </summary>
		/// <param name="sourceFileName">The full path name of the source file in the source file system.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(string sourceFileName, string archiveItemName, object userState = null) {
			return AddFileAsync(sourceFileName, archiveItemName, OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Adds a file from a specified file system into the archive asynchronously.
		/// </summary>
		/// <param name="sourceFileSystem">The destination file system where the source file will be added into the archive.</param>
		/// <param name="sourceFileName">The full path name of the source file in the given source file system.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(FileSystem sourceFileSystem, string sourceFileName, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");
			sourceFileSystem.ValidatePath(sourceFileName, "sourceFileName");
			ValidatePath(archiveItemName, "archiveItemName");
			return sourceFileSystem.CopyToAsync(sourceFileName, -1, this, archiveItemName, 0, 0, callback, userState);
		}

		/// <summary>
		/// Adds a file from a specified file system into the archive asynchronously.
		/// </summary>
		/// <param name="sourceFileSystem">The destination file system where the source file will be added into the archive.</param>
		/// <param name="sourceFileName">The full path name of the source file in the given source file system.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(FileSystem sourceFileSystem, string sourceFileName, string archiveItemName, object userState = null) {
			return AddFileAsync(sourceFileSystem, sourceFileName, archiveItemName, OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Adds a file from a specified file system into the archive asynchronously.
		/// </summary>
		/// <param name="sourceFileSystem">The destination file system where the source file will be added into the archive.</param>
		/// <param name="sourceFileName">The full path name of the source file in the given source file system.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(FileSystem sourceFileSystem, string sourceFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");
			sourceFileSystem.ValidatePath(sourceFileName, "sourceFileName");
			return AddFileAsync(sourceFileSystem, sourceFileName, GetArchiveFileNameFromLocalPath(sourceFileName), callback, userState);
		}

		/// <summary>
		/// Adds a file from a specified file system into the archive asynchronously.
		/// </summary>
		/// <param name="sourceFileSystem">The destination file system where the source file will be added into the archive.</param>
		/// <param name="sourceFileName">The full path name of the source file in the given source file system.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(FileSystem sourceFileSystem, string sourceFileName, object userState = null) {
			return AddFileAsync(sourceFileSystem, sourceFileName, OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Adds file data in the buffer into the archive asynchronously.
		/// </summary>
		/// <param name="buffer">A byte buffer contains the file data to be added into the archive.</param>
		/// <param name="count">The number of bytes to be written. If the count is -1, the entire buffer gets written.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(byte[] buffer, int count, string archiveItemName, object userState = null) {
			return AddFileAsync(buffer, count, archiveItemName, OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Adds file data in the stream into the archive asynchronously.
		/// </summary>
		/// <param name="stream">The stream contains the file data to be added into the archive.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(Stream stream, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			return AddFileAsync(stream, archiveItemName, 0, -1, callback, userState);
		}

		/// <summary>
		/// Adds file data in the stream into the archive asynchronously.
		/// </summary>
		/// <param name="stream">The stream contains the file data to be added into the archive.</param>
		/// <param name="archiveItemName">The name of the file in the archive. The path of the archive item name must be relative path.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(Stream stream, string archiveItemName, object userState = null) {
			return AddFileAsync(stream, archiveItemName, OnAddFileCompleted, userState);
		}

		internal System.Threading.Tasks.Task<long> AddFileAsync(Stream stream, string archiveItemName, long offset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			return AddFileAsync(stream, archiveItemName, offset, -1, callback, userState);
		}

		internal System.Threading.Tasks.Task<long> AddFileAsync(Stream stream, string archiveItemName, long offset, object userState = null) {
			return AddFileAsync(stream, archiveItemName, offset, OnAddFileCompleted, userState);
		}

		internal System.Threading.Tasks.Task<long> AddFileAsync(Stream stream, string archiveItemName, long offset, long length, object userState = null) {
			return AddFileAsync(stream, archiveItemName, offset, length, OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Adds a file into the archive asynchronously.
		/// </summary>
		/// <param name="sourceFile">The source file.</param>
		/// <param name="archiveItemName">The name of the file in the archive.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(FileInfoBase sourceFile, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			if (sourceFile == null)
				throw new ArgumentNullException("sourceFile");
			ValidatePath(archiveItemName, "archiveItemName");
			return sourceFile.FileSystem.CopyToAsync(sourceFile, this, archiveItemName, callback, userState);
		}

		/// <summary>
		/// Adds a file into the archive asynchronously.
		/// </summary>
		/// <param name="sourceFile">The source file.</param>
		/// <param name="archiveItemName">The name of the file in the archive.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes written.</returns>
		public System.Threading.Tasks.Task<long> AddFileAsync(FileInfoBase sourceFile, string archiveItemName, object userState = null) {
			return AddFileAsync(sourceFile, archiveItemName, OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Occurs when the asynchronous put of a file in the zip file completes.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<long> AddFileCompleted;

		/// <summary>
		/// Raises the AddFileCompleted event.
		/// </summary>
		/// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs that contains event data.</param>
		protected virtual void OnAddFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e) {
			var h = AddFileCompleted;
			if (h != null) h(sender, e);
		}
		#endregion

		#region ExtractFileAync
		/// <summary>
		/// Extracts file asynchronously from the archive to a stream.
		/// </summary>
		/// <param name="sourceFilePath">The name of the source file in the archive.</param>
		/// <param name="destStream">The destination stream which extract the file to.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public virtual System.Threading.Tasks.Task<long> ExtractFileAsync(string sourceFilePath, Stream destStream, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			return CopyToAsync(sourceFilePath, -1, destStream, 0, 0, callback, userState);
		}

		/// <summary>
		/// Extracts file asynchronously from the archive to a stream.
		/// </summary>
		/// <param name="sourceFilePath">The name of the source file in the archive.</param>
		/// <param name="destStream">The destination stream which extract the file to.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public virtual System.Threading.Tasks.Task<long> ExtractFileAsync(string sourceFilePath, Stream destStream, object userState = null) {
			return ExtractFileAsync(sourceFilePath, destStream, OnExtractFileCompleted, userState);
		}

		/// <summary>
		/// Extracts file asynchronously from the archive to a file on disk.
		/// </summary>
		/// <param name="sourceFilePath">The name of the source file in the archive.</param>
		/// <param name="destinationFilePath">The name and path of the destination file in the destination file system.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public virtual System.Threading.Tasks.Task<long> ExtractFileAsync(string sourceFilePath, string destinationFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			return CopyToAsync(sourceFilePath, -1, new DiskFileSystem(), destinationFilePath, 0, 0, callback, userState);
		}

		/// <summary>
		/// Extracts file asynchronously from the archive to the specified file with default file system.
		/// </summary>
		/// <param name="sourceFilePath">The name of the source file in the archive.</param>
		/// <param name="destinationFilePath">The name and path of the destination file in the destination file system.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public virtual System.Threading.Tasks.Task<long> ExtractFileAsync(string sourceFilePath, string destinationFilePath, object userState = null) {
			return ExtractFileAsync(sourceFilePath, destinationFilePath, OnExtractFileCompleted, userState);
		}

		/// <summary>
		/// Extracts file asynchronously from the archive to a file in the specified file system.
		/// </summary>
		/// <param name="sourceFilePath">The name of the source file in the archive.</param>
		/// <param name="destinationFileSystem">The file system which the destination file is in.</param>
		/// <param name="destinationFilePath">The name and path of the destination file in the destination file system.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public System.Threading.Tasks.Task<long> ExtractFileAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			return CopyToAsync(sourceFilePath, -1, destinationFileSystem, destinationFilePath, 0, 0, callback, userState);
		}

		/// <summary>
		/// Extracts file asynchronously from the archive to a file in the specified file system.
		/// </summary>
		/// <param name="sourceFilePath">The name of the source file in the archive.</param>
		/// <param name="destinationFileSystem">The file system which the destination file is in.</param>
		/// <param name="destinationFilePath">The name and path of the destination file in the destination file system.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public System.Threading.Tasks.Task<long> ExtractFileAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, object userState = null) {
			return ExtractFileAsync(sourceFilePath, destinationFileSystem, destinationFilePath, OnExtractFileCompleted, userState);
		}

		/// <summary>
		/// Extracts file asynchronously from the archive to a file on disk.
		/// </summary>
		/// <param name="sourceFile">The source file which is in the archive.</param>
		/// <param name="destinationFileName">The destination file name which the source file will be extracted to.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public System.Threading.Tasks.Task<long> ExtractFileAsync(FileInfoBase sourceFile, string destinationFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			return CopyToAsync(sourceFile, new DiskFileSystem(), destinationFileName, callback, userState);
		}

		/// <summary>
		/// Extracts file asynchronously from the archive to a file on disk.
		/// </summary>
		/// <param name="sourceFile">The source file which is in the archive.</param>
		/// <param name="destinationFileName">The destination file name which the source file will be extracted to.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public System.Threading.Tasks.Task<long> ExtractFileAsync(FileInfoBase sourceFile, string destinationFileName, object userState = null) {
			return ExtractFileAsync(sourceFile, destinationFileName, OnExtractFileCompleted, userState);
		}

		/// <summary>
		/// Extracts file asynchronously from the archive to a stream.
		/// </summary>
		/// <param name="sourceFile">The source file which is in the archive.</param>
		/// <param name="destStream">The destination stream which extract the file to.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public System.Threading.Tasks.Task<long> ExtractFileAsync(FileInfoBase sourceFile, Stream destStream, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null) {
			return CopyToAsync(sourceFile, -1, destStream, 0, 0, callback, userState);
		}

		/// <summary>
		/// Extracts file asynchronously from the archive to a stream.
		/// </summary>
		/// <param name="sourceFile">The source file which is in the archive.</param>
		/// <param name="destStream">The destination stream which extract the file to.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public System.Threading.Tasks.Task<long> ExtractFileAsync(FileInfoBase sourceFile, Stream destStream, object userState = null) {
			return ExtractFileAsync(sourceFile, destStream, OnExtractFileCompleted, userState);
		}

		/// <summary>
		/// Extracts file asynchronously from the archive to a destination file.
		/// </summary>
		/// <param name="file">The source file which is in the archive.</param>
		/// <param name="destinationFile">The destination file which the source file will be extracted to.</param>
		/// <param name="userState">An object which can be used to identify this particular async task, and can be retrieved
		/// through the UserState property of the appropriate async event argument.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public System.Threading.Tasks.Task<long> ExtractFileAsync(FileInfoBase file, FileInfoBase destinationFile, object userState = null) {
			return ExtractFileAsync(file, destinationFile, OnExtractFileCompleted, userState);
		}

		/// <summary>
		/// Occurs when the asynchronous get of a file in the zip file completes.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<long> ExtractFileCompleted;

		/// <summary>
		/// Raises the ExtractFileCompleted event.
		/// </summary>
		/// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs that contains event data.</param>
		protected virtual void OnExtractFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e) {
			var h = ExtractFileCompleted;
			if (h != null) h(sender, e);
		}
		#endregion

		#region ListAll
		/// <summary>
		/// Lists the items of the specified archive directory.
		/// </summary>
		/// <param name="path">The absolute or relative path of the archive folder.</param>
		/// <param name="asyncOp">A System.ComponentModel.AsyncOperation for controlling lifetime of an asynchronous task.</param> 
		/// <returns>The items of the directory.</returns>
		protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp) {
			CheckOpened();
			string logicalPath = path;
			path = BuildCurrentDirectoryPath(path);
			ArchiveItemCollection fileInfos = m_centralDirectory.ItemsArray.ListDirectory(this, path, logicalPath, basePath, searchCondition, flags, out var directoryFound, out var itemFound);
			if ((!directoryFound || itemFound) && path.Length > 1)
				throw new FileSystemItemNotFoundException(this, path, false);
			return fileInfos;
		}

		/// <summary>
		/// Gets all file names in a specified archive path matching a specified search.
		/// </summary>
		/// <param name="path">The absolute or relative path of the archive folder to list item in it.</param> 
		/// <param name="searchCondition">The search condition.</param>
		/// <param name="asyncOp">A System.ComponentModel.AsyncOperation for controlling lifetime of an asynchronous task.</param> 
		/// <returns>An array of file names of all archive items in a specified directory matching a specified filter.</returns>
		protected internal override string[] ListNameSync(string path, SearchCondition searchCondition, AsyncOperation asyncOp) {
			ArchiveItemCollection fileInfos = (ArchiveItemCollection)ListDirectorySync(path, path, searchCondition, ListDirFlags.None, asyncOp);
			List<string> items = new List<string>();
			for (int i = 0; i < fileInfos.Count; i++) {
				ArchiveItem item = fileInfos[i];
				items.Add(item.Name);
			}
			return items.ToArray();
		}
		#endregion

		protected internal override void OnProgress(FileSystemProgressEventArgs e) {
			if (e.TransferStatistics.GetTag(TagInTransaction) != null) {
				if (e.State == TransferState.CreatingDirectory || e.State == TransferState.DirectoryCreated || e.CurrentProgressFileItem.State == TransferState.StartCopyingFile || e.CurrentProgressFileItem.State == TransferState.Copying || e.CurrentProgressFileItem.State == TransferState.FileCopied) {
					if (e.SourceFileSystem != this)
						return;
				}
			}
			base.OnProgress(e);
		}

		protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp) {
			// Items a transfer has already started skip StartItemProgress, so the licence is checked here too.
			ComponentPro.Licensing.Common.LicenseManager.CheckLicense("ComponentPro.Zip.NetCore");
			if (currentProgressFileItem.DestinationOffset > 0)
				throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
			CheckOpened();
			FileInfoBase sourceInfo = currentProgressFileItem.SourceFileInfo;
			FileInfoBase destinationInfo = currentProgressFileItem.DestinationFileInfo;
			string archiveItemName = BuildCurrentDirectoryPath(GetArchiveFileNameFromLocalPath(sourceInfo, destinationInfo));
			bool inUpdate = InUpdate;
			BeginUpdate();
			ArchiveItem archiveItem = CreateArchiveItem();
			if (sourceInfo.CreationTime == DateTime.MinValue)
				archiveItem.m_creationTime = DateTime.Now;
			else
				archiveItem.m_creationTime = sourceInfo.CreationTime;
			if (sourceInfo.LastWriteTime == DateTime.MinValue)
				archiveItem.SetModificationTime(DateTime.Now);
			else
				archiveItem.SetModificationTime(sourceInfo.LastWriteTime);
			if (sourceInfo.LastAccessTime == DateTime.MinValue)
				archiveItem.m_lastAccessTime = DateTime.Now;
			else
				archiveItem.m_lastAccessTime = sourceInfo.LastAccessTime;
			archiveItem.UpdateFullName(archiveItemName);
			archiveItem.m_length = currentProgressFileItem.Length;
			CentralDirectoryItem item = AddOrUpdateItem(archiveItem);
			item.ProgressFileItem = currentProgressFileItem;
			if (sourceInfo.Attributes != 0)
				item.ExternalAttributes = sourceInfo.Attributes;
			if (currentProgressFileItem._length == -1 || currentProgressFileItem._length == sourceInfo.Length) {
				if (sourceInfo is DiskFileInfo) {
					item.UncompressedSize = archiveItem.Length;
					item.NeedDestroyStream = false;
					EndUpdate(currentProgressFileItem.TransferStatistics);
					return archiveItem.Length;
				}
			}
			if (inUpdate || currentProgressFileItem.SourceStream == null) {
				MemoryStream buffer = new MemoryStream();
				long originalPosition = -1;
				bool ownsSource = false;
				try {
					if (source == null) {
						ownsSource = true;
						source = new FileStream(sourceInfo.FullName, FileMode.Open, FileAccess.Read, m_shareMode);
					}
					if (source.CanSeek && source.Position != currentProgressFileItem.SourceOffset) {
						originalPosition = source.Position;
						source.Position = currentProgressFileItem.SourceOffset;
					}
					ZipUtil.CopyStream(source, buffer, currentProgressFileItem.Length, null, null, null);
					item.Stream = buffer;
					item.StreamPosition = 0;
					item.NeedDestroyStream = true;
					EndUpdate(currentProgressFileItem.TransferStatistics);
					return archiveItem.Length;
				} catch {
					if (item.Stream != null)
						item.Stream.Close();
					CancelUpdate();
					throw;
				} finally {
					if (originalPosition != -1)
						source.Position = originalPosition;
					if (ownsSource && source != null)
						source.Close();
				}
			}
			item.Stream = source;
			item.StreamPosition = (int)currentProgressFileItem.SourceOffset;
			item.UncompressedSize = currentProgressFileItem.Length;
			item.NeedDestroyStream = false;
			EndUpdate(currentProgressFileItem.TransferStatistics);
			return archiveItem.Length;
		}

		// read like 'CanGetStreamForReading' on method 'GetStream' called.
		// means file access attribute when open file on windows using 
		// C# File.Open(..., FileAccess.Read,...)
		// read like 'CanGetStreamForWriting' on method 'PutStream' called.
		// means file access attribute when open file on windows using 
		// C# File.Open(..., FileAccess.Write,...)
		protected internal override CanGetStreamResult CanGetStreamForWriting {
			get {
				return CanGetStreamResult.No;
			}
		}

		protected internal override CanGetStreamResult CanGetStreamForReading {
			get {
				return CanGetStreamResult.No;
			}
		}

		public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile) {
			path = BuildCurrentDirectoryPath(path);
			return new ArchiveItem((FileSystem)this, path, originalPath, isFile ? FileAttributes.Normal : FileAttributes.Directory, -1, DateTime.MinValue);
		}

		protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp) {
			FileInfoBase info = GetItemInfoSync(path, parts, asyncOp);
			if (info == null)
				info = base.CreateFileInfo(path, true);
			return info;
		}

		protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp) {
			throw new NotSupportedException();
		}

		protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp) {
			throw new NotSupportedException();
		}


		public override FileChecksumType[] GetSupportedChecksumTypes() {
			return new FileChecksumType[1] { FileChecksumType.Crc };
		}

		protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp) {
			ArchiveItem info = (ArchiveItem)GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
			if (info == null)
				throw new FileSystemItemNotFoundException(this, path, true);
			if (offset > 0 || length > 0 && length < info.Length)
				throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
			if (type == FileChecksumType.Crc)
				return new Checksum(type, string.Format("{0:x8}", info.Checksum));
			else
				throw new ZipException(string.Format("UltimateZip does not support {0} checksum type.", type));
		}

		protected internal override FileInfoCollection CreateItemCollection() {
			return new FileInfoCollection<ArchiveItem>();
		}

		protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp) {
			throw new NotSupportedException();
		}

		protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp) {
			throw new NotSupportedException();
		}

		public override FileSystemFeatures FileSystemFeatures {
			get {
				return FileSystemFeatures.DirectFileCopyFromDiskFileSystem | FileSystemFeatures.ListDirectory;
			}
		}

		protected internal override FileSystem Clone() {
			throw new NotSupportedException("Zip file system does not support multi-threading file transfer");
		}

		/// <summary>
		/// Deletes the specified directory from the archive.
		/// </summary>
		/// <param name="path">The full or relative path of the directory to delete.</param>
		public override void DeleteDirectory(string path) {
			ValidatePath(path, "path");
			DeleteDirectorySync(path, null, null);
		}

		protected internal override void DeleteDirectorySync(string path, ProgressFileItem progressFileItem, AsyncOperation asyncOp) {
			CheckOpened();
			CheckReadOnlyMode();
			path = BuildCurrentDirectoryPath(path);
			if (m_centralDirectory.ItemsArray.IsDirectoryNotEmpty(path))
				throw new ZipException(string.Format("Directory '{0}' is not empty. Please use another DeleteDirectory method with options to delete files and directories recursively.", path), ZipExceptionStatus.InvalidOperation);
			CheckOpened();
			BeginUpdate();
			CentralDirectoryItem centralDirItem = m_centralDirectory.ItemsArray.Find(path);
			try {
				if (centralDirItem != null)
					DeleteItem(centralDirItem);
				else
					m_centralDirectory.ItemsArray.MarkAsDeleted(path);
				EndUpdate();
			} catch {
				CancelUpdate();
				throw;
			}
		}

		protected internal override Exception ProcessException(Exception x) {
			return x;
		}

		/// <summary>
		/// Determines whether the given path is a directory.
		/// </summary>
		/// <param name="directoryPath">The path to test.</param>
		/// <returns>true if path is a directory; otherwise, false.</returns>
		public override bool DirectoryExists(string directoryPath) {
			ValidatePath(directoryPath, "directoryPath");
			return DirectoryExistsSync(directoryPath, null);
		}

		protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp) {
			CheckOpened();
			path = BuildCurrentDirectoryPath(path);
			if (path == "/")
				return true;
			return m_centralDirectory.ItemsArray.Exists(path);
		}

		/// <summary>
		/// Determines whether the specified file exists.
		/// </summary>
		/// <param name="filePath">The path to check.</param>
		/// <returns>true if the archive contains a file with the specified path; otherwise, false.</returns>
		public override bool FileExists(string filePath) {
			ValidatePath(filePath, "filePath");
			return FileExistsSync(filePath, null);
		}

		protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp) {
			CheckOpened();
			CentralDirectoryItem item = GetCentralDirItem(filePath);
			return item != null && !item.IsDirectory();
		}

		/// <summary>
		/// Deletes the specified file from the archive.
		/// </summary>
		/// <param name="path">The full or relative path of the file to delete.</param>
		public override void DeleteFile(string path) {
			ValidatePath(path, "path");
			DeleteFileSync(path, null, m_asyncOp);
		}

		protected internal override void DeleteFileSync(string path, ProgressFileItem progressFileItem, AsyncOperation asyncOp) {
			CheckOpened();
			CentralDirectoryItem item = GetCentralDirItem(path);
			if (item != null) {
				CheckOpened();
				BeginUpdate();
				try {
					DeleteItem(item);
					EndUpdate();
				} catch {
					CancelUpdate();
					throw;
				}
			} else {
				throw new FileSystemItemNotFoundException(this, path, true);
			}
		}

		public override FileInfoBase GetItemInfo(string path) {
			ValidatePath(path, "path");
			return GetItemInfoSync(path, GetItemInfoParts.All, m_asyncOp);
		}

		protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp) {
			CheckOpened();
			path = BuildCurrentDirectoryPath(path);
			CentralDirectoryItem item = m_centralDirectory.ItemsArray.Find(path);
			if (item != null)
				return item.AsArchiveItem(this, null);
			if (path == "/" || m_centralDirectory.ItemsArray.Exists(path))
				return base.CreateFileInfo(path, false);
			return null;
		}

		public override long GetFileLength(string filePath) {
			ValidatePath(filePath, "filePath");
			return GetFileLengthSync(filePath, m_asyncOp);
		}

		protected internal override long GetFileLengthSync(string filePath, AsyncOperation asyncOp) {
			ArchiveItem info = (ArchiveItem)GetItemInfoSync(filePath, GetItemInfoParts.All, asyncOp);
			if (info == null)
				throw new FileSystemItemNotFoundException(this, filePath, true);
			return info.Length;
		}

		public override DateTime GetLastWriteTime(string path) {
			ValidatePath(path, "path");
			return GetLastWriteTimeSync(path, m_asyncOp);
		}

		protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp) {
			ArchiveItem info = (ArchiveItem)GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
			if (info == null)
				throw new FileSystemItemNotFoundException(path);
			return info.LastWriteTime;
		}

		public override void Rename(string path, string newPath) {
			ValidatePath(path, "path");
			ValidatePath(newPath, "newPath");
			RenameSync(path, newPath, null, m_asyncOp);
		}

		protected internal override void RenameSync(string path, string newPath, ProgressFileItem progressFileItem, AsyncOperation asyncOp) {
			CheckOpened();
			CheckReadOnlyMode();
			path = BuildCurrentDirectoryPath(path);
			newPath = BuildCurrentDirectoryPath(newPath);
			CentralDirectoryItem existing = m_centralDirectory.ItemsArray.Find(newPath);
			if (existing != null && existing.Operation != ItemOperation.Delete || m_centralDirectory.ItemsArray.IsDirectoryNotEmpty(newPath))
				throw new FileSystemItemAlreadyExistsException(this, newPath, existing != null && !existing.IsDirectory());
			CentralDirectoryItem item = m_centralDirectory.ItemsArray.Find(path);
			if (item == null && !m_centralDirectory.ItemsArray.IsDirectoryNotEmpty(path))
				throw new FileSystemItemNotFoundException(path);
			BeginUpdate();
			try {
				if (item != null && !item.IsDirectory()) {
					item.SystemFileName = newPath;
					if (!item.IsModified || item.Operation == ItemOperation.Attributes || item.Operation == ItemOperation.Comment) {
						item.IsModified = true;
						item.Operation = ItemOperation.Rename;
					}
					EndUpdate();
					return;
				}
				string prefix = path.Length > 1 ? string.Concat(path, "/") : "/";
				int index = 0;
				while (index < m_centralDirectory.ItemsArray.Count) {
					item = m_centralDirectory.ItemsArray[index++];
					string itemPath = item.Name.LastIndexOfAny(DirectorySeparators) == item.Name.Length - 1 ? string.Concat("/", item.Name) : string.Concat("/", item.Name, "/");
					if (itemPath.Length >= prefix.Length && itemPath.StartsWith(prefix)) {
						item.SystemFileName = string.Concat(newPath, item.SystemFileName.Substring(path.Length));
						if (!item.IsModified || item.Operation == ItemOperation.Attributes || item.Operation == ItemOperation.Comment) {
							item.IsModified = true;
							item.Operation = ItemOperation.Rename;
						}
					}
				}
				EndUpdate();
			} catch {
				CancelUpdate();
				throw;
			}
		}

		public override void SetCurrentDirectory(string path) {
			ValidatePath(path, "path");
			SetCurrentDirectorySync(path, m_asyncOp);
		}

		protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp) {
			CheckOpened();
			if (!IsPathRooted(path)) {
				m_curDir = CombinePath(m_curDir, path);
				return;
			}
			m_curDir = path;
		}

		protected internal override string CreateDirectorySync(string path, ProgressFileItem currentProgressFile, AsyncOperation asyncOp) {
			CheckOpened();
			CheckReadOnlyMode();
			FileInfoBase sourceInfo = currentProgressFile != null ? currentProgressFile.SourceFileInfo : null;
			switch (PathStoringMode) {
				case ZipPathStoringMode.NoPath:
					path = GetFileName(path);
					break;
				case ZipPathStoringMode.FullPath:
					if (sourceInfo != null) {
						path = sourceInfo.FullName.Replace('\\', '/');
						if (path.Length > 4 && path[1] == ':') {
							if (path[2] == '\\' || path[2] == '/')
								path = path.Substring(3);
						}
					}
					break;
				case ZipPathStoringMode.FullPathIncludingDriveLetter:
					if (sourceInfo != null)
						path = sourceInfo.FullName.Replace('\\', '/').Replace(':', '_');
					break;
				default:
					path = FileSystemPath.GetAbsolutePath(path, GetCurrentDirectorySync(asyncOp), FileSystemPath.DefaultDirectorySeparators, true, false);
					break;
			}
			if (currentProgressFile != null && currentProgressFile.DestinationFileInfo != null)
				currentProgressFile.DestinationFileInfo.UpdateFullName(path);
			if (path.Length == 1 && path[0] == '/')
				return null;
			return CreateDirectoryItem(path, currentProgressFile, asyncOp);
		}

		internal virtual string CreateDirectoryItem(string path, ProgressFileItem progressFileItem, AsyncOperation asyncOp) {
			path = BuildCurrentDirectoryPath(path);
			CentralDirectoryItem item = m_centralDirectory.ItemsArray.Find(path);
			if (item != null)
				return null;
			FileInfoBase sourceInfo = progressFileItem != null ? progressFileItem.SourceFileInfo : null;
			ArchiveItem archiveItem = new ArchiveItem(this);
			DateTime now = DateTime.Now;
			archiveItem.m_creationTime = now;
			archiveItem.SetModificationTime(sourceInfo != null && sourceInfo.LastWriteTime != DateTime.MinValue ? sourceInfo.LastWriteTime : now);
			archiveItem.UpdateFullName(path);
			archiveItem.m_length = 0;
			archiveItem.m_attributes = FileAttributes.Directory;
			BeginUpdate();
			item = CreateCentralDirectoryItem();
			m_centralDirectory.ItemsArray.Add(item);
			InitializeItem(item, true);
			CopyItemInfo(archiveItem, item);
			item.Operation = ItemOperation.Add;
			item.ExternalAttributes = FileAttributes.Directory;
			item.ProgressFileItem = progressFileItem;
			EndUpdate();
			return path;
		}

		public override string CreateDirectory(string path) {
			if (path == "." || path == "..")
				throw new ArgumentException("Illegal characters in path.", "path");
			ValidatePath(path, "path");
			return CreateDirectorySync(path, null, m_asyncOp);
		}

		public override void SetLastWriteTime(string path, DateTime lastWriteTime) {
			ValidatePath(path, "path");
			SetLastWriteTimeSync(path, lastWriteTime, m_asyncOp);
		}

		internal string GetArchiveTitle(string formatName) {
			if (m_fileName != null)
				return string.Format("{0} Archive - {1}", formatName, Path.GetFileName(m_fileName));
			return string.Format("{0} Archive", formatName);
		}

		/// <summary>
		/// Occurs when the archive is being saved.
		/// </summary>
		public event EventHandler<SaveProgressEventArgs> SaveProgress {
			add { m_saveProgress += value; }
			remove { m_saveProgress -= value; }
		}

		/// <summary>
		/// Tests the specified archive item.
		/// </summary>
		public void TestFile(ArchiveItem fileInfo) {
			if (fileInfo == null)
				throw new ArgumentNullException("fileInfo");
			TestFile(fileInfo.FullName);
		}

		/// <summary>
		/// Tests the specified archive item.
		/// </summary>
		public void TestFile(string fileName) {
			ValidatePath(fileName, "fileName");
			TestFileSync(fileName, m_asyncOp);
		}

		protected virtual void TestFileSync(string fileName, AsyncOperation asyncOp) {
			CentralDirectoryItem item = GetCentralDirItem(fileName);
			if (item == null)
				throw new FileSystemItemNotFoundException(this, fileName, true);
			if (item.IsDirectory())
				return;
			LengthCountingStream stream = new LengthCountingStream();
			try {
				ExtractFile(fileName, stream);
				if (item.UncompressedSize != stream.Length)
					throw new ZipException("Invalid checksum. The archive is damaged.", ZipExceptionStatus.DecompressionFailed);
			} catch (ZipException ex) {
				ex.FileInfo = item.AsArchiveItem(this, null);
				throw;
			} finally {
				stream.Close();
			}
		}

		/// <summary>
		/// Tests all files in the archive.
		/// </summary>
		/// <returns>The errors found, or null if none.</returns>
		public Exception[] TestAllFiles() {
			return TestAllFiles((SearchCondition)null);
		}

		/// <summary>
		/// Tests the files in the archive which match the specified search pattern.
		/// </summary>
		/// <returns>The errors found, or null if none.</returns>
		public Exception[] TestAllFiles(string searchPattern) {
			return TestAllFiles(new NameSearchCondition(searchPattern));
		}

		/// <summary>
		/// Tests the files in the archive which match the specified search condition.
		/// </summary>
		/// <returns>The errors found, or null if none.</returns>
		public Exception[] TestAllFiles(SearchCondition searchCondition) {
			m_canceled = false;
			FileInfoCollection items = ListAll(searchCondition);
			List<Exception> errors = new List<Exception>();
			m_canceled = false;
			for (int i = 0; i < items.Count; i++) {
				if (IsCanceling() || m_canceled)
					break;
				ArchiveItem item = (ArchiveItem)items[i];
				if (item.IsFile) {
					try {
						TestFile(item);
					} catch (Exception ex) {
						errors.Add(ex);
					}
				}
			}
			if (errors.Count != 0)
				return errors.ToArray();
			return null;
		}

		/// <summary>
		/// Begins a batch of changes to the archive.
		/// </summary>
		public void BeginUpdate() {
			BeginUpdate(null);
		}

		internal virtual void BeginUpdate(FileSystemTransferStatistics statistics) {
			CheckOpened();
			if (m_updateCount == 0) {
				if (m_fileAccess == FileAccess.Read && !m_isStreamCreated)
					throw new ZipException("File is in read-only mode.", ZipExceptionStatus.InvalidOperation);
				for (int i = 0; i < m_centralDirectory.ItemsArray.Count; i++)
					m_centralDirectory.ItemsArray[i].IsModified = false;
				m_centralDirectory.ItemsArrayBackup = m_centralDirectory.ItemsArray.Clone();
				m_canceled = false;
				m_updateCount++;
				return;
			}
			if (m_updateCount > 0)
				m_updateCount++;
		}

		/// <summary>
		/// Discards the pending batch of changes.
		/// </summary>
		public virtual void CancelUpdate() {
			if (m_updateCount > 0) {
				m_updateCount = 0;
				m_centralDirectory.ItemsArray = m_centralDirectory.ItemsArrayBackup.Clone();
				m_centralDirectory.ItemsArrayBackup = null;
				m_pendingStatistics = null;
			}
		}

		/// <summary>
		/// Ends a batch of changes and writes them to the archive.
		/// </summary>
		/// <returns>The statistics of the committed changes.</returns>
		public FileSystemTransferStatistics EndUpdate() {
			return EndUpdate(null);
		}

		protected virtual FileSystemTransferStatistics EndUpdate(FileSystemTransferStatistics transferStatistics) {
			if (m_updateCount == 1)
				return CommitUpdate();
			if (m_updateCount > 1)
				m_updateCount--;
			return null;
		}

		FileSystemTransferStatistics MergeStatistics(out int filesProcessed, out int directoriesProcessed, out int filesSkipped, out int directoriesSkipped, out bool retainFileList) {
			filesProcessed = 0;
			directoriesProcessed = 0;
			filesSkipped = 0;
			directoriesSkipped = 0;
			retainFileList = false;
			if (m_pendingStatistics == null)
				return null;
			for (int i = 0; i < m_pendingStatistics.Count; i++) {
				FileSystemTransferStatistics statistics = m_pendingStatistics[i];
				retainFileList = retainFileList | statistics.Options.RetainFileList;
				statistics.SetTag(TagInTransaction, null);
				if (statistics.GetTag(TagMoveOperation) != null) {
					for (int j = 0; j < m_centralDirectory.ItemsArray.Count; j++) {
						CentralDirectoryItem item = m_centralDirectory.ItemsArray[j];
						if (item.IsModified && item.ProgressFileItem != null && item.ProgressFileItem.TransferStatistics == statistics)
							item.ProgressFileItem.Tag = statistics.Options;
					}
				}
				filesProcessed = filesProcessed + statistics.FilesProcessed;
				directoriesProcessed = directoriesProcessed + statistics.DirectoriesProcessed;
				filesSkipped = filesSkipped + statistics.FilesSkipped;
				directoriesSkipped = directoriesSkipped + statistics.DirectoriesSkipped;
			}
			return FileSystemTransferStatistics.CreateFrom(m_pendingStatistics);
		}

		internal virtual void OnCommitting() {
		}

		internal virtual void OnCommitted(bool failed) {
		}

		void SaveArchive() {
			m_centralDirectory.WriteCentralDirectory(m_mainStream);
			DeleteBackup(ref m_backupFileStream, m_backupFileName);
		}

		internal FileSystemTransferStatistics CommitUpdate() {
			FileSystemTransferStatistics statistics = null;
			if (m_updateCount > 0) {
				if (m_canceled) {
					m_pendingStatistics = null;
					m_updateCount = 0;
					m_centralDirectory.ItemsArrayBackup = null;
					return statistics;
				}
				m_modified = true;
				m_updateCount = -1;
				OnCommitting();
				int firstChangedIndex;
				m_centralDirectory.ItemsArray.FindFirstDifference(m_centralDirectory.ItemsArrayBackup, out firstChangedIndex);
				if (firstChangedIndex < m_centralDirectory.ItemsArrayBackup.Count)
					BackupArchive(firstChangedIndex, ref m_backupFileName, ref m_backupFileStream);
				long startOffset;
				GetStartOffset(firstChangedIndex, out startOffset);
				m_mainStream.Seek(startOffset, SeekOrigin.Begin);
				m_mainStream.SetLength(startOffset);
				TransferConfirmNextActions nextAction = TransferConfirmNextActions.Skip;
				int filesSkipped = 0;
				int directoriesSkipped = 0;
				int filesProcessed = 0;
				int directoriesProcessed = 0;
				bool merged = false;
				CentralDirectoryItem item = null;
				bool retainFileList = false;
				try {
					Dictionary<ProgressFileItem, bool> directoriesToDelete = new Dictionary<ProgressFileItem, bool>();
					int index = firstChangedIndex;
					while (index < m_centralDirectory.ItemsArray.Count && !m_canceled) {
						item = m_centralDirectory.ItemsArray[index];
						bool written;
						do {
							nextAction = TransferConfirmNextActions.Skip;
							written = true;
							if (!item.IsModified || item.Operation == ItemOperation.Rename || item.Operation == ItemOperation.Comment || item.Operation == ItemOperation.Attributes || item.Operation == ItemOperation.LastWriteTime) {
								CopyUnchangedItem(index, m_backupFileStream, startOffset, m_mainStream);
								if (item.IsModified) {
									if (statistics == null) {
										statistics = MergeStatistics(out filesProcessed, out directoriesProcessed, out filesSkipped, out directoriesSkipped, out retainFileList);
										if (statistics == null)
											statistics = item.ProgressFileItem == null ? new FileSystemTransferStatistics() : item.ProgressFileItem.TransferStatistics;
										else
											merged = true;
									}
									if (statistics != null) {
										bool countItem = true;
										if (item.Operation == ItemOperation.Rename && statistics.GetTag(TagMoveOperation) != null) {
											CentralDirectoryItem parent = m_centralDirectory.ItemsArray.Find(GetDirectoryName(item.SystemFileName));
											if (parent != null && parent.IsModified)
												countItem = false;
										}
										if (countItem) {
											if (item.IsDirectory())
												statistics.UpdateByDirectoryCreated();
											else
												statistics.UpdateByFileCopied(item.UncompressedSize);
										}
									}
								}
								item.OldName = null;
							} else {
								if (statistics == null) {
									statistics = MergeStatistics(out filesProcessed, out directoriesProcessed, out filesSkipped, out directoriesSkipped, out retainFileList);
									if (statistics == null)
										statistics = item.ProgressFileItem == null ? new FileSystemTransferStatistics() : item.ProgressFileItem.TransferStatistics;
									else
										merged = true;
								}
								if (item.ProgressFileItem != null && item.ProgressFileItem.TransferStatistics != statistics)
									item.ProgressFileItem.Owner = statistics.FileList;
								written = WriteModifiedItem(index, m_mainStream, ref nextAction, statistics);
								if (written) {
									ProgressFileItem progressItem = item.ProgressFileItem;
									TransferOptions moveOptions = progressItem != null ? progressItem.Tag as TransferOptions : null;
									bool isMove = moveOptions != null;
									bool deleteEmptyDirectories = moveOptions != null && moveOptions.DeleteEmptyDirectories;
									if (isMove && progressItem.SourceFileInfo != null) {
										if (progressItem.SourceFileInfo.IsDirectory) {
											if (deleteEmptyDirectories && progressItem._length != -2 && !directoriesToDelete.ContainsKey(progressItem))
												directoriesToDelete.Add(progressItem, true);
										} else {
											try {
												progressItem.SourceFileInfo.Delete();
												ProgressFileItem parent = progressItem.Parent;
												if (parent != null && deleteEmptyDirectories && parent._length != -2 && !directoriesToDelete.ContainsKey(parent))
													directoriesToDelete.Add(parent, true);
											} catch {
											}
										}
									}
								}
							}
						} while (nextAction == TransferConfirmNextActions.Retry);
						item.ProgressFileItem = null;
						if (m_canceled || nextAction == TransferConfirmNextActions.Cancel) {
							if (statistics == null)
								break;
							statistics.LastException = new FileSystemException("The operation was canceled.", FileSystemExceptionStatus.OperationCanceled);
							break;
						}
						if (written) {
							index++;
						} else if (item.Operation == ItemOperation.Add) {
							m_centralDirectory.ItemsArray.MarkAsDeleted(item);
							index++;
						} else {
							CopyUnchangedItem(index, m_backupFileStream, startOffset, m_mainStream);
							index++;
						}
					}
					if (!m_canceled && nextAction != TransferConfirmNextActions.Cancel) {
						m_centralDirectory.ItemsArray.AcceptChanges();
						SaveArchive();
						foreach (ProgressFileItem directoryItem in directoriesToDelete.Keys) {
							FileInfoBase directory = directoryItem.SourceFileInfo;
							try {
								if (directory.Exists && directory.GetItems(false, null).Count == 0) {
									directory.Delete();
									ProgressFileItem parent = directoryItem.Parent;
									if (parent != null && parent._length == -2 && ((TransferOptions)parent.TransferStatistics.GlobalTransferInfo.Options).DeleteEmptyDirectories && parent.SourceFileInfo.GetItems(false, null).Count == 0)
										parent.SourceFileInfo.Delete();
								}
							} catch {
							}
						}
					}
					OnCommitted(false);
				} catch (Exception ex) {
					if (statistics != null)
						statistics.LastException = ex;
					if (item != null && item.ProgressFileItem != null)
						item.ProgressFileItem.Error = ex;
					Rollback(ref m_backupFileStream, firstChangedIndex, startOffset, m_backupFileName);
					OnCommitted(true);
					throw;
				} finally {
					m_pendingStatistics = null;
					if (m_canceled || nextAction == TransferConfirmNextActions.Cancel)
						Rollback(ref m_backupFileStream, firstChangedIndex, startOffset, m_backupFileName);
					else if (m_flushBuffers && m_mainStream != null && m_mainStream is FileStream)
						m_mainStream.Flush();
					m_updateCount = 0;
					m_centralDirectory.ItemsArrayBackup = null;
					if (statistics != null && merged && !m_canceled && nextAction != TransferConfirmNextActions.Cancel && statistics.LastException == null) {
						int skippedDirectories = statistics.DirectoriesSkipped - directoriesSkipped;
						statistics.DirectoriesProcessed = directoriesProcessed - skippedDirectories;
						if (!retainFileList)
							statistics.FileList = null;
					}
					if (item != null)
						item.ProgressFileItem = null;
				}
			}
			return statistics;
		}

		/// <summary>
		/// Sets the attributes of the specified archive item.
		/// </summary>
		public void SetAttributes(FileInfoBase info, FileAttributes attributes) {
			if (info == null)
				throw new ArgumentNullException("info");
			SetAttributes(info.FullName, attributes, 0);
		}

		void IDiskCompatibleFileSystem.SetAttributesSync(FileInfoBase info, FileAttributes attributes, AsyncOperation asyncOp) {
			SetAttributesCore(info.FullName, attributes, 0, asyncOp);
		}

		/// <summary>
		/// Sets the attributes of the specified archive item.
		/// </summary>
		public void SetAttributes(string archiveItemPath, FileAttributes attributes) {
			SetAttributes(archiveItemPath, attributes, 0);
		}

		void IDiskCompatibleFileSystem.SetAttributesSync(string path, FileAttributes attributes, AsyncOperation asyncOp) {
			SetAttributesCore(path, attributes, 0, asyncOp);
		}

		/// <summary>
		/// Sets the external and internal attributes of the specified archive item.
		/// </summary>
		public void SetAttributes(string archiveItemPath, FileAttributes attributes, ushort attrs) {
			ValidatePath(archiveItemPath, "archiveItemPath");
			CheckOpened();
			CheckReadOnlyMode();
			SetAttributesCore(archiveItemPath, attributes, attrs, null);
		}

		internal virtual void SetAttributesCore(string path, FileAttributes attributes, ushort internalAttributes, AsyncOperation asyncOp) {
			CentralDirectoryItem item = GetCentralDirItem(path);
			if (item != null) {
				BeginUpdate();
				try {
					item.ExternalAttributes = attributes;
					if (internalAttributes > 0)
						item.InternalAttributes = internalAttributes;
					if (!item.IsModified) {
						item.IsModified = true;
						item.Operation = ItemOperation.Attributes;
					}
					EndUpdate();
				} catch {
					CancelUpdate();
					throw;
				}
			} else {
				throw new FileSystemItemNotFoundException(path);
			}
		}

		/// <summary>
		/// Sets the attributes of the files which match the specified search condition.
		/// </summary>
		public void SetMultipleFilesAttributes(SearchCondition searchCondition, FileAttributes attributes) {
			FileInfoCollection items = ListAll(searchCondition);
			for (int i = 0; i < items.Count; i++) {
				if (IsCanceling())
					break;
				ArchiveItem item = (ArchiveItem)items[i];
				if (item.IsFile)
					SetAttributes(item, attributes);
			}
		}

		void SetAttributesRecursive(string path, FileAttributes attributes, bool recursive, SearchCondition searchCondition) {
			FileInfoCollection items = SearchImpl(path, recursive, SearchConditionFileTypes.File | SearchConditionFileTypes.Directory, searchCondition, null, null);
			for (int i = 0; i < items.Count; i++) {
				ArchiveItem item = (ArchiveItem)items[i];
				string itemPath = CombinePath(path, item.Name);
				if (item.IsFile) {
					SetAttributes(itemPath, attributes);
				} else if (recursive && item.IsDirectory) {
					SetAttributesRecursive(itemPath, attributes, recursive, searchCondition);
					SetAttributes(itemPath, attributes);
				}
			}
		}

		#region Close
		/// <summary>
		/// Occurs when the asynchronous close of the archive completes.
		/// </summary>
		public event AsyncCompletedEventHandler CloseCompleted;

		/// <summary>
		/// Raises the CloseCompleted event.
		/// </summary>
		/// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs that contains event data.</param>
		protected virtual void OnCloseCompleted(object sender, AsyncCompletedEventArgs e) {
			var h = CloseCompleted;
			if (h != null) h(sender, e);
		}

		static object InvokeMethod(object instance, AsyncOperation asyncOp, int methodId, params object[] args) {
			ArchiverBase archiver = (ArchiverBase)instance;
			switch ((AsyncMethod)methodId) {
				case AsyncMethod.Close: archiver.Close(); return null;
				case AsyncMethod.Open: archiver.Open((Stream)args[0], (bool)args[1]); return null;
				case AsyncMethod.AddFileFromBuffer: return archiver.AddFile((byte[])args[0], (int)args[1], (string)args[2], asyncOp);
				case AsyncMethod.AddFileFromStream: return FileSystem.CopyFromStream((Stream)args[0], (long)args[2], archiver, null, (string)args[1], 0, (long)args[3], asyncOp);
				default: throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "ArchiverBase"));
			}
		}

		enum AsyncMethod {
			Open = 0,
			Close = 1,
			AddFileFromBuffer = 2,
			AddFileFromStream = 3,
		}

		/// <summary>
		/// Close the underlying FileStream object.
		/// </summary>
        public System.Threading.Tasks.Task CloseAsync(object userState = null) {
			return CloseAsync(OnCloseCompleted, userState);
		}
		#endregion

		#region AddFiles
		/// <summary>
		/// Occurs when the asynchronous adding of files into the archive completes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Occurs after a AddFilesAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> AddFilesCompleted;

		/// <summary>
		/// Raises the AddFilesCompleted event.
		/// </summary>
		/// <param name="sender">The object that raises the event.</param>
		/// <param name="e">An ExtendedAsyncCompletedEventArgs that contains event data.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnAddFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> h = AddFilesCompleted;
			if (h != null) h(sender, e);
		}

		/// <summary>
		/// Asynchronously adds files from a specified source file system directory into this ZIP archive.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to add files. Cannot be null.</param>
		/// <param name="sourceDirectoryPath">The path of the source directory to add.</param>
		/// <param name="includeBaseDirectory"> true to include base directory in path of archive items; otherwise, false.</param>
		/// <param name="sourceFilesToAdd">The files or directories to be transfered. If null, then all files will be transfered.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="options">The options control the files transfering behavior.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			return AddFilesAsync(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", includeBaseDirectory, sourceFilesToAdd, null, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a specified source file system directory into this ZIP archive.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to add files. Cannot be null.</param>
		/// <param name="sourceDirectoryPath">The path of the source directory to add.</param>
		/// <param name="includeBaseDirectory"> true to include base directory in path of archive items; otherwise, false.</param>
		/// <param name="sourceFilesToAdd">The files or directories to be transfered. If null, then all files will be transfered.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="options">The options control the files transfering behavior.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState = null) {
			return AddFilesAsync(sourceFileSystem, sourceDirectoryPath, includeBaseDirectory, sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a specified local directory into this ZIP archive.
		/// </summary>
		/// <param name="localDirectoryPath">The full physical path of the local directory to add.</param>
		/// <param name="includeBaseDirectory">true to include base directory in path of archive items; otherwise, false.</param>
		/// <param name="sourceFilesToAdd">The collection of file or directory to be transfered. If null, then all files will be transfered.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="options">The options control the files transfering behavior.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			return AddFilesAsync(new DiskFileSystem(), localDirectoryPath, "localDirectoryPath", includeBaseDirectory, sourceFilesToAdd, null, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a specified directory into the ZIP archive.
		/// </summary>
		/// <param name="localDirectoryPath">The full physical path of the local directory to add.</param>
		/// <param name="includeBaseDirectory">true to include base directory in path of archive items; otherwise, false.</param>
		/// <param name="sourceFilesToAdd">The collection of file or directory to be transfered. If null, then all files will be transfered.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="options">The options control the files transfering behavior.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState = null) {
			return AddFilesAsync(localDirectoryPath, includeBaseDirectory, sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a specified directory into the ZIP archive.
		/// </summary>
		/// <param name="sourceFilesToAdd">The collection of file or directory to be transfered. If null, then all files will be transfered.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="options">The options control the files transfering behavior.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			return AddFilesAsync(null, false, sourceFilesToAdd, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a specified directory into the ZIP archive.
		/// </summary>
		/// <param name="sourceFilesToAdd">The collection of file or directory to be transfered. If null, then all files will be transfered.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="options">The options control the files transfering behavior.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState = null) {
			return AddFilesAsync(sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a specified search file list into the ZIP archive.
		/// </summary>
		/// <param name="fileList">The search file list.</param>
		/// <param name="archiveDirectoryPath">The path of the inner archive folder to which the source files will be added to.</param>
		/// <param name="options">The options control the files transfering behavior.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(SearchFileList fileList, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			return AddFilesAsync(new DiskFileSystem(), null, "sourceDirectoryPath", false, null, fileList, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a specified search file list into the ZIP archive.
		/// </summary>
		/// <param name="fileList">The search file list.</param>
		/// <param name="archiveDirectoryPath">The path of the inner archive folder to which the source files will be added to.</param>
		/// <param name="options">The options control the files transfering behavior.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(SearchFileList fileList, string archiveDirectoryPath, TransferOptions options, object userState = null) {
			return AddFilesAsync(fileList, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
		}


		/// <summary>
		/// Asynchronously adds files from a local directory into the archive.
		/// </summary>
		/// <param name="localDirectoryPath">The full Disk path of the folder that contains the source files. Cannot be null or empty string.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath); 
			return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a local directory into the archive.
		/// </summary>
		/// <param name="localDirectoryPath">The full Disk path of the folder that contains the source files. Cannot be null or empty string.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options, object userState = null) {
			return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a local directory into the archive.
		/// </summary>
		/// <param name="localDirectoryPath">The full Disk path of the folder that contains the source files. Cannot be null or empty string.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="searchCondition">The condition to filter files in the source file system.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
			TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Skip);
			return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a local directory into the archive.
		/// </summary>
		/// <param name="localDirectoryPath">The full Disk path of the folder that contains the source files. Cannot be null or empty string.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="searchCondition">The condition to filter files in the source file system.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition, object userState = null) {
			return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchCondition, OnAddFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously adds files from a local directory into the archive.
		/// </summary>
		/// <param name="localDirectoryPath">The full Disk path of the folder that contains the source files. Cannot be null or empty string.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			TransferOptions options = new TransferOptions(true, true, OptionValue.Auto, null, FileOverwriteMode.Skip, SymlinksResolveAction.Skip);
			bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
			return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options, callback, userState);
		}
		/// <summary>
		/// Asynchronously adds files from a local directory into the archive.
		/// </summary>
		/// <param name="localDirectoryPath">The full Disk path of the folder that contains the source files. Cannot be null or empty string.</param>
		/// <param name="archiveDirectoryPath">The path of archive directory where the files will be added to.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, object userState = null) {
			return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, OnAddFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously copies files and directories from the source local directory to a folder of the destination file system.
		/// </summary>
		/// <param name="localDirectoryPath">The full path of the directory in the source file system to copy the files and directories from.</param>
		/// <param name="recursive">Whether to add files and directories in all the sub directories.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			TransferOptions options = new TransferOptions();
			options.FileOverwriteMode = FileOverwriteMode.Skip;
			options.Recursive = recursive;
			bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
			return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, m_curDir, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously copies files and directories from the source local directory to a folder of the destination file system.
		/// </summary>
		/// <param name="localDirectoryPath">The full path of the directory in the source file system to copy the files and directories from.</param>
		/// <param name="recursive">Whether to add files and directories in all the sub directories.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive, object userState = null) {
			return AddFilesAsync(localDirectoryPath, recursive, OnAddFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously copies files and directories from the source local directory to a folder of the destination file system.
		/// </summary>
		/// <param name="localDirectoryPath">The full path of the directory in the source file system to copy the files and directories from.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			return AddFilesAsync(localDirectoryPath, m_curDir, callback, userState);
		}

		/// <summary>
		/// Asynchronously copies files and directories from the source local directory to a folder of the destination file system.
		/// </summary>
		/// <param name="localDirectoryPath">The full path of the directory in the source file system to copy the files and directories from.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of transfering files and directories.</returns>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, object userState = null) {
			return AddFilesAsync(localDirectoryPath, OnAddFilesCompleted, userState);
		}
		#endregion
		#region AddDirectory
		/// <summary>
		/// Adds files and directories from the local directory into the current archive directory.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory path where files and directories will be extracted from.</param>
		/// <param name="recursive">Whether to include all subdirectories.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public FileSystemTransferStatistics AddDirectory(string localDirectoryPath, bool recursive) {
			return AddDirectory(localDirectoryPath, m_curDir, recursive, FileOverwriteMode.Skip);
		}

		/// <summary>
		/// Adds files and directories from the local directory including all subdirectories into the archive synchronously.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory path where files and directories will be extracted from.</param>
		/// <param name="archiveDirectoryPath">The archive directory path where the extracted files and directories will be stored in the archive.</param>
		/// <param name="recursive">Whether to include all subdirectories.</param>
		/// <param name="fileExistsAction">Indicates the action of overwriting existing file in the destination archive.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public FileSystemTransferStatistics AddDirectory(string localDirectoryPath, string archiveDirectoryPath, bool recursive, FileOverwriteMode fileExistsAction) {
			TransferOptions options = new TransferOptions();
			options.Recursive = recursive;
			options.FileOverwriteMode = fileExistsAction;
			return AddFiles(localDirectoryPath, true, null, archiveDirectoryPath, options);
		}

		/// <summary>
		/// Adds files and directories from the local directory including all subdirectories into the archive synchronously.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory path where files and directories will be extracted from.</param>
		/// <param name="archiveDirectoryPath">The archive directory path where the extracted files and directories will be stored in the archive.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <returns>The statistics of all the extracted files and directories.</returns>
		public FileSystemTransferStatistics AddDirectory(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options) {
			CheckOpened();
			CheckReadOnlyMode();
			FileSystem sourceFileSystem = new DiskFileSystem();
			sourceFileSystem.ValidatePath(localDirectoryPath, "localDirectoryPath");
			string parentPath, directoryName;
			FileSystemPath.SplitPath(localDirectoryPath, sourceFileSystem.DirectorySeparators, out parentPath, out directoryName);
			return FileSystem.TransferFiles(sourceFileSystem, parentPath, false, string.IsNullOrEmpty(directoryName) ? null : new object[1] { directoryName }, this, archiveDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Adds files and directories from the source directory of the specified source file system into the current archive directory.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system where files and directories will be added into the archive.</param>
		/// <param name="sourceDirectoryPath">The directory path in the source file system where files and directories will be extracted from.</param>
		/// <param name="recursive">Whether to include all subdirectories.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public FileSystemTransferStatistics AddDirectory(FileSystem sourceFileSystem, string sourceDirectoryPath, bool recursive) {
			return AddDirectory(sourceFileSystem, sourceDirectoryPath, m_curDir, recursive);
		}

		/// <summary>
		/// Adds files and directories from the source directory of the specified source file system into the archive.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system where files and directories will be added into the archive.</param>
		/// <param name="sourceDirectoryPath">The directory path in the source file system where files and directories will be extracted from.</param>
		/// <param name="archiveDirectoryPath">The inner archive directory path where the extracted files and directories will be stored in the archive.</param>
		/// <param name="recursive">Whether to include all subdirectories.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public FileSystemTransferStatistics AddDirectory(FileSystem sourceFileSystem, string sourceDirectoryPath, string archiveDirectoryPath, bool recursive) {
			TransferOptions options = new TransferOptions(true, recursive, OptionValue.Auto, null, FileOverwriteMode.Skip, SymlinksResolveAction.Skip);
			return AddDirectory(sourceFileSystem, sourceDirectoryPath, archiveDirectoryPath, options);
		}

		/// <summary>
		/// Adds files and directories from the source directory of the specified source file system including all subdirectories into the archive synchronously.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system where files and directories will be added into the archive.</param>
		/// <param name="sourceDirectoryPath">The directory path in the source file system where files and directories will be extracted from.</param>
		/// <param name="archiveDirectoryPath">The archive directory path where the extracted files and directories will be stored in the archive.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <returns>The statistics of all the extracted files and directories.</returns>
		public FileSystemTransferStatistics AddDirectory(FileSystem sourceFileSystem, string sourceDirectoryPath, string archiveDirectoryPath, TransferOptions options) {
			return AddFiles(sourceFileSystem, sourceDirectoryPath, true, null, archiveDirectoryPath, options);
		}
		#endregion

#if !NO_STREAM
		AsyncOperation m_asyncOp;
		/// <summary>
		/// Gets the async operation.
		/// </summary>
		/// <value>
		/// The async operation.
		/// </value>
		protected internal AsyncOperation AsyncOperation {
			get {
				return m_asyncOp;
			}
			set {
				m_asyncOp = value;
			}
		}
#endif

		#region ExtractFile

#region ExtractFile
#if !NO_FILENAME
		/// <summary>
		/// Extrace a file from the zip archive to specified file system and file path.
		/// </summary>
		/// <param name="sourceFile">The soruce file which is in the archive.</param>
		/// <param name="destinationFileName">The full path name of the destination file.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public long ExtractFile(FileInfoBase sourceFile, string destinationFileName) {
			if (sourceFile != null && sourceFile.FileSystem != this)
				throw new ArgumentException("Cant extract the source file which does not belong to this file system.", "sourceFile");
			return CopyTo(sourceFile, new DiskFileSystem(), destinationFileName);
		}
#endif

		/// <summary>
		/// Extrace a file from the zip archive into a destination stream.
		/// </summary>
		/// <param name="sourceFile">The soruce file which is in the archive.</param>
		/// <param name="destStream">The destination stream for extracting data.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public long ExtractFile(FileInfoBase sourceFile, Stream destStream) {
			if (sourceFile != null && sourceFile.FileSystem != this)
				throw new ArgumentException("Cant extract the source file which does not belong to this file system.", "sourceFile");
			return CopyTo(sourceFile, -1, destStream, 0, 0);
		}

		/// <summary>
		/// Extrace a file from the zip archive to specified file system and file path.
		/// </summary>
		/// <param name="sourceFile">The soruce file which is in the archive.</param>
		/// <param name="destinationFile">The destination file.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public long ExtractFile(FileInfoBase sourceFile, FileInfoBase destinationFile) {
			if (sourceFile != null && sourceFile.FileSystem != this)
				throw new ArgumentException("Cant extract the source file which does not belong to this file system.", "sourceFile");
			return FileSystem.CopyTo(sourceFile, destinationFile);
		}
#endregion
		/// <summary>
		/// Extracts file synchronously from the archive to a buffer.
		/// </summary>
		/// <param name="sourceFilePath">The source file path contains the archive file to extract.</param>
		/// <param name="buffer">The buffer to which the data will be written.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public long ExtractFile(string sourceFilePath, out byte[] buffer) {
			using (MemoryStream memStream = new MemoryStream()) {
				CopyTo(sourceFilePath, -1, memStream, 0, 0);
				memStream.Position = 0;
				long ret = memStream.Length;
				buffer = memStream.ToArray();
				return ret;
			}
		}

#region ExtractFile
		/// <summary>
		/// Extrace a file from the zip archive into a destination stream with specified file path.
		/// </summary>
		/// <param name="sourceFilePath">The source file path.</param>
		/// <param name="destStream">The destination stream for extracting data.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public long ExtractFile(string sourceFilePath, Stream destStream) {
			return CopyTo(sourceFilePath, -1, destStream, 0, 0);
		}

		/// <summary>
		/// Extrace a file from the zip archive to specified file system and file path with the source file in the archive specified by its file path name.
		/// </summary>
		/// <param name="sourceFilePath">The file path name of the source file which is in the zip archive.</param>
		/// <param name="destinationFilePath">The destination file path name.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public long ExtractFile(string sourceFilePath, string destinationFilePath) {
			return CopyTo(sourceFilePath, -1, new DiskFileSystem(), destinationFilePath, 0, 0);
		}

		/// <summary>
		/// Extrace a file from the zip archive to specified file system and file path with the source file in the archive specified by its file path name.
		/// </summary>
		/// <param name="sourceFilePath">The file path name of the source file which is in the zip archive.</param>
		/// <param name="destinationFileSystem">The detination file system.</param>
		/// <param name="destinationFilePath">The destination file path name.</param>
		/// <returns>The number of bytes extracted from the archive.</returns>
		public long ExtractFile(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath) {
			return CopyTo(sourceFilePath, -1, destinationFileSystem, destinationFilePath, 0, 0);
		}
#endregion
		/// <summary>
		/// Reads a stream of characters from the file and returns the file contents.
		/// </summary>
		/// <param name="fileName">The source file which is in the archive.</param>
		/// <param name="text">Returns the reaad text file contents.</param>
		/// <returns>The number of bytes read into the file.</returns>
		public long ExtractFileToString(string fileName, out string text) {
			MemoryStream stream = new MemoryStream();
			try {
				long len = ExtractFile(fileName, stream);
				StreamReader reader = new StreamReader(stream);
				stream.Seek(0, SeekOrigin.Begin);
				text = reader.ReadToEnd();
				return len;
			} finally {
				stream.Close();
			}
		}
#endregion

		#region ExtractAll (sync)
		/// <summary>
		/// Extracts all files and directories from the archive into a local directory.
		/// </summary>
		public FileSystemTransferStatistics ExtractAll(string destinationDirectoryPath) {
			return ExtractAll(destinationDirectoryPath, FileOverwriteMode.Skip);
		}

		/// <summary>
		/// Extracts all files and directories from the archive into a local directory.
		/// </summary>
		public FileSystemTransferStatistics ExtractAll(string destinationDirectoryPath, FileOverwriteMode fileExistsAction) {
			return ExtractAll(new DiskFileSystem(), destinationDirectoryPath, fileExistsAction);
		}

		/// <summary>
		/// Extracts all files and directories from the archive into a local directory.
		/// </summary>
		public FileSystemTransferStatistics ExtractAll(string destinationDirectoryPath, TransferOptions options) {
			return ExtractAll(new DiskFileSystem(), destinationDirectoryPath, options);
		}

		/// <summary>
		/// Extracts all files and directories from the archive into a destination file system.
		/// </summary>
		public FileSystemTransferStatistics ExtractAll(FileSystem destinationFileSystem, string destinationDirectoryPath, FileOverwriteMode fileExistsAction) {
			TransferOptions options = new TransferOptions(true, true, OptionValue.Auto, null, fileExistsAction, SymlinksResolveAction.Skip);
			return ExtractAll(destinationFileSystem, destinationDirectoryPath, options);
		}

		/// <summary>
		/// Extracts all files and directories from the archive into a destination file system.
		/// </summary>
		public FileSystemTransferStatistics ExtractAll(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {
			return ExtractFiles("/", false, null, destinationFileSystem, destinationDirectoryPath, options);
		}
		#endregion

		#region ExtractFiles (sync)
		/// <summary>
		/// Extracts files and directories of the specified archive directory into a destination file system.
		/// </summary>
		public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, bool includeBaseDirectory, IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {

			return FileSystem.TransferFiles(this, archiveDirectoryPath, includeBaseDirectory, filesToExtract, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Extracts the specified files into a destination file system.
		/// </summary>
		public FileSystemTransferStatistics ExtractFiles(IEnumerable filesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {
			return ExtractFiles(null, false, filesToTransfer, destinationFileSystem, destinationDirectoryPath, options);
		}

		/// <summary>
		/// Extracts the files specified by a search file list into a local directory.
		/// </summary>
		public FileSystemTransferStatistics ExtractFiles(SearchFileList fileList, string destinationDirectoryPath) {
			return ExtractFiles(fileList, destinationDirectoryPath, new TransferOptions());
		}

		/// <summary>
		/// Extracts the files specified by a search file list into a local directory.
		/// </summary>
		public FileSystemTransferStatistics ExtractFiles(SearchFileList fileList, string destinationDirectoryPath, TransferOptions options) {
			return ExtractFiles(fileList, new DiskFileSystem(), destinationDirectoryPath, options);
		}

		/// <summary>
		/// Extracts the files specified by a search file list into a destination file system.
		/// </summary>
		public FileSystemTransferStatistics ExtractFiles(SearchFileList fileList, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {

			return FileSystem.TransferFiles(this, null, false, fileList, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, bool includeBaseDirectory, IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options) {
			return ExtractFiles(archiveDirectoryPath, includeBaseDirectory, filesToExtract, new DiskFileSystem(), destinationDirectoryPath, options);
		}

		/// <summary>
		/// Extracts the specified files into a local directory.
		/// </summary>
		public FileSystemTransferStatistics ExtractFiles(IEnumerable filesToTransfer, string destinationDirectoryPath, TransferOptions options) {
			return ExtractFiles(null, false, filesToTransfer, new DiskFileSystem(), destinationDirectoryPath, options);
		}

		/// <summary>
		/// Extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, string destinationDirectoryPath, TransferOptions options) {
			bool includeBaseDirectory = TrimDirectoryPath(ref archiveDirectoryPath);
			return ExtractFiles(archiveDirectoryPath, includeBaseDirectory, null, new DiskFileSystem(), destinationDirectoryPath, options);
		}

		/// <summary>
		/// Extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, string destinationDirectoryPath, SearchCondition searchCondition) {
			TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Skip);
			bool includeBaseDirectory = TrimDirectoryPath(ref archiveDirectoryPath);
			return ExtractFiles(archiveDirectoryPath, includeBaseDirectory, null, new DiskFileSystem(), destinationDirectoryPath, options);
		}

		/// <summary>
		/// Extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, string destinationDirectoryPath) {
			TransferOptions options = new TransferOptions(null, FileOverwriteMode.Skip);
			bool includeBaseDirectory = TrimDirectoryPath(ref archiveDirectoryPath);
			return ExtractFiles(archiveDirectoryPath, includeBaseDirectory, null, new DiskFileSystem(), destinationDirectoryPath, options);
		}
		#endregion

		#region ExtractFiles
		/// <summary>
		/// Occurs when the asynchronous extraction of files and directories from zip archive completes.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> ExtractFilesCompleted;

		/// <summary>
		/// Raises the ExtractFilesCompleted event.
		/// </summary>
		/// <param name="sender">The object that raises the event.</param>
		/// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs that contains event data.</param>
		protected virtual void OnExtractFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			var h = ExtractFilesCompleted;
			if (h != null) h(sender, e);
		}

		/// <summary>
		/// Asynchronously extracts files and directories of the specified archive directory into a specified file system.
		/// </summary>
		/// <param name="archiveDirectoryPath">The path of the archive directory the source files will be extracted from.</param>
		/// <param name="includeBaseDirectory"> true to include base directory in path of archive items; otherwise, false.</param>
		/// <param name="filesToExtract">The specific directory or file in the source directory that will be extracted. If null, then all files will be extracted.</param>
		/// <param name="destinationFileSystem">The destination file system.</param>
		/// <param name="destinationDirectoryPath">The destination directory path.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, bool includeBaseDirectory, IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState = null) {
			return ExtractFilesAsync(archiveDirectoryPath, includeBaseDirectory, filesToExtract, destinationFileSystem, destinationDirectoryPath, options, OnExtractFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously extracts the specified files into a specified file system.
		/// </summary>
		/// <param name="filesToExtract">The specific directory or file in the source directory that will be extracted. If null, then all files will be extracted.</param>
		/// <param name="destinationFileSystem">The destination file system.</param>
		/// <param name="destinationDirectoryPath">The destination directory path.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			return ExtractFilesAsync(null, false, filesToExtract, destinationFileSystem, destinationDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously extracts the specified files into a specified file system.
		/// </summary>
		/// <param name="filesToExtract">The specific directory or file in the source directory that will be extracted. If null, then all files will be extracted.</param>
		/// <param name="destinationFileSystem">The destination file system.</param>
		/// <param name="destinationDirectoryPath">The destination directory path.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState = null) {
			return ExtractFilesAsync(filesToExtract, destinationFileSystem, destinationDirectoryPath, options, OnExtractFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		/// <param name="archiveDirectoryPath">The path of the archive directory the source files will be extracted from.</param>
		/// <param name="includeBaseDirectory"> true to include base directory in path of archive items; otherwise, false.</param>
		/// <param name="filesToExtract">The specific directory or file in the source directory that will be extracted. If null, then all files will be extracted.</param>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, bool includeBaseDirectory, IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options, object userState = null) {
			return ExtractFilesAsync(archiveDirectoryPath, includeBaseDirectory, filesToExtract, destinationDirectoryPath, options, OnExtractFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously extracts the specified files into a local directory.
		/// </summary>
		/// <param name="filesToExtract">The specific directory or file in the source directory that will be extracted. If null, then all files will be extracted.</param>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			return ExtractFilesAsync(null, false, filesToExtract, destinationDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously extracts the specified files into a local directory.
		/// </summary>
		/// <param name="filesToExtract">The specific directory or file in the source directory that will be extracted. If null, then all files will be extracted.</param>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options, object userState = null) {
			return ExtractFilesAsync(filesToExtract, destinationDirectoryPath, options, OnExtractFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		/// <param name="archiveDirectoryPath">The path of the archive directory the source files will be extracted from.</param>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			bool includeBaseDirectory = TrimDirectoryPath(ref archiveDirectoryPath);
			return ExtractFilesAsync(archiveDirectoryPath, includeBaseDirectory, null, destinationDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		/// <param name="archiveDirectoryPath">The path of the archive directory the source files will be extracted from.</param>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="options">The options control the search behavior and the files transfering behavior.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, TransferOptions options, object userState = null) {
			return ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, options, OnExtractFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		/// <param name="archiveDirectoryPath">The path of the archive directory the source files will be extracted from.</param>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="searchCondition">The search condition used to filter source files.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			bool includeBaseDirectory = TrimDirectoryPath(ref archiveDirectoryPath);
			TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Skip);
			return ExtractFilesAsync(archiveDirectoryPath, includeBaseDirectory, null, destinationDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		/// <param name="archiveDirectoryPath">The path of the archive directory the source files will be extracted from.</param>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="searchCondition">The search condition used to filter source files.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, SearchCondition searchCondition, object userState = null) {
			return ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, searchCondition, OnExtractFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		/// <param name="archiveDirectoryPath">The path of the archive directory the source files will be extracted from.</param>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			bool includeBaseDirectory = TrimDirectoryPath(ref archiveDirectoryPath);
			TransferOptions options = new TransferOptions(null, FileOverwriteMode.Skip);
			return ExtractFilesAsync(archiveDirectoryPath, includeBaseDirectory, null, destinationDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously extracts files and directories of the specified archive directory into a local directory.
		/// </summary>
		/// <param name="archiveDirectoryPath">The path of the archive directory the source files will be extracted from.</param>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, object userState = null) {
			return ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, OnExtractFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously extracts files and directories into a destination file system directory from the files and directories in a ZIP archive
		/// that are specified by a search file list.
		/// </summary>
		/// <param name="fileList">The search file list.</param>
		/// <param name="destinationFileSystem">The destination file system.</param>
		/// <param name="destinationDirectoryPath">The destination directory path.</param>
		/// <param name="options">The options that control the search and files transfering.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(SearchFileList fileList, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState = null) {
			return ExtractFilesAsync(fileList, destinationFileSystem, destinationDirectoryPath, options, OnExtractFilesCompleted, userState);
		}

		/// <summary>
		/// Asynchronously extracts files and directories into a local directory from the files and directories in a ZIP archive
		/// that are specified by a search file list.
		/// </summary>
		/// <param name="fileList">The search file list.</param>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="options">The options that control the search and files transfering.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(SearchFileList fileList, string destinationDirectoryPath, TransferOptions options, object userState = null) {
			return ExtractFilesAsync(fileList, destinationDirectoryPath, options, OnExtractFilesCompleted, userState);
		}
		#endregion
		#region ExtractAll
		/// <summary>
		/// Occurs when the asynchronous extraction of all files and directories from zip archive completes.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> ExtractAllCompleted;

		/// <summary>
		/// Raises the ExtractAllCompleted event.
		/// </summary>
		/// <param name="sender">The object that raises the event.</param>
		/// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs that contains event data.</param>
		protected virtual void OnExtractAllCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			var h = ExtractAllCompleted;
			if (h != null) h(sender, e);
		}

		/// <summary>
		/// Extracts all files and directories from the ZIP archive into a destination file system.
		/// </summary>
		/// <param name="destinationFileSystem">The destination file system.</param>
		/// <param name="destinationDirectoryPath">The destination directory path.</param>
		/// <param name="options">The options that control the search and files transfering.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractAllAsync(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			destinationFileSystem.ValidatePathCanBeEmpty(destinationDirectoryPath, "destinationDirectoryPath");
			return ExtractFilesAsync(@"/", false, null, destinationFileSystem, destinationDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Extracts all files and directories from the ZIP archive into a destination file system.
		/// </summary>
		/// <param name="destinationFileSystem">The destination file system.</param>
		/// <param name="destinationDirectoryPath">The destination directory path.</param>
		/// <param name="options">The options that control the search and files transfering.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractAllAsync(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState = null) {
			return ExtractAllAsync(destinationFileSystem, destinationDirectoryPath, options, OnExtractAllCompleted, userState);
		}

		/// <summary>
		/// Extracts all files and directories from the ZIP archive.
		/// </summary>
		/// <param name="destinationFileSystem">The destination file system.</param>
		/// <param name="destinationDirectoryPath">The destination directory path.</param>
		/// <param name="fileExistsAction">The action of how to treat files which already exist.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractAllAsync(FileSystem destinationFileSystem, string destinationDirectoryPath, FileOverwriteMode fileExistsAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			TransferOptions options = new TransferOptions(true, true, OptionValue.Auto, null, fileExistsAction, SymlinksResolveAction.Skip);
			return ExtractAllAsync(destinationFileSystem, destinationDirectoryPath, options, callback, userState);
		}
		/// <summary>
		/// Extracts all files and directories from the ZIP archive.
		/// </summary>
		/// <param name="destinationFileSystem">The destination file system.</param>
		/// <param name="destinationDirectoryPath">The destination directory path.</param>
		/// <param name="fileExistsAction">The action of how to treat files which already exist.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractAllAsync(FileSystem destinationFileSystem, string destinationDirectoryPath, FileOverwriteMode fileExistsAction, object userState = null) {
			return ExtractAllAsync(destinationFileSystem, destinationDirectoryPath, fileExistsAction, OnExtractAllCompleted, userState);
		}

		/// <summary>
		/// Extracts all files and directories from the ZIP archive into a local directory.
		/// </summary>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="options">The options that control the search and files transfering.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			return ExtractAllAsync(new DiskFileSystem(), destinationDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Extracts all files and directories from the ZIP archive into a local directory.
		/// </summary>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="options">The options that control the search and files transfering.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, TransferOptions options, object userState = null) {
			return ExtractAllAsync(destinationDirectoryPath, options, OnExtractAllCompleted, userState);
		}

		/// <summary>
		/// Extracts all files and directories from the ZIP archive into a local directory.
		/// </summary>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="fileExistsAction">The action of how to treat files which already exist.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, FileOverwriteMode fileExistsAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			TransferOptions options = new TransferOptions(true, true, OptionValue.Auto, null, fileExistsAction, SymlinksResolveAction.Skip);
			return ExtractAllAsync(destinationDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Extracts all files and directories from the ZIP archive into a local directory.
		/// </summary>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="fileExistsAction">The action of how to treat files which already exist.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, FileOverwriteMode fileExistsAction, object userState = null) {
			return ExtractAllAsync(destinationDirectoryPath, fileExistsAction, OnExtractAllCompleted, userState);
		}

		/// <summary>
		/// Extracts all files and directories from the ZIP archive into a local directory.
		/// </summary>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="callback">The delegate, containing a method to be called when the transfering completes.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) {
			return ExtractAllAsync(destinationDirectoryPath, FileOverwriteMode.Skip, callback, userState);
		}

		/// <summary>
		/// Extracts all files and directories from the ZIP archive into a local directory.
		/// </summary>
		/// <param name="destinationDirectoryPath">The local directory path.</param>
		/// <param name="userState">An object which can be used to identify this particular asynchronous task, and can be retrieved
		/// through the UserState property of the appropriate asynchronous event argument.</param>
		/// <returns>The statistics of extracting files and directories.</returns>
		public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, object userState = null) {
			return ExtractAllAsync(destinationDirectoryPath, OnExtractAllCompleted, userState);
		}
#endregion

		public override char[] DirectorySeparators {
			get {
				return FileSystemPath.DefaultDirectorySeparators;
			}
		}

		public override char[] InvalidPathChars {
			get {
				return FileSystemPath.invalidPathChars;
			}
		}

	}
}
