/*
 * Adds to Scp the ways to start an upload from a source file system into a remote directory: one
 * blocking Upload call and many UploadAsync and UploadFilesAsync overloads. Most overloads fill in
 * a default and forward to a fuller overload. The defaults are an empty remote path, recursive
 * mode, options that overwrite on conflict, or a completion handler that raises a class event. The
 * asynchronous chains end in three methods that validate arguments and pass the same six values to
 * UploadFiles through XCommon.InvokeAsync, along with the callback and user state. Validation runs
 * on the caller's thread before InvokeAsync is reached, so bad arguments throw from the call
 * itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using ComponentPro.IO;
using System.Collections;

namespace ComponentPro.Net
{
    /// <summary>
    /// Enables you to transfer files to and from a remote server over a Secure Shell (SSH) 2.0 connection using Secure Copy Protocol (SCP).
    /// </summary>
    /// <remarks>
    /// <p>Deployment: ComponentPro.Sftp.iOS.dll, ComponentPro.Network.iOS.dll and ComponentPro.Common.iOS.dll.</p>
    /// </remarks>
    /// <example>
    /// <h4>C#</h4>
    /// <code>
    /// new ComponentPro.Net.Scp().UploadAsync(@"c:\MyFiles\", "mySCP.cs", false);
    /// </code>
    /// </example>
    /// <seealso cref="Ssh">SecureShell (SSH) 2 Client</seealso>
    /// <seealso cref="Sftp">SSH File Transfer Protocol (SFTP) Client</seealso>
	public partial class Scp : FileSystem, ISecureShellClient
	{
        /// <summary>
        /// Synchronously uploads a set of local files to the remote directory. 
        /// </summary>
        /// <remarks>Caution: If you believe this method will be running for a longtime, use a background thread to call it.</remarks>
        public FileSystemTransferStatistics Upload(
			FileSystem sourceFileSystem,
			string sourceFileOrDirectoryPath,
			string remoteDirectoryPath,
			TransferOptions options,
            int threads, bool waitForThreads)
        {
			// Validation must come before SplitPath, which reads
			// sourceFileSystem.DirectorySeparators; a null source would otherwise fail there
			// instead of with an ArgumentNullException naming the parameter. Unlike the
			// asynchronous paths, the caller's threads value is checked here, so threads = -1
			// throws while 0 passes.
			ValidateTransferUploadArgs(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath",
				remoteDirectoryPath, options, threads);
			string directoryPath, fileName;
			// The source path is split with the source file system's separators, not this
			// instance's, since the path belongs to the source side.
			FileSystemPath.SplitPath(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out directoryPath, out fileName);
			// A non-empty file name becomes a one-element array of names inside directoryPath, and
			// an empty one becomes null. The remote target is this instance. threads,
			// waitForThreads and c_KAA reach UploadFiles only on this blocking path.
			return UploadFiles(sourceFileSystem, directoryPath, string.IsNullOrEmpty(fileName) ? null : new object[] { fileName },
				this, remoteDirectoryPath, options, threads, waitForThreads, c_KAA);
		}

		/// <summary>
		/// Holds the checks shared by the path-based entry points. The parameter-name argument is
		/// handed to ValidatePath so a bad path can be reported under the name the caller used,
		/// such as "localFileOrDirectoryPath" for the string overloads or
		/// "sourceFileOrDirectoryPath" for the FileSystem ones.
		/// </summary>
		private void ValidateTransferUploadArgs(FileSystem sourceFileSystem, string
			sourceFileOrDirectoryPath, string sourceFileOrDirectoryPathParameter, 
			string remoteDirectoryPath, TransferOptions options, int threads)
        {
			// Checked first because the next line calls a method on sourceFileSystem.
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");
			// Each path is checked by the file system it belongs to: the source path by the
			// source, and the remote path by this instance.
			sourceFileSystem.ValidatePath(sourceFileOrDirectoryPath, sourceFileOrDirectoryPathParameter);
			ValidatePath(remoteDirectoryPath, "remoteDirectoryPath");
			if (options == null)
				throw new ArgumentNullException("options");
            // Zero is accepted, and every asynchronous caller here relies on that by passing 0.
            if (threads < 0)
                throw new ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
        }

        /// <summary>
        /// Handlers added here are the ones OnUploadFilesCompleted invokes. The UploadFilesAsync
        /// overloads without a callback parameter pass that method as their callback.
        /// </summary>
        [Description("Occurs after a UploadFilesAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadFilesCompleted
		{
			add { x += value; }
			remove { x -= value; }
		}

        /// <summary>
        /// Raises the <see cref="UploadFilesCompleted" /> event. 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
		protected virtual void OnUploadFilesCompleted(object sender, 
			ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			// Copying the delegate into a local before the null test means a handler removed on
			// another thread between the test and the call cannot leave a null delegate to invoke.
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = x;
			if (handler != null)
				handler(sender, e);
		}

        /// <summary>
        /// UploadAsync overloads without a callback parameter pass OnUploadCompleted, which raises
        /// this event, so handlers here fire only for those overloads or when a caller passes that
        /// method itself.
        /// </summary>
        [Description("Occurs after a UploadAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadCompleted
		{
			add { y += value; }
			remove { y -= value; }
		}

        /// <summary>
        /// Raises the <see cref="UploadCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        protected virtual void OnUploadCompleted(object sender,
			ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			// Uses the same snapshot-then-test pattern as OnUploadFilesCompleted, with sender and
			// e passed through unchanged.
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = y;
			if (handler != null)
				handler(sender, e);
		}

        /// <summary>
        /// The accessors target a delegate of their own, so handlers attached here are not invoked
        /// by OnUploadCompleted or OnUploadFilesCompleted.
        /// </summary>
        [Description("Occurs after a DownloadAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadCompleted
		{
			add { z += value; }
			remove { z -= value; }
		}

        /// <summary>
        /// Raises the <see cref="DownloadCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        protected virtual void OnDownloadCompleted(object sender,
			ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
			// Uses the same local-copy pattern, so removing the last handler concurrently cannot
			// turn the call into a null invocation.
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = z;
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// Every UploadAsync overload that takes a FileSystem ends here, either directly or through
		/// the overload that builds options from a recursive flag.
		/// </summary>
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
			// threads is fixed at 0, so it always passes its check and only the paths, source and
			// options can fail. These checks and the split run before InvokeAsync, so an error
			// throws here before any task is returned.
			ValidateTransferUploadArgs(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath",
				remoteDirectoryPath, options, 0);
			string directoryPath, fileName;
			FileSystemPath.SplitPath(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out directoryPath, out fileName);
			// The array holds the same first six values, in the same order, that Upload passes to
			// UploadFiles: source, directory, name array or null, this instance, remote path and
			// options. The callback, userState and the 0 go to InvokeAsync as separate arguments.
			return XCommon.InvokeAsync(this, callback, userState, new InvokeDelegate(UploadFiles), 0,
				new object[] { sourceFileSystem, directoryPath, string.IsNullOrEmpty(fileName) ? null : new object[] { fileName }, this, remoteDirectoryPath, options });
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options,
			object userState)
        {
			// Supplies OnUploadCompleted as the callback. This is how UploadCompleted handlers get
			// notified when the caller gives no handler of their own.
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath,
				options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options)
        {
			// Identical to the overload above except that the user state is null.
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath,
				options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted),
				null);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string sourceFileOrDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>
			callback, object userState)
		{
			// With no remote directory given, the empty string is passed and recursion defaults to
			// true. The bool overload then builds the TransferOptions.
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, "", true,
				callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string sourceFileOrDirectoryPath, object userState)
        {
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string sourceFileOrDirectoryPath)
		{
			// Trace for UploadAsync(fs, path): this overload calls the one above with
			// OnUploadCompleted and a null state. That one forwards with "" and true, options are
			// built with RecursionMode.Recursive, and the chain reaches the core FileSystem
			// overload.
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string sourceFileOrDirectoryPath, string remoteDirectoryPath,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState)
		{
			// Keeps the caller's remote directory but fixes recursion at true.
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, true,
				callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string sourceFileOrDirectoryPath, string remoteDirectoryPath, object userState)
        {
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, new
				ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string sourceFileOrDirectoryPath, string remoteDirectoryPath)
        {
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}
        
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// A plain local path goes to the string-path family with remote "" and recursion true,
			// which ends up creating a DiskFileSystem as the source.
			return UploadAsync(localFileOrDirectoryPath, "", true, callback, userState);
		}

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, object userState)
        {
			return UploadAsync(localFileOrDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath)
		{
			return UploadAsync(localFileOrDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState)
        {
			// recursive = true maps to RecursionMode.Recursive and false to NonRecursive. The
			// remaining values are fixed, with FileExistsResolveAction.Overwrite for existing
			// files and SymlinksResolveAction.Exclude for symlinks. The positional true and null
			// values take their meaning from the TransferOptions constructor.
			TransferOptions opts = new TransferOptions(true,
				recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null,
				FileExistsResolveAction.Overwrite, SymlinksResolveAction.Exclude);
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, opts,
				callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive,
			object userState)
        {
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive, 
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
        {
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive, 
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string localFileOrDirectoryPath, bool recursive,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState)
		{
			// Only the remote directory defaults, to the empty string; the caller's recursive flag
			// is kept.
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "",
				recursive, callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string localFileOrDirectoryPath, bool recursive, object userState)
        {
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
			string localFileOrDirectoryPath, bool recursive)
        {
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			string remoteDirectoryPath, TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, 
			object userState)
		{
			// A new DiskFileSystem is created for each call and used as the source, so the local
			// path is validated and split by that file system.
			FileSystem sourceFS = new DiskFileSystem();
			// Passing "localFileOrDirectoryPath" lets a bad path be reported under this overload's
			// parameter name.
			ValidateTransferUploadArgs(sourceFS, localFileOrDirectoryPath, "localFileOrDirectoryPath",
				remoteDirectoryPath, options, 0);
			string directoryPath, fileName;
			FileSystemPath.SplitPath(localFileOrDirectoryPath, sourceFS.DirectorySeparators, out directoryPath, out fileName);
			// Apart from the source being the DiskFileSystem created above, this array is built
			// the same way as in the FileSystem core overload.
			return XCommon.InvokeAsync(this, callback, userState, new InvokeDelegate(UploadFiles), 0,
				new object[] { sourceFS, directoryPath,
					string.IsNullOrEmpty(fileName) ? null : new object[] { fileName }, this, remoteDirectoryPath, options });
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			string remoteDirectoryPath, TransferOptions options, object userState)
        {
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			string remoteDirectoryPath, TransferOptions options)
        {
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>
			callback, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath,
				true, callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			string remoteDirectoryPath, object userState)
        {
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			string remoteDirectoryPath)
        {
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			string remoteDirectoryPath, bool recursive,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, 
			object userState)
        {
			// Built exactly as in the FileSystem bool overload, so a given recursive flag yields
			// the same options whether the source is a FileSystem or a local path string.
			TransferOptions opts = new TransferOptions(true, 
				recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, 
				null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Exclude);
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, opts,
				callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			string remoteDirectoryPath, bool recursive, object userState)
        {
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			string remoteDirectoryPath, bool recursive)
        {
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState)
		{
			// Trace for UploadAsync(path, false): the two-argument overload adds OnUploadCompleted
			// and null. This one adds remote "", and the options come out as
			// RecursionMode.NonRecursive before reaching the string-path core.
			return UploadAsync(localFileOrDirectoryPath, "", recursive, callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			bool recursive, object userState)
        {
			return UploadAsync(localFileOrDirectoryPath, recursive, 
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
			bool recursive)
        {
			return UploadAsync(localFileOrDirectoryPath, recursive, 
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState)
		{
			// Passing null for the file list is the same value Upload uses when the split path
			// yields no file name.
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options,
				callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, TransferOptions options, object userState)
		{
			// Overloads in this family without a callback pass OnUploadFilesCompleted, so they
			// raise UploadFilesCompleted rather than UploadCompleted.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, TransferOptions options)
        {
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
			// The source is a new DiskFileSystem, as in the string-path UploadAsync core.
			// Validation goes through ValidateTransferUploadFilesArgs, which also receives the
			// file list.
			FileSystem sourceFS = new DiskFileSystem();
			ValidateTransferUploadFilesArgs(sourceFS, localDirectoryPath, "localDirectoryPath",
				localFilesToTransfer, remoteDirectoryPath, options, 0);
			// localFilesToTransfer fills the array slot where the path-based overloads put their
			// one-element name array or null. It is passed as given, without copying.
			return XCommon.InvokeAsync(this, callback, userState, new InvokeDelegate(UploadFiles), 0,
				new object[] { sourceFS, localDirectoryPath, localFilesToTransfer, this, remoteDirectoryPath, options });
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState)
        {
			return UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
        {
			return UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, SearchCondition searchCondition,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
			// The search condition becomes part of the options, with Overwrite as the conflict
			// action. The file list passed on is null.
			TransferOptions opts = new TransferOptions(searchCondition,
				FileExistsResolveAction.Overwrite);
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, opts,
				callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, SearchCondition searchCondition, object userState)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, SearchCondition searchCondition)
        {
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, string searchPattern,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
			// This is the same as the search-condition overload, but it uses the TransferOptions
			// constructor that takes a pattern string.
			TransferOptions opts = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, opts,
				callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, string searchPattern, object userState)
        {
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}

		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
			string remoteDirectoryPath, string searchPattern)
        {
			// Trace: this overload calls the one above with OnUploadFilesCompleted and a null
			// state. That one builds pattern options and forwards with a null list to the
			// UploadFilesAsync core.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern,
				new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}
	}
}
