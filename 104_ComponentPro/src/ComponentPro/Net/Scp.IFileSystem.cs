/*
 * Exposes the IFileSystem operations on Scp by routing each member to the FileSystem base member
 * with the same parameter list. Arguments pass through unchanged and in the same order, and the
 * base result is returned as is. Because these are explicit interface implementations, they can
 * only be reached through an IFileSystem-typed reference, not through a variable typed as Scp.
 * Each base. call binds to FileSystem's member without virtual dispatch, so an override that Scp
 * declares for the same signature never runs on this path. The members hold no state of their own,
 * and most asynchronous groups come in three shapes: handler plus token, token only, and bare.
 */
namespace ComponentPro.Net
{
    using ComponentPro;
    using ComponentPro.Compression;
    using ComponentPro.IO;
    using ComponentPro.Net.IO;
    using ComponentPro.Net.Security;
    using ComponentPro.Net.VirtualFileSystem;
    using ComponentPro.Net.WinSock;
    using ComponentPro.Resources;
    using ComponentPro.Security.Cryptography;
    using ComponentPro.Threading;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;

    public partial class Scp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
    {
        /// <summary>
        /// Synchronous copy of a byte range from a file described by an info object into a
        /// caller-supplied stream. It returns the base long untouched. The fourth and fifth
        /// arguments are both long (length, then checksumLimit), so swapping them still compiles,
        /// and the order here must stay exactly as declared.
        /// </summary>
        long IFileSystem.CopyTo(AbstractFileInfo srcFileInfo, long srcOffset, Stream dstStream, long length, long checksumLimit)
        {
            // The base. prefix calls FileSystem's CopyTo directly rather than through the vtable,
            // so a Scp override of this signature would be bypassed when a caller holds an
            // IFileSystem.
            return base.CopyTo(srcFileInfo, srcOffset, dstStream, length, checksumLimit);
        }

        /// <summary>
        /// Same range copy as the info-object form, but the source is named by a path string.
        /// Nothing here resolves or normalises the path; the base receives exactly the string the
        /// caller gave.
        /// </summary>
        long IFileSystem.CopyTo(string remotePath, long srcOffset, Stream dstStream, long length, long checksumLimit)
        {
            return base.CopyTo(remotePath, srcOffset, dstStream, length, checksumLimit);
        }

        /// <summary>
        /// Whole-stream upload to a destination described by an info object. No offset or length is
        /// supplied, so the base alone decides where reading starts and how much is sent.
        /// </summary>
        long IFileSystem.CopyFrom(Stream srcStream, AbstractFileInfo dstFileInfo)
        {
            return base.CopyFrom(srcStream, dstFileInfo);
        }

        /// <summary>
        /// Ranged upload: srcOffset comes first, followed by the destination, then length and
        /// checksumLimit. Three long values are passed positionally, so changing their order in
        /// either signature would compile but copy the wrong range.
        /// </summary>
        long IFileSystem.CopyFrom(Stream srcStream, long srcOffset, AbstractFileInfo dstFileInfo, long length, long checksumLimit)
        {
            return base.CopyFrom(srcStream, srcOffset, dstFileInfo, length, checksumLimit);
        }

        /// <summary>
        /// Path-named twin of the whole-stream upload; the overload chosen depends on the static
        /// type of the second argument, string here versus AbstractFileInfo above.
        /// </summary>
        long IFileSystem.CopyFrom(Stream srcStream, string remotePath)
        {
            return base.CopyFrom(srcStream, remotePath);
        }

        /// <summary>
        /// Path-named twin of the ranged upload, keeping srcOffset, length and checksumLimit in the
        /// same positions as the info-object form.
        /// </summary>
        long IFileSystem.CopyFrom(Stream srcStream, long srcOffset, string remotePath, long length, long checksumLimit)
        {
            return base.CopyFrom(srcStream, srcOffset, remotePath, length, checksumLimit);
        }

        /// <summary>
        /// Cancellation query. It reports the base flag directly, so a caller polling through
        /// IFileSystem sees the same value as one calling FileSystem.
        /// </summary>
        bool IFileSystem.IsCancelling()
        {
            return base.IsCancelling();
        }

        /// <summary>
        /// Builds an info object for a path by delegating to the base, and hands back whatever the
        /// base creates, typed as AbstractFileInfo.
        /// </summary>
        AbstractFileInfo IFileSystem.CreateFileInfo(string remotePath)
        {
            return base.CreateFileInfo(remotePath);
        }

        /// <summary>
        /// Widest create-directory form. The completion handler and the user token are both handed
        /// through untouched, so any correlation between a request and its completion relies
        /// entirely on the base using that token.
        /// </summary>
        Task IFileSystem.CreateDirectoryAsync(string remotePath, AsyncCompletedEventHandler completedHandler, object userToken)
        {
            return base.CreateDirectoryAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only create-directory form; it maps to the base overload of the same shape rather
        /// than calling the wider form here with a null handler.
        /// </summary>
        Task IFileSystem.CreateDirectoryAsync(string remotePath, object userToken)
        {
            return base.CreateDirectoryAsync(remotePath, userToken);
        }

        /// <summary>
        /// Bare create-directory form. The Task comes straight from the base, so completion and any
        /// fault surface on that same task, because nothing here awaits or wraps it.
        /// </summary>
        Task IFileSystem.CreateDirectoryAsync(string remotePath)
        {
            return base.CreateDirectoryAsync(remotePath);
        }

        /// <summary>
        /// Widest change-directory form. As with the other asynchronous members, the returned Task
        /// is the base's own object, and no continuation is attached here.
        /// </summary>
        Task IFileSystem.SetCurrentDirectoryAsync(string remotePath, AsyncCompletedEventHandler completedHandler, object userToken)
        {
            return base.SetCurrentDirectoryAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only change-directory form, forwarded to its same-shaped base overload.
        /// </summary>
        Task IFileSystem.SetCurrentDirectoryAsync(string remotePath, object userToken)
        {
            return base.SetCurrentDirectoryAsync(remotePath, userToken);
        }

        /// <summary>
        /// Bare change-directory form.
        /// </summary>
        Task IFileSystem.SetCurrentDirectoryAsync(string remotePath)
        {
            return base.SetCurrentDirectoryAsync(remotePath);
        }

        /// <summary>
        /// Current-directory query with a completion handler typed
        /// ExtendedAsyncCompletedEventHandler&lt;string&gt;. The handler's type argument matches
        /// the Task&lt;string&gt; result, so both deliver the same string kind.
        /// </summary>
        Task<string> IFileSystem.GetCurrentDirectoryAsync(ExtendedAsyncCompletedEventHandler<string> completedHandler, object userToken)
        {
            return base.GetCurrentDirectoryAsync(completedHandler, userToken);
        }

        /// <summary>
        /// Token-only current-directory query.
        /// </summary>
        Task<string> IFileSystem.GetCurrentDirectoryAsync(object userToken)
        {
            return base.GetCurrentDirectoryAsync(userToken);
        }

        /// <summary>
        /// Bare current-directory query; the string result is whatever the base task produces.
        /// </summary>
        Task<string> IFileSystem.GetCurrentDirectoryAsync()
        {
            return base.GetCurrentDirectoryAsync();
        }

        /// <summary>
        /// Path-based file deletion, in its handler-and-token shape.
        /// </summary>
        Task IFileSystem.DeleteFileAsync(string remotePath, AsyncCompletedEventHandler completedHandler, object userToken)
        {
            return base.DeleteFileAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form of the path-based deletion.
        /// </summary>
        Task IFileSystem.DeleteFileAsync(string remotePath, object userToken)
        {
            return base.DeleteFileAsync(remotePath, userToken);
        }

        /// <summary>
        /// Bare path-based deletion. A caller writing DeleteFileAsync(null) through IFileSystem
        /// gets a compile-time ambiguity error, because both this overload and the AbstractFileInfo
        /// one accept a null reference and neither parameter type converts to the other.
        /// </summary>
        Task IFileSystem.DeleteFileAsync(string remotePath)
        {
            return base.DeleteFileAsync(remotePath);
        }

        /// <summary>
        /// Info-object deletion group. It is selected by the static type of the first argument, so
        /// a variable typed AbstractFileInfo always lands here rather than on the path overloads.
        /// </summary>
        Task IFileSystem.DeleteFileAsync(AbstractFileInfo fileInfo, AsyncCompletedEventHandler completedHandler, object userToken)
        {
            return base.DeleteFileAsync(fileInfo, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form of the info-object deletion.
        /// </summary>
        Task IFileSystem.DeleteFileAsync(AbstractFileInfo fileInfo, object userToken)
        {
            return base.DeleteFileAsync(fileInfo, userToken);
        }

        /// <summary>
        /// Bare form of the info-object deletion.
        /// </summary>
        Task IFileSystem.DeleteFileAsync(AbstractFileInfo fileInfo)
        {
            return base.DeleteFileAsync(fileInfo);
        }

        /// <summary>
        /// Directory existence check. The handler is typed
        /// ExtendedAsyncCompletedEventHandler&lt;bool&gt; to match the Task&lt;bool&gt; result.
        /// </summary>
        Task<bool> IFileSystem.DirectoryExistsAsync(string remotePath, ExtendedAsyncCompletedEventHandler<bool> completedHandler, object userToken)
        {
            return base.DirectoryExistsAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only directory existence check.
        /// </summary>
        Task<bool> IFileSystem.DirectoryExistsAsync(string remotePath, object userToken)
        {
            return base.DirectoryExistsAsync(remotePath, userToken);
        }

        /// <summary>
        /// Bare directory existence check.
        /// </summary>
        Task<bool> IFileSystem.DirectoryExistsAsync(string remotePath)
        {
            return base.DirectoryExistsAsync(remotePath);
        }

        /// <summary>
        /// File existence check by path with no filter, in its handler-and-token shape.
        /// </summary>
        Task<bool> IFileSystem.FileExistsAsync(string remotePath, ExtendedAsyncCompletedEventHandler<bool> completedHandler, object userToken)
        {
            return base.FileExistsAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only file existence check with no filter.
        /// </summary>
        Task<bool> IFileSystem.FileExistsAsync(string remotePath, object userToken)
        {
            return base.FileExistsAsync(remotePath, userToken);
        }

        /// <summary>
        /// Filtered existence check: the SearchCondition sits between the path and the handler, and
        /// it is passed to the base unchanged.
        /// </summary>
        Task<bool> IFileSystem.FileExistsAsync(string remotePath, SearchCondition condition, ExtendedAsyncCompletedEventHandler<bool> completedHandler, object userToken)
        {
            return base.FileExistsAsync(remotePath, condition, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only filtered existence check.
        /// </summary>
        Task<bool> IFileSystem.FileExistsAsync(string remotePath, SearchCondition condition, object userToken)
        {
            return base.FileExistsAsync(remotePath, condition, userToken);
        }

        /// <summary>
        /// Bare filtered existence check.
        /// </summary>
        Task<bool> IFileSystem.FileExistsAsync(string remotePath, SearchCondition condition)
        {
            return base.FileExistsAsync(remotePath, condition);
        }

        /// <summary>
        /// Last-write-time query. The DateTime is not converted here, so its Kind and time zone are
        /// exactly what the base task yields.
        /// </summary>
        Task<DateTime> IFileSystem.GetLastWriteTimeAsync(string remotePath, ExtendedAsyncCompletedEventHandler<DateTime> completedHandler, object userToken)
        {
            return base.GetLastWriteTimeAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only last-write-time query.
        /// </summary>
        Task<DateTime> IFileSystem.GetLastWriteTimeAsync(string remotePath, object userToken)
        {
            return base.GetLastWriteTimeAsync(remotePath, userToken);
        }

        /// <summary>
        /// Bare last-write-time query.
        /// </summary>
        Task<DateTime> IFileSystem.GetLastWriteTimeAsync(string remotePath)
        {
            return base.GetLastWriteTimeAsync(remotePath);
        }

        /// <summary>
        /// File length query returning Task&lt;long&gt;; the value is handed back exactly as the
        /// base computes it.
        /// </summary>
        Task<long> IFileSystem.GetFileLengthAsync(string remotePath, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.GetFileLengthAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only file length query.
        /// </summary>
        Task<long> IFileSystem.GetFileLengthAsync(string remotePath, object userToken)
        {
            return base.GetFileLengthAsync(remotePath, userToken);
        }

        /// <summary>
        /// Info-object query for a single path, in its handler-and-token shape.
        /// </summary>
        Task<AbstractFileInfo> IFileSystem.GetFileInfoAsync(string remotePath, ExtendedAsyncCompletedEventHandler<AbstractFileInfo> completedHandler, object userToken)
        {
            return base.GetFileInfoAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only info-object query.
        /// </summary>
        Task<AbstractFileInfo> IFileSystem.GetFileInfoAsync(string remotePath, object userToken)
        {
            return base.GetFileInfoAsync(remotePath, userToken);
        }

        /// <summary>
        /// Bare info-object query.
        /// </summary>
        Task<AbstractFileInfo> IFileSystem.GetFileInfoAsync(string remotePath)
        {
            return base.GetFileInfoAsync(remotePath);
        }

        /// <summary>
        /// Widest listing form: path, filter and the deepScan flag, followed by the handler and the
        /// token. The deepScan value is passed unaltered, so whether subdirectories are walked is
        /// decided entirely by the base.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string remotePath, SearchCondition condition, bool deepScan, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object userToken)
        {
            return base.ListDirectoryAsync(remotePath, condition, deepScan, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only listing with filter and deepScan.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string remotePath, SearchCondition condition, bool deepScan, object userToken)
        {
            return base.ListDirectoryAsync(remotePath, condition, deepScan, userToken);
        }

        /// <summary>
        /// Bare listing with filter and deepScan.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string remotePath, SearchCondition condition, bool deepScan)
        {
            return base.ListDirectoryAsync(remotePath, condition, deepScan);
        }

        /// <summary>
        /// Listing with a filter but without a deepScan argument; the base overload it forwards to
        /// supplies its own behaviour for recursion.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string remotePath, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object userToken)
        {
            return base.ListDirectoryAsync(remotePath, condition, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only filtered listing without deepScan.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string remotePath, SearchCondition condition, object userToken)
        {
            return base.ListDirectoryAsync(remotePath, condition, userToken);
        }

        /// <summary>
        /// Bare filtered listing without deepScan.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string remotePath, SearchCondition condition)
        {
            return base.ListDirectoryAsync(remotePath, condition);
        }

        /// <summary>
        /// Unfiltered listing of a named path, in its handler-and-token shape.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string remotePath, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object userToken)
        {
            return base.ListDirectoryAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only unfiltered listing of a path. A caller passing a string as the only argument
        /// binds to the next overload instead, because string is a better match than object.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string remotePath, object userToken)
        {
            return base.ListDirectoryAsync(remotePath, userToken);
        }

        /// <summary>
        /// Bare unfiltered listing of a named path.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string remotePath)
        {
            return base.ListDirectoryAsync(remotePath);
        }

        /// <summary>
        /// Listing with no path argument; which directory the base lists is decided by the base.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object userToken)
        {
            return base.ListDirectoryAsync(completedHandler, userToken);
        }

        /// <summary>
        /// Token-only listing with no path argument.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(object userToken)
        {
            return base.ListDirectoryAsync(userToken);
        }

        /// <summary>
        /// Filtered listing with no path argument, in its handler-and-token shape.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object userToken)
        {
            return base.ListDirectoryAsync(condition, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only filtered listing with no path argument.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(SearchCondition condition, object userToken)
        {
            return base.ListDirectoryAsync(condition, userToken);
        }

        /// <summary>
        /// Bare filtered listing with no path argument.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(SearchCondition condition)
        {
            return base.ListDirectoryAsync(condition);
        }

        /// <summary>
        /// Name-only listing returning Task&lt;string[]&gt;, with path, filter, handler and token
        /// all forwarded.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string remotePath, SearchCondition condition, ExtendedAsyncCompletedEventHandler<string[]> completedHandler, object userToken)
        {
            return base.ListNameAsync(remotePath, condition, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only filtered name listing.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string remotePath, SearchCondition condition, object userToken)
        {
            return base.ListNameAsync(remotePath, condition, userToken);
        }

        /// <summary>
        /// Bare filtered name listing.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string remotePath, SearchCondition condition)
        {
            return base.ListNameAsync(remotePath, condition);
        }

        /// <summary>
        /// Unfiltered name listing of a path, in its handler-and-token shape.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string remotePath, ExtendedAsyncCompletedEventHandler<string[]> completedHandler, object userToken)
        {
            return base.ListNameAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only unfiltered name listing.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string remotePath, object userToken)
        {
            return base.ListNameAsync(remotePath, userToken);
        }

        /// <summary>
        /// Bare unfiltered name listing of a path.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string remotePath)
        {
            return base.ListNameAsync(remotePath);
        }

        /// <summary>
        /// Name listing with no path argument, in its handler-and-token shape.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(ExtendedAsyncCompletedEventHandler<string[]> completedHandler, object userToken)
        {
            return base.ListNameAsync(completedHandler, userToken);
        }

        /// <summary>
        /// Token-only name listing with no path argument.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(object userToken)
        {
            return base.ListNameAsync(userToken);
        }

        /// <summary>
        /// Fully bare name listing.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync()
        {
            return base.ListNameAsync();
        }

        /// <summary>
        /// Rename group. Both paths are strings, so swapping sourcePath and destinationPath
        /// compiles silently. The forward keeps the source first and the destination second.
        /// </summary>
        Task IFileSystem.RenameAsync(string sourcePath, string destinationPath, AsyncCompletedEventHandler completedHandler, object userToken)
        {
            return base.RenameAsync(sourcePath, destinationPath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only rename.
        /// </summary>
        Task IFileSystem.RenameAsync(string sourcePath, string destinationPath, object userToken)
        {
            return base.RenameAsync(sourcePath, destinationPath, userToken);
        }

        /// <summary>
        /// Bare rename.
        /// </summary>
        Task IFileSystem.RenameAsync(string sourcePath, string destinationPath)
        {
            return base.RenameAsync(sourcePath, destinationPath);
        }

        /// <summary>
        /// Sets a file's last write time. The DateTime is forwarded without any adjustment, so the
        /// caller's Kind reaches the base unchanged.
        /// </summary>
        Task IFileSystem.SetLastWriteTimeAsync(string remotePath, DateTime dateTime, AsyncCompletedEventHandler completedHandler, object userToken)
        {
            return base.SetLastWriteTimeAsync(remotePath, dateTime, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form for setting the last write time.
        /// </summary>
        Task IFileSystem.SetLastWriteTimeAsync(string remotePath, DateTime dateTime, object userToken)
        {
            return base.SetLastWriteTimeAsync(remotePath, dateTime, userToken);
        }

        /// <summary>
        /// Bare form for setting the last write time.
        /// </summary>
        Task IFileSystem.SetLastWriteTimeAsync(string remotePath, DateTime dateTime)
        {
            return base.SetLastWriteTimeAsync(remotePath, dateTime);
        }

        /// <summary>
        /// Checksum request over a byte range. The order is type, path, offset, then length, and
        /// offset and length are both long, so they must not be transposed.
        /// </summary>
        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type, string remotePath, long offset, long length, ExtendedAsyncCompletedEventHandler<string> completedHandler, object userToken)
        {
            return base.GetFileChecksumAsync(type, remotePath, offset, length, completedHandler, userToken);
        }

        /// <summary>
        /// Cross-file-system copy from an info object to a path on another FileSystem. The
        /// destination is typed as the FileSystem class, not IFileSystem, so callers must hold a
        /// concrete FileSystem.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo source, FileSystem dest, string remotePath, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(source, dest, remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form of the info-object cross copy.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo source, FileSystem dest, string remotePath, object userToken)
        {
            return base.CopyToAsync(source, dest, remotePath, userToken);
        }

        /// <summary>
        /// Bare form of the info-object cross copy.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo source, FileSystem dest, string remotePath)
        {
            return base.CopyToAsync(source, dest, remotePath);
        }

        /// <summary>
        /// Cross copy named by paths on both sides. Both are strings, separated by the destination
        /// FileSystem, and the source path always comes first.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string remotePath, FileSystem dest, string destRemotePath, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(remotePath, dest, destRemotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form of the path-named cross copy.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string remotePath, FileSystem dest, string destRemotePath, object userToken)
        {
            return base.CopyToAsync(remotePath, dest, destRemotePath, userToken);
        }

        /// <summary>
        /// Bare form of the path-named cross copy.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string remotePath, FileSystem dest, string destRemotePath)
        {
            return base.CopyToAsync(remotePath, dest, destRemotePath);
        }

        /// <summary>
        /// Ranged copy between two info objects. srcOffset, dstOffset and length are three long
        /// values in that order, with the destination info between the two offsets.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo srcFileInfo, long srcOffset, AbstractFileInfo dstFileInfo, long dstOffset, long length, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(srcFileInfo, srcOffset, dstFileInfo, dstOffset, length, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form of the ranged info-to-info copy.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo srcFileInfo, long srcOffset, AbstractFileInfo dstFileInfo, long dstOffset, long length, object userToken)
        {
            return base.CopyToAsync(srcFileInfo, srcOffset, dstFileInfo, dstOffset, length, userToken);
        }

        /// <summary>
        /// Bare form of the ranged info-to-info copy.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo srcFileInfo, long srcOffset, AbstractFileInfo dstFileInfo, long dstOffset, long length)
        {
            return base.CopyToAsync(srcFileInfo, srcOffset, dstFileInfo, dstOffset, length);
        }

        /// <summary>
        /// Ranged copy from an info object to a path on another FileSystem, carrying both offsets
        /// and a length.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo srcFileInfo, long srcOffset, FileSystem dstFileSys, string dstRemotePath, long dstOffset, long length, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(srcFileInfo, srcOffset, dstFileSys, dstRemotePath, dstOffset, length, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form of the ranged copy to another FileSystem.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo srcFileInfo, long srcOffset, FileSystem dstFileSys, string dstRemotePath, long dstOffset, long length, object userToken)
        {
            return base.CopyToAsync(srcFileInfo, srcOffset, dstFileSys, dstRemotePath, dstOffset, length, userToken);
        }

        /// <summary>
        /// Bare form of the ranged copy to another FileSystem.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo srcFileInfo, long srcOffset, FileSystem dstFileSys, string dstRemotePath, long dstOffset, long length)
        {
            return base.CopyToAsync(srcFileInfo, srcOffset, dstFileSys, dstRemotePath, dstOffset, length);
        }

        /// <summary>
        /// Ranged cross copy whose source is a path on this Scp instead of an info object.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string remotePath, long srcOffset, FileSystem dstFileSys, string dstRemotePath, long dstOffset, long length, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(remotePath, srcOffset, dstFileSys, dstRemotePath, dstOffset, length, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form of the path-sourced ranged cross copy.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string remotePath, long srcOffset, FileSystem dstFileSys, string dstRemotePath, long dstOffset, long length, object userToken)
        {
            return base.CopyToAsync(remotePath, srcOffset, dstFileSys, dstRemotePath, dstOffset, length, userToken);
        }

        /// <summary>
        /// Bare form of the path-sourced ranged cross copy.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string remotePath, long srcOffset, FileSystem dstFileSys, string dstRemotePath, long dstOffset, long length)
        {
            return base.CopyToAsync(remotePath, srcOffset, dstFileSys, dstRemotePath, dstOffset, length);
        }

        /// <summary>
        /// Asynchronous copy into a stream. Unlike the synchronous CopyTo, its fourth argument is
        /// dstOffset, not length. For example, CopyTo(info, 0, s, 100, 0) means length 100 and
        /// checksumLimit 0, but CopyToAsync(info, 0, s, 100, 0) means dstOffset 100 and length 0.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo srcFileInfo, long srcOffset, Stream dstStream, long dstOffset, long length, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(srcFileInfo, srcOffset, dstStream, dstOffset, length, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form of the asynchronous copy into a stream.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo srcFileInfo, long srcOffset, Stream dstStream, long dstOffset, long length, object userToken)
        {
            return base.CopyToAsync(srcFileInfo, srcOffset, dstStream, dstOffset, length, userToken);
        }

        /// <summary>
        /// Bare form of the asynchronous copy into a stream.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo srcFileInfo, long srcOffset, Stream dstStream, long dstOffset, long length)
        {
            return base.CopyToAsync(srcFileInfo, srcOffset, dstStream, dstOffset, length);
        }

        /// <summary>
        /// Path-sourced asynchronous copy into a stream, with the same dstOffset-then-length order
        /// as the info-object form.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string remotePath, long srcOffset, Stream dstStream, long dstOffset, long length, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(remotePath, srcOffset, dstStream, dstOffset, length, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only path-sourced copy into a stream.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string remotePath, long srcOffset, Stream dstStream, long dstOffset, long length, object userToken)
        {
            return base.CopyToAsync(remotePath, srcOffset, dstStream, dstOffset, length, userToken);
        }

        /// <summary>
        /// Bare path-sourced copy into a stream.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string remotePath, long srcOffset, Stream dstStream, long dstOffset, long length)
        {
            return base.CopyToAsync(remotePath, srcOffset, dstStream, dstOffset, length);
        }

        /// <summary>
        /// Asynchronous whole-stream upload to an info object. Its Task&lt;long&gt; result is the
        /// base result unchanged.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, AbstractFileInfo dstFileInfo, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyFromAsync(srcStream, dstFileInfo, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only whole-stream upload.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, AbstractFileInfo dstFileInfo, object userToken)
        {
            return base.CopyFromAsync(srcStream, dstFileInfo, userToken);
        }

        /// <summary>
        /// Bare whole-stream upload.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, AbstractFileInfo dstFileInfo)
        {
            return base.CopyFromAsync(srcStream, dstFileInfo);
        }

        /// <summary>
        /// Asynchronous ranged upload. It takes dstOffset where the synchronous CopyFrom takes
        /// nothing, and length where the synchronous form takes length then checksumLimit, so the
        /// two positional lists differ.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, long srcOffset, AbstractFileInfo dstFileInfo, long dstOffset, long length, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyFromAsync(srcStream, srcOffset, dstFileInfo, dstOffset, length, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only ranged upload to an info object.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, long srcOffset, AbstractFileInfo dstFileInfo, long dstOffset, long length, object userToken)
        {
            return base.CopyFromAsync(srcStream, srcOffset, dstFileInfo, dstOffset, length, userToken);
        }

        /// <summary>
        /// Bare ranged upload to an info object.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, long srcOffset, AbstractFileInfo dstFileInfo, long dstOffset, long length)
        {
            return base.CopyFromAsync(srcStream, srcOffset, dstFileInfo, dstOffset, length);
        }

        /// <summary>
        /// Path-named whole-stream upload, in its handler-and-token shape.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyFromAsync(srcStream, remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only path-named whole-stream upload.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, string remotePath, object userToken)
        {
            return base.CopyFromAsync(srcStream, remotePath, userToken);
        }

        /// <summary>
        /// Bare path-named whole-stream upload.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, string remotePath)
        {
            return base.CopyFromAsync(srcStream, remotePath);
        }

        /// <summary>
        /// Path-named ranged upload: srcOffset, then the path, dstOffset and length.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, long srcOffset, string remotePath, long dstOffset, long length, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyFromAsync(srcStream, srcOffset, remotePath, dstOffset, length, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only path-named ranged upload.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, long srcOffset, string remotePath, long dstOffset, long length, object userToken)
        {
            return base.CopyFromAsync(srcStream, srcOffset, remotePath, dstOffset, length, userToken);
        }

        /// <summary>
        /// Bare path-named ranged upload.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream srcStream, long srcOffset, string remotePath, long dstOffset, long length)
        {
            return base.CopyFromAsync(srcStream, srcOffset, remotePath, dstOffset, length);
        }

        /// <summary>
        /// Synchronous directory deletion returning the base FileSystemTransferStatistics. The
        /// deepDelete flag is passed unchanged.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.DeleteDirectory(string remotePath, bool deepDelete)
        {
            return base.DeleteDirectory(remotePath, deepDelete);
        }

        /// <summary>
        /// Filtered synchronous deletion; the SearchCondition travels to the base as given.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.DeleteDirectory(string remotePath, bool deepDelete, SearchCondition condition)
        {
            return base.DeleteDirectory(remotePath, deepDelete, condition);
        }

        /// <summary>
        /// Deletion filtered by a search-syntax string. It is chosen over the SearchCondition
        /// overload at compile time by the static type of the third argument.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.DeleteDirectory(string remotePath, bool deepDelete, string extendedSearchSyntax)
        {
            return base.DeleteDirectory(remotePath, deepDelete, extendedSearchSyntax);
        }

        /// <summary>
        /// Directory size with deepScan and a SearchCondition, in its handler-and-token shape.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, bool deepScan, SearchCondition condition, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.GetDirectorySizeAsync(remotePath, deepScan, condition, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only directory size with a condition.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, bool deepScan, SearchCondition condition, object userToken)
        {
            return base.GetDirectorySizeAsync(remotePath, deepScan, condition, userToken);
        }

        /// <summary>
        /// Bare directory size with a condition.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, bool deepScan, SearchCondition condition)
        {
            return base.GetDirectorySizeAsync(remotePath, deepScan, condition);
        }

        /// <summary>
        /// Directory size filtered by a search-syntax string instead of a SearchCondition, in its
        /// handler-and-token shape.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, bool deepScan, string extendedSearchSyntax, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.GetDirectorySizeAsync(remotePath, deepScan, extendedSearchSyntax, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only directory size with a search-syntax string.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, bool deepScan, string extendedSearchSyntax, object userToken)
        {
            return base.GetDirectorySizeAsync(remotePath, deepScan, extendedSearchSyntax, userToken);
        }

        /// <summary>
        /// Bare directory size with a search-syntax string.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, bool deepScan, string extendedSearchSyntax)
        {
            return base.GetDirectorySizeAsync(remotePath, deepScan, extendedSearchSyntax);
        }

        /// <summary>
        /// Unfiltered directory size with deepScan, in its handler-and-token shape.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, bool deepScan, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.GetDirectorySizeAsync(remotePath, deepScan, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only unfiltered directory size with deepScan.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, bool deepScan, object userToken)
        {
            return base.GetDirectorySizeAsync(remotePath, deepScan, userToken);
        }

        /// <summary>
        /// Bare unfiltered directory size with deepScan.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, bool deepScan)
        {
            return base.GetDirectorySizeAsync(remotePath, deepScan);
        }

        /// <summary>
        /// Directory size with no deepScan argument; the base overload supplies its own recursion
        /// behaviour.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.GetDirectorySizeAsync(remotePath, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only directory size with no deepScan argument.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string remotePath, object userToken)
        {
            return base.GetDirectorySizeAsync(remotePath, userToken);
        }

        /// <summary>
        /// Widest asynchronous deletion. The order is deepDelete, recursionMode, recursiveDelete,
        /// then the condition. The two bool flags are separated only by the RecursionMode value, so
        /// each must be passed in its own position.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remotePath, bool deepDelete, RecursionMode recursionMode, bool recursiveDelete, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userToken)
        {
            return base.DeleteDirectoryAsync(remotePath, deepDelete, recursionMode, recursiveDelete, condition, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form of the widest asynchronous deletion.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remotePath, bool deepDelete, RecursionMode recursionMode, bool recursiveDelete, SearchCondition condition, object userToken)
        {
            return base.DeleteDirectoryAsync(remotePath, deepDelete, recursionMode, recursiveDelete, condition, userToken);
        }

        /// <summary>
        /// Bare form of the widest asynchronous deletion.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remotePath, bool deepDelete, RecursionMode recursionMode, bool recursiveDelete, SearchCondition condition)
        {
            return base.DeleteDirectoryAsync(remotePath, deepDelete, recursionMode, recursiveDelete, condition);
        }

        /// <summary>
        /// Asynchronous deletion with only the deepDelete flag, in its handler-and-token shape.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remotePath, bool deepDelete, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userToken)
        {
            return base.DeleteDirectoryAsync(remotePath, deepDelete, completedHandler, userToken);
        }

        /// <summary>
        /// Token-only form of the deepDelete-only deletion.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remotePath, bool deepDelete, object userToken)
        {
            return base.DeleteDirectoryAsync(remotePath, deepDelete, userToken);
        }

        /// <summary>
        /// Bare form of the deepDelete-only deletion.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remotePath, bool deepDelete)
        {
            return base.DeleteDirectoryAsync(remotePath, deepDelete);
        }

        /// <summary>
        /// Asynchronous filtered deletion without recursion arguments; the condition, handler and
        /// token are all forwarded as given.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryAsync(string remotePath, bool deepDelete, SearchCondition condition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completedHandler, object userToken)
        {
            return base.DeleteDirectoryAsync(remotePath, deepDelete, condition, completedHandler, userToken);
        }
    }
}
