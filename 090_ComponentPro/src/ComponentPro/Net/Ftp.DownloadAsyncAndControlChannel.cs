using ComponentPro.Diagnostics;
using ComponentPro.IO;
using System.Text;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using ComponentPro;
using ComponentPro.Security;
using Environment = System.Environment;
using File = System.IO.File;
using IAsyncResult = System.IAsyncResult;
using ICryptoTransform = System.Security.Cryptography.ICryptoTransform;
using NotSupportedException = System.NotSupportedException;
using Path = System.IO.Path;
using WaitHandle = System.Threading.WaitHandle;
namespace ComponentPro.Net
{
	/// <summary>
	/// Represents objects and methods to communicate with an FTP server.
	/// </summary>
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		#region + download +
		#region - methods -

		/// <overloads>
		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to another file system.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// </overloads>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory.
		/// However, this parameter may only specify a file pattern. In this case, the remote directory of
		/// this Ftp object must already be set to a valid directory. This parameter may use globbing
		/// characters <b>*</b> and <b>?</b> to represent a file pattern. Whether to use Windows-style file
		/// pattern matching or UNIX-style file pattern matching is determined by the
		/// SearchCondition.FileNamePattern property of the options parameter. Therefore <b>\ </b>is recognized
		/// as an escape character for the globbing characters <b>*</b> and <b>?</b> in Windows style file
		/// pattern matching. However, <b>\ </b>is never recognized as an escape character in UNIX-style file
		/// pattern matching because the directory separator character for paths is often <b>\ </b>in Windows.
		/// In UNIX, passing <b>*</b> and <b>?</b> into method as a command line argument causes shell expansion,
		/// thus UNIX developers usually do not need to escape globbing characters within their method.
		/// </param>
		/// <param name="destinationFileSystem">The destination FileSystem object that the transferred items will be put. This file system must support
		/// ReadWrite. If this file system is this Ftp object itself, the transfers will be either renaming or
		/// upload-download. For example, if all files and subdirectories will be transferred to a new
		/// subdirectory in the same directory, renaming is used. For another example, if they will be
		/// transferred to a new subdirectory in a different directory, upload and then download are used. The
		/// client host's disk has been used for temporary storage during the download-upload process and then
		/// the temporary files will be deleted.
		/// </param>
		/// <param name="destinationDirectoryPath">The directory in the destination file system for all transferred files and subdirectories. The
		/// destination directory will be created if it does not exist.</param>
		/// <param name="options">The options used for this transfer.</param>
		/// <param name="callback">An optional asynchronous callback, to be called when the operation is complete. The callback
		/// is executed in the context of a thread from the thread pool.</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath,
			FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// Arguments are validated on the calling thread before the operation is queued, so bad
			// input throws here rather than in the callback.
			CheckPathAndFileSystem(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath,
				"destinationDirectoryPath", options, 0);
			string directoryPath, fileOrDirectoryName;
			// Splits the remote path into a directory and a final name or pattern. An empty name
			// passes null as the item list, which makes the operation act on the directory itself.
			FileSystemPath.ParseRemoteFileOrDirectoryPath(remoteFileOrDirectoryPath, DirectorySeparators, out directoryPath, out fileOrDirectoryName);
			return this.RaiseAsyncOperation(callback, userState, AsynchronousOperationDownload,
				0, this, directoryPath, string.IsNullOrEmpty(fileOrDirectoryName) ? null : new object[] { fileOrDirectoryName },
				destinationFileSystem, destinationDirectoryPath, options);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to another file system.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory.
		/// However, this parameter may only specify a file pattern. In this case, the remote directory of
		/// this Ftp object must already be set to a valid directory. This parameter may use globbing
		/// characters <b>*</b> and <b>?</b> to represent a file pattern. Whether to use Windows-style file
		/// pattern matching or UNIX-style file pattern matching is determined by the
		/// SearchCondition.FileNamePattern property of the options parameter. Therefore <b>\ </b>is recognized
		/// as an escape character for the globbing characters <b>*</b> and <b>?</b> in Windows style file
		/// pattern matching. However, <b>\ </b>is never recognized as an escape character in UNIX-style file
		/// pattern matching because the directory separator character for paths is often <b>\ </b>in Windows.
		/// In UNIX, passing <b>*</b> and <b>?</b> into method as a command line argument causes shell expansion,
		/// thus UNIX developers usually do not need to escape globbing characters within their method.
		/// </param>
		/// <param name="destinationFileSystem">The destination FileSystem object that the transferred items will be put. This file system must support
		/// ReadWrite. If this file system is this Ftp object itself, the transfers will be either renaming or
		/// upload-download. For example, if all files and subdirectories will be transferred to a new
		/// subdirectory in the same directory, renaming is used. For another example, if they will be
		/// transferred to a new subdirectory in a different directory, upload and then download are used. The
		/// client host's disk has been used for temporary storage during the download-upload process and then
		/// the temporary files will be deleted.
		/// </param>
		/// <param name="destinationDirectoryPath">The directory in the destination file system for all transferred files and subdirectories. The
		/// destination directory will be created if it does not exist.</param>
		/// <param name="options">The options used for this transfer.</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath,
			FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState)
		{
			// Overloads without a callback route completion through OnDownloadCompleted.
			return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options,
				OnDownloadCompleted, userState);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to another file system.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory.
		/// However, this parameter may only specify a file pattern. In this case, the remote directory of
		/// this Ftp object must already be set to a valid directory. This parameter may use globbing
		/// characters <b>*</b> and <b>?</b> to represent a file pattern. Whether to use Windows-style file
		/// pattern matching or UNIX-style file pattern matching is determined by the
		/// SearchCondition.FileNamePattern property of the options parameter. Therefore <b>\ </b>is recognized
		/// as an escape character for the globbing characters <b>*</b> and <b>?</b> in Windows style file
		/// pattern matching. However, <b>\ </b>is never recognized as an escape character in UNIX-style file
		/// pattern matching because the directory separator character for paths is often <b>\ </b>in Windows.
		/// In UNIX, passing <b>*</b> and <b>?</b> into method as a command line argument causes shell expansion,
		/// thus UNIX developers usually do not need to escape globbing characters within their method.
		/// </param>
		/// <param name="destinationFileSystem">The destination FileSystem object that the transferred items will be put. This file system must support
		/// ReadWrite. If this file system is this Ftp object itself, the transfers will be either renaming or
		/// upload-download. For example, if all files and subdirectories will be transferred to a new
		/// subdirectory in the same directory, renaming is used. For another example, if they will be
		/// transferred to a new subdirectory in a different directory, upload and then download are used. The
		/// client host's disk has been used for temporary storage during the download-upload process and then
		/// the temporary files will be deleted.
		/// </param>
		/// <param name="destinationDirectoryPath">The directory in the destination file system for all transferred files and subdirectories. The
		/// destination directory will be created if it does not exist.</param>
		/// <param name="options">The options used for this transfer.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath,
			FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options,
				OnDownloadCompleted, null);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to a
		/// local directory.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory. However, this
		/// parameter may only specify a file pattern. In this case, the remote directory of this Ftp object
		/// must already be set to a valid directory (the remote directory is not the local remote directory
		/// specified in the localDirectoryPath parameter). This parameter may use globbing characters <b>*</b>
		/// and <b>?</b> to represent a file pattern. Whether to use Windows-style file pattern matching or
		/// UNIX-style file pattern matching is determined by the TransferOptions.FileNamePattern property of
		/// the options parameter. Therefore <b>\ </b>is recognized as an escape character for the globbing
		/// characters <b>*</b> and <b>?</b> in Windows style file pattern matching. However, <b>\ </b>is never
		/// recognized as an escape character in UNIX-style file pattern matching because the directory
		/// separator character for paths is often <b>\ </b>in Windows. In UNIX, passing <b>*</b> and <b>?</b>
		/// into method as a command line argument causes shell expansion, thus UNIX developers usually do not
		/// need to escape globbing characters within their method.
		/// </param>
		/// <param name="localDirectoryPath">The local directory that the transferred items will be put. The local directory will be
		/// created if it does not exist. It may be <b>"" </b>or null, which means the default directory, as
		/// specified by the <b>DiskFileSystem.DefaultDirectory</b> property</param>
		/// <param name="callback">An optional asynchronous callback, to be called when the operation is complete. The callback
		/// is executed in the context of a thread from the thread pool.</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, true, callback, userState);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to a
		/// local directory.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory. However, this
		/// parameter may only specify a file pattern. In this case, the remote directory of this Ftp object
		/// must already be set to a valid directory (the remote directory is not the local remote directory
		/// specified in the localDirectoryPath parameter). This parameter may use globbing characters <b>*</b>
		/// and <b>?</b> to represent a file pattern. Whether to use Windows-style file pattern matching or
		/// UNIX-style file pattern matching is determined by the TransferOptions.FileNamePattern property of
		/// the options parameter. Therefore <b>\ </b>is recognized as an escape character for the globbing
		/// characters <b>*</b> and <b>?</b> in Windows style file pattern matching. However, <b>\ </b>is never
		/// recognized as an escape character in UNIX-style file pattern matching because the directory
		/// separator character for paths is often <b>\ </b>in Windows. In UNIX, passing <b>*</b> and <b>?</b>
		/// into method as a command line argument causes shell expansion, thus UNIX developers usually do not
		/// need to escape globbing characters within their method.
		/// </param>
		/// <param name="localDirectoryPath">The local directory that the transferred items will be put. The local directory will be
		/// created if it does not exist. It may be <b>"" </b>or null, which means the default directory, as
		/// specified by the <b>DiskFileSystem.DefaultDirectory</b> property</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath,
			object userState)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, OnDownloadCompleted, userState);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to a
		/// local directory.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory. However, this
		/// parameter may only specify a file pattern. In this case, the remote directory of this Ftp object
		/// must already be set to a valid directory (the remote directory is not the local remote directory
		/// specified in the localDirectoryPath parameter). This parameter may use globbing characters <b>*</b>
		/// and <b>?</b> to represent a file pattern. Whether to use Windows-style file pattern matching or
		/// UNIX-style file pattern matching is determined by the TransferOptions.FileNamePattern property of
		/// the options parameter. Therefore <b>\ </b>is recognized as an escape character for the globbing
		/// characters <b>*</b> and <b>?</b> in Windows style file pattern matching. However, <b>\ </b>is never
		/// recognized as an escape character in UNIX-style file pattern matching because the directory
		/// separator character for paths is often <b>\ </b>in Windows. In UNIX, passing <b>*</b> and <b>?</b>
		/// into method as a command line argument causes shell expansion, thus UNIX developers usually do not
		/// need to escape globbing characters within their method.
		/// </param>
		/// <param name="localDirectoryPath">The local directory that the transferred items will be put. The local directory will be
		/// created if it does not exist. It may be <b>"" </b>or null, which means the default directory, as
		/// specified by the <b>DiskFileSystem.DefaultDirectory</b> property</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, OnDownloadCompleted, null);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to a
		/// local directory.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory. However, this
		/// parameter may only specify a file pattern. In this case, the remote directory of this Ftp object
		/// must already be set to a valid directory (the remote directory is not the local remote directory
		/// specified in the localDirectoryPath parameter). This parameter may use globbing characters <b>*</b>
		/// and <b>?</b> to represent a file pattern. Whether to use Windows-style file pattern matching or
		/// UNIX-style file pattern matching is determined by the TransferOptions.FileNamePattern property of
		/// the options parameter. Therefore <b>\ </b>is recognized as an escape character for the globbing
		/// characters <b>*</b> and <b>?</b> in Windows style file pattern matching. However, <b>\ </b>is never
		/// recognized as an escape character in UNIX-style file pattern matching because the directory
		/// separator character for paths is often <b>\ </b>in Windows. In UNIX, passing <b>*</b> and <b>?</b>
		/// into method as a command line argument causes shell expansion, thus UNIX developers usually do not
		/// need to escape globbing characters within their method.
		/// </param>
		/// <param name="localDirectoryPath">The local directory that the transferred items will be put. The local directory will be
		/// created if it does not exist. It may be <b>"" </b>or null, which means the default directory, as
		/// specified by the <b>DiskFileSystem.DefaultDirectory</b> property</param>
		/// <param name="recursive">If true, perform a recursive transfer, which means pulling or copying all transferred items
		/// and all the contents of all those subdirectories. If false, the search is not recursive. Either
		/// sub-directories or sub-files could be transferred in this type of search.</param>
		/// <param name="callback">An optional asynchronous callback, to be called when the operation is complete. The callback
		/// is executed in the context of a thread from the thread pool.</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath,
			bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// These defaults overwrite existing files and treat symlinks as plain files; only the
			// recursion mode depends on the argument.
			TransferOptions options = new TransferOptions(true,
				recursive ? RecursionMode.SearchRecursively : RecursionMode.NotSearchRecursively, true, null,
				FileExistsResolveAction.Overwrite, SymlinksResolveAction.UseSymlinksAsFiles);
			return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, options, callback, userState);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to a
		/// local directory.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory. However, this
		/// parameter may only specify a file pattern. In this case, the remote directory of this Ftp object
		/// must already be set to a valid directory (the remote directory is not the local remote directory
		/// specified in the localDirectoryPath parameter). This parameter may use globbing characters <b>*</b>
		/// and <b>?</b> to represent a file pattern. Whether to use Windows-style file pattern matching or
		/// UNIX-style file pattern matching is determined by the TransferOptions.FileNamePattern property of
		/// the options parameter. Therefore <b>\ </b>is recognized as an escape character for the globbing
		/// characters <b>*</b> and <b>?</b> in Windows style file pattern matching. However, <b>\ </b>is never
		/// recognized as an escape character in UNIX-style file pattern matching because the directory
		/// separator character for paths is often <b>\ </b>in Windows. In UNIX, passing <b>*</b> and <b>?</b>
		/// into method as a command line argument causes shell expansion, thus UNIX developers usually do not
		/// need to escape globbing characters within their method.
		/// </param>
		/// <param name="localDirectoryPath">The local directory that the transferred items will be put. The local directory will be
		/// created if it does not exist. It may be <b>"" </b>or null, which means the default directory, as
		/// specified by the <b>DiskFileSystem.DefaultDirectory</b> property</param>
		/// <param name="recursive">If true, perform a recursive transfer, which means pulling or copying all transferred items
		/// and all the contents of all those subdirectories. If false, the search is not recursive. Either
		/// sub-directories or sub-files could be transferred in this type of search.</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath,
			bool recursive, object userState)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, recursive, OnDownloadCompleted, userState);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to a
		/// local directory.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory. However, this
		/// parameter may only specify a file pattern. In this case, the remote directory of this Ftp object
		/// must already be set to a valid directory (the remote directory is not the local remote directory
		/// specified in the localDirectoryPath parameter). This parameter may use globbing characters <b>*</b>
		/// and <b>?</b> to represent a file pattern. Whether to use Windows-style file pattern matching or
		/// UNIX-style file pattern matching is determined by the TransferOptions.FileNamePattern property of
		/// the options parameter. Therefore <b>\ </b>is recognized as an escape character for the globbing
		/// characters <b>*</b> and <b>?</b> in Windows style file pattern matching. However, <b>\ </b>is never
		/// recognized as an escape character in UNIX-style file pattern matching because the directory
		/// separator character for paths is often <b>\ </b>in Windows. In UNIX, passing <b>*</b> and <b>?</b>
		/// into method as a command line argument causes shell expansion, thus UNIX developers usually do not
		/// need to escape globbing characters within their method.
		/// </param>
		/// <param name="localDirectoryPath">The local directory that the transferred items will be put. The local directory will be
		/// created if it does not exist. It may be <b>"" </b>or null, which means the default directory, as
		/// specified by the <b>DiskFileSystem.DefaultDirectory</b> property</param>
		/// <param name="recursive">If true, perform a recursive transfer, which means pulling or copying all transferred items
		/// and all the contents of all those subdirectories. If false, the search is not recursive. Either
		/// sub-directories or sub-files could be transferred in this type of search.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath,
			bool recursive)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, recursive, OnDownloadCompleted, null);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to a
		/// local directory.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory. However, this
		/// parameter may only specify a file pattern. In this case, the remote directory of this Ftp object
		/// must already be set to a valid directory (the remote directory is not the local remote directory
		/// specified in the localDirectoryPath parameter). This parameter may use globbing characters <b>*</b>
		/// and <b>?</b> to represent a file pattern. Whether to use Windows-style file pattern matching or
		/// UNIX-style file pattern matching is determined by the TransferOptions.FileNamePattern property of
		/// the options parameter. Therefore <b>\ </b>is recognized as an escape character for the globbing
		/// characters <b>*</b> and <b>?</b> in Windows style file pattern matching. However, <b>\ </b>is never
		/// recognized as an escape character in UNIX-style file pattern matching because the directory
		/// separator character for paths is often <b>\ </b>in Windows. In UNIX, passing <b>*</b> and <b>?</b>
		/// into method as a command line argument causes shell expansion, thus UNIX developers usually do not
		/// need to escape globbing characters within their method.
		/// </param>
		/// <param name="localDirectoryPath">The local directory that the transferred items will be put. The local directory will be
		/// created if it does not exist. It may be <b>"" </b>or null, which means the default directory, as
		/// specified by the <b>DiskFileSystem.DefaultDirectory</b> property</param>
		/// <param name="options">The options used for this transfer..</param>
		/// <param name="callback">An optional asynchronous callback, to be called when the operation is complete. The callback
		/// is executed in the context of a thread from the thread pool.</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath,
			TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// A new DiskFileSystem is created for each call, so local downloads share no
			// destination state between operations.
			FileSystem localFileSystem = new DiskFileSystem();
			CheckPathAndFileSystem(remoteFileOrDirectoryPath, localFileSystem, localDirectoryPath, "localDirectoryPath",
				options, 0);
			string directoryPath, fileOrDirectoryName;
			FileSystemPath.ParseRemoteFileOrDirectoryPath(remoteFileOrDirectoryPath, DirectorySeparators, out directoryPath, out fileOrDirectoryName);
			return this.RaiseAsyncOperation(callback, userState, AsynchronousOperationDownload, 0, this,
				directoryPath, string.IsNullOrEmpty(fileOrDirectoryName) ? null : new object[] { fileOrDirectoryName },
				localFileSystem, localDirectoryPath, options);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to a
		/// local directory.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory. However, this
		/// parameter may only specify a file pattern. In this case, the remote directory of this Ftp object
		/// must already be set to a valid directory (the remote directory is not the local remote directory
		/// specified in the localDirectoryPath parameter). This parameter may use globbing characters <b>*</b>
		/// and <b>?</b> to represent a file pattern. Whether to use Windows-style file pattern matching or
		/// UNIX-style file pattern matching is determined by the TransferOptions.FileNamePattern property of
		/// the options parameter. Therefore <b>\ </b>is recognized as an escape character for the globbing
		/// characters <b>*</b> and <b>?</b> in Windows style file pattern matching. However, <b>\ </b>is never
		/// recognized as an escape character in UNIX-style file pattern matching because the directory
		/// separator character for paths is often <b>\ </b>in Windows. In UNIX, passing <b>*</b> and <b>?</b>
		/// into method as a command line argument causes shell expansion, thus UNIX developers usually do not
		/// need to escape globbing characters within their method.
		/// </param>
		/// <param name="localDirectoryPath">The local directory that the transferred items will be put. The local directory will be
		/// created if it does not exist. It may be <b>"" </b>or null, which means the default directory, as
		/// specified by the <b>DiskFileSystem.DefaultDirectory</b> property</param>
		/// <param name="options">The options used for this transfer..</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath,
			TransferOptions options, object userState)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, options, OnDownloadCompleted, userState);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to a
		/// local directory.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory. However, this
		/// parameter may only specify a file pattern. In this case, the remote directory of this Ftp object
		/// must already be set to a valid directory (the remote directory is not the local remote directory
		/// specified in the localDirectoryPath parameter). This parameter may use globbing characters <b>*</b>
		/// and <b>?</b> to represent a file pattern. Whether to use Windows-style file pattern matching or
		/// UNIX-style file pattern matching is determined by the TransferOptions.FileNamePattern property of
		/// the options parameter. Therefore <b>\ </b>is recognized as an escape character for the globbing
		/// characters <b>*</b> and <b>?</b> in Windows style file pattern matching. However, <b>\ </b>is never
		/// recognized as an escape character in UNIX-style file pattern matching because the directory
		/// separator character for paths is often <b>\ </b>in Windows. In UNIX, passing <b>*</b> and <b>?</b>
		/// into method as a command line argument causes shell expansion, thus UNIX developers usually do not
		/// need to escape globbing characters within their method.
		/// </param>
		/// <param name="localDirectoryPath">The local directory that the transferred items will be put. The local directory will be
		/// created if it does not exist. It may be <b>"" </b>or null, which means the default directory, as
		/// specified by the <b>DiskFileSystem.DefaultDirectory</b> property</param>
		/// <param name="options">The options used for this transfer.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath,
			TransferOptions options)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, options, OnDownloadCompleted, null);
		}

		/// <overloads>
		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to another file system.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// </overloads>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory.
		/// However, this parameter may only specify a file pattern. In this case, the remote directory of
		/// this Ftp object must already be set to a valid directory. This parameter may use globbing
		/// characters <b>*</b> and <b>?</b> to represent a file pattern. Whether to use Windows-style file
		/// pattern matching or UNIX-style file pattern matching is determined by the
		/// SearchCondition.FileNamePattern property of the options parameter. Therefore <b>\ </b>is recognized
		/// as an escape character for the globbing characters <b>*</b> and <b>?</b> in Windows style file
		/// pattern matching. However, <b>\ </b>is never recognized as an escape character in UNIX-style file
		/// pattern matching because the directory separator character for paths is often <b>\ </b>in Windows.
		/// In UNIX, passing <b>*</b> and <b>?</b> into method as a command line argument causes shell expansion,
		/// thus UNIX developers usually do not need to escape globbing characters within their method.
		/// </param>
		/// <param name="destinationFileSystem">The destination FileSystem object that the transferred items will be put. This file system must support
		/// ReadWrite. If this file system is this Ftp object itself, the transfers will be either renaming or
		/// upload-download. For example, if all files and subdirectories will be transferred to a new
		/// subdirectory in the same directory, renaming is used. For another example, if they will be
		/// transferred to a new subdirectory in a different directory, upload and then download are used. The
		/// client host's disk has been used for temporary storage during the download-upload process and then
		/// the temporary files will be deleted.
		/// </param>
		/// <param name="destinationDirectoryPath">The directory in the destination file system for all transferred files and subdirectories. The
		/// destination directory will be created if it does not exist.</param>
		/// <param name="callback">An optional asynchronous callback, to be called when the operation is complete. The callback
		/// is executed in the context of a thread from the thread pool.</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath,
			FileSystem destinationFileSystem, string destinationDirectoryPath,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, true, callback, userState);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to another file system.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory.
		/// However, this parameter may only specify a file pattern. In this case, the remote directory of
		/// this Ftp object must already be set to a valid directory. This parameter may use globbing
		/// characters <b>*</b> and <b>?</b> to represent a file pattern. Whether to use Windows-style file
		/// pattern matching or UNIX-style file pattern matching is determined by the
		/// SearchCondition.FileNamePattern property of the options parameter. Therefore <b>\ </b>is recognized
		/// as an escape character for the globbing characters <b>*</b> and <b>?</b> in Windows style file
		/// pattern matching. However, <b>\ </b>is never recognized as an escape character in UNIX-style file
		/// pattern matching because the directory separator character for paths is often <b>\ </b>in Windows.
		/// In UNIX, passing <b>*</b> and <b>?</b> into method as a command line argument causes shell expansion,
		/// thus UNIX developers usually do not need to escape globbing characters within their method.
		/// </param>
		/// <param name="destinationFileSystem">The destination FileSystem object that the transferred items will be put. This file system must support
		/// ReadWrite. If this file system is this Ftp object itself, the transfers will be either renaming or
		/// upload-download. For example, if all files and subdirectories will be transferred to a new
		/// subdirectory in the same directory, renaming is used. For another example, if they will be
		/// transferred to a new subdirectory in a different directory, upload and then download are used. The
		/// client host's disk has been used for temporary storage during the download-upload process and then
		/// the temporary files will be deleted.
		/// </param>
		/// <param name="destinationDirectoryPath">The directory in the destination file system for all transferred files and subdirectories. The
		/// destination directory will be created if it does not exist.</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath,
			FileSystem destinationFileSystem, string destinationDirectoryPath, object userState)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath,
				OnDownloadCompleted, userState);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to another file system.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory.
		/// However, this parameter may only specify a file pattern. In this case, the remote directory of
		/// this Ftp object must already be set to a valid directory. This parameter may use globbing
		/// characters <b>*</b> and <b>?</b> to represent a file pattern. Whether to use Windows-style file
		/// pattern matching or UNIX-style file pattern matching is determined by the
		/// SearchCondition.FileNamePattern property of the options parameter. Therefore <b>\ </b>is recognized
		/// as an escape character for the globbing characters <b>*</b> and <b>?</b> in Windows style file
		/// pattern matching. However, <b>\ </b>is never recognized as an escape character in UNIX-style file
		/// pattern matching because the directory separator character for paths is often <b>\ </b>in Windows.
		/// In UNIX, passing <b>*</b> and <b>?</b> into method as a command line argument causes shell expansion,
		/// thus UNIX developers usually do not need to escape globbing characters within their method.
		/// </param>
		/// <param name="destinationFileSystem">The destination FileSystem object that the transferred items will be put. This file system must support
		/// ReadWrite. If this file system is this Ftp object itself, the transfers will be either renaming or
		/// upload-download. For example, if all files and subdirectories will be transferred to a new
		/// subdirectory in the same directory, renaming is used. For another example, if they will be
		/// transferred to a new subdirectory in a different directory, upload and then download are used. The
		/// client host's disk has been used for temporary storage during the download-upload process and then
		/// the temporary files will be deleted.
		/// </param>
		/// <param name="destinationDirectoryPath">The directory in the destination file system for all transferred files and subdirectories. The
		/// destination directory will be created if it does not exist.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath,
			FileSystem destinationFileSystem, string destinationDirectoryPath)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, OnDownloadCompleted, null);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to another file system.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory.
		/// However, this parameter may only specify a file pattern. In this case, the remote directory of
		/// this Ftp object must already be set to a valid directory. This parameter may use globbing
		/// characters <b>*</b> and <b>?</b> to represent a file pattern. Whether to use Windows-style file
		/// pattern matching or UNIX-style file pattern matching is determined by the
		/// SearchCondition.FileNamePattern property of the options parameter. Therefore <b>\ </b>is recognized
		/// as an escape character for the globbing characters <b>*</b> and <b>?</b> in Windows style file
		/// pattern matching. However, <b>\ </b>is never recognized as an escape character in UNIX-style file
		/// pattern matching because the directory separator character for paths is often <b>\ </b>in Windows.
		/// In UNIX, passing <b>*</b> and <b>?</b> into method as a command line argument causes shell expansion,
		/// thus UNIX developers usually do not need to escape globbing characters within their method.
		/// </param>
		/// <param name="destinationFileSystem">The destination FileSystem object that the transferred items will be put. This file system must support
		/// ReadWrite. If this file system is this Ftp object itself, the transfers will be either renaming or
		/// upload-download. For example, if all files and subdirectories will be transferred to a new
		/// subdirectory in the same directory, renaming is used. For another example, if they will be
		/// transferred to a new subdirectory in a different directory, upload and then download are used. The
		/// client host's disk has been used for temporary storage during the download-upload process and then
		/// the temporary files will be deleted.
		/// </param>
		/// <param name="destinationDirectoryPath">The directory in the destination file system for all transferred files and subdirectories. The
		/// destination directory will be created if it does not exist.</param>
		/// <param name="recursive">If true, perform a recursive transfer, which means pulling or copying all transferred items
		/// and all the contents of all those subdirectories. If false, the search is not recursive. Either
		/// sub-directories or sub-files could be transferred in this type of search.
		/// </param>
		/// <param name="callback">An optional asynchronous callback, to be called when the operation is complete. The callback
		/// is executed in the context of a thread from the thread pool.</param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath,
			FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// Same fixed defaults as the local overload: existing files are overwritten and
			// symlinks are treated as files.
			TransferOptions options = new TransferOptions(true,
				recursive ? RecursionMode.SearchRecursively : RecursionMode.NotSearchRecursively, true, null,
				FileExistsResolveAction.Overwrite, SymlinksResolveAction.UseSymlinksAsFiles);
			return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options,
				callback, userState);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to another file system.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory.
		/// However, this parameter may only specify a file pattern. In this case, the remote directory of
		/// this Ftp object must already be set to a valid directory. This parameter may use globbing
		/// characters <b>*</b> and <b>?</b> to represent a file pattern. Whether to use Windows-style file
		/// pattern matching or UNIX-style file pattern matching is determined by the
		/// SearchCondition.FileNamePattern property of the options parameter. Therefore <b>\ </b>is recognized
		/// as an escape character for the globbing characters <b>*</b> and <b>?</b> in Windows style file
		/// pattern matching. However, <b>\ </b>is never recognized as an escape character in UNIX-style file
		/// pattern matching because the directory separator character for paths is often <b>\ </b>in Windows.
		/// In UNIX, passing <b>*</b> and <b>?</b> into method as a command line argument causes shell expansion,
		/// thus UNIX developers usually do not need to escape globbing characters within their method.
		/// </param>
		/// <param name="destinationFileSystem">The destination FileSystem object that the transferred items will be put. This file system must support
		/// ReadWrite. If this file system is this Ftp object itself, the transfers will be either renaming or
		/// upload-download. For example, if all files and subdirectories will be transferred to a new
		/// subdirectory in the same directory, renaming is used. For another example, if they will be
		/// transferred to a new subdirectory in a different directory, upload and then download are used. The
		/// client host's disk has been used for temporary storage during the download-upload process and then
		/// the temporary files will be deleted.
		/// </param>
		/// <param name="destinationDirectoryPath">The directory in the destination file system for all transferred files and subdirectories. The
		/// destination directory will be created if it does not exist.</param>
		/// <param name="recursive">If true, perform a recursive transfer, which means pulling or copying all transferred items
		/// and all the contents of all those subdirectories. If false, the search is not recursive. Either
		/// sub-directories or sub-files could be transferred in this type of search.
		/// </param>
		/// <param name="userState">A user-definable state object that is passed to the callback method.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath,
			FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, object userState)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, recursive,
				OnDownloadCompleted, userState);
		}

		/// <summary>Begins an asynchronous operation to transfer files and directories from a remote directory to another file system.
		/// <para>For more information about the execution of asynchronous operations, see the help topic of the FileSystem.CopyAsync method.</para></summary>
		/// <param name="remoteFileOrDirectoryPath">The remote file or directory to transfer. If this parameter specifies a
		/// complete path, the specified file or directory may not exist in the remote directory.
		/// However, this parameter may only specify a file pattern. In this case, the remote directory of
		/// this Ftp object must already be set to a valid directory. This parameter may use globbing
		/// characters <b>*</b> and <b>?</b> to represent a file pattern. Whether to use Windows-style file
		/// pattern matching or UNIX-style file pattern matching is determined by the
		/// SearchCondition.FileNamePattern property of the options parameter. Therefore <b>\ </b>is recognized
		/// as an escape character for the globbing characters <b>*</b> and <b>?</b> in Windows style file
		/// pattern matching. However, <b>\ </b>is never recognized as an escape character in UNIX-style file
		/// pattern matching because the directory separator character for paths is often <b>\ </b>in Windows.
		/// In UNIX, passing <b>*</b> and <b>?</b> into method as a command line argument causes shell expansion,
		/// thus UNIX developers usually do not need to escape globbing characters within their method.
		/// </param>
		/// <param name="destinationFileSystem">The destination FileSystem object that the transferred items will be put. This file system must support
		/// ReadWrite. If this file system is this Ftp object itself, the transfers will be either renaming or
		/// upload-download. For example, if all files and subdirectories will be transferred to a new
		/// subdirectory in the same directory, renaming is used. For another example, if they will be
		/// transferred to a new subdirectory in a different directory, upload and then download are used. The
		/// client host's disk has been used for temporary storage during the download-upload process and then
		/// the temporary files will be deleted.
		/// </param>
		/// <param name="destinationDirectoryPath">The directory in the destination file system for all transferred files and subdirectories. The
		/// destination directory will be created if it does not exist.</param>
		/// <param name="recursive">If true, perform a recursive transfer, which means pulling or copying all transferred items
		/// and all the contents of all those subdirectories. If false, the search is not recursive. Either
		/// sub-directories or sub-files could be transferred in this type of search.</param>
		///<returns>An ExtendedAsyncResult that represents the asynchronous transfer, which could still be pending.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath,
			FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive)
		{
			return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, recursive,
				OnDownloadCompleted, null);
		}

		#endregion
		#endregion

		/// <summary>
		/// Traces an outgoing command and raises the event with the command filled in and the
		/// response left null.
		/// </summary>
		private void OnCommandResponse(string command, AsyncOperation asyncOperation)
		{
			WriteTrace(TraceEventType.Information, Direction.Send, command);
			OnCommandResponse(this, new CommandResponseEventArgs(command, null, asyncOperation));
		}

		/// <summary>
		/// Traces an incoming reply and raises the same event with the response filled in and the
		/// command left null.
		/// </summary>
		internal void OnResponseReceived(string response, AsyncOperation asyncOperation)
		{
			WriteTrace(TraceEventType.Information, Direction.Receive, response);
			OnCommandResponse(this, new CommandResponseEventArgs(null, response, asyncOperation));
		}

		internal void WriteTrace(TraceEventType level, Direction direction, string msg)
		{
			XTrace.WriteLine(this, level, direction.ToString(), msg);
		}

		internal void WriteTrace(TraceEventType level, Direction direction, string msg,
			byte[] buff, int offset, int count)
		{
			XTrace.WriteLine(this, level, direction.ToString(), msg, buff, offset, count);
		}

		internal void WriteTrace(TraceEventType level, Direction direction, string format, params object[] args)
		{
			XTrace.WriteLine(this, level, direction.ToString(), format, args);
		}

		/// <summary>
		/// Returns true when the object is free to lock. It returns false, meaning "wait and
		/// retry", only while the lock is held and c_XSC is set. With c_XSC clear, a held lock
		/// throws NotFinished at once instead of waiting.
		/// </summary>
		private bool CheckBusy()
		{
			if (c_MQC)
			{
				if (!c_XSC)
				{
					WriteTrace(TraceEventType.Error, Direction.Internal, "Cannot do another operation because the Ftp object is locked by another operation which is still in progress.");
					throw new FtpException("Cannot do another operation because the Ftp object is locked by another operation which is still in progress.", FtpExceptionStatus.NotFinished);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Spins in 1 ms sleeps outside the monitor until the object is free. Disposal is checked
		/// on every pass, so a waiter does not hang on a disposed object.
		/// </summary>
		private void Lock()
		{
			while (true)
			{
				lock (c_XAA)
				{
					if (State == RemoteFileSystemState.Disposed)
					{
						throw new ObjectDisposedException(c_R3, "Ftp object was disposed.");
					}
					if (CheckBusy())
					{
						c_MQC = true;
						break;
					}
				}

				// The sleep is outside the lock so the current holder can take c_XAA to call
				// Unlock.
				Thread.Sleep(1);
			}
		}

		private void Unlock()
		{
			lock (c_XAA)
			{
				// Unlocking an unlocked object is allowed only in the Idle or Disposed state, the
				// states a CloseConnection or Reset can leave behind.
				if (!c_MQC && State != RemoteFileSystemState.Idle && State != RemoteFileSystemState.Disposed)
				{
					WriteTrace(TraceEventType.Error, Direction.Internal, "Ftp object is not locked.");
					throw new InvalidOperationException("Ftp object is not locked.");
				}
				c_MQC = false;
			}
		}

		/// <summary>
		/// The unlocked pre-check skips taking the lock when there is nothing to change; the write
		/// itself happens under c_XAA.
		/// </summary>
		private void ResetTransferState()
		{
			if (c_DTC == TransferState.None)
			{
				return;
			}
			lock (c_XAA)
			{
				c_DTC = TransferState.None;
			}
		}

		private void SetTransferState(TransferState state)
		{
			if (c_DTC == state)
			{
				return;
			}
			lock (c_XAA)
			{
				c_DTC = state;
			}
		}

		/// <summary>
		/// Enforces the allowed state transitions. From Idle only Connecting or Disposed are
		/// allowed, Disposed allows no change at all, and Connecting from any connected state
		/// throws. Setting the current state again is a no-op and raises no event.
		/// </summary>
		private void SetState(RemoteFileSystemState newState, AsyncOperation asyncOperation)
		{
			if (c_PAA == newState)
			{
				return;
			}
			WriteTrace(TraceEventType.Verbose, Direction.Internal, "State changed from " + c_PAA + " to " + newState);
			RemoteFileSystemState oldState = c_PAA;
			switch (c_PAA)
			{
				case RemoteFileSystemState.Idle:
					switch (newState)
					{
						case RemoteFileSystemState.Connecting:
						case RemoteFileSystemState.Disposed:
							c_PAA = newState;
							OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOperation));
							return;
						default:
							throw new InvalidOperationException("Not connected to the server.");
					}
				case RemoteFileSystemState.Disposed:
					throw new ObjectDisposedException(c_R3);
			}
			switch (newState)
			{
				case RemoteFileSystemState.Connecting:
					throw new InvalidOperationException("Already connected to the server.");
				case RemoteFileSystemState.Sending:
					// Sending is allowed only after a final reply has been read (Receiving) or an
					// intermediate one (Reading). Any other prior state means a reply is still
					// outstanding.
					if (oldState != RemoteFileSystemState.Receiving && oldState != RemoteFileSystemState.Reading)
						throw
							new InvalidOperationException(
								"The response for previous command was not received. The previous command was probably timed out. You may want to reconnect or call the Flush method to clear the current Sending or Reading state.");
					break;
			}
			c_PAA = newState;
			OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOperation));
		}

		private void CheckConnected()
		{
			if (!c_LQC)
			{
				throw new InvalidOperationException("Not connected to the server.");
			}
		}

		/// <summary>
		/// Shuts down the connection and then the service, clears the transfer state, and returns
		/// to Idle with all session fields reset. Reset runs only when not disposed, because
		/// SetState would throw from Disposed.
		/// </summary>
		private void CloseConnection(c_KF mode, AsyncOperation asyncOperation)
		{
			c_NF connection = c_JTC;
			if (connection != null)
				connection.c_Q1A();

			c_XF service = c_HLA;
			if (service != null)
				service.c_XWA(mode);

			ResetTransferState();
			if (State != RemoteFileSystemState.Disposed)
			{
				SetState(RemoteFileSystemState.Idle, asyncOperation);
				Reset();
			}
			// Cleared even after a dispose, which skips Reset.
			c_KTC = null;
		}

		/// <summary>
		/// Restores every per-connection field to its disconnected default under the lock,
		/// including releasing the busy flag and the encryptors. A later connect therefore starts
		/// from a known state.
		/// </summary>
		private void Reset()
		{
			lock (c_XAA)
			{
				c_JTC = null;
				c_MQC = false;
				c_MTC = 0;
				c_LQC = false;
				c_OQC = false;
				c_LTC = null;
				c_NTC = false;
				c_OTC = null;
				c_QSC.c_KPC = FtpFeatures.c_TE.A;
				// -1 is the "not set" value for this field after a disconnect.
				c_PTC = -1;
				c_QTC = FtpTransferMode.Stream;
				c_RTC = false;
				c_SSC = null;
				c_STC = null;
				c_TTC = null;
				c_UTC = 0;
				c_VTC = 0;
				c_WTC = FtpServerType.GenericFtp;
				c_UNC = new c_YE(this);
				c_XTC = c_CB.B;
				c_YTC = c_CB.B;
				c_ZTC = c_CB.B;
				c_AUC = true;
				c_BUC = null;
				c_CUC = null;
				c_HYA = null;
				c_JQC = 0;
				c_WYA = null;
				c_DUC = false;
				c_EUC = c_BB.B;
				c_FUC = null;
				c_GUC = false;
				c_HUC = null;
				c_JUC = FtpSecurityMode.None;
				c_KUC = null;
				c_MUC = null;
				c_ZNC = null;
				c_PNC = false;
			}
		}

		/// <summary>
		/// The clock is not restarted while c_YZB(c_ABA) holds. That keeps the abort timeout in
		/// CheckTimeout measured from when its clock was last set, rather than from the latest
		/// read.
		/// </summary>
		internal int ResetTimeoutTimer()
		{
			if (!c_YZB(c_ABA))
				c_MTC = Environment.TickCount;
			return c_MTC;
		}

		/// <summary>
		/// Two limits are checked against the same elapsed time. c_TQA applies always and throws
		/// Timeout; c_OUC applies only while c_YZB(c_ABA) holds and throws a cancellation. A value
		/// of 0 or less disables either limit.
		/// </summary>
		internal void CheckTimeout()
		{
			int differ;
			lock (c_XAA)
			{
				// Integer subtraction of TickCount values gives the right elapsed time even if
				// TickCount wrapped in between.
				differ = Environment.TickCount - c_MTC;
				if (c_TQA > 0 && differ > c_TQA)
				{
					WriteTrace(TraceEventType.Information, Direction.Internal, "Timeout exceeded.");
					throw new FtpException("Timeout exceeded.", FtpExceptionStatus.Timeout);
				}
				if (c_YZB(c_ABA) && c_OUC > 0 && differ > c_OUC)
				{
					WriteTrace(TraceEventType.Information, Direction.Internal, "Abort timeout exceeded.");
					throw new FileSystemOperationCancelledException("Abort timeout exceeded.", null);
				}
			}
		}

		/// <summary>
		/// Traces every exception. If the object was disposed mid-operation, any exception other
		/// than ObjectDisposedException is thrown as an FtpException at once; otherwise the
		/// exception is returned for the caller to throw.
		/// </summary>
		internal override Exception c_GWB(Exception exception)
		{
			WriteTrace(TraceEventType.Error, Direction.Internal, exception.ToString());
			if (c_PAA == RemoteFileSystemState.Disposed)
				if (!(exception is ObjectDisposedException))
					throw new FtpException("Ftp object was disposed while an operation was in progress.", exception,
						FtpExceptionStatus.OperationFailed);
			return exception;
		}

		/// <summary>
		/// Encrypts only the parameter part of a command; the verb before the first space stays
		/// plain so the server can still parse it. A command with no space, or with nothing after
		/// the space, is returned unchanged.
		/// </summary>
		private string EncryptCommand(string command, Encoding encoding, ICryptoTransform encryptor)
		{
			int i = command.IndexOf(' ');
			if (i < 0)
				return command;
			string parameter = command.Substring(i + 1);
			if (parameter.Length == 0)
				return command;
			int blockSize = encryptor.OutputBlockSize;
			byte[] buffer = encoding.GetBytes(parameter);
			// The cipher works on whole blocks, so the parameter bytes are zero-padded up to the
			// next multiple of the output block size. For example, with a block size of 8 and a
			// 13-byte parameter, the buffer grows to 8 * (13 / 8 + 1) = 16 bytes. A length that is
			// already a multiple is left as is.
			if (buffer.Length % blockSize != 0)
			{
				byte[] encrypted = new byte[blockSize * (buffer.Length / blockSize + 1)];
				buffer.CopyTo(encrypted, 0);
				buffer = encrypted;
			}
			// Transforms in place, so the input and output buffers are the same array and the
			// block-aligned length from above is required.
			encryptor.TransformBlock(buffer, 0, buffer.Length, buffer, 0);
			// Base64 padding characters are trimmed from the sent text. DecryptResponse puts them
			// back with PadRight before decoding, so the two steps have to stay in step.
			return command.Substring(0, i + 1) + Convert.ToBase64String(buffer).TrimEnd('=');
		}

		private void WriteLineAux(string line, AsyncOperation asyncOperation)
		{
			string command;
			if (c_MUC != null)
			{
				command = EncryptCommand(line, c_KNA(), c_MUC);
			}
			else
			{
				command = line;
			}
			// Each command line is terminated with CRLF, as FTP requires, and the whole line,
			// including any encrypted parameter, is encoded with the same encoding.
			byte[] cmd = c_KNA().GetBytes(command + "\r\n");
			c_JTC.c_MBB(cmd, asyncOperation);
		}

		internal void WriteCommand(string command, AsyncOperation asyncOperation)
		{
			WriteCommand(command, null, asyncOperation);
		}

		private void WriteCommand(string command, string displayedCommand, AsyncOperation asyncOperation)
		{
			if (c_PAA == RemoteFileSystemState.Disposed)
			{
				throw new ObjectDisposedException(c_R3);
			}
			// A pending reply (c_BUC set) must be drained before a new command is sent. Otherwise
			// the next read would pair that old reply with the new command. The wait is bounded by
			// CheckTimeout.
			if (c_BUC != null)
			{
				ResetTimeoutTimer();
				FtpResponse oldResponse;
				while ((oldResponse = c_JTC.c_XUC(asyncOperation)) == null)
				{
					CheckTimeout();
				}
				c_BUC = null;
			}
			try
			{
				// SetState rejects Sending unless the previous state was Receiving or Reading.
				// This guards against sending while an earlier reply is still unread.
				SetState(RemoteFileSystemState.Sending, asyncOperation);
				ResetTimeoutTimer();
				WriteLineAux(command, asyncOperation);
				// The displayed text, when given, is what gets traced and raised in the event
				// instead of the real command. The bytes sent on the wire are always the real
				// command.
				if (displayedCommand != null)
				{
					OnCommandResponse(displayedCommand, asyncOperation);
				}
				else
				{
					OnCommandResponse(command, asyncOperation);
				}
				SetState(RemoteFileSystemState.Waiting, asyncOperation);
			}
			catch (FtpException exc)
			{
				// Only a ConnectionClosed status closes the connection; any other FtpException
				// leaves it open.
				if (exc.Status == FtpExceptionStatus.ConnectionClosed)
				{
					CloseConnection(c_KF.B, asyncOperation);
				}
				c_YUC(asyncOperation);
				throw;
			}
			catch (SocketException exc)
			{
				CloseConnection(c_KF.C, asyncOperation);
				throw new FtpException(exc, FtpExceptionStatus.SendFailure);
			}
		}

		/// <summary>
		/// While NOOPs are outstanding (c_VTC &gt; 0) and c_AVC &gt; 0, recognises replies that
		/// look like answers to a NOOP and drops them. This keeps them from being taken as the
		/// reply to a real command. Each match consumes one outstanding NOOP.
		/// </summary>
		private bool IdentifyAndRemoveProxyNoopResponse(FtpResponse response)
		{
			if (c_VTC > 0)
			{
				if (c_AVC > 0)
				{
					// Matching uses codes 211-213, a code 200 whose text starts with one of
					// several known phrasings, or a 451 "Another command is currently pending".
					// The prefix comparisons are ordinal and case-sensitive.
					if ((response.Code >= 211 && response.Code <= 213)
						|| (response.Code == 200
							&& (response.Description.StartsWith("OK", StringComparison.Ordinal)
								|| response.Description.StartsWith("NOOP", StringComparison.Ordinal)
								|| response.Description.StartsWith("Command NOOP succeed", StringComparison.Ordinal)
								|| response.Description.StartsWith("No-operation ", StringComparison.Ordinal)
								|| response.Description.StartsWith("No operation ", StringComparison.Ordinal)
								|| response.Description.StartsWith("Ok. Parameter was ", StringComparison.Ordinal)
								|| response.Description.StartsWith("Command okay", StringComparison.Ordinal)))
						|| (response.Code == 451
							&& response.Description.StartsWith("Another command is currently pending", StringComparison.Ordinal)))
					{
						WriteTrace(TraceEventType.Verbose, Direction.Internal, "NOOP response detected.");
						c_VTC--;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Polls for a reply without blocking for long. It is valid only in the Receiving or
		/// Waiting state and throws on any other state, including a dispose.
		/// </summary>
		internal FtpResponse PollResponse(bool immediate, AsyncOperation asyncOperation)
		{
			switch (c_PAA)
			{
				case RemoteFileSystemState.Disposed:
					throw new ObjectDisposedException(c_R3);
				case RemoteFileSystemState.Receiving:
				case RemoteFileSystemState.Waiting:
					int now, span;
					// When c_AVC is positive and more than c_AVC ticks have passed since the last
					// NOOP, a NOOP is sent. c_VTC counts it, so its reply can later be identified
					// and discarded.
					if (c_AVC > 0)
					{
						now = Environment.TickCount;
						// TickCount subtraction stays correct across the wraparound of
						// Environment.TickCount, because the int difference wraps as well.
						span = now - c_UTC;
						if (span > c_AVC)
						{
							OnCommandResponse("NOOP", asyncOperation);
							c_JTC.c_EVC();
							c_UTC = now;
							c_VTC++;
						}
					}
					// An immediate poll waits 0 ms for data; otherwise it waits 1 ms. If no data
					// is ready the method returns null without reading.
					int timeout = immediate ? 0 : 1;
					if (!c_JTC.c_FVC(timeout))
						return null;
					FtpResponse r;
					try
					{
						r = c_JTC.c_XUC(asyncOperation);
					}
					catch (FtpException exc)
					{
						if (exc.Status == FtpExceptionStatus.ConnectionClosed)
						{
							CloseConnection(c_KF.B, asyncOperation);
						}
						throw;
					}
					catch (SocketException exc)
					{
						CloseConnection(c_KF.C, asyncOperation);
						throw new FtpException(exc, FtpExceptionStatus.SocketError);
					}
					// A NOOP reply is turned into null, so callers see it as "no response yet"
					// rather than as a reply.
					if (r != null && IdentifyAndRemoveProxyNoopResponse(r))
					{
						r = null;
					}
					if (r != null)
					{
						// Only final reply groups (2, 4, 5) move the state to Receiving. A group 1
						// or 3 reply leaves the state as Waiting so polling can continue.
						switch (r.Group)
						{
							case 2:
							case 4:
							case 5:
								SetState(RemoteFileSystemState.Receiving, asyncOperation);
								break;
						}
					}
					return r;
			}
			throw new InvalidOperationException("No response from the server is expected.");
		}

		/// <summary>
		/// Returns false, leaving the line untouched, when no decryptor is set or the line does not
		/// look like a reply. A reply here means at least five characters, with a '-' or ' ' at
		/// index 3 after the three-digit code.
		/// </summary>
		internal bool DecryptResponse(ref string line)
		{
			if (c_KUC == null)
				return false;
			if (line.Length < 5)
				return false;
			if (line[3] != '-' && line[3] != ' ')
				return false;
			// A passive-mode reply is left undecrypted because of this check. Only the exact text
			// " Entering Passive Mode" starting at index 3 matches.
			if (line.IndexOf(" Entering Passive Mode", StringComparison.Ordinal) == 3)
				return false;
			string s = line.Substring(4);
			// Restores the Base64 padding that EncryptCommand trims. The length is rounded up to a
			// multiple of 4; for example, 10 characters become 12 by appending "==".
			s = s.PadRight(((s.Length + 3) / 4) * 4, '=');
			byte[] encryped = Convert.FromBase64String(s);
			// Decrypts in place over the decoded bytes; the decoded length must be a whole number
			// of cipher blocks or the transform can fail.
			c_KUC.TransformBlock(encryped, 0, encryped.Length, encryped, 0);
			s = c_KNA().GetString(encryped, 0, encryped.Length);
			// The first four characters (code plus separator) are kept in plain text. Trailing NUL
			// characters left by block padding are stripped from the decrypted text.
			line = line.Substring(0, 4) + s.TrimEnd('\0');
			return true;
		}

		/// <summary>
		/// Blocks until a reply arrives, checking the timeout between empty reads. An expectedGroup
		/// of 0 accepts any group; otherwise a reply from another group is thrown as an
		/// FtpException.
		/// </summary>
		internal FtpResponse ReceiveResponse(int expectedGroup, bool skipNoopResponses, AsyncOperation asyncOperation)
		{
			if (c_PAA != RemoteFileSystemState.Waiting)
			{
				if (c_PAA == RemoteFileSystemState.Disposed)
				{
					throw new ObjectDisposedException(c_R3);
				}
				throw new InvalidOperationException("No response from the server is expected.");
			}
			FtpResponse r;
			try
			{
				ResetTimeoutTimer();
				while (true)
				{
					FtpResponse response = c_JTC.c_XUC(asyncOperation);
					if (response == null)
					{
						CheckTimeout();
						continue;
					}
					if (skipNoopResponses && IdentifyAndRemoveProxyNoopResponse(response))
					{
						// A discarded NOOP reply still restarts the timeout clock, since the
						// server is evidently responding.
						ResetTimeoutTimer();
						continue;
					}
					// A group 1 (preliminary) reply leaves the state as Waiting, because a final
					// reply is still to come. A group 3 reply moves the state to Reading, because
					// the server wants more input, and that allows the next Sending.
					if (response.Group != 1)
					{
						if (response.Group == 3)
						{
							SetState(RemoteFileSystemState.Reading, asyncOperation);
						}
						else
						{
							SetState(RemoteFileSystemState.Receiving, asyncOperation);
						}
					}
					c_BOC();
					if (response.Group == expectedGroup || expectedGroup == 0)
					{
						r = response;
						break;
					}
					throw new FtpException(response);
				}
			}
			catch (FtpException exc)
			{
				// A closed connection is torn down before the exception is rethrown, so the object
				// returns to Idle instead of staying stuck in Waiting.
				if (exc.Status == FtpExceptionStatus.ConnectionClosed)
				{
					CloseConnection(c_KF.B, asyncOperation);
				}
				c_YUC(asyncOperation);

				throw;
			}
			catch (SocketException exc)
			{
				// Socket errors are wrapped as FtpException with SocketError status after the
				// connection has been closed.
				CloseConnection(c_KF.C, asyncOperation);
				throw new FtpException(exc, FtpExceptionStatus.SocketError);
			}
			return r;
		}
	}
}
