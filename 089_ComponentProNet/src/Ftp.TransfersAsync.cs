/*
 * Gives the Ftp client a large set of asynchronous transfer overloads for uploading to the server
 * and downloading from it. Short overloads fill in defaults and forward to fuller ones. The
 * defaults are a built-in completion handler in place of a caller callback, a null user state, or
 * TransferOptions built from a search filter, a recursion flag and a conflict action, with Resume
 * as the usual conflict action. The fullest overloads check their arguments, then pass the static
 * routine FileSystem.TransferFilesTask to AsyncTaskRunner with an object array ordered source file
 * system, source directory, file list, destination file system, destination directory, options.
 * Upload puts this client in the destination slot and download puts it in the source slot, so one
 * routine serves both directions. The local-disk download overload builds a fresh DiskFileSystem
 * on every call, and no other state is kept between calls.
 */
using ComponentPro.Globalization;
using ComponentPro.IO;
using System.Collections.Generic;
using Collections = System.Collections;
using System.Threading.Tasks;
using ComponentPro.Diagnostics;
namespace ComponentPro.Net
{
    public partial class Ftp : FileSystem, IRemoteFileSystem
    {
        /// <summary>
        /// Keeps the caller's user state but always routes completion to OnUploadFilesCompleted. It
        /// then forwards to the six-argument overload whose first two arguments are the local
        /// directory and the explicit file list.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState)
        {
            return
            this.UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), userState);
        }

        /// <summary>
        /// Same as the overload above with a null user state, so the completion handler gets no
        /// caller data.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
        {
            return this.UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), null);
        }

        /// <summary>
        /// Builds options from the search condition with Resume for files already on the server. It
        /// passes a null file list, which leaves the local directory and the condition as the only
        /// selection inputs.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            // Resume is fixed here. Callers who want another conflict action must use an overload
            // that takes TransferOptions or a FileExistsResolveAction.
            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Resume);
            return this.UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Uses the built-in OnUploadFilesCompleted handler in place of a caller callback.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition, object userState)
        {
            return this.UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition)
        {
            return this.UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), null);
        }

        /// <summary>
        /// Twin of the search-condition overload for a plain pattern string. TransferOptions has a
        /// separate constructor for a string pattern, and the same Resume default applies.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            // The string argument selects the pattern constructor, not the SearchCondition one.
            TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Resume);
            return this.UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Uses the built-in OnUploadFilesCompleted handler in place of a caller callback.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, string searchPattern, object userState)
        {
            return this.UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, string searchPattern)
        {
            return this.UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), null);
        }

        /// <summary>
        /// Uploads the whole local directory with no filter: the options carry a null search
        /// condition and Resume.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            // The cast is needed because a bare null would match both the SearchCondition
            // constructor and the string-pattern constructor, and the call would not compile.
            TransferOptions options = new TransferOptions((SearchCondition)null,
            FileExistsResolveAction.Resume);
            return this.UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Built-in completion handler, caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, object userState)
        {
            return this.UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), userState);
        }
        /// <summary>
        /// Built-in completion handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath)
        {
            return this.UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), null);
        }

        /// <summary>
        /// Builds options from explicit flags: recursive true maps to RecursionMode.Subdirectories
        /// and false maps to RecursionMode.None. The conflict action and the symbolic-link action
        /// come from the caller instead of the Resume default used by the filter overloads.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            // The two true literals and the null search condition are fixed for this overload.
            // Only recursion, the conflict action and the link action change with the arguments.
            TransferOptions options = new TransferOptions(true,
           recursive ? RecursionMode.Subdirectories : RecursionMode.None, true, (SearchCondition)null, fileExistsResolveAction,
           symlinksResolveAction);
            return this.UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Same as above, but completion goes to OnUploadFilesCompleted.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState)
        {

            return
UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
        {
            return
UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), null);
        }

        /// <summary>
        /// Uploads from an explicit list with no base directory. The null in the first position is
        /// the local directory path, so the list alone names the files.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            return UploadFilesAsync(null, localFilesToTransfer, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Built-in completion handler, caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState)
        {

            return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in completion handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
        {

            return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), null);
        }

        /// <summary>
        /// Core upload entry. The source can be any FileSystem, not only the local disk, and this
        /// client is the destination.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            // Checking runs before any task is created, so an exception it throws comes straight
            // out of this call and not through the returned task. The string literal is the name
            // of this method's directory parameter; the download overloads pass their own
            // parameter names instead.
            ValidateUploadFilesParameters(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToTransfer, remoteDirectoryPath, options, 0);

            // The argument array is untyped, so its order is a contract with TransferFilesTask:
            // source file system, source directory, file list, destination file system,
            // destination directory, options. Here this client is in the fourth slot as the
            // destination. The download overloads put it in the first slot, and that is what turns
            // the same routine into a download.
            return AsyncTaskRunner.RunTaskAsync<FileSystemTransferStatistics>(this, callback, userState, new AsyncTaskMethod(FileSystem.TransferFilesTask), 0,
            new object[] { sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, this, remoteDirectoryPath, options });
        }

        /// <summary>
        /// Passes OnUploadFilesCompleted as the callback and keeps the caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState)
        {
           return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
        {
            return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnUploadFilesCompleted), null);
        }

        /// <summary>
        /// Directory download with no file list. It forwards with a null list to the overload that
        /// builds a DiskFileSystem for the local side.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Built-in OnDownloadFilesCompleted handler, caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options, object userState)
        {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options)
        {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// Downloads an explicit list of remote entries with a null remote directory, so the list
        /// alone names what to fetch. It ends in the same DiskFileSystem overload.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(Collections.IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            return DownloadFilesAsync(null, remoteFilesToTransfer, localDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Built-in OnDownloadFilesCompleted handler, caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(Collections.IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, object userState)
        {

            return DownloadFilesAsync(remoteFilesToTransfer, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(Collections.IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options)
        {

            return DownloadFilesAsync(remoteFilesToTransfer, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// Core download to the local disk. The shorter download overloads that take a local
        /// directory path end here.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, Collections.IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            // A new DiskFileSystem is made on every call. The same instance is checked and then
            // passed to the task as the destination, so the checks and the transfer see one
            // object.
            FileSystem localFileSystem = new DiskFileSystem();
            // The shorter overloads pass null for either the remote directory or the file list,
            // and this check sees those values before the task starts. Any exception it throws
            // reaches the caller synchronously. The literal names the local directory parameter.
            ValidateDownloadFilesParameters(remoteDirectoryPath, remoteFilesToTransfer, localFileSystem, localDirectoryPath, "localDirectoryPath", options, 0);

            // Same array layout as the upload path, but this client is first as the source and the
            // disk is fourth as the destination.
            return AsyncTaskRunner.RunTaskAsync<FileSystemTransferStatistics>(this, callback, userState, new AsyncTaskMethod(FileSystem.TransferFilesTask), 0,
            new object[] { this, remoteDirectoryPath, remoteFilesToTransfer, localFileSystem, localDirectoryPath, options });
        }

        /// <summary>
        /// Passes OnDownloadFilesCompleted as the callback and keeps the caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, Collections.IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, object userState)
        {

            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, Collections.IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options)
        {

            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// Search-condition download: Resume for local files that already exist, a null file list,
        /// and the disk overload for the local side.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Resume);
            return this.DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Built-in OnDownloadFilesCompleted handler, caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, SearchCondition searchCondition, object userState)
        {
            return this.DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, SearchCondition searchCondition)
        {
            return this.DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// Pattern-string twin of the search-condition download, with the same Resume default.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Resume);
            return this.DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Built-in completion handler, caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, string searchPattern, object userState)
        {
            return this.DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in completion handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, string searchPattern)
        {
            return this.DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// Downloads the whole remote directory with no filter. As in the upload twin, the
        /// SearchCondition cast picks the condition constructor over the string-pattern one.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath,
            new TransferOptions((SearchCondition)null, FileExistsResolveAction.Resume), callback, userState);
        }

        /// <summary>
        /// Built-in OnDownloadFilesCompleted handler, caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, object userState)
        {

            return 
           DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath)
        {

            return
            DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// Same flag mapping as the upload counterpart: true gives RecursionMode.Subdirectories and
        /// false gives RecursionMode.None. The caller picks the conflict action and the link
        /// action, and the file list stays null.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true,
           recursive ? RecursionMode.Subdirectories : RecursionMode.None, true, (SearchCondition)null, fileExistsResolveAction,
           symlinksResolveAction);
            return this.DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Same as above, but completion goes to OnDownloadFilesCompleted.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState)
        {

            return
DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
        {

            return
DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// Core download to any destination FileSystem the caller supplies, instead of a
        /// DiskFileSystem built here.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, Collections.IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            // Passes "destinationDirectoryPath" as the parameter name to match this overload's own
            // parameter. The local-disk overload passes "localDirectoryPath".
            ValidateDownloadFilesParameters(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, 0);

            // Array order as elsewhere: this client as the source, the caller's file system as the
            // destination.
            return AsyncTaskRunner.RunTaskAsync<FileSystemTransferStatistics>(this, callback, userState, new AsyncTaskMethod(FileSystem.TransferFilesTask), 0,
            new object[] { this, remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options });
        }

        /// <summary>
        /// Passes OnDownloadFilesCompleted as the callback and keeps the caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, Collections.IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, Collections.IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// Downloads one remote file or directory, named by a single path, to any destination
        /// FileSystem.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {


            // Checks the single path and the destination before splitting, so a bad argument
            // throws synchronously and no task is started.
            ValidateDownloadParameters(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, 0);

            
            string remoteParentDirectoryPath, remoteName;
            // Splits the path at the client's directory separators into a parent directory and a
            // last name, because TransferFilesTask takes a directory plus a list of entries, not
            // one full path. For example, if the split gives parent "/pub" and name "a.txt", the
            // task runs on directory "/pub" with the list ["a.txt"].
            FileSystemPath.Split(remoteFileOrDirectoryPath, DirectorySeparators, out remoteParentDirectoryPath, out remoteName);
            // An empty or null name gives a null list instead of a one-item list holding an empty
            // string. That is the same null the directory overloads pass when no list is given, so
            // the task gets only the parent directory.
            object[] remoteNamesToTransfer = string.IsNullOrEmpty(remoteName) ? null : new object[] { remoteName };
            // Download layout: this client first as the source, the parent directory as the source
            // directory, and the one-name list or null as the file list.
            return AsyncTaskRunner.RunTaskAsync<FileSystemTransferStatistics>(this, callback, userState, new AsyncTaskMethod(FileSystem.TransferFilesTask), 0,
            new object[] { this, remoteParentDirectoryPath, remoteNamesToTransfer, destinationFileSystem, destinationDirectoryPath, options });
        }

        /// <summary>
        /// Uses OnDownloadCompleted, the single-item handler, not the OnDownloadFilesCompleted
        /// handler used by the multi-file overloads.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadCompleted), userState);
        }


        /// <summary>
        /// OnDownloadCompleted and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadCompleted), null);
        }

        /// <summary>
        /// Defaults to a recursive download by passing true and keeps the caller's callback.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {

            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, true, callback, userState);
        }

        /// <summary>
        /// Built-in OnDownloadCompleted handler, caller's user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, object userState)
        {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath)
        {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadCompleted), null);
        }

        /// <summary>
        /// Builds options with recursive mapped to RecursionMode.Subdirectories or
        /// RecursionMode.None, Resume for existing local files, and ResolveReparsePoints for links.
        /// It then forwards to the overload that takes a local directory path and options.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // The conflict action and the link action are fixed here. Only the recursion mode
            // follows the caller's flag.
            TransferOptions options = new TransferOptions(true,
           recursive ? RecursionMode.Subdirectories : RecursionMode.None, true, (SearchCondition)null, FileExistsResolveAction.Resume,
           SymlinksResolveAction.ResolveReparsePoints);
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Same as above, but completion goes to OnDownloadCompleted.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive, object userState)
        {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadCompleted), userState);
        }

        /// <summary>
        /// Built-in handler and a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive)
        {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnDownloadCompleted), null);
        }
    }
}
