/*
 * Routes every IFileSystem member declared here to the inherited FileSystem member of the same
 * name, so an Ftp object used through an IFileSystem reference runs the base class code. Each
 * method passes its arguments to the base overload in the same order and returns the base result
 * unchanged, and each property and event passes its accessors to the base member. No state is kept
 * or changed here, and no call order is required, because the bodies hold no logic beyond
 * forwarding. Base access binds each call to FileSystem's member non-virtually, so an override of
 * that member declared in Ftp is not reached from an IFileSystem reference.
 */
using System;
using System.ComponentModel;
using System.IO;
using ComponentPro.IO;
using ComponentPro.Net.IO;
using ComponentPro.Net.Security;

namespace ComponentPro.Net 
{
	/// <summary>
	/// File system that represents the FTP server. This class supports both FTP and FTP/SSL.
	/// </summary>
	public partial class Ftp : ComponentPro.IO.FileSystem, IRemoteFileSystem
	{
		#region Explicit implementation of interface members
		/// <summary>
		/// Explicit interface implementations can be called only through an IFileSystem-typed
		/// reference, as in ((IFileSystem)ftp).DeleteFilesAsync(...). A call on an Ftp-typed
		/// variable binds to the class's public members instead. This overload passes the
		/// directory, the recursion flag, the SearchCondition and the state object straight
		/// through. It returns the base Task unchanged, so awaiting it or attaching a continuation
		/// sees exactly what FileSystem produces.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, bool recursive, SearchCondition condition, object asyncState) { return base.DeleteFilesAsync(directoryPath, recursive, condition, asyncState); }
		/// <summary>
		/// Same shape as the overload above but without asyncState. Whatever the base overload uses
		/// in place of the missing state is decided there, not here.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, bool recursive, SearchCondition condition) { return base.DeleteFilesAsync(directoryPath, recursive, condition); }
		/// <summary>
		/// The string searchPattern variant, taking both a completion handler and a state object.
		/// The handler reference is passed as is, so a null handler reaches the base method as null
		/// and is not replaced here.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, bool recursive, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.DeleteFilesAsync(directoryPath, recursive, searchPattern, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, bool recursive, string searchPattern, object asyncState) { return base.DeleteFilesAsync(directoryPath, recursive, searchPattern, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, bool recursive, string searchPattern) { return base.DeleteFilesAsync(directoryPath, recursive, searchPattern); }
		/// <summary>
		/// From here to the pathTable group, the overloads take no filter at all, neither a
		/// SearchCondition nor a pattern. Any default filtering is left entirely to the base
		/// method.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.DeleteFilesAsync(directoryPath, recursive, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, bool recursive, object asyncState) { return base.DeleteFilesAsync(directoryPath, recursive, asyncState); }
		/// <summary>
		/// The shortest form: two arguments in, the base Task out. If the base call throws before
		/// it returns a Task, the exception reaches the caller unchanged, because nothing here
		/// catches it.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, bool recursive) { return base.DeleteFilesAsync(directoryPath, recursive); }
		/// <summary>
		/// pathTable is typed as the non-generic IEnumerable and is handed to the base without
		/// being enumerated, copied or checked here. An empty or null sequence therefore gets
		/// whatever handling the base gives it. raiseExceptionOnMissingFile and
		/// MultiFileOperationOptions also pass through unchanged.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, System.Collections.IEnumerable pathTable, bool raiseExceptionOnMissingFile, MultiFileOperationOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.DeleteFilesAsync(directoryPath, pathTable, raiseExceptionOnMissingFile, options, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, System.Collections.IEnumerable pathTable, bool raiseExceptionOnMissingFile, MultiFileOperationOptions options, object asyncState) { return base.DeleteFilesAsync(directoryPath, pathTable, raiseExceptionOnMissingFile, options, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, System.Collections.IEnumerable pathTable, bool raiseExceptionOnMissingFile, MultiFileOperationOptions options) { return base.DeleteFilesAsync(directoryPath, pathTable, raiseExceptionOnMissingFile, options); }
		/// <summary>
		/// The widest pathTable form forwards RecursionMode and the bool recursive side by side.
		/// How the two interact, and which one wins if they disagree, is settled by the base
		/// overload and not in this forwarding layer.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, System.Collections.IEnumerable pathTable, bool raiseExceptionOnMissingFile, RecursionMode recursionMode, bool recursive, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.DeleteFilesAsync(directoryPath, pathTable, raiseExceptionOnMissingFile, recursionMode, recursive, condition, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, System.Collections.IEnumerable pathTable, bool raiseExceptionOnMissingFile, RecursionMode recursionMode, bool recursive, SearchCondition condition, object asyncState) { return base.DeleteFilesAsync(directoryPath, pathTable, raiseExceptionOnMissingFile, recursionMode, recursive, condition, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, System.Collections.IEnumerable pathTable, bool raiseExceptionOnMissingFile, RecursionMode recursionMode, bool recursive, SearchCondition condition) { return base.DeleteFilesAsync(directoryPath, pathTable, raiseExceptionOnMissingFile, recursionMode, recursive, condition); }
		/// <summary>
		/// These three pathTable overloads omit raiseExceptionOnMissingFile, so the base overload
		/// with the shorter parameter list decides how missing entries are treated.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, System.Collections.IEnumerable pathTable, RecursionMode recursionMode, bool recursive, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.DeleteFilesAsync(directoryPath, pathTable, recursionMode, recursive, condition, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, System.Collections.IEnumerable pathTable, RecursionMode recursionMode, bool recursive, SearchCondition condition, object asyncState) { return base.DeleteFilesAsync(directoryPath, pathTable, recursionMode, recursive, condition, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string directoryPath, System.Collections.IEnumerable pathTable, RecursionMode recursionMode, bool recursive, SearchCondition condition) { return base.DeleteFilesAsync(directoryPath, pathTable, recursionMode, recursive, condition); }
		/// <summary>
		/// A synchronous call. The long from the base comes back with no conversion, so its units
		/// and its value for an empty or absent directory are whatever the base method returns.
		/// </summary>
		long IFileSystem.GetDirectorySize(string directoryPath) { return base.GetDirectorySize(directoryPath); }
		/// <summary>
		/// Synchronize and the overloads after it return void or a plain Task, unlike the delete
		/// and move groups. No FileSystemTransferStatistics result comes back to an IFileSystem
		/// caller from any of them.
		/// </summary>
		void IFileSystem.Synchronize(string sourceDirectoryPath, string destDirectoryPath, bool recursive, SyncOptions options) { base.Synchronize(sourceDirectoryPath, destDirectoryPath, recursive, options); }
		/// <summary>
		/// otherFs is the FileSystem the caller passes, forwarded as given, ahead of the two paths.
		/// The overload above has no second FileSystem argument, and both overloads keep the other
		/// four parameters in the same order.
		/// </summary>
		void IFileSystem.Synchronize(FileSystem otherFs, string sourceDirectoryPath, string destDirectoryPath, bool recursive, SyncOptions options) { base.Synchronize(otherFs, sourceDirectoryPath, destDirectoryPath, recursive, options); }
		/// <summary>
		/// Returns a non-generic Task and takes the standard System.ComponentModel
		/// AsyncCompletedEventHandler. The delete and move async forms instead take
		/// ExtendedAsyncCompletedEventHandler with a result type. The handler is forwarded
		/// untouched.
		/// </summary>
		System.Threading.Tasks.Task IFileSystem.SynchronizeAsync(string sourceDirectoryPath, string destDirectoryPath, bool recursive, SyncOptions options, System.ComponentModel.AsyncCompletedEventHandler completedHandler, object asyncState) { return base.SynchronizeAsync(sourceDirectoryPath, destDirectoryPath, recursive, options, completedHandler, asyncState); }
		System.Threading.Tasks.Task IFileSystem.SynchronizeAsync(string sourceDirectoryPath, string destDirectoryPath, bool recursive, SyncOptions options, object asyncState) { return base.SynchronizeAsync(sourceDirectoryPath, destDirectoryPath, recursive, options, asyncState); }
		System.Threading.Tasks.Task IFileSystem.SynchronizeAsync(string sourceDirectoryPath, string destDirectoryPath, bool recursive, SyncOptions options) { return base.SynchronizeAsync(sourceDirectoryPath, destDirectoryPath, recursive, options); }
		/// <summary>
		/// The three overloads from here mirror the three above. Each has otherFs added as its
		/// first argument, with every other parameter kept in the same position.
		/// </summary>
		System.Threading.Tasks.Task IFileSystem.SynchronizeAsync(FileSystem otherFs, string sourceDirectoryPath, string destDirectoryPath, bool recursive, SyncOptions options, System.ComponentModel.AsyncCompletedEventHandler completedHandler, object asyncState) { return base.SynchronizeAsync(otherFs, sourceDirectoryPath, destDirectoryPath, recursive, options, completedHandler, asyncState); }
		System.Threading.Tasks.Task IFileSystem.SynchronizeAsync(FileSystem otherFs, string sourceDirectoryPath, string destDirectoryPath, bool recursive, SyncOptions options, object asyncState) { return base.SynchronizeAsync(otherFs, sourceDirectoryPath, destDirectoryPath, recursive, options, asyncState); }
		System.Threading.Tasks.Task IFileSystem.SynchronizeAsync(FileSystem otherFs, string sourceDirectoryPath, string destDirectoryPath, bool recursive, SyncOptions options) { return base.SynchronizeAsync(otherFs, sourceDirectoryPath, destDirectoryPath, recursive, options); }
		/// <summary>
		/// Returns the FileInfoCollection built by the base. The FileFoundDelegate is passed
		/// through as given, so whether and how often it is invoked is governed by the base method.
		/// </summary>
		FileInfoCollection IFileSystem.Search(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, FileFoundDelegate fileFound) { return base.Search(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, fileFound); }
		/// <summary>
		/// The three bool flags come in a fixed order: getFiles, getDirectories,
		/// includeNonCollectionEntries. The forwarding keeps that order, so swapping two of them at
		/// a call site still compiles but changes which arguments the base receives.
		/// </summary>
		FileInfoCollection IFileSystem.Search(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, string searchPattern, FileFoundDelegate fileFound) { return base.Search(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, searchPattern, fileFound); }
		/// <summary>
		/// The SearchCondition counterpart of the pattern overload above, with the same flag order
		/// and the callback last.
		/// </summary>
		FileInfoCollection IFileSystem.Search(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, SearchCondition condition, FileFoundDelegate fileFound) { return base.Search(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, condition, fileFound); }
		/// <summary>
		/// This overload puts a RecursionMode where the others take getFiles and drops
		/// includeNonCollectionEntries. Its second parameter is therefore an enum, not a bool,
		/// which keeps it distinct from the overloads above at compile time.
		/// </summary>
		FileInfoCollection IFileSystem.Search(string directoryPath, RecursionMode recursionMode, bool getFiles, bool getDirectories, SearchCondition condition, FileFoundDelegate fileFound) { return base.Search(directoryPath, recursionMode, getFiles, getDirectories, condition, fileFound); }
		/// <summary>
		/// The async search forms return Task&lt;FileInfoCollection&gt; and take an
		/// ExtendedAsyncCompletedEventHandler&lt;FileInfoCollection&gt;. The Task and the handler
		/// both go to or come from the same single base call, so this layer adds no second
		/// notification of its own.
		/// </summary>
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, SearchCondition condition, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object asyncState) { return base.SearchAsync(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, condition, fileFound, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, SearchCondition condition, FileFoundDelegate fileFound, object asyncState) { return base.SearchAsync(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, condition, fileFound, asyncState); }
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, SearchCondition condition, FileFoundDelegate fileFound) { return base.SearchAsync(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, condition, fileFound); }
		/// <summary>
		/// The pattern-string counterparts of the three SearchCondition overloads above, with the
		/// same argument order and searchPattern in place of condition.
		/// </summary>
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, string searchPattern, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object asyncState) { return base.SearchAsync(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, searchPattern, fileFound, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, string searchPattern, FileFoundDelegate fileFound, object asyncState) { return base.SearchAsync(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, searchPattern, fileFound, asyncState); }
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, string searchPattern, FileFoundDelegate fileFound) { return base.SearchAsync(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, searchPattern, fileFound); }
		/// <summary>
		/// Async searches with no filter: only the flags, the callback and, when given, the handler
		/// and state reach the base.
		/// </summary>
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object asyncState) { return base.SearchAsync(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, fileFound, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, FileFoundDelegate fileFound, object asyncState) { return base.SearchAsync(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, fileFound, asyncState); }
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, bool getFiles, bool getDirectories, bool includeNonCollectionEntries, FileFoundDelegate fileFound) { return base.SearchAsync(directoryPath, getFiles, getDirectories, includeNonCollectionEntries, fileFound); }
		/// <summary>
		/// The async RecursionMode searches, matching the synchronous overload that also puts
		/// RecursionMode second.
		/// </summary>
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, RecursionMode recursionMode, bool getFiles, bool getDirectories, SearchCondition condition, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object asyncState) { return base.SearchAsync(directoryPath, recursionMode, getFiles, getDirectories, condition, fileFound, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, RecursionMode recursionMode, bool getFiles, bool getDirectories, SearchCondition condition, FileFoundDelegate fileFound, object asyncState) { return base.SearchAsync(directoryPath, recursionMode, getFiles, getDirectories, condition, fileFound, asyncState); }
		System.Threading.Tasks.Task<FileInfoCollection> IFileSystem.SearchAsync(string directoryPath, RecursionMode recursionMode, bool getFiles, bool getDirectories, SearchCondition condition, FileFoundDelegate fileFound) { return base.SearchAsync(directoryPath, recursionMode, getFiles, getDirectories, condition, fileFound); }
		/// <summary>
		/// The move overloads are synchronous and return the FileSystemTransferStatistics produced
		/// by the base. permissions is a plain int passed as is, with no range check or mapping
		/// here, so zero or a negative value reaches the base untouched.
		/// </summary>
		FileSystemTransferStatistics IFileSystem.MoveFiles(string srcDirectoryPath, System.Collections.IEnumerable pathTable, string destDirectoryPath, TransferOptions transferOptions, int permissions, bool preserveTimestamps) { return base.MoveFiles(srcDirectoryPath, pathTable, destDirectoryPath, transferOptions, permissions, preserveTimestamps); }
		/// <summary>
		/// The first parameter is named array here and pathTable elsewhere. It is still an
		/// IEnumerable, goes to the base first, and comes with no source directory argument.
		/// </summary>
		FileSystemTransferStatistics IFileSystem.MoveFiles(System.Collections.IEnumerable array, string destDirectoryPath, TransferOptions transferOptions, int permissions, bool preserveTimestamps) { return base.MoveFiles(array, destDirectoryPath, transferOptions, permissions, preserveTimestamps); }
		FileSystemTransferStatistics IFileSystem.MoveFiles(string srcDirectoryPath, string destDirectoryPath, TransferOptions transferOptions, int permissions, bool preserveTimestamps) { return base.MoveFiles(srcDirectoryPath, destDirectoryPath, transferOptions, permissions, preserveTimestamps); }
		/// <summary>
		/// Takes permissions and preserveTimestamps without TransferOptions. Whatever options apply
		/// in that case come from the base overload.
		/// </summary>
		FileSystemTransferStatistics IFileSystem.MoveFiles(string srcDirectoryPath, string destDirectoryPath, int permissions, bool preserveTimestamps) { return base.MoveFiles(srcDirectoryPath, destDirectoryPath, permissions, preserveTimestamps); }
		/// <summary>
		/// From here the synchronous moves drop permissions and timestamps, and the pathTable forms
		/// take TransferOptions alone.
		/// </summary>
		FileSystemTransferStatistics IFileSystem.MoveFiles(string srcDirectoryPath, System.Collections.IEnumerable pathTable, string destDirectoryPath, TransferOptions transferOptions) { return base.MoveFiles(srcDirectoryPath, pathTable, destDirectoryPath, transferOptions); }
		FileSystemTransferStatistics IFileSystem.MoveFiles(System.Collections.IEnumerable pathTable, string destDirectoryPath, TransferOptions transferOptions) { return base.MoveFiles(pathTable, destDirectoryPath, transferOptions); }
		FileSystemTransferStatistics IFileSystem.MoveFiles(string srcDirectoryPath, string destDirectoryPath, TransferOptions transferOptions) { return base.MoveFiles(srcDirectoryPath, destDirectoryPath, transferOptions); }
		/// <summary>
		/// The searchPattern, SearchCondition and TransferOptions overloads all take two strings
		/// plus one more argument. Resolution on the interface picks one of them by the static type
		/// of that third argument.
		/// </summary>
		FileSystemTransferStatistics IFileSystem.MoveFiles(string srcDirectoryPath, string destDirectoryPath, string searchPattern) { return base.MoveFiles(srcDirectoryPath, destDirectoryPath, searchPattern); }
		FileSystemTransferStatistics IFileSystem.MoveFiles(string srcDirectoryPath, string destDirectoryPath, SearchCondition condition) { return base.MoveFiles(srcDirectoryPath, destDirectoryPath, condition); }
		/// <summary>
		/// Takes recursive plus two resolve-action arguments directly instead of a TransferOptions
		/// object, and forwards all of them in the same order.
		/// </summary>
		FileSystemTransferStatistics IFileSystem.MoveFiles(string srcDirectoryPath, string destDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction) { return base.MoveFiles(srcDirectoryPath, destDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction); }
		/// <summary>
		/// The two-argument move: every other choice is made by the base overload.
		/// </summary>
		FileSystemTransferStatistics IFileSystem.MoveFiles(string srcDirectoryPath, string destDirectoryPath) { return base.MoveFiles(srcDirectoryPath, destDirectoryPath); }
		/// <summary>
		/// The async moves return Task&lt;FileSystemTransferStatistics&gt;. Each one matches a
		/// synchronous move above, with completedHandler and asyncState added, only asyncState
		/// added, or neither.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, System.Collections.IEnumerable pathTable, string destDirectoryPath, TransferOptions transferOptions, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, pathTable, destDirectoryPath, transferOptions, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, System.Collections.IEnumerable pathTable, string destDirectoryPath, TransferOptions transferOptions, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, pathTable, destDirectoryPath, transferOptions, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, System.Collections.IEnumerable pathTable, string destDirectoryPath, TransferOptions transferOptions) { return base.MoveFilesAsync(srcDirectoryPath, pathTable, destDirectoryPath, transferOptions); }
		/// <summary>
		/// The async moves that take pathTable first with no source directory, matching the
		/// synchronous pathTable-first form.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(System.Collections.IEnumerable pathTable, string destDirectoryPath, TransferOptions transferOptions, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.MoveFilesAsync(pathTable, destDirectoryPath, transferOptions, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(System.Collections.IEnumerable pathTable, string destDirectoryPath, TransferOptions transferOptions, object asyncState) { return base.MoveFilesAsync(pathTable, destDirectoryPath, transferOptions, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(System.Collections.IEnumerable pathTable, string destDirectoryPath, TransferOptions transferOptions) { return base.MoveFilesAsync(pathTable, destDirectoryPath, transferOptions); }
		/// <summary>
		/// The TransferOptions forms with the source and destination directories, in the usual
		/// three variants: handler and state, state only, or neither.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, TransferOptions transferOptions, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, transferOptions, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, TransferOptions transferOptions, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, transferOptions, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, TransferOptions transferOptions) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, transferOptions); }
		/// <summary>
		/// The async moves that take only the two directories, so every option comes from the base.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath); }
		/// <summary>
		/// The async match of the synchronous move that takes recursive and two resolve actions,
		/// with those three arguments kept in the same order.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction); }
		/// <summary>
		/// The SearchCondition async moves. The condition object is passed by reference as is and
		/// is not cloned here.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, condition, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, SearchCondition condition, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, condition, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, SearchCondition condition) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, condition); }
		/// <summary>
		/// The pattern-string async moves, the last method group before the property and event
		/// forwarders.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, searchPattern, completedHandler, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, string searchPattern, object asyncState) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, searchPattern, asyncState); }
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string srcDirectoryPath, string destDirectoryPath, string searchPattern) { return base.MoveFilesAsync(srcDirectoryPath, destDirectoryPath, searchPattern); }
        /// <summary>
        /// The interface exposes only a getter. Each read asks the base property afresh, and
        /// nothing is cached in Ftp.
        /// </summary>
        int IFileSystem.UniqueId { get { return base.UniqueId; } }
		/// <summary>
		/// Both accessors go to the base property. A value such as 500 set through IFileSystem is
		/// handed to the base setter, and a later read through IFileSystem or a FileSystem
		/// reference returns whatever the base getter reports. There is no validation here, so zero
		/// or a negative number reaches the base setter untouched.
		/// </summary>
		int IFileSystem.ProgressInterval { get { return base.ProgressInterval; } set { base.ProgressInterval = value; } }
		/// <summary>
		/// Each event accessor passes add and remove to the base event. A handler attached through
		/// IFileSystem joins the same base event as one attached through a FileSystem reference, so
		/// either path can detach it.
		/// </summary>
		event TransferConfirmEventHandler IFileSystem.TransferConfirm { add { base.TransferConfirm += value; } remove { base.TransferConfirm -= value; } }
		/// <summary>
		/// Completion events with no result value use the plain AsyncCompletedEventHandler. Those
		/// that carry a result use ExtendedAsyncCompletedEventHandler&lt;T&gt;, as the declarations
		/// that follow show.
		/// </summary>
		event AsyncCompletedEventHandler IFileSystem.CreateDirectoryCompleted { add { base.CreateDirectoryCompleted += value; } remove { base.CreateDirectoryCompleted -= value; } }
		event AsyncCompletedEventHandler IFileSystem.SetCurrentDirectoryCompleted { add { base.SetCurrentDirectoryCompleted += value; } remove { base.SetCurrentDirectoryCompleted -= value; } }
		/// <summary>
		/// The type argument, string here, is the result type the subscriber's handler must accept.
		/// Delegate types with different type arguments do not convert to one another, so the
		/// handler must match exactly.
		/// </summary>
		event ExtendedAsyncCompletedEventHandler<string> IFileSystem.GetCurrentDirectoryCompleted { add { base.GetCurrentDirectoryCompleted += value; } remove { base.GetCurrentDirectoryCompleted -= value; } }
		event AsyncCompletedEventHandler IFileSystem.DeleteFileCompleted { add { base.DeleteFileCompleted += value; } remove { base.DeleteFileCompleted -= value; } }
		/// <summary>
		/// The two existence checks both report a bool result.
		/// </summary>
		event ExtendedAsyncCompletedEventHandler<bool> IFileSystem.DirectoryExistsCompleted { add { base.DirectoryExistsCompleted += value; } remove { base.DirectoryExistsCompleted -= value; } }
		event ExtendedAsyncCompletedEventHandler<bool> IFileSystem.FileExistsCompleted { add { base.FileExistsCompleted += value; } remove { base.FileExistsCompleted -= value; } }
		/// <summary>
		/// The result is a System.DateTime passed from the base event without any conversion
		/// between local and universal time in this layer.
		/// </summary>
		event ExtendedAsyncCompletedEventHandler<System.DateTime> IFileSystem.GetLastWriteTimeCompleted { add { base.GetLastWriteTimeCompleted += value; } remove { base.GetLastWriteTimeCompleted -= value; } }
		event ExtendedAsyncCompletedEventHandler<long> IFileSystem.GetFileLengthCompleted { add { base.GetFileLengthCompleted += value; } remove { base.GetFileLengthCompleted -= value; } }
		/// <summary>
		/// Subscribers receive an AbstractFileInfo, the base info type. Any more specific type has
		/// to be tested for by the handler.
		/// </summary>
		event ExtendedAsyncCompletedEventHandler<AbstractFileInfo> IFileSystem.GetFileInfoCompleted { add { base.GetFileInfoCompleted += value; } remove { base.GetFileInfoCompleted -= value; } }
		event ExtendedAsyncCompletedEventHandler<FileInfoCollection> IFileSystem.ListDirectoryCompleted { add { base.ListDirectoryCompleted += value; } remove { base.ListDirectoryCompleted -= value; } }
		event ExtendedAsyncCompletedEventHandler<string[]> IFileSystem.ListNameCompleted { add { base.ListNameCompleted += value; } remove { base.ListNameCompleted -= value; } }
		event AsyncCompletedEventHandler IFileSystem.RenameCompleted { add { base.RenameCompleted += value; } remove { base.RenameCompleted -= value; } }
		event AsyncCompletedEventHandler IFileSystem.SetLastWriteTimeCompleted { add { base.SetLastWriteTimeCompleted += value; } remove { base.SetLastWriteTimeCompleted -= value; } }
		event ExtendedAsyncCompletedEventHandler<string> IFileSystem.GetFileChecksumCompleted { add { base.GetFileChecksumCompleted += value; } remove { base.GetFileChecksumCompleted -= value; } }
		/// <summary>
		/// CopyTo and CopyFrom completions both carry a long result, like GetFileLength and
		/// GetDirectorySize.
		/// </summary>
		event ExtendedAsyncCompletedEventHandler<long> IFileSystem.CopyToCompleted { add { base.CopyToCompleted += value; } remove { base.CopyToCompleted -= value; } }
		event ExtendedAsyncCompletedEventHandler<long> IFileSystem.CopyFromCompleted { add { base.CopyFromCompleted += value; } remove { base.CopyFromCompleted -= value; } }
		event ExtendedAsyncCompletedEventHandler<long> IFileSystem.GetDirectorySizeCompleted { add { base.GetDirectorySizeCompleted += value; } remove { base.GetDirectorySizeCompleted -= value; } }
		/// <summary>
		/// The completions for deleting a directory and for deleting files carry
		/// FileSystemTransferStatistics, the same type returned by the DeleteFilesAsync overloads
		/// at the top.
		/// </summary>
		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryCompleted { add { base.DeleteDirectoryCompleted += value; } remove { base.DeleteDirectoryCompleted -= value; } }
		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.DeleteFilesCompleted { add { base.DeleteFilesCompleted += value; } remove { base.DeleteFilesCompleted -= value; } }
		/// <summary>
		/// The synchronize completion carries no result, matching the plain Task returned by
		/// SynchronizeAsync above.
		/// </summary>
		event AsyncCompletedEventHandler IFileSystem.SynchronizeCompleted { add { base.SynchronizeCompleted += value; } remove { base.SynchronizeCompleted -= value; } }
		/// <summary>
		/// Progress uses FileSystemProgressEventHandler instead of a completion handler. Nothing
		/// here raises it, so any pacing of its calls lives in the base class.
		/// </summary>
		event FileSystemProgressEventHandler IFileSystem.Progress { add { base.Progress += value; } remove { base.Progress -= value; } }
		/// <summary>
		/// SearchCompleted carries a FileInfoCollection, the same type yielded by the Task from
		/// SearchAsync, so a subscriber and an awaiter see results of one type.
		/// </summary>
		event ExtendedAsyncCompletedEventHandler<FileInfoCollection> IFileSystem.SearchCompleted { add { base.SearchCompleted += value; } remove { base.SearchCompleted -= value; } }
		#endregion
	}
}
