/*
 * Exposes the IFileSystem operations on Scp for deleting directories and files, synchronizing,
 * searching and moving, by forwarding each explicit interface member to the base class member with
 * the same argument list. A caller holding an IFileSystem reference enters one of these members,
 * and control goes straight into the base implementation. No state is kept here, and no checks or
 * changes are applied to the arguments. Every call uses `base.`, which is non-virtual, so an
 * override of the same member in Scp or a subclass is not reached through the interface path.
 * Return values, Tasks and exceptions come back from the base call unchanged.
 */
using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.Net
{
	public partial class Scp
	{
		#region ComponentPro.IO.IFileSystem members

		/// <summary>
		/// As an explicit interface implementation, this member can only be reached through an
		/// IFileSystem-typed reference, never through a Scp-typed variable. Calls made on a Scp
		/// variable resolve to the inherited base member directly, while interface calls land here.
		/// The path, deleteRoot flag, condition and userToken are passed on in the same order. The
		/// base's Task is returned as is, so awaiting it sees the base's completion, result and
		/// faults.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool deleteRoot, ComponentPro.IO.SearchCondition condition, object userToken) {
			return base.DeleteDirectoryAsync(path, deleteRoot, condition, userToken);
		}

		/// <summary>
		/// This is the overload above without userToken. No default token is filled in here, so the
		/// interface caller gets whatever the base overload without a token does.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool deleteRoot, ComponentPro.IO.SearchCondition condition) {
			return base.DeleteDirectoryAsync(path, deleteRoot, condition);
		}

		/// <summary>
		/// The searchPattern variants differ from the SearchCondition ones only by parameter type.
		/// Because searchPattern is statically typed string here, the base call binds to the
		/// pattern overload even when the value is null, so the two families never cross over.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool deleteRoot, string searchPattern, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteDirectoryAsync(path, deleteRoot, searchPattern, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the pattern form with a user token but no completion handler. The token is
		/// passed through as an opaque object, and nothing here reads or keeps it.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool deleteRoot, string searchPattern, object userToken) {
			return base.DeleteDirectoryAsync(path, deleteRoot, searchPattern, userToken);
		}

		/// <summary>
		/// This is the shortest pattern form. Example: DeleteDirectoryAsync("/data", false,
		/// "*.tmp") through an IFileSystem reference lands here and becomes
		/// base.DeleteDirectoryAsync("/data", false, "*.tmp"), with deleteRoot false.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool deleteRoot, string searchPattern) {
			return base.DeleteDirectoryAsync(path, deleteRoot, searchPattern);
		}

		/// <summary>
		/// The RecursionMode overloads put recursion before deleteRoot. The two have different
		/// types, so a swapped order in the forwarded call would fail to compile rather than
		/// silently change meaning. This is unlike the adjacent bool pairs in DeleteFilesAsync
		/// below.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, ComponentPro.IO.RecursionMode recursion, bool deleteRoot, ComponentPro.IO.SearchCondition condition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteDirectoryAsync(path, recursion, deleteRoot, condition, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the RecursionMode form with a token but no handler. The argument order mirrors
		/// the interface signature, and that mirroring is what makes the compiler pick the matching
		/// base overload.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, ComponentPro.IO.RecursionMode recursion, bool deleteRoot, ComponentPro.IO.SearchCondition condition, object userToken) {
			return base.DeleteDirectoryAsync(path, recursion, deleteRoot, condition, userToken);
		}

		/// <summary>
		/// This is the RecursionMode form with neither a token nor a handler. Recursion, deleteRoot
		/// and condition reach the base exactly as received.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, ComponentPro.IO.RecursionMode recursion, bool deleteRoot, ComponentPro.IO.SearchCondition condition) {
			return base.DeleteDirectoryAsync(path, recursion, deleteRoot, condition);
		}

		/// <summary>
		/// This overload takes only the path plus a completion handler and token. Recursion,
		/// deleteRoot and filtering are left to whatever the base overload with this shape uses.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteDirectoryAsync(path, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// A userToken typed as object can be any value, including a boxed value type. It is handed
		/// to the base untouched.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, object userToken) {
			return base.DeleteDirectoryAsync(path, userToken);
		}

		/// <summary>
		/// This is the minimal directory delete. Example: fs.DeleteDirectoryAsync("/old") on an
		/// IFileSystem typed variable resolves here and returns the Task from
		/// base.DeleteDirectoryAsync("/old").
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path) {
			return base.DeleteDirectoryAsync(path);
		}

		/// <summary>
		/// Items is a non-generic IEnumerable, so any collection type compiles. It is not
		/// enumerated here. The two bools, deleteReadOnly and leaveRootDirectories, are kept apart
		/// by recursion, and their positions in the base call match the interface order exactly.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable items, bool deleteReadOnly, ComponentPro.IO.RecursionMode recursion, bool leaveRootDirectories, ComponentPro.IO.SearchCondition condition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(items, deleteReadOnly, recursion, leaveRootDirectories, condition, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the same items-based form without the completion handler. The userToken is still
		/// the last argument, as in the base signature.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable items, bool deleteReadOnly, ComponentPro.IO.RecursionMode recursion, bool leaveRootDirectories, ComponentPro.IO.SearchCondition condition, object userToken) {
			return base.DeleteFilesAsync(items, deleteReadOnly, recursion, leaveRootDirectories, condition, userToken);
		}

		/// <summary>
		/// This is the items-based form with neither a handler nor a token. Both the condition and
		/// the leaveRootDirectories flag still reach the base.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable items, bool deleteReadOnly, ComponentPro.IO.RecursionMode recursion, bool leaveRootDirectories, ComponentPro.IO.SearchCondition condition) {
			return base.DeleteFilesAsync(items, deleteReadOnly, recursion, leaveRootDirectories, condition);
		}

		/// <summary>
		/// This family orders recursion before deleteReadOnly, the reverse of the one above, and
		/// has no leaveRootDirectories. Because recursion is a RecursionMode and deleteReadOnly is
		/// a bool, a mismatch with the base order would be a compile error.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable items, ComponentPro.IO.RecursionMode recursion, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(items, recursion, deleteReadOnly, condition, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the recursion-first items form with a token. Only argument order distinguishes
		/// it from the deleteReadOnly-first family at the type level, and each forwards to its
		/// twin.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable items, ComponentPro.IO.RecursionMode recursion, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition, object userToken) {
			return base.DeleteFilesAsync(items, recursion, deleteReadOnly, condition, userToken);
		}

		/// <summary>
		/// This is the recursion-first items form with no token or handler. The items enumerable
		/// goes to the base as the same reference.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable items, ComponentPro.IO.RecursionMode recursion, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition) {
			return base.DeleteFilesAsync(items, recursion, deleteReadOnly, condition);
		}

		/// <summary>
		/// This is the path-based equivalent of the recursion-first items family. A single path
		/// string replaces the IEnumerable, and the parameter order stays recursion,
		/// deleteReadOnly, condition.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, ComponentPro.IO.RecursionMode recursion, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(path, recursion, deleteReadOnly, condition, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the path-based recursion-first form with a token. Nothing here checks the path
		/// for null or emptiness, so such values reach the base as given.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, ComponentPro.IO.RecursionMode recursion, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition, object userToken) {
			return base.DeleteFilesAsync(path, recursion, deleteReadOnly, condition, userToken);
		}

		/// <summary>
		/// This is the path-based recursion-first form with only a condition.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, ComponentPro.IO.RecursionMode recursion, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition) {
			return base.DeleteFilesAsync(path, recursion, deleteReadOnly, condition);
		}

		/// <summary>
		/// Here recursion is a plain bool placed right after deleteReadOnly, so the two are both
		/// bools. Swapping them in the forwarded call would still compile and exchange their
		/// meanings. Example: ("/logs", true, false, cond) means deleteReadOnly true and recursion
		/// false.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, bool recursion, ComponentPro.IO.SearchCondition condition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(path, deleteReadOnly, recursion, condition, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the bool-recursion form with a condition and token. It keeps the same
		/// deleteReadOnly-then-recursion order as its siblings.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, bool recursion, ComponentPro.IO.SearchCondition condition, object userToken) {
			return base.DeleteFilesAsync(path, deleteReadOnly, recursion, condition, userToken);
		}

		/// <summary>
		/// This is the bool-recursion form with a condition but no token or handler.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, bool recursion, ComponentPro.IO.SearchCondition condition) {
			return base.DeleteFilesAsync(path, deleteReadOnly, recursion, condition);
		}

		/// <summary>
		/// This is the bool-recursion form without a condition, so no filter is supplied from here.
		/// It passes the completion handler and token through.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, bool recursion, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(path, deleteReadOnly, recursion, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the bool-recursion form with just a token. A caller passing a bool as the fourth
		/// argument would still bind here, because bool converts to object by boxing.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, bool recursion, object userToken) {
			return base.DeleteFilesAsync(path, deleteReadOnly, recursion, userToken);
		}

		/// <summary>
		/// Example: fs.DeleteFilesAsync("/tmp", false, true) on an IFileSystem reference binds here
		/// rather than to the object-token overload. The bool argument is an exact match, so this
		/// overload wins. The call then becomes base.DeleteFilesAsync("/tmp", false, true), with
		/// deleteReadOnly false and recursion true.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, bool recursion) {
			return base.DeleteFilesAsync(path, deleteReadOnly, recursion);
		}

		/// <summary>
		/// This form takes a condition but no recursion argument at all. Any recursion behaviour
		/// comes from the base overload of this shape.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(path, deleteReadOnly, condition, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the condition form with a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition, object userToken) {
			return base.DeleteFilesAsync(path, deleteReadOnly, condition, userToken);
		}

		/// <summary>
		/// This is the condition form with only path, deleteReadOnly and the condition.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition) {
			return base.DeleteFilesAsync(path, deleteReadOnly, condition);
		}

		/// <summary>
		/// This is the pattern form for file deletion. Because searchPattern is statically a
		/// string, the base call binds to the pattern overload, not the SearchCondition one.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, string searchPattern, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(path, deleteReadOnly, searchPattern, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the pattern form with a token but no handler.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, string searchPattern, object userToken) {
			return base.DeleteFilesAsync(path, deleteReadOnly, searchPattern, userToken);
		}

		/// <summary>
		/// This is the shortest pattern form for file deletion.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, string searchPattern) {
			return base.DeleteFilesAsync(path, deleteReadOnly, searchPattern);
		}

		/// <summary>
		/// This is the path and deleteReadOnly form with a handler and token. There is no filter or
		/// recursion argument.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(path, deleteReadOnly, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// A bool third argument binds to the (path, deleteReadOnly, recursion) overload rather
		/// than this one, because bool matches exactly there but only by boxing here. To land here,
		/// pass the token as an object-typed expression.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly, object userToken) {
			return base.DeleteFilesAsync(path, deleteReadOnly, userToken);
		}

		/// <summary>
		/// This is the minimal file delete. Only the path and the read-only flag are forwarded.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, bool deleteReadOnly) {
			return base.DeleteFilesAsync(path, deleteReadOnly);
		}

		/// <summary>
		/// This form combines a base path with an items enumerable and a MultiFileOperationOptions
		/// value in place of separate recursion and condition arguments. All of them pass through
		/// in order.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, System.Collections.IEnumerable items, bool deleteReadOnly, ComponentPro.IO.MultiFileOperationOptions options, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(path, items, deleteReadOnly, options, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the options-based form with a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, System.Collections.IEnumerable items, bool deleteReadOnly, ComponentPro.IO.MultiFileOperationOptions options, object userToken) {
			return base.DeleteFilesAsync(path, items, deleteReadOnly, options, userToken);
		}

		/// <summary>
		/// This is the options-based form without a token or handler.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, System.Collections.IEnumerable items, bool deleteReadOnly, ComponentPro.IO.MultiFileOperationOptions options) {
			return base.DeleteFilesAsync(path, items, deleteReadOnly, options);
		}

		/// <summary>
		/// This is the longest DeleteFilesAsync form, taking path, items, both bool flags,
		/// recursion and a condition. Because the bools are separated by the RecursionMode, their
		/// order is still enforced by the types around them.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, System.Collections.IEnumerable items, bool deleteReadOnly, ComponentPro.IO.RecursionMode recursion, bool leaveRootDirectories, ComponentPro.IO.SearchCondition condition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(path, items, deleteReadOnly, recursion, leaveRootDirectories, condition, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the path-plus-items form with separate flags and a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, System.Collections.IEnumerable items, bool deleteReadOnly, ComponentPro.IO.RecursionMode recursion, bool leaveRootDirectories, ComponentPro.IO.SearchCondition condition, object userToken) {
			return base.DeleteFilesAsync(path, items, deleteReadOnly, recursion, leaveRootDirectories, condition, userToken);
		}

		/// <summary>
		/// This is the path-plus-items form with separate flags, without a token or handler.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, System.Collections.IEnumerable items, bool deleteReadOnly, ComponentPro.IO.RecursionMode recursion, bool leaveRootDirectories, ComponentPro.IO.SearchCondition condition) {
			return base.DeleteFilesAsync(path, items, deleteReadOnly, recursion, leaveRootDirectories, condition);
		}

		/// <summary>
		/// This is the recursion-first variant of the path-plus-items family, with no
		/// leaveRootDirectories flag.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, System.Collections.IEnumerable items, ComponentPro.IO.RecursionMode recursion, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.DeleteFilesAsync(path, items, recursion, deleteReadOnly, condition, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the recursion-first path-plus-items form with a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, System.Collections.IEnumerable items, ComponentPro.IO.RecursionMode recursion, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition, object userToken) {
			return base.DeleteFilesAsync(path, items, recursion, deleteReadOnly, condition, userToken);
		}

		/// <summary>
		/// This is the recursion-first path-plus-items form with only a condition.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(string path, System.Collections.IEnumerable items, ComponentPro.IO.RecursionMode recursion, bool deleteReadOnly, ComponentPro.IO.SearchCondition condition) {
			return base.DeleteFilesAsync(path, items, recursion, deleteReadOnly, condition);
		}

		/// <summary>
		/// This is a blocking call with no return value. It finishes when the base call returns,
		/// and any exception thrown by the base reaches the interface caller directly.
		/// </summary>
		void ComponentPro.IO.IFileSystem.Synchronize(string sourcePath, string destPath, bool recursive, ComponentPro.IO.SyncOptions options) {
			base.Synchronize(sourcePath, destPath, recursive, options);
		}

		/// <summary>
		/// The destFileSystem parameter is typed as the concrete FileSystem class, not IFileSystem,
		/// so the target must be a FileSystem instance. It is passed to the base as the first
		/// argument, unchanged.
		/// </summary>
		void ComponentPro.IO.IFileSystem.Synchronize(ComponentPro.IO.FileSystem destFileSystem, string sourcePath, string destPath, bool recursive, ComponentPro.IO.SyncOptions options) {
			base.Synchronize(destFileSystem, sourcePath, destPath, recursive, options);
		}

		/// <summary>
		/// SynchronizeAsync returns a non-generic Task and takes a
		/// System.ComponentModel.AsyncCompletedEventHandler, unlike the other async families, which
		/// use ExtendedAsyncCompletedEventHandler with a result type. No result value is produced.
		/// </summary>
		System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(string sourcePath, string destPath, bool recursive, ComponentPro.IO.SyncOptions options, System.ComponentModel.AsyncCompletedEventHandler asyncCompletedHandler, object userToken) {
			return base.SynchronizeAsync(sourcePath, destPath, recursive, options, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the same-file-system async sync with a token but no handler.
		/// </summary>
		System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(string sourcePath, string destPath, bool recursive, ComponentPro.IO.SyncOptions options, object userToken) {
			return base.SynchronizeAsync(sourcePath, destPath, recursive, options, userToken);
		}

		/// <summary>
		/// This is the same-file-system async sync with only paths, the recursive flag and options.
		/// </summary>
		System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(string sourcePath, string destPath, bool recursive, ComponentPro.IO.SyncOptions options) {
			return base.SynchronizeAsync(sourcePath, destPath, recursive, options);
		}

		/// <summary>
		/// This is the cross-file-system async sync. The target FileSystem leads the argument list,
		/// as in the blocking form.
		/// </summary>
		System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(ComponentPro.IO.FileSystem destFileSystem, string sourcePath, string destPath, bool recursive, ComponentPro.IO.SyncOptions options, System.ComponentModel.AsyncCompletedEventHandler asyncCompletedHandler, object userToken) {
			return base.SynchronizeAsync(destFileSystem, sourcePath, destPath, recursive, options, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the cross-file-system async sync with a token.
		/// </summary>
		System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(ComponentPro.IO.FileSystem destFileSystem, string sourcePath, string destPath, bool recursive, ComponentPro.IO.SyncOptions options, object userToken) {
			return base.SynchronizeAsync(destFileSystem, sourcePath, destPath, recursive, options, userToken);
		}

		/// <summary>
		/// This is the cross-file-system async sync without a token or handler.
		/// </summary>
		System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SynchronizeAsync(ComponentPro.IO.FileSystem destFileSystem, string sourcePath, string destPath, bool recursive, ComponentPro.IO.SyncOptions options) {
			return base.SynchronizeAsync(destFileSystem, sourcePath, destPath, recursive, options);
		}

		/// <summary>
		/// This is a blocking search that returns the base's FileInfoCollection. The
		/// fileFoundHandler delegate is passed through without being invoked or checked for null
		/// here.
		/// </summary>
		ComponentPro.IO.FileInfoCollection ComponentPro.IO.IFileSystem.Search(string path, bool recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.FileFoundDelegate fileFoundHandler) {
			return base.Search(path, recursion, includeFiles, includeDirs, fileFoundHandler);
		}

		/// <summary>
		/// This is the pattern-filtered blocking search. The string type of searchPattern fixes
		/// which base overload runs, even for a null value.
		/// </summary>
		ComponentPro.IO.FileInfoCollection ComponentPro.IO.IFileSystem.Search(string path, bool recursion, bool includeFiles, bool includeDirs, string searchPattern, ComponentPro.IO.FileFoundDelegate fileFoundHandler) {
			return base.Search(path, recursion, includeFiles, includeDirs, searchPattern, fileFoundHandler);
		}

		/// <summary>
		/// This is the condition-filtered blocking search with bool recursion.
		/// </summary>
		ComponentPro.IO.FileInfoCollection ComponentPro.IO.IFileSystem.Search(string path, bool recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.SearchCondition condition, ComponentPro.IO.FileFoundDelegate fileFoundHandler) {
			return base.Search(path, recursion, includeFiles, includeDirs, condition, fileFoundHandler);
		}

		/// <summary>
		/// This takes the same filter as above but with a RecursionMode instead of a bool. The
		/// differing types keep these two overloads from being confused.
		/// </summary>
		ComponentPro.IO.FileInfoCollection ComponentPro.IO.IFileSystem.Search(string path, ComponentPro.IO.RecursionMode recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.SearchCondition condition, ComponentPro.IO.FileFoundDelegate fileFoundHandler) {
			return base.Search(path, recursion, includeFiles, includeDirs, condition, fileFoundHandler);
		}

		/// <summary>
		/// This form carries two delegates of different types, a FileFoundDelegate and an
		/// ExtendedAsyncCompletedEventHandler typed on FileInfoCollection. Both go to the base in
		/// the same positions, and when and on which thread they run is decided there.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, bool recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.SearchCondition condition, ComponentPro.IO.FileFoundDelegate fileFoundHandler, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> asyncCompletedHandler, object userToken) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, condition, fileFoundHandler, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the condition-filtered async search with a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, bool recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.SearchCondition condition, ComponentPro.IO.FileFoundDelegate fileFoundHandler, object userToken) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, condition, fileFoundHandler, userToken);
		}

		/// <summary>
		/// This is the condition-filtered async search without a token or completion handler. The
		/// fileFoundHandler is still forwarded.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, bool recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.SearchCondition condition, ComponentPro.IO.FileFoundDelegate fileFoundHandler) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, condition, fileFoundHandler);
		}

		/// <summary>
		/// This is the pattern-filtered async search with both callbacks and a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, bool recursion, bool includeFiles, bool includeDirs, string searchPattern, ComponentPro.IO.FileFoundDelegate fileFoundHandler, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> asyncCompletedHandler, object userToken) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, searchPattern, fileFoundHandler, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the pattern-filtered async search with a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, bool recursion, bool includeFiles, bool includeDirs, string searchPattern, ComponentPro.IO.FileFoundDelegate fileFoundHandler, object userToken) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, searchPattern, fileFoundHandler, userToken);
		}

		/// <summary>
		/// This is the pattern-filtered async search with only the found handler.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, bool recursion, bool includeFiles, bool includeDirs, string searchPattern, ComponentPro.IO.FileFoundDelegate fileFoundHandler) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, searchPattern, fileFoundHandler);
		}

		/// <summary>
		/// This is an unfiltered async search, so no condition or pattern is passed from here.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, bool recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.FileFoundDelegate fileFoundHandler, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> asyncCompletedHandler, object userToken) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, fileFoundHandler, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the unfiltered async search with a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, bool recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.FileFoundDelegate fileFoundHandler, object userToken) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, fileFoundHandler, userToken);
		}

		/// <summary>
		/// This is the unfiltered async search with only the found handler.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, bool recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.FileFoundDelegate fileFoundHandler) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, fileFoundHandler);
		}

		/// <summary>
		/// This is the RecursionMode async search with both callbacks and a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, ComponentPro.IO.RecursionMode recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.SearchCondition condition, ComponentPro.IO.FileFoundDelegate fileFoundHandler, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> asyncCompletedHandler, object userToken) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, condition, fileFoundHandler, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the RecursionMode async search with a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, ComponentPro.IO.RecursionMode recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.SearchCondition condition, ComponentPro.IO.FileFoundDelegate fileFoundHandler, object userToken) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, condition, fileFoundHandler, userToken);
		}

		/// <summary>
		/// This is the RecursionMode async search with only the found handler.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.SearchAsync(string path, ComponentPro.IO.RecursionMode recursion, bool includeFiles, bool includeDirs, ComponentPro.IO.SearchCondition condition, ComponentPro.IO.FileFoundDelegate fileFoundHandler) {
			return base.SearchAsync(path, recursion, includeFiles, includeDirs, condition, fileFoundHandler);
		}

		/// <summary>
		/// This is a blocking move of a named set of files under sourcePath. bufferSize is an int
		/// with no range check here, so zero or negative values reach the base as given, along with
		/// the udpEnabled flag.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourcePath, System.Collections.IEnumerable files, string destPath, ComponentPro.IO.TransferOptions options, int bufferSize, bool udpEnabled) {
			return base.MoveFiles(sourcePath, files, destPath, options, bufferSize, udpEnabled);
		}

		/// <summary>
		/// This form takes fsList as the sole source, with no separate source path, and forwards it
		/// as the same enumerable reference.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(System.Collections.IEnumerable fsList, string destPath, ComponentPro.IO.TransferOptions options, int bufferSize, bool udpEnabled) {
			return base.MoveFiles(fsList, destPath, options, bufferSize, udpEnabled);
		}

		/// <summary>
		/// This is the path-to-path move with options, buffer size and udpEnabled.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourcePath, string destPath, ComponentPro.IO.TransferOptions options, int bufferSize, bool udpEnabled) {
			return base.MoveFiles(sourcePath, destPath, options, bufferSize, udpEnabled);
		}

		/// <summary>
		/// This is the path-to-path move with a buffer size and udpEnabled but no TransferOptions.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourcePath, string destPath, int bufferSize, bool udpEnabled) {
			return base.MoveFiles(sourcePath, destPath, bufferSize, udpEnabled);
		}

		/// <summary>
		/// This is the files-list move with options but no bufferSize or udpEnabled arguments.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourcePath, System.Collections.IEnumerable files, string destPath, ComponentPro.IO.TransferOptions options) {
			return base.MoveFiles(sourcePath, files, destPath, options);
		}

		/// <summary>
		/// This is the fsList move with options only.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(System.Collections.IEnumerable fsList, string destPath, ComponentPro.IO.TransferOptions options) {
			return base.MoveFiles(fsList, destPath, options);
		}

		/// <summary>
		/// This is the path-to-path move with options only.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourcePath, string destPath, ComponentPro.IO.TransferOptions options) {
			return base.MoveFiles(sourcePath, destPath, options);
		}

		/// <summary>
		/// Here the static type string of searchPattern fixes the base overload, even when the
		/// value is null, so it cannot be taken as the SearchCondition or TransferOptions form.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourcePath, string destPath, string searchPattern) {
			return base.MoveFiles(sourcePath, destPath, searchPattern);
		}

		/// <summary>
		/// This is the condition-filtered move. The SearchCondition is passed by reference,
		/// unchanged.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourcePath, string destPath, ComponentPro.IO.SearchCondition condition) {
			return base.MoveFiles(sourcePath, destPath, condition);
		}

		/// <summary>
		/// This is the move form with an explicit forceOperation flag and separate actions for file
		/// conflicts and symlinks. All three are forwarded in the order the interface declares.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourcePath, string destPath, bool forceOperation, ComponentPro.IO.FileExistsResolveAction fileConflictAction, ComponentPro.IO.SymlinksResolveAction symlinkResolveAction) {
			return base.MoveFiles(sourcePath, destPath, forceOperation, fileConflictAction, symlinkResolveAction);
		}

		/// <summary>
		/// This is the minimal blocking move.
		/// </summary>
		ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.MoveFiles(string sourcePath, string destPath) {
			return base.MoveFiles(sourcePath, destPath);
		}

		/// <summary>
		/// This is the async files-list move with a handler and token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, System.Collections.IEnumerable files, string destPath, ComponentPro.IO.TransferOptions options, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.MoveFilesAsync(sourcePath, files, destPath, options, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the async files-list move with a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, System.Collections.IEnumerable files, string destPath, ComponentPro.IO.TransferOptions options, object userToken) {
			return base.MoveFilesAsync(sourcePath, files, destPath, options, userToken);
		}

		/// <summary>
		/// This is the async files-list move with options only.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, System.Collections.IEnumerable files, string destPath, ComponentPro.IO.TransferOptions options) {
			return base.MoveFilesAsync(sourcePath, files, destPath, options);
		}

		/// <summary>
		/// This is the async fsList move with a handler and token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(System.Collections.IEnumerable fsList, string destPath, ComponentPro.IO.TransferOptions options, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.MoveFilesAsync(fsList, destPath, options, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the async fsList move with a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(System.Collections.IEnumerable fsList, string destPath, ComponentPro.IO.TransferOptions options, object userToken) {
			return base.MoveFilesAsync(fsList, destPath, options, userToken);
		}

		/// <summary>
		/// This is the async fsList move with options only.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(System.Collections.IEnumerable fsList, string destPath, ComponentPro.IO.TransferOptions options) {
			return base.MoveFilesAsync(fsList, destPath, options);
		}

		/// <summary>
		/// This is the async path-to-path move with options, a handler and a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, string destPath, ComponentPro.IO.TransferOptions options, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.MoveFilesAsync(sourcePath, destPath, options, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the async path-to-path move with options and a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, string destPath, ComponentPro.IO.TransferOptions options, object userToken) {
			return base.MoveFilesAsync(sourcePath, destPath, options, userToken);
		}

		/// <summary>
		/// This is the async path-to-path move with options only.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, string destPath, ComponentPro.IO.TransferOptions options) {
			return base.MoveFilesAsync(sourcePath, destPath, options);
		}

		/// <summary>
		/// This is the async path-to-path move with a handler and token but no TransferOptions.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, string destPath, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.MoveFilesAsync(sourcePath, destPath, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the async path-to-path move with just a token.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, string destPath, object userToken) {
			return base.MoveFilesAsync(sourcePath, destPath, userToken);
		}

		/// <summary>
		/// This is the minimal async move. Example: await fs.MoveFilesAsync("/in", "/out") resolves
		/// here and awaits base.MoveFilesAsync("/in", "/out").
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, string destPath) {
			return base.MoveFilesAsync(sourcePath, destPath);
		}

		/// <summary>
		/// This is the async counterpart of the forceOperation and conflict-action move, with a
		/// completion handler and token added at the end in the base's order.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, string destPath, bool forceOperation, ComponentPro.IO.FileExistsResolveAction fileConflictAction, ComponentPro.IO.SymlinksResolveAction symlinkResolveAction, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> asyncCompletedHandler, object userToken) {
			return base.MoveFilesAsync(sourcePath, destPath, forceOperation, fileConflictAction, symlinkResolveAction, asyncCompletedHandler, userToken);
		}

		/// <summary>
		/// This is the async forceOperation move with a token but no handler. It is the last
		/// forwarder, and like the others it returns the base Task unchanged.
		/// </summary>
		System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.MoveFilesAsync(string sourcePath, string destPath, bool forceOperation, ComponentPro.IO.FileExistsResolveAction fileConflictAction, ComponentPro.IO.SymlinksResolveAction symlinkResolveAction, object userToken) {
			return base.MoveFilesAsync(sourcePath, destPath, forceOperation, fileConflictAction, symlinkResolveAction, userToken);
		}
		#endregion
	}
}
