/*
 * Declares the shared base for file-system components, which exposes public copy, delete and
 * current-directory operations on top of abstract per-system primitives. The public synchronous
 * members validate their arguments and then call the protected Sync primitives with a null
 * AsyncOperation. The CopyToAsync and CopyFromAsync overloads check their arguments at once, pack
 * them into an object array with an integer code, and pass them to AsyncHelper.RunAsync with
 * Execute_s_LocalMemberCall as the worker. When no callback is given, a completion wrapper that
 * raises the matching event is used instead. The Delete overloads fill in defaults and all end in
 * one options-based path that validates and then calls DeleteInternal.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using System.ComponentModel;
using System.IO;
using ComponentPro.Diagnostics;

namespace ComponentPro.IO
{
    #region Class FileSystem

    /// <summary>
    /// Common base class for file system objects.
    /// </summary>
    [ToolboxItem(false)]
    public abstract partial class FileSystem : Component, IAsyncOperationOwner, IFileSystem, ITraceSource
    {
        private const int DefaultProgressInterval = 400;

        /// <summary>
        /// Backing store for InvalidFileNameCharsSubstitution; null (the declared default) means no
        /// substitution character has been chosen.
        /// </summary>
        private char? _invalidFileNameCharsSubstitution;
        private int _instanceId;
        /// <summary>
        /// Static, so one counter is shared by every FileSystem instance of any subclass in the
        /// process, unlike the per-instance _instanceId.
        /// </summary>
        private static int _instanceCounter;
        private int _threadCount;
        private int _progressUpdateInterval;
        private bool _disposed;
        private TimeSpan _operationTimeout;
        private object _syncRoot;
        private XTrace _trace;

        /// <summary>
        /// Each subclass decides how an exception raised by its primitives is turned into the
        /// exception that is returned to callers.
        /// </summary>
        protected internal abstract Exception ProcessException(Exception exception);

        public abstract char[] DirectorySeparators { get; }

        public abstract char[] InvalidPathChars { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract FileSystemFeatures FileSystemFeatures { get; }

        /// <summary>
        /// The Sync primitives below take an AsyncOperation; the public synchronous wrappers in
        /// this class pass null for it, while the async paths run through AsyncHelper.
        /// </summary>
        protected internal abstract string GetCurrentDirectorySync(AsyncOperation asyncOp);

        public abstract FileChecksumType[] GetSupportedChecksumTypes();

        protected internal abstract void SetCurrentDirectorySync(string path, AsyncOperation asyncOp);

        /// <summary>
        /// Each subclass reports whether it can hand out a stream for writing or for reading; the
        /// result type is CanGetStreamResult rather than a plain bool.
        /// </summary>
        protected internal abstract CanGetStreamResult CanGetStreamForWriting { get; }

        protected internal abstract CanGetStreamResult CanGetStreamForReading { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public abstract FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile);

        /// <summary>
        /// Unlike the public CreateFileInfo(path, originalPath, isFile), this primitive takes a
        /// GetItemInfoParts selector and an AsyncOperation; CreateFileInfo(string) calls it with
        /// GetItemInfoParts.All.
        /// </summary>
        protected internal abstract FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp);

        protected internal abstract FileInfoCollection CreateItemCollection();

        protected internal abstract string CreateDirectorySync(string path, ProgressFileItem currentProgressFile, AsyncOperation asyncOp);

        protected internal abstract void DeleteDirectorySync(string path, ProgressFileItem currentProgressFile, AsyncOperation asyncOp);

        /// <summary>
        /// Takes both the listed path and a basePath, plus a SearchCondition and ListDirFlags, and
        /// returns the matching entries as a FileInfoCollection.
        /// </summary>
        protected internal abstract FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp);

        protected internal abstract bool DirectoryExistsSync(string directoryPath, AsyncOperation asyncOp);

        protected internal abstract bool FileExistsSync(string filePath, AsyncOperation asyncOp);

        protected internal abstract void RenameSync(string path, string newPath, ProgressFileItem currentProgressItem, AsyncOperation asyncOp);

        protected internal abstract void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp);

        protected internal abstract DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp);

        protected internal abstract long GetFileLengthSync(string filePath, AsyncOperation asyncOp);

        /// <summary>
        /// Both transfer primitives return a long count and are driven by a ProgressFileItem; the
        /// file-to-stream direction also takes a forComparison flag.
        /// </summary>
        protected internal abstract long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp);

        protected internal abstract long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream destinationStream, AsyncOperation asyncOp);

        /// <summary>
        /// The stream primitives open a FileInfoBase at a caller-given offset, so a transfer can
        /// start in the middle of a file.
        /// </summary>
        protected internal abstract Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp);

        protected internal abstract Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp);

        protected internal abstract FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp);

        protected internal abstract void DeleteFileSync(string path, ProgressFileItem currentProgressFile, AsyncOperation asyncOp);

        protected internal abstract Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long count, AsyncOperation asyncOp);

        /// <summary>
        /// Subclasses return a new FileSystem of their own kind.
        /// </summary>
        protected internal abstract FileSystem Clone();

        /// <summary>
        /// The base version does nothing; subclasses that need to prepare themselves from a source
        /// file system and connection or authentication parameters override it.
        /// </summary>
        protected internal virtual void EnsureFileSystem(FileSystem sourceFileSystem, object[] connectionParameters, object[] authnParameters)
        {
        }

        /// <summary>
        /// Hidden from the designer and from serialization, so the value is set only in code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual char[] InvalidFileNameChars
        {
            // Reads and writes invalidNameChars directly, with no copy and no check, so an
            // assigned array is shared with the caller.
            get { return invalidNameChars; }
            set { invalidNameChars = value; }
        }

        /// <summary>
        /// Null is the declared default; any character assigned here is stored as given without
        /// checking it against InvalidFileNameChars.
        /// </summary>
        [DefaultValue((string)null)]
        [Category("Behavior")]
        [Description("Specifies the substitution character that will replace the invalid characters found in file or directory name while transferring files from another file system.")]
        public virtual char? InvalidFileNameCharsSubstitution
        {
            get { return _invalidFileNameCharsSubstitution; }
            set { _invalidFileNameCharsSubstitution = value; }
        }

        public virtual string GetCurrentDirectory()
        {
            // Null AsyncOperation: the call runs on the caller's thread with no progress or
            // cancellation tracking.
            return GetCurrentDirectorySync(null);
        }

        public virtual void SetCurrentDirectory(string path)
        {
            // The path is checked before the subclass primitive runs, so invalid input throws here
            // without touching the file system.
            ValidatePath(path, "path");
            SetCurrentDirectorySync(path, null);
        }

        protected internal virtual bool IsRootPath(string path)
        {
            // True only for a one-character string that is a directory separator; with '/' in
            // DirectorySeparators, "/" gives true, while null, "" and "//" all give false.
            return path != null && path.Length == 1 && FileSystemPath.IsDirectorySeparator(path[0], DirectorySeparators);
        }

        public FileInfoBase CreateFileInfo(string path, bool isFile)
        {
            // Uses the same string for both path and originalPath.
            return CreateFileInfo(path, path, isFile);
        }

        public FileInfoBase CreateFileInfo(string path)
        {
            // Goes through CreateFileInfoSync with every info part requested, unlike the
            // two-argument overload, which goes through the three-argument CreateFileInfo.
            return CreateFileInfoSync(path, GetItemInfoParts.All, null);
        }

        #region CopyTo

        /// <summary>
        /// Raised by OnCopyToCompleted, which the CopyToAsync overloads without a callback argument
        /// pass as their callback.
        /// </summary>
        [Description("Occurs when an asynchronous CopyToAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> CopyToCompleted;

        protected virtual void OnCopyToCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // Copies the delegate to a local first, so a subscriber removed by another thread
            // between the null check and the call cannot cause a NullReferenceException.
            ExtendedAsyncCompletedEventHandler<long> handler = CopyToCompleted;
            if (handler != null)
                handler(sender, e);
        }

        public static Task<long> CopyToAsync(FileInfoBase sourceFile, FileInfoBase destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // Being static, it has no instance to act as owner, so it passes null as the owner and
            // no default callback; the caller's callback is the only completion notice.
            return CopyToAsyncCore(null, sourceFile, destinationFile, callback, userState);
        }

        /// <summary>
        /// Shared by the static CopyToAsync and by internal callers that can supply their own
        /// IAsyncOperationOwner.
        /// </summary>
        internal static Task<long> CopyToAsyncCore(IAsyncOperationOwner owner, FileInfoBase sourceFile, FileInfoBase destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // Null checks run before the task is created, so bad arguments throw from this call
            // instead of showing up as a failed task.
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");
            if (destinationFile == null)
                throw new ArgumentNullException("destinationFile");

            // Both FileInfoBase objects travel in a two-slot object array under the integer code
            // 23; every overload uses its own code and slot order.
            return AsyncHelper.RunAsync<long>(owner, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 23, new object[] { sourceFile, destinationFile });
        }

        public Task<long> CopyToAsync(FileInfoBase sourceFile, FileSystem destinationFileSystem, string destinationFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");
            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");
            // The destination name is validated by the destination file system, not by this one,
            // because the name belongs to that system.
            destinationFileSystem.ValidatePath(destinationFileName, "destinationFileName");

            // The instance overloads pass this as owner, unlike the static one, which passes null.
            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 24, new object[] { sourceFile, destinationFileSystem, destinationFileName });
        }

        /// <summary>
        /// The callback-free overloads route completion to OnCopyToCompleted, so results reach the
        /// CopyToCompleted event; those without userState pass null for it.
        /// </summary>
        public Task<long> CopyToAsync(FileInfoBase sourceFile, FileSystem destinationFileSystem, string destinationFileName, object userState)
        {
            return CopyToAsync(sourceFile, destinationFileSystem, destinationFileName, OnCopyToCompleted, userState);
        }

        public Task<long> CopyToAsync(FileInfoBase sourceFile, FileSystem destinationFileSystem, string destinationFileName)
        {
            return CopyToAsync(sourceFile, destinationFileSystem, destinationFileName, OnCopyToCompleted, null);
        }

        public Task<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // The source path is checked by this file system and the destination path by the
            // destination system, each against its own rules.
            ValidatePath(sourceFilePath, "sourceFilePath");
            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");
            destinationFileSystem.ValidatePath(destinationFilePath, "destinationFilePath");

            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 25, new object[] { sourceFilePath, destinationFileSystem, destinationFilePath });
        }

        public Task<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, object userState)
        {
            return CopyToAsync(sourceFilePath, destinationFileSystem, destinationFilePath, OnCopyToCompleted, userState);
        }

        public Task<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath)
        {
            return CopyToAsync(sourceFilePath, destinationFileSystem, destinationFilePath, OnCopyToCompleted, null);
        }

        /// <summary>
        /// Copies a range: length bytes from sourceOffset in the source to destinationOffset in the
        /// destination file.
        /// </summary>
        public Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileInfoBase destinationFile, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");
            if (destinationFile == null)
                throw new ArgumentNullException("destinationFile");
            // sourceOffset is checked alone for being negative; destinationOffset and length are
            // checked together by ArgumentChecks, so all three are checked before the task starts.
            if (sourceOffset < 0)
                throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
            ArgumentChecks.CheckOffsetAndLength(destinationOffset, "destinationOffset", length, "length");

            // Five slots in the order source, length, destination, sourceOffset, destinationOffset
            // under code 26, an order that differs from the parameter order of the two-offset
            // signature.
            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 26, new object[] { sourceFile, length, destinationFile, sourceOffset, destinationOffset });
        }

        public Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileInfoBase destinationFile, long sourceOffset, long destinationOffset, object userState)
        {
            return CopyToAsync(sourceFile, length, destinationFile, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
        }

        public Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileInfoBase destinationFile, long sourceOffset, long destinationOffset)
        {
            return CopyToAsync(sourceFile, length, destinationFile, sourceOffset, destinationOffset, OnCopyToCompleted, null);
        }

        /// <summary>
        /// The same range copy, but the destination is named by path on another file system; its
        /// arguments go in six slots under code 27.
        /// </summary>
        public Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");
            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");
            destinationFileSystem.ValidatePath(destinationFilePath, "destinationFilePath");
            if (sourceOffset < 0)
                throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
            ArgumentChecks.CheckOffsetAndLength(destinationOffset, "destinationOffset", length, "length");

            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 27, new object[] { sourceFile, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset });
        }

        public Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, object userState)
        {
            return CopyToAsync(sourceFile, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
        }

        public Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset)
        {
            return CopyToAsync(sourceFile, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, null);
        }

        /// <summary>
        /// Range copy with both ends named by path; the source path is validated by this instance
        /// and the destination path by destinationFileSystem.
        /// </summary>
        public Task<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            ValidatePath(sourceFilePath, "sourceFilePath");
            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");
            destinationFileSystem.ValidatePath(destinationFilePath, "destinationFilePath");
            if (sourceOffset < 0)
                throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
            ArgumentChecks.CheckOffsetAndLength(destinationOffset, "destinationOffset", length, "length");

            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 28, new object[] { sourceFilePath, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset });
        }

        public Task<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, object userState)
        {
            return CopyToAsync(sourceFilePath, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
        }

        public Task<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset)
        {
            return CopyToAsync(sourceFilePath, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, null);
        }

        /// <summary>
        /// Range copy into a caller-owned Stream; destStream must be non-null, and the stream and
        /// offsets go to the worker under code 29.
        /// </summary>
        public Task<long> CopyToAsync(FileInfoBase sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");
            if (destStream == null)
                throw new ArgumentNullException("destStream");
            if (sourceOffset < 0)
                throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
            ArgumentChecks.CheckOffsetAndLength(destinationOffset, "destinationOffset", length, "length");

            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 29, new object[] { sourceFile, length, destStream, sourceOffset, destinationOffset });
        }

        public Task<long> CopyToAsync(FileInfoBase sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset, object userState)
        {
            return CopyToAsync(sourceFile, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
        }

        public Task<long> CopyToAsync(FileInfoBase sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset)
        {
            return CopyToAsync(sourceFile, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, null);
        }

        /// <summary>
        /// Stream variant with the source named by path, which this instance validates before the
        /// range checks.
        /// </summary>
        public Task<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            ValidatePath(sourceFilePath, "sourceFilePath");
            if (destStream == null)
                throw new ArgumentNullException("destStream");
            if (sourceOffset < 0)
                throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
            ArgumentChecks.CheckOffsetAndLength(destinationOffset, "destinationOffset", length, "length");

            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 30, new object[] { sourceFilePath, length, destStream, sourceOffset, destinationOffset });
        }

        public Task<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset, object userState)
        {
            return CopyToAsync(sourceFilePath, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
        }

        public Task<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset)
        {
            return CopyToAsync(sourceFilePath, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, null);
        }

        #endregion

        #region CopyFrom

        /// <summary>
        /// Raised by OnCopyFromCompleted, the default callback of the CopyFromAsync overloads that
        /// take no callback.
        /// </summary>
        [Description("Occurs when an asynchronous CopyFromAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> CopyFromCompleted;

        /// <summary>
        /// Same local-copy pattern as OnCopyToCompleted, for the CopyFromCompleted event.
        /// </summary>
        protected virtual void OnCopyFromCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> handler = CopyFromCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Whole-stream upload into an existing FileInfoBase.
        /// </summary>
        public Task<long> CopyFromAsync(Stream source, FileInfoBase destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (destinationFile == null)
                throw new ArgumentNullException("destinationFile");

            // Every CopyFromAsync overload uses code 22 and the same seven-slot layout: source,
            // sourceOffset, target file system, target FileInfoBase, target path,
            // destinationOffset, length. This overload takes the file system from
            // destinationFile.FileSystem, leaves the path slot null, and fills both offsets with 0
            // and the length with -1.
            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 22,
                new object[] { source, 0L, destinationFile.FileSystem, destinationFile, null, 0L, -1L });
        }

        public Task<long> CopyFromAsync(Stream source, FileInfoBase destinationFile, object userState)
        {
            return CopyFromAsync(source, destinationFile, OnCopyFromCompleted, userState);
        }

        public Task<long> CopyFromAsync(Stream source, FileInfoBase destinationFile)
        {
            return CopyFromAsync(source, destinationFile, OnCopyFromCompleted, null);
        }

        /// <summary>
        /// Range upload: length bytes from sourceOffset in the stream go to destinationOffset in
        /// the file.
        /// </summary>
        public Task<long> CopyFromAsync(Stream source, long sourceOffset, FileInfoBase destinationFile, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (destinationFile == null)
                throw new ArgumentNullException("destinationFile");
            // The checks are the mirror of CopyToAsync: here the destination offset is checked
            // alone and the source offset is checked together with length.
            if (destinationOffset < 0)
                throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");
            // Unlike the whole-stream overload's fixed -1, the length here goes through
            // ArgumentChecks together with sourceOffset before it is used.
            ArgumentChecks.CheckOffsetAndLength(sourceOffset, "sourceOffset", length, "length");

            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 22,
                new object[] { source, sourceOffset, destinationFile.FileSystem, destinationFile, null, destinationOffset, length });
        }

        public Task<long> CopyFromAsync(Stream source, long sourceOffset, FileInfoBase destinationFile, long destinationOffset, long length, object userState)
        {
            return CopyFromAsync(source, sourceOffset, destinationFile, destinationOffset, length, OnCopyFromCompleted, userState);
        }

        public Task<long> CopyFromAsync(Stream source, long sourceOffset, FileInfoBase destinationFile, long destinationOffset, long length)
        {
            return CopyFromAsync(source, sourceOffset, destinationFile, destinationOffset, length, OnCopyFromCompleted, null);
        }

        /// <summary>
        /// Path-based whole-stream upload; the target path belongs to this file system, so this
        /// instance validates it.
        /// </summary>
        public Task<long> CopyFromAsync(Stream source, string destFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            ValidatePath(destFilePath, "destFilePath");

            // Same seven-slot layout as the FileInfoBase overloads, but with this as the file
            // system, null in the FileInfoBase slot and the path in the path slot.
            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 22,
                new object[] { source, 0L, this, null, destFilePath, 0L, -1L });
        }

        public Task<long> CopyFromAsync(Stream source, string destFilePath, object userState)
        {
            return CopyFromAsync(source, destFilePath, OnCopyFromCompleted, userState);
        }

        public Task<long> CopyFromAsync(Stream source, string destFilePath)
        {
            return CopyFromAsync(source, destFilePath, OnCopyFromCompleted, null);
        }

        /// <summary>
        /// Path-based range upload; it puts the caller's offsets and length in the slots where the
        /// whole-stream form puts 0, 0 and -1.
        /// </summary>
        public Task<long> CopyFromAsync(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            ValidatePath(destFilePath, "destFilePath");
            if (destinationOffset < 0)
                throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");
            ArgumentChecks.CheckOffsetAndLength(sourceOffset, "sourceOffset", length, "length");

            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 22,
                new object[] { source, sourceOffset, this, null, destFilePath, destinationOffset, length });
        }

        public Task<long> CopyFromAsync(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length, object userState)
        {
            return CopyFromAsync(source, sourceOffset, destFilePath, destinationOffset, length, OnCopyFromCompleted, userState);
        }

        public Task<long> CopyFromAsync(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length)
        {
            return CopyFromAsync(source, sourceOffset, destFilePath, destinationOffset, length, OnCopyFromCompleted, null);
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletes a single directory tree: the base directory itself is included, no file list or
        /// tree building is used, empty directories are deleted and no search filter applies.
        /// </summary>
        public FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool recursive)
        {
            ValidatePath(directoryPath, "directoryPath");
            // The casts pick the seven-argument Delete overload, since a bare null would be
            // ambiguous between the IEnumerable and SearchCondition parameters.
            return Delete(directoryPath, true, (IEnumerable)null, false, recursive, true, (SearchCondition)null);
        }

        /// <summary>
        /// Deletes an explicit set of items; with a null base path, ValidateDeleteArguments needs
        /// filesToDelete to be non-null.
        /// </summary>
        public virtual FileSystemTransferStatistics Delete(IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            return Delete((string)null, false, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition);
        }

        public virtual FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // TrimDirectoryPath may rewrite baseDirectoryPath through the ref parameter, and its
            // return value decides whether the base directory itself is deleted along with its
            // contents.
            bool includeBaseDirectory = TrimDirectoryPath(ref baseDirectoryPath);
            return Delete(baseDirectoryPath, includeBaseDirectory, (IEnumerable)null, false, recursive, deleteEmptyDirectory, searchCondition);
        }

        /// <summary>
        /// The overloads from here on differ only in which of deleteEmptyDirectory and
        /// searchCondition the caller supplies; missing ones default to true and null.
        /// </summary>
        public virtual FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory)
        {
            bool includeBaseDirectory = TrimDirectoryPath(ref baseDirectoryPath);
            return Delete(baseDirectoryPath, includeBaseDirectory, (IEnumerable)null, false, recursive, deleteEmptyDirectory, (SearchCondition)null);
        }

        public virtual FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive, SearchCondition searchCondition)
        {
            bool includeBaseDirectory = TrimDirectoryPath(ref baseDirectoryPath);
            return Delete(baseDirectoryPath, includeBaseDirectory, (IEnumerable)null, false, recursive, true, searchCondition);
        }

        public virtual FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive)
        {
            bool includeBaseDirectory = TrimDirectoryPath(ref baseDirectoryPath);
            return Delete(baseDirectoryPath, includeBaseDirectory, (IEnumerable)null, false, recursive, true, (SearchCondition)null);
        }

        public virtual FileSystemTransferStatistics Delete(string baseDirectoryPath)
        {
            // Defaults to recursive deletion, which then goes through TrimDirectoryPath and the
            // full overload.
            return Delete(baseDirectoryPath, true);
        }

        public virtual FileSystemTransferStatistics Delete(string baseDirectoryPath, bool includeBaseDirectory, IEnumerable filesToDelete, bool buildTree, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
        {
            // Builds the options from the flags, with symbolic links always set to
            // SymlinksResolveAction.Skip on this path.
            MultiFileOperationOptions options = new MultiFileOperationOptions(buildTree, recursive, searchCondition, SymlinksResolveAction.Skip);
            ValidateDeleteArguments(baseDirectoryPath, filesToDelete, options);
            // Both full overloads call DeleteInternal with the same three trailing arguments, 0,
            // false and null, after validation has passed.
            return DeleteInternal(baseDirectoryPath, includeBaseDirectory, filesToDelete, deleteEmptyDirectory, options, 0, false, null);
        }

        /// <summary>
        /// Lets the caller supply MultiFileOperationOptions directly, for example to choose another
        /// symlink action; a null options value throws in validation.
        /// </summary>
        public virtual FileSystemTransferStatistics Delete(string baseDirectoryPath, bool includeBaseDirectory, IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options)
        {
            ValidateDeleteArguments(baseDirectoryPath, filesToDelete, options);
            return DeleteInternal(baseDirectoryPath, includeBaseDirectory, filesToDelete, deleteEmptyDirectory, options, 0, false, null);
        }

        private void ValidateDeleteArguments(string baseDirectoryPath, IEnumerable filesToDelete, MultiFileOperationOptions options)
        {
            // Needs at least one target: a base directory path, a list of items, or both.
            if (baseDirectoryPath == null)
            {
                if (filesToDelete == null)
                    throw new ArgumentException("No directory path or files specified to delete.");
            }
            else
            {
                // A base path that is given may be empty, but it must still pass
                // ValidatePathCanBeEmpty.
                ValidatePathCanBeEmpty(baseDirectoryPath, "baseDirectoryPath");
            }

            // Checked last, so a call that has neither a path nor a list reports that error first;
            // in the seven-argument Delete the options are freshly built and are never null.
            if (options == null)
                throw new ArgumentNullException("options");
        }

        #endregion
    }

    #endregion
}
