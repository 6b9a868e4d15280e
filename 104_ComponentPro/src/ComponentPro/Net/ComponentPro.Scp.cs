/*
 * Adapts the Scp partial class to the IFileSystem interface through explicit implementations that
 * do no work of their own. Each MoveFilesAsync overload passes its arguments unchanged to the
 * FileSystem base class, and each interface property and event hands off to the same-named member
 * on the class itself. Because these members are explicit, callers reach them only through an
 * IFileSystem reference, while code holding an Scp sees the class's own members. The file also
 * declares a private enum and three static character arrays, all set once at type initialization.
 */
using System;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	#region Class types
	public partial class Scp : ComponentPro.IO.FileSystem, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
	{
		#region Asynchronous methods
		/// <summary>
		/// Calling through base binds directly to the FileSystem implementation, so an override of
		/// MoveFilesAsync declared on Scp would not be reached from this interface path; the task
		/// returned is the base task itself, not a wrapper.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string sourcePath, string targetPath, bool recursive, FileExistsResolveAction action, SymlinksResolveAction symlinksBehavior)
		{
			return base.MoveFilesAsync(sourcePath, targetPath, recursive, action, symlinksBehavior);
		}
		/// <summary>
		/// The completion handler and state object are forwarded as given, so the base operation
		/// receives whatever the interface caller supplied.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string sourceFileSpec, string targetFileSpec, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> useroperationcompleted, object userOperationCompletedState)
		{
			return base.MoveFilesAsync(sourceFileSpec, targetFileSpec, condition, useroperationcompleted, userOperationCompletedState);
		}
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string sourceFileSpec, string targetFileSpec, SearchCondition condition, object userOperationCompletedState)
		{
			return base.MoveFilesAsync(sourceFileSpec, targetFileSpec, condition, userOperationCompletedState);
		}
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string sourceFileSpec, string targetFileSpec, SearchCondition condition)
		{
			return base.MoveFilesAsync(sourceFileSpec, targetFileSpec, condition);
		}
		/// <summary>
		/// These string targetFilter overloads mirror the SearchCondition ones above and differ
		/// only in how files are selected.
		/// </summary>
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string sourceFileSpec, string targetFileSpec, string targetFilter, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> useroperationcompleted, object userOperationCompletedState)
		{
			return base.MoveFilesAsync(sourceFileSpec, targetFileSpec, targetFilter, useroperationcompleted, userOperationCompletedState);
		}
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string sourceFileSpec, string targetFileSpec, string targetFilter, object userOperationCompletedState)
		{
			return base.MoveFilesAsync(sourceFileSpec, targetFileSpec, targetFilter, userOperationCompletedState);
		}
		System.Threading.Tasks.Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string sourceFileSpec, string targetFileSpec, string targetFilter)
		{
			return base.MoveFilesAsync(sourceFileSpec, targetFileSpec, targetFilter);
		}
		#endregion

		#region Implicit implementations of interface IFileSystem
		/// <summary>
		/// UniqueId is read-only through the interface, while ProgressInterval below also allows
		/// writes.
		/// </summary>
		int IFileSystem.UniqueId
		{
			get { return UniqueId; }
		}
		/// <summary>
		/// Both accessors use the class's ProgressInterval, so a value set through IFileSystem is
		/// the value read back on Scp directly, and the reverse.
		/// </summary>
		int IFileSystem.ProgressInterval
		{
			get { return ProgressInterval; }
			set { ProgressInterval = value; }
		}
		/// <summary>
		/// Each event accessor adds or removes the handler on the class's own event, so handlers
		/// subscribed through the interface and handlers subscribed on Scp share one invocation
		/// list. A handler can be removed through either path, as long as the same delegate is
		/// passed.
		/// </summary>
		event TransferConfirmEventHandler IFileSystem.TransferConfirm
		{
			add { TransferConfirm += value; }
			remove { TransferConfirm -= value; }
		}
		event System.ComponentModel.AsyncCompletedEventHandler IFileSystem.CreateDirectoryCompleted
		{
			add { CreateDirectoryCompleted += value; }
			remove { CreateDirectoryCompleted -= value; }
		}
		event System.ComponentModel.AsyncCompletedEventHandler IFileSystem.SetCurrentDirectoryCompleted
		{
			add { SetCurrentDirectoryCompleted += value; }
			remove { SetCurrentDirectoryCompleted -= value; }
		}
		event ExtendedAsyncCompletedEventHandler<string> IFileSystem.GetCurrentDirectoryCompleted
		{
			add { GetCurrentDirectoryCompleted += value; }
			remove { GetCurrentDirectoryCompleted -= value; }
		}
		event ExtendedAsyncCompletedEventHandler<bool> IFileSystem.DirectoryExistsCompleted
		{
			add { DirectoryExistsCompleted += value; }
			remove { DirectoryExistsCompleted -= value; }
		}
		event ExtendedAsyncCompletedEventHandler<bool> IFileSystem.FileExistsCompleted
		{
			add { FileExistsCompleted += value; }
			remove { FileExistsCompleted -= value; }
		}
		event ExtendedAsyncCompletedEventHandler<long> IFileSystem.GetFileLengthCompleted
		{
			add { GetFileLengthCompleted += value; }
			remove { GetFileLengthCompleted -= value; }
		}
		event ExtendedAsyncCompletedEventHandler<long> IFileSystem.CopyToCompleted
		{
			add { CopyToCompleted += value; }
			remove { CopyToCompleted -= value; }
		}
		event ExtendedAsyncCompletedEventHandler<long> IFileSystem.CopyFromCompleted
		{
			add { CopyFromCompleted += value; }
			remove { CopyFromCompleted -= value; }
		}
		event ExtendedAsyncCompletedEventHandler<long> IFileSystem.GetDirectorySizeCompleted
		{
			add { GetDirectorySizeCompleted += value; }
			remove { GetDirectorySizeCompleted -= value; }
		}
		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.DeleteFilesCompleted
		{
			add { DeleteFilesCompleted += value; }
			remove { DeleteFilesCompleted -= value; }
		}
		event System.ComponentModel.AsyncCompletedEventHandler IFileSystem.SynchronizeCompleted
		{
			add { SynchronizeCompleted += value; }
			remove { SynchronizeCompleted -= value; }
		}
		event ThreadsCompletedEventHandler IFileSystem.ThreadsCompleted
		{
			add { ThreadsCompleted += value; }
			remove { ThreadsCompleted -= value; }
		}
		event ThreadCompletedEventHandler IFileSystem.ThreadCompleted
		{
			add { ThreadCompleted += value; }
			remove { ThreadCompleted -= value; }
		}
		event FileSystemProgressEventHandler IFileSystem.Progress
		{
			add { Progress += value; }
			remove { Progress -= value; }
		}
		event ExtendedAsyncCompletedEventHandler<FileInfoCollection> IFileSystem.SearchCompleted
		{
			add { SearchCompleted += value; }
			remove { SearchCompleted -= value; }
		}
		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.MoveFilesCompleted
		{
			add { MoveFilesCompleted += value; }
			remove { MoveFilesCompleted -= value; }
		}
		#endregion Implicit implementations of interface IFileSystem

		/// <summary>
		/// A private enum with eleven members in declaration order, so their underlying int values
		/// run from 0 to 10.
		/// </summary>
		private enum c_R
		{
			A,
			B,
			C,
			D,
			E,
			F,
			G,
			H,
			J,
			K,
			M
		}
		/// <summary>
		/// Holds 33 characters in ascending code-point order; c_ETG repeats this list and appends
		/// one more entry, so every character in c_AFF is also in c_ETG.
		/// </summary>
		private static readonly char[] c_AFF = {
			'\x0000',
			'\x0001',
			'\x0002',
			'\x0003',
			'\x0004',
			'\x0005',
			'\x0006',
			'\x0007',
			'\x0008',
			'\x0009',
			'\x000a',
			'\x000b',
			'\x000c',
			'\x000d',
			'\x000e',
			'\x000f',
			'\x0010',
			'\x0011',
			'\x0012',
			'\x0013',
			'\x0014',
			'\x0015',
			'\x0016',
			'\x0017',
			'\x0018',
			'\x0019',
			'\x001a',
			'\x001b',
			'\x001c',
			'\x001d',
			'\x001e',
			'\x001f',
			'\x005c'
		};
		/// <summary>
		/// Holds 34 characters: the 33 of c_AFF in the same order, then one extra at the end. Being
		/// static readonly fixes the array reference, not its elements.
		/// </summary>
		private static readonly char[] c_ETG = {
			'\x0000',
			'\x0001',
			'\x0002',
			'\x0003',
			'\x0004',
			'\x0005',
			'\x0006',
			'\x0007',
			'\x0008',
			'\x0009',
			'\x000a',
			'\x000b',
			'\x000c',
			'\x000d',
			'\x000e',
			'\x000f',
			'\x0010',
			'\x0011',
			'\x0012',
			'\x0013',
			'\x0014',
			'\x0015',
			'\x0016',
			'\x0017',
			'\x0018',
			'\x0019',
			'\x001a',
			'\x001b',
			'\x001c',
			'\x001d',
			'\x001e',
			'\x001f',
			'\x005c',
			'\x002f'
		};
		/// <summary>
		/// Filled once, when the type is initialized, from the running platform's list of invalid
		/// file name characters, so its contents and length depend on the operating system rather
		/// than being fixed like the two arrays above.
		/// </summary>
		private static readonly char[] c_FTG = System.IO.Path.GetInvalidFileNameChars();
	}
	#endregion
}
