/*
 * Routes each IFileSystem member declared here for Sftp to the FileSystem base class. Every method
 * is an explicit interface implementation whose body is a single call to the base method with the
 * same name, passing the same arguments in the same order. Because the calls use base, they bind
 * non-virtually to FileSystem's version, so an override of one of these methods in Sftp or in a
 * subclass is not reached through an IFileSystem reference. Being explicit, these members are
 * visible only when the object is typed as IFileSystem; calls made on an Sftp-typed variable
 * resolve to the class's own accessible members instead. No state is read or written here, and no
 * call order is imposed beyond what the base methods themselves require.
 */
using System;
using System.Collections;
using System.IO;

using ComponentPro;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Transfers files with the Secure File Transfer Protocol (SFTP).
    /// </summary>
    public partial class Sftp :
        ComponentPro.IO.FileSystem,
        IRemoteFileSystem,
        IFileSystem,
        IDisposable,
        ISecureShellClient
    {
		#region IFileSystem CopyToAsync

		/// <summary>
		/// This is the fullest overload of the file-to-file copy family, which has fifteen
		/// CopyToAsync forwarders in all. Offsets and length go to the base exactly as given. For
		/// example, sourceOffset 1024, destinationOffset 0 and length 4096 arrive at
		/// FileSystem.CopyToAsync as 1024, 0 and 4096. Nothing here clamps, checks or converts
		/// them, so range and null rules are the base's. The callback's type argument is long,
		/// which matches the ExtendedAsyncResult&lt;long&gt; that is returned.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.CopyToAsync(sourceFile, sourceOffset, destinationFile, destinationOffset, length, callback, userState);
		}

		/// <summary>
		/// This overload drops the completion delegate and forwards only userState. The compiler
		/// picks the base overload from this exact argument list, so removing or reordering an
		/// argument here would bind to a different base overload or fail to compile.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length, object userState)
		{
			return base.CopyToAsync(sourceFile, sourceOffset, destinationFile, destinationOffset, length, userState);
		}

		/// <summary>
		/// This is the shortest file-to-file form. Neither callback nor userState is passed, so
		/// whatever the five-argument base overload does without them applies to interface callers
		/// too.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length)
		{
			return base.CopyToAsync(sourceFile, sourceOffset, destinationFile, destinationOffset, length);
		}

		/// <summary>
		/// The copy goes from an AbstractFileInfo into another file system given as
		/// destinationSystem plus destinationPath. The parameter is typed as the FileSystem base
		/// class, so any subclass instance, including another Sftp, is accepted. The path string is
		/// handed over as is, with no joining or normalising at this level.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, ComponentPro.IO.FileSystem destinationSystem, string destinationPath, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.CopyToAsync(sourceFile, sourceOffset, destinationSystem, destinationPath, destinationOffset, length, callback, userState);
		}

		/// <summary>
		/// This is the cross-system copy with userState but no callback. The argument order matches
		/// the eight-argument form minus the delegate, and the base overload is chosen from that
		/// shape.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, ComponentPro.IO.FileSystem destinationSystem, string destinationPath, long destinationOffset, long length, object userState)
		{
			return base.CopyToAsync(sourceFile, sourceOffset, destinationSystem, destinationPath, destinationOffset, length, userState);
		}

		/// <summary>
		/// This is the cross-system copy with neither callback nor userState. All six remaining
		/// arguments reach the base unaltered.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, ComponentPro.IO.FileSystem destinationSystem, string destinationPath, long destinationOffset, long length)
		{
			return base.CopyToAsync(sourceFile, sourceOffset, destinationSystem, destinationPath, destinationOffset, length);
		}

		/// <summary>
		/// The cross-system copy repeats here with the source given as a path string rather than an
		/// AbstractFileInfo. The string is passed on unresolved, so looking it up is left to the
		/// base.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, ComponentPro.IO.FileSystem destinationSystem, string destinationPath, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.CopyToAsync(sourcePath, sourceOffset, destinationSystem, destinationPath, destinationOffset, length, callback, userState);
		}

		/// <summary>
		/// This is the path-sourced cross-system copy carrying userState only. Offsets and length
		/// are forwarded without any check against each other.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, ComponentPro.IO.FileSystem destinationSystem, string destinationPath, long destinationOffset, long length, object userState)
		{
			return base.CopyToAsync(sourcePath, sourceOffset, destinationSystem, destinationPath, destinationOffset, length, userState);
		}

		/// <summary>
		/// This is the path-sourced cross-system copy with no asynchronous extras. Both the source
		/// path and the destination path are forwarded verbatim.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, ComponentPro.IO.FileSystem destinationSystem, string destinationPath, long destinationOffset, long length)
		{
			return base.CopyToAsync(sourcePath, sourceOffset, destinationSystem, destinationPath, destinationOffset, length);
		}

		/// <summary>
		/// The copy writes into a caller-supplied Stream. Nothing in this method opens, positions,
		/// flushes or closes the stream. destinationOffset is forwarded as a number and is not
		/// applied to the stream's Position here.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, Stream destinationStream, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, length, callback, userState);
		}

		/// <summary>
		/// This is the stream-destination copy with userState only. The Stream reference and the
		/// offsets reach the base unchanged.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, Stream destinationStream, long destinationOffset, long length, object userState)
		{
			return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, length, userState);
		}

		/// <summary>
		/// This is the stream-destination copy with no callback or userState. It returns the base's
		/// ExtendedAsyncResult&lt;long&gt; directly.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, Stream destinationStream, long destinationOffset, long length)
		{
			return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, length);
		}

		/// <summary>
		/// This is the stream-destination copy with the source named by a path string. It pairs
		/// with the AbstractFileInfo-sourced overloads just above, and the only difference is the
		/// source parameter's type.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, Stream destinationStream, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.CopyToAsync(sourcePath, sourceOffset, destinationStream, destinationOffset, length, callback, userState);
		}

		/// <summary>
		/// This is the path-to-stream copy with userState only. The path is not validated or
		/// resolved before the base call.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, Stream destinationStream, long destinationOffset, long length, object userState)
		{
			return base.CopyToAsync(sourcePath, sourceOffset, destinationStream, destinationOffset, length, userState);
		}

		/// <summary>
		/// This is the last CopyToAsync overload: path to stream, with no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, Stream destinationStream, long destinationOffset, long length)
		{
			return base.CopyToAsync(sourcePath, sourceOffset, destinationStream, destinationOffset, length);
		}

		#endregion

		#region IFileSystem CopyFromAsync

		/// <summary>
		/// CopyFromAsync reverses the direction, so data is read from sourceStream into a
		/// destination. These first overloads take no offsets or length, so how much of the stream
		/// is used and from where is decided entirely by the base. There are twelve CopyFromAsync
		/// forwarders in total.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, AbstractFileInfo destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.CopyFromAsync(sourceStream, destinationFile, callback, userState);
		}

		/// <summary>
		/// This is the whole-stream copy into an AbstractFileInfo, carrying userState without a
		/// callback.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, AbstractFileInfo destinationFile, object userState)
		{
			return base.CopyFromAsync(sourceStream, destinationFile, userState);
		}

		/// <summary>
		/// This is the whole-stream copy into an AbstractFileInfo with only the two required
		/// arguments.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, AbstractFileInfo destinationFile)
		{
			return base.CopyFromAsync(sourceStream, destinationFile);
		}

		/// <summary>
		/// The offset-aware variant lets the caller pick where reading starts in sourceStream,
		/// where writing starts in destinationFile, and how much to move. For example, sourceOffset
		/// 0, destinationOffset 512 and length 2048 are passed through as 0, 512 and 2048 with no
		/// adjustment.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, length, callback, userState);
		}

		/// <summary>
		/// This is the offset-aware copy into an AbstractFileInfo with userState only.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length, object userState)
		{
			return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, length, userState);
		}

		/// <summary>
		/// This is the offset-aware copy into an AbstractFileInfo with no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length)
		{
			return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, length);
		}

		/// <summary>
		/// The destination here is a path string instead of an AbstractFileInfo. It is whole-stream
		/// again, because there are no offset or length parameters.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, string destinationPath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.CopyFromAsync(sourceStream, destinationPath, callback, userState);
		}

		/// <summary>
		/// This is the whole-stream copy to a path with userState only.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, string destinationPath, object userState)
		{
			return base.CopyFromAsync(sourceStream, destinationPath, userState);
		}

		/// <summary>
		/// This is the whole-stream copy to a path with only the stream and the path.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, string destinationPath)
		{
			return base.CopyFromAsync(sourceStream, destinationPath);
		}

		/// <summary>
		/// This is the offset-aware copy to a path string. It mirrors the AbstractFileInfo version,
		/// with offsets and length passed through untouched.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, string destinationPath, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.CopyFromAsync(sourceStream, sourceOffset, destinationPath, destinationOffset, length, callback, userState);
		}

		/// <summary>
		/// This is the offset-aware copy to a path with userState only.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, string destinationPath, long destinationOffset, long length, object userState)
		{
			return base.CopyFromAsync(sourceStream, sourceOffset, destinationPath, destinationOffset, length, userState);
		}

		/// <summary>
		/// This is the last CopyFromAsync overload: offsets and length to a path, with no callback
		/// or userState.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, string destinationPath, long destinationOffset, long length)
		{
			return base.CopyFromAsync(sourceStream, sourceOffset, destinationPath, destinationOffset, length);
		}

		#endregion

		#region IFileSystem DeleteDirectory

		/// <summary>
		/// This delete is synchronous, unlike the Async regions around it. The caller waits until
		/// the base call returns its FileSystemTransferStatistics, and that object is handed back
		/// unchanged.
		/// </summary>
		FileSystemTransferStatistics IFileSystem.DeleteDirectory(string path, bool recursive)
		{
			return base.DeleteDirectory(path, recursive);
		}

		/// <summary>
		/// This variant adds a SearchCondition filter. The filter object is forwarded as is, so how
		/// it selects entries is determined by the base.
		/// </summary>
		FileSystemTransferStatistics IFileSystem.DeleteDirectory(string path, bool recursive, SearchCondition searchCondition)
		{
			return base.DeleteDirectory(path, recursive, searchCondition);
		}

		/// <summary>
		/// This variant filters with a searchPattern string instead of a SearchCondition. It is a
		/// separate overload, and the base overload taking a string is the one called.
		/// </summary>
		FileSystemTransferStatistics IFileSystem.DeleteDirectory(string path, bool recursive, string searchPattern)
		{
			return base.DeleteDirectory(path, recursive, searchPattern);
		}

		#endregion

		#region IFileSystem GetDirectorySizeAsync

		/// <summary>
		/// The directory-size family has twelve forwarders. It narrows step by step from a
		/// SearchCondition filter, to a searchPattern string, to recursive only, to path only. Each
		/// step has three forms: callback plus userState, userState alone, and neither. This is the
		/// SearchCondition form with a callback typed for the long result.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.GetDirectorySizeAsync(path, recursive, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the SearchCondition size query with userState but no callback.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, SearchCondition searchCondition, object userState)
		{
			return base.GetDirectorySizeAsync(path, recursive, searchCondition, userState);
		}

		/// <summary>
		/// This is the SearchCondition size query with no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, SearchCondition searchCondition)
		{
			return base.GetDirectorySizeAsync(path, recursive, searchCondition);
		}

		/// <summary>
		/// This is the size query filtered by a searchPattern string, with callback and userState.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, string searchPattern, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.GetDirectorySizeAsync(path, recursive, searchPattern, callback, userState);
		}

		/// <summary>
		/// This is the pattern-filtered size query with userState only.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, string searchPattern, object userState)
		{
			return base.GetDirectorySizeAsync(path, recursive, searchPattern, userState);
		}

		/// <summary>
		/// This is the pattern-filtered size query with no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, string searchPattern)
		{
			return base.GetDirectorySizeAsync(path, recursive, searchPattern);
		}

		/// <summary>
		/// This size query takes no filter argument, only the recursive flag, plus callback and
		/// userState.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.GetDirectorySizeAsync(path, recursive, callback, userState);
		}

		/// <summary>
		/// This is the unfiltered recursive-flag size query with userState only.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, object userState)
		{
			return base.GetDirectorySizeAsync(path, recursive, userState);
		}

		/// <summary>
		/// This is the unfiltered recursive-flag size query with just path and recursive.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive)
		{
			return base.GetDirectorySizeAsync(path, recursive);
		}

		/// <summary>
		/// This size query passes only path. Recursion and filtering are left to the base overload
		/// that accepts path, callback and userState.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return base.GetDirectorySizeAsync(path, callback, userState);
		}

		/// <summary>
		/// This is the path-only size query with userState.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path, object userState)
		{
			return base.GetDirectorySizeAsync(path, userState);
		}

		/// <summary>
		/// This is the smallest size-query form: a path and nothing else.
		/// </summary>
		ExtendedAsyncResult<long> IFileSystem.GetDirectorySizeAsync(string path)
		{
			return base.GetDirectorySizeAsync(path);
		}

		#endregion

		#region IFileSystem DeleteDirectoryAsync

		/// <summary>
		/// The asynchronous directory delete has eighteen forwarders. This fullest one carries
		/// deleteDirectory as well as a RecursionMode, removeEmptyDirectories and a
		/// SearchCondition. The two booleans sit in adjacent positions, so swapping them at a call
		/// site still compiles.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool deleteDirectory, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteDirectoryAsync(path, deleteDirectory, recursion, removeEmptyDirectories, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the fullest delete with userState but no callback.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool deleteDirectory, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, object userState)
		{
			return base.DeleteDirectoryAsync(path, deleteDirectory, recursion, removeEmptyDirectories, searchCondition, userState);
		}

		/// <summary>
		/// This is the fullest delete with no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool deleteDirectory, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition)
		{
			return base.DeleteDirectoryAsync(path, deleteDirectory, recursion, removeEmptyDirectories, searchCondition);
		}

		/// <summary>
		/// A plain recursive flag takes the place of RecursionMode and the other options. This
		/// overload carries callback and userState.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteDirectoryAsync(path, recursive, callback, userState);
		}

		/// <summary>
		/// This is the recursive-flag delete with userState only.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, object userState)
		{
			return base.DeleteDirectoryAsync(path, recursive, userState);
		}

		/// <summary>
		/// This is the recursive-flag delete with just path and recursive.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive)
		{
			return base.DeleteDirectoryAsync(path, recursive);
		}

		/// <summary>
		/// The recursive flag is combined with a SearchCondition filter here, and the callback is
		/// typed for FileSystemTransferStatistics.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteDirectoryAsync(path, recursive, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the recursive-flag delete with a SearchCondition and userState.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, SearchCondition searchCondition, object userState)
		{
			return base.DeleteDirectoryAsync(path, recursive, searchCondition, userState);
		}

		/// <summary>
		/// This is the recursive-flag delete with a SearchCondition and no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, SearchCondition searchCondition)
		{
			return base.DeleteDirectoryAsync(path, recursive, searchCondition);
		}

		/// <summary>
		/// The recursive flag is combined with a searchPattern string here rather than a
		/// SearchCondition.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteDirectoryAsync(path, recursive, searchPattern, callback, userState);
		}

		/// <summary>
		/// This is the pattern-filtered delete with userState only.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, string searchPattern, object userState)
		{
			return base.DeleteDirectoryAsync(path, recursive, searchPattern, userState);
		}

		/// <summary>
		/// This is the pattern-filtered delete with no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, string searchPattern)
		{
			return base.DeleteDirectoryAsync(path, recursive, searchPattern);
		}

		/// <summary>
		/// This delete uses RecursionMode without the deleteDirectory flag, so that choice is left
		/// to the base overload of this shape.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteDirectoryAsync(path, recursion, removeEmptyDirectories, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the RecursionMode delete without deleteDirectory, carrying userState only.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, object userState)
		{
			return base.DeleteDirectoryAsync(path, recursion, removeEmptyDirectories, searchCondition, userState);
		}

		/// <summary>
		/// This is the RecursionMode delete without deleteDirectory and without asynchronous
		/// extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition)
		{
			return base.DeleteDirectoryAsync(path, recursion, removeEmptyDirectories, searchCondition);
		}

		/// <summary>
		/// This delete passes only path plus the asynchronous pair. Every other option is left to
		/// the base overload.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteDirectoryAsync(path, callback, userState);
		}

		/// <summary>
		/// This is the path-only delete with userState.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, object userState)
		{
			return base.DeleteDirectoryAsync(path, userState);
		}

		/// <summary>
		/// This is the smallest delete form: a path and nothing else.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path)
		{
			return base.DeleteDirectoryAsync(path);
		}

		#endregion

		#region IFileSystem DeleteFilesAsync

		/// <summary>
		/// The DeleteFilesAsync family has thirty-three forwarders. Several of them take a
		/// non-generic IEnumerable, so its elements are typed as object. Which element types are
		/// accepted, and what an empty sequence does, are decided by the base. This fullest
		/// list-based form includes deleteDirectories.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable files, bool deleteDirectories, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(files, deleteDirectories, recursion, removeEmptyDirectories, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the list-based delete with deleteDirectories and userState only.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable files, bool deleteDirectories, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, object userState)
		{
			return base.DeleteFilesAsync(files, deleteDirectories, recursion, removeEmptyDirectories, searchCondition, userState);
		}

		/// <summary>
		/// This is the list-based delete with deleteDirectories and no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable files, bool deleteDirectories, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition)
		{
			return base.DeleteFilesAsync(files, deleteDirectories, recursion, removeEmptyDirectories, searchCondition);
		}

		/// <summary>
		/// The list-based delete here omits deleteDirectories and keeps recursion,
		/// removeEmptyDirectories and SearchCondition.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable files, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(files, recursion, removeEmptyDirectories, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the list-based delete without deleteDirectories, carrying userState only.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable files, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, object userState)
		{
			return base.DeleteFilesAsync(files, recursion, removeEmptyDirectories, searchCondition, userState);
		}

		/// <summary>
		/// This is the list-based delete without deleteDirectories and without asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable files, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition)
		{
			return base.DeleteFilesAsync(files, recursion, removeEmptyDirectories, searchCondition);
		}

		/// <summary>
		/// This form takes a single path string in place of the files sequence, with RecursionMode
		/// and a filter.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(path, recursion, removeEmptyDirectories, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the path-based delete with RecursionMode and userState only.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, object userState)
		{
			return base.DeleteFilesAsync(path, recursion, removeEmptyDirectories, searchCondition, userState);
		}

		/// <summary>
		/// This is the path-based delete with RecursionMode and no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition)
		{
			return base.DeleteFilesAsync(path, recursion, removeEmptyDirectories, searchCondition);
		}

		/// <summary>
		/// A boolean recursive flag takes the place of RecursionMode here. It is followed by
		/// removeEmptyDirectories, so the two adjacent booleans must be kept in this order.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool removeEmptyDirectories, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(path, recursive, removeEmptyDirectories, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the recursive-flag delete with removeEmptyDirectories, a SearchCondition and
		/// userState.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool removeEmptyDirectories, SearchCondition searchCondition, object userState)
		{
			return base.DeleteFilesAsync(path, recursive, removeEmptyDirectories, searchCondition, userState);
		}

		/// <summary>
		/// This is the recursive-flag delete with removeEmptyDirectories and a SearchCondition, and
		/// no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool removeEmptyDirectories, SearchCondition searchCondition)
		{
			return base.DeleteFilesAsync(path, recursive, removeEmptyDirectories, searchCondition);
		}

		/// <summary>
		/// This overload drops the SearchCondition and keeps both booleans plus callback and
		/// userState.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool removeEmptyDirectories, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(path, recursive, removeEmptyDirectories, callback, userState);
		}

		/// <summary>
		/// This is the two-boolean delete with userState only.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool removeEmptyDirectories, object userState)
		{
			return base.DeleteFilesAsync(path, recursive, removeEmptyDirectories, userState);
		}

		/// <summary>
		/// This is the two-boolean delete with no filter and no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool removeEmptyDirectories)
		{
			return base.DeleteFilesAsync(path, recursive, removeEmptyDirectories);
		}

		/// <summary>
		/// This overload drops removeEmptyDirectories and keeps recursive with a SearchCondition.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(path, recursive, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the recursive delete with a SearchCondition and userState.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, SearchCondition searchCondition, object userState)
		{
			return base.DeleteFilesAsync(path, recursive, searchCondition, userState);
		}

		/// <summary>
		/// This is the recursive delete with a SearchCondition and nothing else.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, SearchCondition searchCondition)
		{
			return base.DeleteFilesAsync(path, recursive, searchCondition);
		}

		/// <summary>
		/// The recursive delete is filtered here by a searchPattern string instead of a
		/// SearchCondition.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(path, recursive, searchPattern, callback, userState);
		}

		/// <summary>
		/// This is the pattern-filtered file delete with userState only.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, string searchPattern, object userState)
		{
			return base.DeleteFilesAsync(path, recursive, searchPattern, userState);
		}

		/// <summary>
		/// This is the pattern-filtered file delete with no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, string searchPattern)
		{
			return base.DeleteFilesAsync(path, recursive, searchPattern);
		}

		/// <summary>
		/// This overload passes only path and the recursive flag plus callback and userState.
		/// Filtering is left to the base overload.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(path, recursive, callback, userState);
		}

		/// <summary>
		/// This is the recursive-flag file delete with userState.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, object userState)
		{
			return base.DeleteFilesAsync(path, recursive, userState);
		}

		/// <summary>
		/// This is the recursive-flag file delete with just path and recursive.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive)
		{
			return base.DeleteFilesAsync(path, recursive);
		}

		/// <summary>
		/// A baseDirectory string accompanies the files sequence here, and the
		/// MultiFileOperationOptions object is forwarded as one unit instead of separate option
		/// arguments.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string baseDirectory, IEnumerable files, bool deleteDirectories, MultiFileOperationOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(baseDirectory, files, deleteDirectories, options, callback, userState);
		}

		/// <summary>
		/// This is the options-object delete with userState only.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string baseDirectory, IEnumerable files, bool deleteDirectories, MultiFileOperationOptions options, object userState)
		{
			return base.DeleteFilesAsync(baseDirectory, files, deleteDirectories, options, userState);
		}

		/// <summary>
		/// This is the options-object delete with no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string baseDirectory, IEnumerable files, bool deleteDirectories, MultiFileOperationOptions options)
		{
			return base.DeleteFilesAsync(baseDirectory, files, deleteDirectories, options);
		}

		/// <summary>
		/// This overload takes baseDirectory and files with the individual options spelled out,
		/// including deleteDirectories.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string baseDirectory, IEnumerable files, bool deleteDirectories, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(baseDirectory, files, deleteDirectories, recursion, removeEmptyDirectories, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the baseDirectory delete with spelled-out options and userState.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string baseDirectory, IEnumerable files, bool deleteDirectories, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, object userState)
		{
			return base.DeleteFilesAsync(baseDirectory, files, deleteDirectories, recursion, removeEmptyDirectories, searchCondition, userState);
		}

		/// <summary>
		/// This is the baseDirectory delete with spelled-out options and no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string baseDirectory, IEnumerable files, bool deleteDirectories, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition)
		{
			return base.DeleteFilesAsync(baseDirectory, files, deleteDirectories, recursion, removeEmptyDirectories, searchCondition);
		}

		/// <summary>
		/// This is the baseDirectory delete without deleteDirectories, keeping recursion,
		/// removeEmptyDirectories and SearchCondition.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string baseDirectory, IEnumerable files, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return base.DeleteFilesAsync(baseDirectory, files, recursion, removeEmptyDirectories, searchCondition, callback, userState);
		}

		/// <summary>
		/// This is the baseDirectory delete without deleteDirectories, carrying userState only.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string baseDirectory, IEnumerable files, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition, object userState)
		{
			return base.DeleteFilesAsync(baseDirectory, files, recursion, removeEmptyDirectories, searchCondition, userState);
		}

		/// <summary>
		/// This is the last DeleteFilesAsync overload: baseDirectory and files with the three
		/// options and no asynchronous extras.
		/// </summary>
		ExtendedAsyncResult<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string baseDirectory, IEnumerable files, RecursionMode recursion, bool removeEmptyDirectories, SearchCondition searchCondition)
		{
			return base.DeleteFilesAsync(baseDirectory, files, recursion, removeEmptyDirectories, searchCondition);
		}

		#endregion

		#region IFileSystem Other Members

		/// <summary>
		/// This is a synchronous size query taking only a path. The long comes straight back from
		/// the base.
		/// </summary>
		long IFileSystem.GetDirectorySize(string path)
		{
			return base.GetDirectorySize(path);
		}

		/// <summary>
		/// This method returns nothing to the caller, so whatever Synchronize reports or changes
		/// happens inside the base call. The arguments are passed in the same order: source,
		/// destination, recursive, then options.
		/// </summary>
		void IFileSystem.Synchronize(string sourceDirectory, string destinationDirectory, bool recursive, SyncOptions options)
		{
			base.Synchronize(sourceDirectory, destinationDirectory, recursive, options);
		}

		#endregion
	}
}
