using System;
using System.IO;
using System.Text;
using System.Security;
using System.Threading;
using System.ComponentModel;

using ComponentPro;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides convenience methods for SCP commands over an <see cref="SecureShellConnection" /> connection.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <see cref="Scp" /> object presents the user-friendly front-end to the SCP client.
	/// </para>
	/// <para>
	/// Use this class to transfer files to and from a remote computer running an SSH server with the SCP protocol enabled.
	/// </para>
	/// </remarks>
	public partial class Scp : IO.FileSystem, IO.IRemoteFileSystem, ISecureShellClient
	{
		/// <summary>
		/// Attempts to upload all files in the specified directory of local file system to the specified directory on remote .
		/// </summary>
		/// <param name="localDirectoryPath">
		/// The full path of the local source directory.
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="callback">
		/// The method to be called when the asynchronous operation is completed.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This <see cref="Scp" /> object has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Either <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately, and the provided callback delegate will be called when the operation completes.
		/// </para>
		/// <para>
		/// No search condition is applied; the default file exists resolve action is <see cref="IO.FileExistsResolveAction.Overwrite" />.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<IO.FileSystemTransferStatistics> callback, object userState)

		{
			// The null search condition is cast so that the overload taking a SearchCondition is
			// chosen.
			IO.TransferOptions options = new IO.TransferOptions((IO.SearchCondition)null, IO.FileExistsResolveAction.Overwrite);
			// A null file collection selects the directory form: everything under
			// localDirectoryPath is uploaded.
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}
		/// <summary>
		/// Attempts to upload all files in the specified directory of local file system to the specified directory on remote .
		/// </summary>
		/// <param name="localDirectoryPath">
		/// The full path of the local source directory.
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This <see cref="Scp" /> object has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Either <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately; the completion handler is called when the operation completes.
		/// </para>
		/// <para>
		/// No search condition is applied; the default file exists resolve action is <see cref="IO.FileExistsResolveAction.Overwrite" />.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, object userState)

		{
			// When no callback is given, OnUploadFilesCompleted is used, so the completion event
			// still fires.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, OnUploadFilesCompleted, userState);
		}


		/// <summary>
		/// Attempts to upload all files in the specified directory of local file system to the specified directory on remote .
		/// </summary>
		/// <param name="localDirectoryPath">
		/// The full path of the local source directory.
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This <see cref="Scp" /> object has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Either <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately; the completion handler is called when the operation completes.
		/// </para>
		/// <para>
		/// No search condition is applied; the default file exists resolve action is <see cref="IO.FileExistsResolveAction.Overwrite" />.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, OnUploadFilesCompleted, null);
		}
		/// <summary>
		/// Attempts to upload all files in the specified directory of local file system to the specified directory with specified search option and file exists action.
		/// </summary>
		/// <param name="localDirectoryPath">
		/// The full path of the local source directory.
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="recursive">
		/// Transfer files recursively, if true; otherwise, do not transfer.
		/// </param>
		/// <param name="fileExistsResolveAction">
		/// The action to take when the destination file already exists.
		/// </param>
		/// <param name="symlinksResolveAction">
		/// Action taken when a symbolic link is encountered.
		/// </param>
		/// <param name="callback">
		/// The method to be called when the asynchronous operation is completed.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This <see cref="Scp" /> object has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Either <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory. or the <paramref name="fileExistsResolveAction" />  
		/// or <paramref name="symlinksResolveAction" /> is out of valid <see cref="IO.FileExistsResolveAction" /> or <see cref="IO.SymlinksResolveAction" /> values.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately, and the provided callback delegate will be called when the operation completes.
		/// </para>
		/// <para>
		/// No search condition is applied.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
			bool recursive, IO.FileExistsResolveAction fileExistsResolveAction, IO.SymlinksResolveAction symlinksResolveAction,
			ExtendedAsyncCompletedEventHandler<IO.FileSystemTransferStatistics> callback, object userState)
		{

			// Recursion is mapped to RecursionMode, and no search condition is applied.
			IO.TransferOptions options = new IO.TransferOptions(true, recursive ? IO.RecursionMode.Recursive : IO.RecursionMode.NonRecursive, true, null, fileExistsResolveAction, symlinksResolveAction);
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}
		/// <summary>
		/// Attempts to upload all files in the specified directory of local file system to the specified directory with specified search option and file exists action.
		/// </summary>
		/// <param name="localDirectoryPath">
		/// The full path of the local source directory.
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="recursive">
		/// Transfer files recursively, if true; otherwise, do not transfer.
		/// </param>
		/// <param name="fileExistsResolveAction">
		/// The action to take when the destination file already exists.
		/// </param>
		/// <param name="symlinksResolveAction">
		/// Action taken when a symbolic link is encountered.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This <see cref="Scp" /> object has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Either <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory. or the <paramref name="fileExistsResolveAction" />  
		/// or <paramref name="symlinksResolveAction" /> is out of valid <see cref="IO.FileExistsResolveAction" /> or <see cref="IO.SymlinksResolveAction" /> values.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately; the completion handler is called when the operation completes.
		/// </para>
		/// <para>
		/// No search condition is applied.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, bool recursive, IO.FileExistsResolveAction fileExistsResolveAction, IO.SymlinksResolveAction symlinksResolveAction,

			object userState)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, OnUploadFilesCompleted, userState);
		}


		/// <summary>
		/// Attempts to upload all files in the specified directory of local file system to the specified directory with specified search option and file exists action.
		/// </summary>
		/// <param name="localDirectoryPath">
		/// The full path of the local source directory.
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="recursive">
		/// Transfer files recursively, if true; otherwise, do not transfer.
		/// </param>
		/// <param name="fileExistsResolveAction">
		/// The action to take when the destination file already exists.
		/// </param>
		/// <param name="symlinksResolveAction">
		/// Action taken when a symbolic link is encountered.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This <see cref="Scp" /> object has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Either <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory. or the <paramref name="fileExistsResolveAction" />  
		/// or <paramref name="symlinksResolveAction" /> is out of valid <see cref="IO.FileExistsResolveAction" /> or <see cref="IO.SymlinksResolveAction" /> values.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="localDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately; the completion handler is called when the operation completes.
		/// </para>
		/// <para>
		/// No search condition is applied.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, bool recursive, IO.FileExistsResolveAction fileExistsResolveAction, IO.SymlinksResolveAction symlinksResolveAction)

		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction,

				OnUploadFilesCompleted, null);
		}
		/// <summary>
		/// Attempts to upload specified file system objects to the specified directory of remote.
		/// </summary>
		/// <param name="localFilesToTransfer">
		/// An <see cref="System.Collections.IEnumerable">collection</see> of objects, representing local files to transfer.
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="options">
		/// Options of current transfer job.
		/// </param>
		/// <param name="callback">
		/// The method to be called when the asynchronous operation is completed.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This obejct has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// The <paramref name="remoteDirectoryPath" /> or one of objects in <paramref name="localFilesToTransfer" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="remoteDirectoryPath" /> or one of objects in <paramref name="localFilesToTransfer" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// This overload method support uploading a collection of files and directories, all objects in the <paramref name="localFilesToTransfer" /> parameter must be full path of file or directory.
		/// </para>
		/// <para>
		/// It returns immediately, and the provided callback delegate will be called when the operation completes.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// <para>
		/// This overload will respect the <paramref name="options" /> parameter.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(System.Collections.IEnumerable localFilesToTransfer,
			string remoteDirectoryPath, IO.TransferOptions options, ExtendedAsyncCompletedEventHandler<IO.FileSystemTransferStatistics> callback, object userState)

		{
			// Passing a null directory selects the collection form: each item must be a full path.
			return UploadFilesAsync(null, localFilesToTransfer, remoteDirectoryPath, options, callback, userState);
		}


		/// <summary>
		/// Attempts to upload specified file system objects to the specified directory of remote.
		/// </summary>
		/// <param name="localFilesToTransfer">
		/// An <see cref="System.Collections.IEnumerable">collection</see> of objects, representing local files to transfer.
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="options">
		/// Options of current transfer job.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This obejct has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// The <paramref name="remoteDirectoryPath" /> or one of objects in <paramref name="localFilesToTransfer" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="remoteDirectoryPath" /> or one of objects in <paramref name="localFilesToTransfer" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// This overload method support uploading a collection of files and directories, all objects in the <paramref name="localFilesToTransfer" /> parameter must be full path of file or directory.
		/// </para>
		/// <para>
		/// It returns immediately; the completion handler is called when the operation completes.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// <para>
		/// This overload will respect the <paramref name="options" /> parameter.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(System.Collections.IEnumerable localFilesToTransfer,
			string remoteDirectoryPath, IO.TransferOptions options, object userState)

		{
			return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, userState);
		}
		/// <summary>
		/// Attempts to upload specified file system objects to the specified directory of remote.
		/// </summary>
		/// <param name="localFilesToTransfer">
		/// An <see cref="System.Collections.IEnumerable">collection</see> of objects, representing local files to transfer.
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="options">
		/// Options of current transfer job.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This obejct has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// The <paramref name="remoteDirectoryPath" /> or one of objects in <paramref name="localFilesToTransfer" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="remoteDirectoryPath" /> or one of objects in <paramref name="localFilesToTransfer" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// This overload method support uploading a collection of files and directories, all objects in the <paramref name="localFilesToTransfer" /> parameter must be full path of file or directory.
		/// </para>
		/// <para>
		/// It returns immediately; the completion handler is called when the operation completes.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// <para>
		/// This overload will respect the <paramref name="options" /> parameter.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(System.Collections.IEnumerable localFilesToTransfer,
			string remoteDirectoryPath, IO.TransferOptions options)

		{
			return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, null);
		}

		/// <summary>
		/// Attempts to upload specified file system objects to the specified directory of remote.
		/// </summary>
		/// <param name="sourceFileSystem">
		/// An <see cref="IO.FileSystem">source file system.</see> of objects, representing local files to transfer.
		/// </param>
		/// <param name="sourceDirectoryPath">
		/// The path of the local source directory.
		/// </param>
		/// <param name="sourceFilesToTransfer">
		/// An <see cref="System.Collections.IEnumerable">collection</see> of objects, representing local files to transfer.  
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="options">
		/// Options of current transfer job.
		/// </param>
		/// <param name="callback">
		/// The method to be called when the asynchronous operation is completed.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// Either <paramref name="sourceFileSystem" /> or this obejct has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// The <paramref name="sourceDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> or one of objects in <paramref name="sourceFilesToTransfer" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="sourceFileSystem" /> is <code>null</code> reference, -or- <paramref name="sourceDirectoryPath" /> is <c>null</c> reference -or-
		/// <paramref name="sourceFilesToTransfer"/>is <code>null</code> reference, -or-, <paramref name="remoteDirectoryPath" /> is <c>null</c> reference. 
		/// or one of objects in <paramref name="sourceFilesToTransfer" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately, and the provided callback delegate will be called when the operation completes.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// <para>
		/// This overload will respect the <paramref name="options" /> parameter.
		/// </para>
		/// <para>
		/// Make sure the <paramref name="sourceFileSystem" /> and this object with the same file system type. otherwise the result is undefined.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(IO.FileSystem sourceFileSystem, string sourceDirectoryPath,
			System.Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, IO.TransferOptions options, ExtendedAsyncCompletedEventHandler<IO.FileSystemTransferStatistics> callback, object userState)
		{
			// parameter validation

			c_N8F(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToTransfer, remoteDirectoryPath, options, 0);
			// Validation runs before the task is created, so argument errors are thrown
			// synchronously. The argument array puts this object in the destination slot, after
			// the source values.
			return c_A.c_FBA<IO.FileSystemTransferStatistics>(this, callback, userState, IO.FileSystem.c_XAA, 0,

			new object[] { sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, this, remoteDirectoryPath, options });
		}
		/// <summary>
		/// Attempts to upload specified file system objects to the specified directory of remote.
		/// </summary>
		/// <param name="sourceFileSystem">
		/// An <see cref="IO.FileSystem">source file system.</see> of objects, representing local files to transfer.
		/// </param>
		/// <param name="sourceDirectoryPath">
		/// The path of the local source directory.
		/// </param>
		/// <param name="sourceFilesToTransfer">
		/// An <see cref="System.Collections.IEnumerable">collection</see> of objects, representing local files to transfer.  
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="options">
		/// Options of current transfer job.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// Either <paramref name="sourceFileSystem" /> or this obejct has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// The <paramref name="sourceDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> or one of objects in <paramref name="sourceFilesToTransfer" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="sourceFileSystem" /> is <code>null</code> reference, -or- <paramref name="sourceDirectoryPath" /> is <c>null</c> reference -or-
		/// <paramref name="sourceFilesToTransfer"/>is <code>null</code> reference, -or-, <paramref name="remoteDirectoryPath" /> is <c>null</c> reference. 
		/// or one of objects in <paramref name="sourceFilesToTransfer" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately; the completion handler is called when the operation completes.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// <para>
		/// This overload will respect the <paramref name="options" /> parameter.
		/// </para>
		/// <para>
		/// Make sure the <paramref name="sourceFileSystem" /> and this object with the same file system type. otherwise the result is undefined.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(IO.FileSystem sourceFileSystem, string sourceDirectoryPath,
			System.Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, IO.TransferOptions options, object userState)

		{
			return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, userState);
		}


		/// <summary>
		/// Attempts to upload specified file system objects to the specified directory of remote.
		/// </summary>
		/// <param name="sourceFileSystem">
		/// An <see cref="IO.FileSystem">source file system.</see> of objects, representing local files to transfer.
		/// </param>
		/// <param name="sourceDirectoryPath">
		/// The path of the local source directory.
		/// </param>
		/// <param name="sourceFilesToTransfer">
		/// An <see cref="System.Collections.IEnumerable">collection</see> of objects, representing local files to transfer.  
		/// </param>
		/// <param name="remoteDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="options">
		/// Options of current transfer job.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// Either <paramref name="sourceFileSystem" /> or this obejct has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// The <paramref name="sourceDirectoryPath" /> or <paramref name="remoteDirectoryPath" /> or one of objects in <paramref name="sourceFilesToTransfer" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters. -or- they specified the same file or directory.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="sourceFileSystem" /> is <code>null</code> reference, -or- <paramref name="sourceDirectoryPath" /> is <c>null</c> reference -or-
		/// <paramref name="sourceFilesToTransfer"/>is <code>null</code> reference, -or-, <paramref name="remoteDirectoryPath" /> is <c>null</c> reference. 
		/// or one of objects in <paramref name="sourceFilesToTransfer" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately; the completion handler is called when the operation completes.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from local to remote.
		/// </para>
		/// <para>
		/// This overload will respect the <paramref name="options" /> parameter.
		/// </para>
		/// <para>
		/// Make sure the <paramref name="sourceFileSystem" /> and this object with the same file system type. otherwise the result is undefined.
		/// </para>
		/// </remarks>
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> UploadFilesAsync(IO.FileSystem sourceFileSystem, string sourceDirectoryPath,
			System.Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, IO.TransferOptions options)

		{
			return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, null);
		}

		/// <summary>
		/// Attempts to download all files in the specified directory of remote file system to the specified directory on local file system.
		/// </summary>
		/// <param name="remoteDirectoryPath">
		/// The full path of the remote source directory.
		/// </param>
		/// <param name="localDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="callback">
		/// The method to be called when the asynchronous operation is completed.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This <see cref="Scp" /> object has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Either <paramref name="remoteDirectoryPath" /> or <paramref name="localDirectoryPath" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="remoteDirectoryPath" /> or <paramref name="localDirectoryPath" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// The <b>method</b> <see cref="DownloadAsync(string, string, object)" /> is the asynchronous version of the <b>method</b> <see cref="Download(string, string)" />. 
		/// It returns immediately, and the provided callback delegate will be called when the operation completes.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from remote to local.
		/// </para>
		/// </remarks>
		/// <overloads>
		/// <summary>
		/// This asynchronous method attempts to download all files in the specific directory on remote to the specific directory on local.
		/// </summary>
		/// </overloads>
		///<seealso cref="ExtendedAsyncCompletedEventHandler{TAsyncOpType}" />
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> DownloadAsync(string remoteDirectoryPath,
			string localDirectoryPath, ExtendedAsyncCompletedEventHandler<IO.FileSystemTransferStatistics> callback, object userState)

		{
			// Paths are validated before the task is created, so bad arguments throw synchronously
			// from this call and do not fault the task.
			ValidateDownloadPaths(remoteDirectoryPath, localDirectoryPath);
			// The arguments are packed in the order that ExecuteAsyncMethod case c_R.M expects:
			// remote path, then local path.
			return c_A.c_FBA<IO.FileSystemTransferStatistics>(this, callback, userState, ExecuteAsyncMethod, (int)c_R.M,

			new object[] { remoteDirectoryPath, localDirectoryPath });
		}


		/// <summary>
		/// Attempts to download all files in the specified directory of remote file system to the specified directory on local file system.
		/// </summary>
		/// <param name="remoteDirectoryPath">
		/// The full path of the remote source directory.
		/// </param>
		/// <param name="localDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <param name="userState">
		/// A user-supplied object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This <see cref="Scp" /> object has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Either <paramref name="remoteDirectoryPath" /> or <paramref name="localDirectoryPath" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="remoteDirectoryPath" /> or <paramref name="localDirectoryPath" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately; the completion handler is called when the operation completes.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from remote to local.
		/// </para>
		/// </remarks>
		///<seealso cref="ExtendedAsyncCompletedEventHandler{TAsyncOpType}" />
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> DownloadAsync(string remoteDirectoryPath,
			string localDirectoryPath, object userState)

		{
			// The default completion handler raises the download-completed event.
			return DownloadAsync(remoteDirectoryPath, localDirectoryPath, OnDownloadCompleted, userState);
		}


		/// <summary>
		/// Attempts to download all files in the specified directory of remote file system to the specified directory on local file system.
		/// </summary>
		/// <param name="remoteDirectoryPath">
		/// The full path of the remote source directory.
		/// </param>
		/// <param name="localDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <returns>
		///  A <see cref="System.Threading.Tasks.Task{TResult}" /> representing the pending asynchronous operation.
		/// </returns>
		/// <exception cref="ObjectDisposedException">
		/// This <see cref="Scp" /> object has been closed.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Either <paramref name="remoteDirectoryPath" /> or <paramref name="localDirectoryPath" /> is <b>zero-length string (not including <c>null</c> reference)</b>, 
		/// or contains one or more invalid characters.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="remoteDirectoryPath" /> or <paramref name="localDirectoryPath" /> is <c>null</c> reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The operation can be started only once. -or- the operation is executing.
		/// </exception>
		/// <remarks>
		/// <para>
		/// It returns immediately; the completion handler is called when the operation completes.
		/// </para>
		/// <para>
		/// You can retrieve the statistics from the task's result. The returned value contains the number of the files and directories transferred, 
		/// the count of the file or directories failed to transfer, and the total bytes have been transferred from remote to local.
		/// </para>
		/// </remarks>
		///<seealso cref="ExtendedAsyncCompletedEventHandler{TAsyncOpType}" />
		public System.Threading.Tasks.Task<IO.FileSystemTransferStatistics> DownloadAsync(string remoteDirectoryPath,
			string localDirectoryPath)

		{
			return DownloadAsync(remoteDirectoryPath, localDirectoryPath, OnDownloadCompleted, null);
		}

		#region Internal methods

		internal void WriteTrace(Diagnostics.TraceEventType eventType, global::c_CE category, string message)
		{
			// The category enum is passed by name, so trace output shows the category as text.
			Diagnostics.XTrace.WriteLine(this, eventType, category.ToString(), message);
		}

		internal void WriteTrace(Diagnostics.TraceEventType eventType, global::c_CE category, string format, params object[] args)
		{
			Diagnostics.XTrace.WriteLine(this, eventType, category.ToString(), format, args);
		}

		internal void WriteTrace(Diagnostics.TraceEventType eventType, global::c_CE category, string message, byte[] data, int offset, int count)
		{
			Diagnostics.XTrace.WriteLine(this, eventType, category.ToString(), message, data, offset, count);
		}

		private void SetState(IO.RemoteFileSystemState newState, AsyncOperation asyncOperation)
		{
			// Setting the same state again is a no-op, so StateChanged fires only on real
			// transitions.
			if (c_ZEA == newState) return;

			// The old value is captured before the assignment so that the event can report both
			// states.
			IO.RemoteFileSystemState oldState = c_ZEA;
			c_ZEA = newState;
			OnStateChanged(this, new IO.RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOperation));
		}

		internal void EnsureNotDisposed()
		{
			// Only the Disposed state blocks calls. Every other state passes this check.
			if (c_ZEA == IO.RemoteFileSystemState.Disposed)
				throw new ObjectDisposedException(c_RB);
		}

		private void EnsureConnected()
		{
			EnsureNotDisposed();

			// A null connection means that no session is open, whatever the state value says.
			if (c_KLE == null)
				throw new InvalidOperationException("Not connected to the server.");
		}

		private void EnsureAuthenticated()
		{
			EnsureNotDisposed();

			// Authentication is tracked by its own flag, apart from the state value.
			if (!c_OTE)
				throw new InvalidOperationException("Not authenticated to the server.");
		}

		private void CloseSession(bool disconnect, AsyncOperation asyncOperation)
		{
			// Only a session that got far enough to hook up its connection is shut down. Its
			// failures are traced rather than thrown, so cleanup never hides the original error.
			if (c_HTG)
			{
				try
				{
					SecureShellConnection connection = c_KLE;
					if (connection != null)
					{
						// A graceful disconnect is sent only when the caller asks for one. The
						// error paths pass false and just dispose the connection.
						if (disconnect)
							connection.Disconnect();

						connection.Dispose();
					}
				}
				catch (Exception ex)
				{
					WriteTrace(Diagnostics.TraceEventType.Error, global::c_CE.Scp, "Error while shutting down the SSH session: {0}", ex);
				}
			}

			#region Update State

			// Once disposed, the state is never moved back to NotConnected. Disposed stays
			// terminal even when a session is torn down later.
			if (c_ZEA != IO.RemoteFileSystemState.Disposed)
				SetState(IO.RemoteFileSystemState.NotConnected, asyncOperation);

			// The flags are always reset, even when no session was open or when shutdown threw, so
			// a new connect can start from a clean state.
			ResetState();
			#endregion
		}

		private Exception HandleSshError(SecureShellException exception)
		{
			// The error is checked for a concurrent dispose before the session is closed. If the
			// object was disposed, that check throws its own ScpException in place of this one.
			c_NOE((Exception)exception);
			// SSH-level errors leave the connection unusable, so the session is always torn down
			// before the wrapped exception is returned for the caller to throw.
			CloseSession(false, c_KAA);
			return new ScpException(exception);
		}

		private Exception HandleSocketError(System.Net.Sockets.SocketException exception)
		{
			c_NOE((Exception)exception);
			CloseSession(false, c_KAA);
			// Socket errors are reported with status SocketError, and the message is taken from
			// the socket exception.
			return new ScpException(global::c_HE.c_VWB(exception), exception, ScpExceptionStatus.SocketError);
		}

		internal override Exception c_NOE(Exception exception)
		{
			// While disposed, every error except ObjectDisposedException is replaced by an
			// OperationFailure ScpException. In all other cases the same exception is returned for
			// the caller to rethrow.
			if (c_ZEA == IO.RemoteFileSystemState.Disposed && !(exception is ObjectDisposedException))
				throw new ScpException("Scp object was disposed while an operation was in progress.", exception, ScpExceptionStatus.OperationFailure);

			return exception;
		}

		private void ResetState()
		{
			// All connection flags are cleared together under the lock, so other threads never see
			// a half-reset state.
			lock (c_YDB)
			{
				c_KLE = null;
				c_HTG = false;

				c_GTG = false;
				c_OTE = false;

				c_K6F = false;
			}
		}

		private void ConnectCore(string host, int port, SecureShellConfig config, AsyncOperation asyncOperation)
		{
			// The connect arguments are stored before any check runs, so they are recorded even
			// when the call is rejected.
			c_REG = new object[] { host, port, config };

			global::c_YF proxy;

			// The connecting flag is tested and set under the lock, so a second concurrent connect
			// fails here instead of racing. The finally block always clears it.
			lock (c_YDB)
			{
				if (c_GTG)
					throw new InvalidOperationException("Already connecting to the server.");
				else
					c_GTG = true;
			}

			// This check runs after the connecting flag is set. When it throws, the flag is
			// cleared first, because this check sits outside the try block.
			if (c_KLE != null)
			{
				lock (c_YDB)
				{
					c_GTG = false;
				}
				throw new InvalidOperationException("Already connected to the server.");
			}

			try
			{
				SetState(IO.RemoteFileSystemState.Connecting, asyncOperation);

				// Construct the proxy settings.
				proxy = global::c_HE.c_ZBE(c_CUE);

				// A null config falls back to the instance default c_V2A.
				if (config == null)
					config = c_V2A;

				string proxyDescription = c_CUE != null ? c_CUE.ToString() : "NONE";
				WriteTrace(Diagnostics.TraceEventType.Information, global::c_CE.Scp, "Connecting to {0}:{1} through proxy {4} [{2} v{3} (Evaluation Version)].", host, port, "UltimateSftp", GetType().Assembly.GetName().Version, proxyDescription);

				global::c_ZF socket = proxy.c_RTB();
				// The same timeout c_AHA is applied to the socket and later to the SSH connection.
				socket.c_LTB = c_AHA;
				socket.c_RWB(host, port);

				c_KLE = new SecureShellConnection(socket);
				c_KLE.c_PHA = c_PHA;

				c_KLE.Banner += new BannerEventHandler(OnBanner);
				c_KLE.HostKeyVerifying += new HostKeyVerifyingEventHandler(OnHostKeyVerifying);
				c_KLE.KeyboardInteractiveAuthentication += new KeyboardInteractiveAuthenticationEventHandler(OnKeyboardInteractiveAuthentication);
				c_KLE.PasswordChangeRequest += new PasswordChangeRequestEventHandler(OnPasswordChangeRequest);
				// This flag is set only after the handlers are attached, so cleanup disposes the
				// connection only once it is fully wired.
				c_HTG = true;

				c_KLE.Timeout = c_AHA;
				c_KLE.Parameters = config;
				c_KLE.Encoding = c_FTB;
				// Negotiation can throw SSH or socket errors. The catch blocks map those and tear
				// the session down, leaving the state at NotConnected.
				c_KLE.Negotiate();

				WriteTrace(Diagnostics.TraceEventType.Information, global::c_CE.Scp, "Server: {0}", c_KLE.ServerIdentification);
				WriteTrace(Diagnostics.TraceEventType.Information, global::c_CE.Scp, "HostKey: {0}", c_KLE.Fingerprint);

				// Connected is reported only after negotiation succeeds and the server identity
				// and host key have been traced.
				SetState(IO.RemoteFileSystemState.Connected, asyncOperation);
			}
			catch (ProxySocketException proxyException)
			{
				// The session is cleaned up before the proxy status is mapped, so the object is
				// reusable whatever status gets reported.
				CloseSession(false, c_KAA); // cleanup

				ScpExceptionStatus status;
				switch (proxyException.Status)
				{
					case ProxySocketExceptionStatus.ConnectionFailed:
						status = ScpExceptionStatus.ConnectionFailed;
						break;
					case ProxySocketExceptionStatus.UnknownHost:
						status = ScpExceptionStatus.UnknownHost;
						break;
					case ProxySocketExceptionStatus.UnknownProxyHost:
						status = ScpExceptionStatus.UnknownProxyHost;
						break;
					case ProxySocketExceptionStatus.ConnectionClosed:
						status = ScpExceptionStatus.ConnectionClosed;
						break;
					// Proxy statuses without a direct equivalent are reported as SocketError.
					default:
						status = ScpExceptionStatus.SocketError;
						break;
				}

				throw new ScpException(proxyException.Message, proxyException, status);
			}
			catch (System.Net.Sockets.SocketException socketException)
			{
				throw HandleSocketError(socketException);
			}
			catch (SecureShellException sshException)
			{
				throw HandleSshError(sshException);
			}
			catch (Exception exception)
			{
				// Unexpected errors close the session and go through the dispose check. If that
				// check does not throw, the original exception is rethrown with its stack intact.
				CloseSession(false, c_KAA);
				c_NOE(exception);
				throw;
			}
			finally
			{
				lock (c_YDB)
				{
					c_GTG = false;
				}
			}
		}

		private void DisconnectCore(AsyncOperation asyncOperation)
		{
			// Disconnect closes the session under the same lock that connect and authenticate use,
			// so it cannot interleave with them.
			lock (c_YDB)
			{
				CloseSession(true, asyncOperation);
			}
		}


		private void AuthenticateCore(string userName, string password, SecureShellPrivateKey privateKey, KeyboardInteractiveAuthenticationEventHandler keyboardHandler, AsyncOperation asyncOperation)
		{
			// The credentials are stored before validation, so they are recorded even when
			// authentication is rejected.
			c_VQG = new object[] { userName, password, privateKey, keyboardHandler };

			lock (c_YDB)
			{
				try
				{
					EnsureConnected();

					// While a connect is still in progress, authenticating is refused with the
					// same message used for no connection at all.
					if (c_GTG)
						throw new InvalidOperationException("Not connected to the server.");
					else if (c_OTE)
						throw new InvalidOperationException("Already authenticated to the server.");


					c_KLE.c_CXE(userName, password, privateKey, keyboardHandler, asyncOperation);

					// The user name and the authenticated flag are set only after the server
					// accepts the credentials.
					c_F0B = userName;
					c_OTE = true;
				}
				catch (System.Net.Sockets.SocketException socketException)
				{
					throw HandleSocketError(socketException);
				}
				catch (SecureShellException sshException)
				{
					throw HandleSshError(sshException);
				}
				catch (Exception exception)
				{
					// Any failure of authentication closes the whole session, so the caller has to
					// connect again before retrying.
					CloseSession(false, asyncOperation);
					c_NOE(exception);
					throw;
				}
			}

			// The state event is raised outside the lock, so handlers that call back into this
			// object cannot deadlock on c_YDB.
			SetState(IO.RemoteFileSystemState.Authenticated, asyncOperation);
		}

		private global::c_CW OpenScpChannel(c_EW direction, string path, bool recursive, bool preserve, AsyncOperation asyncOperation)
		{
			EnsureAuthenticated();

			// string constructing
			string command = "scp";
			// The direction flag picks the remote scp mode: c_EW.B gives "-f", where the remote
			// side sends, and c_EW.A gives "-t", where the remote side receives. Any other value
			// is rejected before a channel is opened.
			switch (direction)
			{
				case c_EW.B:
					command += " -f";
					break;
				case c_EW.A:
					command += " -t";
					break;
				default:
					throw new NotSupportedException();
			}

			// The remote command is built as "scp", then the direction flag, then "-r" and "-p" as
			// asked for, then the path. A recursive sink with path "/tmp/x" gives "scp -t -r
			// /tmp/x".
			if (recursive) command += " -r";
			if (preserve) command += " -p";

			// A path with any shell metacharacter, space, quote, backslash or control whitespace
			// is wrapped in double quotes. Inside double quotes the shell still expands backslash,
			// double quote, dollar and backtick, so exactly those four are escaped. A path such as
			// "a b$c" goes out as "a b\$c" inside quotes.
			bool needsQuoting = path.IndexOfAny(new char[] { '<', '>', '|', ' ', ';', '&', '$', '`', '(', ')', '\'', '\\', '\n', '\t' }) >= 0;
			if (needsQuoting)
			{
				// Backslashes are escaped first. If this step ran after the others, it would
				// double the backslashes they add, so the order of these replacements must stay as
				// it is.
				path = path.Replace("\\", "\\\\");
				path = path.Replace("\"", "\\\"");
				path = path.Replace("$", "\\$");
				path = path.Replace("`", "\\`");
				command += " \"" + path + "\"";
			}
			else
			{
				// Only paths with none of the listed characters reach this branch, so it can
				// contain neither a space nor a backslash. The double quote is the one character
				// that still needs an escape here.
				path = path.Replace("\"", "\\\"");
				path = path.Replace(" ", "\\ ");
				command += " " + path;
			}

			// The session channel is opened only after the command string is complete, so a
			// direction that is not supported throws before any channel exists.
			SecureShellChannel channel = c_KLE.OpenSession();
			WriteTrace(Diagnostics.TraceEventType.Information, global::c_CE.Scp, "Executing '{0}'", command);

			// The command is raised to listeners before it is executed, so they see it even when
			// the exec request fails.
			OnCommandResponse(this, new CommandResponseEventArgs(command, null, asyncOperation));
			channel.RequestExec(command);

			// The returned channel wrapper is owned by the caller, which must release it.
			// CreateRemoteDirectory does this in its finally block.
			global::c_CW scpChannel = new global::c_CW(this, channel, asyncOperation);
			return scpChannel;
		}

		internal void CreateRemoteDirectory(string remotePath, IO.ProgressFileItem progressItem, AsyncOperation asyncOperation)
		{
			// The root needs no creating, so nothing is sent for "/".
			if (remotePath == "/") return;

			// make sure the last char is not separator char if it's not root path.
			remotePath = remotePath.TrimEnd(new char[] { '/' });

			// the path may be empty with such (illegal) check
			if (remotePath.Length == 0)
				throw new ArgumentException("Illegal characters in path.", "remotePath");

			// make relative paths explicit
			if (!remotePath.StartsWith("/", StringComparison.Ordinal))
				remotePath = "./" + remotePath;

			// disassemble path and file name
			int index = remotePath.LastIndexOf('/');
			string parentPath = remotePath.Substring(0, index);
			remotePath = remotePath.Substring(index + 1); // exclude the '/'

			// For a single-level absolute path such as "/foo" the slash sits at index 0, so the
			// parent comes out empty and is mapped back to root.
			if (parentPath.Length == 0)
				parentPath = "/";

			// After the split this is the name of the new directory. It can only be empty if the
			// trimmed path still ends in a slash.
			if (remotePath.Length == 0)
				throw new ArgumentException("Illegal characters in path.", "remotePath");

			try
			{
				global::c_CW scpChannel;

				// Opening the channel is serialized on the shared lock so that it cannot
				// interleave with connect, disconnect or authenticate, which all change c_KLE.
				lock (c_YDB)
				{
					// The sink is opened on the parent with recursion turned on, because a
					// directory record is accepted only in recursive mode. The new directory is
					// then pushed as one entry inside the parent.
					scpChannel = OpenScpChannel(c_EW.A, parentPath, true, false, asyncOperation);
				}

				try
				{
					c_DW reply;

					// check ack 
					reply = scpChannel.c_WTG();
					if (reply.c_VZB != 0)
					{
						throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
					}

					// execute mkdir
					scpChannel.c_YTG(new c_DW(c_FW.D, c_KTG, 0, remotePath));

					// check ack 
					reply = scpChannel.c_WTG();
					if (reply.c_VZB != 0)
					{
						throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
					}

					// leave the directory
					scpChannel.c_YTG(new c_DW(c_FW.E));

					// check ack 
					reply = scpChannel.c_WTG();
					if (reply.c_VZB != 0)
					{
						throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
					}
				}
				finally
				{
					// The channel is released on both success and failure. The outer handlers then
					// map socket and SSH errors, which also tear down the session.
					if (scpChannel != null)
						scpChannel.c_ZUB();
				}
			}
			catch (System.Net.Sockets.SocketException socketException)
			{
				throw HandleSocketError(socketException);
			}
			catch (SecureShellException sshException)
			{
				throw HandleSshError(sshException);
			}
			catch (Exception exception)
			{
				// Any other failure leaves the session open. It is checked only for a dispose that
				// happened mid-operation and is then rethrown unchanged.
				c_NOE(exception);
				throw;
			}
		}

		#endregion

		#region Overridden async methods

		private static object ExecuteAsyncMethod(object instance, AsyncOperation asyncOperation, int methodId, params object[] args)
		{
			var scp = (Scp)instance;

			// Each async method id maps to one core call, and the args array must match that
			// call's order and types. DownloadAsync, for example, passes c_R.M with the remote
			// path first and the local path second.
			switch ((c_R)methodId)
			{
				case c_R.A:
					return scp.ChangePassword((string)args[0], (string)args[1], (string)args[2]);
				case c_R.B:
					scp.AuthenticateCore((string)args[0], (string)args[1], (SecureShellPrivateKey)args[2],
						(KeyboardInteractiveAuthenticationEventHandler)args[3], asyncOperation);
					return null;
				case c_R.C:
					scp.ConnectCore((string)args[0], (int)args[1], scp.c_V2A, asyncOperation);
					return null;
				case c_R.D:
					scp.DisconnectCore(asyncOperation);
					return null;
				case c_R.E:
					scp.c_LVG((SecureShellConnection)args[0], asyncOperation);
					return null;
				case c_R.F:
					scp.c_USG(asyncOperation);
					return null;
				case c_R.G:
					return new IO.DiskFileSystem().c_QXF(null, (string)args[1], (long)args[3], scp, null,
						(string)args[0], (long)args[2], (long)args[4], asyncOperation);
				case c_R.H:
					return IO.FileSystem.c_JYF((Stream)args[1], 0, scp, null, (string)args[0],
						(long)args[2], (long)args[3], asyncOperation);
				case c_R.J:
					return scp.c_QXF(null, (string)args[0], (long)args[2], new IO.DiskFileSystem(), null,
						(string)args[1], (long)args[3], (long)args[4], asyncOperation);
				case c_R.K:
					return scp.c_QXF(null, (string)args[0], (Stream)args[1],
						(long)args[2], (long)args[3], asyncOperation);
				case c_R.M:
					return scp.c_NVG((string)args[0], (string)args[1], asyncOperation);
				default:
					// An id that is not mapped fails loudly, so a dispatch that was never wired up
					// shows immediately.
					throw new ArgumentException(String.Format("Unexpected async method id: {0} of {1}.", methodId, c_RB));
			}
		}
		#endregion

		#region Synchronous methods

		private void ValidateDownloadPaths(string remoteDirectoryPath, string destinationDirectoryPath)
		{
			// The remote path and the local destination are validated separately. The local path
			// may be empty, but it must not contain a wildcard.
			c_UHF(remoteDirectoryPath, "remoteDirectoryPath");

			IO.FileSystemPath.ValidateLocalPathCanBeEmpty(destinationDirectoryPath, "destinationDirectoryPath");
			// The '*' and '?' characters are rejected explicitly, because the destination is meant
			// to be a concrete directory, not a pattern.
			if (destinationDirectoryPath.IndexOf('*') >= 0 || destinationDirectoryPath.IndexOf('?') >= 0)
				throw new ArgumentException("Illegal characters in path.", "destinationDirectoryPath");
		}

		/// <summary>
		/// Attempts to download all files in the specific directory on remote to the specific directory on local.
		/// </summary>
		/// <param name="remoteDirectoryPath">
		/// The full path of the remote source directory.
		/// </param>
		/// <param name="destinationDirectoryPath">
		///  The full path of the destination directory.
		/// </param>
		/// <returns>
		/// The statistics of the transfer.
		/// </returns>
		public IO.FileSystemTransferStatistics Download(string remoteDirectoryPath, string destinationDirectoryPath)
		{
			ValidateDownloadPaths(remoteDirectoryPath, destinationDirectoryPath);
			// The synchronous path calls the core method directly with c_KAA and skips the async
			// dispatcher.
			return c_NVG(remoteDirectoryPath, destinationDirectoryPath, c_KAA);
		}
		#endregion

	}
}
