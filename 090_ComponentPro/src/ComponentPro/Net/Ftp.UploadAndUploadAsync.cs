using System; 
using ComponentPro.Resources; 
using System.Net.Sockets; 
using System.IO.Compression; 
using System.Security.Authentication; 
using System.Security.Cryptography.X509Certificates; 
using System.Runtime.CompilerServices;
using ComponentPro; 
using ComponentPro.Net; 
using ComponentPro.IO; 
using ComponentPro.Compression; 
namespace ComponentPro.Net
{
	/// <summary>
	/// Provides a set of properties and methods used for managing Ftp client connections and data transfers.
	/// </summary>
	/// <remarks>
	/// See <see cref="Ftp"/> for complete documentation.
	/// </remarks>
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		/// <overloads> 
		/// <summary>
		/// Uploads the selected files in the specified local directory to the specified remote directory using its default <c>TransferOptions</c>.
		/// </summary> 
		/// </overloads> 
		/// <param name="searchCondition">Used to specify the search conditions used to choose the files to transfer.</param>
		/// <param name="localDirectoryPath">A path string indicating the local directory that contains the files to upload.</param>
		/// <param name="remoteDirectoryPath">A remote file system path string indicating the target directory.</param>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition) 
		{
		    // Only the search condition comes from the caller, and existing remote files are
		    // always overwritten.
		    TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
		    // The second argument is null, with zero threads and no waiting, the same as the other
		    // UploadFiles overloads shown.
		    return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		} 
		
		
		/// <overloads> 
		/// <summary>
		/// Uploads the files in the specified local directory to the specified remote directory using its default <c>TransferOptions</c>.
		/// </summary> 
		/// </overloads> 
		/// <param name="recursive">Indicates the recursion mode. If <c>true</c> upload the files in the current directory and all its subdirectories; otherwise, upload files only in the current
		///     directory.
		/// </param>
		/// <param name="fileExistsResolveAction">Determines the file transfer action in case the target file exists.</param>
		/// <param name="symlinksResolveAction">The symbolic IO.Links transfer action.</param>
		/// <param name="localDirectoryPath">A path string indicating the local directory that contains the files to upload.</param>
		/// <param name="remoteDirectoryPath">A remote file system path string indicating the target directory.</param>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction) 
		{
		    // This is the only overload shown that lets the caller choose the symbolic-link
		    // action. The others fix it at Ignore.
		    TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null, fileExistsResolveAction, symlinksResolveAction);
		    return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		} 
		
		
		/// <overloads> 
		/// <summary>
		/// Uploads the files in the specified local directory to the specified remote directory with default transfer parameters.
		/// </summary> 
		/// </overloads> 
		/// <param name="localDirectoryPath">A path string indicating the local directory that contains the files to upload.</param>
		/// <param name="remoteDirectoryPath">A remote file system path string indicating the target directory.</param>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath)
		{
		    // This sets no search condition and overwrites on conflict.
		    TransferOptions options = new TransferOptions(null, FileExistsResolveAction.Overwrite);
		    return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		
		#region Upload (IO.Files,  IO.Directories, IO.Streams) 
		
		
		/// <overloads>
		/// <summary>
		/// Uploads recursively a local file or a directory and all its child files and directories to the target remote path with default transfer
		///    parameters.
		/// </summary>
		/// </overloads> 
		/// <param name="localFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath)
		{
			// This passes remote path "" and recursive true. The call ends in the five-argument
			// local overload with zero threads.
			return Upload(localFileOrDirectoryPath, "", true); 
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively/non-recursively a local file or a directory and all its child files and directories to the specified remote directory 
		/// with default transfer parameters.
		/// </summary> 
		/// </overloads> 
		/// <param name="recursive">Indicates the recursion mode. If <c>true</c> upload the files in the current directory and all its subdirectories; otherwise, upload files only in the current
		///     directory.
		/// </param>
		/// <param name="localFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, bool recursive) 
		{
			// Only the remote path is defaulted to "", and the recursion flag is passed through.
			return Upload(localFileOrDirectoryPath, "", recursive);
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively a local file or a directory and all its child files and directories to the specified remote directory 
		/// with default transfer parameters.
		/// </summary> 
		/// </overloads> 
		/// <param name="remoteDirectoryPath">Specifies the target remote directory path.</param>
		/// <param name="localFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath) 
		{
			// Recursion defaults to true.
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, true);
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively/non-recursively a local file or a directory and all its child files and directories to the specified remote directory 
		/// with default transfer parameters.
		/// </summary> 
		/// </overloads> 
		/// <param name="recursive">Indicates the recursion mode. If <c>true</c> upload the files in the current directory and all its subdirectories; otherwise, upload files only in the current
		///     directory.
		/// </param>
		/// <param name="remoteDirectoryPath">Specifies the target remote directory path.</param>
		/// <param name="localFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive) 
		{
			// This passes zero threads and no waiting. Validation in the final overload rejects
			// only negative counts.
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, recursive, 0, false);
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads the specified local file or directory to the specified remote directory with transfer parameters defined in the 
		/// given <c>TransferOptions</c>. 
		/// </summary> 
		/// </overloads> 
		/// <param name="localFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		/// <param name="remoteDirectoryPath">Specifies the target remote directory path.</param>
		/// <param name="options">Determines the transfer options.</param>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options)
		{
			// This passes zero threads and no waiting, with the caller's options used unchanged.
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively a local file or a directory and all its child files and directories to the target remote path with 
		/// default transfer parameters.
		/// </summary> 
		/// </overloads> 
		/// <param name="sourceFileSystem">Specifies the source file system instance where the source file resides.</param>
		/// <param name="sourceFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath) 
		{
			// This passes remote path "" and recursive true.
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, "", true); 
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively/non-recursively a file or a directory and all its child files and directories to the specified remote directory 
		/// with default transfer parameters.
		/// </summary> 
		/// </overloads> 
		/// <param name="recursive">Indicates the recursion mode. If <c>true</c> upload the files in the current directory and all its subdirectories; otherwise, upload files only in the current
		///     directory.
		/// </param>
		/// <param name="sourceFileSystem">Specifies the source file system instance where the source file resides.</param>
		/// <param name="sourceFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive) 
		{
			// Only the remote path is defaulted to "".
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, "", recursive);
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively a file or a directory and all its child files and directories to the specified remote directory with default transfer parameters.
		/// </summary> 
		/// </overloads> 
		/// <param name="remoteDirectoryPath">Specifies the target remote directory path.</param>
		/// <param name="sourceFileSystem">Specifies the source file system instance where the source file resides.</param>
		/// <param name="sourceFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath)
		{
			// Recursion defaults to true.
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, true);
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively/non-recursively a file or a directory and all its child files and directories to the specified remote directory 
		/// with default transfer parameters.
		/// </summary> 
		/// </overloads> 
		/// <param name="recursive">Indicates the recursion mode. If <c>true</c> upload the files in the current directory and all its subdirectories; otherwise, upload files only in the current
		///     directory.
		/// </param>
		/// <param name="remoteDirectoryPath">Specifies the target remote directory path.</param>
		/// <param name="sourceFileSystem">Specifies the source file system instance where the source file resides.</param>
		/// <param name="sourceFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
		{
		    // These are the default options for every overload that takes only a recursive flag:
		    // overwrite existing files, ignore symbolic links, and no search condition.
		    TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Ignore);
		    return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options);
		}
		
		/// <overloads> 
		/// <summary>
		/// Uploads the specified file or directory to the specified remote directory with transfer parameters defined in the specified <c>TransferOptions</c>
		/// instance. 
		/// </summary> 
		/// </overloads> 
		/// <param name="sourceFileSystem">Specifies the source file system instance where the source file resides.</param>
		/// <param name="sourceFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		/// <param name="remoteDirectoryPath">Specifies the target remote directory path.</param>
		/// <param name="options">Determines the transfer options.</param>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options) 
		{
			// This passes zero threads and no waiting.
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively/non-recursively the specified local file or directory to the target remote directory using separate concurrent worker threads for each file transfer.
		/// </summary> 
		/// </overloads> 
		/// <param name="recursive">Indicates the recursion mode. If <c>true</c> upload the files in the current directory and all its subdirectories; otherwise, upload files only in the current
		///     directory.
		/// </param>
		/// <param name="threads">Specifies the maximum number of concurrent worker threads that should handle the transfer.</param>
		/// <param name="waitForThreads">Indicates whether the method will wait until the child threads finish execution in case the actual number of threads need to handle the transfer
		///     exceeds the specified <paramref name="threads"/> value.
		/// </param>		/// <param name="localFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, bool recursive, int threads, bool waitForThreads) 
		{
			// Only the remote path is defaulted to "", and the thread settings pass through
			// unchanged.
			return Upload(localFileOrDirectoryPath, "", recursive, threads, waitForThreads);
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively/non-recursively a local file or a directory to the specified remote directory using separate concurrent worker threads for each file transfer.
		/// </summary> 
		/// </overloads> 
		/// <param name="recursive">Indicates the recursion mode. If <c>true</c> upload the files in the current directory and all its subdirectories; otherwise, upload files only in the current
		///     directory.
		/// </param>
		/// <param name="threads">Specifies the maximum number of concurrent worker threads that should handle the transfer.</param>
		/// <param name="waitForThreads">Indicates whether the method will wait until the child threads finish execution in case the actual number of threads need to handle the transfer
		///     exceeds the specified <paramref name="threads"/> value.
		/// </param>		/// <param name="remoteDirectoryPath">Specifies the target remote directory path.</param>
		/// <param name="localFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, int threads, bool waitForThreads)
		{
		    // These options are fixed the same way as in the other flag-only overloads. Only
		    // recursion and the thread settings come from the caller.
		    TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Ignore);
		    return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options, threads, waitForThreads);
		}
		
		/// <overloads> 
		/// <summary>
		/// Uploads the specified local file or directory to the specified remote directory with a custom <c>TransferOptions</c> instance using
		///    separate concurrent worker threads for each file transfer.
		/// </summary> 
		/// </overloads> 
		/// <param name="threads">Specifies the maximum number of concurrent worker threads that should handle the transfer.</param>
		/// <param name="waitForThreads">Indicates whether the method will wait until the child threads finish execution in case the actual number of threads need to handle the transfer
		///     exceeds the specified <paramref name="threads"/> value.
		/// </param>		/// <param name="localFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		/// <param name="remoteDirectoryPath">Specifies the target remote directory path.</param>
		/// <param name="options">Determines the transfer options.</param>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, int threads, bool waitForThreads) 
		{
			// A new DiskFileSystem is created on every call, so each overload without a FileSystem
			// parameter always reads from the local disk. Because this value can never be null,
			// the null check in validation never fires on this path.
			FileSystem sourceFileSystem = new DiskFileSystem(); 
			// This must stay ahead of the split below so that the source path is checked by
			// DiskFileSystem before it is taken apart.
			ValidateTransferArguments(sourceFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath", remoteDirectoryPath, options, threads);
		
			// The path is split with the separators of the DiskFileSystem created above. An empty
			// or null name part becomes null rather than a one-element array, the same as in the
			// overload that takes a source file system.
			string localDirectoryPath; string localFileOrDirectoryName; FileSystemPath.c_BXB(localFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out localDirectoryPath, out localFileOrDirectoryName);
			// The thread count passed in has already been limited to zero or more by validation.
			return FileSystem.c_Q4B(sourceFileSystem, localDirectoryPath, ((string.IsNullOrEmpty(localFileOrDirectoryName)) ? null : new object[]{localFileOrDirectoryName}), this, remoteDirectoryPath, options, threads, waitForThreads, c_ABA); 
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively/non-recursively a file or a directory to the specified remote directory using separate concurrent worker
		///    threads for each file transfer.
		/// </summary> 
		/// </overloads> 
		/// <param name="recursive">Indicates the recursion mode. If <c>true</c> upload the files in the current directory and all its subdirectories; otherwise, upload files only in the current
		///     directory.
		/// </param>
		/// <param name="threads">Specifies the maximum number of concurrent worker threads that should handle the transfer.</param>
		/// <param name="waitForThreads">Indicates whether the method will wait until the child threads finish execution in case the actual number of threads need to handle the transfer
		///     exceeds the specified <paramref name="threads"/> value.
		/// </param>		/// <param name="sourceFileSystem">Specifies the source file system instance where the source file resides.</param>
		/// <param name="sourceFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive, int threads, bool waitForThreads) 
		{
			// Only the remote path is defaulted to "", and the thread settings pass through
			// unchanged.
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, "", recursive, threads, waitForThreads);
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads recursively/non-recursively a file or a directory to the specified remote directory using separate concurrent worker
		///    threads for each file transfer.
		/// </summary> 
		/// </overloads> 
		/// <param name="recursive">Indicates the recursion mode. If <c>true</c> upload the files in the current directory and all its subdirectories; otherwise, upload files only in the current
		///     directory.
		/// </param>
		/// <param name="threads">Specifies the maximum number of concurrent worker threads that should handle the transfer.</param>
		/// <param name="waitForThreads">Indicates whether the method will wait until the child threads finish execution in case the actual number of threads need to handle the transfer
		///     exceeds the specified <paramref name="threads"/> value.
		/// </param>		/// <param name="sourceFileSystem">Specifies the source file system instance where the source file resides.</param>
		/// <param name="sourceFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		/// <param name="remoteDirectoryPath">Specifies the target remote directory path.</param>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, int threads, bool waitForThreads) 
		{
			// These options are fixed the same way as in the other flag-only overloads. Only
			// recursion and the thread settings come from the caller.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Ignore);
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, threads, waitForThreads);
		} 
		
		/// <overloads> 
		/// <summary>
		/// Uploads the specified file or directory to the specified remote directory with a custom <c>TransferOptions</c> instance using separate concurrent
		///    worker threads for each file transfer.
		/// </summary> 
		/// </overloads> 
		/// <param name="threads">Specifies the maximum number of concurrent worker threads that should handle the transfer.</param>
		/// <param name="waitForThreads">Indicates whether the method will wait until the child threads finish execution in case the actual number of threads need to handle the transfer
		///     exceeds the specified <paramref name="threads"/> value.
		/// </param>		/// <param name="sourceFileSystem">Specifies the source file system instance where the source file resides.</param>
		/// <param name="sourceFileOrDirectoryPath">Specifies the source file path in the specified source file system.</param>
		/// <param name="remoteDirectoryPath">Specifies the target remote directory path.</param>
		/// <param name="options">Determines the transfer options.</param>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, int threads, bool waitForThreads) 
		{
			// Validation has to run before the split on the next line, because the split reads
			// sourceFileSystem.DirectorySeparators. Moving it later would turn a null source file
			// system into a NullReferenceException.
			ValidateTransferArguments(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath", remoteDirectoryPath, options, threads);
		
			// The path is split using the source file system's own separators, not this client's.
			// When the name part is null or empty, null is passed in place of a one-element array,
			// so the callee never receives an array holding an empty name.
			string localDirectoryPath; string localFileOrDirectoryName; FileSystemPath.c_BXB(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out localDirectoryPath, out localFileOrDirectoryName);
			// The threads and waitForThreads values go through unchanged, and threads is already
			// known to be zero or more at this point.
			return FileSystem.c_Q4B(sourceFileSystem, localDirectoryPath, ((string.IsNullOrEmpty(localFileOrDirectoryName)) ? null : new object[]{localFileOrDirectoryName}), this, remoteDirectoryPath, options, threads, waitForThreads, c_ABA); 
		} 
		
		
		/// <summary>
		/// Shared argument check for every upload entry point, synchronous and asynchronous. It
		/// runs before any path splitting or transfer work, so a bad argument throws
		/// ArgumentNullException or ArgumentOutOfRangeException on the caller's own thread rather
		/// than failing later inside the transfer. The order of the checks matters and is described
		/// below.
		/// </summary>
		private void ValidateTransferArguments(FileSystem sourceFileSystem, string sourcePath, string sourcePathParamName, string remoteDirectoryPath, TransferOptions options, int threads) 
		{
			// This check must come first because the next statement calls a method on the source
			// file system. Without it, a null value would surface as a NullReferenceException
			// instead of an ArgumentNullException naming the parameter.
			if (sourceFileSystem == null) {
				throw new ArgumentNullException("sourceFileSystem");
			}
		    // Each path is checked by the file system it belongs to: the source path by the source
		    // file system and the remote path by this instance. The name passed along is the one
		    // the public overload exposes, either "localFileOrDirectoryPath" or
		    // "sourceFileOrDirectoryPath".
		    sourceFileSystem.c_FWB(sourcePath, sourcePathParamName);
			c_FWB(remoteDirectoryPath, "remoteDirectoryPath");
		
			// Options are tested only after both paths. A call with a bad path and null options
			// therefore reports the path problem first.
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			// Only negative counts are rejected, and zero is accepted. Every overload without a
			// thread count passes zero here, including all UploadAsync overloads.
			if (threads < 0) {
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
			}
		} 
		
		#endregion 
		
		/// <overloads>
		/// <summary>
		/// Occurs when the <see cref="Ftp.UploadFilesAsync(FileSystem, String, String, TransferOptions, Object)"/> or <see cref="Ftp.UploadFilesAsync(FileSystem, String, String, TransferOptions, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, Object)"/> method completes.
		/// </summary>
		/// <example> 
		/// The following example uploads the files in a local directory and awaits for the operation to complete:
		/// <code>
		/// Ftp client = new Ftp(); 
		/// client.HostName = "localhost";
		/// client.Credentials.UserName = "user"; 
		/// client.Credentials.Password = "password";
		/// 
		/// // Change Windows default path separator to ftp default path separator. 
		/// String localPath = ("D:\\Images").Replace('\\', '/');
		/// 
		/// // Wait until upload finish.
		/// client.UploadFilesAsync(localPath + "/IMG_01", new Ftp(), "/TestFolder",
		///       new TransferOptions(new BasicSearchCondition("*.jpg"))).WaitUntilComplete(); 
		/// </code>
		/// The following example uploads the files in a directory and listens to the <see cref="Ftp.UploadFilesCompleted"/> event to get notified when the upload completes: 
		/// <code> 
		/// Ftp client = new Ftp();
		/// client.HostName = "localhost";
		/// client.Credentials.UserName = "user";
		/// client.Credentials.Password = "password";
		/// client.ConflictResolution = ConflictResolution.Overwrite;
		/// client.UploadFilesCompleted += new ComponentPro.ExtendedAsyncCompletedEventHandler&lt;FileSystemTransferStatistics&gt;(UploadFilesCompleted);
		///
		/// // Change Windows default path separator to ftp default path separator.
		/// String localPath = ("D:\\Images").Replace('\\', '/'); 
		///
		/// // Start the upload process.
		/// client.UploadFilesAsync(localPath + "/IMG_02", new Ftp(), "/TestFolder",
		///       new TransferOptions(new BasicSearchCondition("*.jpg"))); 
		///  
		/// // The code here will run while the data transfer is performed in the background. 
		/// Console.WriteLine("Start uploading the files..."); 
		/// while (client.IsBusy);
		/// 
		///  
		/// // Executed when the operation completes. 
		/// static void UploadFilesCompleted(Object sender, ExtendedAsyncCompletedEventArgs&lt;FileSystemTransferStatistics&gt; args) {
		///     if(args.Cancelled) {
		///          Console.WriteLine("Transfer cancelled.");
		///     } else {
		///          Console.WriteLine("Successfully upload all files.");
		///     } 
		/// } 
		///   
		/// </code>
		/// </example>
		 
		/// <include file="ComponentPro.Network.CF.XML" path='//Ftp/UploadFilesCompleted/docs/*' />
		 
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadFilesCompleted
		{
			// On an instance accessor, MethodImplOptions.Synchronized locks this Ftp object.
			// Concurrent add and remove calls therefore cannot lose a handler through the read,
			// combine and write of the delegate field. Because the lock is the instance itself,
			// outside code that locks on the client contends with subscription.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { s += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { s -= value; }
		}
		
		/// <overloads>
		/// <summary>Raises the <see cref="Ftp.UploadFilesCompleted"/> event.</summary> 
		/// </overloads>
		/// <param name="sender"><see cref="Object"/></param> 
		/// <param name="e"><see cref="ExtendedAsyncCompletedEventArgs&lt;FileSystemTransferStatistics&gt;"/></param> 
		protected virtual void OnUploadFilesCompleted(Object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			// The field is copied to a local before the null test. Delegates are immutable, so if
			// another thread removes the last handler between the test and the call, the local
			// copy still holds the old list and no NullReferenceException occurs. Handlers run on
			// whichever thread calls this method.
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = s;
			if(handler != null)
				handler(sender, e);
		} 
		
		
		/// <overloads>
		/// <summary>
		/// Occurs when the <see cref="Ftp.UploadAsync(FileSystem, String, String, Boolean, Object)"/> or <see cref="Ftp.UploadAsync(FileSystem, String, String, Boolean, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, Object)"/>
		///  method completes.
		/// </summary>
		/// <example> 
		/// The following example uploads the files in a local directory and awaits for the operation to complete:
		/// <code>
		/// Ftp client = new Ftp(); 
		/// client.HostName = "localhost";
		/// client.Credentials.UserName = "user"; 
		/// client.Credentials.Password = "password";
		/// 
		/// // Change Windows default path separator to Ftp default path separator. 
		/// String localPath = ("D:\\Images").Replace('\\', '/');
		/// 
		/// // Wait until upload finish.
		/// client.UploadAsync(localPath + "/Sub", "/TestFolder",
		///       new TransferOptions(new BasicSearchCondition("*.jpg"))).WaitUntilComplete(); 
		/// </code>
		/// The following example uploads the files in a directory and listens to the <b>UploadCompleted</b> event to get notified when the upload completes: 
		/// <code> 
		/// Ftp client = new Ftp();
		/// client.HostName = "localhost";
		/// client.Credentials.UserName = "user";
		/// client.Credentials.Password = "password";
		/// client.ConflictResolution = ConflictResolution.Overwrite;
		/// client.UploadCompleted += new ComponentPro.ExtendedAsyncCompletedEventHandler&lt;FileSystemTransferStatistics&gt;(UploadCompleted);
		///
		/// // Change Windows default path separator to Ftp default path separator.
		/// String localPath = ("D:\\Images").Replace('\\', '/'); 
		///
		/// // Start the upload process.
		/// client.UploadAsync(localPath + "/Sub","/TestFolder",
		///       new TransferOptions(new BasicSearchCondition("*.jpg"))); 
		///
		/// // The code here will run while the data transfer is performed in the background. 
		/// Console.WriteLine("Start uploading the files..."); 
		/// while (client.IsBusy);
		/// 
		///  
		/// // Executed when the operation completes. 
		/// static void UploadCompleted(Object sender, ExtendedAsyncCompletedEventArgs&lt;FileSystemTransferStatistics&gt; args) {
		///     if(args.Cancelled) {
		///          Console.WriteLine("Transfer cancelled.");
		///     } else {
		///          Console.WriteLine("Successfully upload all files.");
		///     } 
		/// } 
		///   
		/// </code>
		/// </example>
		 
		/// <include file="ComponentPro.Network.CF.XML" path='//Ftp/UploadCompleted/docs/*' />
		 
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadCompleted
		{
			// This accessor uses the same locking as UploadFilesCompleted: it locks this instance
			// for each add and remove.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { t += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { t -= value; }
		}
		
		/// <overloads>
		/// <summary>Raises the <see cref="Ftp.UploadCompleted"/> event.</summary> 
		/// </overloads>
		/// <param name="sender"><see cref="Object"/></param> 
		/// <param name="e"><see cref="ExtendedAsyncCompletedEventArgs&lt;FileSystemTransferStatistics&gt;"/></param> 
		protected virtual void OnUploadCompleted(Object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			// The local copy guards against the field becoming null between the test and the call,
			// as in OnUploadFilesCompleted.
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = t;
			if(handler != null)
				handler(sender, e);
		} 
		
		
		/// <overloads>
		/// <summary>
		/// Occurs when the <see cref="Ftp.DownloadFilesAsync(String, FileSystem, String, TransferOptions, Object)"/> or <see cref="Ftp.DownloadFilesAsync(String, FileSystem, String, TransferOptions, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, Object)"/> method completes.
		/// </summary>
		/// <example> 
		/// The following example downloads the files in a local directory and awaits for the operation to complete:
		/// <code>
		/// Ftp client = new Ftp(); 
		/// client.HostName = "localhost";
		/// client.Credentials.UserName = "user"; 
		/// client.Credentials.Password = "password";
		/// 
		/// // Change Windows default path separator to Ftp default path separator. 
		/// String localPath = ("D:\\Images").Replace('\\', '/');
		/// 
		/// // Wait until download finish.
		/// client.DownloadFilesAsync("/TestFolder", new DiskFileSystem(),localPath + "/IMG_01", 
		///       new TransferOptions(new BasicSearchCondition("*.jpg"))).WaitUntilComplete(); 
		/// </code>
		/// The following example download the files in a directory and listens to the <see cref="Ftp.DownloadFilesCompleted"/> event to get notified when the download completes: 
		/// <code> 
		/// Ftp client = new Ftp();
		/// client.HostName = "localhost";
		/// client.Credentials.UserName = "user";
		/// client.Credentials.Password = "password";
		/// client.ConflictResolution = ConflictResolution.Overwrite;
		/// client.DownloadFilesCompleted += new ComponentPro.ExtendedAsyncCompletedEventHandler&lt;FileSystemTransferStatistics&gt;(DownloadFilesCompleted);
		///
		/// // Change Windows default path separator to Ftp default path separator.
		/// String localPath = ("D:\\Images").Replace('\\', '/'); 
		///
		/// // Start the download process.
		/// client.DownloadFilesAsync("/TestFolder",new DiskFileSystem(),localPath + "/IMG_02",
		///       new TransferOptions(new BasicSearchCondition("*.jpg"))); 
		///  
		/// // The code here will run while the data transfer is performed in the background. 
		/// Console.WriteLine("Start downloading the files..."); 
		/// while (client.IsBusy);
		/// 
		///  
		/// // Executed when the operation completes. 
		/// static void DownloadFilesCompleted(Object sender, ExtendedAsyncCompletedEventArgs&lt;FileSystemTransferStatistics&gt; args) {
		///     if(args.Cancelled) {
		///          Console.WriteLine("Transfer Cancelled.");
		///     } else {
		///          Console.WriteLine("Successfully downloads all files.");
		///     } 
		/// } 
		/// </code>
		/// </example>
		 
		/// <include file="ComponentPro.Network.CF.XML" path='//Ftp/DownloadFilesCompleted/docs/*' />
		 
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadFilesCompleted
		{
			// This accessor uses the same locking as UploadFilesCompleted: it locks this instance
			// for each add and remove.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { u += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { u -= value; }
		}
		
		/// <overloads>
		/// <summary>Raises the <see cref="Ftp.DownloadFilesCompleted"/> event.</summary> 
		/// </overloads>
		/// <param name="sender"><see cref="Object"/></param> 
		/// <param name="e"><see cref="ExtendedAsyncCompletedEventArgs&lt;FileSystemTransferStatistics&gt;"/></param> 
		protected virtual void OnDownloadFilesCompleted(Object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			// The local copy guards against the field becoming null between the test and the call,
			// as in OnUploadFilesCompleted.
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = u;
			if(handler != null)
				handler(sender, e);
		} 
		
		
		/// <overloads>
		/// <summary>
		/// Occurs when the <see cref="Ftp.DownloadAsync(String, FileSystem, String, Object)"/> or <see cref="Ftp.DownloadAsync(String, FileSystem, String, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, Object)"/> method completes.
		/// </summary>
		/// <example> 
		/// The following example downloads the files in a local directory and awaits for the operation to complete:
		/// <code>
		/// Ftp client = new Ftp(); 
		/// client.HostName = "localhost";
		/// client.Credentials.UserName = "user"; 
		/// client.Credentials.Password = "password";
		/// 
		/// // Change Windows default path separator to Ftp default path separator. 
		/// String localPath = ("D:\\Images").Replace('\\', '/');
		/// 
		/// // Wait until download finish.
		/// client.DownloadAsync("/TestFolder/Sun.jpg",new DiskFileSystem(),localPath + "/Sun.jpg").WaitUntilComplete();
		/// </code>
		/// The following example download the files in a directory and listens to the <see cref="Ftp.DownloadCompleted"/> event to get notified when the download completes: 
		/// <code> 
		/// Ftp client = new Ftp();
		/// client.HostName = "localhost";
		/// client.Credentials.UserName = "user";
		/// client.Credentials.Password = "password";
		/// client.ConflictResolution = ConflictResolution.Overwrite;
		/// client.DownloadCompleted += new ComponentPro.ExtendedAsyncCompletedEventHandler&lt;FileSystemTransferStatistics&gt;(DownloadCompleted);
		///
		/// // Change Windows default path separator to Ftp default path separator.
		/// String localPath = ("D:\\Images").Replace('\\', '/'); 
		///
		/// // Start the download process.
		/// client.DownloadAsync("/TestFolder/Sun.jpg",new DiskFileSystem(),localPath + "/Sun.jpg");
		///
		/// // The code here will run while the data transfer is performed in the background. 
		/// Console.WriteLine("Start downloading the files..."); 
		/// while (client.IsBusy);
		/// 
		///  
		/// // Executed when the operation completes. 
		/// static void DownloadCompleted(Object sender, ExtendedAsyncCompletedEventArgs&lt;FileSystemTransferStatistics&gt; args) {
		///     if(args.Cancelled) {
		///          Console.WriteLine("Transfer Cancelled.");
		///     } else {
		///          Console.WriteLine("Successfully downloads all files.");
		///     } 
		/// } 
		/// </code>
		/// </example>
		 
		/// <include file="ComponentPro.Network.CF.XML" path='//Ftp/DownloadCompleted/docs/*' />
		 
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadCompleted
		{
			// This accessor uses the same locking as UploadFilesCompleted: it locks this instance
			// for each add and remove.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { v += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { v -= value; }
		}
		
		/// <overloads>
		/// <summary>Raises the <see cref="Ftp.DownloadCompleted"/> event.</summary> 
		/// </overloads>
		/// <param name="sender"><see cref="Object"/></param> 
		/// <param name="e"><see cref="ExtendedAsyncCompletedEventArgs&lt;FileSystemTransferStatistics&gt;"/></param> 
		protected virtual void OnDownloadCompleted(Object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			// The local copy guards against the field becoming null between the test and the call,
			// as in OnUploadFilesCompleted.
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = v;
			if(handler != null)
				handler(sender, e);
		} 
		
		#region UploadAsync
		
		/// <summary>
		/// Asynchronously uploads the specified file or directory to the specified remote directory with the given <c>TransferOptions</c>.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// The asynchronous path validates synchronously with threads fixed at zero. Bad
			// arguments therefore throw to the caller before anything is handed off, and no
			// callback runs for them.
			ValidateTransferArguments(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath", remoteDirectoryPath, options, 0);
		
			// The split happens on the caller's thread. The background work receives the resulting
			// directory and name, not the original path.
			string sourceDirectoryPath; string sourceFileOrDirectoryName; FileSystemPath.c_BXB(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out sourceDirectoryPath, out sourceFileOrDirectoryName);
			// This is a positional argument array for the background delegate, and the element
			// order is part of its contract with the receiver. Insert or reorder elements only in
			// step with it. Unlike the synchronous path, it carries no thread count, no
			// waitForThreads flag and no c_ABA. The name slot is null when the path has no final
			// name.
			object[] arguments = new object[] { sourceFileSystem, sourceDirectoryPath, ((string.IsNullOrEmpty(sourceFileOrDirectoryName)) ? null : new object[]{sourceFileOrDirectoryName}), this, remoteDirectoryPath, options };
			// The callback and userState go through exactly as the caller gave them. An overload
			// that receives an explicit callback does not route completion through
			// OnUploadCompleted unless the caller passes that method.
			return c_A.c_VBA<FileSystemTransferStatistics>(this, callback, userState, new c_C(FileSystem.c_NBA), 0, arguments);
		}
		
		/// <summary>
		/// Asynchronously uploads the specified file or directory to the specified remote directory with the given <c>TransferOptions</c>.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			// Overloads without a callback parameter pass OnUploadCompleted, which forwards to
			// UploadCompleted subscribers. The method is virtual, so an override in a subclass
			// changes completion handling for every one of these overloads.
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously uploads the specified file or directory to the specified remote directory with the given <c>TransferOptions</c>.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// This passes remote path "" and recursive true, the same defaults as the synchronous
			// Upload(FileSystem, string).
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, "", true, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, object userState)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, true, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, object userState)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a local file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, "", true, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a local file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a local file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath)
		{
			return UploadAsync(localFileOrDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// These are the same defaults as the synchronous overloads: existing remote files are
			// overwritten, symbolic links are ignored, and there is no search condition.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Ignore);
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, options, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, object userState)
		{
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
		{
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// Only the remote path is defaulted to "". The recursion flag, callback and userState
			// come from the caller.
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive, object userState)
		{
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive)
		{
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously uploads the specified local file or directory to the specified remote directory with the given <c>TransferOptions</c>.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// As in the synchronous local overload, the source is always a new DiskFileSystem. It
			// is created before validation so that the source path is checked by DiskFileSystem.
			FileSystem sourceFileSystem = new DiskFileSystem();
			// Threads is fixed at zero because the asynchronous path takes no thread count.
			ValidateTransferArguments(sourceFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath", remoteDirectoryPath, options, 0);
		
			string localDirectoryPath; string localFileOrDirectoryName; FileSystemPath.c_BXB(localFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out localDirectoryPath, out localFileOrDirectoryName);
			// The layout is the same as in the FileSystem-based UploadAsync. Keep both arrays in
			// the same order, since they go to the same c_NBA.
			object[] arguments = new object[] { sourceFileSystem, localDirectoryPath, ((string.IsNullOrEmpty(localFileOrDirectoryName)) ? null : new object[]{localFileOrDirectoryName}), this, remoteDirectoryPath, options };
			return c_A.c_VBA<FileSystemTransferStatistics>(this, callback, userState, new c_C(FileSystem.c_NBA), 0, arguments);
		}
		
		/// <summary>
		/// Asynchronously uploads the specified local file or directory to the specified remote directory with the given <c>TransferOptions</c>.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously uploads the specified local file or directory to the specified remote directory with the given <c>TransferOptions</c>.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a local file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, true, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a local file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively a local file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a local file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// This uses the same fixed defaults as the other flag-only overloads: overwrite on
			// conflict and ignore symbolic links.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Ignore);
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a local file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a local file or a directory to the specified remote directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a local file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, "", recursive, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously uploads recursively/non-recursively a local file or a directory to the remote current directory.
		/// </summary>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		
		#endregion

	}
}
