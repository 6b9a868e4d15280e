/*
 * Routes the IFileSystem members declared here for Sftp to the FileSystem base class member of the
 * same name. Each one passes its arguments unchanged and in the same order, and returns the base
 * result as is. These are explicit interface implementations, so callers reach them only through
 * an IFileSystem reference. Because the class names IFileSystem in its own base list, these
 * mappings apply to Sftp in place of any the base class set up for that interface. None of them
 * keeps state or adds logic, so validation, ordering, threading and the results all come from
 * FileSystem.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a sftp session class that provides synchronous and asynchronous methods, properties and events to list, upload, download, manage files/directories over SSH.
    /// </summary>
    public partial class Sftp : ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem, ComponentPro.IO.IFileSystem, System.IDisposable, ISecureShellClient
    {
        
        #region Interface Implementations
        
        #region IFileSystem
        
        /// <summary>
        /// Batch-delete entry that takes an IEnumerable of file objects instead of a directory
        /// name. fileOjects has the static type IEnumerable, and that is what binds this call to
        /// the base overload taking IEnumerable first rather than to the string-based overloads
        /// further down. The RecursionMode, symlink flag, SearchCondition and userToken follow in
        /// the same order.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable fileOjects, ComponentPro.IO.RecursionMode recursionMode, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition, object userToken)
        {
            // A base. call runs FileSystem's member directly, with no virtual dispatch, so this
            // path reaches the base body even if Sftp overrides DeleteFilesAsync. Writing
            // ((IFileSystem)this).DeleteFilesAsync here instead would call this same method again
            // and recurse without end.
            return base.DeleteFilesAsync(fileOjects, recursionMode, followSymlinks, searchCondition, userToken);
        }
        
        /// <summary>
        /// Same IEnumerable form without userToken. The call binds to the four-argument base
        /// overload, so whatever that overload does about the missing token is decided there, not
        /// here.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable fileOjects, ComponentPro.IO.RecursionMode recursionMode, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition)
        {
            // The Task is handed back as is. This method is not async, so an exception the base
            // throws before it produces its Task reaches the caller at the call itself, not later
            // through the Task.
            return base.DeleteFilesAsync(fileOjects, recursionMode, followSymlinks, searchCondition);
        }
        
        /// <summary>
        /// Directory-name form with RecursionMode, symlink flag, SearchCondition, a completion
        /// handler and a user token. The handler and the token are passed by reference, so the base
        /// receives the same delegate and the same object instance the caller gave.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, ComponentPro.IO.RecursionMode recursionMode, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileDeleteCompleted, object userToken)
        {
            // Six arguments forwarded in declared order. Reordering them here would still compile
            // only where the types line up, and could silently bind to a different base overload.
            return base.DeleteFilesAsync(dirName, recursionMode, followSymlinks, searchCondition, fileDeleteCompleted, userToken);
        }
        
        /// <summary>
        /// Directory-name form with RecursionMode and SearchCondition, carrying only userToken. It
        /// has no completion handler, so the caller observes the result only through the returned
        /// Task or the base's own mechanisms.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, ComponentPro.IO.RecursionMode recursionMode, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recursionMode, followSymlinks, searchCondition, userToken);
        }
        
        /// <summary>
        /// Shortest RecursionMode form. It takes neither a handler nor a token, so the call binds
        /// to the four-argument base overload.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, ComponentPro.IO.RecursionMode recursionMode, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.DeleteFilesAsync(dirName, recursionMode, followSymlinks, searchCondition);
        }
        
        /// <summary>
        /// Uses a plain bool recurseSubDirs where the overloads above use RecursionMode. The bool
        /// type in that position picks the matching base overload, and any translation from the
        /// bool to a recursion behaviour happens in the base.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileDeleteCompleted, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, followSymlinks, searchCondition, fileDeleteCompleted, userToken);
        }
        
        /// <summary>
        /// bool recurseSubDirs form with SearchCondition and userToken but no completion handler.
        /// It binds to the five-argument base overload ending in object.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, followSymlinks, searchCondition, userToken);
        }
        
        /// <summary>
        /// bool recurseSubDirs form with SearchCondition only. userToken and the handler are
        /// absent, so this binds to the four-argument base overload.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, followSymlinks, searchCondition);
        }
        
        /// <summary>
        /// Drops SearchCondition but keeps followSymlinks, the completion handler and the token.
        /// The base overload without a condition receives the call.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, bool followSymlinks, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileDeleteCompleted, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, followSymlinks, fileDeleteCompleted, userToken);
        }
        
        /// <summary>
        /// bool recurseSubDirs and followSymlinks with a token only. Passing null as userToken is
        /// forwarded as null; nothing here checks it.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, bool followSymlinks, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, followSymlinks, userToken);
        }
        
        /// <summary>
        /// Three-argument form: directory, recursion flag, symlink flag. Every other setting is
        /// left to the matching base overload.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, bool followSymlinks)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, followSymlinks);
        }
        
        /// <summary>
        /// Omits followSymlinks but keeps SearchCondition, the handler and the token. Binding
        /// depends on SearchCondition sitting third, right after the bool.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileDeleteCompleted, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, searchCondition, fileDeleteCompleted, userToken);
        }
        
        /// <summary>
        /// Directory, recursion flag, SearchCondition and token. The handler is omitted, so
        /// completion is seen through the returned Task.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, ComponentPro.IO.SearchCondition searchCondition, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, searchCondition, userToken);
        }
        
        /// <summary>
        /// Directory, recursion flag and SearchCondition only. It binds to the three-argument base
        /// overload whose third parameter is SearchCondition, not string.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, searchCondition);
        }
        
        /// <summary>
        /// Selects entries by a string searchPattern instead of a SearchCondition. Because the
        /// third argument's static type is string, the base overload with a string pattern is
        /// chosen, even when the caller passes null.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, string searchPattern, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileDeleteCompleted, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, searchPattern, fileDeleteCompleted, userToken);
        }
        
        /// <summary>
        /// Pattern form with a token and no handler. searchPattern reaches the base unchanged,
        /// including an empty string.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, string searchPattern, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, searchPattern, userToken);
        }
        
        /// <summary>
        /// Pattern form with no handler or token. This is the three-argument base overload with a
        /// string third parameter.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, string searchPattern)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, searchPattern);
        }
        
        /// <summary>
        /// Directory and recursion flag with a handler and a token, but with no pattern or
        /// condition. Which entries count is decided by the base overload alone.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileDeleteCompleted, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, fileDeleteCompleted, userToken);
        }
        
        /// <summary>
        /// Directory, recursion flag and token. With object as the third parameter, a string passed
        /// here from an IFileSystem reference would bind to the pattern overload instead, because
        /// string is the more specific type.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs, object userToken)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs, userToken);
        }
        
        /// <summary>
        /// Two-argument form, the smallest delete overload in this set. It binds to base
        /// DeleteFilesAsync(string, bool).
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string dirName, bool recurseSubDirs)
        {
            return base.DeleteFilesAsync(dirName, recurseSubDirs);
        }
        
        /// <summary>
        /// Takes a string in fileOjects together with an IEnumerable of searchPatterns, a bool
        /// recurseSubDirs and a MultiFileOperationOptions value in recursionMode, then a handler
        /// and a token. The base overload is chosen by these types in this order.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string fileOjects, System.Collections.IEnumerable searchPatterns, bool recurseSubDirs, ComponentPro.IO.MultiFileOperationOptions recursionMode, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileDeleteCompleted, object userToken)
        {
            // All six values pass through positionally. The MultiFileOperationOptions value
            // arrives at the base in its fourth position, just as it came in.
            return base.DeleteFilesAsync(fileOjects, searchPatterns, recurseSubDirs, recursionMode, fileDeleteCompleted, userToken);
        }
        
        /// <summary>
        /// Same string-plus-patterns form with MultiFileOperationOptions, carrying a token but no
        /// handler.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string fileOjects, System.Collections.IEnumerable searchPatterns, bool recurseSubDirs, ComponentPro.IO.MultiFileOperationOptions recursionMode, object userToken)
        {
            return base.DeleteFilesAsync(fileOjects, searchPatterns, recurseSubDirs, recursionMode, userToken);
        }
        
        /// <summary>
        /// String-plus-patterns form with MultiFileOperationOptions and no handler or token. It
        /// binds to the four-argument base overload with those types.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string fileOjects, System.Collections.IEnumerable searchPatterns, bool recurseSubDirs, ComponentPro.IO.MultiFileOperationOptions recursionMode)
        {
            return base.DeleteFilesAsync(fileOjects, searchPatterns, recurseSubDirs, recursionMode);
        }
        
        /// <summary>
        /// String-plus-patterns form that adds a bool recurseSubDirs, a RecursionMode
        /// recursionMode, followSymlinks and a SearchCondition, then a handler and a token. Eight
        /// arguments pass through in order.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string fileOjects, System.Collections.IEnumerable searchPatterns, bool recurseSubDirs, ComponentPro.IO.RecursionMode recursionMode, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileDeleteCompleted, object userToken)
        {
            return base.DeleteFilesAsync(fileOjects, searchPatterns, recurseSubDirs, recursionMode, followSymlinks, searchCondition, fileDeleteCompleted, userToken);
        }
        
        /// <summary>
        /// The same eight-value shape minus the handler. The token is still the last argument.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string fileOjects, System.Collections.IEnumerable searchPatterns, bool recurseSubDirs, ComponentPro.IO.RecursionMode recursionMode, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition, object userToken)
        {
            return base.DeleteFilesAsync(fileOjects, searchPatterns, recurseSubDirs, recursionMode, followSymlinks, searchCondition, userToken);
        }
        
        /// <summary>
        /// The same shape with neither handler nor token. It binds to the six-argument base
        /// overload.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string fileOjects, System.Collections.IEnumerable searchPatterns, bool recurseSubDirs, ComponentPro.IO.RecursionMode recursionMode, bool followSymlinks, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.DeleteFilesAsync(fileOjects, searchPatterns, recurseSubDirs, recursionMode, followSymlinks, searchCondition);
        }
        
        /// <summary>
        /// In this overload the RecursionMode value travels in recurseSubDirs, the bool in
        /// recursionMode and the SearchCondition in followSymlinks. The base overload is chosen by
        /// the types string, IEnumerable, RecursionMode, bool, SearchCondition, handler, object in
        /// that order; the names play no part in binding.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string fileOjects, System.Collections.IEnumerable searchPatterns, ComponentPro.IO.RecursionMode recurseSubDirs, bool recursionMode, ComponentPro.IO.SearchCondition followSymlinks, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileDeleteCompleted, object userToken)
        {
            // Forwarded positionally, so each value reaches the base parameter of its own type,
            // whatever its local name.
            return base.DeleteFilesAsync(fileOjects, searchPatterns, recurseSubDirs, recursionMode, followSymlinks, fileDeleteCompleted, userToken);
        }
        
        /// <summary>
        /// Same type sequence as the previous overload without the handler, ending in the object
        /// token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string fileOjects, System.Collections.IEnumerable searchPatterns, ComponentPro.IO.RecursionMode recurseSubDirs, bool recursionMode, ComponentPro.IO.SearchCondition followSymlinks, object userToken)
        {
            return base.DeleteFilesAsync(fileOjects, searchPatterns, recurseSubDirs, recursionMode, followSymlinks, userToken);
        }
        
        /// <summary>
        /// Same type sequence with no handler or token. It binds to the five-argument base overload
        /// ending in SearchCondition.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string fileOjects, System.Collections.IEnumerable searchPatterns, ComponentPro.IO.RecursionMode recurseSubDirs, bool recursionMode, ComponentPro.IO.SearchCondition followSymlinks)
        {
            return base.DeleteFilesAsync(fileOjects, searchPatterns, recurseSubDirs, recursionMode, followSymlinks);
        }
        
        /// <summary>
        /// Synchronous and returns a long taken directly from the base. No narrowing happens here,
        /// so sizes beyond int range pass through intact.
        /// </summary>
        long ComponentPro.IO.IFileSystem.GetDirectorySize(string dirName)
        {
            return base.GetDirectorySize(dirName);
        }

        /// <summary>
        /// Synchronizes two directories.
        /// </summary>
        /// <param name="copyDir">Specifies the root directory to be mirrored or merged into another</param>
        /// <param name="destDir">Specifies the root directory under which the directories and files in copyDir shall be copied to.</param>
        /// <param name="removeDeadFiles">Specifies whether to remove directories and files when they exist in the destination directory, but not exist in the copy directory</param>
        /// <param name="syncOptions">Specifies a SyncOptions enum that describes how to synchronize the two directories.</param>
        void ComponentPro.IO.IFileSystem.Synchronize(string copyDir, string destDir, bool removeDeadFiles, ComponentPro.IO.SyncOptions syncOptions)
        {
            // Runs on the calling thread and returns only when the base returns, since nothing
            // here starts a task. Any exception the base throws propagates unchanged, because
            // there is no try block.
            base.Synchronize(copyDir, destDir, removeDeadFiles, syncOptions);
        }

        /// <summary>
        /// Synchronizes two directories.
        /// </summary>
        /// <param name="sourceFileSystem">Specifies the FileSystem object that contains the directories and files in sourceDir to be merged</param>
        /// <param name="sourceDir">Specifies the root directory to be merged into another</param>
        /// <param name="destDir">Specifies the root directory under which the directories and files in sourceDir shall be merged to.</param>
        /// <param name="removeDeadFiles">Specifies whether to remove directories and files when they exist in the destination directory, but not exist in the source directory</param>
        /// <param name="syncOptions">Specifies a SyncOptions enum that describes how to synchronize the two directories.</param>
        void ComponentPro.IO.IFileSystem.Synchronize(ComponentPro.IO.FileSystem sourceFileSystem, string sourceDir, string destDir, bool removeDeadFiles, ComponentPro.IO.SyncOptions syncOptions)
        {
            // sourceFileSystem is typed as the concrete FileSystem class, not IFileSystem. A
            // caller holding only an interface reference must therefore still supply a FileSystem
            // instance, and that same reference goes to the base.
            base.Synchronize(sourceFileSystem, sourceDir, destDir, removeDeadFiles, syncOptions);
        }
        
        /// <summary>
        /// Asynchronous counterpart of the two-directory Synchronize. It returns a non-generic
        /// Task, so there is no result value, and it accepts a System.ComponentModel
        /// AsyncCompletedEventHandler named snycCompleted plus a token.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(string copyDir, string destDir, bool removeDeadFiles, ComponentPro.IO.SyncOptions syncOptions, System.ComponentModel.AsyncCompletedEventHandler snycCompleted, object userToken)
        {
            // The handler and the token go to the base in the same trailing positions. Subscribing
            // to an event is not needed to receive completion through this overload.
            return base.SynchronizeAsync(copyDir, destDir, removeDeadFiles, syncOptions, snycCompleted, userToken);
        }
        
        /// <summary>
        /// Two-directory async form with a token but no handler. It binds to the five-argument base
        /// overload ending in object.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(string copyDir, string destDir, bool removeDeadFiles, ComponentPro.IO.SyncOptions syncOptions, object userToken)
        {
            return base.SynchronizeAsync(copyDir, destDir, removeDeadFiles, syncOptions, userToken);
        }
        
        /// <summary>
        /// Two-directory async form with neither handler nor token. The caller relies on the
        /// returned Task alone.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(string copyDir, string destDir, bool removeDeadFiles, ComponentPro.IO.SyncOptions syncOptions)
        {
            return base.SynchronizeAsync(copyDir, destDir, removeDeadFiles, syncOptions);
        }
        
        /// <summary>
        /// Cross-file-system async form. fileSystemFrom is the first argument and is again the
        /// concrete FileSystem type, followed by the directories, the removal flag, the options,
        /// the handler and the token.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(ComponentPro.IO.FileSystem fileSystemFrom, string copyDir, string destDir, bool removeDeadFiles, ComponentPro.IO.SyncOptions syncOptions, System.ComponentModel.AsyncCompletedEventHandler snycCompleted, object userToken)
        {
            // Seven arguments forwarded in order. fileSystemFrom reaches the base as the same
            // object reference.
            return base.SynchronizeAsync(fileSystemFrom, copyDir, destDir, removeDeadFiles, syncOptions, snycCompleted, userToken);
        }
        
        /// <summary>
        /// Cross-file-system async form with a token and no handler.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(ComponentPro.IO.FileSystem fileSystemFrom, string copyDir, string destDir, bool removeDeadFiles, ComponentPro.IO.SyncOptions syncOptions, object userToken)
        {
            return base.SynchronizeAsync(fileSystemFrom, copyDir, destDir, removeDeadFiles, syncOptions, userToken);
        }
        
        /// <summary>
        /// Cross-file-system async form with no handler or token. It binds to the five-argument
        /// base overload starting with FileSystem.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(ComponentPro.IO.FileSystem fileSystemFrom, string copyDir, string destDir, bool removeDeadFiles, ComponentPro.IO.SyncOptions syncOptions)
        {
            return base.SynchronizeAsync(fileSystemFrom, copyDir, destDir, removeDeadFiles, syncOptions);
        }
        
        /// <summary>
        /// Synchronous search returning a FileInfoCollection built by the base. fileFoundCB is
        /// handed through as the same delegate, so any calls to it come from the base while the
        /// search runs.
        /// </summary>
        ComponentPro.IO.FileInfoCollection ComponentPro.IO.IFileSystem.Search(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.FileFoundDelegate fileFoundCB)
        {
            // The regexSearch flag is forwarded as given. How it changes matching is decided
            // entirely in the base.
            return base.Search(dirName, recurseSubDirs, followSymlinks, regexSearch, fileFoundCB);
        }
        
        /// <summary>
        /// Search filtered by a string searchPattern, which sits between regexSearch and
        /// fileFoundCB. The string type in that slot selects the pattern-taking base overload.
        /// </summary>
        ComponentPro.IO.FileInfoCollection ComponentPro.IO.IFileSystem.Search(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, string searchPattern, ComponentPro.IO.FileFoundDelegate fileFoundCB)
        {
            return base.Search(dirName, recurseSubDirs, followSymlinks, regexSearch, searchPattern, fileFoundCB);
        }
        
        /// <summary>
        /// Search filtered by a SearchCondition in the same slot. This overload is chosen whenever
        /// the static type of that argument is SearchCondition.
        /// </summary>
        ComponentPro.IO.FileInfoCollection ComponentPro.IO.IFileSystem.Search(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.IO.FileFoundDelegate fileFoundCB)
        {
            return base.Search(dirName, recurseSubDirs, followSymlinks, regexSearch, searchCondition, fileFoundCB);
        }
        
        /// <summary>
        /// Search that takes a RecursionMode in recurseSubDirs instead of a bool. That difference
        /// in type alone separates it from the overload above.
        /// </summary>
        ComponentPro.IO.FileInfoCollection ComponentPro.IO.IFileSystem.Search(string dirName, ComponentPro.IO.RecursionMode recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.IO.FileFoundDelegate fileFoundCB)
        {
            return base.Search(dirName, recurseSubDirs, followSymlinks, regexSearch, searchCondition, fileFoundCB);
        }
        
        /// <summary>
        /// Async search with bool recursion, SearchCondition, callback, a completion handler typed
        /// for FileInfoCollection, and a token. The returned Task yields the collection the base
        /// produces.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.IO.FileFoundDelegate fileFoundCB, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> searchCompleted, object userToken)
        {
            // Eight arguments in declared order. Both delegates, fileFoundCB and searchCompleted,
            // reach the base as the same instances.
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, searchCondition, fileFoundCB, searchCompleted, userToken);
        }
        
        /// <summary>
        /// Async SearchCondition search with a token and no completion handler.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.IO.FileFoundDelegate fileFoundCB, object userToken)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, searchCondition, fileFoundCB, userToken);
        }
        
        /// <summary>
        /// Async SearchCondition search with neither handler nor token. The result is available
        /// only through the Task.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.IO.FileFoundDelegate fileFoundCB)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, searchCondition, fileFoundCB);
        }
        
        /// <summary>
        /// Async search filtered by a string searchPattern, with a completion handler and a token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, string searchPattern, ComponentPro.IO.FileFoundDelegate fileFoundCB, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> searchCompleted, object userToken)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, searchPattern, fileFoundCB, searchCompleted, userToken);
        }
        
        /// <summary>
        /// Async pattern search with a token only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, string searchPattern, ComponentPro.IO.FileFoundDelegate fileFoundCB, object userToken)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, searchPattern, fileFoundCB, userToken);
        }
        
        /// <summary>
        /// Async pattern search with neither handler nor token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, string searchPattern, ComponentPro.IO.FileFoundDelegate fileFoundCB)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, searchPattern, fileFoundCB);
        }
        
        /// <summary>
        /// Async search with no pattern or condition, only the flags and the callback, plus a
        /// handler and a token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.FileFoundDelegate fileFoundCB, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> searchCompleted, object userToken)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, fileFoundCB, searchCompleted, userToken);
        }
        
        /// <summary>
        /// Async unfiltered search with a token only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.FileFoundDelegate fileFoundCB, object userToken)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, fileFoundCB, userToken);
        }
        
        /// <summary>
        /// Async unfiltered search with only the flags and the callback. This is the smallest
        /// SearchAsync shape here.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, bool recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.FileFoundDelegate fileFoundCB)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, fileFoundCB);
        }
        
        /// <summary>
        /// Async search taking RecursionMode in recurseSubDirs along with SearchCondition,
        /// callback, handler and token. The RecursionMode type is what tells it apart from the
        /// bool-based overload of the same length.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, ComponentPro.IO.RecursionMode recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.IO.FileFoundDelegate fileFoundCB, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> searchCompleted, object userToken)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, searchCondition, fileFoundCB, searchCompleted, userToken);
        }
        
        /// <summary>
        /// RecursionMode async search with a token and no handler.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, ComponentPro.IO.RecursionMode recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.IO.FileFoundDelegate fileFoundCB, object userToken)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, searchCondition, fileFoundCB, userToken);
        }
        
        /// <summary>
        /// RecursionMode async search with neither handler nor token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string dirName, ComponentPro.IO.RecursionMode recurseSubDirs, bool followSymlinks, bool regexSearch, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.IO.FileFoundDelegate fileFoundCB)
        {
            return base.SearchAsync(dirName, recurseSubDirs, followSymlinks, regexSearch, searchCondition, fileFoundCB);
        }
        
        /// <summary>
        /// Synchronous move from a source string plus a set of searchPatterns into
        /// multipleFileDestination, with TransferOptions, an int recursionDepth and followSymlinks.
        /// recursionDepth reaches the base as given, with no range check here, so zero or negative
        /// values are the base's concern.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string fileObjects, System.Collections.IEnumerable searchPatterns, string multipleFileDestination, ComponentPro.IO.TransferOptions transferOptions, int recursionDepth, bool followSymlinks)
        {
            // The returned FileSystemTransferStatistics is the base's object, passed back
            // unchanged.
            return base.MoveFiles(fileObjects, searchPatterns, multipleFileDestination, transferOptions, recursionDepth, followSymlinks);
        }
        
        /// <summary>
        /// Synchronous move of an IEnumerable of file objects into one destination. The IEnumerable
        /// static type picks this base overload over the string-source ones.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(System.Collections.IEnumerable fileObjects, string multipleFileDestination, ComponentPro.IO.TransferOptions transferOptions, int recursionDepth, bool followSymlinks)
        {
            return base.MoveFiles(fileObjects, multipleFileDestination, transferOptions, recursionDepth, followSymlinks);
        }
        
        /// <summary>
        /// Directory-to-directory move with TransferOptions, recursionDepth and followSymlinks. All
        /// three are forwarded untouched.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourceDir, string destDir, ComponentPro.IO.TransferOptions transferOptions, int recursionDepth, bool followSymlinks)
        {
            return base.MoveFiles(sourceDir, destDir, transferOptions, recursionDepth, followSymlinks);
        }
        
        /// <summary>
        /// Directory-to-directory move with recursionDepth and followSymlinks but no
        /// TransferOptions. It binds to the base overload that starts string, string, int.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourceDir, string destDir, int recursionDepth, bool followSymlinks)
        {
            return base.MoveFiles(sourceDir, destDir, recursionDepth, followSymlinks);
        }
        
        /// <summary>
        /// Source string with patterns into a destination using TransferOptions only. It has no
        /// depth or symlink arguments.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string fileObjects, System.Collections.IEnumerable searchPatterns, string multipleFileDestination, ComponentPro.IO.TransferOptions transferOptions)
        {
            return base.MoveFiles(fileObjects, searchPatterns, multipleFileDestination, transferOptions);
        }
        
        /// <summary>
        /// Collection of file objects into a destination with TransferOptions only.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(System.Collections.IEnumerable fileObjects, string multipleFileDestination, ComponentPro.IO.TransferOptions transferOptions)
        {
            return base.MoveFiles(fileObjects, multipleFileDestination, transferOptions);
        }
        
        /// <summary>
        /// Directory-to-directory move with TransferOptions only.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourceDir, string destDir, ComponentPro.IO.TransferOptions transferOptions)
        {
            return base.MoveFiles(sourceDir, destDir, transferOptions);
        }
        
        /// <summary>
        /// Directory-to-directory move filtered by a string searchPattern. A string in the third
        /// position binds it here rather than to the TransferOptions or SearchCondition forms.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourceDir, string destDir, string searchPattern)
        {
            return base.MoveFiles(sourceDir, destDir, searchPattern);
        }
        
        /// <summary>
        /// Directory-to-directory move filtered by a SearchCondition in the third position.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourceDir, string destDir, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.MoveFiles(sourceDir, destDir, searchCondition);
        }
        
        /// <summary>
        /// Directory move controlled by a bool recurseSubDirs, a FileExistsResolveAction for name
        /// clashes and a SymlinksResolveAction for links. Both actions are forwarded as given.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourceDir, string destDir, bool recurseSubDirs, ComponentPro.IO.FileExistsResolveAction existsResolveAction, ComponentPro.IO.SymlinksResolveAction symlinkResolveAction)
        {
            return base.MoveFiles(sourceDir, destDir, recurseSubDirs, existsResolveAction, symlinkResolveAction);
        }
        
        /// <summary>
        /// Two-argument directory move. Every option is left to base MoveFiles(string, string).
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourceDir, string destDir)
        {
            return base.MoveFiles(sourceDir, destDir);
        }
        
        /// <summary>
        /// Async move from a source string with patterns into a destination with TransferOptions, a
        /// completion handler named fileCopyCompleted and a token. The Task yields the base's
        /// statistics.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string fileObjects, System.Collections.IEnumerable searchPatterns, string multipleFileDestination, ComponentPro.IO.TransferOptions transferOptions, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileCopyCompleted, object userToken)
        {
            // Six arguments forwarded in order. The handler is typed for
            // FileSystemTransferStatistics, like the Task result.
            return base.MoveFilesAsync(fileObjects, searchPatterns, multipleFileDestination, transferOptions, fileCopyCompleted, userToken);
        }
        
        /// <summary>
        /// Patterns-based async move with a token but no handler.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string fileObjects, System.Collections.IEnumerable searchPatterns, string multipleFileDestination, ComponentPro.IO.TransferOptions transferOptions, object userToken)
        {
            return base.MoveFilesAsync(fileObjects, searchPatterns, multipleFileDestination, transferOptions, userToken);
        }
        
        /// <summary>
        /// Patterns-based async move with neither handler nor token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string fileObjects, System.Collections.IEnumerable searchPatterns, string multipleFileDestination, ComponentPro.IO.TransferOptions transferOptions)
        {
            return base.MoveFilesAsync(fileObjects, searchPatterns, multipleFileDestination, transferOptions);
        }
        
        /// <summary>
        /// Async move of an IEnumerable of file objects with TransferOptions, handler and token.
        /// The IEnumerable first argument selects the collection-based base overload.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(System.Collections.IEnumerable fileObjects, string multipleFileDestination, ComponentPro.IO.TransferOptions transferOptions, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileCopyCompleted, object userToken)
        {
            return base.MoveFilesAsync(fileObjects, multipleFileDestination, transferOptions, fileCopyCompleted, userToken);
        }
        
        /// <summary>
        /// Collection async move with a token only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(System.Collections.IEnumerable fileObjects, string multipleFileDestination, ComponentPro.IO.TransferOptions transferOptions, object userToken)
        {
            return base.MoveFilesAsync(fileObjects, multipleFileDestination, transferOptions, userToken);
        }
        
        /// <summary>
        /// Collection async move with neither handler nor token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(System.Collections.IEnumerable fileObjects, string multipleFileDestination, ComponentPro.IO.TransferOptions transferOptions)
        {
            return base.MoveFilesAsync(fileObjects, multipleFileDestination, transferOptions);
        }
        
        /// <summary>
        /// Directory-to-directory async move with TransferOptions, handler and token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, ComponentPro.IO.TransferOptions transferOptions, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileCopyCompleted, object userToken)
        {
            return base.MoveFilesAsync(sourceDir, destDir, transferOptions, fileCopyCompleted, userToken);
        }
        
        /// <summary>
        /// Directory async move with TransferOptions and a token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, ComponentPro.IO.TransferOptions transferOptions, object userToken)
        {
            return base.MoveFilesAsync(sourceDir, destDir, transferOptions, userToken);
        }
        
        /// <summary>
        /// Directory async move with TransferOptions only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, ComponentPro.IO.TransferOptions transferOptions)
        {
            return base.MoveFilesAsync(sourceDir, destDir, transferOptions);
        }
        
        /// <summary>
        /// Directory async move with handler and token but no TransferOptions. The handler type in
        /// the third position distinguishes it from the TransferOptions form.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileCopyCompleted, object userToken)
        {
            return base.MoveFilesAsync(sourceDir, destDir, fileCopyCompleted, userToken);
        }
        
        /// <summary>
        /// Directory async move with a token only. As with the delete overloads, a string passed
        /// here from an interface reference would bind to the searchPattern form, since string is
        /// the more specific type.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, object userToken)
        {
            return base.MoveFilesAsync(sourceDir, destDir, userToken);
        }
        
        /// <summary>
        /// Two-argument async move. Every option is decided by base MoveFilesAsync(string, string).
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir)
        {
            return base.MoveFilesAsync(sourceDir, destDir);
        }
        
        /// <summary>
        /// Async directory move with the recursion flag, the FileExistsResolveAction and the
        /// SymlinksResolveAction, plus a handler and a token. Seven arguments pass straight
        /// through.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, bool recurseSubDirs, ComponentPro.IO.FileExistsResolveAction existsResolveAction, ComponentPro.IO.SymlinksResolveAction symlinkResolveAction, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileCopyCompleted, object userToken)
        {
            return base.MoveFilesAsync(sourceDir, destDir, recurseSubDirs, existsResolveAction, symlinkResolveAction, fileCopyCompleted, userToken);
        }
        
        /// <summary>
        /// Async move with the resolve actions and a token but no handler.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, bool recurseSubDirs, ComponentPro.IO.FileExistsResolveAction existsResolveAction, ComponentPro.IO.SymlinksResolveAction symlinkResolveAction, object userToken)
        {
            return base.MoveFilesAsync(sourceDir, destDir, recurseSubDirs, existsResolveAction, symlinkResolveAction, userToken);
        }
        
        /// <summary>
        /// Async move with the resolve actions only. It binds to the five-argument base overload.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, bool recurseSubDirs, ComponentPro.IO.FileExistsResolveAction existsResolveAction, ComponentPro.IO.SymlinksResolveAction symlinkResolveAction)
        {
            return base.MoveFilesAsync(sourceDir, destDir, recurseSubDirs, existsResolveAction, symlinkResolveAction);
        }
        
        /// <summary>
        /// Async directory move filtered by SearchCondition, with a handler and a token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileCopyCompleted, object userToken)
        {
            return base.MoveFilesAsync(sourceDir, destDir, searchCondition, fileCopyCompleted, userToken);
        }
        
        /// <summary>
        /// SearchCondition async move with a token only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, ComponentPro.IO.SearchCondition searchCondition, object userToken)
        {
            return base.MoveFilesAsync(sourceDir, destDir, searchCondition, userToken);
        }
        
        /// <summary>
        /// SearchCondition async move with neither handler nor token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.MoveFilesAsync(sourceDir, destDir, searchCondition);
        }
        
        /// <summary>
        /// Async directory move filtered by a string searchPattern, with a handler and a token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, string searchPattern, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> fileCopyCompleted, object userToken)
        {
            return base.MoveFilesAsync(sourceDir, destDir, searchPattern, fileCopyCompleted, userToken);
        }
        
        /// <summary>
        /// Pattern async move with a token only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, string searchPattern, object userToken)
        {
            return base.MoveFilesAsync(sourceDir, destDir, searchPattern, userToken);
        }
        
        /// <summary>
        /// Pattern async move with neither handler nor token.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourceDir, string destDir, string searchPattern)
        {
            return base.MoveFilesAsync(sourceDir, destDir, searchPattern);
        }
        
        /// <summary>
        /// Read-only through the interface. An explicit implementation must declare exactly the
        /// accessors the interface declares, so IFileSystem exposes no setter here.
        /// </summary>
        int ComponentPro.IO.IFileSystem.UniqueId
        {
            get
            {
                return base.UniqueId;
            }
        }
        
        /// <summary>
        /// Both accessors go to the FileSystem property, so reads and writes through IFileSystem
        /// act on that base member. Any limit on the value is enforced, if at all, by the base
        /// setter.
        /// </summary>
        int ComponentPro.IO.IFileSystem.ProgressInterval
        {
            get
            {
                return base.ProgressInterval;
            }
            set
            {
                // value is handed over unchanged. Zero or negative intervals reach the base
                // exactly as given.
                base.ProgressInterval = value;
            }
        }
        
        /// <summary>
        /// An explicit interface event must spell out add and remove accessors, which is why every
        /// event below has both. Each accessor calls the event accessor of FileSystem, not any
        /// member Sftp might declare under the same name.
        /// </summary>
        event ComponentPro.IO.TransferConfirmEventHandler ComponentPro.IO.IFileSystem.TransferConfirm
        {
            add
            {
                // The handler joins the base event as the same delegate instance the caller
                // passed.
                base.TransferConfirm += value;
            }
            remove
            {
                // Detaching calls the base remove accessor with the caller's delegate, so pass the
                // same handler that was added.
                base.TransferConfirm -= value;
            }
        }
        
        /// <summary>
        /// Routes subscriptions to the base CreateDirectoryCompleted event, which uses the plain
        /// System.ComponentModel completed-event handler with no result value.
        /// </summary>
        event System.ComponentModel.AsyncCompletedEventHandler ComponentPro.IO.IFileSystem.CreateDirectoryCompleted
        {
            add
            {
                base.CreateDirectoryCompleted += value;
            }
            remove
            {
                base.CreateDirectoryCompleted -= value;
            }
        }
        
        /// <summary>
        /// Routes subscriptions to the base SetCurrentDirectoryCompleted event, whose handler type
        /// carries no result value.
        /// </summary>
        event System.ComponentModel.AsyncCompletedEventHandler ComponentPro.IO.IFileSystem.SetCurrentDirectoryCompleted
        {
            add
            {
                base.SetCurrentDirectoryCompleted += value;
            }
            remove
            {
                base.SetCurrentDirectoryCompleted -= value;
            }
        }
        
        /// <summary>
        /// Routes subscriptions to the base GetCurrentDirectoryCompleted event. Its handler type
        /// carries a string result.
        /// </summary>
        event ComponentPro.ExtendedAsyncCompletedEventHandler<string> ComponentPro.IO.IFileSystem.GetCurrentDirectoryCompleted
        {
            add
            {
                base.GetCurrentDirectoryCompleted += value;
            }
            remove
            {
                base.GetCurrentDirectoryCompleted -= value;
            }
        }
        
        /// <summary>
        /// Routes subscriptions to the base DeleteFileCompleted event, whose handler type carries
        /// no result value.
        /// </summary>
        event System.ComponentModel.AsyncCompletedEventHandler ComponentPro.IO.IFileSystem.DeleteFileCompleted
        {
            add
            {
                base.DeleteFileCompleted += value;
            }
            remove
            {
                base.DeleteFileCompleted -= value;
            }
        }
        
        /// <summary>
        /// Routes subscriptions to the base DirectoryExistsCompleted event. Its handler type
        /// carries a bool result.
        /// </summary>
        event ComponentPro.ExtendedAsyncCompletedEventHandler<bool> ComponentPro.IO.IFileSystem.DirectoryExistsCompleted
        {
            add
            {
                base.DirectoryExistsCompleted += value;
            }
            remove
            {
                base.DirectoryExistsCompleted -= value;
            }
        }
        
        /// <summary>
        /// Routes subscriptions to the base FileExistsCompleted event, also typed for a bool
        /// result.
        /// </summary>
        event ComponentPro.ExtendedAsyncCompletedEventHandler<bool> ComponentPro.IO.IFileSystem.FileExistsCompleted
        {
            add
            {
                base.FileExistsCompleted += value;
            }
            remove
            {
                base.FileExistsCompleted -= value;
            }
        }
        
        /// <summary>
        /// Routes subscriptions to the base GetLastWriteTimeCompleted event, whose handler carries
        /// a DateTime result.
        /// </summary>
        event ComponentPro.ExtendedAsyncCompletedEventHandler<DateTime> ComponentPro.IO.IFileSystem.GetLastWriteTimeCompleted
        {
            add
            {
                base.GetLastWriteTimeCompleted += value;
            }
            remove
            {
                base.GetLastWriteTimeCompleted -= value;
            }
        }
        
        /// <summary>
        /// Routes subscriptions to the base GetFileLengthCompleted event. Its handler carries a
        /// long result, so lengths beyond int range are not narrowed here.
        /// </summary>
        event ComponentPro.ExtendedAsyncCompletedEventHandler<long> ComponentPro.IO.IFileSystem.GetFileLengthCompleted
        {
            add
            {
                base.GetFileLengthCompleted += value;
            }
            remove
            {
                base.GetFileLengthCompleted -= value;
            }
        }
        
        #endregion
        
        
        #endregion

    }

}
