/*
 * Routes each IFileSystem member listed here for the Ftp class to the FileSystem base class. Each
 * explicit interface method passes its arguments, in the same order and unchanged, to the base
 * overload with the identical parameter list. It returns that result as is, so listing, renaming,
 * timestamp, checksum, copy, size and delete behaviour reached through an IFileSystem reference is
 * the base behaviour. The calls use base., so they bind to FileSystem's own overloads even if Ftp
 * overrides them. None of these methods is async, so an exception the base throws before handing
 * back a task reaches the caller directly, not inside the task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a Ftp component.
    /// </summary>
    public partial class Ftp : FileSystem, IRemoteFileSystem, IFileSystem
    {
        #region IFileSystem implementation

        /// <summary>
        /// Explicit implementation, so it can only be reached through an IFileSystem reference;
        /// code holding an Ftp variable calls the public FileSystem member instead. The
        /// SearchCondition is handed over unchanged, including null, and any filtering it implies
        /// is the base's work.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(SearchCondition condition)
        {
            // Returns the base's task object itself, not a wrapper, so awaiting or inspecting it
            // observes the base operation directly.
            return base.ListDirectoryAsync(condition);
        }

        /// <summary>
        /// Fullest ListNameAsync form: path, condition, completion handler and user state all go to
        /// the base overload of the same shape. The shorter overloads below do not funnel into this
        /// one; each picks its own base overload, so a change here affects only callers that use
        /// this exact argument list.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string path, SearchCondition condition, ExtendedAsyncCompletedEventHandler<string[]> completedHandler, Object userState)
        {
            return base.ListNameAsync(path, condition, completedHandler, userState);
        }

        /// <summary>
        /// Same as the form above but without a completion handler; whatever runs, if anything,
        /// when the task finishes is decided by the base overload.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string path, SearchCondition condition, object userState)
        {
            return base.ListNameAsync(path, condition, userState);
        }

        /// <summary>
        /// Bare path and condition; neither value is checked here before it reaches the base.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string path, SearchCondition condition)
        {
            return base.ListNameAsync(path, condition);
        }

        /// <summary>
        /// Path-only variants start here. With no SearchCondition argument, any default filter is
        /// chosen inside the base overload, not by this class.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string path, ExtendedAsyncCompletedEventHandler<string[]> completedHandler, Object userState)
        {
        	return base.ListNameAsync(path, completedHandler, userState);
        }

        /// <summary>
        /// userState is carried through as opaque caller data; nothing in this class reads it.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string path, object userState)
        {
        	return base.ListNameAsync(path, userState);
        }

        /// <summary>
        /// Single-argument form; a null or empty path reaches the base exactly as given.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string path)
        {
        	return base.ListNameAsync(path);
        }

        /// <summary>
        /// No path argument: the directory that gets listed is chosen inside the base overload,
        /// since nothing here supplies one.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(ExtendedAsyncCompletedEventHandler<string[]> completedHandler, Object userState)
        {
        	return base.ListNameAsync(completedHandler, userState);
        }

        Task<string[]> IFileSystem.ListNameAsync(object userState)
        {
        	return base.ListNameAsync(userState);
        }

        /// <summary>
        /// Parameterless form. Like the others, it keeps no state between calls, so repeated calls
        /// are independent as far as this class is concerned.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync()
        {
        	return base.ListNameAsync();
        }

        /// <summary>
        /// Default values written on an explicit interface implementation are never used, because
        /// the method can only be called through IFileSystem. Callers get the defaults declared on
        /// the interface, so editing the nulls here changes nothing.
        /// </summary>
        Task IFileSystem.RenameAsync(string oldPath, string newPath, AsyncCompletedEventHandler completedHandler = null, object userState = null)
        {
            // oldPath and newPath keep their order. Both are strings, so swapping them would still
            // compile and would reverse the rename.
            return base.RenameAsync(oldPath, newPath, completedHandler, userState);
        }

        /// <summary>
        /// Rename without a completion handler; the user state passes straight through.
        /// </summary>
        Task IFileSystem.RenameAsync(string oldPath, string newPath, object userState)
        {
            return base.RenameAsync(oldPath, newPath, userState);
        }

        /// <summary>
        /// Two-path rename; no existence or format check happens before the base runs.
        /// </summary>
        Task IFileSystem.RenameAsync(string oldPath, string newPath)
        {
            return base.RenameAsync(oldPath, newPath);
        }

        /// <summary>
        /// The DateTime is passed without conversion, so its Kind and any time zone handling are
        /// left to the base. The defaults in this signature have no effect, for the same reason as
        /// on RenameAsync.
        /// </summary>
        Task IFileSystem.SetLastWriteTimeAsync(string path, DateTime date, AsyncCompletedEventHandler completedHandler = null, object userState = null)
        {
            return base.SetLastWriteTimeAsync(path, date, completedHandler, userState);
        }

        /// <summary>
        /// Timestamp update with user state only; the date value is forwarded unchanged.
        /// </summary>
        Task IFileSystem.SetLastWriteTimeAsync(string path, DateTime date, object userState)
        {
            return base.SetLastWriteTimeAsync(path, date, userState);
        }

        /// <summary>
        /// Shortest timestamp form; path and date go to the base overload of the same shape.
        /// </summary>
        Task IFileSystem.SetLastWriteTimeAsync(string path, DateTime date)
        {
            return base.SetLastWriteTimeAsync(path, date);
        }

        /// <summary>
        /// Gets the checksum of a file by the specified checksum type.
        /// </summary>
        /// <param name="type">Checksum type.</param>
        /// <param name="path">File path.</param>
        /// <param name="offset">The position in the file from where checksum begins to calculate.</param>
        /// <param name="size">The size in bytes of the file to calculate the checksum for.</param>
        /// <param name="completedHandler">The method to be invoked when the asynchronous method call is completed.</param>
        /// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous method call.</param>
        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type, string path, long offset = 0L, long size = -1L, ExtendedAsyncCompletedEventHandler<string> completedHandler = null, Object userState = null)
        {
            // No range checks happen here. A negative offset or a size past the end of the file
            // reaches the base untouched, and whatever the base does with it is the result. The 0L
            // and -1L written in this signature are ignored, because only the interface defaults
            // apply to callers.
            return base.GetFileChecksumAsync(type, path, offset, size, completedHandler, userState);
        }

        /// <summary>
        /// Gets the checksum of a file by the specified checksum type.
        /// </summary>
        /// <param name="type">Checksum type.</param>
        /// <param name="path">File path.</param>
        /// <param name="offset">The position in the file from where checksum begins to calculate.</param>
        /// <param name="size">The size in bytes of the file to calculate the checksum for.</param>
        /// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous method call.</param>
        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type, string path, long offset, long size, Object userState)
        {
            // Ranged checksum without a completion handler. type, path, offset and size keep their
            // positions; offset and size are both long, so exchanging them would compile and
            // change which bytes are covered.
            return base.GetFileChecksumAsync(type, path, offset, size, userState);
        }

        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type, string path, long offset, long size)
        {
            // Ranged checksum with no callback or state; the returned string is whatever the base
            // task produces.
            return base.GetFileChecksumAsync(type, path, offset, size);
        }

        /// <summary>
        /// Whole-file forms drop offset and size entirely, so the range used comes from the base
        /// overload's own choice, not from the values written on the fuller overload above.
        /// </summary>
        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type, string path, ExtendedAsyncCompletedEventHandler<string> completedHandler, Object userState)
        {
            return base.GetFileChecksumAsync(type, path, completedHandler, userState);
        }

        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type, string path, object userState)
        {
            // Whole-file checksum with user state; the checksum type selects the algorithm inside
            // the base, not here.
            return base.GetFileChecksumAsync(type, path, userState);
        }

        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type, string path)
        {
            // Minimal checksum call: type and path only.
            return base.GetFileChecksumAsync(type, path);
        }

        #region Copy* <File> to file system

        /// <summary>
        /// Copy out by file object. The source is an AbstractFileInfo, and the destination is
        /// another FileSystem plus a path in it. The Task&lt;long&gt; result comes straight from
        /// the base.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, FileSystem destinationFileSystem, string destinationFile, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyToAsync(sourceFile, destinationFileSystem, destinationFile, completedHandler, userState);
        }

        /// <summary>
        /// Same copy without a completion handler; nothing here checks that the destination file
        /// system is connected or non-null.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, FileSystem destinationFileSystem, string destinationFile, object userState)
        {
            return base.CopyToAsync(sourceFile, destinationFileSystem, destinationFile, userState);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, FileSystem destinationFileSystem, string destinationFile)
        {
            return base.CopyToAsync(sourceFile, destinationFileSystem, destinationFile);
        }

        /// <summary>
        /// String-path source variant of the same copy. The path is not resolved or validated
        /// before it reaches the base.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string sourceFile, FileSystem destinationFileSystem, string destinationFile, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyToAsync(sourceFile, destinationFileSystem, destinationFile, completedHandler, userState);
        }

        /// <summary>
        /// String-path copy with user state only.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string sourceFile, FileSystem destinationFileSystem, string destinationFile, object userState)
        {
            return base.CopyToAsync(sourceFile, destinationFileSystem, destinationFile, userState);
        }

        Task<long> IFileSystem.CopyToAsync(string sourceFile, FileSystem destinationFileSystem, string destinationFile)
        {
            return base.CopyToAsync(sourceFile, destinationFileSystem, destinationFile);
        }

        /// <summary>
        /// Ranged copy between two file objects. sourceOffset, destinationOffset and size keep
        /// their positions; for example, a call with 100, 0 and 50 reaches the base as exactly 100,
        /// 0 and 50.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long size, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFile, destinationOffset, size, completedHandler, userState);
        }

        /// <summary>
        /// Ranged copy without a handler; the three long values are forwarded in the same order.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long size, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFile, destinationOffset, size, userState);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long size)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFile, destinationOffset, size);
        }

        /// <summary>
        /// Ranged copy into another file system by path. destinationFilePath sits between the file
        /// system and destinationOffset in both signatures. The order must match the base overload,
        /// because all three offsets are long and a misplaced one would still compile.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, FileSystem destinationFileSystem, string destinationFilePath, long destinationOffset, long size, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFileSystem, destinationFilePath, destinationOffset, size, completedHandler, userState);
        }

        /// <summary>
        /// Same ranged copy with user state; no arithmetic is applied to the offsets or size.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, FileSystem destinationFileSystem, string destinationFilePath, long destinationOffset, long size, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFileSystem, destinationFilePath, destinationOffset, size, userState);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, FileSystem destinationFileSystem, string destinationFilePath, long destinationOffset, long size)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFileSystem, destinationFilePath, destinationOffset, size);
        }

        /// <summary>
        /// String-path source version of the ranged cross-file-system copy; the source path is
        /// passed as text, not as a file object.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string sourceFile, long sourceOffset, FileSystem destinationFileSystem, string destinationFilePath, long destinationOffset, long size, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFileSystem, destinationFilePath, destinationOffset, size, completedHandler, userState);
        }

        /// <summary>
        /// Ranged string-path copy with user state only.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string sourceFile, long sourceOffset, FileSystem destinationFileSystem, string destinationFilePath, long destinationOffset, long size, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFileSystem, destinationFilePath, destinationOffset, size, userState);
        }

        Task<long> IFileSystem.CopyToAsync(string sourceFile, long sourceOffset, FileSystem destinationFileSystem, string destinationFilePath, long destinationOffset, long size)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFileSystem, destinationFilePath, destinationOffset, size);
        }

        /// <summary>
        /// Ranged copy into a Stream. The stream is passed as is; nothing here opens, seeks,
        /// flushes or closes it, so its position and lifetime stay with the caller and the base.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, Stream destinationStream, long destinationOffset, long size, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, size, completedHandler, userState);
        }

        /// <summary>
        /// Stream-destination copy with user state; destinationOffset is forwarded as a number, and
        /// this code does not move the stream to it.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, Stream destinationStream, long destinationOffset, long size, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, size, userState);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long sourceOffset, Stream destinationStream, long destinationOffset, long size)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, size);
        }

        /// <summary>
        /// String-path source into a Stream; as in the file-object form, the stream is not touched
        /// here.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string sourceFile, long sourceOffset, Stream destinationStream, long destinationOffset, long size, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, size, completedHandler, userState);
        }

        Task<long> IFileSystem.CopyToAsync(string sourceFile, long sourceOffset, Stream destinationStream, long destinationOffset, long size, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, size, userState);
        }

        /// <summary>
        /// Shortest ranged copy into a stream: five arguments, no callback or state.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string sourceFile, long sourceOffset, Stream destinationStream, long destinationOffset, long size)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, size);
        }

        #endregion

        #region Copy* <Stream> into <File>

        /// <summary>
        /// Upload direction: data flows from sourceStream into a file on this file system. The
        /// stream is not read, rewound or disposed here.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, AbstractFileInfo destinationFile, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyFromAsync(sourceStream, destinationFile, completedHandler, userState);
        }

        /// <summary>
        /// Stream-to-file-object upload with user state only.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, AbstractFileInfo destinationFile, object userState)
        {
            return base.CopyFromAsync(sourceStream, destinationFile, userState);
        }

        /// <summary>
        /// Minimal stream-to-file-object upload; any range or length is chosen by the base
        /// overload.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, AbstractFileInfo destinationFile)
        {
            return base.CopyFromAsync(sourceStream, destinationFile);
        }

        /// <summary>
        /// Ranged upload. sourceOffset refers to the stream and destinationOffset to the file, so
        /// the two long values must not be exchanged, and the compiler would not catch it.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long size, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, size, completedHandler, userState);
        }

        /// <summary>
        /// Ranged upload with user state; size is forwarded without checking it against the
        /// stream's length.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long size, object userState)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, size, userState);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long size)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, size);
        }

        /// <summary>
        /// Upload into a file named by path. The string is handed over without normalisation, so
        /// relative or absolute handling is the base's.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, string destinationFile, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyFromAsync(sourceStream, destinationFile, completedHandler, userState);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, string destinationFile, object userState)
        {
            return base.CopyFromAsync(sourceStream, destinationFile, userState);
        }

        /// <summary>
        /// Minimal upload by path.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, string destinationFile)
        {
            return base.CopyFromAsync(sourceStream, destinationFile);
        }

        /// <summary>
        /// Ranged upload into a file named by path; the argument order matches the file-object form
        /// above, with the path in place of the AbstractFileInfo.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, string destinationFile, long destinationOffset, long size, ExtendedAsyncCompletedEventHandler<long> completedHandler = null, object userState = null)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, size, completedHandler, userState);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, string destinationFile, long destinationOffset, long size, object userState)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, size, userState);
        }

        /// <summary>
        /// Shortest ranged upload by path.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream sourceStream, long sourceOffset, string destinationFile, long destinationOffset, long size)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, size);
        }

        #endregion

        /// <summary>
        /// Synchronous counterpart: it blocks for as long as the base call takes and returns the
        /// statistics object the base produces.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.DeleteDirectory(string path, bool recursive)
        {
            return base.DeleteDirectory(path, recursive);
        }

        /// <summary>
        /// Synchronous delete filtered by a SearchCondition; the recursive flag and the condition
        /// are passed on together.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.DeleteDirectory(string path, bool recursive, SearchCondition condition)
        {
            return base.DeleteDirectory(path, recursive, condition);
        }

        /// <summary>
        /// Synchronous delete filtered by a string pattern instead of a SearchCondition; the
        /// pattern text is not parsed here.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.DeleteDirectory(string path, bool recursive, string searchPattern)
        {
            return base.DeleteDirectory(path, recursive, searchPattern);
        }

        /// <summary>
        /// GetDirectorySizeAsync comes in three families: SearchCondition filter, string pattern,
        /// and no filter. Each member forwards to the base overload with the identical parameter
        /// list, so the totals depend only on the base.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, SearchCondition condition, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, condition, completedHandler, userState);
        }

        /// <summary>
        /// SearchCondition size query with user state; recursive is forwarded as given.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, SearchCondition condition, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, condition, userState);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, SearchCondition condition)
        {
            return base.GetDirectorySizeAsync(path, recursive, condition);
        }

        /// <summary>
        /// String-pattern family begins here; the pattern goes to the base as raw text.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, string searchPattern, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, searchPattern, completedHandler, userState);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, string searchPattern, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, searchPattern, userState);
        }

        /// <summary>
        /// Pattern-filtered size without callback or state.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, string searchPattern)
        {
            return base.GetDirectorySizeAsync(path, recursive, searchPattern);
        }

        /// <summary>
        /// Unfiltered family: with no condition or pattern, whatever counts toward the size is
        /// decided by the base overload.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, completedHandler, userState);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, userState);
        }

        /// <summary>
        /// Unfiltered size with only the recursive flag.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive)
        {
            return base.GetDirectorySizeAsync(path, recursive);
        }

        /// <summary>
        /// Path-only family: recursive is omitted too, so its value comes from the base overload.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userState)
        {
            return base.GetDirectorySizeAsync(path, completedHandler, userState);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, object userState)
        {
            return base.GetDirectorySizeAsync(path, userState);
        }

        /// <summary>
        /// Shortest size query: the path alone.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path)
        {
            return base.GetDirectorySizeAsync(path);
        }

        #region DeleteDirectoryAsync

        /// <summary>
        /// Fullest DeleteDirectoryAsync form: recursive, recursionMode and retryOnError are all
        /// forwarded. How the flag and the mode interact is settled in the base, not here.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, RecursionMode recursionMode, bool retryOnError, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, recursionMode, retryOnError, condition, completedHandler, userState);
        }

        /// <summary>
        /// Same full delete with user state in place of a completion handler.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, RecursionMode recursionMode, bool retryOnError, SearchCondition condition, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, recursionMode, retryOnError, condition, userState);
        }

        /// <summary>
        /// Full delete options with no callback or state.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, RecursionMode recursionMode, bool retryOnError, SearchCondition condition)
        {
            return base.DeleteDirectoryAsync(path, recursive, recursionMode, retryOnError, condition);
        }

        /// <summary>
        /// Overloads here drop recursionMode, retryOnError and the filter, leaving the path and
        /// recursive flag.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, completedHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, userState);
        }

        /// <summary>
        /// Two-argument delete; no check that the path names a directory happens before the base
        /// runs.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive)
        {
            return base.DeleteDirectoryAsync(path, recursive);
        }

        /// <summary>
        /// Recursive delete filtered by a SearchCondition, without the mode or retry options.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, condition, completedHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, SearchCondition condition, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, SearchCondition condition)
        {
            return base.DeleteDirectoryAsync(path, recursive, condition);
        }

        /// <summary>
        /// Pattern-filtered delete: a string pattern replaces the SearchCondition, with the other
        /// arguments in the same places.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, searchPattern, completedHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, string searchPattern, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, searchPattern, userState);
        }

        /// <summary>
        /// Pattern delete with no callback or state.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, bool recursive, string searchPattern)
        {
            return base.DeleteDirectoryAsync(path, recursive, searchPattern);
        }

        /// <summary>
        /// These forms drop the bool recursive and keep only recursionMode, retryOnError and the
        /// condition.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, RecursionMode recursionMode, bool retryOnError, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursionMode, retryOnError, condition, completedHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, RecursionMode recursionMode, bool retryOnError, SearchCondition condition, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursionMode, retryOnError, condition, userState);
        }

        /// <summary>
        /// Mode-driven delete with no callback or state.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, RecursionMode recursionMode, bool retryOnError, SearchCondition condition)
        {
            return base.DeleteDirectoryAsync(path, recursionMode, retryOnError, condition);
        }

        /// <summary>
        /// Path-only forms: every delete option is left to the base overload's defaults.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteDirectoryAsync(path, completedHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path, object userState)
        {
            return base.DeleteDirectoryAsync(path, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string path)
        {
            // Shortest delete: the path alone.
            return base.DeleteDirectoryAsync(path);
        }

        #endregion

        #region DeleteFilesAsync

        /// <summary>
        /// DeleteFilesAsync over an untyped IEnumerable of paths. The collection is handed to the
        /// base without being enumerated here, so its element types and any null entries reach the
        /// base as given.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable paths, bool recursive, RecursionMode recursionMode, bool retryOnError, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteFilesAsync(paths, recursive, recursionMode, retryOnError, condition, completedHandler, userState);
        }

        /// <summary>
        /// Collection delete with all options and user state.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable paths, bool recursive, RecursionMode recursionMode, bool retryOnError, SearchCondition condition, object userState)
        {
            return base.DeleteFilesAsync(paths, recursive, recursionMode, retryOnError, condition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable paths, bool recursive, RecursionMode recursionMode, bool retryOnError, SearchCondition condition)
        {
            return base.DeleteFilesAsync(paths, recursive, recursionMode, retryOnError, condition);
        }

        /// <summary>
        /// Collection forms without the bool recursive; recursionMode alone carries the recursion
        /// choice.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable paths, RecursionMode recursionMode, bool retryOnError, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteFilesAsync(paths, recursionMode, retryOnError, condition, completedHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable paths, RecursionMode recursionMode, bool retryOnError, SearchCondition condition, object userState)
        {
            return base.DeleteFilesAsync(paths, recursionMode, retryOnError, condition, userState);
        }

        /// <summary>
        /// Collection delete by mode, retry and condition, with no callback or state.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(IEnumerable paths, RecursionMode recursionMode, bool retryOnError, SearchCondition condition)
        {
            return base.DeleteFilesAsync(paths, recursionMode, retryOnError, condition);
        }

        /// <summary>
        /// Single-path forms take a string instead of an IEnumerable; the remaining arguments line
        /// up with the collection forms above.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, RecursionMode recursionMode, bool retryOnError, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteFilesAsync(path, recursionMode, retryOnError, condition, completedHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, RecursionMode recursionMode, bool retryOnError, SearchCondition condition, object userState)
        {
            return base.DeleteFilesAsync(path, recursionMode, retryOnError, condition, userState);
        }

        /// <summary>
        /// Single-path delete by mode, retry and condition only.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, RecursionMode recursionMode, bool retryOnError, SearchCondition condition)
        {
            return base.DeleteFilesAsync(path, recursionMode, retryOnError, condition);
        }

        /// <summary>
        /// Here the bool recursive replaces RecursionMode. recursive and retryOnError are two
        /// adjacent bools, so exchanging them would compile and silently change the behaviour.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool retryOnError, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteFilesAsync(path, recursive, retryOnError, condition, completedHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool retryOnError, SearchCondition condition, object userState)
        {
            return base.DeleteFilesAsync(path, recursive, retryOnError, condition, userState);
        }

        /// <summary>
        /// Single-path delete with both bools and a condition, no callback or state.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool retryOnError, SearchCondition condition)
        {
            return base.DeleteFilesAsync(path, recursive, retryOnError, condition);
        }

        /// <summary>
        /// No SearchCondition: any filtering falls to the base overload's choice.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool retryOnError, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteFilesAsync(path, recursive, retryOnError, completedHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool retryOnError, object userState)
        {
            return base.DeleteFilesAsync(path, recursive, retryOnError, userState);
        }

        /// <summary>
        /// Shortest bool-based form: path, recursive and retryOnError.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, bool retryOnError)
        {
            return base.DeleteFilesAsync(path, recursive, retryOnError);
        }

        /// <summary>
        /// Last overload of the region: recursive plus a SearchCondition, with no retryOnError
        /// argument, so whether failed deletions are retried is the base overload's choice.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteFilesAsync(string path, bool recursive, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userState)
        {
            return base.DeleteFilesAsync(path, recursive, condition, completedHandler, userState);
        }

        #endregion

        #endregion
    }
}
