/*
 * Exposes Ftp's file operations through the IFileSystem interface by handing every call straight
 * to the FileSystem base class. Each member is an explicit interface implementation, so it is
 * reached only through an IFileSystem reference, and each calls the base member with the same
 * arguments in the same order and returns its result unchanged. The calls use base, so they bind
 * to FileSystem's implementation without virtual dispatch, and an override declared in Ftp is
 * skipped on this path. No state is held here. Most overloads come in threes: with handler and
 * token, with token only, or with neither.
 */
using ComponentPro.Globalization;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Net.Security;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.ComponentModel;
using ComponentPro.Common;
using ComponentPro.Net;
using ComponentPro.Compression;
using ComponentPro.IO;
using System.IO.Compression;

namespace ComponentPro.Net
{
    #region Ftp
    public partial class Ftp : FileSystem, IRemoteFileSystem
    {
        #region IFileSystem Members

        /// <summary>
        /// Synchronous copy keyed by a file info object. Offsets and length pass through untouched,
        /// so FileSystem.CopyTo decides the range checks and what happens on a negative or
        /// oversized length, and its long result is returned as-is.
        /// </summary>
        long IFileSystem.CopyTo(AbstractFileInfo f, long fileOffset,
            Stream target, long targetOffset, long length)
        {
            // Casting this to IFileSystem and calling CopyTo instead would re-enter this same
            // method and recurse without end. Calling through base avoids that, and every member
            // below relies on the same rule.
            return base.CopyTo(f, fileOffset, target, targetOffset, length);
        }

        /// <summary>
        /// Same copy, but the source is named by a string path. The path text is not checked or
        /// normalised here, so an empty or null name reaches the base untouched.
        /// </summary>
        long IFileSystem.CopyTo(string sourceFileName, long sourceFileOffset,
            Stream target, long targetOffset, long length)
        {
            return base.CopyTo(sourceFileName, sourceFileOffset, target,
                targetOffset, length);
        }

        /// <summary>
        /// The stream parameter is named target, yet it goes to base.CopyFrom first and exactly as
        /// received. Whether it is read from or written to is decided by the base member.
        /// </summary>
        long IFileSystem.CopyFrom(Stream target, AbstractFileInfo f)
        {
            return base.CopyFrom(target, f);
        }

        /// <summary>
        /// Ranged form: the arguments keep the order stream, stream offset, file info, file offset,
        /// length. Swapping the two offsets at a call site would silently change which range is
        /// used, since nothing here checks them.
        /// </summary>
        long IFileSystem.CopyFrom(Stream target, long targetOffset,
            AbstractFileInfo f, long fileOffset, long length)
        {
            return base.CopyFrom(target, targetOffset, f, fileOffset,
                length);
        }

        /// <summary>
        /// Path-based counterpart of the file-info overload above. The string parameter type fixes,
        /// at compile time, which base overload is called.
        /// </summary>
        long IFileSystem.CopyFrom(Stream target, 
            string fileName)
        {
            return base.CopyFrom(target, fileName);
        }

        /// <summary>
        /// Path-based ranged copy. The order stream, stream offset, file name, file offset, length
        /// is kept exactly for the base call.
        /// </summary>
        long IFileSystem.CopyFrom(Stream target, long targetOffset,
            string fileName, long fileOffset, long length)
        {
            return base.CopyFrom(target, targetOffset, fileName, fileOffset,
                length);
        }

        /// <summary>
        /// Reports the base class's cancellation flag. Ftp keeps no separate flag here, so callers
        /// polling through IFileSystem see the same value as direct callers of
        /// FileSystem.IsCancelling.
        /// </summary>
        bool IFileSystem.IsCancelling()
        {
            return base.IsCancelling();
        }

        /// <summary>
        /// Builds a file info object from a name through the base. Nothing in this member checks
        /// that the file exists, and the object is returned as received.
        /// </summary>
        AbstractFileInfo IFileSystem.CreateFileInfo(string fileName)
        {
            return base.CreateFileInfo(fileName);
        }

        /// <summary>
        /// Async members return the base Task directly, without async or await. An exception the
        /// base throws before producing a Task therefore reaches the caller at the call itself,
        /// while later faults appear only when the Task is awaited.
        /// </summary>
        Task IFileSystem.CreateDirectoryAsync(string fileName, AsyncCompletedEventHandler completedHandler, object userToken)
        {
            return base.CreateDirectoryAsync(fileName, completedHandler, userToken);
        }

        /// <summary>
        /// Shorter overloads call the matching shorter base overload instead of passing null for
        /// the missing handler, so whatever default the base applies to an absent handler stays in
        /// force.
        /// </summary>
        Task IFileSystem.CreateDirectoryAsync(string fileName, object userToken)
        {
            return base.CreateDirectoryAsync(fileName, userToken);
        }

        /// <summary>
        /// Shortest form: neither handler nor token is passed, so completion can only be observed
        /// through the returned Task.
        /// </summary>
        Task IFileSystem.CreateDirectoryAsync(string fileName)
        {
            return base.CreateDirectoryAsync(fileName);
        }

        /// <summary>
        /// No directory value is stored or cached in this class. The Task and any side effect come
        /// only from FileSystem.SetCurrentDirectoryAsync.
        /// </summary>
        Task IFileSystem.SetCurrentDirectoryAsync(string fileName, AsyncCompletedEventHandler completedHandler, object userToken)
        {
            return base.SetCurrentDirectoryAsync(fileName, completedHandler, userToken);
        }

        Task IFileSystem.SetCurrentDirectoryAsync(string fileName, object userToken)
        {
            return base.SetCurrentDirectoryAsync(fileName, userToken);
        }

        Task IFileSystem.SetCurrentDirectoryAsync(string fileName)
        {
            return base.SetCurrentDirectoryAsync(fileName);
        }

        /// <summary>
        /// The handler is typed ExtendedAsyncCompletedEventHandler&lt;string&gt; to match the
        /// Task&lt;string&gt; result. It is handed on here, not invoked.
        /// </summary>
        Task<string> IFileSystem.GetCurrentDirectoryAsync(ExtendedAsyncCompletedEventHandler<string> completedHandler,
            object userToken)
        {
            return base.GetCurrentDirectoryAsync(completedHandler, userToken);
        }

        Task<string> IFileSystem.GetCurrentDirectoryAsync(object userToken)
        {
            return base.GetCurrentDirectoryAsync(userToken);
        }

        Task<string> IFileSystem.GetCurrentDirectoryAsync()
        {
            return base.GetCurrentDirectoryAsync();
        }

        /// <summary>
        /// Delete by path. The three overloads map one-to-one to base overloads taking handler and
        /// token, token only, or neither.
        /// </summary>
        Task IFileSystem.DeleteFileAsync(string path, AsyncCompletedEventHandler handler, 
            object userToken)
        {
            return base.DeleteFileAsync(path, handler, userToken);
        }

        Task IFileSystem.DeleteFileAsync(string path, object userToken)
        {
            return base.DeleteFileAsync(path, userToken);
        }

        Task IFileSystem.DeleteFileAsync(string path)
        {
            return base.DeleteFileAsync(path);
        }

        /// <summary>
        /// Delete by file info object. Because f has the static type AbstractFileInfo, the base
        /// call resolves to the file-info overload even when a caller passes null.
        /// </summary>
        Task IFileSystem.DeleteFileAsync(AbstractFileInfo f, AsyncCompletedEventHandler handler,
            object userToken)
        {
            return base.DeleteFileAsync(f, handler, userToken);
        }

        Task IFileSystem.DeleteFileAsync(AbstractFileInfo f,
            object userToken)
        {
            return base.DeleteFileAsync(f, userToken);
        }

        Task IFileSystem.DeleteFileAsync(AbstractFileInfo f)
        {
            return base.DeleteFileAsync(f);
        }

        /// <summary>
        /// The bool result comes from the base unchanged. Nothing is cached here, so each call goes
        /// to FileSystem.DirectoryExistsAsync again.
        /// </summary>
        Task<bool> IFileSystem.DirectoryExistsAsync(string path, ExtendedAsyncCompletedEventHandler<bool> completedHandler, 
            object userToken)
        {
            return base.DirectoryExistsAsync(path, completedHandler, userToken);
        }

        Task<bool> IFileSystem.DirectoryExistsAsync(string path, object userToken)
        {
            return base.DirectoryExistsAsync(path, userToken);
        }

        Task<bool> IFileSystem.DirectoryExistsAsync(string path)
        {
            return base.DirectoryExistsAsync(path);
        }

        /// <summary>
        /// File existence by path alone. These three differ from the overloads further down only by
        /// lacking a SearchCondition.
        /// </summary>
        Task<bool> IFileSystem.FileExistsAsync(string path, ExtendedAsyncCompletedEventHandler<bool> completedHandler,
            object userToken)
        {
            return base.FileExistsAsync(path, completedHandler, userToken);
        }

        Task<bool> IFileSystem.FileExistsAsync(string path, object userToken)
        {
            return base.FileExistsAsync(path, userToken);
        }

        Task<bool> IFileSystem.FileExistsAsync(string path)
        {
            return base.FileExistsAsync(path);
        }

        /// <summary>
        /// Adds a SearchCondition that is handed on as given. FileSystem decides how it filters and
        /// what a null condition means.
        /// </summary>
        Task<bool> IFileSystem.FileExistsAsync(string path, SearchCondition condition, 
            ExtendedAsyncCompletedEventHandler<bool> completedHandler, object userToken)
        {
            return base.FileExistsAsync(path, condition, completedHandler, userToken);
        }

        Task<bool> IFileSystem.FileExistsAsync(string path, SearchCondition condition,
            object userToken)
        {
            return base.FileExistsAsync(path, condition, userToken);
        }

        Task<bool> IFileSystem.FileExistsAsync(string path, SearchCondition condition)
        {
            return base.FileExistsAsync(path, condition);
        }

        /// <summary>
        /// The DateTime comes back from the base as produced. No time zone or Kind conversion
        /// happens in this layer.
        /// </summary>
        Task<DateTime> IFileSystem.GetLastWriteTimeAsync(string path,
            ExtendedAsyncCompletedEventHandler<DateTime> completedHandler, object userToken)
        {
            return base.GetLastWriteTimeAsync(path, completedHandler, userToken);
        }

        Task<DateTime> IFileSystem.GetLastWriteTimeAsync(string path, object userToken)
        {
            return base.GetLastWriteTimeAsync(path, userToken);
        }

        Task<DateTime> IFileSystem.GetLastWriteTimeAsync(string path)
        {
            return base.GetLastWriteTimeAsync(path);
        }

        /// <summary>
        /// The file length is returned as the base's long, with no adjustment or caching here.
        /// </summary>
        Task<long> IFileSystem.GetFileLengthAsync(string path, 
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.GetFileLengthAsync(path, completedHandler, userToken);
        }

        Task<long> IFileSystem.GetFileLengthAsync(string path, object userToken)
        {
            return base.GetFileLengthAsync(path, userToken);
        }

        Task<long> IFileSystem.GetFileLengthAsync(string path)
        {
            return base.GetFileLengthAsync(path);
        }

        /// <summary>
        /// Returns the base's AbstractFileInfo for the path exactly as received, with no wrapping
        /// in this class.
        /// </summary>
        Task<AbstractFileInfo> IFileSystem.GetFileInfoAsync(string path, 
            ExtendedAsyncCompletedEventHandler<AbstractFileInfo> completedHandler, object userToken)
        {
            return base.GetFileInfoAsync(path, completedHandler, userToken);
        }

        Task<AbstractFileInfo> IFileSystem.GetFileInfoAsync(string path, object userToken)
        {
            return base.GetFileInfoAsync(path, userToken);
        }

        Task<AbstractFileInfo> IFileSystem.GetFileInfoAsync(string path)
        {
            return base.GetFileInfoAsync(path);
        }

        /// <summary>
        /// Fullest listing overload: path, condition, recursive flag, handler and token are
        /// forwarded in this order.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string path, SearchCondition condition,
            bool recursive, ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, 
            object userToken)
        {
            return base.ListDirectoryAsync(path, condition, recursive, completedHandler,
                userToken);
        }

        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string path, SearchCondition condition,
            bool recursive, object userToken)
        {
            return base.ListDirectoryAsync(path, condition, recursive, userToken);
        }

        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string path, SearchCondition condition,
            bool recursive)
        {
            return base.ListDirectoryAsync(path, condition, recursive);
        }

        /// <summary>
        /// Without the recursive flag, the base overload lacking it is called, so the base's own
        /// default applies rather than a value chosen here.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string path, SearchCondition condition,
            ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object userToken)
        {
            return base.ListDirectoryAsync(path, condition, completedHandler, userToken);
        }

        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string path, SearchCondition condition,
            object userToken)
        {
            return base.ListDirectoryAsync(path, condition, userToken);
        }

        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string path, SearchCondition condition)
        {
            return base.ListDirectoryAsync(path, condition);
        }

        /// <summary>
        /// Path with no condition. Any filtering that happens is the base overload's default.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string path, 
            ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object userToken)
        {
            return base.ListDirectoryAsync(path, completedHandler, userToken);
        }

        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string path, object userToken)
        {
            return base.ListDirectoryAsync(path, userToken);
        }

        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(string path)
        {
            return base.ListDirectoryAsync(path);
        }

        /// <summary>
        /// No path at all. The base overload that takes none decides which directory is listed.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, 
            object userToken)
        {
            return base.ListDirectoryAsync(completedHandler, userToken);
        }

        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(object userToken)
        {
            return base.ListDirectoryAsync(userToken);
        }

        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync()
        {
            return base.ListDirectoryAsync();
        }

        /// <summary>
        /// Condition without a path. As above, the directory listed is the base's choice.
        /// </summary>
        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(SearchCondition condition,
            ExtendedAsyncCompletedEventHandler<FileInfoCollection> completedHandler, object userToken)
        {
            return base.ListDirectoryAsync(condition, completedHandler, userToken);
        }

        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(SearchCondition condition, object userToken)
        {
            return base.ListDirectoryAsync(condition, userToken);
        }

        Task<FileInfoCollection> IFileSystem.ListDirectoryAsync(SearchCondition condition)
        {
            return base.ListDirectoryAsync(condition);
        }

        /// <summary>
        /// Name listing returns the base's string[]. These overloads mirror ListDirectoryAsync,
        /// except that none of them takes a recursive flag.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string path, SearchCondition condition,
            ExtendedAsyncCompletedEventHandler<string[]> completedHandler, object userToken)
        {
            return base.ListNameAsync(path, condition, completedHandler, userToken);
        }

        Task<string[]> IFileSystem.ListNameAsync(string path, SearchCondition condition,
            object userToken)
        {
            return base.ListNameAsync(path, condition, userToken);
        }

        Task<string[]> IFileSystem.ListNameAsync(string path, SearchCondition condition)
        {
            return base.ListNameAsync(path, condition);
        }

        /// <summary>
        /// Path without a condition.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(string path,
            ExtendedAsyncCompletedEventHandler<string[]> completedHandler, object userToken)
        {
            return base.ListNameAsync(path, completedHandler, userToken);
        }

        Task<string[]> IFileSystem.ListNameAsync(string path, object userToken)
        {
            return base.ListNameAsync(path, userToken);
        }

        Task<string[]> IFileSystem.ListNameAsync(string path)
        {
            return base.ListNameAsync(path);
        }

        /// <summary>
        /// Neither path nor condition is passed to the base here.
        /// </summary>
        Task<string[]> IFileSystem.ListNameAsync(ExtendedAsyncCompletedEventHandler<string[]> completedHandler,
            object userToken)
        {
            return base.ListNameAsync(completedHandler, userToken);
        }

        Task<string[]> IFileSystem.ListNameAsync(object userToken)
        {
            return base.ListNameAsync(userToken);
        }

        Task<string[]> IFileSystem.ListNameAsync()
        {
            return base.ListNameAsync();
        }

        /// <summary>
        /// Old and new paths go to the base in that order. Swapping them at a call site reverses
        /// the rename, since nothing here compares or checks them.
        /// </summary>
        Task IFileSystem.RenameAsync(string oldPath, string newPath,
            AsyncCompletedEventHandler completedHandler, object userToken)
        {
            return base.RenameAsync(oldPath, newPath, completedHandler, userToken);
        }

        Task IFileSystem.RenameAsync(string oldPath, string newPath,
            object userToken)
        {
            return base.RenameAsync(oldPath, newPath, userToken);
        }

        Task IFileSystem.RenameAsync(string oldPath, string newPath)
        {
            return base.RenameAsync(oldPath, newPath);
        }

        /// <summary>
        /// The DateTime is passed through untouched, so any Kind or zone handling lives in the
        /// base.
        /// </summary>
        Task IFileSystem.SetLastWriteTimeAsync(string path, DateTime time,
            AsyncCompletedEventHandler completedHandler, object userToken)
        {
            return base.SetLastWriteTimeAsync(path, time, completedHandler, userToken);
        }

        Task IFileSystem.SetLastWriteTimeAsync(string path, DateTime time, object userToken)
        {
            return base.SetLastWriteTimeAsync(path, time, userToken);
        }

        Task IFileSystem.SetLastWriteTimeAsync(string path, DateTime time)
        {
            return base.SetLastWriteTimeAsync(path, time);
        }

        /// <summary>
        /// Checksum over an explicit range: type, path, offset and length are forwarded in that
        /// order, and the string result is the base's.
        /// </summary>
        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type,
            string path, long offset, long length,
            ExtendedAsyncCompletedEventHandler<string> completedHandler, object userToken)
        {
            return base.GetFileChecksumAsync(type, path, offset, length,
                completedHandler, userToken);
        }

        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type,
            string path, long offset, long length,
            object userToken)
        {
            return base.GetFileChecksumAsync(type, path, offset, length,
                userToken);
        }

        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type,
            string path, long offset, long length)
        {
            return base.GetFileChecksumAsync(type, path, offset, length);
        }

        /// <summary>
        /// Without offset and length, the base overload chosen has no range parameters, so any
        /// range it uses is its own.
        /// </summary>
        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type,
            string path, ExtendedAsyncCompletedEventHandler<string> completedHandler,
            object userToken)
        {
            return base.GetFileChecksumAsync(type, path, completedHandler, userToken);
        }

        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type,
            string path, object userToken)
        {
            return base.GetFileChecksumAsync(type, path, userToken);
        }

        Task<string> IFileSystem.GetFileChecksumAsync(FileChecksumType type,
            string path)
        {
            return base.GetFileChecksumAsync(type, path);
        }

        /// <summary>
        /// Copy to another file system. The target is typed FileSystem, not IFileSystem, so callers
        /// need a FileSystem-derived object.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, FileSystem target,
            string targetFileName, ExtendedAsyncCompletedEventHandler<long> completedHandler,
            object userToken)
        {
            return base.CopyToAsync(sourceFile, target, targetFileName, completedHandler,
                userToken);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, FileSystem target,
            string targetFileName, object userToken)
        {
            return base.CopyToAsync(sourceFile, target, targetFileName,
                userToken);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, FileSystem target,
            string targetFileName)
        {
            return base.CopyToAsync(sourceFile, target, targetFileName);
        }

        /// <summary>
        /// Same copy with the source named by a path string.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string sourceFileName, 
            FileSystem target, string targetFileName,
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(sourceFileName, target, targetFileName,
                completedHandler, userToken);
        }

        Task<long> IFileSystem.CopyToAsync(string sourceFileName, 
            FileSystem target, string targetFileName, object userToken)
        {
            return base.CopyToAsync(sourceFileName, target, targetFileName,
                userToken);
        }

        Task<long> IFileSystem.CopyToAsync(string sourceFileName, FileSystem target,
            string targetFileName)
        {
            return base.CopyToAsync(sourceFileName, target, targetFileName);
        }

        /// <summary>
        /// This overload takes a target AbstractFileInfo instead of a FileSystem plus file name.
        /// The source, offset, target, offset and length are forwarded in that order.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long fileOffset,
            AbstractFileInfo targetFile, long targetOffset, long length,
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(sourceFile, fileOffset, targetFile, targetOffset, length,
                completedHandler, userToken);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long fileOffset,
            AbstractFileInfo targetFile, long targetOffset, long length,
            object userToken)
        {
            return base.CopyToAsync(sourceFile, fileOffset, targetFile, targetOffset,
                length, userToken);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long fileOffset,
            AbstractFileInfo targetFile, long targetOffset, long length)
        {
            return base.CopyToAsync(sourceFile, fileOffset, targetFile, targetOffset,
                length);
        }

        /// <summary>
        /// File info source, FileSystem and name as target, with ranges. All eight arguments are
        /// forwarded one to one, with both offsets before the length.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, 
            long fileOffset, FileSystem target, string targetFileName,
            long targetOffset, long length, 
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(sourceFile, fileOffset, target, targetFileName,
                targetOffset, length, completedHandler, userToken);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile,
            long fileOffset, FileSystem target, string targetFileName,
            long targetOffset, long length, object userToken)
        {
            return base.CopyToAsync(sourceFile, fileOffset, target, targetFileName,
                targetOffset, length, userToken);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile,
            long fileOffset, FileSystem target, string targetFileName, long targetOffset,
            long length)
        {
            return base.CopyToAsync(sourceFile, fileOffset, target, targetFileName,
                targetOffset, length);
        }

        /// <summary>
        /// Ranged cross-file-system copy with the source named by a path string.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string sourceFileName,
            long fileOffset, FileSystem target, string targetFileName,
            long targetOffset, long length, 
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(sourceFileName, fileOffset, target, targetFileName, 
                targetOffset, length, completedHandler, userToken);
        }

        Task<long> IFileSystem.CopyToAsync(string sourceFileName,
            long fileOffset, FileSystem target, string targetFileName,
            long targetOffset, long length, object userToken)
        {
            return base.CopyToAsync(sourceFileName, fileOffset, target, targetFileName,
                targetOffset, length, userToken);
        }

        Task<long> IFileSystem.CopyToAsync(string sourceFileName, long fileOffset,
            FileSystem target, string targetFileName,
            long targetOffset, long length)
        {
            return base.CopyToAsync(sourceFileName, fileOffset, target, targetFileName,
                targetOffset, length);
        }

        /// <summary>
        /// Async copy into a Stream with a typed handler. The Task&lt;long&gt; comes straight from
        /// the base.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long fileOffset,
            Stream target, long targetOffset, long length,
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(sourceFile, fileOffset, target, targetOffset, length,
                completedHandler, userToken);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long fileOffset,
            Stream target, long targetOffset, long length, object userToken)
        {
            return base.CopyToAsync(sourceFile, fileOffset, target, targetOffset, length,
                userToken);
        }

        Task<long> IFileSystem.CopyToAsync(AbstractFileInfo sourceFile, long fileOffset, 
            Stream target, long targetOffset, long length)
        {
            return base.CopyToAsync(sourceFile, fileOffset, target, targetOffset, length);
        }

        /// <summary>
        /// Path-named source copied into a Stream.
        /// </summary>
        Task<long> IFileSystem.CopyToAsync(string sourceFileName, long fileOffset,
            Stream target, long targetOffset, long length,
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyToAsync(sourceFileName, fileOffset, target, targetOffset, length,
                completedHandler, userToken);
        }

        Task<long> IFileSystem.CopyToAsync(string sourceFileName, long fileOffset,
            Stream target, long targetOffset, long length, object userToken)
        {
            return base.CopyToAsync(sourceFileName, fileOffset, target, targetOffset, length,
                userToken);
        }

        Task<long> IFileSystem.CopyToAsync(string sourceFileName, long fileOffset,
            Stream target, long targetOffset, long length)
        {
            return base.CopyToAsync(sourceFileName, fileOffset, target, targetOffset, length);
        }

        /// <summary>
        /// Async CopyFrom into a target file info, with the stream passed first and the target
        /// second.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream source, AbstractFileInfo targetFile,
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyFromAsync(source, targetFile, completedHandler, userToken);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream source, AbstractFileInfo targetFile,
            object userToken)
        {
            return base.CopyFromAsync(source, targetFile, userToken);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream source, AbstractFileInfo targetFile)
        {
            return base.CopyFromAsync(source, targetFile);
        }

        /// <summary>
        /// Ranged form: source offset, target file info, target offset, then length.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream source, long sourceOffset,
            AbstractFileInfo targetFile, long targetOffset, long length, 
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyFromAsync(source, sourceOffset, targetFile, targetOffset,
                length, completedHandler, userToken);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream source, long sourceOffset,
            AbstractFileInfo targetFile, long targetOffset, long length,
            object userToken)
        {
            return base.CopyFromAsync(source, sourceOffset, targetFile, targetOffset,
                length, userToken);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream source, long sourceOffset,
            AbstractFileInfo targetFile, long targetOffset, long length)
        {
            return base.CopyFromAsync(source, sourceOffset, targetFile, targetOffset,
                length);
        }

        /// <summary>
        /// Target named by a string instead of a file info object.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream source, string targetFileName,
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyFromAsync(source, targetFileName, completedHandler,
                userToken);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream source, string targetFileName,
            object userToken)
        {
            return base.CopyFromAsync(source, targetFileName, userToken);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream source, string targetFileName)
        {
            return base.CopyFromAsync(source, targetFileName);
        }

        /// <summary>
        /// Ranged copy with a path-named target.
        /// </summary>
        Task<long> IFileSystem.CopyFromAsync(Stream source, long sourceOffset,
            string targetFileName, long targetOffset, long length,
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.CopyFromAsync(source, sourceOffset, targetFileName, targetOffset,
                length, completedHandler, userToken);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream source, long sourceOffset,
            string targetFileName, long targetOffset, long length,
            object userToken)
        {
            return base.CopyFromAsync(source, sourceOffset, targetFileName, targetOffset,
                length, userToken);
        }

        Task<long> IFileSystem.CopyFromAsync(Stream source, long sourceOffset,
            string targetFileName, long targetOffset, long length)
        {
            return base.CopyFromAsync(source, sourceOffset, targetFileName, targetOffset,
                length);
        }

        /// <summary>
        /// Synchronous. The FileSystemTransferStatistics object comes back from the base unchanged,
        /// and the effect of the recursive flag is decided there.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.DeleteDirectory(string path, bool recursive)
        {
            return base.DeleteDirectory(path, recursive);
        }

        FileSystemTransferStatistics IFileSystem.DeleteDirectory(string path,
            bool recursive, SearchCondition condition)
        {
            return base.DeleteDirectory(path, recursive, condition);
        }

        /// <summary>
        /// This condition is a plain string, distinct from the SearchCondition overload above. Its
        /// static type keeps the base call on the string overload, and its text is handed on as-is.
        /// </summary>
        FileSystemTransferStatistics IFileSystem.DeleteDirectory(string path, 
            bool recursive, string condition)
        {
            return base.DeleteDirectory(path, recursive, condition);
        }

        /// <summary>
        /// Directory size as a long, with condition, recursive flag, handler and token forwarded.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive,
            SearchCondition condition, 
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.GetDirectorySizeAsync(path, recursive, condition, completedHandler,
                userToken);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive,
            SearchCondition condition, object userToken)
        {
            return base.GetDirectorySizeAsync(path, recursive, condition, userToken);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, 
            SearchCondition condition)
        {
            return base.GetDirectorySizeAsync(path, recursive, condition);
        }

        /// <summary>
        /// String-condition variant of the size query, resolved to the base's string overload by
        /// type.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, 
            string condition, ExtendedAsyncCompletedEventHandler<long> completedHandler,
            object userToken)
        {
            return base.GetDirectorySizeAsync(path, recursive, condition, completedHandler,
                userToken);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, 
            string condition, object userToken)
        {
            return base.GetDirectorySizeAsync(path, recursive, condition, userToken);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, 
            string condition)
        {
            return base.GetDirectorySizeAsync(path, recursive, condition);
        }

        /// <summary>
        /// No condition is passed, so the base's default applies.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, 
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.GetDirectorySizeAsync(path, recursive, completedHandler, userToken);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive, 
            object userToken)
        {
            return base.GetDirectorySizeAsync(path, recursive, userToken);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, bool recursive)
        {
            return base.GetDirectorySizeAsync(path, recursive);
        }

        /// <summary>
        /// Neither condition nor recursive flag is given, so the base's defaults apply to both.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path, 
            ExtendedAsyncCompletedEventHandler<long> completedHandler, object userToken)
        {
            return base.GetDirectorySizeAsync(path, completedHandler, userToken);
        }

        Task<long> IFileSystem.GetDirectorySizeAsync(string path, object userToken)
        {
            return base.GetDirectorySizeAsync(path, userToken);
        }

        /// <summary>
        /// Shortest size overload: only the path reaches the base.
        /// </summary>
        Task<long> IFileSystem.GetDirectorySizeAsync(string path)
        {
            return base.GetDirectorySizeAsync(path);
        }

        #endregion
    }
	#endregion Ftp
}
