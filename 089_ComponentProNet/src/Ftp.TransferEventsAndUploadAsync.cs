/*
 * Starts uploads into this FTP instance, either from the local disk or from any file system the
 * caller passes in, and can block until done or return a task. Every full overload checks its
 * arguments and then calls one of two transfer routines with this instance as the destination.
 * Most full overloads first split the source path into a directory and an optional file-name
 * constraint. Shorter overloads fill in an empty remote directory, recursion, default options or a
 * completion callback, then chain into a fuller overload. Four completion events keep their
 * handlers in delegate fields that are updated without locks, and protected On... methods raise
 * them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    public partial class Ftp : ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem, ComponentPro.IO.IFileSystem, System.IDisposable
    {
        /// <summary>
        /// Uploads from the local disk by building a DiskFileSystem as the source. It then does
        /// what the caller-supplied overload does: check, split and transfer. waitForThreads is
        /// passed through to TransferFiles unchanged.
        /// </summary>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
        {
            FileSystem localFileSystem = new DiskFileSystem();
            // Checks run before SplitPath, so a null options value or a negative thread count
            // throws before any path work or transfer starts.
            CheckUploadArgs(localFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath", remoteDirectoryPath, options, threads);
            string localDirectoryPath, localFilesConstraint;
            // SplitPath writes both out values. The second one is the part of the path that names
            // files rather than the directory.
            FileSystemPath.SplitPath(localFileOrDirectoryPath, localFileSystem.DirectorySeparators, out localDirectoryPath, out localFilesConstraint);

            // A non-empty constraint is wrapped in a one-element object array. An empty or null
            // one is passed as null instead. This instance is the destination file system.
            return FileSystem.TransferFiles(localFileSystem, localDirectoryPath, string.IsNullOrEmpty(localFilesConstraint) ? null : new object[] { localFilesConstraint },
                this, remoteDirectoryPath, options, threads, waitForThreads, c_FAA);
        }

        /// <summary>
        /// Passes an empty string as the remote directory. That string still goes through
        /// ValidatePath in CheckUploadArgs.
        /// </summary>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive, int threads, bool waitForThreads)
        {
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, "", recursive, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, int threads, bool waitForThreads)
        {
            // Builds the default options. The bool becomes RecursionMode.RecursiveToSubdirectories
            // or NoRecursion, existing files use FileExistsResolveAction.VerifyAndResolve, and
            // symlinks use ResolveAndTransferLinkedData. The same construction appears in the
            // async overloads that take a recursive flag.
            TransferOptions transferOptions = new TransferOptions(true, recursive ? RecursionMode.RecursiveToSubdirectories : RecursionMode.NoRecursion,
                true, null, FileExistsResolveAction.VerifyAndResolve, SymlinksResolveAction.ResolveAndTransferLinkedData);
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, transferOptions, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
        {
            // The null check on sourceFileSystem in CheckUploadArgs must come first, because the
            // next line reads sourceFileSystem.DirectorySeparators.
            CheckUploadArgs(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath", remoteDirectoryPath, options, threads);
            string sourceDirectoryPath, sourceFilesConstraint;
            // The split uses the source file system's own separators, not this FTP instance's,
            // because the path belongs to the source.
            FileSystemPath.SplitPath(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out sourceDirectoryPath, out sourceFilesConstraint);

            return FileSystem.TransferFiles(sourceFileSystem, sourceDirectoryPath, string.IsNullOrEmpty(sourceFilesConstraint) ? null : new object[] { sourceFilesConstraint },
                this, remoteDirectoryPath, options, threads, waitForThreads, c_FAA);
        }

        /// <summary>
        /// The order of the checks matters. A null source throws ArgumentNullException before
        /// ValidatePath is called on it. The source path is checked by the source file system under
        /// the public parameter name passed in, so the exception names the argument the caller
        /// actually used. The remote path is checked by this instance. Zero threads passes; only
        /// negative counts throw ArgumentOutOfRangeException.
        /// </summary>
        private void CheckUploadArgs(FileSystem sourceFileSystem, string sourcePath, string sourcePathParamName, string remoteDirectoryPath, TransferOptions options, int threads)
        {
            if (sourceFileSystem == null)
            {
                throw new ArgumentNullException("sourceFileSystem");
            }
            sourceFileSystem.ValidatePath(sourcePath, sourcePathParamName);
            ValidatePath(remoteDirectoryPath, "remoteDirectoryPath");
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            if (threads < 0)
            {
                throw new ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
            }
        }

        [DescriptionAttribute("Occurs after a UploadFilesAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadFilesCompleted
        {
            // Adds the handler without a lock. It reads the field, builds a combined delegate and
            // publishes it with CompareExchange only if the field still holds the value that was
            // read. If another thread changed the field in between, the loop retries with the
            // value that CompareExchange returned, so concurrent subscriptions are not lost.
            add
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = ar;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler2;
                do
                {
                    handler2 = handler;
                    // Delegate.Combine treats a null current list as empty, so the first
                    // subscriber becomes the whole list.
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref ar, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
            // Removes the handler with the same compare-and-retry loop. Delegate.Remove returns
            // the list unchanged when the handler is not in it. The exchange then succeeds at once
            // and the loop ends after one pass.
            remove
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = ar;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler2;
                do
                {
                    handler2 = handler;
                    // Removing the last handler makes Delegate.Remove return null, which leaves
                    // the field null again.
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref ar, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
        }

        // Raises the \'UploadFilesCompleted\' event.
        protected virtual void OnUploadFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // Copies the field to a local first. A removal on another thread that sets the field
            // to null between the check and the call cannot then cause a NullReferenceException.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = ar;

            if (((object)handler != (object)null))
            {
                // Handlers run on the thread that calls this method. An exception from a handler
                // stops the remaining handlers in the list and goes back to the caller.
                handler(sender, e);
            }
        }

        /// <summary>
        /// Uses the same lock-free add and remove as UploadFilesCompleted, but on its own field.
        /// Upload and UploadFiles subscribers are therefore kept apart.
        /// </summary>
        [DescriptionAttribute("Occurs after a UploadAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadCompleted
        {
            add
            {
                // The snapshot is taken once before the loop. After that, each retry uses what
                // CompareExchange returned, so the field is not read again.
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = at;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler2;
                do
                {
                    handler2 = handler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref at, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = at;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler2;
                do
                {
                    handler2 = handler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref at, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
        }

        // Raises the \'UploadCompleted\' event.
        protected virtual void OnUploadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The async upload overloads that have no callback parameter pass this method as the
            // callback. Calling it raises UploadCompleted with the local-copy pattern shown above.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = at;

            if (((object)handler != (object)null))
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Uses the same compare-exchange accessors, on a separate field for download-files
        /// completions. Nothing in this file raises it except OnDownloadFilesCompleted.
        /// </summary>
        [DescriptionAttribute("Occurs after a DownloadFilesAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadFilesCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = au;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler2;
                do
                {
                    handler2 = handler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref au, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = au;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler2;
                do
                {
                    handler2 = handler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref au, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
        }

        // Raises the \'DownloadFilesCompleted\' event.
        protected virtual void OnDownloadFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // Takes the same snapshot-then-invoke step as OnUploadFilesCompleted, so a concurrent
            // unsubscribe cannot null the delegate mid-call.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = au;

            if (((object)handler != (object)null))
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Uses the same accessor pattern for DownloadCompleted, on its own field.
        /// </summary>
        [DescriptionAttribute("Occurs after a DownloadAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = av;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler2;
                do
                {
                    handler2 = handler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref av, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = av;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler2;
                do
                {
                    handler2 = handler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref av, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
        }

        // Raises the \'DownloadCompleted\' event.
        protected virtual void OnDownloadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // Reads the field once into a local before the null test, for the same reason as in
            // the other raisers.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = av;

            if (((object)handler != (object)null))
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// The async entry for a source file system supplied by the caller; every async overload
        /// that takes a FileSystem ends here. Validation and splitting run at once on the caller's
        /// thread, so bad arguments throw from this call instead of through the returned task. Zero
        /// is passed as the thread count, so that check always passes here.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            CheckUploadArgs(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath", remoteDirectoryPath, options, 0);
            string localDirectoryPath, localFilesConstraint;
            FileSystemPath.SplitPath(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out localDirectoryPath, out localFilesConstraint);

            // Hands TaskEx.RunTask the callback, the user state,
            // FileSystem.TransferFilesAsyncOperation and an argument list. The list is the source
            // file system, the directory, the constraint array or null, this instance as
            // destination, the remote directory and the options.
            return TaskEx.RunTask<FileSystemTransferStatistics>(this, callback, userState, FileSystem.TransferFilesAsyncOperation, 0,
                sourceFileSystem, localDirectoryPath, string.IsNullOrEmpty(localFilesConstraint) ? null : new object[] { localFilesConstraint }, this, remoteDirectoryPath, options);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, object userState)
        {
            // Passes OnUploadCompleted as the callback when none is given, so UploadCompleted is
            // raised whenever RunTask invokes it.
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, OnUploadCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options)
        {
            // Same as the overload above, with a null user state.
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, OnUploadCompleted, null);
        }

        /// <summary>
        /// Chains into the recursive-flag overload with an empty remote directory and recursion on.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, "", true, callback, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, object userState)
        {
            // No callback was given, so OnUploadCompleted is used, then the chain continues to the
            // overload above.
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, OnUploadCompleted, userState);
        }

        /// <summary>
        /// Trace: this calls the callback overload, which calls the recursive overload with "" and
        /// true. That overload builds default recursive options and reaches the core async method
        /// with a null user state.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, OnUploadCompleted, null);
        }

        /// <summary>
        /// Keeps the given remote directory and turns recursion on before chaining to the overload
        /// that builds the options.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, true, callback, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, object userState)
        {
            // Uses OnUploadCompleted as the callback, then defaults recursion as above.
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath)
        {
            // Same chain with a null user state.
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, null);
        }

        /// <summary>
        /// Uses the local disk as the source, with an empty remote directory and recursion on, then
        /// goes through the local recursive-flag overload.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, "", true, callback, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, object userState)
        {
            // Supplies OnUploadCompleted and chains to the overload above.
            return UploadAsync(localFileOrDirectoryPath, OnUploadCompleted, userState);
        }

        /// <summary>
        /// Trace: path only. It goes to (path, OnUploadCompleted, null), then to (path, "", true,
        /// callback, state). That overload builds recursive default options and reaches the local
        /// async core.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath)
        {
            return UploadAsync(localFileOrDirectoryPath, OnUploadCompleted, null);
        }

        /// <summary>
        /// Builds the same default TransferOptions as the synchronous recursive overload and
        /// forwards them to the core async method for a caller-supplied source. The parameter is
        /// named localFileOrDirectoryPath, but it is split with sourceFileSystem's separators.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions transferOptions = new TransferOptions(true, recursive ? RecursionMode.RecursiveToSubdirectories : RecursionMode.NoRecursion,
                true, null, FileExistsResolveAction.VerifyAndResolve, SymlinksResolveAction.ResolveAndTransferLinkedData);
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, transferOptions, callback, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, object userState)
        {
            // Supplies OnUploadCompleted as the callback.
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive, OnUploadCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
        {
            // Same chain with a null user state.
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive, OnUploadCompleted, null);
        }

        /// <summary>
        /// Keeps the recursion choice and fills in an empty remote directory.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, callback, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive, object userState)
        {
            // Skips a step and calls the full recursive-flag overload directly, with "",
            // OnUploadCompleted and the given state.
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, OnUploadCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive)
        {
            // Like the overload above, with a null user state.
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, OnUploadCompleted, null);
        }

        /// <summary>
        /// The async entry for local-disk uploads; every string-path UploadAsync overload ends
        /// here. It creates a new DiskFileSystem for each call, then checks the arguments with a
        /// zero thread count and splits the path before the task starts.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            FileSystem localFileSystem = new DiskFileSystem();
            CheckUploadArgs(localFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath", remoteDirectoryPath, options, 0);
            string localDirectoryPath, localFilesConstraint;
            FileSystemPath.SplitPath(localFileOrDirectoryPath, localFileSystem.DirectorySeparators, out localDirectoryPath, out localFilesConstraint);

            // Sends the same argument list as the caller-supplied-source core, with the new
            // DiskFileSystem as the source.
            return TaskEx.RunTask<FileSystemTransferStatistics>(this, callback, userState, FileSystem.TransferFilesAsyncOperation, 0,
                localFileSystem, localDirectoryPath, string.IsNullOrEmpty(localFilesConstraint) ? null : new object[] { localFilesConstraint }, this, remoteDirectoryPath, options);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, object userState)
        {
            // Uses OnUploadCompleted when the caller gives options and state but no callback.
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options, OnUploadCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options)
        {
            // Same as the overload above, with a null user state.
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options, OnUploadCompleted, null);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Turns recursion on by default when only the remote directory is given.
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, true, callback, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, object userState)
        {
            // Supplies OnUploadCompleted, then recursion defaults to on as above.
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath)
        {
            // Same chain with a null user state.
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, null);
        }

        /// <summary>
        /// Builds default options from the recursive flag and sends them to the local async core.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions transferOptions = new TransferOptions(true, recursive ? RecursionMode.RecursiveToSubdirectories : RecursionMode.NoRecursion,
                true, null, FileExistsResolveAction.VerifyAndResolve, SymlinksResolveAction.ResolveAndTransferLinkedData);
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, transferOptions, callback, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, object userState)
        {
            // Supplies OnUploadCompleted as the callback.
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive, OnUploadCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
        {
            // Same chain with a null user state.
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive, OnUploadCompleted, null);
        }

        /// <summary>
        /// Uses an empty remote directory and keeps the caller's recursion choice.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, "", recursive, callback, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive, object userState)
        {
            // Supplies OnUploadCompleted as the callback.
            return UploadAsync(localFileOrDirectoryPath, recursive, OnUploadCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive)
        {
            // Same chain with a null user state.
            return UploadAsync(localFileOrDirectoryPath, recursive, OnUploadCompleted, null);
        }

        /// <summary>
        /// Passes null as the file list. The chosen files then come from the options and the
        /// directory alone, since no constraint array is built here.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options, object userState)
        {
            // Uses OnUploadFilesCompleted rather than OnUploadCompleted, so only
            // UploadFilesCompleted subscribers hear about these transfers.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options, OnUploadFilesCompleted, userState);
        }

        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options)
        {
            // Same chain with a null user state.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options, OnUploadFilesCompleted, null);
        }

        /// <summary>
        /// Unlike UploadAsync, this does not call SplitPath. localDirectoryPath is used as the
        /// directory and localFilesToTransfer is passed through as given, so a file name at the end
        /// of the path is not turned into a constraint.
        /// </summary>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            FileSystem localFileSystem = new DiskFileSystem();
            // Calls a CheckUploadArgs overload that also takes the file list. It still checks with
            // a zero thread count before the task is created.
            CheckUploadArgs(localFileSystem, localDirectoryPath, "localDirectoryPath", localFilesToTransfer, remoteDirectoryPath, options, 0);

            // Passes the caller's enumerable, or null, where the other async paths pass a
            // constraint array.
            return TaskEx.RunTask<FileSystemTransferStatistics>(this, callback, userState, FileSystem.TransferFilesAsyncOperation, 0,
                localFileSystem, localDirectoryPath, localFilesToTransfer, this, remoteDirectoryPath, options);
        }
    }
}
