using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Text;
using System.Threading.Tasks;

using ComponentPro.IO;

namespace ComponentPro.Compression
{
	/// <summary>
	/// Compresses items into, or extracts items from, a zip archive that is written or read sequentially through a stream.
	/// </summary>
	public class RealTimeZip : FileSystem
	{
		private const int Reserved = 222;

		private AsyncOperation _asyncOperation;
		private System.IO.Stream _compressedStream;
		private readonly int _codePage;
		private byte[] _pendingBytes;
		private uint _crc;
		private c_Y7 _currentItem;
		private System.IO.Stream _destinationStream;
		private int _itemCount;
		private c_Y7 _lastItem;
		private ArchiveItemInfo _lastItemInfo;
		private bool _cancelled;
		private string _comment;
		private readonly byte _compressionLevelValue;
		private c_X7 _archive;
		private bool _opened;
		private long _position;
		private Zip64Mode _zip64Mode;
		private CompressionLevel _compressionLevel;
		private bool _createMode;
		private EncryptionAlgorithm _encryptionAlgorithm;
		private ushort _compressionMethod;
		private string _password;
		private string _currentDirectory;
		private bool _useUnicodeFileNameExtraField;

		#region public AddFiles
		public FileSystemTransferStatistics AddFiles(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
		{
			c_ELK();
			c_W5.c_FLK(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToAdd, archiveDirectoryPath, options, 0);
			return c_THA(sourceFileSystem, sourceDirectoryPath, sourceFilesToAdd, this, archiveDirectoryPath, options, 0, false, c_FAA);
		}

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
		{
			c_ELK();
			FileSystem localFileSystem = new DiskFileSystem();
			c_W5.c_FLK(localFileSystem, localDirectoryPath, "localDirectoryPath", sourceFilesToAdd, archiveDirectoryPath, options, 0);
			return c_THA(localFileSystem, localDirectoryPath, sourceFilesToAdd, this, archiveDirectoryPath, options, 0, false, c_FAA);
		}
        
        public FileSystemTransferStatistics AddFiles(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            return AddFiles(null, sourceFilesToAdd, archiveDirectoryPath, options);
        }

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options)
		{
            return AddFiles(localDirectoryPath, null, archiveDirectoryPath, options);
		}

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, string searchPattern)
		{
            TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
			return AddFiles(localDirectoryPath, null, archiveDirectoryPath, options);
		}
        
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition)
        {
            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return AddFiles(localDirectoryPath, null, archiveDirectoryPath, options);
        }

		public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath)
		{
            TransferOptions options = new TransferOptions(true, RecursionMode.Full, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
			return AddFiles(localDirectoryPath, null, archiveDirectoryPath, options);
		}

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, bool recursive)
		{
			TransferOptions options = new TransferOptions();
			options.FileExistsResolveAction = FileExistsResolveAction.Overwrite;
			options.Recursive = recursive ? RecursionMode.Full : RecursionMode.None;
			return AddFiles(localDirectoryPath, null, _currentDirectory, options);
		}

	
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath)
		{
			return AddFiles(localDirectoryPath, _currentDirectory);
		}
		#endregion

		#region public Add
        public FileSystemTransferStatistics Add(string localFileOrDirectoryPath, bool recursive)
        {
            return Add(localFileOrDirectoryPath, _currentDirectory, recursive);
        }

        public FileSystemTransferStatistics Add(string localFileOrDirectoryPath, string archiveDirectoryPath, bool recursive)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Full : RecursionMode.None, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return Add(localFileOrDirectoryPath, archiveDirectoryPath, options);
        }

        public FileSystemTransferStatistics Add(string localFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            c_ELK();
            FileSystem localFileSystem = new DiskFileSystem();
            c_W5.c_GLK(localFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath", archiveDirectoryPath, options, 0);
            string directoryPath, localFileName;
			FileSystemPath.c_KAA(localFileOrDirectoryPath, localFileSystem.DirectorySeparators, out directoryPath, out localFileName);
            return c_THA(localFileSystem, directoryPath, string.IsNullOrEmpty(localFileName) ? null : new object[] { localFileName }, this, archiveDirectoryPath, options, 0, false, c_FAA);
        }

        public FileSystemTransferStatistics Add(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive)
        {
            return Add(sourceFileSystem, sourceFileOrDirectoryPath, _currentDirectory, recursive);
        }

        public FileSystemTransferStatistics Add(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, bool recursive)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Full : RecursionMode.None, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return Add(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, options);
        }

        public FileSystemTransferStatistics Add(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options)
		{
			c_ELK();
			c_W5.c_GLK(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath", archiveDirectoryPath, options, 0);
			string directoryPath, localFileName;
            FileSystemPath.c_KAA(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out directoryPath, out localFileName);
			return c_THA(sourceFileSystem, directoryPath, string.IsNullOrEmpty(localFileName) ? null : new object[] { localFileName }, this, archiveDirectoryPath, options, 0, false, c_FAA);
		}

		#endregion

		#region AddFilesAsync
		/// <summary>
		/// Occurs after a AddFilesAsync call has been completed.
		/// </summary>
		[Description("Occurs after a AddFilesAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> AddFilesCompleted;

		/// <summary>
		/// Raises the add files completed event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
		protected virtual void OnAddFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			if(AddFilesCompleted != null)
			{
				AddFilesCompleted(sender, e);
			}
		}

		/// <summary>
		/// Adds files from a source file system to the archive asynchronously.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system to use to obtain items to add.</param>
		/// <param name="sourceDirectoryPath">Directory in the <paramref name="sourceFileSystem"/> to be archived.</param>
		/// <param name="sourceFilesToAdd">A list of files in the <paramref name="sourceDirectoryPath"/> to archive. If null, all files in the <paramref name="sourceDirectoryPath"/> directory will be archived.</param>
		/// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
		/// <param name="options">Options for the transfer operation.</param>		
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return AddFilesAsyncCore(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToAdd, archiveDirectoryPath, options, callback, userState);
		}
        private Task<FileSystemTransferStatistics> AddFilesAsyncCore(FileSystem sourceFileSystem, string sourceDirectoryPath, string parameterName, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            c_ELK();
            c_W5.c_FLK(sourceFileSystem, sourceDirectoryPath, parameterName, sourceFilesToAdd, archiveDirectoryPath, options, 0);

            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, FileSystem.c_LHA, 0, new object[] { sourceFileSystem, sourceDirectoryPath, sourceFilesToAdd, this, archiveDirectoryPath, options });

		}

		/// <summary>
		/// Adds files from a local directory to the archive asynchronously.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system to use to obtain items to add.</param>
		/// <param name="sourceDirectoryPath">Directory in the <paramref name="sourceFileSystem"/> to be archived.</param>
        /// <param name="sourceFilesToAdd">A list of files in the <paramref name="sourceDirectoryPath"/> to archive. If null, all files in the <paramref name="sourceDirectoryPath"/> directory will be archived.</param>
		/// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
		/// <param name="options">Options for the transfer operation.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
		public Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState)
		{
			return AddFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
		}

		/// <summary>
        /// Adds files from a local directory to the current directory asynchronously.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system to use to obtain items to add.</param>
		/// <param name="sourceDirectoryPath">Directory in the <paramref name="sourceFileSystem"/> to be added.</param>
        /// <param name="sourceFilesToAdd">A list of files in the <paramref name="sourceDirectoryPath"/> to archive. If null, all files in the <paramref name="sourceDirectoryPath"/> directory will be archived.</param>
		/// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="options">Options for the transfer operation.</param>
		public Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            return AddFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, null);
		}

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="sourceFilesToAdd">A list of files in the <paramref name="localDirectoryPath"/> to archive. If null, all files in the <paramref name="localDirectoryPath"/> directory will be archived.</param>
		/// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
		/// <param name="options">Options for the transfer operation.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
            return AddFilesAsyncCore(new DiskFileSystem(), localDirectoryPath, "localDirectoryPath", sourceFilesToAdd, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="sourceFilesToAdd">A list of files in the <paramref name="localDirectoryPath"/> to archive. If null, all files in the <paramref name="localDirectoryPath"/> directory will be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
		/// <param name="options">Options for the transfer operation.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return AddFilesAsync(localDirectoryPath, sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
        }

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="sourceFilesToAdd">A list of files in the <paramref name="localDirectoryPath"/> to archive. If null, all files in the <paramref name="localDirectoryPath"/> directory will be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="options">Options for the transfer operation.</param>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            return AddFilesAsync(localDirectoryPath, sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, null);
		}

        /// <summary>
        /// Adds files from an IFileInfo collection to the archive asynchronously.
        /// </summary>
        /// <param name="sourceFilesToAdd">A list of files in the local file system to archive.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="options">Options for the transfer operation.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return AddFilesAsync(null as string, sourceFilesToAdd, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Adds files from an IFileInfo collection to the archive asynchronously.
        /// </summary>
        /// <param name="sourceFilesToAdd">A list of files in the local file system to archive.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="options">Options for the transfer operation.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return AddFilesAsync(null as string, sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Adds files from an IFileInfo collection to the archive asynchronously.
        /// </summary>
        /// <param name="sourceFilesToAdd">A list of files in the local file system to archive.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="options">Options for the transfer operation.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            return AddFilesAsync(null as string, sourceFilesToAdd, archiveDirectoryPath, options);
        }


		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
		/// <param name="options">Options for the transfer operation.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return AddFilesAsync(localDirectoryPath, null as IEnumerable, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="options">Options for the transfer operation.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
		}

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
		/// <param name="options">Options for the transfer operation.</param>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, options, OnAddFilesCompleted, null);
		}

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
		/// <param name="searchPattern">Specifies types of files to archive. Use wildcards and ';' character to filter files to archive.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
            TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
            return AddFilesAsync(localDirectoryPath, null as System.Collections.IEnumerable, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
		/// <param name="searchPattern">Specifies types of files to archive. Use wildcards and ';' character to filter files to archive.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, string searchPattern, object userState)
		{
			return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchPattern, OnAddFilesCompleted, userState);
		}

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
		/// <param name="searchPattern">Specifies types of files to archive. Use wildcards and ';' character to filter files to archive.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, string searchPattern)
		{
			return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchPattern, OnAddFilesCompleted, null);
		}
        
        /// <summary>
        /// Adds files from a local directory to the archive asynchronously.
        /// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="searchCondition">Specifies files to archive.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return AddFilesAsync(localDirectoryPath, null as System.Collections.IEnumerable, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Adds files from a local directory to the archive asynchronously.
        /// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="searchCondition">Specifies files to archive.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition, object userState)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchCondition, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Adds files from a local directory to the archive asynchronously.
        /// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="searchCondition">Specifies files to archive.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchCondition, OnAddFilesCompleted, null);
        }

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
            TransferOptions options = new TransferOptions(true, RecursionMode.Full, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return AddFilesAsync(localDirectoryPath, null as IEnumerable, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, object userState)
		{
			return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, OnAddFilesCompleted, userState);
		}

        /// <summary>
        /// Adds files from a local directory to the archive asynchronously.
        /// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, OnAddFilesCompleted, null);
        }

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="recursive">true to search directory recursively; otherwise, false.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions();
            options.FileExistsResolveAction = FileExistsResolveAction.Overwrite;
            options.Recursive = recursive ? RecursionMode.Full : RecursionMode.None;
            return AddFilesAsync(localDirectoryPath, null as IEnumerable, _currentDirectory, options, callback, userState);
        }

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="recursive">true to search directory recursively; otherwise, false.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive, object userState)
        {
            return AddFilesAsync(localDirectoryPath, recursive, OnAddFilesCompleted, userState);
        }

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="recursive">true to search directory recursively; otherwise, false.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive)
		{
            return AddFilesAsync(localDirectoryPath, recursive, OnAddFilesCompleted, null);
		}

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return AddFilesAsync(localDirectoryPath, _currentDirectory, callback, userState);
		}

		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, object userState)
		{
			return AddFilesAsync(localDirectoryPath, OnAddFilesCompleted, userState);
		}
		
		/// <summary>
        /// Adds files from a local directory to the archive asynchronously.
		/// </summary>
        /// <param name="localDirectoryPath">Directory in the local file system to be archived.</param>
		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath)
		{
			return AddFilesAsync(localDirectoryPath, OnAddFilesCompleted, null);
		}
		#endregion

		#region AddAsync
		/// <summary>
		/// Occurs after a AddAsync call has been completed.
		/// </summary>
		[Description("Occurs after a AddAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> AddCompleted;

		/// <summary>
		/// Raises the Add completed event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
		protected virtual void OnAddCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			if(AddCompleted != null)
			{
				AddCompleted(sender, e);
			}
		}

		/// <summary>
        /// Adds local file or directory to the archive asynchronously.
		/// </summary>
        /// <param name="localFileOrDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="recursive">true to search directory recursively; otherwise, false.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return AddAsync(localFileOrDirectoryPath, _currentDirectory, recursive, callback, userState);
        }

		/// <summary>
        /// Adds local file or directory to the archive asynchronously.
		/// </summary>
        /// <param name="localFileOrDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="recursive">true to search directory recursively; otherwise, false.</param>
        /// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, bool recursive, object userState)
        {
            return AddAsync(localFileOrDirectoryPath, _currentDirectory, recursive, OnAddCompleted, userState);
        }

		/// <summary>
        /// Adds local file or directory to the archive asynchronously.
		/// </summary>
        /// <param name="localFileOrDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="recursive">true to search directory recursively; otherwise, false.</param>
		public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, bool recursive)
        {
            return AddAsync(localFileOrDirectoryPath, _currentDirectory, recursive, OnAddCompleted, null);
		}

		/// <summary>
        /// Adds local file or directory to the archive asynchronously.
		/// </summary>
        /// <param name="localFileOrDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="recursive">true to search directory recursively; otherwise, false.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Full : RecursionMode.None, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return AddAsync(localFileOrDirectoryPath, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
        /// Adds local file or directory to the archive asynchronously.
		/// </summary>
        /// <param name="localFileOrDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="recursive">true to search directory recursively; otherwise, false.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
		public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, bool recursive, object userState)
        {
            return AddAsync(localFileOrDirectoryPath, archiveDirectoryPath, recursive, OnAddCompleted, userState);
		}

		/// <summary>
        /// Adds local file or directory to the archive asynchronously.
		/// </summary>
        /// <param name="localFileOrDirectoryPath">Directory in the local file system to be archived.</param>
        /// <param name="archiveDirectoryPath">Directory in the archive in which files will be added. Use "/" to specify the root directory of the archive.</param>
        /// <param name="recursive">true to search directory recursively; otherwise, false.</param>
		public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, bool recursive)
        {
            return AddAsync(localFileOrDirectoryPath, archiveDirectoryPath, recursive, OnAddCompleted, null);
		}

        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return AddAsyncCore(new DiskFileSystem(), localFileOrDirectoryPath, "localFileOrDirectoryPath", archiveDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return AddAsync(localFileOrDirectoryPath, archiveDirectoryPath, options, OnAddCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            return AddAsync(localFileOrDirectoryPath, archiveDirectoryPath, options, OnAddCompleted, null);
        }

        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, _currentDirectory, recursive, callback, userState);
        }

        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive, object userState)
        {
            return AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, recursive, OnAddCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive)
        {
            return AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, recursive, OnAddCompleted, null);
        }

        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Full : RecursionMode.None, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, bool recursive, object userState)
        {
            return AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, recursive, OnAddCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, bool recursive)
        {
            return AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, recursive, OnAddCompleted, null);
        }

        private Task<FileSystemTransferStatistics> AddAsyncCore(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string parameterName, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            c_ELK();
            c_W5.c_GLK(sourceFileSystem, sourceFileOrDirectoryPath, parameterName, archiveDirectoryPath, options, 0);
            string directoryPath, localFileName;
            FileSystemPath.c_KAA(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out directoryPath, out localFileName);

            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, FileSystem.c_LHA, 0, new object[] { sourceFileSystem, directoryPath, string.IsNullOrEmpty(localFileName) ? null : new object[] { localFileName }, this, archiveDirectoryPath, options });

		}

        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return AddAsyncCore(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath", archiveDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, options, OnAddCompleted, userState);
		}

        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            return AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, options, OnAddCompleted, null);
		}
		#endregion

		internal override AsyncOperation c_FAA {
			get { return _asyncOperation; }
			set { _asyncOperation = value; }
		}

		/// <summary>
		/// Dispatch target for the async wrappers. The ids must match AsyncMethod: CloseAsync
		/// passes 0, AddFileAsync with a path passes 1, and AddFileAsync with a stream passes 2.
		/// </summary>
		private static object ExecuteAsyncMethod(object instance, AsyncOperation asyncOp, int methodId, params object[] args)
		{
			RealTimeZip zip = (RealTimeZip)instance;
			switch((RealTimeZip.AsyncMethod)methodId)
			{
				case AsyncMethod.Close:
					zip.Close();
					return null;
				case AsyncMethod.AddFileFromPath:
					return zip.AddFile((string)args[0], (string)args[1], (string)args[2]);
				case AsyncMethod.AddFileFromStream:
					return zip.AddFile((Stream)args[0], (string)args[1], (string)args[2]);
				case AsyncMethod.AddFiles:
					return zip.AddFiles((FileSystem)args[0], (string)args[1], (IEnumerable)args[2], (string)args[3], (TransferOptions)args[4]);
				default:
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "RealTimeZip"));
			}
		}

		#region CloseAsync
		/// <summary>
		/// Occurs when an asynchronous CloseAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous CloseAsync operation completes.")]
		public event AsyncCompletedEventHandler CloseCompleted;

		/// <summary>
		/// Raises the Close completed event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
		protected virtual void OnCloseCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if(CloseCompleted != null)
			{
				CloseCompleted(sender, e);
			}
		}

		/// <summary>
		/// Closes current archive asynchronously.
		/// </summary>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task CloseAsync(AsyncCompletedEventHandler callback, object userState)
		{
            return c_RU.c_WHA(this, callback, userState, ExecuteAsyncMethod, 0, new object[0]);
		}

		/// <summary>
		/// Closes current archive asynchronously.
		/// </summary>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task CloseAsync(object userState)
		{
			return CloseAsync(OnCloseCompleted, userState);
		}

		/// <summary>
		/// Closes current archive asynchronously.
		/// </summary>
        public Task CloseAsync()
		{
			return CloseAsync(OnCloseCompleted, null);
		}
		#endregion
		
		#region AddFileAsync

		/// <summary>
		/// Occurs when an asynchronous AddFileAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous AddFileAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<long> AddFileCompleted;

		/// <summary>
		/// Raises the AddFile completed event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
		protected virtual void OnAddFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			if(AddFileCompleted != null)
			{
				AddFileCompleted(sender, e);
			}
		}

		/// <summary>
		/// Adds file from the local file system to the archive asynchronously.
		/// </summary>
		/// <param name="localFilePath">Path of the local file to be added.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> AddFileAsync(string localFilePath, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
            return AddFileAsync(localFilePath, archiveItemName, null, callback, userState);
		}

		/// <summary>
		/// Adds file from the local file system to the archive asynchronously.
		/// </summary>
		/// <param name="localFilePath">Path of the local file to be added.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> AddFileAsync(string localFilePath, string archiveItemName, object userState)
		{
			return AddFileAsync(localFilePath, archiveItemName,  OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Adds file from the local file system to the archive asynchronously.
		/// </summary>
		/// <param name="localFilePath">Path of the local file to be added.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
        public Task<long> AddFileAsync(string localFilePath, string archiveItemName)
		{
			return AddFileAsync(localFilePath, archiveItemName, OnAddFileCompleted, null);
		}

		/// <summary>
		/// Adds file from the local file system to the archive asynchronously.
		/// </summary>
		/// <param name="localFilePath">Path of the local file to be added.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="comment">Comment for the archived file.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> AddFileAsync(string localFilePath, string archiveItemName, string comment, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			FileSystemPath.ValidateLocalPath(localFilePath, "localFilePath");
			c_KDA(archiveItemName, "archiveItemName");
			
			return c_RU.c_WHA<long>(this, callback, userState, ExecuteAsyncMethod, 1, new object[] { localFilePath, archiveItemName, comment });
		}

		/// <summary>
		/// Adds file from the local file system to the archive asynchronously.
		/// </summary>
		/// <param name="localFilePath">Path of the local file to be added.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="comment">Comment for the archived file.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> AddFileAsync(string localFilePath, string archiveItemName, string comment, object userState)
		{
			return AddFileAsync(localFilePath, archiveItemName, comment, OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Adds file from the local file system to the archive asynchronously.
		/// </summary>
		/// <param name="localFilePath">Path of the local file to be added.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="comment">Comment for the archived file.</param>
        public Task<long> AddFileAsync(string localFilePath, string archiveItemName, string comment)
		{
			return AddFileAsync(localFilePath, archiveItemName, comment, OnAddFileCompleted, null);
		}

		/// <summary>
		/// Adds file from the specified source stream to the archive asynchronously.
		/// </summary>
		/// <param name="sourceStream">Source stream of the archive.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param> 
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> AddFileAsync(Stream sourceStream, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return AddFileAsync(sourceStream, archiveItemName, null, callback, userState);
		}

		/// <summary>
		/// Adds file from the specified source stream to the archive asynchronously.
		/// </summary>
		/// <param name="sourceStream">Source stream of the archive.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> AddFileAsync(Stream sourceStream, string archiveItemName, object userState)
		{
			return AddFileAsync(sourceStream, archiveItemName, OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Adds file from the specified source stream to the archive asynchronously.
		/// </summary>
		/// <param name="sourceStream">Source stream of the archive.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
        public Task<long> AddFileAsync(Stream sourceStream, string archiveItemName)
		{
			return AddFileAsync(sourceStream, archiveItemName, OnAddFileCompleted, null);
		}

		/// <summary>
		/// Adds file from the specified source stream to the archive asynchronously.
		/// </summary>
		/// <param name="sourceStream">Source stream of the archive.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="comment">Comment for the archived file.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> AddFileAsync(Stream sourceStream, string archiveItemName, string comment, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			c_KDA(archiveItemName, "archiveItemName");
			if(sourceStream == null)
			{
				throw new ArgumentNullException("sourceStream");
			}
			return c_RU.c_WHA<long>(this, callback, userState, ExecuteAsyncMethod, 2, new object[] { sourceStream, archiveItemName, comment });
		}

		/// <summary>
		/// Adds file from the specified source stream to the archive asynchronously.
		/// </summary>
		/// <param name="sourceStream">Source stream of the archive.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="comment">Comment for the archived file.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> AddFileAsync(Stream sourceStream, string archiveItemName, string comment, object userState)
		{
			return AddFileAsync(sourceStream, archiveItemName, comment, OnAddFileCompleted, userState);
		}

		/// <summary>
		/// Adds file from the specified source stream to the archive asynchronously.
		/// </summary>
		/// <param name="sourceStream">Source stream of the archive.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="comment">Comment for the archived file.</param>
        public Task<long> AddFileAsync(Stream sourceStream, string archiveItemName, string comment)
		{
			return AddFileAsync(sourceStream, archiveItemName, comment, OnAddFileCompleted, null);
		}
		#endregion

		#region ExtractFileAsync

		/// <summary>
		/// Occurs when an asynchronous ExtractFileAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ExtractFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> ExtractFileCompleted;

		/// <summary>
		/// Raises the ExtractFile completed event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnExtractFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			if(ExtractFileCompleted != null)
			{
				ExtractFileCompleted(sender, e);
			}
		}

		/// <summary>
		/// Extracts a file to the outputFile asynchronously.
		/// </summary>
		/// <param name="outputFile">File system file to extract.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> ExtractFileAsync(string outputFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			c_ELK();
			if(_lastItem == null)
			{
				throw new ZipException("Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
			}
			ProgressFileItem progressItem = FileSystemTransferStatistics.c_VAA(c_FAA, this, _lastItemInfo, null, null, 0, new DiskFileSystem(), null, outputFile, null, 0, -1);
			return c_RU.c_WHA<long>(this, callback, userState, FileSystem.c_LHA, 24, new object[] { progressItem, null });
		}

		/// <summary>
		/// Extracts a file to the outputFile asynchronously.
		/// </summary>
		/// <param name="outputFile">File system file to extract.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> ExtractFileAsync(string outputFile, object userState)
		{
			return ExtractFileAsync(outputFile, OnExtractFileCompleted, userState);
		}

		/// <summary>
		/// Extracts a file to the outputFile asynchronously.
		/// </summary>
		/// <param name="outputFile">File system file to extract.</param>
        public Task<long> ExtractFileAsync(string outputFile)
		{
			return ExtractFileAsync(outputFile, OnExtractFileCompleted, null);
		}

		/// <summary>
		/// Extracts a file to the destination stream asynchronously.
		/// </summary>
		/// <param name="destinationStream">Destination stream for the extraction operation.</param>
		/// <param name="callback">The method to be called when the asynchronous operation completes.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> ExtractFileAsync(Stream destinationStream, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			c_ELK();
			if(destinationStream == null)
			{
				throw new ArgumentNullException("destinationStream");
			}
			if(_lastItem == null)
			{
				throw new ZipException("Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
			}
			ProgressFileItem progressItem = FileSystemTransferStatistics.c_VAA(c_FAA, this, _lastItemInfo, null, null, 0, null, null, null, destinationStream, 0, -1);
			return c_RU.c_WHA<long>(this, callback, userState, FileSystem.c_LHA, 24, new object[] { progressItem, null });
		}

		/// <summary>
		/// Extracts a file to the destination stream asynchronously.
		/// </summary>
		/// <param name="destinationStream">Destination stream for the extraction operation.</param>
		/// <param name="userState">The object passed to the method specified in <paramref name="callback"/>.</param>
        public Task<long> ExtractFileAsync(Stream destinationStream, object userState)
		{
			return ExtractFileAsync(destinationStream, OnExtractFileCompleted, userState);
		}

		/// <summary>
		/// Extracts a file to the destination stream asynchronously.
		/// </summary>
		/// <param name="destinationStream">Destination stream for the extraction operation.</param>
        public Task<long> ExtractFileAsync(Stream destinationStream)
		{
			return ExtractFileAsync(destinationStream, OnExtractFileCompleted, null);
		}
		#endregion

		/// <summary>
		/// Adds file from the local file system to the archive.
		/// </summary>
		/// <param name="localFilePath">Path of the local file to be added.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <returns>Number of bytes compressed.</returns>
		/// <seealso cref="AddFileAsync(string,string)" />
		public long AddFile(string localFilePath, string archiveItemName)
		{
			return AddFile(localFilePath, archiveItemName, string.Empty);
		}

		/// <summary>
		/// Adds file from the local file system to the archive.
		/// </summary>
		/// <param name="localFilePath">Path of the local file to be added.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="comment">Comment for the archived file.</param>
		/// <returns>Number of bytes compressed.</returns>
		/// <seealso cref="AddFileAsync(string,string,string)" />
		public long AddFile(string localFilePath, string archiveItemName, string comment)
		{
			c_ELK();
			EnsureCompressionMode("AddFile");
			FileSystemPath.ValidateLocalPath(localFilePath, "localFilePath");
			c_KDA(archiveItemName, "archiveItemName");
			
            ProgressFileItem progressItem = FileSystemTransferStatistics.c_VAA(c_FAA, new DiskFileSystem(), null, localFilePath, null, 0, this, null, archiveItemName, null, 0, -1);
			progressItem.Tag = comment;
			return c_WAA(progressItem, c_FAA);
		}

		/// <summary>
		/// Adds file from the specified source stream to the archive.
		/// </summary>
		/// <param name="sourceStream">Source stream of the archive.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <returns>Number of bytes compressed.</returns>
		/// <seealso cref="AddFileAsync(Stream,string)" />
		public long AddFile(Stream sourceStream, string archiveItemName)
		{
			return AddFile(sourceStream, archiveItemName, string.Empty);
		}

		/// <summary>
		/// Adds file from the specified source stream to the archive.
		/// </summary>
		/// <param name="sourceStream">Source stream of the archive.</param>
		/// <param name="archiveItemName">Name of the file in the archive file system.</param>
		/// <param name="fileComment">Comment for the archived file.</param>
		/// <returns>Number of bytes compressed.</returns>
		/// <seealso cref="AddFileAsync(Stream,string,string)" />
		public long AddFile(Stream sourceStream, string archiveItemName, string fileComment)
		{
			c_ELK();
			EnsureCompressionMode("AddFile");
			c_KDA(archiveItemName, "archiveItemName");
			if(sourceStream == null)
			{
				throw new ArgumentNullException("sourceStream");
			}
			ProgressFileItem progressItem = FileSystemTransferStatistics.c_VAA(c_FAA, null, null, null, sourceStream, 0, this, null, archiveItemName, null, 0, -1);
			progressItem.Tag = fileComment;
			return c_WAA(progressItem, c_FAA);
		}

        /// <summary>
        /// Registers a new entry for sourceStream in the archive's directory and throws if the name
        /// is already present. The entry is added to the directory before its data is written, so a
        /// failed write still leaves it listed.
        /// </summary>
        private c_Y7 CreateDirectoryItem(AbstractFileInfo sourceInfo, string archiveItemName, System.IO.Stream sourceStream, string comment)
        {
            c_Y7 item = (c_Y7)_archive.c_RSM.c_CSK(archiveItemName);
            if(item != null)
            {
                throw new ZipException(string.Format(@"File '{0}' already exists.", archiveItemName), ZipExceptionStatus.FileAlreadyExists);
            }
            item = new c_Y7();
            _archive.c_RSM.c_TNB(item);
            InitializeDirectoryItem(item);
            item.c_CRK = sourceStream;
            item.c_FRK = 0;
            // The length must be readable, so sourceStream has to support Length.
            item.c_NQK = sourceStream.Length;
            item.c_DRK = sourceInfo.Attributes;
            ushort dosTime, dosDate;
            c_M7.c_CUK(sourceInfo.LastWriteTime, out dosTime, out dosDate);
            item.c_XUM = dosTime;
            item.c_YUM = dosDate;
            item.c_CQK = archiveItemName;
            item.c_AOC = comment;
            return item;
        }

        /// <summary>
        /// Compresses sourceStream into outputStream block by block. It returns false if a block
        /// fails to compress or write, or if the bytes compressed differ from the bytes read. When
        /// encrypting, the cipher header is written first and the trailer last. Both count toward
        /// compressedSize and so toward the stored compressed size.
        /// </summary>
        private bool CompressStream(ProgressFileItem progressItem, bool encrypt, c_Y7 item, int bufferSize, System.IO.Stream sourceStream, System.IO.Stream outputStream, int firstByte, ref long bytesRead, ref long compressedSize, ref uint crc)
        {
            if(item == null)
            {
                throw new ArgumentNullException("directoryItem");
            }
            if(sourceStream == null)
            {
                throw new ArgumentNullException("compressedStream");
            }
            if(outputStream == null)
            {
                throw new ArgumentNullException("fileStream");
            }
            long count;
            long blockSize = 0;
            long totalRead = 0;
            byte[] inputBuffer = new byte[bufferSize];
            // The output buffer is 10% larger than the input buffer to leave room for blocks that
            // grow when compressed, such as data that is already compressed.
            byte[] outputBuffer = new byte[(long)(1.1 * bufferSize)];
            c_Y5 compressor = c_X5.c_B6K((CompressionMethod)item.c_EVM, item.c_SCM, c_Y9.A, true, progressItem, false);
            c_C8 cipher = null;
            if(encrypt)
            {
                // For encryption algorithms that c_FVM accepts, the stored CRC is cleared to 0
                // before the cipher header is built.
                if(c_A8.c_FVM(item.c_Y5D))
                {
                    item.c_GVM = 0;
                }
                cipher = c_A8.c_HVM(item.c_Y5D, item);
                // PkzipClassic is rejected here as well, since entries are encrypted only by the
                // other algorithms.
                if(item.c_Y5D == EncryptionAlgorithm.PkzipClassic)
                {
                    throw new ZipException(string.Format(@"Unknown encryption method in file '{0}'.", item.c_CQK), ZipExceptionStatus.InvalidOperation);
                }
                cipher.c_CED(c_H8.A, item);
                cipher.c_SLC(item.c_FDB);
                compressedSize += cipher.c_JVM();
                WriteToStream(cipher.c_KVM(), 0, cipher.c_JVM(), outputStream);
                if(_cancelled)
                {
                    return false;
                }
            }
            do
            {
                // WriteItem already read one byte to find out whether the source is empty. That
                // byte is put back at the front of the first block so the data is complete.
                if(firstByte >= 0)
                {
                    count = 1;
                    inputBuffer[0] = (byte)firstByte;
                    count += sourceStream.Read(inputBuffer, 1, bufferSize - 1);
                    firstByte = -1;
                }
                else
                {
                    count = sourceStream.Read(inputBuffer, 0, bufferSize);
                }

                if(count == 0)
                {
                    break;
                }

                // The buffer is filled completely unless the source ends. The do-while below
                // relies on a short block meaning end of data; a short read from a network stream
                // in mid-file would otherwise end compression early.
                while(bufferSize - count > 0)
                {
                    int read = sourceStream.Read(inputBuffer, (int)count, (int)(bufferSize - count));
                    if(read == 0)
                    {
                        break;
                    }
                    count += read;
                }
                totalRead += count;
                FileSystemProgressEventArgs progressArgs = new FileSystemProgressEventArgs(c_FAA, TransferState.FileCompressed, totalRead, count, progressItem);
                FileSystemProgressEventArgs.c_UFA(progressArgs);
                // On cancel, this block is taken out of totalRead, so the stored sizes cover only
                // the data actually written.
                if(_cancelled)
                {
                    totalRead -= count;
                    break;
                }
                try
                {
                    c_Z8.c_CCM(inputBuffer, (uint)count, ref crc);
                    // The final flag is true whenever the block is shorter than the buffer, which
                    // signals the compressor to flush its end-of-data marker.
                    if(!compressor.c_F6K((uint)bufferSize, count, !(count == bufferSize), inputBuffer, ref blockSize, ref outputBuffer))
                    {
                        throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
                    }
                    bytesRead += count;
                    if(encrypt)
                    {
                        cipher.c_MVM(outputBuffer, 0, (int)blockSize, outputBuffer, 0);
                    }
                }
                catch
                {
                    compressor.c_ZDB();
                    return false;
                }
                if(!WriteToStream(outputBuffer, 0, (int)blockSize, outputStream))
                {
                    bytesRead -= count;
                    break;
                }
                compressedSize += blockSize;
            }
            while(count == bufferSize);
            if(encrypt)
            {
                WriteToStream(cipher.c_LVM(), 0, cipher.c_NVM(), outputStream);
                if(_cancelled)
                {
                    return false;
                }
                compressedSize += cipher.c_NVM();
            }
            item.c_WBM = compressedSize;
            item.c_NQK = totalRead;
            // The CRC was seeded with uint.MaxValue and is complemented here to give its final
            // value.
            item.c_GVM = ~crc;
            return bytesRead == totalRead;
        }

        /// <summary>
        /// Applies the archive-wide password, compression level, method and encryption settings to
        /// a new entry. The CRC starts at uint.MaxValue, or 0 for algorithms that c_FVM accepts.
        /// </summary>
        private void InitializeDirectoryItem(c_Y7 item)
        {
            item.c_AZA();
            item.c_FDB = _password;
            item.c_SCM = c_Z8.c_PXM(_compressionLevel);
            item.c_EVM = _compressionMethod;
            item.c_YNB = 33639248;
            // The high byte of the version-made-by value depends on whether the archive's end
            // record signature equals c_VSM.
            item.c_PVM = _archive.c_SSM.c_YNB == c_VSM ? (ushort)16660 : (ushort)20;
            item.c_DUM = (ushort)20;
            if(!string.IsNullOrEmpty(_password))
            {
                // A non-empty password sets flag 0, the encrypted flag that ExtractItem tests when
                // reading.
                item.c_SVM(0);
            }
            item.c_Y5D = _encryptionAlgorithm;
            item.c_GVM = uint.MaxValue;
            if(c_A8.c_FVM(_encryptionAlgorithm))
            {
                item.c_GVM = 0;
            }
		}

		private void CompressItem(ProgressFileItem progressItem, System.IO.Stream sourceStream, System.IO.Stream outputStream, c_Y7 item, int firstByte)
		{
			if(sourceStream == null)
			{
				throw new ArgumentNullException("compressedStream");
			}
			if(outputStream == null)
			{
				throw new ArgumentNullException("fileStream");
			}
			if(item == null)
			{
				throw new ArgumentNullException("dirItem");
			}

			long bytesRead = 0;
			long compressedSize = 0;
			uint crc = uint.MaxValue;
			int bufferSize = (int)c_Z8.c_TVM(item.c_SCM);
			bool encrypt = !string.IsNullOrEmpty(item.c_FDB);

			if(!CompressStream(progressItem, encrypt, item, bufferSize, sourceStream, outputStream, firstByte, ref bytesRead, ref compressedSize, ref crc) && !_cancelled)
			{
				throw new ZipException(string.Format(@"Failed to compress file '{0}'.", item.c_CQK), ZipExceptionStatus.CompressionFailed);
			}
		}

		/// <summary>
		/// Writes one complete entry to _compressedStream: local header, name, extra fields,
		/// compressed data and data descriptor. _position advances by each part's length, so the
		/// central directory written by Close records the correct offset. It returns false on
		/// cancel. Other exceptions go to the Error event and also return false.
		/// </summary>
		private bool WriteItem(ProgressFileItem progressItem, c_Y7 item)
		{
			bool result = false;
			System.IO.Stream sourceStream = item.c_CRK;
			if(sourceStream == null)
			{
				throw new ArgumentNullException("currentDirItem.Stream");
			}
			if(_cancelled)
			{
				_archive.c_RSM.c_YND(item);
				return false;
			}
			try
			{
				string name = item.c_MS;
				// If the name does not survive a round trip through the code page, flag 11 is set
				// so the name is written as UTF-8 below. The comment gets the same treatment.
				if(c_M7.c_YOM(Encoding.GetEncoding(_codePage), Encoding.GetEncoding(_codePage).GetBytes(name)) != name)
				{
					item.c_SVM(11);
				}

				string comment = item.c_AOC;
				if(c_M7.c_YOM(Encoding.GetEncoding(_codePage), Encoding.GetEncoding(_codePage).GetBytes(comment)) != comment)
				{
					item.c_SVM(11);
				}
				if(_zip64Mode == Zip64Mode.Always && item.c_WTM.c_XVM == null)
				{
					item.c_WTM.c_YVM(new c_O8(), item);
				}
				else if(_zip64Mode == Zip64Mode.Disabled)
				{
					item.c_ZVM = false;
				}
				if(UseUnicodeFileNameExtraField)
				{
					item.c_WTM.c_YVM(new c_N8(name), item);
				}
				item.c_VPK = _position;
				// Flag 3 means the CRC and sizes follow the data in a descriptor, because a
				// forward-only stream cannot be patched after the data is written.
				item.c_SVM(3);
				item.c_PVM = item.c_ZVM ? _archive.c_SSM.c_YNB == c_VSM ? (ushort)16685 : (ushort)45 : (ushort)20;
				// The CRC is zeroed while the local header is serialized, since the real value
				// goes in the descriptor. It is then restored before compression.
				uint xCrc32 = item.c_GVM;
				item.c_GVM = 0;
				// Reads one byte ahead: an empty source is stored with method 0 instead of
				// compressed. The byte is handed on to CompressItem so it is not lost.
				int firstByte = sourceStream.ReadByte();
				if(firstByte < 0)
				{
					item.c_EVM = 0;
				}
				System.IO.MemoryStream headerStream = new System.IO.MemoryStream();
				item.c_HRK(headerStream, 0);
				WriteToStream(headerStream.ToArray(), 0, (int)headerStream.Length, _compressedStream);
				if(_cancelled)
				{
					return false;
				}
				_position += headerStream.Length;
				byte[] nameBytes = item.c_FTM(11) ? Encoding.UTF8.GetBytes(name) : Encoding.GetEncoding(_codePage).GetBytes(name);
				WriteToStream(nameBytes, 0, nameBytes.Length, _compressedStream);
				if(_cancelled)
				{
					return false;
				}
				_position += item.c_HTM;
				System.IO.MemoryStream extraStream = new System.IO.MemoryStream();
				item.c_WTM.c_DCM(extraStream, 0, c_T8.A);
				WriteToStream(extraStream.ToArray(), 0, (int)extraStream.Length, _compressedStream);
				if(_cancelled)
				{
					return false;
				}
				_position += extraStream.Length;
				item.c_GVM = xCrc32;
				CompressItem(progressItem, sourceStream, _compressedStream, item, firstByte);
				_position += item.c_WBM;
				// Sizes above uint.MaxValue need Zip64 fields. This is only known after
				// compression, so with Zip64 disabled it throws after the data has already been
				// written.
				if(item.c_WBM > 4294967295 || item.c_NQK > 4294967295)
				{
					item.c_ZVM = true;
					if(_zip64Mode == Zip64Mode.Disabled)
					{
						throw new ZipException(string.Format(@"Huge file mode is not enabled: '{0}'.", item.c_CQK));
					}
				}
				System.IO.MemoryStream descriptorStream = new System.IO.MemoryStream();
				item.c_HWM.c_DCM(descriptorStream, 0);
				WriteToStream(descriptorStream.ToArray(), 0, (int)descriptorStream.Length, _compressedStream);
				_position += descriptorStream.Length;
				if(_cancelled)
				{
					return false;
				}
				result = true;
			}
			catch(System.Exception ex)
			{
				OnError(new RealTimeZipErrorEventArgs(c_FAA, item.c_CQK, ex));
			}
			return result;
		}

		private bool WriteToStream(byte[] buffer, int offset, int count, System.IO.Stream stream)
		{
			if(buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			if(offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset");
			}
			if(count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if(buffer.Length < offset)
			{
				throw new ArgumentOutOfRangeException("offset");
			}
			if(buffer.Length < offset + count)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			bool cancel = false;
			bool retry;
			do
			{
				try
				{
					stream.Write(buffer, offset, count);
					retry = false;
				}
				catch(System.Exception ex)
				{
					RealTimeZipErrorEventArgs errorArgs = new RealTimeZipErrorEventArgs(c_FAA, null, ex);
					OnError(errorArgs);
					cancel = errorArgs.Cancel;
					retry = true;
				}
			}
			while(retry && !cancel);
			if(cancel)
			{
				_cancelled = true;
			}
			return !retry;
		}

		/// <summary>
		/// Streams one entry's compressed data through the decompressor into destinationStream, and
		/// tracks the CRC in _crc through OnDecompressedBufferReady. It returns false on a wrong
		/// password, a decompressor failure, or a CRC mismatch. The shared fields _currentItem and
		/// _destinationStream make this method non-reentrant.
		/// </summary>
		internal bool c_JWM(ProgressFileItem progressItem, bool encrypted, out long decompressedSize, ref System.IO.Stream outputStream, System.IO.Stream destinationStream, c_C8 cipher, c_Y7 item)
		{
			c_C8 headerCipher = null;
			long consumedSize = 0;
			_currentItem = item;
			_destinationStream = destinationStream;
			if(encrypted && !InitializeDecryption(item, out headerCipher, cipher, out consumedSize))
			{
				decompressedSize = 0;
				return false;
			}
			// Entries that have a data descriptor (flag 3) and are stored with method 0 skip
			// decompression entirely and produce zero bytes.
			if(!item.c_FTM(3) || item.c_EVM != 0)
			{
				c_Y5 decompressor = c_X5.c_B6K((CompressionMethod)item.c_EVM, item.c_SCM, c_Y9.B, true, progressItem, false);
				decompressor.OnDecompressedBufferReady += new c_Y5.c_Z5(OnDecompressedBufferReady);
				try
				{
					_crc = uint.MaxValue;
					decompressedSize = 0;
					bool finished = false;
					int bufferSize = 1048576;
					byte[] readBuffer = null;
					byte[] pending = null;
					while(!progressItem.c_HXA() && !finished)
					{
						// When the compressed size is known from the local header, each read is
						// capped so it never crosses into the next entry. With encryption, the
						// trailer size is also held back. For example, with c_WBM of 5000, 4000
						// consumed and a 10-byte trailer, the cap is 990.
						if(!item.c_FTM(3))
						{
							if(!encrypted)
							{
								bufferSize = (int)System.Math.Min(1048576, item.c_WBM - consumedSize);
							}
							else
							{
								bufferSize = (int)System.Math.Min(1048576, item.c_WBM - consumedSize - cipher.c_NVM());
							}
						}
						int offset;
						if(readBuffer == null)
						{
							System.IO.MemoryStream dataStream = ReadCompressedBytes(bufferSize, false);
							pending = new byte[dataStream.Length];
							readBuffer = new byte[dataStream.Length];
							dataStream.Read(readBuffer, 0, readBuffer.Length);
							dataStream.Seek(0, System.IO.SeekOrigin.Begin);
							offset = (int)dataStream.Position;
							dataStream.Read(pending, 0, pending.Length);
						}
						else
						{
							// Bytes the decompressor left unconsumed last round are put back in
							// front of the newly read data. offset marks where the new bytes
							// start, so only those are decrypted below.
							System.IO.MemoryStream dataStream = ReadCompressedBytes(bufferSize, false);
							byte[] combined = new byte[dataStream.Length];
							readBuffer = new byte[dataStream.Length];
							dataStream.Read(readBuffer, 0, readBuffer.Length);
							dataStream.Seek(pending.Length, System.IO.SeekOrigin.Begin);
							offset = (int)dataStream.Position;
							Buffer.BlockCopy((System.Array)pending, 0, (System.Array)combined, 0, pending.Length);
							dataStream.Read(combined, pending.Length, combined.Length - pending.Length);
							pending = new byte[dataStream.Length];
							Buffer.BlockCopy((System.Array)combined, 0, (System.Array)pending, 0, pending.Length);
						}
						if(encrypted)
						{
							headerCipher.c_UWM(pending, offset, pending.Length - offset, pending, offset);
						}
						// consumedSize is raised by the whole buffer, then lowered by what the
						// decompressor hands back in pending. The net change is the bytes actually
						// consumed.
						consumedSize += pending.Length;
						long blockSize;
						try
						{
							if(!decompressor.c_L6K(0, pending.Length, ref pending, out blockSize, out finished))
							{
								return false;
							}
						}
						catch
						{
							return false;
						}
						consumedSize -= pending.Length;
						decompressedSize += blockSize;
						// Unconsumed input is pushed back so the next ReadCompressedBytes, for the
						// trailer, the descriptor or the next header, starts at the right byte.
						if(pending.Length != 0)
						{
							_pendingBytes = new byte[pending.Length];
							Buffer.BlockCopy((System.Array)readBuffer, readBuffer.Length - pending.Length, (System.Array)_pendingBytes, 0, pending.Length);
						}
						if(encrypted)
						{
							cipher.c_UWM(readBuffer, 0, readBuffer.Length - pending.Length, readBuffer, 0);
						}
						// The entry ends once consumed bytes reach the compressed size, less the
						// cipher trailer when encrypted. With a data descriptor and no known size,
						// the decompressor's finished flag ends the loop instead.
						if(encrypted && item.c_WBM == consumedSize + cipher.c_NVM())
						{
							finished = true;
						}
						else if(item.c_WBM == consumedSize)
						{
							finished = true;
						}

						FileSystemProgressEventArgs progressArgs = new FileSystemProgressEventArgs(c_FAA, TransferState.FileCompressed, decompressedSize, blockSize, progressItem);
						FileSystemProgressEventArgs.c_UFA(progressArgs);
					}
				}
				finally
				{
					decompressor.c_ZDB();
				}
			}
			else
			{
				decompressedSize = 0;
				_crc = uint.MaxValue;
			}
			// The cipher trailer must be read before the data descriptor, because it sits between
			// the data and the descriptor in the stream.
			if(encrypted)
			{
				System.IO.MemoryStream trailerStream = ReadCompressedBytes(cipher.c_NVM(), true);
				cipher.c_XWM(trailerStream, 0);
				trailerStream.Seek(0, System.IO.SeekOrigin.Begin);
				headerCipher.c_XWM(trailerStream, 0);
				if(item.c_FTM(3))
				{
					ReadDataDescriptor(item);
				}
				// For encrypted entries, the cipher object checks the final CRC and trailer. The
				// negation means a true result from c_ZWM counts as a failure.
				return !item.c_ZWM(~_crc, cipher);
			}
			else
			{
				if(item.c_FTM(3))
				{
					ReadDataDescriptor(item);
				}
				// _crc was seeded with uint.MaxValue and is stored complemented, matching the ~crc
				// finalization used when compressing.
				return item.c_GVM == ~_crc;
			}
		}

		/// <summary>
		/// Reads the encryption header once, then checks the password against it. On a mismatch it
		/// asks PasswordNeeded for another password and tries the same header bytes again. It
		/// returns false only when the handler cancels. headerSize reports the header bytes so the
		/// caller counts them as consumed.
		/// </summary>
		private bool InitializeDecryption(c_Y7 item, out c_C8 headerCipher, c_C8 cipher, out long headerSize)
		{
			bool retry;
			headerCipher = c_A8.c_HVM(item.c_Y5D, item);
			headerCipher.c_CED(c_H8.B, item);
			headerCipher.c_SLC(_password);
			System.IO.MemoryStream headerStream = ReadCompressedBytes(cipher.c_JVM(), true);
			headerSize = headerStream.Length;
			string password = _password;
			do
			{
				// The header stream is rewound between the two ciphers because each one reads it
				// from the start.
				cipher.c_DXM(headerStream, 0);
				headerStream.Seek(0, System.IO.SeekOrigin.Begin);
				headerCipher.c_DXM(headerStream, 0);
				retry = !cipher.c_EXM(password, item);
				headerCipher.c_EXM(password, item);
				if(retry)
				{
					PasswordNeededEventArgs passwordArgs = new PasswordNeededEventArgs(c_FAA, item.c_CQK, _password);
					OnPasswordNeeded(passwordArgs);
					if(passwordArgs.Cancel)
					{
						return false;
					}
					password = passwordArgs.Password;

					// Only when the handler asks for it does the new password replace the archive
					// password for later entries. Otherwise the password applies to this entry
					// only.
					if(passwordArgs.UpdateArchivePassword)
					{
						_password = passwordArgs.Password;
					}
					if(cipher.c_FDB != password)
					{
						cipher.c_SLC(password);
						headerCipher.c_SLC(password);
					}
				}
			}
			while(retry);
			return true;
		}

		/// <summary>
		/// Extracts one entry and returns true only if decompression and the CRC check succeed and
		/// the produced byte count equals the uncompressed size in the header. Method values of 255
		/// and above throw before any data is read.
		/// </summary>
		private bool ExtractItem(ProgressFileItem progressItem, System.IO.Stream outputStream, System.IO.Stream destinationStream, c_Y7 item)
		{
			c_C8 cipher = null;
			bool result;
			bool encrypted = item.c_FTM(0);
			if(encrypted)
			{
				cipher = c_A8.c_HVM(item.c_Y5D, item);
				cipher.c_CED(c_H8.B, item);
				cipher.c_SLC(_password);
			}
			long decompressedSize;
			if(item.c_EVM < 255)
			{
				result = c_JWM(progressItem, encrypted, out decompressedSize, ref outputStream, destinationStream, cipher, item);
			}
			else
			{
				throw new ZipException("Unknown compression method.", ZipExceptionStatus.InvalidOperation);
			}
			if(!result)
			{
				return false;
			}
			return decompressedSize == item.c_NQK;
		}

		/// <summary>
		/// Decompressor callback. It writes each block to the destination and folds the block into
		/// the running CRC. A failed or cancelled write sets cancel, which stops the decompressor.
		/// </summary>
		private void OnDecompressedBufferReady(ProgressFileItem progressItem, bool lastBlock, c_Y5 decompressor, byte[] buffer, long position, int count, out bool cancel)
		{
			cancel = false;
			if(!cancel)
			{
				cancel = !WriteToStream(buffer, 0, count, _destinationStream);
				c_Z8.c_CCM(buffer, (uint)count, ref _crc);
			}
		}

		/// <summary>
		/// Reads up to length bytes of archive data, always taking bytes pushed back into
		/// _pendingBytes before reading the stream. The returned stream is rewound to position 0.
		/// With exact set, a short result throws instead of returning fewer bytes, which is how
		/// truncated archives are reported.
		/// </summary>
		private System.IO.MemoryStream ReadCompressedBytes(int length, bool exact)
		{
			if(length < 0)
			{
				throw new ArgumentOutOfRangeException("length");
			}
			if(_compressedStream == null)
			{
				throw new ZipException("CompressedStream not specified.");
			}
			if(!_compressedStream.CanRead)
			{
				throw new ZipException("CompressedStream does not support reading.");
			}
			System.IO.MemoryStream result = new System.IO.MemoryStream();
			if(_pendingBytes != null)
			{
				// The pushback buffer holds fewer bytes than asked for. All of it is used, the
				// field is cleared, and the shortfall is read recursively. For example, 10 pending
				// bytes and a request for 30 reads the other 20 from the stream.
				if(_pendingBytes.Length < length)
				{
					result.Write(_pendingBytes, 0, _pendingBytes.Length);
					int remaining = length - _pendingBytes.Length;
					_pendingBytes = null;
					System.IO.MemoryStream rest = ReadCompressedBytes(remaining, exact);
					rest.Seek(0, System.IO.SeekOrigin.Begin);
					byte[] restBytes = new byte[rest.Length];
					rest.Read(restBytes, 0, restBytes.Length);
					result.Write(restBytes, 0, restBytes.Length);
				}
				else
				{
					result.Write(_pendingBytes, 0, length);
					// Only the first length bytes are used. Any remainder stays pending for the
					// next call; a zero remainder clears the field.
					byte[] leftover = new byte[_pendingBytes.Length - length];
					if(leftover.Length > 0)
					{
						Buffer.BlockCopy((System.Array)_pendingBytes, length, (System.Array)leftover, 0, leftover.Length);
						_pendingBytes = leftover;
					}
					else
					{
						_pendingBytes = null;
					}
				}
			}
			else
			{
				byte[] buffer = new byte[length];
				// Stream.Read may return fewer bytes than asked for, so reading continues until
				// length is reached or the stream ends. A first read of 0 leaves the result empty.
				int n = _compressedStream.Read(buffer, 0, length);
				if(n > 0)
				{
					result.Write(buffer, 0, n);
					while(length - n > 0)
					{
						int read = _compressedStream.Read(buffer, 0, length - n);
						if(read == 0)
						{
							break;
						}
						result.Write(buffer, 0, read);
						n += read;
					}
				}
			}
			result.Seek(0, System.IO.SeekOrigin.Begin);
			if(exact && result.Length != length)
			{
				throw new ZipException(string.Format("The archive is either in unknown format or damaged. Invalid readed bytes count '{0}:{1}'.", length, result.Length), ZipExceptionStatus.InvalidOperation);
			}
			return result;
		}

		/// <summary>
		/// Reads the data descriptor that follows an entry's data. Any bytes read beyond what the
		/// descriptor parser consumed belong to the next header. They are placed in front of the
		/// existing pushback bytes, so the order of the stream is kept.
		/// </summary>
		private void ReadDataDescriptor(c_Y7 item)
		{
			if(item == null)
			{
				throw new ArgumentNullException("dirItem");
			}
			if(item.c_HWM != null)
			{
				System.IO.MemoryStream descriptorStream = ReadCompressedBytes(item.c_HWM.c_YZB(), true);
				item.c_JXM(descriptorStream, 0);
				if(descriptorStream.Position != descriptorStream.Length)
				{
					if(_pendingBytes == null)
					{
						_pendingBytes = new byte[0];
					}
					byte[] previous = new byte[_pendingBytes.Length];
					Buffer.BlockCopy((System.Array)_pendingBytes, 0, (System.Array)previous, 0, _pendingBytes.Length);
					_pendingBytes = new byte[previous.Length + descriptorStream.Length - descriptorStream.Position];
					byte[] unread = new byte[descriptorStream.Length - descriptorStream.Position];
					descriptorStream.Read(unread, 0, unread.Length);
					Buffer.BlockCopy((System.Array)unread, 0, (System.Array)_pendingBytes, 0, unread.Length);
					Buffer.BlockCopy((System.Array)previous, 0, (System.Array)_pendingBytes, unread.Length, previous.Length);
				}
			}
			else
			{
				throw new ArgumentNullException("dirItem.DataDescriptor");
			}
		}

		internal void c_ELK()
		{
			if(!_opened)
			{
				throw new ZipException("The archive is not opened.", ZipExceptionStatus.InvalidOperation);
			}
		}

		internal void c_USK(AbstractFileInfo fileInfo, string path)
		{

		}

		#region PasswordNeeded Event
		/// <summary>
		/// Occurs when application needs password for the encrypted file.
		/// </summary>
		[Description("Occurs when application needs password for the encrypted file.")]
		public event PasswordNeededEventHandler PasswordNeeded;

		/// <summary>
		/// Raises the PasswordNeeded event.
		/// </summary>
		/// <param name="e">A PasswordNeededEventArgs that contains the event data.</param>
		protected virtual void OnPasswordNeeded(PasswordNeededEventArgs e)
		{
			if(PasswordNeeded == null)
			{
				throw new ZipException("Incorrect Password.", ZipExceptionStatus.IncorrectPassword);
			}
			if(e.AsyncOp == null)
			{
				PasswordNeeded(this, e);
			}
			else
			{
				SynchronizationContext context = e.AsyncOp.SynchronizationContext;
				PasswordNeededEventHandler handler = PasswordNeeded;
				context.Send(delegate { handler(this, e); }, null);
			}
		}
		#endregion

		#region Error Event
		/// <summary>
		/// Occurs when an error has occurred.
		/// </summary>
		[Description("Occurs when an error has occurred.")]
		public event RealTimeZipErrorEventHandler Error;

		/// <summary>
		/// Raises the Error event.
		/// </summary>
		/// <param name="e">A RealTimeZipErrorEventArgs that contains the event data.</param>
		protected virtual void OnError(RealTimeZipErrorEventArgs e)
		{
			if(Error == null)
			{
				throw e.Exception;
			}
			if(e.AsyncOp == null)
			{
				Error(this, e);
			}
			else
			{
				SynchronizationContext context = e.AsyncOp.SynchronizationContext;
				RealTimeZipErrorEventHandler handler = Error;
				context.Send(delegate { handler(this, e); }, null);
			}
		}
		#endregion

		#region Cancel
		/// <summary>
		/// Cancels the asynchronous operation specified by the <paramref name="userState"/>.
		/// </summary>
		/// <param name="userState">Unique identifier of the operation.</param>
		/// <returns>True if the operation was found and cancelled; otherwise, false.</returns>
		public override bool Cancel(object userState)
		{
			_cancelled = true;
			return base.Cancel(userState);
		}
		#endregion

		private void EnsureCompressionMode(string operation)
		{
			if(!_createMode)
			{
				throw new ZipException(string.Format("RealTimeZip does not support '{0}' operation in {1} mode.", operation, "decompression"), ZipExceptionStatus.InvalidOperation);
			}
		}

		private void EnsureDecompressionMode(string operation)
		{
			if(_createMode)
			{
				throw new ZipException(string.Format("RealTimeZip does not support '{0}' operation in {1} mode.", operation, "compression"), ZipExceptionStatus.InvalidOperation);
			}
		}

		internal override void c_ZDA(string path, string newName, ProgressFileItem progressItem, AsyncOperation asyncOp)
		{
			throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "Rename"));
		}

		internal override void c_CEA(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
		{
			throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "SetLastWriteTime"));
		}

		public override AbstractFileInfo GetFileInfo(string path)
		{
			EnsureCompressionMode("GetFileInfo");
			c_KDA(path, "path");
			return c_BBA(path, _asyncOperation);
		}

		internal override AbstractFileInfo c_BBA(string path, AsyncOperation asyncOp)
		{
			path = c_OTK(path);
			c_X6 entry = _archive.c_RSM.c_CSK(path);
			if(entry != null)
			{
				ArchiveItemInfo info = entry.c_LQK(this);
				return info;
			}
			if(path == "/" || _archive.c_RSM.c_LCB(path))
			{
				return CreateFileInfo(path, FileAttributes.Directory, 0, DateTime.MinValue);
			}
			return null;
		}

		/// <summary>
		/// Batch transfers are allowed only in create mode.
		/// </summary>
		internal override void c_SCA(ComponentPro.IO.c_D operation, FileSystemTransferStatistics statistics)
		{
			if(!_createMode)
			{
				EnsureCompressionMode(operation.ToString() + " multiple files");
			}
			base.c_SCA(operation, statistics);
		}

		public override long GetFileLength(string filePath)
		{
			EnsureCompressionMode("GetFileLength");
			c_KDA(filePath, "filePath");
			return c_FEA(filePath, _asyncOperation);
		}

		internal override long c_FEA(string filePath, AsyncOperation asyncOp)
		{
			ArchiveItemInfo info = (ArchiveItemInfo)c_BBA(filePath, asyncOp);
			if(info == null)
			{
				throw new FileSystemItemNotFoundException(this, filePath, true);
			}
			return info.Length;
		}

		public override DateTime GetLastWriteTime(string path)
		{
			EnsureCompressionMode("GetLastWriteTime");
			c_KDA(path, "path");
			return c_EEA(path, _asyncOperation);
		}

		internal override DateTime c_EEA(string path, AsyncOperation asyncOp)
		{
			ArchiveItemInfo info = (ArchiveItemInfo)c_BBA(path, asyncOp);
			if(info == null)
			{
				throw new FileSystemItemNotFoundException(path);
			}
			return info.LastWriteTime;
		}

		internal override void c_YDA(string path, AsyncOperation asyncOp)
		{
			if(!IsPathRooted(path))
			{
				_currentDirectory = CombinePath(_currentDirectory, path);
				return;
			}
			_currentDirectory = path;
		}

		internal override string c_XDA(AsyncOperation asyncOp)
		{
			return _currentDirectory;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override char[] DirectorySeparators
		{
			get { return FileSystemPath.DefaultDirectorySeparators; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override char[] InvalidPathChars
		{
			get { return FileSystemPath.c_YRA; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal override ComponentPro.IO.c_A c_YFA
		{
			get { return ComponentPro.IO.c_A.B; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal override ComponentPro.IO.c_A c_AGA
		{
			get { return ComponentPro.IO.c_A.B; }
		}

		public override AbstractFileInfo CreateFileInfo(string path, FileAttributes attrs, long size, DateTime lastWriteTime)
		{
			path = base.NormalizePath(path);
			if(!IsPathRooted(path))
			{
				path = CombinePath(_currentDirectory, path);
			}
			ArchiveItemInfo info = new ArchiveItemInfo(this, path, attrs, size, lastWriteTime);
			return info;
		}

		internal override AbstractFileInfo c_MAA(string path, AsyncOperation asyncOp)
		{
			AbstractFileInfo info = c_BBA(path, _asyncOperation);
			if(info == null)
			{
				info = CreateFileInfo(path, FileAttributes.Normal, -1, DateTime.MinValue);
			}
			return info;
		}

		internal override FileInfoCollection c_MHA()
		{
			return new FileInfoCollection<ArchiveItemInfo>();
		}

		/// <summary>
		/// Only a CRC32 of the whole entry can be returned, because partial ranges would need
		/// seeking.
		/// </summary>
		internal override string c_NEA(FileChecksumType checksumType, string path, long offset, long length, AsyncOperation asyncOp)
		{
			ArchiveItemInfo info = (ArchiveItemInfo)c_BBA(path, asyncOp);
			if(info == null)
			{
				throw new FileSystemItemNotFoundException(this, path, true);
			}
			if(offset > 0 || (length > 0 && length < info.Length))
			{
				throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
			}
			if(checksumType == FileChecksumType.Crc32)
			{
				return string.Format("{0:X8}", info.Checksum);
			}
			throw new ZipException(string.Format("UltimateZip does not support {0} checksum type.", checksumType));
		}

		internal override System.IO.Stream c_KEA(AbstractFileInfo fileInfo, long offset, AsyncOperation asyncOp)
		{
			throw new NotSupportedException();
		}

		internal override System.IO.Stream c_LEA(AbstractFileInfo fileInfo, long offset, AsyncOperation asyncOp)
		{
			throw new NotSupportedException();
		}

		public override FileSystemFeatures FileSystemFeatures
		{
			get { return (FileSystemFeatures)12304; }
		}

		internal override bool c_VDA
		{
			get { return false; }
			set { throw new NotSupportedException(); }
		}

		internal override bool c_HHA
		{
			get { return false; }
			set { throw new NotSupportedException(); }
		}

		internal override FileSystem c_YGA()
		{
			throw new NotSupportedException("RealTimeZip file system does not support multi-threading file transfer");
		}

		internal string c_OTK(string path)
		{
			return ArchiverBase.c_OTK(path, _currentDirectory);
		}

		public override void CreateDirectory(string path)
		{
			EnsureCompressionMode("CreateDirectory");
			c_ELK();
			FileSystemPath.ValidateLocalPath(path, "path");
			if(path == "." || path == "..")
			{
				throw new ArgumentException("Illegal characters in path.", "path");
			}
			if(c_EAA(path, _asyncOperation))
			{
				throw new FileSystemItemAlreadyExistsException(this, path, false);
			}
			c_PAA(path, null, _asyncOperation);
		}

		/// <summary>
		/// Adds a directory entry. The root "/" is skipped. Time values come from the source item
		/// when present and not DateTime.MinValue; otherwise the current time is used.
		/// </summary>
		internal override void c_PAA(string path, ProgressFileItem progressItem, AsyncOperation asyncOp)
		{
			path = c_OTK(path);
			if(path.Length == 1 && path[0] == '/')
			{
				return;
			}
			DateTime now = DateTime.Now;
			AbstractFileInfo sourceInfo = progressItem != null ? progressItem.SourceFileInfo : null;
			ArchiveItemInfo info = new ArchiveItemInfo(this);
			info.c_K2A = sourceInfo != null && sourceInfo.CreationTime != DateTime.MinValue ? sourceInfo.CreationTime : now;
			info.c_VTK(sourceInfo != null && sourceInfo.LastWriteTime != DateTime.MinValue ? sourceInfo.LastWriteTime : now);
			info.c_J2A = sourceInfo != null && sourceInfo.LastAccessTime != DateTime.MinValue ? sourceInfo.LastAccessTime : now;
			info.c_K3D = FileAttributes.Directory;
			info.UpdateFullName(path);
			info.c_M2B = 0;
			c_Y7 item = new c_Y7();
			_archive.c_RSM.c_TNB(item);
			InitializeDirectoryItem(item);
			item.c_N2A(info, _storeFileTime);
			item.c_XPK = c_P5.A;
		}

		internal override void c_OAA(string filePath, ProgressFileItem progressItem, AsyncOperation asyncOp)
		{
			throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "DeleteFile"));
		}

		internal override void c_NAA(string path, ProgressFileItem progressItem, AsyncOperation asyncOp)
		{
			throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "DeleteDirectory"));
		}

		internal override Exception c_JHA(Exception exception)
		{
			return exception;
		}

		public override bool DirectoryExists(string directoryPath)
		{
			EnsureCompressionMode("DirectoryExists");
			c_KDA(directoryPath, "directoryPath");
			return c_EAA(directoryPath, _asyncOperation);
		}

		/// <summary>
		/// A single "/" or "\" always counts as an existing directory, the root.
		/// </summary>
		internal override bool c_EAA(string path, AsyncOperation asyncOp)
		{
			if(path.Length == 1)
			{
				char c = path[0];
				if(c == '\\' || c == '/')
				{
					return true;
				}
			}
			return _archive.c_RSM.c_LCB(c_OTK(path));
		}

		public override bool FileExists(string filePath)
		{
			EnsureCompressionMode("FileExists");
			c_KDA(filePath, "filePath");
			return c_GAA(filePath, _asyncOperation);
		}

		internal override bool c_GAA(string filePath, AsyncOperation asyncOp)
		{
			return _archive.c_RSM.c_CSK(c_OTK(filePath)) != null;
		}

		public ArchiveItemInfoCollection ListAll()
		{
			return ListAll((SearchCondition)null);
		}

		public ArchiveItemInfoCollection ListAll(string searchPattern)
		{
			return ListAll(new NameSearchCondition(searchPattern));
		}

		public ArchiveItemInfoCollection ListAll(SearchCondition searchCondition)
		{
			EnsureCompressionMode("ListAll");
			ArchiveItemInfoCollection items = new ArchiveItemInfoCollection();
			// Entries with an empty name are left out of the listing.
			for(int i = 0; i < _archive.c_RSM.c_YJB; i++)
			{
				c_Y7 item = (c_Y7)_archive.c_RSM[i];
				ArchiveItemInfo info = item.c_LQK(this);
				if(info.Name.Length > 0 && info.Matches(searchCondition))
				{
					items.Add(info);
				}
			}
			return items;
		}

		internal override FileInfoCollection c_LDA(string path, SearchCondition searchCondition, bool recursive, AsyncOperation asyncOp)
		{
			path = c_OTK(path);
			bool found;
			ArchiveItemInfoCollection items = _archive.c_RSM.c_QTK(this, path, searchCondition, recursive, out found);
			return items;
		}

		internal override string[] c_PDA(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
		{
			ArchiveItemInfoCollection items = (ArchiveItemInfoCollection)c_LDA(path, searchCondition, false, asyncOp);
			List<string> names = new List<string>();
			for(int i = 0; i < items.Count; i++)
			{
				ArchiveItemInfo info = items[i];
				names.Add(info.Name);
			}
			return names.ToArray();
		}

		/// <summary>
		/// Adds one source stream as an archive entry. The stored name depends on PathStoringMode.
		/// _cancelled is reset before each entry, so a cancel only affects the entry in progress.
		/// It returns the item's length on success or cancel; a failed write that was not cancelled
		/// throws.
		/// </summary>
		internal override long c_HBA(ProgressFileItem progressItem, System.IO.Stream sourceStream, AsyncOperation asyncOp)
		{
			c_ELK();
			if(progressItem.DestinationOffset > 0)
			{
				throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
			}
			AbstractFileInfo destinationInfo = progressItem.DestinationFileInfo;
			AbstractFileInfo sourceInfo = progressItem.SourceFileInfo;
			string archiveItemName;
			switch(PathStoringMode)
			{
				case ZipPathStoringMode.NoPath:
					archiveItemName = destinationInfo.Name;
					break;
				case ZipPathStoringMode.FullPath:
					archiveItemName = sourceInfo.FullName.Replace('\\', '/');
					// In FullPath mode a drive prefix is removed. For example, "C:/data/a.txt" is
					// stored as "data/a.txt". Names of 4 characters or fewer are kept as they are.
					if(archiveItemName.Length > 4 && archiveItemName[1] == ':')
					{
						if(archiveItemName[2] == '\\' || archiveItemName[2] == '/')
						{
							archiveItemName = archiveItemName.Substring(3);
						}
					}
					break;
				case ZipPathStoringMode.RelativePath:
					archiveItemName = destinationInfo.FullName;
					break;
				default:
					// In other modes, colons become underscores, so "C:/a" is stored as "C_/a".
					archiveItemName = sourceInfo.FullName.Replace('\\', '/').Replace(':', '_');
					break;
			}
			if(archiveItemName == null)
			{
				throw new ArgumentNullException("archiveItemName");
			}
			if(_compressedStream == null)
			{
				throw new ZipException("CompressedStream not specified.", ZipExceptionStatus.InvalidOperation);
			}
			string comment = (string)progressItem.Tag;
			if(comment == null)
			{
				comment = string.Empty;
			}
			c_Y7 item = CreateDirectoryItem(sourceInfo, archiveItemName, sourceStream, comment);
			_cancelled = false;
			if(item != null)
			{
				bool written = WriteItem(progressItem, item);
				if(!written)
				{
					_archive.c_RSM.c_YND(item);
				}
				if(!written && !_cancelled)
				{
					throw new ZipException(string.Format("Error occurs during saving file stream to '{0}' in the archive.", archiveItemName));
				}
				return progressItem.Length;
			}
			return -1;
		}

		/// <summary>
		/// Extracts the entry found by the last FindNextItemHeader call. Entries can only be read
		/// in stream order, so a source offset is rejected. It returns the uncompressed size, or -1
		/// if cancelled.
		/// </summary>
		internal override long c_GBA(bool resume, ProgressFileItem progressItem, System.IO.Stream destinationStream, AsyncOperation asyncOp)
		{
			c_ELK();
			if(progressItem.SourceOffset > 0)
			{
				throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
			}
			if(_lastItem == null)
			{
				throw new ZipException("Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
			}
			if(!ExtractItem(progressItem, _compressedStream, destinationStream, _lastItem) && !_cancelled)
			{
				throw new ZipException("Invalid checksum. The archive is damaged.", ZipExceptionStatus.InvalidOperation);
			}
			// -1 signals a cancelled extraction to the caller instead of a size.
			if(!_cancelled)
			{
				return _lastItem.c_NQK;
			}
			return -1;
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="RealTimeZip" /> class.
		/// </summary>
		public RealTimeZip() : this(null)
		{
		}

		private bool _storeFileTime = true;

		private ZipPathStoringMode _pathStoringMode = ZipPathStoringMode.RelativePath;

		/// <overloads>
		///  Initializes a new instance of the <see cref="RealTimeZip" /> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="RealTimeZip" /> class.
		/// </summary>
		/// <param name="stream">Stream that will be used for archive operations.</param>
		public RealTimeZip(System.IO.Stream stream)
		{
			_comment = string.Empty;
			CompressionLevel = CompressionLevel.Low;
			_compressionLevelValue = c_Z8.c_PXM(_compressionLevel);
			CompressionMethod = CompressionMethod.Deflate;
			_password = string.Empty;
			EncryptionAlgorithm = EncryptionAlgorithm.None;
			UseUnicodeFileNameExtraField = false;
			UseZip64 = false;
			_compressedStream = stream;
			_archive = null;
			_opened = false;
			// Names and comments not marked as UTF-8 are encoded with code page 437.
			_codePage = 437;
			_zip64Mode = Zip64Mode.Disabled;
			UseUnicodeFileNameExtraField = false;

		}

		/// <summary>
		/// Comment for the opened archive.
		/// </summary>
		[DefaultValue("")]
		[Category("Behavior")]
		[Description("Specifies the comment for whole archive.")]
		public string Comment
		{
			get { return _comment; }
			// The comment is copied into an open archive immediately. Before Open, it is copied
			// when the archive is opened.
			set
			{
				_comment = string.IsNullOrEmpty(value) ? string.Empty : value;
				if(_archive != null)
				{
					_archive.c_QSM = _comment;
				}
			}
		}

		/// <summary>
		/// Indicates the compression level for the archiving.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies the compression level used for archive")]
		[DefaultValue(CompressionLevel.Low)]
		public CompressionLevel CompressionLevel
		{
			get { return _compressionLevel; }
			set
			{
				_compressionLevel = value;
			}
		}

		/// <summary>
		/// Indicates the compression method to use for archiving.
		/// </summary>
		[DefaultValue(CompressionMethod.Deflate)]
		[Description("Specifies the compression method used for archive.")]
		[Category("Behavior")]
		public CompressionMethod CompressionMethod
		{
			get { return (CompressionMethod)_compressionMethod; }
			set
			{
				if(value == CompressionMethod.None)
				{
					throw new ArgumentException("Compression method cannot be None.", "value");
				}
				_compressionMethod = (ushort)value;
			}
		}

		/// <summary>
		/// Indicates the encryption algorithm to use for the archive.
		/// </summary>
		[DefaultValue(EncryptionAlgorithm.None)]
		[Description("Specifies the encryption algorithm used to encrypt files in the archive.")]
		[Category("Behavior")]
		public EncryptionAlgorithm EncryptionAlgorithm
		{
			get { return _encryptionAlgorithm; }
			set
			{
				// PkzipClassic and Unknown are rejected, matching the check in CompressStream.
				if(value == EncryptionAlgorithm.PkzipClassic || value == EncryptionAlgorithm.Unknown)
				{
					throw new ArgumentException(string.Format("RealTimeZip does not support '{0}' encryptional gorithm.", value.ToString()), "value");
				}
				_encryptionAlgorithm = value;
			}
		}

		/// <summary>
		/// Password to be used for the archiving.
		/// </summary>
		[Description("Specifies password used to encrypt files in the archive.")]
		[Category("Behavior")]
		[DefaultValue("")]
		public string Password
		{
			get { return _password; }
			// Setting a non-empty password also switches encryption to Aes128, overriding any
			// earlier EncryptionAlgorithm. Set EncryptionAlgorithm after Password to choose
			// another algorithm.
			set
			{
				if(string.IsNullOrEmpty(value))
				{
					_password = string.Empty;
					return;
				}
				_password = value;
				_encryptionAlgorithm = EncryptionAlgorithm.Aes128;
			}
		}

		/// <summary>
		/// Indicates whether to use UTF-8 entension to store archive item name in unicode format.
		/// </summary>
		[Description("Specifies whether to use unicode extra field to store filename in unicode format.")]
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool UseUnicodeFileNameExtraField
		{
			get { return _useUnicodeFileNameExtraField; }
			set { _useUnicodeFileNameExtraField = value; }
		}

		/// <summary>
		/// Indicates whether to store file time information.
		/// </summary>
		[Category("File System")]
		[DefaultValue(true)]
		[Description("Indicates whether to save file modification, last access and creation times.")]
		public bool StoreFileTime
		{
			get { return _storeFileTime; }
			set { _storeFileTime = value; }
		}

		/// <summary>
		/// Specifies the path storing mode. It defines how path information will be stored for files and directories within the archive.
		/// </summary>
		[Category("File System")]
		[DefaultValue(ZipPathStoringMode.RelativePath)]
		[Description("Specifies the path storing mode. It defines how path information will be stored for files and directories within the archive.")]
		public ZipPathStoringMode PathStoringMode
		{
			get { return _pathStoringMode; }
			set { _pathStoringMode = value; }
		}

		/// <summary>
		/// Indicates whether to use the Zip64 extensions to allow zip archive files greater than 4 gigabytes.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Specifies whether to use Zip64 format to create archives over 4GB.")]
		public bool UseZip64
		{
			// Only two states are exposed: Always when true, Disabled when false.
			get { return _zip64Mode == Zip64Mode.Always; }
			set { _zip64Mode = value ? Zip64Mode.Always : Zip64Mode.Disabled; }
		}

		/// <summary>
		/// Indicates the stream to be used for the archiving operation.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies stream used for archiver operation.")]
		[DefaultValue(null)]
		public System.IO.Stream CompressedStream
		{
			get { return _compressedStream; }
			set { _compressedStream = value; }
		}


		/// <summary>
		/// Specifies whether the archive is opened.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Opened
		{
			get { return _opened; }
		}

		internal uint c_VSM
		{
			get { return 101010256; }
		}


		/// <summary>
		/// Opens a specified archive stream in the specified archive mode and without specifying the encoding.
		/// </summary>
		/// <param name="stream">The stream containing the archive to be opened.</param>
		/// <param name="createArchive">true to create a new archive; false to read items from an existing archive.</param>
		public void Open(System.IO.Stream stream, bool createArchive)
		{
			if(stream != null)
			{
				_compressedStream = stream;
			}
			if(_compressedStream == null)
			{
				new ZipException("CompressedStream not specified.", ZipExceptionStatus.InvalidOperation);
			}

			_archive = new c_X7(this);
			_archive.c_QSM = _comment;
			_archive.c_TSM = 437;
			_opened = true;
			_position = 0;
			_createMode = createArchive;
			_currentDirectory = "/";
		}

		/// <summary>
		/// Opens a specified archive stream in the specified mode that leaves the stream open.
		/// </summary>
		/// <param name="createArchive">true to create a new archive; false to read items from an existing archive.</param>
		public void Open(bool createArchive)
		{
			Open(_compressedStream, createArchive);
		}

		/// <summary>
		/// Closes the archive.
		/// </summary>
		public void Close()
		{
			if(!_opened)
			{
				_archive = null;
				return;
			}

			_opened = false;
			if((_compressedStream != null) && _createMode)
			{
				System.IO.MemoryStream directoryStream = new System.IO.MemoryStream();
				_archive.c_YSM(directoryStream, ref _position);
				WriteToStream(directoryStream.ToArray(), 0, (int)directoryStream.Length, _compressedStream);
			}
			_archive = null;
		}

		/// <summary>
		/// Extracts a file to the outputFile.
		/// </summary>
		/// <param name="outputFile">File system file to extract.</param>
		public long ExtractFile(string outputFile)
		{
			c_ELK();
			EnsureDecompressionMode("ExtractFile");
			if(_lastItem == null)
			{
				throw new ZipException("Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
			}
			ProgressFileItem progressItem = FileSystemTransferStatistics.c_VAA(c_FAA, this, _lastItemInfo, null,
				null, 0, new DiskFileSystem(), null, outputFile, null, 0, -1);
			return c_WAA(progressItem, c_FAA);
		}

		/// <summary>
		/// Extracts a file to the destination stream.
		/// </summary>
		/// <param name="destinationStream">Destination stream for the extraction operation.</param>
		public long ExtractFile(System.IO.Stream destinationStream)
		{
			c_ELK();
			EnsureDecompressionMode("ExtractFile");
			if(destinationStream == null)
			{
				throw new ArgumentNullException("destinationStream");
			}
			if(_lastItem == null)
			{
				throw new ZipException("Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
			}
			ProgressFileItem progressItem = FileSystemTransferStatistics.c_VAA(c_FAA, this, _lastItemInfo, null,
				null, 0, null, null, null, destinationStream, 0, -1);
			return c_WAA(progressItem, c_FAA);
		}

		/// <summary>
		///  Searches for the next item in the archive, and returns information about the next item in the archive as an ArchiveItemInfo object.
		/// </summary>
		/// <returns>Information about the next item in the archive as an ArchiveItemInfo object, or null if we have reached the end of the archive.</returns>
		public ArchiveItemInfo FindNextItemHeader()
		{
			c_ELK();
			System.IO.MemoryStream headerStream = ReadCompressedBytes(c_Y7.c_UXM(), true);
			System.IO.BinaryReader reader = new System.IO.BinaryReader(headerStream);
			uint signature = reader.ReadUInt32();
			// Anything other than a local header or a central directory signature means the stream
			// is out of step with the archive and throws.
			if(signature != 67324752 && signature != 33639248)
			{
				throw new ZipException(string.Format("File header signature invalid '{0}'.", signature));
			}
			if(67324752 == signature)
			{
				c_Y7 item = new c_Y7();
				byte[] headerBytes = headerStream.ToArray();
				item.c_YXM(headerBytes, 0);
				ushort length = item.c_ZXM;
				if(length > 0)
				{
					byte[] nameBytes = new byte[length];
					System.IO.MemoryStream nameStream = ReadCompressedBytes(length, true);
					nameStream.Read(nameBytes, 0, length);
					item.c_MS = item.c_FTM(11) ? c_M7.c_YOM(Encoding.UTF8, nameBytes) : c_M7.c_YOM(Encoding.GetEncoding(_codePage), nameBytes);
				}
				else
				{
					item.c_MS = string.Empty;
				}
				// Backslashes are changed to '/' so archive paths use one separator.
				item.c_MS = item.c_MS.Replace('\\', '/');
				length = item.c_BYM;
				ArchiveItemInfo result;
				if(item.c_SJH())
				{
					ReadCompressedBytes(length, true);
					if(item.c_FTM(3))
					{
						ReadDataDescriptor(item);
					}
					result = FindNextItemHeader();
				}
				else
				{
					System.IO.MemoryStream extraStream = ReadCompressedBytes(length, true);
					item.c_DYM(extraStream, length);
					item.c_Y5D = c_A8.c_EYM(item);
					_lastItem = item;
					result = item.c_LQK(this);
					_lastItemInfo = result;
					_itemCount++;
				}
				return result;
			}
			return null;
		}

		#region Nested type: AsyncMethod

		private enum AsyncMethod
		{
			Close = 0,
			AddFileFromPath = 1,
			AddFileFromStream = 2,
			AddFiles = 3,
		}
		#endregion
    }
}
