/*
 * Adds asynchronous copying (stream to file, file to file, file to stream), asynchronous directory
 * sizing and synchronous deletion of directories and file sets to FileSystem. Each asynchronous
 * overload checks its arguments on the calling thread. It then packs them into an object array in
 * a fixed order and passes that array, an integer selector and ExecuteAsyncMethod to
 * AsyncOperationRunner.Run, which returns the Task. Overloads without an explicit callback pass
 * OnCopyFromCompleted, OnGetDirectorySizeCompleted or OnCopyToCompleted, so completion goes
 * through the method that raises the matching event. The delete overloads fill in defaults and end
 * in DeleteWorker, which gives DeleteCore a fresh set of delete states for each call.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

#endregion
namespace ComponentPro.IO
{
    #region Public Classes

    public abstract partial class FileSystem : IDisposable, ICancellable
    {
        /// <summary>
        /// Selector passed to AsyncOperationRunner.Run by every CopyToAsync overload in this class.
        /// Each of those calls pairs it with a two-element array: the ProgressFileItem built
        /// beforehand, then a null. A new overload that uses this selector should keep that exact
        /// shape.
        /// </summary>
        private const int CopyFileAsyncMethod = 24;
        /// <summary>
        /// Selector used by every CopyFromAsync overload. Its array always has seven slots in this
        /// order: source stream, source offset, destination FileSystem, destination
        /// AbstractFileInfo, destination path, destination offset, length. In each caller exactly
        /// one of the file-info and path slots is non-null.
        /// </summary>
        private const int CopyStreamToFileAsyncMethod = 23;
        /// <summary>
        /// Selector used by GetDirectorySizeAsync. It is paired with a three-element array of
        /// directory path, recursion flag and search condition, in that order.
        /// </summary>
        private const int GetDirectorySizeAsyncMethod = 21;

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromCompleted/event/*'/>
        [Description("Occurs when an asynchronous CopyFromAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> CopyFromCompleted
        {
            // Subscribing does not take a lock: a compare-and-swap loop keeps concurrent
            // subscriptions from overwriting one another.
            add
            {
                // Each pass reads the current delegate and builds the combined one.
                // CompareExchange writes the result only if the field still holds the value that
                // was read. If another thread changed it in between, nothing is written and the
                // loop retries with the newer value, so no handler is dropped.
                while (true)
                {
                    ExtendedAsyncCompletedEventHandler<long> original = aj;
                    ExtendedAsyncCompletedEventHandler<long> combined = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(original, value);
                    // CompareExchange returns whatever the field held before the call. A reference
                    // match with original therefore proves this thread's write took effect.
                    if (ReferenceEquals(Interlocked.CompareExchange(ref aj, combined, original), original))
                        break;
                }
            }
            // Unsubscribing mirrors the add loop. Delegate.Remove returns the list unchanged if
            // value was never subscribed, and returns null when the last handler is removed, so
            // the field can return to null.
            remove
            {
                while (true)
                {
                    ExtendedAsyncCompletedEventHandler<long> original = aj;
                    ExtendedAsyncCompletedEventHandler<long> reduced = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(original, value);
                    if (ReferenceEquals(Interlocked.CompareExchange(ref aj, reduced, original), original))
                        break;
                }
            }
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/OnCopyFromCompleted/method[@name="OnCopyFromCompleted"]/doc/*'/>
        protected virtual void OnCopyFromCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // The delegate is copied to a local before the null test. If the last handler is
            // removed on another thread between the test and the call, this copy still works and
            // no NullReferenceException occurs. Handlers added after the copy do not see this
            // completion.
            ExtendedAsyncCompletedEventHandler<long> handler = aj;

            if (handler != null)
                handler(sender, e);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][3]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, AbstractFileInfo destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // Every check runs before Run is reached. Bad arguments therefore throw from this
            // method directly instead of surfacing through the returned Task.
            if (source == null)
                throw new ArgumentNullException("source");

            // Only the reference is checked. Whatever path destinationFile carries is not
            // validated here.
            if (destinationFile == null)
                throw new ArgumentNullException("destinationFile");

            // The destination is described by destinationFile.FileSystem and destinationFile
            // itself, with a null path slot. The source offset and destination offset are fixed at
            // 0 and the length at -1 rather than taken from the caller.
            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyStreamToFileAsyncMethod,
                new object[] { source, 0L, destinationFile.FileSystem, destinationFile, null, 0L, -1L });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][4]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, AbstractFileInfo destinationFile, object userState)
        {
            // OnCopyFromCompleted is passed as the callback, so completion raises
            // CopyFromCompleted. Overloads that take their own callback pass that callback instead
            // of this method.
            return CopyFromAsync(source, destinationFile, OnCopyFromCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][5]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, AbstractFileInfo destinationFile)
        {
            return CopyFromAsync(source, destinationFile, OnCopyFromCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][6]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            if (destinationFile == null)
                throw new ArgumentNullException("destinationFile");

            // The destination offset is tested here on its own. The source offset and length go to
            // Guard.CheckSubStateAttributes as a pair. A negative destinationOffset is therefore
            // reported before any problem with the other two values.
            if (destinationOffset < 0)
                throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");

            Guard.CheckSubStateAttributes(sourceOffset, "sourceOffset", length, "length");

            // Same seven-slot layout as the whole-stream overload, but the caller's source offset,
            // destination offset and length replace the fixed defaults.
            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyStreamToFileAsyncMethod,
                new object[] { source, sourceOffset, destinationFile.FileSystem, destinationFile, null, destinationOffset, length });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][7]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length, object userState)
        {
            return CopyFromAsync(source, sourceOffset, destinationFile, destinationOffset, length, OnCopyFromCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][8]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length)
        {
            return CopyFromAsync(source, sourceOffset, destinationFile, destinationOffset, length, OnCopyFromCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][9]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, string destFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // This instance validates the path because it also becomes the destination file system
            // in the array. The path must meet this file system's rules, not some other one's.
            ThrowIfInvalidPath(destFilePath, "destFilePath");

            // In the path-based form, this instance fills the file-system slot, the file-info slot
            // is null and destFilePath fills the path slot. The file-info form instead takes the
            // file system from destinationFile.
            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyStreamToFileAsyncMethod,
                new object[] { source, 0L, this, null, destFilePath, 0L, -1L });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][10]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, string destFilePath, object userState)
        {
            return CopyFromAsync(source, destFilePath, OnCopyFromCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][11]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, string destFilePath)
        {
            return CopyFromAsync(source, destFilePath, OnCopyFromCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][12]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            ThrowIfInvalidPath(destFilePath, "destFilePath");

            // Checked after the path, so an invalid path is reported before a negative
            // destinationOffset.
            if (destinationOffset < 0)
                throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");

            Guard.CheckSubStateAttributes(sourceOffset, "sourceOffset", length, "length");

            // Path-based counterpart of the ranged file-info overload: the caller's offsets and
            // length go in, with this instance as the destination file system.
            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyStreamToFileAsyncMethod,
                new object[] { source, sourceOffset, this, null, destFilePath, destinationOffset, length });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][13]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length, object userState)
        {
            return CopyFromAsync(source, sourceOffset, destFilePath, destinationOffset, length, OnCopyFromCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyFromAsync/method[@name="CopyFromAsync"][14]/doc/*'/>
        public Task<long> CopyFromAsync(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length)
        {
            return CopyFromAsync(source, sourceOffset, destFilePath, destinationOffset, length, OnCopyFromCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteDirectory/method[@name="DeleteDirectory"][1]/doc/*'/>
        public FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool recursive)
        {
            // true maps to RecursionMode.Recursive and false to NonRecursive. buildTree is false,
            // deleteEmptyDirectory is true and there is no search condition. Example:
            // DeleteDirectory(p, false) becomes DeleteDirectory(p, false, NonRecursive, true,
            // null).
            return DeleteDirectory(directoryPath, false, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteDirectory/method[@name="DeleteDirectory"][2]/doc/*'/>
        public FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool recursive, SearchCondition searchCondition)
        {
            // Same defaults as the two-argument form, but the caller's search condition is passed
            // on unchanged, including null.
            return DeleteDirectory(directoryPath, false, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, searchCondition);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteDirectory/method[@name="DeleteDirectory"][3]/doc/*'/>
        public FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool recursive, string searchPattern)
        {
            // A null pattern becomes a null condition instead of a NameSearchCondition built from
            // null. Any other pattern is wrapped in a NameSearchCondition.
            return DeleteDirectory(directoryPath, false, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, searchPattern == null ? null : new NameSearchCondition(searchPattern));
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteDirectory/method[@name="DeleteDirectory"][4]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteDirectory(string directoryPath, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // This forwards to the virtual five-argument overload. A subclass that overrides that
            // overload therefore also changes the behaviour of this one.
            return DeleteDirectory(directoryPath, false, recursive, deleteEmptyDirectory, searchCondition);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteDirectory/method[@name="DeleteDirectory"][5]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // The path goes through ThrowIfInvalidPath, not the directory-specific check used by
            // VerifyArgsForDelete. The worker is then called with fixed values: symlinks skipped,
            // depth 0, progressRootExists false and c_FAA as the async operation.
            ThrowIfInvalidPath(directoryPath, "directoryPath");
            return DeleteDirectoryWorker(directoryPath,
                buildTree, recursive, deleteEmptyDirectory,
                searchCondition, SymlinksResolveAction.Skip, 0, false, c_FAA);
        }

        /// <summary>
        /// Internal entry point that lets callers pick the symlink action, depth, progress-root
        /// flag and async operation. It does not check directoryPath itself, so callers must
        /// validate the path first.
        /// </summary>
        internal virtual FileSystemTransferStatistics DeleteDirectoryWorker(string directoryPath,
            bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory,
            SearchCondition searchCondition, SymlinksResolveAction symlinksResolveAction, int depth, bool progressRootExists,
            AsyncOperation asyncOp)
        {
            string basePath, relativePath;
            // Splits directoryPath into a base directory and a relative part using this file
            // system's DirectorySeparators. Deletion then starts at the base, with the relative
            // part as its only item.
            FileSystemPath.GenerateBasePath(directoryPath, DirectorySeparators, out basePath, out relativePath);
            // Packs the tree, recursion, filter and symlink choices into the single options object
            // that DeleteWorker expects.
            MultiFileOperationOptions options = new MultiFileOperationOptions(buildTree, recursive, searchCondition, symlinksResolveAction);

            // If the relative part is null or empty, filesToDelete becomes null and DeleteWorker
            // receives only the base path. Otherwise it gets a one-element array holding the
            // relative part.
            return DeleteWorker(basePath, string.IsNullOrEmpty(relativePath) ? null : new string[] { relativePath }, deleteEmptyDirectory, options, depth, progressRootExists, asyncOp);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][1]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(IEnumerable filesToDelete, bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // The base directory is null here. VerifyArgsForDelete will then require a non-null
            // filesToDelete and throw ArgumentException if it is null.
            return DeleteFiles(null, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][2]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(IEnumerable filesToDelete, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // Like the first overload, but buildTree is fixed at false.
            return DeleteFiles(null, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][3]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, IEnumerable filesToDelete, bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // The symlink action is fixed at Skip on this path. The overload that takes a
            // MultiFileOperationOptions is the only DeleteFiles form here that lets the caller
            // choose it.
            var options = new MultiFileOperationOptions(buildTree, recursive, searchCondition, SymlinksResolveAction.Skip);
            // Validation happens before DeleteWorker because DeleteWorker performs no argument
            // checks of its own.
            VerifyArgsForDelete(baseDirectoryPath, filesToDelete, options);
            // This is a top-level call, so depth is 0, progressRootExists is false and c_FAA is
            // passed as the async operation.
            return DeleteWorker(baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options, 0, false, c_FAA);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][4]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, IEnumerable filesToDelete, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            return DeleteFiles(baseDirectoryPath, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][5]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // The list is null, so the base directory alone drives the call. VerifyArgsForDelete
            // accepts this because the base path is non-null.
            return DeleteFiles(baseDirectoryPath, (IEnumerable)null, false, recursive, deleteEmptyDirectory, searchCondition);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][6]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // Boolean form of the previous overload: true maps to Recursive and false to
            // NonRecursive.
            return DeleteFiles(baseDirectoryPath, (IEnumerable)null, false, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, deleteEmptyDirectory, searchCondition);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][7]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, bool recursive, SearchCondition searchCondition)
        {
            // deleteEmptyDirectory defaults to true in this overload and in the ones below that
            // don't take it.
            return DeleteFiles(baseDirectoryPath, (IEnumerable)null, false, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, searchCondition);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][8]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, bool recursive, string searchPattern)
        {
            // As in DeleteDirectory, a null pattern becomes a null search condition rather than a
            // NameSearchCondition.
            return DeleteFiles(baseDirectoryPath, (IEnumerable)null, false, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, searchPattern == null ? null : new NameSearchCondition(searchPattern));
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][9]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory)
        {
            // No search condition is applied here, while the caller still decides
            // deleteEmptyDirectory.
            return DeleteFiles(baseDirectoryPath, (IEnumerable)null, false, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, deleteEmptyDirectory, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][10]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, bool recursive)
        {
            // The simplest form: no filter, deleteEmptyDirectory true, buildTree false.
            return DeleteFiles(baseDirectoryPath, (IEnumerable)null, false, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/DeleteFiles/method[@name="DeleteFiles"][11]/doc/*'/>
        public virtual FileSystemTransferStatistics DeleteFiles(string baseDirectoryPath, IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options)
        {
            // The caller's options are used as given, including buildTree and the symlink action.
            // A null options argument throws ArgumentNullException from VerifyArgsForDelete.
            VerifyArgsForDelete(baseDirectoryPath, filesToDelete, options);
            return DeleteWorker(baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options, 0, false, c_FAA);
        }

        /// <summary>
        /// Rules: at least one of baseDirectoryPath and filesToDelete must be non-null; a non-null
        /// base must pass ThrowIfInvalidDirectoryPath; options must be non-null. Example: (null,
        /// list, opts) passes, (null, null, opts) throws ArgumentException, and (dir, null, null)
        /// throws ArgumentNullException.
        /// </summary>
        private void VerifyArgsForDelete(string baseDirectoryPath, IEnumerable filesToDelete, MultiFileOperationOptions options)
        {
            if (baseDirectoryPath == null)
            {
                // Both inputs null throws ArgumentException. The entries of a non-null list are
                // not inspected here.
                if (filesToDelete == null)
                    throw new ArgumentException("No directory path or files specified to delete.");
            }
            else
                ThrowIfInvalidDirectoryPath(baseDirectoryPath, "baseDirectoryPath");

            // Checked last, so when both the path and the list are null, the ArgumentException
            // about them is thrown before a null options is noticed.
            if (options == null)
                throw new ArgumentNullException("options");
        }

        /// <summary>
        /// Does no validation. Every public caller runs VerifyArgsForDelete or ThrowIfInvalidPath
        /// before reaching this method.
        /// </summary>
        internal virtual FileSystemTransferStatistics DeleteWorker(string baseDirectoryPath, IEnumerable filesToDelete,
            bool deleteEmptyDirectory,
            MultiFileOperationOptions options, int depth, bool progressRootExists, AsyncOperation asyncOp)
        {
            // A new DeleteFileOperationState is created on every call, and a
            // DeleteDirectoryOperationState only when deleteEmptyDirectory is true; otherwise that
            // argument is null. This instance is passed as the file system. DeleteFileProcessor
            // and DeleteProgressHandler are used through their Instance members.
            return DeleteCore(DeleteFileProcessor.Instance, this, baseDirectoryPath, filesToDelete, options, depth, progressRootExists,
                new DeleteFileOperationState(null, true, asyncOp, this, null),
                deleteEmptyDirectory ? new DeleteDirectoryOperationState(null, true, asyncOp, this, null, false) : null, null,
                DeleteProgressHandler.Instance, asyncOp);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/GetDirectorySizeCompleted/event/*'/>
        [Description("Occurs when an asynchronous GetDirectorySizeAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> GetDirectorySizeCompleted
        {
            // Same compare-and-swap subscription loop as CopyFromCompleted, applied to this
            // event's own delegate field.
            add
            {
                while (true)
                {
                    ExtendedAsyncCompletedEventHandler<long> original = ak;
                    ExtendedAsyncCompletedEventHandler<long> combined = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(original, value);
                    if (ReferenceEquals(Interlocked.CompareExchange(ref ak, combined, original), original))
                        break;
                }
            }
            // Same removal loop as CopyFromCompleted. Removing a handler that was never added
            // leaves the list unchanged.
            remove
            {
                while (true)
                {
                    ExtendedAsyncCompletedEventHandler<long> original = ak;
                    ExtendedAsyncCompletedEventHandler<long> reduced = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(original, value);
                    if (ReferenceEquals(Interlocked.CompareExchange(ref ak, reduced, original), original))
                        break;
                }
            }
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/OnGetDirectorySizeCompleted/method[@name="OnGetDirectorySizeCompleted"]/doc/*'/>
        protected virtual void OnGetDirectorySizeCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // The handler is copied to a local for the same reason as in OnCopyFromCompleted: a
            // concurrent removal between the null test and the call cannot cause a null
            // dereference.
            ExtendedAsyncCompletedEventHandler<long> handler = ak;

            if (handler != null)
                handler(sender, e);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/GetDirectorySizeAsync/method[@name="GetDirectorySizeAsync"][1]/doc/*'/>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // The directory check runs on the calling thread. searchConditions is not checked, so
            // null is passed through into the array unchanged.
            ThrowIfInvalidDirectoryPath(directoryPath, "directoryPath");

            // Array order is path, then recursion flag, then search condition, as described for
            // the selector constant.
            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), GetDirectorySizeAsyncMethod,
                new object[] { directoryPath, recursive, searchConditions });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/GetDirectorySizeAsync/method[@name="GetDirectorySizeAsync"][2]/doc/*'/>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions, object userState)
        {
            // Completion goes through OnGetDirectorySizeCompleted, which raises
            // GetDirectorySizeCompleted.
            return GetDirectorySizeAsync(directoryPath, recursive, searchConditions, OnGetDirectorySizeCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/GetDirectorySizeAsync/method[@name="GetDirectorySizeAsync"][3]/doc/*'/>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions)
        {
            return GetDirectorySizeAsync(directoryPath, recursive, searchConditions, OnGetDirectorySizeCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/GetDirectorySizeAsync/method[@name="GetDirectorySizeAsync"][4]/doc/*'/>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, string searchPattern, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // A null pattern maps to a null condition. Any other pattern is wrapped in a
            // NameSearchCondition before the search-condition overload does the validation.
            return GetDirectorySizeAsync(directoryPath, recursive, searchPattern == null ? null : new NameSearchCondition(searchPattern), callback, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/GetDirectorySizeAsync/method[@name="GetDirectorySizeAsync"][5]/doc/*'/>
        public Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, string searchPattern, object userState)
        {
            return GetDirectorySizeAsync(directoryPath, recursive, searchPattern, OnGetDirectorySizeCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][1]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, FileSystem destinationFileSystem, string destinationFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // Only the reference is checked here. The source file's own path is not validated.
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");

            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");

            // The destination name is validated by the destination file system, not by this one,
            // so the target system's path rules apply.
            destinationFileSystem.ThrowIfInvalidPath(destinationFileName, "destinationFileName");

            // The ProgressFileItem is built on the calling thread before the task starts. The
            // source is given by sourceFile and the destination by destinationFileSystem plus
            // destinationFileName. The source offset and destination offset are 0 and the length
            // is -1.
            ProgressFileItem progressItem = FileSystemTransferStatistics.GetProgressFileItem(c_FAA, this, sourceFile, null, null, 0, destinationFileSystem, null, destinationFileName, null, 0, -1);

            // The item goes in the first array slot; the second slot is always null in these
            // overloads.
            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyFileAsyncMethod,
                new object[] { progressItem, null });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][2]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, FileSystem destinationFileSystem, string destinationFileName, object userState)
        {
            // Completion goes through OnCopyToCompleted. Overloads that take an explicit callback
            // pass that callback in its place.
            return CopyToAsync(sourceFile, destinationFileSystem, destinationFileName, OnCopyToCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][3]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, FileSystem destinationFileSystem, string destinationFileName)
        {
            return CopyToAsync(sourceFile, destinationFileSystem, destinationFileName, OnCopyToCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][4]/doc/*'/>
        public Task<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // This instance validates the source path because it is the source file system.
            ThrowIfInvalidPath(sourceFilePath, "sourceFilePath");

            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");

            destinationFileSystem.ThrowIfInvalidPath(destinationFilePath, "destinationFilePath");

            // Path-based source: the file-info slot is null and sourceFilePath fills the source
            // path slot.
            ProgressFileItem progressItem = FileSystemTransferStatistics.GetProgressFileItem(c_FAA, this, null, sourceFilePath, null, 0, destinationFileSystem, null, destinationFilePath, null, 0, -1);

            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyFileAsyncMethod,
                new object[] { progressItem, null });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][5]/doc/*'/>
        public Task<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, object userState)
        {
            return CopyToAsync(sourceFilePath, destinationFileSystem, destinationFilePath, OnCopyToCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][6]/doc/*'/>
        public Task<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath)
        {
            return CopyToAsync(sourceFilePath, destinationFileSystem, destinationFilePath, OnCopyToCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][7]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, long length, AbstractFileInfo destinationFile, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");

            if (destinationFile == null)
                throw new ArgumentNullException("destinationFile");

            // The roles are the reverse of CopyFromAsync: the source offset is tested directly,
            // and the destination offset and length go to Guard.CheckSubStateAttributes together.
            if (sourceOffset < 0)
                throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");

            Guard.CheckSubStateAttributes(destinationOffset, "destinationOffset", length, "length");
            
            // The destination file system is taken from destinationFile.FileSystem. The
            // destination is named by its file info, with a null path slot.
            ProgressFileItem progressItem = FileSystemTransferStatistics.GetProgressFileItem(c_FAA, this, sourceFile, null, null, sourceOffset, destinationFile.FileSystem, destinationFile, null, null, destinationOffset, length);

            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyFileAsyncMethod,
                new object[] { progressItem, null });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][8]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, long length, AbstractFileInfo destinationFile, long sourceOffset, long destinationOffset, object userState)
        {
            return CopyToAsync(sourceFile, length, destinationFile, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][9]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, long length, AbstractFileInfo destinationFile, long sourceOffset, long destinationOffset)
        {
            return CopyToAsync(sourceFile, length, destinationFile, sourceOffset, destinationOffset, OnCopyToCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][10]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");

            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");

            // The destination path is checked by destinationFileSystem before any offset is
            // examined, so a bad path is reported first.
            destinationFileSystem.ThrowIfInvalidPath(destinationFilePath, "destinationFilePath");

            if (sourceOffset < 0)
                throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");

            Guard.CheckSubStateAttributes(destinationOffset, "destinationOffset", length, "length");

            // The destination is given as a file system plus a path, with a null file-info slot.
            // The caller's offsets and length are carried in the item.
            ProgressFileItem progressItem = FileSystemTransferStatistics.GetProgressFileItem(c_FAA, this, sourceFile, null, null, sourceOffset, destinationFileSystem, null, destinationFilePath, null, destinationOffset, length);

            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyFileAsyncMethod,
                new object[] { progressItem, null });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][11]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, object userState)
        {
            return CopyToAsync(sourceFile, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][12]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset)
        {
            return CopyToAsync(sourceFile, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][13]/doc/*'/>
        public Task<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            ThrowIfInvalidPath(sourceFilePath, "sourceFilePath");

            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");

            destinationFileSystem.ThrowIfInvalidPath(destinationFilePath, "destinationFilePath");

            // The same order as the file-info overload: source path, then destination file system,
            // destination path, source offset, and finally destination offset with length.
            if (sourceOffset < 0)
                throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");

            Guard.CheckSubStateAttributes(destinationOffset, "destinationOffset", length, "length");

            // Both ends are given by paths: the source path on this instance and the destination
            // path on destinationFileSystem.
            ProgressFileItem progressItem = FileSystemTransferStatistics.GetProgressFileItem(c_FAA, this, null, sourceFilePath, null, sourceOffset, destinationFileSystem, null, destinationFilePath, null, destinationOffset, length);

            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyFileAsyncMethod,
                new object[] { progressItem, null });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][14]/doc/*'/>
        public Task<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, object userState)
        {
            return CopyToAsync(sourceFilePath, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][15]/doc/*'/>
        public Task<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset)
        {
            return CopyToAsync(sourceFilePath, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][16]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");

            if (destStream == null)
                throw new ArgumentNullException("destStream");

            if (sourceOffset < 0)
                throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");

            Guard.CheckSubStateAttributes(destinationOffset, "destinationOffset", length, "length");
            
            // Stream destination: the destination file-system, file-info and path slots are all
            // null, and destStream fills the stream slot. Only the source side is tied to a
            // FileSystem.
            ProgressFileItem progressItem = FileSystemTransferStatistics.GetProgressFileItem(c_FAA, this, sourceFile, null, null, sourceOffset, null, null, null, destStream, destinationOffset, length);

            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyFileAsyncMethod,
                new object[] { progressItem, null });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][17]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset, object userState)
        {
            return CopyToAsync(sourceFile, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][18]/doc/*'/>
        public Task<long> CopyToAsync(AbstractFileInfo sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset)
        {
            return CopyToAsync(sourceFile, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, null);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][19]/doc/*'/>
        public Task<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            ThrowIfInvalidPath(sourceFilePath, "sourceFilePath");

            if (destStream == null)
                throw new ArgumentNullException("destStream");

            if (sourceOffset < 0)
                throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");

            // destStream is checked only for null before the offsets are checked. Nothing about
            // the stream itself is inspected here.
            Guard.CheckSubStateAttributes(destinationOffset, "destinationOffset", length, "length");
            
            // Path-based source with a stream destination: the source file-info slot is null and
            // sourceFilePath names the source on this instance.
            ProgressFileItem progressItem = FileSystemTransferStatistics.GetProgressFileItem(c_FAA, this, null, sourceFilePath, null, sourceOffset, null, null, null, destStream, destinationOffset, length);

            return AsyncOperationRunner.Run<long>(this, callback, userState, new AsyncMethodDelegate(ExecuteAsyncMethod), CopyFileAsyncMethod,
                new object[] { progressItem, null });
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][20]/doc/*'/>
        public Task<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset, object userState)
        {
            return CopyToAsync(sourceFilePath, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
        }

        /// <include file='IO.xml' path='IO/Class[@name="FileSystem"]/CopyToAsync/method[@name="CopyToAsync"][21]/doc/*'/>
        public Task<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset)
        {
            return CopyToAsync(sourceFilePath, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, null);
        }

        /// <summary>
        /// Abstract, so every concrete FileSystem must implement it. It receives a path, the root
        /// ProgressFileItem and the AsyncOperation in use.
        /// </summary>
        internal abstract void DemandPathDiscovery(string path, ProgressFileItem progressRootItem, AsyncOperation asyncOp);
    }
    #endregion
}
