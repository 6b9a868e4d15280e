using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Net.Sockets;

#if PORTABLE
using ComponentPro.Nullable;
#endif

using ComponentPro.IO;
using ComponentPro.Interop;
using ComponentPro.Diagnostics;
using ComponentPro.Security;
using ComponentPro.InternalUtilities;

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides the ability to connect to FTP sites.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A component that implements the file transfer protocol used for copying files between 
	/// the local machine and remote servers. Using <see cref="Ftp"/> component you can: 
    /// <list type="bullet">
    /// <item>Upload and download files in binary or ASCII formats</item>
    /// <item>Upload and download entire directories and repeat the operations</item>
    /// <item>List the contents of a directory</item>
    /// <item>Get the modification time of a file</item>
    /// <item>Get the uploaded and downloaded file size</item>
    /// <item>Create and remove directories</item>
    /// <item>Rename and delete files</item>
    /// <item>Change current working directory</item>
    /// </list>
    /// </para>
    /// <para>
	/// <b>Asynchronous Mode</b> <br/>
	/// The methods that end with the word “Sync” are called synchronous (or blocking) methods. 
    /// The methods that end with the word “Async” are called asynchronous (or non-blocking) methods, 
    /// and can be called inside either the main thread (for the windows applications) or any worker thread. 
	/// </para>
    /// <para>
	/// Generally, the synchronous methods are referred to as <b>blocking methods</b>, meaning they do not 
    /// allow the normal or desired program flow to continue until the operation is complete. The asynchronous methods 
    /// are referred to as <b>non-blocking methods</b>, meaning that as soon as they are called, they immediately return 
    /// control to the caller and allow normal program flow to continue. While an asynchronous operation is in progress, 
    /// one or more events (which must be handled by the application) occur to notify the caller of the progress and 
    /// completion of the operation.
    /// </para>
	/// <para>
	/// Once you are done with the operation, your specified callback will be invoked. If no callback is specified, 
    /// the corresponding completion event is raised instead. The <i>userState</i> parameter is passed along with 
    /// the completion notification; you may pass <see langword="null" />.
    /// </para>
    /// </remarks>
    /// <example>
    /// The following code samples shows how to download a file, from the current directory to a local 
	/// file in ASCII mode.
    /// Replace the HOST, USER, PASS, REMOTE_FILE and LOCAL_FILE with the specific parameters before running the sample:
    /// 
    /// <code>
    /// // VB.NET:
    /// Dim result As String
    /// Dim ftpClient as New Ftp()
    /// 
    /// Try
    ///     ' Connect to FTP server.
    ///     ftpClient.Connect("HOST")
    /// 
    ///     ' Authenticate.
    ///     ftpClient.Authenticate("USER", "PASS")
    /// 
    ///     ' Switch to ASCII mode.
    ///     ftpClient.TransferType = FileTransferType.Ascii
    /// 
    ///     ' Download the file.
    ///     ftpClient.DownloadFileSync("REMOTE_FILE", "LOCAL_FILE")
    /// 
    ///     result = "Completed successfully."
    /// Catch exc As Exception
    ///     ' Handle error.
    ///     result = "Ftp error: " &amp; exc.Message
    /// Finally
    ///     ' Close the connection.
    ///     ftpClient.Close()
    /// End Try
    /// 
    /// // C#:
    /// string result;
    /// Ftp ftpClient = null;
    /// 
    /// try
    /// {
    ///     // Create FTP client.
    ///     ftpClient = new Ftp();
    ///
    ///     // Connect to FTP server.
    ///     ftpClient.Connect("HOST");
    ///
    ///     // Authenticate.
    ///     ftpClient.Authenticate("USER", "PASS");
    ///
    ///     // Switch to ASCII mode.
    ///     ftpClient.TransferType = FileTransferType.Ascii;
    /// 
    ///     // Download the file.
    ///     ftpClient.DownloadFileSync("REMOTE_FILE", "LOCAL_FILE");
    ///
    ///     result = "Completed successfully.";
    /// }
    /// catch (Exception exc)
    /// {
    ///     // Handle error.
    ///     result = "Ftp Error: " + exc.Message;
    /// }
    /// finally
    /// {
    ///     // Close the connection.
    ///     if (ftpClient != null)
    ///     {
    ///         ftpClient.Close();
    ///     }
    /// }
    /// </code>
    /// </example>
    [DebuggerDisplay("{ToString()}")]
    public partial class Ftp : FileSystem, IRemoteFileSystem
    {
        #region Methods

        #region Public

        #region DownloadAsync

        /// <summary>
        /// Asynchronously downloads the specified files and an optional <see paramref="userState" /> to a local target directory.
        /// </summary>
        /// <param name="remoteFilesToTransfer">The FileInfoCollection object that contains a collection of remote FileInfo objects, SearchFileList object or the output of an FTP server's directory listing.</param>
        /// <param name="localPath">The local directory where the downloaded directory will be downloaded to. The directory must exist.</param>
        /// <param name="options">Specifies whether the base remote directory and base local directory should be first obtained and search criteria, overwrite options and symlink handling settings.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options, object userState)
        {
            return this.DownloadAsync(remoteFilesToTransfer, localPath, options, OnDownloadCompleted, userState);
        }
        /// <summary>
        /// Asynchronously downloads the specified files when the asynchronous operation completes.
        /// </summary>
        /// <param name="remoteFilesToTransfer">The FileInfoCollection object that contains a collection of remote FileInfo objects, SearchFileList object or the output of an FTP server's directory listing.</param>
        /// <param name="localPath">The local directory where the downloaded directory will be downloaded to. The directory must exist.</param>
        /// <param name="options">Specifies whether the base remote directory and base local directory should be first obtained and search criteria, overwrite options and symlink handling settings.</param>
        /// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnDownloadCompleted(object, ExtendedAsyncCompletedEventArgs{FileSystemTransferStatistics})" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options)
        {
            return this.DownloadAsync(remoteFilesToTransfer, localPath, options, OnDownloadCompleted, null);
        }
        /// <summary>
        /// Asynchronously downloads the specified files and an optional <see paramref="userState" /> to a local target directory.
        /// </summary>
        /// <param name="fileList">The SearchFileList that contains a list of search file items.</param>
        /// <param name="localPath">The local directory where the downloaded directory will be downloaded to. The directory must exist.</param>
        /// <param name="options">Specifies whether the base remote directory and base local directory should be first obtained and search criteria, overwrite options and symlink handling settings.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(SearchFileList fileList, string localPath, TransferOptions options, object userState)
        {
            return this.DownloadAsync(fileList, localPath, options, OnDownloadCompleted, userState);
        }
        /// <summary>
        /// Asynchronously downloads the specified files when the asynchronous operation completes.
        /// </summary>
        /// <param name="fileList">The SearchFileList that contains a list of search file items.</param>
        /// <param name="localPath">The local directory where the downloaded directory will be downloaded to. The directory must exist.</param>
        /// <param name="options">Specifies whether the base remote directory and base local directory should be first obtained and search criteria, overwrite options and symlink handling settings.</param>
        /// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnDownloadCompleted(object, ExtendedAsyncCompletedEventArgs{FileSystemTransferStatistics})" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(SearchFileList fileList, string localPath, TransferOptions options)
        {
            return this.DownloadAsync(fileList, localPath, options, OnDownloadCompleted, null);
        }
        /// <summary>
        /// Asynchronously downloads the specified files and an optional <see paramref="userState" /> to a local target directory.
        /// </summary>
        /// <param name="remotePath">The remote directory to download from.</param>
        /// <param name="includeBaseDirectory">Specifies whether to include base directory in the remote path in the local directory created by the operation. This option is used only if recursive value is true.</param>
        /// <param name="remoteFilesToTransfer">The FileInfoCollection object that contains a collection of remote FileInfo objects, SearchFileList object or the output of an FTP server's directory listing.</param>
        /// <param name="localPath">The local directory where the downloaded directory will be downloaded to. The directory must exist.</param>
        /// <param name="options">Specifies whether the base remote directory and base local directory should be first obtained and search criteria, overwrite options and symlink handling settings.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options, object userState)
        {
            return this.DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, localPath, options, OnDownloadCompleted, userState);
        }
        /// <summary>
        /// Asynchronously downloads the specified files when the asynchronous operation completes.
        /// </summary>
        /// <param name="remotePath">The remote directory to download from.</param>
        /// <param name="includeBaseDirectory">Specifies whether to include base directory in the remote path in the local directory created by the operation. This option is used only if recursive value is true.</param>
        /// <param name="remoteFilesToTransfer">The FileInfoCollection object that contains a collection of remote FileInfo objects, SearchFileList object or the output of an FTP server's directory listing.</param>
        /// <param name="localPath">The local directory where the downloaded directory will be downloaded to. The directory must exist.</param>
        /// <param name="options">Specifies whether the base remote directory and base local directory should be first obtained and search criteria, overwrite options and symlink handling settings.</param>
        /// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnDownloadCompleted(object, ExtendedAsyncCompletedEventArgs{FileSystemTransferStatistics})" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options)
        {
            return this.DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, localPath, options, OnDownloadCompleted, null);
        }
        /// <summary>
        /// Asynchronously downloads the remote file or all files in the directory that match the <see paramref="searchCondition"/> and an optional <see paramref="userState" /> to the specified local directory.
        /// </summary>
        /// <param name="remotePath">The remote file or directory to download. It can end with a modifier character '*' or '?' to indicate the search condition. For example, if you only want to download remote files with a .txt extension, use "*.txt" for <paramref name="remotePath"/>.</param>
        /// <param name="localPath">The local path where the specified file will be downloaded to or the directory that will contain the downloaded files. An exception will be thrown if the specified file or the local directory does not exist. </param>
        /// <param name="searchCondition">A delegate specifying the criteria used to match a file or directory.</param>
        /// <param name="callback">An optional asynchronous callback to invoke when the operation completes.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Resume);
            bool includeBaseDirectory = IsPathRooted(ref remotePath);

            return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, options, callback, userState);
        }
        /// <summary>
        /// Asynchronously downloads the remote file or all files in the directory that match the <see paramref="searchCondition"/> and an optional <see paramref="userState" /> to the specified local directory.
        /// </summary>
        /// <param name="remotePath">The remote file or directory to download. It can end with a modifier character '*' or '?' to indicate the search condition. For example, if you only want to download remote files with a .txt extension, use "*.txt" for <paramref name="remotePath"/>.</param>
        /// <param name="localPath">The local path where the specified file will be downloaded to or the directory that will contain the downloaded files. An exception will be thrown if the specified file or the local directory does not exist. </param>
        /// <param name="searchCondition">A delegate specifying the criteria used to match a file or directory.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, SearchCondition searchCondition, object userState)
        {
            return this.DownloadAsync(remotePath, localPath, searchCondition, OnDownloadCompleted, userState);
        }
        /// <summary>
        /// Asynchronously downloads the remote file or all files in the directory that match the <see paramref="searchCondition"/> when the asynchronous operation completes.
        /// </summary>
        /// <param name="remotePath">The remote file or directory to download. It can end with a modifier character '*' or '?' to indicate the search condition. For example, if you only want to download remote files with a .txt extension, use "*.txt" for <paramref name="remotePath"/>.</param>
        /// <param name="localPath">The local path where the specified file will be downloaded to or the directory that will contain the downloaded files. An exception will be thrown if the specified file or the local directory does not exist. </param>
        /// <param name="searchCondition">A delegate specifying the criteria used to match a file or directory.</param>
        /// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnDownloadCompleted(object, ExtendedAsyncCompletedEventArgs{FileSystemTransferStatistics})" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, SearchCondition searchCondition)
        {
            return this.DownloadAsync(remotePath, localPath, searchCondition, OnDownloadCompleted, null);
        }
        /// <summary>
        /// Asynchronously downloads the remote file or all files in the directory and an optional <see paramref="userState" /> to the specified local directory.
        /// </summary>
        /// <param name="remotePath">The remote file or directory to download. It can end with a modifier character '*' or '?' to indicate the search condition. For example, if you only want to download remote files with a .txt extension, use "*.txt" for <paramref name="remotePath"/>.</param>
        /// <param name="localPath">The local path where the specified file will be downloaded to or the directory that will contain the downloaded files. An exception will be thrown if the specified file or the local directory does not exist. </param>
        /// <param name="callback">An optional asynchronous callback to invoke when the operation completes.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(null, FileOverwriteMode.Resume);
            bool includeBaseDirectory = IsPathRooted(ref remotePath);

            return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, options, callback, userState);
        }
        /// <summary>
        /// Asynchronously downloads the remote file or all files in the directory and an optional <see paramref="userState" /> to the specified local directory.
        /// </summary>
        /// <param name="remotePath">The remote file or directory to download. It can end with a modifier character '*' or '?' to indicate the search condition. For example, if you only want to download remote files with a .txt extension, use "*.txt" for <paramref name="remotePath"/>.</param>
        /// <param name="localPath">The local path where the specified file will be downloaded to or the directory that will contain the downloaded files. An exception will be thrown if the specified file or the local directory does not exist. </param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, object userState)
        {
            return this.DownloadAsync(remotePath, localPath, OnDownloadCompleted, userState);
        }
        /// <summary>
        /// Asynchronously downloads the remote file or all files in the directory when the asynchronous operation completes.
        /// </summary>
        /// <param name="remotePath">The remote file or directory to download. It can end with a modifier character '*' or '?' to indicate the search condition. For example, if you only want to download remote files with a .txt extension, use "*.txt" for <paramref name="remotePath"/>.</param>
        /// <param name="localPath">The local path where the specified file will be downloaded to or the directory that will contain the downloaded files. An exception will be thrown if the specified file or the local directory does not exist. </param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnDownloadCompleted(object, ExtendedAsyncCompletedEventArgs{FileSystemTransferStatistics})" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath)
        {
            return this.DownloadAsync(remotePath, localPath, OnDownloadCompleted, null);
        }
		/// <summary>
		/// Asynchronously downloads the remote file or all files in the directory.
		/// </summary>
		/// <param name="remotePath">The remote file or directory to download. It can end with a modifier character '*' or '?' to indicate the search condition. For example, if you only want to download remote files with a .txt extension, use "*.txt" for <paramref name="remotePath"/>.</param>
		/// <param name="includeBaseDirectory">Specifies whether to include base directory in the remote path in the local directory created by the operation. This option is used only if recursive value is true.</param>
		/// <param name="localPath">The local path where the specified file will be downloaded to or the directory that will contain the base directory of the downloaded directory if <paramref name="includeBaseDirectory"/> is true. An exception will be thrown if the specified file or the local directory does not exist. </param>
		/// <param name="recursive">Determines whether the action must be recursive or only be performed on the root directory.</param>
		/// <param name="fileExistsAction">Overwrite options for files that already exist.</param>
		/// <param name="symlinksResolveAction">Specifies if and how symbolic links should be treated.</param>
		/// <param name="userState">The state with which the action was created.</param>
		/// <param name="callback">An optional asynchronous callback to invoke when the operation completes.</param>
		/// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, string localPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			var options = new TransferOptions(true, recursive, OptionValue.Auto, null, fileExistsAction, symlinksResolveAction);

			return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, options, callback, userState);
		}
		/// <summary>
		/// Asynchronously downloads the remote file or all files in the directory.
		/// </summary>
		/// <param name="remotePath">The remote file or directory to download. It can end with a modifier character '*' or '?' to indicate the search condition. For example, if you only want to download remote files with a .txt extension, use "*.txt" for <paramref name="remotePath"/>.</param>
		/// <param name="includeBaseDirectory">Specifies whether to include base directory in the remote path in the local directory created by the operation. This option is used only if recursive value is true.</param>
		/// <param name="localPath">The local path where the specified file will be downloaded to or the directory that will contain the base directory of the downloaded directory if <paramref name="includeBaseDirectory"/> is true. An exception will be thrown if the specified file or the local directory does not exist. </param>
		/// <param name="recursive">Determines whether the action must be recursive or only be performed on the root directory.</param>
		/// <param name="fileExistsAction">Overwrite options for files that already exist.</param>
		/// <param name="symlinksResolveAction">Specifies if and how symbolic links should be treated.</param>
		/// <param name="userState">The state with which the action was created.</param>
		/// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, string localPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction, object userState)
		{
			return this.DownloadAsync(remotePath, includeBaseDirectory, localPath, recursive, fileExistsAction, symlinksResolveAction, OnDownloadCompleted, userState);
		}
		/// <summary>
		/// Asynchronously downloads the remote file or all files in the directory.
		/// </summary>
		/// <param name="remotePath">The remote file or directory to download. It can end with a modifier character '*' or '?' to indicate the search condition. For example, if you only want to download remote files with a .txt extension, use "*.txt" for <paramref name="remotePath"/>.</param>
		/// <param name="includeBaseDirectory">Specifies whether to include base directory in the remote path in the local directory created by the operation. This option is used only if recursive value is true.</param>
		/// <param name="localPath">The local path where the specified file will be downloaded to or the directory that will contain the base directory of the downloaded directory if <paramref name="includeBaseDirectory"/> is true. An exception will be thrown if the specified file or the local directory does not exist. </param>
		/// <param name="recursive">Determines whether the action must be recursive or only be performed on the root directory.</param>
		/// <param name="fileExistsAction">Overwrite options for files that already exist.</param>
		/// <param name="symlinksResolveAction">Specifies if and how symbolic links should be treated.</param>
		/// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
		/// <remarks>
		/// The <see cref="OnDownloadCompleted(object, ExtendedAsyncCompletedEventArgs{FileSystemTransferStatistics})" /> delegate accepts the completion routine called when a read operation is completed. 
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, string localPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction)
		{
			return this.DownloadAsync(remotePath, includeBaseDirectory, localPath, recursive, fileExistsAction, symlinksResolveAction, OnDownloadCompleted, null);
		}

		/// <summary>
		/// Asynchronously downloads the specified files and an optional <see paramref="userState" /> to a target file system.
		/// </summary>	
		/// <param name="remotePath">The path that will be used to construct destination path.</param>
		/// <param name="includeBaseDirectory">Specifies whether to include base directory in the remote path in the local directory created by the operation. This option is used only if recursive value is true.</param>
		/// <param name="remoteFilesToTransfer">The FileInfoCollection object that contains a collection of remote FileInfo objects or the output of an FTP server's directory listing.</param>
		/// <param name="destinationFileSystem">The target file system.</param>
		/// <param name="destinationDirectoryPath">The destination path may be the path to the destination directory or the destination directory along with the destination file name.</param>
		/// <param name="options">Specifies whether the base remote directory and base local directory should be first obtained and search criteria, overwrite options and symlink handling settings.</param>
		/// <param name="userState">The state with which the action was created.</param>
		/// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState)
		{
			return this.DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, OnDownloadCompleted, userState);
		}
		/// <summary>
		/// Asynchronously downloads the specified files to a target file system.
		/// </summary>	
		/// <param name="remotePath">The path that will be used to construct destination path.</param>
		/// <param name="includeBaseDirectory">Specifies whether to include base directory in the remote path in the local directory created by the operation. This option is used only if recursive value is true.</param>
		/// <param name="remoteFilesToTransfer">The FileInfoCollection object that contains a collection of remote FileInfo objects or the output of an FTP server's directory listing.</param>
		/// <param name="destinationFileSystem">The target file system.</param>
		/// <param name="destinationDirectoryPath">The destination path may be the path to the destination directory or the destination directory along with the destination file name.</param>
		/// <param name="options">Specifies whether the base remote directory and base local directory should be first obtained and search criteria, overwrite options and symlink handling settings.</param>
		/// <returns>An <see cref="ExtendedAsyncResult"/> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult"/> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
		/// <remarks>
		/// The <see cref="OnDownloadCompleted(object, ExtendedAsyncCompletedEventArgs{FileSystemTransferStatistics})" /> delegate accepts the completion routine called when a read operation is completed. 
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
		{
			return this.DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, OnDownloadCompleted, null);
		}

        #endregion

        /// <summary>
        /// Retrieves the size of the file at the specified path.
        /// </summary>
        /// <param name="path">The remote file path to examine.</param>
        /// <param name="asyncOp">Specifies the AsyncOperation.</param>
        /// <returns>The file length in bytes.</returns>
        private long GetRemoteFileSizeSync(string path, AsyncOperation asyncOp)
        {
            const string sizeNotSupportedDescription = "is not support";

            FileTransferType savedTransferType = mTransferType;
            bool transferTypeChanged = false;

            const ListDirFlags listDirFlags = ListDirFlags.None;

            try
            {
                FtpResponse response;

                if (mSizeCommandState == SizeCommandState.NotSupported)
                {
                    if (!ResourceConfiguration.UseListWhenSizeNotAvailable)
                    {
                        // The SIZE command is not usable and listing is not allowed as an alternative. 
                        // In this case, throw.
                        throw new FtpException("This FTP file system does not support necessary commands to determine the size of this FTP item.", FtpExceptionStatus.OperationFailed);
                    }
                }
                else
                {
                    transferTypeChanged = mTransferType != FileTransferType.Binary;

                    if (transferTypeChanged)
                    {
                        SetTransferTypeSync(FileTransferType.Binary, asyncOp);
                    }

                    // Send the command.
                    SendCommandSync("SIZE " + path, asyncOp);

                    response = this.GetResponseSync(ResponseExpectation.Assertive, asyncOp);

                    // For [s]ize command response code is 213.
                    if (response.Group == FtpResponseGroup.Code2xx)
                    {
                        mSizeCommandState = SizeCommandState.Supported;

                        return FtpHelper.ParseFileSize(response.RawResponse);
                    }
                    else if (response.Code == 500
                            || response.Group == FtpResponseGroup.Code5xx && response.Description.IndexOf(sizeNotSupportedDescription, StringComparison.Ordinal) != -1)
                    {
                        mSizeCommandState = SizeCommandState.NotSupported;

                        if (!ResourceConfiguration.UseListWhenSizeNotAvailable)
                        {
                            throw new FtpException(response);
                        }
                    }
                    else
                    {
                        throw new FtpException(response);
                    }
                }

                int index = path.LastIndexOfAny(FileSystemPath.DefaultDirectorySeparators);

                string savedDirectoryPath = null;
                string fileName;

                try
                {
                    if (index == -1)
                    {
                        fileName = path;
                    }
                    else
                    {
                        var directoryPath = index == 0 ? path[0].ToString() : path.Substring(0, index);

                        fileName = path.Substring(index + 1);

                        if (currentWorkingDirectory == null)
                        {
                            SendCommandSync("PWD", asyncOp);

                            savedDirectoryPath = FtpHelper.ParseWorkingDirectory(this.GetResponseSync(ResponseExpectation.Success, asyncOp).RawResponse);
                            currentWorkingDirectory = savedDirectoryPath;
                        }
                        else
                        {
                            savedDirectoryPath = currentWorkingDirectory;
                        }

                        if (directoryPath != savedDirectoryPath)
                        {
                            SendCommandSync("CWD " + directoryPath, asyncOp);
                            this.GetResponseSync(ResponseExpectation.Success, asyncOp);
                            currentWorkingDirectory = directoryPath;
                        }
                        else
                        {
                            //No need to restore current working directory
                            savedDirectoryPath = null;
                        }
                    }

                    FtpFileInfoCollection fileInfos;

                    try
                    {
                        fileInfos = (FtpFileInfoCollection)ListDirectorySync(null, null, new NameSearchCondition(fileName), listDirFlags, asyncOp);
                    }
                    catch (FtpException exc)
                    {
                        if (exc.Response.Group == FtpResponseGroup.Code5xx)
                        {
                            mSizeCommandState = SizeCommandState.ListingFailed;
                        }

                        throw new FtpException("This FTP file system does not support necessary commands to determine the size of this FTP item.", exc, FtpExceptionStatus.OperationFailed);
                    }

                    if (fileInfos.Count == 0)
                    {
                        throw new FileSystemItemNotFoundException(this, path, true);
                    }

                    return fileInfos[0].Length;
                }
                finally
                {
                    // Restore working directory.
                    if (savedDirectoryPath != null)
                    {
                        SendCommandSync("CWD " + savedDirectoryPath, asyncOp);
                        this.GetResponseSync(ResponseExpectation.Success, asyncOp);
                        this.currentWorkingDirectory = savedDirectoryPath;
                    }
                }
            }
            finally
            {
                // Restore the transfer type.
                if (transferTypeChanged)
                {
                    // Restore previous transfer type.
                    try
                    {
                        SetTransferTypeSync(savedTransferType, asyncOp);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves if the file at the specified path exists.
        /// </summary>
        /// <param name="directoryPath">The parent directory of the specified file item.</param>
        /// <param name="searchCondition">A delegate specifying the criteria used to match a file or directory.</param>
        /// <param name="asyncOp">Specifies the AsyncOperation.</param>
        /// <returns>True if the file at the specified path exists.</returns>
        protected internal override bool FileExistsSync(string directoryPath, SearchCondition searchCondition, AsyncOperation asyncOp)
        {
            if (useListingToCheckFiles)
            {
                var savedWorkingDirectory = GetCurrentDirectorySync(asyncOp);

                try
                {
                    SetCurrentDirectorySync(directoryPath, asyncOp);

                    return ListDirectorySync(null, directoryPath, searchCondition, ListDirFlags.None, asyncOp).Count > 0;
                }
                finally
                {
                    SetCurrentDirectorySync(savedWorkingDirectory, asyncOp);
                }
            }

            return base.FileExistsSync(directoryPath, searchCondition, asyncOp);
        }
        /// <summary>
        /// Changes the current working directory.
        /// </summary>
        /// <param name="path">The new path to which the current directory must be set.</param>
        /// <param name="asyncOp">Specifies the AsyncOperation.</param>
        /// <param name="actualPath">The directory the server actually changed to, if it differs from the requested one.</param>
        /// <returns>The command result code.</returns>
        private CwdCommandResult SetCurrentDirectorySync(string path, out string actualPath, AsyncOperation asyncOp)
        {
            if (path.Length == 0)
            {
                path = currentWorkingDirectory;
            }

            if (path == currentWorkingDirectory)
            {
                //Send the command.
                SendCommandSync("CWD " + path, asyncOp);

                //Get response.
                if (this.GetResponseSync(ResponseExpectation.Assertive, asyncOp).Group == FtpResponseGroup.Code2xx)
                {
                    actualPath = null;
                    return CwdCommandResult.FileOrDirectoryFound;
                }
                else
                {
                    actualPath = null;
                    return CwdCommandResult.Failure;
                }
            }

            string savedWorkingDir;

            if (currentWorkingDirectory == null)
            {
                savedWorkingDir = GetCurrentDirectorySync(asyncOp, false);

                if (savedWorkingDir == null)
                {
                    actualPath = null;
                    return CwdCommandResult.Failure;
                }

                currentWorkingDirectory = savedWorkingDir;
            }
            else
            {
                savedWorkingDir = currentWorkingDirectory;
            }

            string canonicalizedNewWd;

            if (!FileSystemPath.IsPathRooted(path, DirectorySeparators))
            {
                //Construct the full path so if the current working directory
                //is changed later, requests on nonRooted paths return expected results. 
                canonicalizedNewWd = FileSystemPath.Combine(currentWorkingDirectory, path, DirectorySeparators);
            }
            else
            {
                canonicalizedNewWd = path;
            }

            // Send the command.
            SendCommandSync("CWD " + path, asyncOp);

            // Get response.
            if (this.GetResponseSync(ResponseExpectation.Assertive, asyncOp).Group != FtpResponseGroup.Code2xx)
            {                
                actualPath = null;
                return CwdCommandResult.Failure;
            }

            //We have to reset it first as GetCurrentWorkingDirectory uses it.
            currentWorkingDirectory = null;
            
            var actualWd = GetCurrentDirectorySync(asyncOp, false);
            
            if (actualWd == null)
            {
                actualPath = null;
                return CwdCommandResult.Failure;
            }

            currentWorkingDirectory = actualWd;

            if (savedWorkingDir != actualWd)
            {
                //Restore working directory.
                SendCommandSync("CWD " + savedWorkingDir, asyncOp);

                if (this.GetResponseSync(ResponseExpectation.Assertive, asyncOp).Group == FtpResponseGroup.Code2xx)
                {
                    currentWorkingDirectory = savedWorkingDir;
                }
            }

            if (string.Compare(actualWd, FileSystemPath.NormalizePath(canonicalizedNewWd, DirectorySeparators, true, OptionValue.Auto, OptionValue.Auto), StringComparison.Ordinal) != 0)
            {
                actualPath = actualWd;
                return CwdCommandResult.DirectoryChangedToNearestAvailable;
            }

            actualPath = null;
            return CwdCommandResult.FileOrDirectoryFound;
        }
        /// <summary>
        /// Retrieves whether a specific remote directory exists.
        /// </summary>
        /// <param name="path">The remote directory path.</param>
        /// <param name="asyncOp">Specifies the AsyncOperation.</param>
        /// <returns>True if specified remote directory exists, false otherwise.</returns>

        private bool CheckDirectoryExistsSync(string path, AsyncOperation asyncOp)
        {
            const ListDirFlags listDirFlags = ListDirFlags.None;

            int index = path.LastIndexOfAny(DirectorySeparators);

            string savedWorkingDirectory = null;
            string directoryName;

            try
            {
                if (index == -1)
                {
                    directoryName = path;
                }
                else
                {
                    string parentDirectory = index == 0 ? path[0].ToString() : path.Substring(0, index);

                    directoryName = path.Substring(index + 1);

                    if (currentWorkingDirectory == null)
                    {
                        SendCommandSync("PWD", asyncOp);

                        savedWorkingDirectory = FtpHelper.ParseWorkingDirectory(this.GetResponseSync(ResponseExpectation.Success, asyncOp).RawResponse);
                        currentWorkingDirectory = savedWorkingDirectory;
                    }
                    else
                    {
                        savedWorkingDirectory = currentWorkingDirectory;
                    }

                    if (parentDirectory != savedWorkingDirectory)
                    {
                        SendCommandSync("CWD " + parentDirectory, asyncOp);
                        this.GetResponseSync(ResponseExpectation.Success, asyncOp);
                        currentWorkingDirectory = null;
                    }
                    else
                    {
                        //No need to restore working directory.
                        savedWorkingDirectory = null;
                    }
                }

                FtpFileInfoCollection fileInfos;

                try
                {
                    fileInfos = (FtpFileInfoCollection)ListDirectorySync(null, null, new NameSearchCondition(directoryName), listDirFlags, asyncOp);
                }
                catch (FtpException exc)
                {
                    if (exc.Response.Group == FtpResponseGroup.Code5xx)
                    {
                        mSizeCommandState = SizeCommandState.ListingFailed;
                    }

                    return false;
                }

                return fileInfos.Count > 0;
            }
            finally
            {
                // Restore current working directory.
                if (savedWorkingDirectory != null)
                {
                    SendCommandSync("CWD " + savedWorkingDirectory, asyncOp);
                    this.GetResponseSync(ResponseExpectation.Success, asyncOp);
                    this.currentWorkingDirectory = null;
                }
            }
        }        
       
        /// <summary>
        /// Invokes remote asynchronous methods.
        /// </summary>
		private static object ThreadRoutine(object state, AsyncOperation asyncOp, int asyncMethodId, params object[] args)
		{
			Ftp cs = (Ftp)state;
			string systemResponse;
			long uploadedBytes = 0, downloadedBytes = 0;

			switch ((AsyncMethodId)asyncMethodId)
			{
				case AsyncMethodId.RawListDirectoryAsyncHelper:
					return cs.RawListDirectorySync((string)args[0], FtpListingType.List, (SearchCondition)args[1], asyncOp);

				case AsyncMethodId.AppendFileAsync1:
					cs.transferCommand = "APPE";
					return new DiskFileSystem().CopyToSync(null, (string)args[0], (long)args[2], cs, (FileInfoBase)null, (string)args[1], 0L, (long)args[3], asyncOp);

				case AsyncMethodId.AppendFileAsync2:
					cs.transferCommand = "APPE";
					return FileSystem.CopyToSync((Stream)args[0], (long)args[2], cs, null, (string)args[1], 0L, (long)args[3], asyncOp);

				case AsyncMethodId.AbortAsync:
					return cs.AbortSync(asyncOp);

				case AsyncMethodId.ReadAsync:
					return cs.ReadSync((int)args[0], asyncOp);

				case AsyncMethodId.AuthenticateAsync:
					cs.AuthenticateSync((SslConfigBase)args[0], (FtpSslExplicitAuthType)args[1], asyncOp);
					return null;

				case AsyncMethodId.DownloadActionAsync:
					cs.RunActionSync((string)args[0], (string)args[1], asyncOp);
					return null;

				case AsyncMethodId.DownloadFilesAsync:
                    cs.TransferFilesSync((string)args[0], (IEnumerable)args[1], (string)args[2], (bool)args[3], (bool)args[4], (SearchCondition)args[5], SymlinksResolveAction.Abort, 0, false, asyncOp);
					return null;

				case AsyncMethodId.FileExistsAsync:
					return cs.FileExistsSync((string)args[0], (string)args[1], (string)args[2], asyncOp);

				case AsyncMethodId.DisconnectAsync:
					cs.DisconnectSync(asyncOp);
					return null;

				case AsyncMethodId.ConnectAndLoginAsync:
                    cs.ConnectSync((string)args[0], (int)args[1], null, (SslSecurityMode)args[2], cs.ResourceConfiguration.SslExplicitAuthType, asyncOp);
					return null;

				case AsyncMethodId.ClearCommandChannelAsync:
					cs.ClearCommandChannelSync(asyncOp);
					return null;

				case AsyncMethodId.GetSystemTypeAsync:
					systemResponse = cs.SendFtpSingleLineCommandSync("SYST", asyncOp).RawResponse;
					return FtpHelper.ParseSystemType(systemResponse);

				case AsyncMethodId.SendSiteCommandAsync:
					return cs.SendFtpSingleLineCommandSync("SITE " + (string)args[0], asyncOp).RawResponse;

				case AsyncMethodId.SeekAsync:
					return cs.SeekSync((string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp);

				case AsyncMethodId.PositionalSeekAsync:
					return cs.PositionalSeekSync((string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp);

				case AsyncMethodId.NoopAsync:
					cs.SendFtpSingleLineCommandSync("NOOP", asyncOp);
					return null;

				case AsyncMethodId.UploadFileAsync:
					return FileSystem.CopyToSync(new DiskFileSystem(), null, (string)args[0], cs, (string)args[1], ref uploadedBytes, asyncOp);

				case AsyncMethodId.UploadStreamAsync:
					return FileSystem.CopyToSync((Stream)args[0], cs, (string)args[1], asyncOp);

				case AsyncMethodId.DownloadFileAsync:
					return FileSystem.CopyToSync(cs, null, (string)args[0], new DiskFileSystem(), (string)args[1], ref downloadedBytes, asyncOp);

				case AsyncMethodId.UploadFileWithOffsetAsync:
					return new DiskFileSystem().CopyToSync(null, (string)args[1], (long)args[3], cs, (FileInfoBase)null, (string)args[0], (long)args[2], (long)args[4], asyncOp);

				case AsyncMethodId.UploadStreamWithOffsetAsync:
					return FileSystem.CopyToSync((Stream)args[1], 0L, cs, null, (string)args[0], (long)args[2], (long)args[3], asyncOp);

				case AsyncMethodId.DownloadFileWithOffsetAsync:
					return cs.CopyToSync(null, (string)args[0], (long)args[2], new DiskFileSystem(), null, (string)args[1], (long)args[3], (long)args[4], asyncOp);

				case AsyncMethodId.DownloadToStreamAsync:
					return cs.CopyToSync(null, (string)args[0], (Stream)args[1], (long)args[2], (long)args[3], asyncOp);

				case AsyncMethodId.UploadUniqueFileAsync:
					cs.transferCommand = "STOU";
					new DiskFileSystem().CopyToSync(null, (string)args[0], 0L, cs, null, "/UndefinedName", 0L, -1L, asyncOp);
					return FtpHelper.ParseUniqueFileResult(cs.lastFtpCommandResponse.Description);

				case AsyncMethodId.UploadUniqueStreamAsync:
					cs.transferCommand = "STOU";
					FileSystem.CopyToSync((Stream)args[0], 0L, cs, null, "/UndefinedName", 0L, -1L, asyncOp);
					return FtpHelper.ParseUniqueFileResult(cs.lastFtpCommandResponse.Description);

				case AsyncMethodId.CreateDirectoryAsync:
					cs.CreateDirectorySync((string)args[0], asyncOp);
					return null;

				case AsyncMethodId.ReinitializeAsync:
					return cs.ReinitializeSync(asyncOp);

				case AsyncMethodId.ResetStateAsync:
					cs.ResetStateSync(asyncOp);
					return null;

				case AsyncMethodId.CopyBetweenServersAsync:
					CopyBetweenServersSync((string)args[1], (string)args[2], cs, (Ftp)args[0], asyncOp);
					return null;

				default:
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", asyncMethodId, "Ftp"));
			}
		}

        #endregion

        #region AppendFileAsyncMethods

        /// <summary>
        /// Occurs when an asynchronous append operation completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<long> AppendFileCompleted;

        /// <summary>
        /// Invoked when an asynchronous operation completes.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs object that contains event data.</param>
        protected virtual void OnAppendFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> handler = this.AppendFileCompleted;

            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Provides the ability to redirect the output stream to a remote file.
        /// </summary>
        /// <param name="sourceStream">The input stream.</param>
        /// <param name="remotePath">The remote path where the output should be redirected to.</param>
        /// <param name="callback">An optional asynchronous callback to invoke when the operation completes.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<long> AppendFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return AppendFileAsync(sourceStream, remotePath, 0, -1, callback, userState);
        }

        /// <summary>
        /// Provides the ability to redirect the output stream to a remote file.
        /// </summary>
        /// <param name="sourceStream">The input stream.</param>
        /// <param name="remotePath">The remote path where the output should be redirected to.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<long> AppendFileAsync(Stream sourceStream, string remotePath, object userState)
        {
            return AppendFileAsync(sourceStream, remotePath, OnAppendFileCompleted, userState);
        }

        /// <summary>
        /// Provides the ability to redirect the input stream to a remote file.
        /// </summary>
        /// <param name="sourceStream">The input stream.</param>
        /// <param name="remotePath">The remote path where the output should be redirected to.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnAppendFileCompleted(object, ExtendedAsyncCompletedEventArgs{long})" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult<long> AppendFileAsync(Stream sourceStream, string remotePath)
        {
            return AppendFileAsync(sourceStream, remotePath, OnAppendFileCompleted, null);
        }

        /// <summary>
        /// Provides the ability to redirect the output stream to a remote file.
        /// </summary>
        /// <param name="sourceStream">The input stream.</param>
        /// <param name="remotePath">The remote path where the output should be redirected to.</param>
        /// <param name="length">The amount of bytes to copy. A value of -1 specifies to copy till the end of the source stream.</param>
        /// <param name="callback">An optional asynchronous callback to invoke when the operation completes.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<long> AppendFileAsync(Stream sourceStream, string remotePath, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return AppendFileAsync(sourceStream, remotePath, 0, length, callback, userState);
        }

        /// <summary>
        /// Provides the ability to redirect the output stream to a remote file.
        /// </summary>
        /// <param name="sourceStream">The input stream.</param>
        /// <param name="remotePath">The remote path where the output should be redirected to.</param>
        /// <param name="length">The amount of bytes to copy. A value of -1 specifies to copy till the end of the source stream.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<long> AppendFileAsync(Stream sourceStream, string remotePath, long length, object userState)
        {
            return AppendFileAsync(sourceStream, remotePath, length, OnAppendFileCompleted, userState);
        }

        /// <summary>
        /// Provides the ability to redirect the input stream to a remote file.
        /// </summary>
        /// <param name="sourceStream">The input stream.</param>
        /// <param name="remotePath">The remote path where the output should be redirected to.</param>
        /// <param name="length">The amount of bytes to copy. A value of -1 specifies to copy till the end of the source stream.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnAppendFileCompleted(object, ExtendedAsyncCompletedEventArgs{long})" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult<long> AppendFileAsync(Stream sourceStream, string remotePath, long length)
        {
            return AppendFileAsync(sourceStream, remotePath, length, OnAppendFileCompleted, null);
        }

        /// <summary>
        /// Provides the ability to redirect the output stream to a remote file.
        /// </summary>
        /// <param name="sourceStream">The input stream.</param>
        /// <param name="remotePath">The remote path where the output should be redirected to.</param>
        /// <param name="localOffset">The offset from the beginning of the source stream at which the copy operation begins.</param>
        /// <param name="length">The amount of bytes to copy. A value of -1 specifies to copy till the end of the source stream.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<long> AppendFileAsync(Stream sourceStream, string remotePath, long localOffset, long length, object userState)
        {
            return AppendFileAsync(sourceStream, remotePath, localOffset, length, OnAppendFileCompleted, userState);
        }

        /// <summary>
        /// Provides the ability to redirect the input stream to a remote file.
        /// </summary>
        /// <param name="data">The input stream.</param>
        /// <param name="remotePath">The remote path where the output should be redirected to.</param>
        /// <param name="localOffset">The offset from the beginning of the source stream at which the copy operation begins.</param>
        /// <param name="length">The amount of bytes to copy. A value of -1 specifies to copy till the end of the source stream.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnAppendFileCompleted(object, ExtendedAsyncCompletedEventArgs{long})" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult<long> AppendFileAsync(Stream data, string remotePath, long localOffset, long length)
        {
            return AppendFileAsync(data, remotePath, localOffset, length, OnAppendFileCompleted, null);
        }

        /// <summary>
        /// Uploads the source file to the specified remote path.
        /// </summary>
        /// <param name="localPath">The local file to be uploaded to the remote path.</param>
        /// <param name="remotePath">The remote path where the local file will be uploaded to.</param>
        /// <param name="callback">An optional asynchronous callback to invoke when the operation completes.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<long> AppendFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return AppendFileAsync(localPath, remotePath, 0, -1, callback, userState);
        }

        /// <summary>
        /// Uploads the source file to the specified remote path.
        /// </summary>
        /// <param name="localPath">The local file to be uploaded to the remote path.</param>
        /// <param name="remotePath">The remote path where the local file will be uploaded to.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<long> AppendFileAsync(string localPath, string remotePath, object userState)
        {
            return AppendFileAsync(localPath, remotePath, OnAppendFileCompleted, userState);
        }

        /// <summary>
        /// Uploads the source file to the specified remote path when the asynchronous operation completes.
        /// </summary>
        /// <param name="localPath">The local file to be uploaded to the remote path.</param>
        /// <param name="remotePath">The remote path where the local file will be uploaded to.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnAppendFileCompleted(object, ExtendedAsyncCompletedEventArgs{long})" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult<long> AppendFileAsync(string localPath, string remotePath)
        {
            return AppendFileAsync(localPath, remotePath, OnAppendFileCompleted, null);
        }

        /// <summary>
        /// Uploads the source file to the specified remote path.
        /// </summary>
        /// <param name="localPath">The local file to be uploaded to the remote path.</param>
        /// <param name="remotePath">The remote path where the local file will be uploaded to.</param>
        /// <param name="localOffset">The offset from the beginning of the local file at which the copy operation begins.</param>
        /// <param name="length">The amount of bytes to be uploaded from the specified local offset. A value of -1 specifies that file will be uploaded from the local offset to the end of the file.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult<long> AppendFileAsync(string localPath, string remotePath, long localOffset, long length, object userState)
        {
            return AppendFileAsync(localPath, remotePath, localOffset, length, OnAppendFileCompleted, userState);
        }

        /// <summary>
        /// Uploads the source file to the specified remote path when the asynchronous operation completes.
        /// </summary>
        /// <param name="localPath">The local file to be uploaded to the remote path.</param>
        /// <param name="remotePath">The remote path where the local file will be uploaded to.</param>
        /// <param name="localOffset">The offset from the beginning of the local file at which the copy operation begins.</param>
        /// <param name="length">The amount of bytes to be uploaded from the specified local offset. A value of -1 specifies that file will be uploaded from the local offset to the end of the file.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnAppendFileCompleted(object, ExtendedAsyncCompletedEventArgs{long})" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult<long> AppendFileAsync(string localPath, string remotePath, long localOffset, long length)
        {
            return AppendFileAsync(localPath, remotePath, localOffset, length, OnAppendFileCompleted, null);
        }
        #endregion

        #region AuthenticateMethods

        /// <summary>
        /// Occurs when an asynchronous authentication completes.
        /// </summary>
        public event AsyncCompletedEventHandler AuthenticateCompleted;

        /// <summary>
        /// Invoked when an asynchronous operation completes.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">An AsyncCompletedEventArgs object that contains event data.</param>
        protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            AsyncCompletedEventHandler handler = this.AuthenticateCompleted;

            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Authenticates the local computer on behalf of a remote computer.
        /// </summary>
        /// <param name="userName">The username associated with the credentials.</param>
        /// <param name="password">The password for the user name associated with the credentials.</param>
        /// <param name="callback">An optional asynchronous callback to invoke when the operation completes.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult AuthenticateAsync(string userName, string password, AsyncCompletedEventHandler callback, object userState)
        {
            return AuthenticateAsync(userName, password, null, callback, userState);
        }

        /// <summary>
        /// Authenticates the local computer on behalf of a remote computer.
        /// </summary>
        /// <param name="userName">The username associated with the credentials.</param>
        /// <param name="password">The password for the user name associated with the credentials.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult AuthenticateAsync(string userName, string password, object userState)
        {
            return AuthenticateAsync(userName, password, OnAuthenticateCompleted, userState);
        }

        /// <summary>
        /// Authenticates the local computer on behalf of a remote computer when the asynchronous operation completes.
        /// </summary>
        /// <param name="userName">The username associated with the credentials.</param>
        /// <param name="password">The password for the user name associated with the credentials.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnAuthenticateCompleted(object, AsyncCompletedEventArgs)" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult AuthenticateAsync(string userName, string password)
        {
            return AuthenticateAsync(userName, password, OnAuthenticateCompleted, null);
        }

        /// <summary>
        /// Authenticates the local computer on behalf of a remote computer.
        /// </summary>
        /// <param name="userName">The username associated with the credentials.</param>
        /// <param name="password">The password for the user name associated with the credentials.</param>
        /// <param name="account">The account to use.</param>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult AuthenticateAsync(string userName, string password, string account, object userState)
        {
            return AuthenticateAsync(userName, password, account, OnAuthenticateCompleted, userState);
        }

        /// <summary>
        /// Authenticates the local computer on behalf of a remote computer.
        /// </summary>
        /// <param name="userName">The username associated with the credentials.</param>
        /// <param name="password">The password for the user name associated with the credentials.</param>
        /// <param name="account">The account to use.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnAuthenticateCompleted(object, AsyncCompletedEventArgs)" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult AuthenticateAsync(string userName, string password, string account)
        {
            return AuthenticateAsync(userName, password, account, OnAuthenticateCompleted, null);
        }

        #endregion

        #region ClearCommandChannelMethods

        /// <summary>
        /// Occurs when an asynchronous clear command channel operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler ClearCommandChannelCompleted;

        /// <summary>
        /// Invoked when an asynchronous operation completes.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">An AsyncCompletedEventArgs object that contains event data.</param>
        protected virtual void OnClearCommandChannelCompleted(object sender, AsyncCompletedEventArgs e)
        {
            AsyncCompletedEventHandler handler = this.ClearCommandChannelCompleted;

            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Asynchronously switches the command channel back to no encryption after it has been encrypted. Supported only if implicit mode is not used.
        /// </summary>
        /// <param name="userState">An Object that contains state information for this asynchronous operation.</param>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        public ExtendedAsyncResult ClearCommandChannelAsync(object userState)
        {
            return ClearCommandChannelAsync(OnClearCommandChannelCompleted, userState);
        }

        /// <summary>
        /// Asynchronously switches the command channel back to no encryption.
        /// </summary>
        /// <returns>An <see cref="ExtendedAsyncResult" /> that contains information about the status of the process of execution. The <see cref="ExtendedAsyncResult" /> provides support for polling, callback, and operation-complete wait mechanisms.</returns>
        /// <remarks>
        /// The <see cref="OnClearCommandChannelCompleted(object, AsyncCompletedEventArgs)" /> delegate accepts the completion routine called when a read operation is completed. 
        /// </remarks>
        public ExtendedAsyncResult ClearCommandChannelAsync()
        {
            return ClearCommandChannelAsync(OnClearCommandChannelCompleted, null);
        }

        #endregion

        #region ConnectMethods

        /// <summary>
        /// Occurs when an asynchronous connect operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler ConnectCompleted;

        #endregion
        #endregion
    }
}
