using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents a client for SFTP (SSH File Transfer Protocol) file transfer and management.
	/// </summary>
	public partial class Sftp: FileSystem, IRemoteFileSystem, ISecureShellClient
	{
		#region Async methods

		/// <summary>
		/// Asynchronously uploads local files and directories and subdirectories to the remote server.
		/// </summary>
		/// <param name="localPath">The full path of the local directory to be uploaded to the remote server.</param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="recursive">
		/// Whether to upload all subdirectories of the local path or only the files in the top directory.
		/// </param>
		/// <param name="callback">Callback method invoked when file transfer is complete.</param>
		/// <param name="fileExistsAction">Action to take when the remote file already exists.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of the
		/// callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="UploadSync(string,string,bool,ComponentPro.IO.FileOverwriteMode)">UploadSync</seealso>
		public Task<FileSystemTransferStatistics> UploadAsync(
			string localPath,
			string remotePath,
			bool recursive,
			FileOverwriteMode fileExistsAction,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			var includeBaseDirectory = ((FileSystem) DiskFileSystem.Default).IsFullPath(ref localPath);
			return UploadAsync(localPath, includeBaseDirectory, remotePath, recursive,
				fileExistsAction, callback, userState);
		}

		/// <overloads>
		/// <summary>
		/// Asynchronously uploads local files and directories and subdirectories to the remote server.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Asynchronously uploads local files and directories and subdirectories to the remote server.
		/// This method doesn't block the calling thread. When the asynchronous operation is completed
		/// the OnUploadCompleted method is called.
		/// </summary>
		/// <param name="localPath">The full path of the local directory to be uploaded to the remote server.</param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="recursive">
		/// Whether to upload all subdirectories of the local path or only the files in the top directory.
		/// </param>
		/// <param name="fileExistsAction">Action to take when the remote file already exists.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the OnUploadCompleted method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="UploadSync(string,string,bool,ComponentPro.IO.FileOverwriteMode)">UploadSync</seealso>
		public Task<FileSystemTransferStatistics> UploadAsync(
			string localPath,
			string remotePath,
			bool recursive,
			FileOverwriteMode fileExistsAction,
			object userState = null)
		{
			return UploadAsync(localPath, remotePath, recursive, fileExistsAction,
				OnUploadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously uploads local files and directories and subdirectories to the remote server.
		/// This method doesn't block the calling thread. When the asynchronous operation is completed
		/// the OnUploadCompleted method is called.
		/// </summary>
		/// <param name="localPath">The full path of the local directory to be uploaded to the remote server.</param>
		/// <param name="includeBaseDirectory">
		/// Whether to include the full name of the local folder in the upload path.
		/// </param>
		/// <param name="localFilesToTransfer">
		/// The collection of local files and directories to upload. If this parameter is not null, it overrides
		/// what is in localPath parameter for upload.
		/// </param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the OnUploadCompleted method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> UploadAsync(
			string localPath,
			bool includeBaseDirectory,
			IEnumerable localFilesToTransfer,
			string remotePath,
			TransferOptions options,
			object userState = null)
		{
			return UploadAsync(localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options,
				OnUploadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously uploads the files of a search file list to the remote server.
		/// This method doesn't block the calling thread. When the asynchronous operation is completed
		/// the OnUploadCompleted method is called.
		/// </summary>
		/// <param name="fileList">The list of local files and directories to upload.</param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the OnUploadCompleted method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> UploadAsync(
			SearchFileList fileList,
			string remotePath,
			TransferOptions options,
			object userState = null)
		{
			return UploadAsync(fileList, remotePath, options, OnUploadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously uploads the contents of a local directory to the remote server.
		/// </summary>
		/// <param name="localPath">The full path of the local directory to be uploaded to the remote server.</param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="searchCondition">
		/// The condition used to filter the files and subdirectories to upload.
		/// </param>
		/// <param name="callback">Callback method invoked when file transfer is complete.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> UploadAsync(
			string localPath,
			string remotePath,
			SearchCondition searchCondition,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			var transferOptions = new TransferOptions(searchCondition, FileOverwriteMode.DoNotOverwrite);

			var includeBaseDirectory = ((FileSystem) DiskFileSystem.Default).IsFullPath(ref localPath);

			return UploadAsync(localPath, includeBaseDirectory, null, remotePath, transferOptions,
				callback, userState);
		}

		/// <summary>
		/// Asynchronously uploads the contents of a local directory to the remote server.
		/// This method doesn't block the calling thread. When the asynchronous operation is completed
		/// the OnUploadCompleted method is called.
		/// </summary>
		/// <param name="localPath">The full path of the local directory to be uploaded to the remote server.</param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="searchCondition">
		/// The condition used to filter the files and subdirectories to upload.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the OnUploadCompleted method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> UploadAsync(
			string localPath,
			string remotePath,
			SearchCondition searchCondition,
			object userState = null)
		{
			return UploadAsync(localPath, remotePath, searchCondition, OnUploadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously uploads the contents of a local directory to the remote server.
		/// </summary>
		/// <param name="localPath">The full path of the local directory to be uploaded to the remote server.</param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="callback">Callback method invoked when file transfer is complete.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> UploadAsync(
			string localPath,
			string remotePath,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			return UploadAsync(localPath, remotePath, searchCondition: null, callback: callback, userState: userState);
		}

		/// <summary>
		/// Asynchronously uploads the contents of a local directory to the remote server.
		/// This method doesn't block the calling thread. When the asynchronous operation is completed
		/// the OnUploadCompleted method is called.
		/// </summary>
		/// <param name="localPath">The full path of the local directory to be uploaded to the remote server.</param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the OnUploadCompleted method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> UploadAsync(
			string localPath,
			string remotePath,
			object userState = null)
		{
			return UploadAsync(localPath, remotePath, OnUploadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously uploads local files and directories and subdirectories to the remote server.
		/// </summary>
		/// <param name="localPath">The full path of the local directory to be uploaded to the remote server.</param>
		/// <param name="includeBaseDirectory">
		/// Whether to include the full name of the local folder in the upload path. The two following cases
		/// are the important cases to consider:
		///
		/// Case 1:
		///		If you want to transfer the subdirectories of the local path directly without including the full
		///		local base directory, pass false. For example, let us assume "C:\My Local Files" is your local
		///		directory with the following content:
		///
		///			> File_1.txt, File_2.txt, File_3.txt (files directly in "C:\My Local Files" directory)
		///			> Sub_Directory_1\File_A.txt, Sub_Directory_1\File_B.txt, Sub_Directory_1\File_C.txt
		///			> Sub_Directory_2\File_D.txt, Sub_Directory_2\File_E.txt
		///			> Sub_Directory_3\File_F.txt, Sub_Directory_3\File_G.txt
		///			> Sub_Directory_3\Sub_Directory_A\File_H.txt
		///
		///		The recomended code to upload such a directory to the remote server is:
		///
		///			C#
		///			<code>
		///			void UploadCases_12(Sftp sftp)
		///			{
		///				try
		///				{
		///					sftp.UploadAsync("C:\\My Local Files", /* do not include base directory */ false,
		///						recursive: true, remotePath: "Remote Files", fileExistsAction: FileOverwriteMode.DoNotOverwrite);
		///				}
		///				catch(Exception exp)
		///				{
		///					MessageBox.Show(exp.ToString());
		///				}
		///			}
		///			</code>
		///
		///		Notice that the upload operaion will transfer all files and directories in the "C:\My Local Files",
		///		directly without including the base folder name. The remote server will have the following directories and
		///		files after the upload operation:
		///
		///			> Remote Files\File_1.txt, Remote Files\File_2.txt, Remote Files\File_3.txt
		///			> Remote Files\Sub_Directory_1\File_A.txt, Remote Files\Sub_Directory_1\File_B.txt, Remote Files\Sub_Directory_1\File_C.txt
		///			> Remote Files\Sub_Directory_2\File_D.txt, Remote Files\Sub_Directory_2\File_E.txt
		///			> Remote Files\Sub_Directory_3\File_F.txt, Remote Files\Sub_Directory_3\File_G.txt
		///			> Remote Files\Sub_Directory_3\Sub_Directory_A\File_H.txt
		///
		/// Case 2:
		///		If you want to include the base local directory when transferring the subdirectories of the local
		///		path (as it is done in Windows File Manager), pass true. For example, let us assume "C:\My Local Files" is your
		///		local directory with the following content:
		///
		///			> File_1.txt, File_2.txt, File_3.txt (files directly in "C:\My Local Files" directory)
		///			> Sub_Directory_1\File_A.txt, Sub_Directory_1\File_B.txt, Sub_Directory_1\File_C.txt
		///			> Sub_Directory_2\File_D.txt, Sub_Directory_2\File_E.txt
		///			> Sub_Directory_3\File_F.txt, Sub_Directory_3\File_G.txt
		///			> Sub_Directory_3\Sub_Directory_A\File_H.txt
		///
		///		The recomended code to upload such a directory to the remote server is:
		///
		///			C#
		///			<code>
		///			void UploadCases_12(Sftp sftp)
		///			{
		///				try
		///				{
		///					sftp.UploadAsync("C:\\My Local Files", /* include base directory */ true,
		///						recursive: true, remotePath: "Remote Files", fileExistsAction: FileOverwriteMode.DoNotOverwrite);
		///				}
		///				catch(Exception exp)
		///				{
		///					MessageBox.Show(exp.ToString());
		///				}
		///			}
		///			</code>
		///
		///		Notice that the upload operaion will transfer all files and directories in the "C:\My Local Files",
		///		including the base folder name to the remote server after your "Remote Files" directory. The remote server will have
		///		the following directories and files after the upload operation:
		///
		///			> Remote Files\My Local Files\File_1.txt, Remote Files\My Local Files\File_2.txt, Remote Files\My Local Files\File_3.txt
		///			> Remote Files\My Local Files\Sub_Directory_1\File_A.txt, Remote Files\My Local Files\Sub_Directory_1\File_B.txt, Remote Files\My Local Files\Sub_Directory_1\File_C.txt
		///			> Remote Files\My Local Files\Sub_Directory_2\File_D.txt, Remote Files\My Local Files\Sub_Directory_2\File_E.txt
		///			> Remote Files\My Local Files\Sub_Directory_3\File_F.txt, Remote Files\My Local Files\Sub_Directory_3\File_G.txt
		///			> Remote Files\My Local Files\Sub_Directory_3\Sub_Directory_A\File_H.txt
		///		</param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="recursive">
		/// Whether to upload all subdirectories of the local path or only the files in the top directory.
		/// </param>
		/// <param name="callback">Callback method invoked when file transfer is complete.</param>
		/// <param name="fileExistsAction">Action to take when the remote file already exists.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of the
		/// callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="UploadSync(string,string,bool,ComponentPro.IO.FileOverwriteMode)">UploadSync</seealso>
		public Task<FileSystemTransferStatistics> UploadAsync(
			string localPath,
			bool includeBaseDirectory,
			string remotePath,
			bool recursive,
			FileOverwriteMode fileExistsAction,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			var transferOptions = new TransferOptions(
				true, recursive, OptionValue.Auto, null,
				fileExistsAction, SymlinksResolveAction.Resolve);

			return UploadAsync(localPath, includeBaseDirectory, null, remotePath, transferOptions,
				callback, userState);
		}

		/// <summary>
		/// Asynchronously uploads local files and directories and subdirectories to the remote server.
		/// This method doesn't block the calling thread. When the asynchronous operation is completed
		/// the OnUploadCompleted method is called.
		/// </summary>
		/// <param name="localPath">The full path of the local directory to be uploaded to the remote server.</param>
		/// <param name="includeBaseDirectory">
		/// Whether to include the full name of the local folder in the upload path. The two following cases
		/// are the important cases to consider:
		///
		/// Case 1:
		///		If you want to transfer the subdirectories of the local path directly without including the full
		///		local base directory, pass false. For example, let us assume "C:\My Local Files" is your local
		///		directory with the following content:
		///
		///			> File_1.txt, File_2.txt, File_3.txt (files directly in "C:\My Local Files" directory)
		///			> Sub_Directory_1\File_A.txt, Sub_Directory_1\File_B.txt, Sub_Directory_1\File_C.txt
		///			> Sub_Directory_2\File_D.txt, Sub_Directory_2\File_E.txt
		///			> Sub_Directory_3\File_F.txt, Sub_Directory_3\File_G.txt
		///			> Sub_Directory_3\Sub_Directory_A\File_H.txt
		///
		///		The recomended code to upload such a directory to the remote server is:
		///
		///			C#
		///			<code>
		///			void UploadCases_12(Sftp sftp)
		///			{
		///				try
		///				{
		///					sftp.UploadAsync("C:\\My Local Files", /* do not include base directory */ false,
		///						recursive: true, remotePath: "Remote Files", fileExistsAction: FileOverwriteMode.DoNotOverwrite);
		///				}
		///				catch(Exception exp)
		///				{
		///					MessageBox.Show(exp.ToString());
		///				}
		///			}
		///			</code>
		///
		///		Notice that the upload operaion will transfer all files and directories in the "C:\My Local Files",
		///		directly without including the base folder name. The remote server will have the following directories and
		///		files after the upload operation:
		///
		///			> Remote Files\File_1.txt, Remote Files\File_2.txt, Remote Files\File_3.txt
		///			> Remote Files\Sub_Directory_1\File_A.txt, Remote Files\Sub_Directory_1\File_B.txt, Remote Files\Sub_Directory_1\File_C.txt
		///			> Remote Files\Sub_Directory_2\File_D.txt, Remote Files\Sub_Directory_2\File_E.txt
		///			> Remote Files\Sub_Directory_3\File_F.txt, Remote Files\Sub_Directory_3\File_G.txt
		///			> Remote Files\Sub_Directory_3\Sub_Directory_A\File_H.txt
		///
		/// Case 2:
		///		If you want to include the base local directory when transferring the subdirectories of the local
		///		path (as it is done in Windows File Manager), pass true. For example, let us assume "C:\My Local Files" is your
		///		local directory with the following content:
		///
		///			> File_1.txt, File_2.txt, File_3.txt (files directly in "C:\My Local Files" directory)
		///			> Sub_Directory_1\File_A.txt, Sub_Directory_1\File_B.txt, Sub_Directory_1\File_C.txt
		///			> Sub_Directory_2\File_D.txt, Sub_Directory_2\File_E.txt
		///			> Sub_Directory_3\File_F.txt, Sub_Directory_3\File_G.txt
		///			> Sub_Directory_3\Sub_Directory_A\File_H.txt
		///
		///		The recomended code to upload such a directory to the remote server is:
		///
		///			C#
		///			<code>
		///			void UploadCases_12(Sftp sftp)
		///			{
		///				try
		///				{
		///					sftp.UploadAsync("C:\\My Local Files", /* include base directory */ true,
		///						recursive: true, remotePath: "Remote Files", fileExistsAction: FileOverwriteMode.DoNotOverwrite);
		///				}
		///				catch(Exception exp)
		///				{
		///					MessageBox.Show(exp.ToString());
		///				}
		///			}
		///			</code>
		///
		///		Notice that the upload operaion will transfer all files and directories in the "C:\My Local Files",
		///		including the base folder name to the remote server after your "Remote Files" directory. The remote server will have
		///		the following directories and files after the upload operation:
		///
		///			> Remote Files\My Local Files\File_1.txt, Remote Files\My Local Files\File_2.txt, Remote Files\My Local Files\File_3.txt
		///			> Remote Files\My Local Files\Sub_Directory_1\File_A.txt, Remote Files\My Local Files\Sub_Directory_1\File_B.txt, Remote Files\My Local Files\Sub_Directory_1\File_C.txt
		///			> Remote Files\My Local Files\Sub_Directory_2\File_D.txt, Remote Files\My Local Files\Sub_Directory_2\File_E.txt
		///			> Remote Files\My Local Files\Sub_Directory_3\File_F.txt, Remote Files\My Local Files\Sub_Directory_3\File_G.txt
		///			> Remote Files\My Local Files\Sub_Directory_3\Sub_Directory_A\File_H.txt
		///		</param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="recursive">
		/// Whether to upload all subdirectories of the local path or only the files in the top directory.
		/// </param>
		/// <param name="fileExistsAction">Action to take when the remote file already exists.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the OnUploadCompleted method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="UploadSync(string,string,bool,ComponentPro.IO.FileOverwriteMode)">UploadSync</seealso>
		public Task<FileSystemTransferStatistics> UploadAsync(
			string localPath,
			bool includeBaseDirectory,
			string remotePath,
			bool recursive,
			FileOverwriteMode fileExistsAction,
			object userState = null)
		{
			return UploadAsync(localPath, includeBaseDirectory, remotePath, recursive,
				fileExistsAction, OnUploadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously uploads local files and directories and subdirectories to the remote server.
		/// </summary>
		/// <param name="localFilesToTransfer">
		/// The collection of local files and directories to upload. If this parameter is not null, it overrides
		/// what is in localPath parameter for upload.
		/// </param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers. Set localFilesToTransfer parameter to override this option.
		/// </param>
		/// <param name="callback">Callback method invoked when file transfer is complete.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="UploadSync(System.Collections.IEnumerable,string,TransferOptions)">UploadSync</seealso>
		public Task<FileSystemTransferStatistics> UploadAsync(
			IEnumerable localFilesToTransfer,
			string remotePath,
			TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			return UploadAsync(null, false, localFilesToTransfer, remotePath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously uploads local files and directories and subdirectories to the remote server.
		/// </summary>
		/// <param name="localFilesToTransfer">
		/// The collection of local files and directories to upload. If this parameter is not null, it overrides
		/// what is in localPath parameter for upload.
		/// </param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers. Set localFilesToTransfer parameter to override this option.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="UploadSync(System.Collections.IEnumerable,string,TransferOptions)">UploadSync</seealso>
		public Task<FileSystemTransferStatistics> UploadAsync(
			IEnumerable localFilesToTransfer,
			string remotePath,
			TransferOptions options,
			object userState = null)
		{
			return UploadAsync(localFilesToTransfer, remotePath, options, OnUploadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously uploads local files and directories and subdirectories to the remote server.
		/// This method doesn't block the calling thread. When the asynchronous operation is completed
		/// the OnUploadCompleted method is called.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system that contains the local files.</param>
		/// <param name="sourcePath">The source directory path. The location of this directory must be accessible
		/// through the provided source file system and the current user of the source file system</param>
		/// <param name="includeBaseDirectory">
		/// Whether to include the full name of the local folder in the upload path.
		/// </param>
		/// <param name="sourceFilesToTransfer">
		/// The collection of local files and directories to upload. If this parameter is not null, it overrides
		/// what is in localPath parameter for upload.
		/// </param>
		/// <param name="remotePath">
		/// The remote path to upload the directories and files to. The directory must already exist on
		/// the server.
		/// </param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers. Set localFilesToTransfer parameter to override this option.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the OnUploadCompleted method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> UploadAsync(
			FileSystem sourceFileSystem,
			string sourcePath,
			bool includeBaseDirectory,
			IEnumerable sourceFilesToTransfer,
			string remotePath,
			TransferOptions options,
			object userState = null)
		{
			return UploadAsync(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, remotePath,
				options, OnUploadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// Remote file to download.
		/// </param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers. Set localFilesToTransfer parameter to override this option.
		/// </param>
		/// <param name="callback">Callback method invoked when file transfer is complete.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(string,string,TransferOptions)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			string localPath,
			TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			var includeBaseDirectory = IsFullPath(ref remotePath);

			return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, options,
				callback, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// Remote file to download.
		/// </param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers. Set localFilesToTransfer parameter to override this option.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(string,string,TransferOptions)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			string localPath,
			TransferOptions options,
			object userState = null)
		{
			return DownloadAsync(remotePath, localPath, options, OnDownloadCompleted, userState);
		}

		/// <overloads>
		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// The remote directory to download.
		/// </param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="recursive">
		/// Whether to download all subdirectories of the remote path or only the files in the top directory.
		/// </param>
		/// <param name="fileExistsAction">Action to take when the remote file already exists.</param>
		/// <param name="symlinksResolveAction">
		/// Action to take when a symbolic link is encountered on the remote server.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(string,string,bool,ComponentPro.IO.FileOverwriteMode,ComponentPro.IO.SymlinksResolveAction)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			string localPath,
			bool recursive,
			FileOverwriteMode fileExistsAction,
			SymlinksResolveAction symlinksResolveAction,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			var includeBaseDirectory = IsFullPath(ref remotePath);

			return DownloadAsync(remotePath, includeBaseDirectory, localPath, recursive,
				fileExistsAction, symlinksResolveAction, callback, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// The remote directory to download.
		/// </param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="recursive">
		/// Whether to download all subdirectories of the remote path or only the files in the top directory.
		/// </param>
		/// <param name="fileExistsAction">Action to take when the remote file already exists.</param>
		/// <param name="symlinksResolveAction">
		/// Action to take when a symbolic link is encountered on the remote server.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(string,string,bool,ComponentPro.IO.FileOverwriteMode,ComponentPro.IO.SymlinksResolveAction)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			string localPath,
			bool recursive,
			FileOverwriteMode fileExistsAction,
			SymlinksResolveAction symlinksResolveAction,
			object userState = null)
		{
			return DownloadAsync(remotePath, localPath, recursive, fileExistsAction, symlinksResolveAction,
				OnDownloadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously downloads the specified remote directories and files from the remote
		/// directory to local directory.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remoteFilesToTransfer">
		/// The list of remote files to download.
		///	</param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		///	</param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers. Set localFilesToTransfer parameter to override this option.
		/// </param>
		/// <param name="callback">Callback method invoked when file transfer is complete.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(System.Collections.IEnumerable,string,TransferOptions)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			IEnumerable remoteFilesToTransfer,
			string localPath,
			TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			return DownloadAsync(null, false, remoteFilesToTransfer, localPath, options, callback, userState);
		}

		/// <summary>
		/// Asynchronously downloads the specified remote directories and files from the remote
		/// directory to local directory.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remoteFilesToTransfer">
		/// The list of remote files to download.
		///	</param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		///	</param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers. Set localFilesToTransfer parameter to override this option.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(System.Collections.IEnumerable,string,TransferOptions)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			IEnumerable remoteFilesToTransfer,
			string localPath,
			TransferOptions options,
			object userState = null)
		{
			return DownloadAsync(remoteFilesToTransfer, localPath, options, OnDownloadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously downloads the remote files of a search file list to a local directory.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="fileList">The list of remote files and directories to download.</param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			SearchFileList fileList,
			string localPath,
			TransferOptions options,
			object userState = null)
		{
			return DownloadAsync(fileList, localPath, options, OnDownloadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// The remote directory to download.
		/// </param>
		/// <param name="includeBaseDirectory">
		/// Whether to include the full name of the remote folder in the download path. The two following cases
		/// are the important cases to consider:
		///
		/// Case 1:
		///		If you want to transfer the subdirectories of the remote directory path without including the remote
		///		base directory, pass false. For example, let us assume "/My Directory" is your remote directory
		///		with the following content:
		///
		///			> File_1.txt, File_2.txt, File_3.txt (files directly in "/My Directory" directory)
		///			> Sub_Directory_1/File_A.txt, Sub_Directory_1/File_B.txt, Sub_Directory_1/File_C.txt
		///			> Sub_Directory_2/File_D.txt, Sub_Directory_2/File_E.txt
		///			> Sub_Directory_3/File_F.txt, Sub_Directory_3/File_G.txt
		///			> Sub_Directory_3/Sub_Directory_A/File_H.txt
		///
		///		The recomended code to download such a directory to local server is:
		///
		///			C#
		///			<code>
		///			void DownloadCases_34(Sftp sftp)
		///			{
		///				try
		///				{
		///					sftp.DownloadAsync("My Directory", /* do not include base directory */ false,
		///						recursive: true, localPath: "Local Files", fileExistsAction: FileOverwriteMode.DoNotOverwrite);
		///				}
		///				catch(Exception exp)
		///				{
		///					MessageBox.Show(exp.ToString());
		///				}
		///			}
		///			</code>
		///
		///		Notice that the download operaion will transfer all files and directories in the "My Directory",
		///		directly without including the base folder name. The local directory will have the following directories and
		///		files after the operation:
		///
		///			> Local Files\File_1.txt, Local Files\File_2.txt, Local Files\File_3.txt
		///			> Local Files\Sub_Directory_1\File_A.txt, Local Files\Sub_Directory_1\File_B.txt, Local Files\Sub_Directory_1\File_C.txt
		///			> Local Files\Sub_Directory_2\File_D.txt, Local Files\Sub_Directory_2\File_E.txt
		///			> Local Files\Sub_Directory_3\File_F.txt, Local Files\Sub_Directory_3\File_G.txt
		///			> Local Files\Sub_Directory_3\Sub_Directory_A\File_H.txt
		///
		/// Case 2:
		///		If you want to include the base remote directory when transferring the subdirectories of the remote
		///		path (as it is done in Windows File Manager), pass true. For example, let us assume "/My Directory" is your
		///		remote directory with the following content:
		///
		///			> File_1.txt, File_2.txt, File_3.txt (files directly in "/My Directory" directory)
		///			> Sub_Directory_1/File_A.txt, Sub_Directory_1/File_B.txt, Sub_Directory_1/File_C.txt
		///			> Sub_Directory_2/File_D.txt, Sub_Directory_2/File_E.txt
		///			> Sub_Directory_3/File_F.txt, Sub_Directory_3/File_G.txt
		///			> Sub_Directory_3/Sub_Directory_A/File_H.txt
		///
		///		The recomended code to download such a directory to local server is:
		///
		///			C#
		///			<code>
		///			void DownloadCases_34(Sftp sftp)
		///			{
		///				try
		///				{
		///					sftp.DownloadAsync("My Directory", /* include base directory */ true,
		///						recursive: true, localPath: "Local Files", fileExistsAction: FileOverwriteMode.DoNotOverwrite);
		///				}
		///				catch(Exception exp)
		///				{
		///					MessageBox.Show(exp.ToString());
		///				}
		///			}
		///			</code>
		///
		///		Notice that the download operaion will transfer all files and directories in the "My Directory",
		///		including the base folder name to your "Local Files" directory. The local directory will have
		///		the following directories and files after the download operation:
		///
		///			> Local Files\My Directory\File_1.txt, Local Files\My Directory\File_2.txt, Local Files\My Directory\File_3.txt
		///			> Local Files\My Directory\Sub_Directory_1\File_A.txt, Local Files\My Directory\Sub_Directory_1\File_B.txt, Local Files\My Directory\Sub_Directory_1\File_C.txt
		///			> Local Files\My Directory\Sub_Directory_2\File_D.txt, Local Files\My Directory\Sub_Directory_2\File_E.txt
		///			> Local Files\My Directory\Sub_Directory_3\File_F.txt, Local Files\My Directory\Sub_Directory_3\File_G.txt
		///			> Local Files\My Directory\Sub_Directory_3\Sub_Directory_A\File_H.txt
		///		</param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="recursive">
		/// Whether to download all subdirectories of the remote path or only the files in the top directory.
		/// </param>
		/// <param name="fileExistsAction">Action to take when the remote file already exists.</param>
		/// <param name="symlinksResolveAction">
		/// Action to take when a symbolic link is encountered on the remote server.
		/// </param>
		/// <param name="callback">Callback method invoked when file transfer is complete.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(string,string,bool,ComponentPro.IO.FileOverwriteMode,ComponentPro.IO.SymlinksResolveAction)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			bool includeBaseDirectory,
			string localPath,
			bool recursive,
			FileOverwriteMode fileExistsAction,
			SymlinksResolveAction symlinksResolveAction,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			var transferOptions = new TransferOptions(
				true, recursive, OptionValue.Auto, null,
				fileExistsAction, symlinksResolveAction);

			return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, transferOptions,
				callback, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// The remote directory to download.
		/// </param>
		/// <param name="includeBaseDirectory">
		/// Whether to include the full name of the remote folder in the upload path. The two following cases
		/// are the important cases to consider:
		///
		/// Case 1:
		///		If you want to transfer the subdirectories of the remote directory path without including the remote
		///		base directory, pass false. For example, let us assume "/My Directory" is your remote directory
		///		with the following content:
		///
		///			> File_1.txt, File_2.txt, File_3.txt (files directly in "/My Directory" directory)
		///			> Sub_Directory_1/File_A.txt, Sub_Directory_1/File_B.txt, Sub_Directory_1/File_C.txt
		///			> Sub_Directory_2/File_D.txt, Sub_Directory_2/File_E.txt
		///			> Sub_Directory_3/File_F.txt, Sub_Directory_3/File_G.txt
		///			> Sub_Directory_3/Sub_Directory_A/File_H.txt
		///
		///		The recomended code to download such a directory to local server is:
		///
		///			C#
		///			<code>
		///			void DownloadCases_34(Sftp sftp)
		///			{
		///				try
		///				{
		///					sftp.DownloadAsync("My Directory", /* do not include base directory */ false,
		///						recursive: true, localPath: "Local Files", fileExistsAction: FileOverwriteMode.DoNotOverwrite);
		///				}
		///				catch(Exception exp)
		///				{
		///					MessageBox.Show(exp.ToString());
		///				}
		///			}
		///			</code>
		///
		///		Notice that the download operaion will transfer all files and directories in the "My Directory",
		///		directly without including the base folder name. The local directory will have the following directories and
		///		files after the operation:
		///
		///			> Local Files\File_1.txt, Local Files\File_2.txt, Local Files\File_3.txt
		///			> Local Files\Sub_Directory_1\File_A.txt, Local Files\Sub_Directory_1\File_B.txt, Local Files\Sub_Directory_1\File_C.txt
		///			> Local Files\Sub_Directory_2\File_D.txt, Local Files\Sub_Directory_2\File_E.txt
		///			> Local Files\Sub_Directory_3\File_F.txt, Local Files\Sub_Directory_3\File_G.txt
		///			> Local Files\Sub_Directory_3\Sub_Directory_A\File_H.txt
		///
		/// Case 2:
		///		If you want to include the base remote directory when transferring the subdirectories of the remote
		///		path (as it is done in Windows File Manager), pass true. For example, let us assume "/My Directory" is your
		///		remote directory with the following content:
		///
		///			> File_1.txt, File_2.txt, File_3.txt (files directly in "/My Directory" directory)
		///			> Sub_Directory_1/File_A.txt, Sub_Directory_1/File_B.txt, Sub_Directory_1/File_C.txt
		///			> Sub_Directory_2/File_D.txt, Sub_Directory_2/File_E.txt
		///			> Sub_Directory_3/File_F.txt, Sub_Directory_3/File_G.txt
		///			> Sub_Directory_3/Sub_Directory_A/File_H.txt
		///
		///		The recomended code to download such a directory to local server is:
		///
		///			C#
		///			<code>
		///			void DownloadCases_34(Sftp sftp)
		///			{
		///				try
		///				{
		///					sftp.DownloadAsync("My Directory", /* include base directory */ true,
		///						recursive: true, localPath: "Local Files", fileExistsAction: FileOverwriteMode.DoNotOverwrite);
		///				}
		///				catch(Exception exp)
		///				{
		///					MessageBox.Show(exp.ToString());
		///				}
		///			}
		///			</code>
		///
		///		Notice that the download operaion will transfer all files and directories in the "My Directory",
		///		including the base folder name to your "Local Files" directory. The local directory will have
		///		the following directories and files after the download operation:
		///
		///			> Local Files\My Directory\File_1.txt, Local Files\My Directory\File_2.txt, Local Files\My Directory\File_3.txt
		///			> Local Files\My Directory\Sub_Directory_1\File_A.txt, Local Files\My Directory\Sub_Directory_1\File_B.txt, Local Files\My Directory\Sub_Directory_1\File_C.txt
		///			> Local Files\My Directory\Sub_Directory_2\File_D.txt, Local Files\My Directory\Sub_Directory_2\File_E.txt
		///			> Local Files\My Directory\Sub_Directory_3\File_F.txt, Local Files\My Directory\Sub_Directory_3\File_G.txt
		///			> Local Files\My Directory\Sub_Directory_3\Sub_Directory_A\File_H.txt
		///		</param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="recursive">
		/// Whether to download all subdirectories of the remote path or only the files in the top directory.
		/// </param>
		/// <param name="fileExistsAction">Action to take when the remote file already exists.</param>
		/// <param name="symlinksResolveAction">
		/// Action to take when a symbolic link is encountered on the remote server.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(string,string,bool,ComponentPro.IO.FileOverwriteMode,ComponentPro.IO.SymlinksResolveAction)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			bool includeBaseDirectory,
			string localPath,
			bool recursive,
			FileOverwriteMode fileExistsAction,
			SymlinksResolveAction symlinksResolveAction,
			object userState = null)
		{
			return DownloadAsync(remotePath, includeBaseDirectory, localPath, recursive,
				fileExistsAction, symlinksResolveAction, OnDownloadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// The remote directory to download.
		/// </param>
		/// <param name="includeBaseDirectory">
		/// Whether to include the full name of the remote folder in the upload path. The two following cases
		/// are the important cases to consider:
		///
		/// Case 1:
		///		If you want to transfer the subdirectories of the remote directory path without including the remote
		///		base directory, pass false. For example, let us assume "/My Directory" is your remote directory
		///		with the following content:
		///
		///			> File_1.txt, File_2.txt, File_3.txt (files directly in "/My Directory" directory)
		///			> Sub_Directory_1/File_A.txt, Sub_Directory_1/File_B.txt, Sub_Directory_1/File_C.txt
		///			> Sub_Directory_2/File_D.txt, Sub_Directory_2/File_E.txt
		///			> Sub_Directory_3/File_F.txt, Sub_Directory_3/File_G.txt
		///			> Sub_Directory_3/Sub_Directory_A/File_H.txt
		///
		///		The recomended code to download such a directory to local server is:
		///
		///			C#
		///			<code>
		///			void DownloadCases_34(Sftp sftp)
		///			{
		///				try
		///				{
		///					sftp.DownloadAsync("My Directory", /* do not include base directory */ false,
		///						recursive: true, localPath: "Local Files", fileExistsAction: FileOverwriteMode.DoNotOverwrite);
		///				}
		///				catch(Exception exp)
		///				{
		///					MessageBox.Show(exp.ToString());
		///				}
		///			}
		///			</code>
		///
		///		Notice that the download operaion will transfer all files and directories in the "My Directory",
		///		directly without including the base folder name. The local directory will have the following directories and
		///		files after the operation:
		///
		///			> Local Files\File_1.txt, Local Files\File_2.txt, Local Files\File_3.txt
		///			> Local Files\Sub_Directory_1\File_A.txt, Local Files\Sub_Directory_1\File_B.txt, Local Files\Sub_Directory_1\File_C.txt
		///			> Local Files\Sub_Directory_2\File_D.txt, Local Files\Sub_Directory_2\File_E.txt
		///			> Local Files\Sub_Directory_3\File_F.txt, Local Files\Sub_Directory_3\File_G.txt
		///			> Local Files\Sub_Directory_3\Sub_Directory_A\File_H.txt
		///
		/// Case 2:
		///		If you want to include the base remote directory when transferring the subdirectories of the remote
		///		path (as it is done in Windows File Manager), pass true. For example, let us assume "/My Directory" is your
		///		remote directory with the following content:
		///
		///			> File_1.txt, File_2.txt, File_3.txt (files directly in "/My Directory" directory)
		///			> Sub_Directory_1/File_A.txt, Sub_Directory_1/File_B.txt, Sub_Directory_1/File_C.txt
		///			> Sub_Directory_2/File_D.txt, Sub_Directory_2/File_E.txt
		///			> Sub_Directory_3/File_F.txt, Sub_Directory_3/File_G.txt
		///			> Sub_Directory_3/Sub_Directory_A/File_H.txt
		///
		///		The recomended code to download such a directory to local server is:
		///
		///			C#
		///			<code>
		///			void DownloadCases_34(Sftp sftp)
		///			{
		///				try
		///				{
		///					sftp.DownloadAsync("My Directory", /* include base directory */ true,
		///						recursive: true, localPath: "Local Files", fileExistsAction: FileOverwriteMode.DoNotOverwrite);
		///				}
		///				catch(Exception exp)
		///				{
		///					MessageBox.Show(exp.ToString());
		///				}
		///			}
		///			</code>
		///
		///		Notice that the download operaion will transfer all files and directories in the "My Directory",
		///		including the base folder name to your "Local Files" directory. The local directory will have
		///		the following directories and files after the download operation:
		///
		///			> Local Files\My Directory\File_1.txt, Local Files\My Directory\File_2.txt, Local Files\My Directory\File_3.txt
		///			> Local Files\My Directory\Sub_Directory_1\File_A.txt, Local Files\My Directory\Sub_Directory_1\File_B.txt, Local Files\My Directory\Sub_Directory_1\File_C.txt
		///			> Local Files\My Directory\Sub_Directory_2\File_D.txt, Local Files\My Directory\Sub_Directory_2\File_E.txt
		///			> Local Files\My Directory\Sub_Directory_3\File_F.txt, Local Files\My Directory\Sub_Directory_3\File_G.txt
		///			> Local Files\My Directory\Sub_Directory_3\Sub_Directory_A\File_H.txt
		///		</param>
		/// <param name="remoteFilesToTransfer">
		/// The collection of remote directories and files to download. If this parameter is not
		/// null, it overrides what is in remotePath parameter for download.
		/// </param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers. Set localFilesToTransfer parameter to override this option.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the OnDownloadCompleted method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(System.Collections.IEnumerable,string,TransferOptions)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			bool includeBaseDirectory,
			IEnumerable remoteFilesToTransfer,
			string localPath,
			TransferOptions options,
			object userState = null)
		{
			return DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, localPath, options,
				OnDownloadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// The remote directory to download.
		/// </param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="searchCondition">
		/// Contextual information about the remote directory being downloaded.
		/// This parameter may be used to filter results (files, subdirectories, etc.).
		/// </param>
		/// <param name="callback">Callback method invoked when file transfer is complete.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(string,string,ComponentPro.IO.SearchCondition)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			string localPath,
			SearchCondition searchCondition,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			var transferOptions = new TransferOptions(searchCondition, FileOverwriteMode.DoNotOverwrite);

			var includeBaseDirectory = IsFullPath(ref remotePath);

			return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, transferOptions,
				callback, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// The remote directory to download.
		/// </param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="searchCondition">
		/// Contextual information about the remote directory being downloaded.
		/// This parameter may be used to filter results (files, subdirectories, etc.).
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(string,string,ComponentPro.IO.SearchCondition)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			string localPath,
			SearchCondition searchCondition,
			object userState = null)
		{
			return DownloadAsync(remotePath, localPath, searchCondition, OnDownloadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// The remote directory to download.
		/// </param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="callback">Callback method invoked when file transfer is complete.</param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(string,string)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			string localPath,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			var transferOptions = new TransferOptions(searchCondition: null, fileExistsAction: FileOverwriteMode.DoNotOverwrite);

			var includeBaseDirectory = IsFullPath(ref remotePath);

			return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, transferOptions,
				callback, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a local file path.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// The remote directory to download.
		/// </param>
		/// <param name="localPath">
		/// The local directory to save the downloaded directories and files to.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the callback method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		/// <seealso cref="DownloadSync(string,string)">DownloadSync</seealso>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			string localPath,
			object userState = null)
		{
			return DownloadAsync(remotePath, localPath, OnDownloadCompleted, userState);
		}

		/// <summary>
		/// Asynchronously downloads the contents of a remote directory to a directory of another file system.
		/// This method doesn't block the calling thread. When the asynchronous operation is
		/// completed the OnDownloadCompleted method is called.
		/// </summary>
		/// <param name="remotePath">
		/// The remote directory to download.
		/// </param>
		/// <param name="includeBaseDirectory">
		/// Whether to include the full name of the remote folder in the download path.
		/// </param>
		/// <param name="remoteFilesToTransfer">
		/// The collection of remote directories and files to download. If this parameter is not
		/// null, it overrides what is in remotePath parameter for download.
		/// </param>
		/// <param name="destinationFileSystem">The file system to save the downloaded items to.</param>
		/// <param name="destinationDirectoryPath">
		/// The directory of the destination file system to save the downloaded directories and files to.
		/// </param>
		/// <param name="options">
		/// The options to use when transfering the files. The options specify how/what items to
		/// include in transfers.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other
		/// requests. This object is available via AsyncCompletedEventArgs.UserState argument of
		/// the OnDownloadCompleted method.
		/// </param>
		/// <returns>A Task instance representing this asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			bool includeBaseDirectory,
			IEnumerable remoteFilesToTransfer,
			FileSystem destinationFileSystem,
			string destinationDirectoryPath,
			TransferOptions options,
			object userState = null)
		{
			return DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, destinationFileSystem,
				destinationDirectoryPath, options, OnDownloadCompleted, userState);
		}

		#endregion

		#region Non-polymorphic methods that throw exceptions, including cancel exceptions

		private void InternalConnect(SecureShellConnection client,
			AsyncOperation asyncOp)
		{
			// The instance lock guards every connection field, so checking and setting them
			// happens as one step against other threads.
			bool loockTaken = false; object diaLocker = this.dv;
			try
			{
				System.Threading.Monitor.Enter(diaLocker, ref loockTaken); 
				{
					if (ci == RemoteFileSystemState.Disposed)
						throw new ObjectDisposedException("Sftp");

					// Any live flag, session or socket means a connection is already attached;
					// attaching a second one would overwrite the first.
					if (de || df || dc != null || du != null)
						throw new InvalidOperationException("Already connected to the server.");

					// The session is adopted as given, so this method never opens a socket itself
					// and only records what the connection already reports.
					ds = client;
					// No session is established
					dn = false;

					de = true;
					c = ds.ServerName;
					cm = ds.ServerPort;
					cn = ds.UserName;

					// The server brand is worked out from the identification string once, here.
					// Later calls such as file info, checksums and truncation read it to adjust
					// their requests.
					dq = GetServerBrand(ds.ServerIdentification);

					// The event is raised while the lock is still held, so handlers see the
					// connection fields already filled in.
					this.RaiseConnectionEstablishedEvent(asyncOp);
				}
			}
			catch (System.Net.Sockets.SocketException exp)
			{
				// Socket and shell errors are turned into this component's exception type before
				// leaving. Other errors first report the operation as failed and then rethrow
				// unchanged.
				throw GetSzarpException(exp, asyncOp);
			}
			catch (SecureShellException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (Exception exp)
			{
				RaiseOperationCompleteEvent(asyncOp, false);
				ProcessException(exp);
				throw;
			}
			finally
			{
				if (loockTaken)
					System.Threading.Monitor.Exit(diaLocker);
			}

			// The Ready state is set only after the lock is released and only when no exception
			// escaped, so a failed attach never reports Ready.
			this.SetState(RemoteFileSystemState.Ready, asyncOp);
		}

		/// <summary>
		/// Attaches a raw socket rather than an existing shell session. The protocol client is
		/// created here and its handshake runs inside the lock.
		/// </summary>
		private void InternalConnect(ISocket socket, AsyncOperation asyncOp)
		{
			bool loockTaken = false; object diaLocker = this.dv;
			try
			{
				System.Threading.Monitor.Enter(diaLocker, ref loockTaken);
				if (ci == RemoteFileSystemState.Disposed)
					throw new ObjectDisposedException("Sftp");

				// Unlike the session overload, this checks only the two flags, not the stored
				// session or socket.
				if (de || df)
						throw new InvalidOperationException("Already connected to the server.");

				try
				{
					// The socket and the connected flag are stored before the handshake. If
					// Connect throws, they stay set until the state is cleaned up.
					du = socket;

					de = true;

					// Create the SFTP client over the socket
					dk = new SftpClient(this, di, SftpServerBrand.Unknown);
					// The client's timeout is copied at creation time, so a later change to the
					// component's timeout does not reach this client.
					dk.Timeout = g;

					// The handshake runs while the instance lock is held, so other calls that take
					// the lock wait until it finishes.
					RemoteServerOs remoteOs = dk.Connect(du, asyncOp);

					// If the server OS type is not already determined, use the guessed value
					if (dr == RemoteServerOs.Unknown)
						dr = remoteOs;

					// A guessed OS only fills an unknown slot, so a value set earlier is kept.
					this.RaiseSocketConnectionEstablishedEvent(asyncOp);
				}
				catch (System.Net.Sockets.SocketException exp)
				{
					throw GetSzarpException(exp, asyncOp);
				}
				catch (Exception exp)
				{
					RaiseOperationCompleteEvent(asyncOp, false);
					ProcessException(exp);
					throw;
				}

			}
			finally
			{
				if (loockTaken)
					System.Threading.Monitor.Exit(diaLocker);
			}

			this.SetState(RemoteFileSystemState.Ready, asyncOp);
		}


		/// <summary>
		/// This is for calls that need the protocol client. VerifyConnection only checks the
		/// connected flag and is used where a session is enough.
		/// </summary>
		private void VerifyClientConnection()
		{
			if (ci == RemoteFileSystemState.Disposed)
				throw new ObjectDisposedException("Sftp");

			if (dk == null)
				throw new InvalidOperationException("Not authenticated to the server.");
		}

		/// <summary>
		/// This checks only the connected flag. It passes even when no protocol client exists yet.
		/// </summary>
		private void VerifyConnection()
		{
			if (ci == RemoteFileSystemState.Disposed)
				throw new ObjectDisposedException("Sftp");

			if (de == false)
				throw new InvalidOperationException("Not connected to the server.");
		}

		internal string InternalGetFileHandle(string path, ProgressFileItem progress,
			AsyncOperation asyncOp)
		{
			// Pattern shared by the methods below: under the lock, verify the client, take a local
			// copy of it and make the path absolute. The network call then runs outside the lock,
			// so a slow server does not block other threads, and the local copy stays usable even
			// if CleanupState clears the field meanwhile.
			string result;
			SftpClient internalClient;
			bool loockTaken = false; object diaLocker = null;
			try
			{
				loockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(diaLocker = this.dv, ref loockTaken);
					VerifyClientConnection();
					internalClient = dk;
					// A path is relative unless it starts with "/". Relative paths are joined to
					// the current directory with exactly one separator. Example: "/home/u" with
					// "a" gives "/home/u/a", and "/home/u/" with "a" also gives "/home/u/a".
					if (!path.StartsWith("/", StringComparison.Ordinal))
					{
						if (dp.EndsWith("/", StringComparison.Ordinal))
							path = dp + path;
						else
							path = dp + '/' + path;
					}
				}
				finally
				{
					if (loockTaken)
						System.Threading.Monitor.Exit(diaLocker);
				}
				// The directory is opened before the handle is read, so the handle refers to the
				// path opened here.
				internalClient.OpenDirectory(path, asyncOp);
				result = ReadRemoteFileHandle(path, asyncOp);
			}
			catch (System.Net.Sockets.SocketException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (SecureShellException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (Exception exp)
			{
				ProcessException(exp);
				throw;
			}
			return result;
		}

		/// <include file='FileSystem.xml' path='/ComponentPro/IO/FileSystem/CreateSymlinkSync/doc[@for="FileSystem.FileSystem.CreateSymlinkSync(String, String)"]/*'/>
		protected internal override void CreateSymlinkSync(string fromPath, string toPath,
			AsyncOperation asyncOp)
		{
			SftpClient internalClient;
			bool loockTaken = false; object diaLocker = null;
			try
			{
				loockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(diaLocker = this.dv, ref loockTaken);
					VerifyClientConnection();
					internalClient = dk;
					// Both ends are made absolute under the lock, so they resolve against the same
					// current directory even if another thread changes it later.
					fromPath = GetAbsolutePath(fromPath);
					toPath = GetAbsolutePath(toPath);
				}
				finally
				{
					if (loockTaken)
						System.Threading.Monitor.Exit(diaLocker);
				}

				internalClient.CreateSymLink(fromPath, toPath, asyncOp);
			}
			catch (System.Net.Sockets.SocketException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (SecureShellException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (Exception exp)
			{
				ProcessException(exp);
				throw;
			}
		}

		/// <summary>
		/// Creates a directory on the remote server.
		/// </summary>
		internal void InternalCreateDirectory(string path, ProgressFileItem progress,
			AsyncOperation asyncOp)
		{
			SftpClient internalClient;
			bool loockTaken = false; object diaLocker = null;
			try
			{
				loockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(diaLocker = this.dv, ref loockTaken);
					VerifyClientConnection();
					internalClient = dk;
					path = GetAbsolutePath(path);
				}
				finally
				{
					if (loockTaken)
						System.Threading.Monitor.Exit(diaLocker);
				}

				internalClient.CreateDirectory(path, asyncOp);
			}
			catch (System.Net.Sockets.SocketException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (SecureShellException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (Exception exp)
			{
				ProcessException(exp);
				throw;
			}
		}

		/// <summary>
		/// Matching is by ordinal substring, and the first match wins. A versioned marker must
		/// therefore be checked before the bare marker it contains, or the general brand would be
		/// returned for the specific version. Example: "WeOnlyDo 1" is tested before "WeOnlyDo".
		/// </summary>
		internal static SftpServerBrand GetServerBrand(string serverVersion)
		{
			// Brands
			if (serverVersion.IndexOf("sshlib: WinSSHD 4", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.BitVise34;
			// Two version markers lead to the same brand value here, so both versions get the same
			// handling later on.
			if (serverVersion.IndexOf("sshlib: WinSSHD 3", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.BitVise34;
			if (serverVersion.IndexOf("sshlib: WinSSHD", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.BitVise5;
			if (serverVersion.IndexOf("sshlib: GlobalScape", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.GlobalScapeOld;
			if (serverVersion.IndexOf("sshlib GlobalSCAPE", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.GlobalScapeNew;
			if (serverVersion.IndexOf("WeOnlyDo 1", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.WeOnlyDo1;
			if (serverVersion.IndexOf("WeOnlyDo", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.WeOnlyDo2;
			if (serverVersion.IndexOf("FTPshellSSH", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.ShellFtp;
			if (serverVersion.IndexOf("-OpenSSH", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.OpenSsh;
			if (serverVersion.IndexOf("WS_FTP", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.WsFtp;
			if (serverVersion.IndexOf("CoreFTP", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.CoreFTP;
			if (serverVersion.IndexOf("JSCAPE", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.JScape;
			if (serverVersion.IndexOf("mod_sftp", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.ModSftp;
			if (serverVersion.IndexOf("VShell", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.VShell;
			if (serverVersion.IndexOf("PSFTPd", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.PSFTPd;
			if (serverVersion.IndexOf("srtSSHServer", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.CproField17;
			// These two tests compare the whole identification string for equality, not a
			// substring, so any suffix makes them fail.
			if (string.CompareOrdinal(serverVersion, "SSH-2.0-SSHD") == 0)
				return SftpServerBrand.AxwaySecureTransport;
			if (string.CompareOrdinal(serverVersion, "SSH-2.0-0") == 0)
				return SftpServerBrand.AxwaySecureTransport;
			if (serverVersion.IndexOf("SSH Tectia Server", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.Tectica;
			if (serverVersion.IndexOf("srtSSHServer", StringComparison.Ordinal) >= 0)
				return SftpServerBrand.Titan;

			// Unknown is the fallback for any string that matches none of the tests; no call here
			// leaves the brand unset.
			return SftpServerBrand.Unknown;
		}

		private void DetachClient(AsyncOperation asyncOp)
		{
			bool loockTaken = false; object diaLocker = this.dv;
			try
			{
				System.Threading.Monitor.Enter(diaLocker, ref loockTaken);
				// The completion event is raised under the lock, so handlers see the connection
				// fields in a consistent state.
				RaiseOperationCompleteEvent(asyncOp, true);
			}
			finally
			{
				if (loockTaken)
					System.Threading.Monitor.Exit(diaLocker);
			}
		}

		private bool ItemExists(string path, AsyncOperation asyncOp)
		{
			// Arguments are: not files-only, follow symlinks, no MIME type query.
			SftpFileInfo fileInfo = InternalGetFileItemInfo(path, false, true, false,
				asyncOp);
			return fileInfo != null && fileInfo.IsFile;
		}

		#endregion

		#region Path management methods

		/// <summary>
		/// The finalizer passes false, so disposal from here does not touch other managed objects.
		/// </summary>
		~Sftp()
		{
			// Do Dispose
			Dispose(false);
		}

		/// <summary>
		/// Opens a stream to the remote file. The application is responsible
		/// for closing the stream after it finishes its job with it.
		/// </summary>
		/// <param name="path">The path to the file to open.</param>
		/// <param name="origin">Specifies the position to read/write data from/into the stream.</param>
		/// <param name="offset">Specifies the offset of the stream relative to <c>origin</c> to read/write data from/into the stream.</param>
		/// <param name="asyncOp">The asynchronous operation representing this call.</param>
		/// <returns>The opened stream.</returns>
		private Stream InternalSeekFile(string path, SeekOrigin origin,
			long offset, AsyncOperation asyncOp)
		{
			// The file is opened read-only, so a caller cannot use this stream to write. Seek is
			// relative to the given origin.
			Stream fileStream = InternalOpenFile(path, FileOpenModeV2.Read,
				asyncOp);
			fileStream.Seek(offset, origin);
			return fileStream;
		}

		/// <summary>
		/// Returns information about a file or directory on the remote file system.
		/// </summary>
		/// <param name="path">Path to query.</param>
		/// <param name="asyncOp">The asynchronous operation representing this call.</param>
		/// <returns></returns>
		private SftpFileSystemInfo InternalGetUsageInformation(string path,
			AsyncOperation asyncOp)
		{
			SftpFileSystemInfo tmp;
			SftpClient internalClient;
			bool loockTaken = false; object diaLocker = null;
			try
			{
				loockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(diaLocker = this.dv, ref loockTaken);
					VerifyClientConnection();
					internalClient = dk;

					path = GetAbsolutePath(path);
				}
				finally
				{
					if (loockTaken)
						System.Threading.Monitor.Exit(diaLocker);
				}
				tmp = internalClient.GetUsageInformation(path, asyncOp);
			}
			catch (System.Net.Sockets.SocketException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (SecureShellException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (Exception exp)
			{
				ProcessException(exp);
				throw;
			}
			
			return tmp;
		}

		/// <summary>
		/// Returns information about a file or directory on the remote file system.
		/// </summary>
		/// <param name="path">Path to query.</param>
		/// <param name="fileOnly">Only return files, not directories.</param>
		/// <param name="followSymlinks">Whether to follow symlinks or not.</param>
		/// <param name="getMimeType">Whether to query the MIME type when using Unix named pipes interface.</param>
		/// <param name="asyncOp">The asynchronous operation representing this call.</param>
		/// <returns></returns>
		internal SftpFileInfo InternalGetFileItemInfo(string path, bool fileOnly,
			bool followSymlinks, bool getMimeType, AsyncOperation asyncOp)
		{
			SftpFileInfo result;
			SftpClient internalClient;
			bool loockTaken = false; object diaLocker = null;
			try
			{
				loockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(diaLocker = this.dv, ref loockTaken);
					VerifyClientConnection();
					internalClient = dk;

					// Unlike the other methods, this path is resolved with the internal helper and
					// its extra flag, not GetAbsolutePath.
					path = GetAbsolutePath_Internal(null, path, true);
				}
				finally
				{
					if (loockTaken)
						System.Threading.Monitor.Exit(diaLocker);
				}

				// A MIME type query is skipped only for one server brand, and only when
				// directories are also accepted. Files-only requests always use it.
				bool useQueryMimeType = fileOnly || (dq != SftpServerBrand.WeOnlyDo1);

				RemoteFileAttributes flags = RemoteFileAttributes.Size |
					RemoteFileAttributes.AllTimes | RemoteFileAttributes.ModeBits;

				// For this server brand the size-group bits are left out of the requested
				// attributes. The rest of the set is sent unchanged.
				if (dq == SftpServerBrand.ModSftp)
					flags &= ~RemoteFileAttributes.SizeGroup;

				SftpFileAttributes returnAttributes;

				result = internalClient.InternalGetFileItemInfo(path, followSymlinks,
					fileOnly, useQueryMimeType, flags,
					out returnAttributes, dr, getMimeType ? path : null,
					asyncOp);

				// A null result means no item was found. It is returned as is without
				// post-processing, and no exception is raised here.
				if (result != null)
					result.UpdateInternalInfo(dq, dx.TreatUnknownItemsAsFiles);
			}
			catch (System.Net.Sockets.SocketException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (SecureShellException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (Exception exp)
			{
				ProcessException(exp);
				throw;
			}
			return result;
		}

		internal Checksum InternalGetUnixChecksum(string filePath, string[] algorithms, long startPosition,
			long length, bool throwException, AsyncOperation asyncOp)
		{
			Checksum result;
			SftpClient internalClient;
			bool loockTaken = false; object diaLocker = null;
			try
			{
				loockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(diaLocker = this.dv, ref loockTaken);
					VerifyClientConnection();
					internalClient = dk;

					filePath = GetAbsolutePath(filePath);
				}
				finally
				{
					if (loockTaken)
						System.Threading.Monitor.Exit(diaLocker);
				}

				FileChecksumType type;
				SftpException expTmp;
				// The algorithm names are sent as one comma-separated list. Example:
				// {"md5","sha1"} becomes "md5,sha1". Only the first returned checksum is used.
				byte[][] checksum = internalClient.GetChecksums(filePath, string.Join(",",
					algorithms), startPosition, length, 0, out type, out expTmp, asyncOp);

				if (checksum != null && checksum.Length > 0)
				{
					result = new Checksum(type, checksum[0]);
				}
				else
				{
					// When the server returns no checksum, throwException decides between throwing
					// and returning null. The server's own error is preferred over the generic
					// message when it is present.
					if (throwException)
						throw expTmp ?? new SftpException("Checksum algorithm is not supported by the server.",
							SftpExceptionStatus.OperationFailed);
					result = null;
				}
			}
			catch (System.Net.Sockets.SocketException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (SecureShellException exp)
			{
				throw GetSzarpException(exp, asyncOp);
			}
			catch (Exception exp)
			{
				ProcessException(exp);
				throw;
			}
			return result;
		}

		#endregion

		#region Stream methods

		/// <summary>
		/// When changeLength is true, the file is truncated to zero, either through the open handle
		/// or by reopening the file with Truncate.
		/// </summary>
		private System.IO.Stream InternalOpenFile(string path, FileOpenModeV2 mode,
			bool changeLength,
			AsyncOperation asyncOp)
		{
			Stream stream = InternalOpenFile(path, mode,
				asyncOp);

			if (changeLength)
			{
				// Truncate through the open handle unless the server brand doesn't support it
				if ((dq != SftpServerBrand.BitVise34) &&
					(dq != SftpServerBrand.GlobalScapeOld) &&
					(dq != SftpServerBrand.GlobalScapeNew))
				{
					try
					{
						// Set length to zero to truncate file size
						stream.SetLength(0);
						return stream;
					}
					catch (SftpException exp)
					{
						// Close the stream when the server reports a protocol error
						if (exp.Status == SftpExceptionStatus.ProtocolError)
							stream.Close();
						throw;
					}
				}

				// Reopen the file with truncation instead
				stream.Close();
				// The original mode flags are kept and Create and Truncate are added, so the
				// reopened stream has the same access rights.
				stream = InternalOpenFile(path, mode | FileOpenModeV2.Create |
					FileOpenModeV2.Truncate, asyncOp);
			}

			return stream;
		}

		/// <summary>
		/// Opens a stream to the remote file, creates the remote file if it doesn't exist. 
		/// The application is responsible for closing the stream after it finishes its job with it.
		/// </summary>
		/// <param name="path">The path to the file to open or create.</param>
		/// <param name="origin">Specifies the position to read/write data from/into the stream.</param>
		/// <param name="offset">Specifies the offset of the stream relative to <c>origin</c> to read/write data from/into the stream.</param>
		/// <param name="asyncOp">The asynchronous operation representing this call.</param>
		/// <returns>The opened stream.</returns>
		private Stream InternalCreateFile(string path, SeekOrigin origin,
			long offset, AsyncOperation asyncOp)
		{
			FileOpenModeV2 openMode = FileOpenModeV2.Write | FileOpenModeV2.Create;
			// A file is truncated only when writing starts at offset 0 from the beginning or the
			// current position. Appending at End, or any nonzero offset, keeps the existing
			// content. Example: Begin with 0 truncates, Begin with 100 keeps the data.
			if (origin != SeekOrigin.End && offset == 0)
				openMode |= FileOpenModeV2.Truncate;

			Stream fileStream = InternalOpenFile(path, openMode,
				asyncOp);
			fileStream.Seek(offset, origin);
			return fileStream;
		}

		#endregion
		private void CleanupState()
		{
			bool loockTaken = false; object diaLocker = this.dv;
			try
			{
				System.Threading.Monitor.Enter(diaLocker, ref loockTaken);
				{
					// Every connection field goes back to its default under one lock, so no other
					// thread sees a half-cleared connection. The next InternalConnect checks de,
					// df, dc and du, and it only passes once they are all reset.
					ds = null;
					dn = false;
					dt = null;
					du = null;
					de = false;
					dc = null;
					dd = null;
					dk = null;
					df = false;
					dp = null;
					dg = null;
					dq = SftpServerBrand.Unknown;
					dm = default(System.Nullable<int>);
					dl = 0;
					dh = default(System.Nullable<int>);
					c = null;
					cm = 0;
					cn = null;
					dr = RemoteServerOs.Unknown;
				}
			}
			finally
			{
				if (loockTaken)
					System.Threading.Monitor.Exit(diaLocker);
			}
		}

		private SftpException CreateSftpClientException(string message, Exception exp)
		{
			// The message and inner exception are wrapped with the OperationFailed status.
			return new SftpException(message, exp, SftpExceptionStatus.OperationFailed);
		}


		private void InternalKeepAlive()
		{
			SecureShellConnection internalSsc = null;
			bool loockTaken = false; object diaLocker = null;
			try
			{
				System.Threading.Monitor.Enter(diaLocker = this.dv, ref loockTaken);
				// Only the connected flag is required. The session is read under the lock, and the
				// keep-alive is sent outside it, so a slow send does not block other calls.
				VerifyConnection();
				internalSsc = ds;
			}
			finally
			{
				if (loockTaken)
					System.Threading.Monitor.Exit(diaLocker);
			}

			// When connected over a raw socket, no session is stored, so no keep-alive is sent.
			if (internalSsc != null)
				internalSsc.KeepAlive();
		}
	}
}
