/*
 * Routes the IFileSystem calls for batch deletion, directory size, synchronization, search and
 * file moves to the FileSystem method of the same name on this object, passing each argument
 * through unchanged and in the same order. Each method is an explicit interface implementation, so
 * its body runs only when the caller holds the object as an IFileSystem. The value handed back,
 * whether a Task, statistics, a size or a FileInfoCollection, is the base method's own result. No
 * state is kept or touched here, and no call order is needed beyond what the base methods
 * themselves require. Overloads come in runs that differ only in their trailing arguments: a
 * completion handler plus user state, user state alone, or neither.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    ///<summary>
    ///Implements FTP client protocols.
    ///</summary>
    public partial class Ftp : FileSystem, IRemoteFileSystem, IFileSystem
    {
        /// <summary>
        /// Reached only through an IFileSystem reference, as in
        /// ((IFileSystem)ftp).DeleteDirectoryAsync(...). A call on an Ftp-typed variable binds to
        /// whatever member Ftp exposes by that name, not to this body. Because the body calls
        /// base., dispatch to FileSystem is non-virtual: if Ftp were to override
        /// DeleteDirectoryAsync, IFileSystem callers would still get the FileSystem version. This
        /// is the widest directory overload, carrying the completion handler and the user state.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            // The base Task is returned as is, without await, so anything the base method throws
            // before it returns its Task reaches the caller here directly rather than through the
            // Task.
            return base.DeleteDirectoryAsync(remoteDirName, recursive, recursionMode, recursePartialMatch, condition, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, Object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive, recursionMode, recursePartialMatch, condition, userState);
        }

        /// <summary>
        /// With no handler and no state, the caller learns of completion only through the returned
        /// Task. recursionMode and recursePartialMatch are forwarded without checks, so their
        /// meaning and any rejected values are settled by the base method.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive, recursionMode, recursePartialMatch, condition);
        }

        /// <summary>
        /// From here the directory overloads drop RecursionMode and recursePartialMatch and keep
        /// only the recursive flag. The base overload receives just the listed arguments, so any
        /// value it uses for the dropped ones is its own.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive, completedEventHandler, userState);
        }

        /// <summary>
        /// IFileSystem has three overloads of the shape (remoteDirName, recursive, x), with x as
        /// Object, SearchCondition or string. A caller writing DeleteDirectoryAsync(dir, true,
        /// null) gets an ambiguity error between the SearchCondition and string forms. A null cast
        /// to object selects this overload.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, Object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive, userState);
        }

        /// <summary>
        /// Shortest overload with the recursive flag. For example,
        /// ((IFileSystem)ftp).DeleteDirectoryAsync("/logs", true) lands here and returns exactly
        /// the Task that base.DeleteDirectoryAsync("/logs", true) produces.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive);
        }

        /// <summary>
        /// The SearchCondition object is handed over as received, including null, so how a null
        /// condition is treated is decided in the base method.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive, condition, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, SearchCondition condition, Object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, SearchCondition condition)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive, condition);
        }

        /// <summary>
        /// extension is a plain string passed through untouched. It is not trimmed, lowercased or
        /// checked for a leading dot here, so any such normalization has to happen in the base
        /// method or in the caller.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, string extension, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive, extension, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, string extension, Object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive, extension, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, bool recursive, string extension)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursive, extension);
        }

        /// <summary>
        /// This run has no recursive flag and takes recursion only from recursionMode. It sits
        /// beside the (remoteDirName, recursive, recursionMode, ...) run above, and the two differ
        /// by that leading bool alone.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursionMode, recursePartialMatch, condition, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, Object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursionMode, recursePartialMatch, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition)
        {
            return base.DeleteDirectoryAsync(remoteDirName, recursionMode, recursePartialMatch, condition);
        }

        /// <summary>
        /// The remaining directory overloads take only the directory name plus an optional handler
        /// and state. Every other option is left to whatever the base method uses when it is
        /// absent.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName, Object userState)
        {
            return base.DeleteDirectoryAsync(remoteDirName, userState);
        }

        /// <summary>
        /// Smallest delete-directory entry point. The directory name, including null, is forwarded
        /// without any check.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remoteDirName)
        {
            return base.DeleteDirectoryAsync(remoteDirName);
        }

        /// <summary>
        /// remoteFiles is a non-generic IEnumerable, so the compiler does not check its element
        /// type. Which elements are accepted, and what an empty sequence yields, is decided in the
        /// base method. The same reference is passed on and is not enumerated here.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable remoteFiles, bool recursive, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFiles, recursive, recursionMode, recursePartialMatch, condition, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable remoteFiles, bool recursive, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, Object userState)
        {
            return base.DeleteFilesAsync(remoteFiles, recursive, recursionMode, recursePartialMatch, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable remoteFiles, bool recursive, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition)
        {
            return base.DeleteFilesAsync(remoteFiles, recursive, recursionMode, recursePartialMatch, condition);
        }

        /// <summary>
        /// Collection overloads without the recursive flag. Compared with the run above, only that
        /// bool is absent, and the remaining arguments keep their order.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable remoteFiles, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFiles, recursionMode, recursePartialMatch, condition, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable remoteFiles, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, Object userState)
        {
            return base.DeleteFilesAsync(remoteFiles, recursionMode, recursePartialMatch, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable remoteFiles, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition)
        {
            return base.DeleteFilesAsync(remoteFiles, recursionMode, recursePartialMatch, condition);
        }

        /// <summary>
        /// From here the first argument is a single mask string rather than a collection. A caller
        /// passing a string reaches these string overloads and not the IEnumerable ones above, even
        /// though string is an IEnumerable, because string-to-string is an identity conversion and
        /// wins overload resolution.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursionMode, recursePartialMatch, condition, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, Object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursionMode, recursePartialMatch, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursionMode, recursePartialMatch, condition);
        }

        /// <summary>
        /// This run takes a bool recursive where the run above takes RecursionMode. A literal 0 in
        /// the second position converts implicitly to the enum and so picks the RecursionMode
        /// overload, while true or false picks this one.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, bool recursePartialMatch, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, recursePartialMatch, condition, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, bool recursePartialMatch, SearchCondition condition, Object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, recursePartialMatch, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, bool recursePartialMatch, SearchCondition condition)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, recursePartialMatch, condition);
        }

        /// <summary>
        /// No SearchCondition here: only the mask, the two bool flags, and the optional handler and
        /// state reach the base method.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, bool recursePartialMatch, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, recursePartialMatch, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, bool recursePartialMatch, Object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, recursePartialMatch, userState);
        }

        /// <summary>
        /// Example: ((IFileSystem)ftp).DeleteFilesAsync(mask, true, false) comes here, and the base
        /// receives true as recursive and false as recursePartialMatch. Swapping the two bools at
        /// the call site compiles without complaint, because both are bool.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, bool recursePartialMatch)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, recursePartialMatch);
        }

        /// <summary>
        /// As with directories, a bare null in the third position is ambiguous between this
        /// SearchCondition run and the searchPattern run below. A typed null decides which one is
        /// bound.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, condition, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, SearchCondition condition, Object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, SearchCondition condition)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, condition);
        }

        /// <summary>
        /// remoteFileMask and searchPattern are both strings and are forwarded in this order.
        /// Exchanging them in the base call would still compile, so their order has to be kept by
        /// hand.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, searchPattern, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, string searchPattern, Object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, searchPattern, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, string searchPattern)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, searchPattern);
        }

        /// <summary>
        /// The final mask-only overloads carry just the mask and the recursive flag, with an
        /// optional handler and state.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive, Object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, bool recursive)
        {
            return base.DeleteFilesAsync(remoteFileMask, recursive);
        }

        /// <summary>
        /// exclusionList is a non-generic IEnumerable, and exclusionListFullPath travels next to
        /// it. How the entries are matched is settled in the base method. options is the same
        /// object reference the caller supplied; nothing here copies it or checks it.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, System.Collections.IEnumerable exclusionList, bool exclusionListFullPath, MultiFileOperationOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, exclusionList, exclusionListFullPath, options, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, System.Collections.IEnumerable exclusionList, bool exclusionListFullPath, MultiFileOperationOptions options, Object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, exclusionList, exclusionListFullPath, options, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, System.Collections.IEnumerable exclusionList, bool exclusionListFullPath, MultiFileOperationOptions options)
        {
            return base.DeleteFilesAsync(remoteFileMask, exclusionList, exclusionListFullPath, options);
        }

        /// <summary>
        /// Widest delete-files form: mask, exclusions with the full-path flag, recursion mode,
        /// partial-match flag, condition, handler and state. All eight arguments are forwarded in
        /// their declared order.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, System.Collections.IEnumerable exclusionList, bool exclusionListFullPath, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, exclusionList, exclusionListFullPath, recursionMode, recursePartialMatch, condition, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, System.Collections.IEnumerable exclusionList, bool exclusionListFullPath, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, Object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, exclusionList, exclusionListFullPath, recursionMode, recursePartialMatch, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, System.Collections.IEnumerable exclusionList, bool exclusionListFullPath, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition)
        {
            return base.DeleteFilesAsync(remoteFileMask, exclusionList, exclusionListFullPath, recursionMode, recursePartialMatch, condition);
        }

        /// <summary>
        /// Same as the run above but without exclusionListFullPath, so the base overload without
        /// that flag is bound, and whatever it uses in its place applies.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, System.Collections.IEnumerable exclusionList, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, exclusionList, recursionMode, recursePartialMatch, condition, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, System.Collections.IEnumerable exclusionList, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition, Object userState)
        {
            return base.DeleteFilesAsync(remoteFileMask, exclusionList, recursionMode, recursePartialMatch, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string remoteFileMask, System.Collections.IEnumerable exclusionList, RecursionMode recursionMode, bool recursePartialMatch, SearchCondition condition)
        {
            return base.DeleteFilesAsync(remoteFileMask, exclusionList, recursionMode, recursePartialMatch, condition);
        }
        /// <summary>
        /// Synchronous: the size comes back as a long straight from base.GetDirectorySize, and the
        /// caller waits until the base method returns. No Task is involved.
        /// </summary>
        long IFileSystem.GetDirectorySize(String remoteDir)
        {
            return base.GetDirectorySize(remoteDir);
        }

        /// <summary>
        /// Returns nothing. Success means only that base.Synchronize returned; any exception it
        /// throws reaches the caller unchanged, because nothing here catches it.
        /// </summary>
        void IFileSystem.Synchronize(String localDir, String remoteDir, bool recursive, SyncOptions options)
        {
            base.Synchronize(localDir, remoteDir, recursive, options);

        }
        /// <summary>
        /// This form also takes another FileSystem as its first argument and passes the same
        /// reference on. How it is used alongside localDir and remoteDir is decided in the base
        /// method.
        /// </summary>
        void IFileSystem.Synchronize(FileSystem remoteFileSystem, String localDir, String remoteDir, bool recursive, SyncOptions options)
        {
            base.Synchronize(remoteFileSystem, localDir, remoteDir, recursive, options);

        }
        /// <summary>
        /// Unlike the delete and search async methods, the synchronize methods return a plain Task
        /// and take the standard AsyncCompletedEventHandler from System.ComponentModel. That is why
        /// that namespace is imported, and it means completion carries no typed result.
        /// </summary>
        Task IFileSystem.SynchronizeAsync(String localDir, String remoteDir, bool recursive, SyncOptions options, AsyncCompletedEventHandler completedEventHandler, object userState)
        {
            return base.SynchronizeAsync(localDir, remoteDir, recursive, options, completedEventHandler, userState);

        }
        Task IFileSystem.SynchronizeAsync(String localDir, String remoteDir, bool recursive, SyncOptions options, Object userState)
        {
            return base.SynchronizeAsync(localDir, remoteDir, recursive, options, userState);

        }
        Task IFileSystem.SynchronizeAsync(String localDir, String remoteDir, bool recursive, SyncOptions options)
        {
            return base.SynchronizeAsync(localDir, remoteDir, recursive, options);
        }
        /// <summary>
        /// Async counterpart of the overload with a FileSystem argument. The argument order
        /// (FileSystem first, then localDir and remoteDir) is repeated exactly in the base call.
        /// </summary>
        Task IFileSystem.SynchronizeAsync(FileSystem remoteFileSystem, String localDir, String remoteDir, bool recursive, SyncOptions options, AsyncCompletedEventHandler completedEventHandler, object userState)
        {
            return base.SynchronizeAsync(remoteFileSystem, localDir, remoteDir, recursive, options, completedEventHandler, userState);

        }
        Task IFileSystem.SynchronizeAsync(FileSystem remoteFileSystem, String localDir, String remoteDir, bool recursive, SyncOptions options, Object userState)
        {
            return base.SynchronizeAsync(remoteFileSystem, localDir, remoteDir, recursive, options, userState);

        }
        Task IFileSystem.SynchronizeAsync(FileSystem remoteFileSystem, String localDir, String remoteDir, bool recursive, SyncOptions options)
        {
            return base.SynchronizeAsync(remoteFileSystem, localDir, remoteDir, recursive, options);
        }

        /// <summary>
        /// Returns the FileInfoCollection that base.Search builds. fileFound is passed on as the
        /// same delegate, including null, and whether or when it is invoked is up to the base
        /// method.
        /// </summary>
        FileInfoCollection IFileSystem.Search(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, FileFoundDelegate fileFound)
        {
            return base.Search(dir, recursive, recursePartialMatch, caseSensitive, fileFound);

        }
        /// <summary>
        /// The extension string sits between caseSensitive and fileFound and is forwarded
        /// untouched, in the same position.
        /// </summary>
        FileInfoCollection IFileSystem.Search(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, String extension, FileFoundDelegate fileFound)
        {
            return base.Search(dir, recursive, recursePartialMatch, caseSensitive, extension, fileFound);

        }
        /// <summary>
        /// Three bools precede the condition here: recursive, recursePartialMatch and
        /// caseSensitive. All are positional, so a swap at the call site is not caught by the
        /// compiler.
        /// </summary>
        FileInfoCollection IFileSystem.Search(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, SearchCondition condition, FileFoundDelegate fileFound)
        {
            return base.Search(dir, recursive, recursePartialMatch, caseSensitive, condition, fileFound);

        }

        /// <summary>
        /// Replaces the recursive bool with RecursionMode. As with deletion, a literal 0 as the
        /// second argument binds to this overload rather than the bool one above.
        /// </summary>
        FileInfoCollection IFileSystem.Search(String dir, RecursionMode recursionMode, bool recursePartialMatch, bool caseSensitive, SearchCondition condition, FileFoundDelegate fileFound)
        {
            return base.Search(dir, recursionMode, recursePartialMatch, caseSensitive, condition, fileFound);

        }

        /// <summary>
        /// The async search forms return Task&lt;FileInfoCollection&gt; and take
        /// ExtendedAsyncCompletedEventHandler&lt;FileInfoCollection&gt;. The handler and the Task
        /// are therefore typed with the same collection type that the synchronous Search returns.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, SearchCondition condition, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedEventHandler, object userState)
        {
            return base.SearchAsync(dir, recursive, recursePartialMatch, caseSensitive, condition, fileFound, completedEventHandler, userState);

        }
        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, SearchCondition condition, FileFoundDelegate fileFound, Object userState)
        {
            return base.SearchAsync(dir, recursive, recursePartialMatch, caseSensitive, condition, fileFound, userState);

        }
        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, SearchCondition condition, FileFoundDelegate fileFound)
        {
            return base.SearchAsync(dir, recursive, recursePartialMatch, caseSensitive, condition, fileFound);
        }

        /// <summary>
        /// String-extension variant of the async search, forwarded with the extension in the same
        /// place as in the synchronous Search.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, String extension, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedEventHandler, object userState)
        {
            return base.SearchAsync(dir, recursive, recursePartialMatch, caseSensitive, extension, fileFound, completedEventHandler, userState);

        }
        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, String extension, FileFoundDelegate fileFound, Object userState)
        {
            return base.SearchAsync(dir, recursive, recursePartialMatch, caseSensitive, extension, fileFound, userState);

        }
        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, String extension, FileFoundDelegate fileFound)
        {
            return base.SearchAsync(dir, recursive, recursePartialMatch, caseSensitive, extension, fileFound);
        }

        /// <summary>
        /// Async search with neither condition nor extension. Only the three bools, fileFound, and
        /// the optional handler and state reach the base method.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedEventHandler, object userState)
        {
            return base.SearchAsync(dir, recursive, recursePartialMatch, caseSensitive, fileFound, completedEventHandler, userState);

        }
        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, FileFoundDelegate fileFound, Object userState)
        {
            return base.SearchAsync(dir, recursive, recursePartialMatch, caseSensitive, fileFound, userState);
        }

        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, bool recursive, bool recursePartialMatch, bool caseSensitive, FileFoundDelegate fileFound)
        {
            return base.SearchAsync(dir, recursive, recursePartialMatch, caseSensitive, fileFound);
        }

        /// <summary>
        /// RecursionMode variants of the async search. Like the synchronous form, they differ from
        /// the bool run above only in the type of the second argument.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, RecursionMode recursionMode, bool recursePartialMatch, bool caseSensitive, SearchCondition condition, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedEventHandler, object userState)
        {
            return base.SearchAsync(dir, recursionMode, recursePartialMatch, caseSensitive, condition, fileFound, completedEventHandler, userState);

        }
        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, RecursionMode recursionMode, bool recursePartialMatch, bool caseSensitive, SearchCondition condition, FileFoundDelegate fileFound, Object userState)
        {
            return base.SearchAsync(dir, recursionMode, recursePartialMatch, caseSensitive, condition, fileFound, userState);
        }

        Task<FileInfoCollection> IFileSystem.SearchAsync(String dir, RecursionMode recursionMode, bool recursePartialMatch, bool caseSensitive, SearchCondition condition, FileFoundDelegate fileFound)
        {
            return base.SearchAsync(dir, recursionMode, recursePartialMatch, caseSensitive, condition, fileFound);
        }

        /// <summary>
        /// threadCount and synchronously are forwarded without range checks. Zero, a negative count
        /// or any other value reaches the base method as given, and any rule on it lives there. The
        /// statistics object returned is the one the base method produces.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.MoveFiles(String localDirectory, System.Collections.IEnumerable files, String remoteDirectory, TransferOptions options, int threadCount, bool synchronously)
        {
            return base.MoveFiles(localDirectory, files, remoteDirectory, options, threadCount, synchronously);
        }

        /// <summary>
        /// Takes the local files as a non-generic IEnumerable with no separate localDirectory,
        /// unlike the overload above, which takes both a directory and a files collection.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.MoveFiles(System.Collections.IEnumerable localFiles, String remoteDirectory, TransferOptions options, int threadCount, bool synchronously)
        {
            return base.MoveFiles(localFiles, remoteDirectory, options, threadCount, synchronously);
        }

        /// <summary>
        /// Directory-to-directory move with TransferOptions, a thread count and the synchronously
        /// flag, all forwarded as given.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.MoveFiles(String localDirectory, String remoteDirectory, TransferOptions options, int threadCount, bool synchronously)
        {
            return base.MoveFiles(localDirectory, remoteDirectory, options, threadCount, synchronously);

        }

        /// <summary>
        /// This form has no TransferOptions; only threadCount and synchronously accompany the two
        /// directories.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.MoveFiles(String localDirectory, String remoteDirectory, int threadCount, bool synchronously)
        {
            return base.MoveFiles(localDirectory, remoteDirectory, threadCount, synchronously);

        }
        /// <summary>
        /// From here the MoveFiles overloads take no threadCount or synchronously arguments, so
        /// those come from whatever the base overload uses when they are absent.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.MoveFiles(String localDirectory, System.Collections.IEnumerable files, String remoteDirectory, TransferOptions options)
        {
            return base.MoveFiles(localDirectory, files, remoteDirectory, options);

        }

        FileSystemTransferStatistics IFileSystem.MoveFiles(System.Collections.IEnumerable localFiles, String remoteDirectory, TransferOptions options)
        {
            return base.MoveFiles(localFiles, remoteDirectory, options);

        }

        FileSystemTransferStatistics IFileSystem.MoveFiles(String localDirectory, String remoteDirectory, TransferOptions options)
        {
            return base.MoveFiles(localDirectory, remoteDirectory, options);

        }

        /// <summary>
        /// searchPattern and both directory names are strings. The pattern is the third argument,
        /// and passing it in another position would still compile.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.MoveFiles(String localDirectory, String remoteDirectory, String searchPattern)
        {
            return base.MoveFiles(localDirectory, remoteDirectory, searchPattern);

        }
        /// <summary>
        /// A bare null as the third argument is ambiguous with the searchPattern overload above. A
        /// typed null picks one of the two.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.MoveFiles(String localDirectory, String remoteDirectory, SearchCondition condition)
        {
            return base.MoveFiles(localDirectory, remoteDirectory, condition);
        }
        /// <summary>
        /// skipExisting, fileExistsResolution and symlinksResolution are forwarded as given, with
        /// no check or combination done here.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.MoveFiles(String localDirectory, String remoteDirectory, bool skipExisting, FileExistsResolveAction fileExistsResolution, SymlinksResolveAction symlinksResolution)
        {
            return base.MoveFiles(localDirectory, remoteDirectory, skipExisting, fileExistsResolution, symlinksResolution);
        }
        /// <summary>
        /// Simplest move: two directory names only, with every option left to the base overload.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.MoveFiles(String localDirectory, String remoteDirectory)
        {
            return base.MoveFiles(localDirectory, remoteDirectory);
        }
        /// <summary>
        /// Async moves return Task&lt;FileSystemTransferStatistics&gt;, and the handler is typed
        /// with the same statistics type, matching the value type of the synchronous MoveFiles.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(String localDirectory, System.Collections.IEnumerable files, String remoteDirectory, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.MoveFilesAsync(localDirectory, files, remoteDirectory, options, completedEventHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(String localDirectory, System.Collections.IEnumerable files, String remoteDirectory, TransferOptions options, object userState)
        {
            return base.MoveFilesAsync(localDirectory, files, remoteDirectory, options, userState);
        }

        /// <summary>
        /// Handler-free, state-free form of the async move with a directory and a files collection.
        /// Completion is observed only through the returned Task.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(String localDirectory, System.Collections.IEnumerable files, String remoteDirectory, TransferOptions options)
        {
            return base.MoveFilesAsync(localDirectory, files, remoteDirectory, options);
        }

        /// <summary>
        /// Takes localFiles alone with remoteDirectory, options, handler and state. Unlike the
        /// directory-plus-files async move above, it has no userState-only or handler-free sibling
        /// among these methods.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(System.Collections.IEnumerable localFiles, String remoteDirectory, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedEventHandler, object userState)
        {
            return base.MoveFilesAsync(localFiles, remoteDirectory, options, completedEventHandler, userState);
        }
    }
}
