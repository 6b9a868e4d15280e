/*
 * Starts asynchronous listing, rename, timestamp, checksum and copy operations on a FileSystem and
 * reports each result through a callback or an event. Shorter overloads fill in defaults and
 * forward to a fuller overload. The fuller overload checks its arguments on the caller's thread,
 * then passes an integer code and an argument array to AsyncHelper.InvokeSimpleAbstractAsync, with
 * ExecuteAsyncMethod as the worker. When the caller supplies no callback, a protected
 * On...Completed method is used instead; it raises the matching event from that event's delegate
 * field. Most copy overloads first pack source, destination, offsets and length into a
 * ProgressFileItem built by FileSystemTransferStatistics.CreateProgressFileItemStatic.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace ComponentPro.IO
{
	public partial class FileSystem
	{
		/// <summary>
		/// Passes OnListDirectoryCompleted as the callback, so the caller gets the result through
		/// that method rather than through a delegate of its own.
		/// </summary>
		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, bool alwaysIncludeDirectories, object userState)
		{
			return ListDirectoryAsync(path, searchCondition, alwaysIncludeDirectories, OnListDirectoryCompleted, userState);
		}

		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, bool alwaysIncludeDirectories)
		{
			return ListDirectoryAsync(path, searchCondition, alwaysIncludeDirectories, OnListDirectoryCompleted, null);
		}

		/// <summary>
		/// Sets alwaysIncludeDirectories to false, so only the listing overloads that take that
		/// flag can turn it on.
		/// </summary>
		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
		{
			return ListDirectoryAsync(path, searchCondition, false, callback, userState);
		}

		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, object userState)
		{
			return ListDirectoryAsync(path, searchCondition, OnListDirectoryCompleted, userState);
		}

		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition)
		{
			return ListDirectoryAsync(path, searchCondition, OnListDirectoryCompleted, null);
		}

		/// <summary>
		/// Passes a null searchCondition and false down to the five-argument overload, which
		/// receives them unchanged.
		/// </summary>
		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
		{
			return ListDirectoryAsync(path, null, false, callback, userState);
		}

		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(string path, object userState)
		{
			return ListDirectoryAsync(path, null, false, OnListDirectoryCompleted, userState);
		}

		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(string path)
		{
			return ListDirectoryAsync(path, null, false, OnListDirectoryCompleted, null);
		}

		/// <summary>
		/// None of the listing overloads checks the path, so the null passed here reaches the
		/// five-argument overload as is.
		/// </summary>
		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
		{
			return ListDirectoryAsync(null, null, false, callback, userState);
		}

		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(object userState)
		{
			return ListDirectoryAsync(null, null, false, OnListDirectoryCompleted, userState);
		}

		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync()
		{
			return ListDirectoryAsync(null, null, false, OnListDirectoryCompleted, null);
		}

		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
		{
			return ListDirectoryAsync(null, searchCondition, false, callback, userState);
		}

		/// <summary>
		/// Goes through the three-argument overload above, which supplies the null path and the
		/// false flag.
		/// </summary>
		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition, object userState)
		{
			return ListDirectoryAsync(searchCondition, OnListDirectoryCompleted, userState);
		}

		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition)
		{
			return ListDirectoryAsync(searchCondition, OnListDirectoryCompleted, null);
		}


		/// <summary>
		/// Both accessors are marked Synchronized, so on this instance method they lock the
		/// FileSystem object. Two threads that subscribe and unsubscribe at the same time then
		/// cannot overwrite each other's result of Combine or Remove. Both calls return a new
		/// delegate, which must be cast back to the generic handler type.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<string[]> ListNameCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { w = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Combine(w, value); }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { w = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Remove(w, value); }
		}

		/// <summary>
		/// Copies the field into a local before the null test. A concurrent unsubscribe that clears
		/// the field between the test and the call then cannot cause a null invocation. Overrides
		/// can change or suppress the event, since completion reaches this method whenever a
		/// shorter overload supplies it.
		/// </summary>
		protected virtual void OnListNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string[]> e)
		{
			ExtendedAsyncCompletedEventHandler<string[]> handler = w;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// Packs path and searchCondition into the argument array in that order, after the code 18.
		/// Unlike RenameAsync, no path check is done here, so the null paths from the shorter
		/// overloads reach the worker unchanged.
		/// </summary>
		public ExtendedAsyncResult<string[]> ListNameAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
		{
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 18, new object[] { path, searchCondition });
		}

		/// <summary>
		/// Supplies OnListNameCompleted as the callback, so ListNameCompleted subscribers receive
		/// the string array.
		/// </summary>
		public ExtendedAsyncResult<string[]> ListNameAsync(string path, SearchCondition searchCondition, object userState)
		{
			return ListNameAsync(path, searchCondition, OnListNameCompleted, userState);
		}

		public ExtendedAsyncResult<string[]> ListNameAsync(string path, SearchCondition searchCondition)
		{
			return ListNameAsync(path, searchCondition, OnListNameCompleted, null);
		}

		/// <summary>
		/// A null searchCondition stands in for the missing filter. Every name-listing overload
		/// without one reaches the full method through this one.
		/// </summary>
		public ExtendedAsyncResult<string[]> ListNameAsync(string path, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
		{
			return ListNameAsync(path, null, callback, userState);
		}

		public ExtendedAsyncResult<string[]> ListNameAsync(string path, object userState)
		{
			return ListNameAsync(path, OnListNameCompleted, userState);
		}

		public ExtendedAsyncResult<string[]> ListNameAsync(string path)
		{
			return ListNameAsync(path, OnListNameCompleted, null);
		}

		/// <summary>
		/// Forwards a null path; the three overloads below build on this one and on the path-only
		/// variants.
		/// </summary>
		public ExtendedAsyncResult<string[]> ListNameAsync(ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
		{
			return ListNameAsync(null, callback, userState);
		}

		public ExtendedAsyncResult<string[]> ListNameAsync(object userState)
		{
			return ListNameAsync(null, OnListNameCompleted, userState);
		}

		public ExtendedAsyncResult<string[]> ListNameAsync()
		{
			return ListNameAsync(null, OnListNameCompleted, null);
		}

		

		/// <summary>
		/// Uses += and -= on the non-generic AsyncCompletedEventHandler, which does the same
		/// Combine and Remove as the explicit calls above. The same instance lock guards the field.
		/// </summary>
		public event AsyncCompletedEventHandler RenameCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { z += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { z -= value; }
		}

		/// <summary>
		/// Takes the same local-copy snapshot as the other raisers. A rename returns no value, so
		/// the plain AsyncCompletedEventArgs carries only error, cancellation and user state.
		/// </summary>
		protected virtual void OnRenameCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler handler = z;
			if (handler != null) handler(sender, e);
		}


		/// <summary>
		/// Checks path first and newPath second, each before anything is queued. Any exception from
		/// CheckAbsolutePath therefore surfaces in this call and not in the completion callback. If
		/// both paths are bad, the error names "path".
		/// </summary>
		public ExtendedAsyncResult RenameAsync(string path, string newPath, AsyncCompletedEventHandler callback, object userState)
		{
			CheckAbsolutePath(path, "path");
			CheckAbsolutePath(newPath, "newPath");
			// The array keeps the order path, newPath, and the worker receives it with the code 3.
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 3, new object[] { path, newPath });
		}

		public ExtendedAsyncResult RenameAsync(string path, string newPath, object userState)
		{
			return RenameAsync(path, newPath, OnRenameCompleted, userState);
		}

		public ExtendedAsyncResult RenameAsync(string path, string newPath)
		{
			return RenameAsync(path, newPath, OnRenameCompleted, null);
		}

		/// <summary>
		/// Same synchronized add and remove scheme as RenameCompleted, on a separate field.
		/// </summary>
		public event AsyncCompletedEventHandler SetLastWriteTimeCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { aa += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { aa -= value; }
		}

		protected virtual void OnSetLastWriteTimeCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler handler = aa;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// Only the path is checked. The DateTime is boxed into the object array as the second
		/// element, after the path, and sent with the code 4.
		/// </summary>
		public ExtendedAsyncResult SetLastWriteTimeAsync(string path, DateTime newDateTime, AsyncCompletedEventHandler callback, object userState)
		{
			CheckAbsolutePath(path, "path");
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 4, new object[] { path, newDateTime });
		}

		public ExtendedAsyncResult SetLastWriteTimeAsync(string path, DateTime newDateTime, object userState)
		{
			return SetLastWriteTimeAsync(path, newDateTime, OnSetLastWriteTimeCompleted, userState);
		}

		public ExtendedAsyncResult SetLastWriteTimeAsync(string path, DateTime newDateTime)
		{
			return SetLastWriteTimeAsync(path, newDateTime, OnSetLastWriteTimeCompleted, null);
		}

		/// <summary>
		/// Generic event that delivers the checksum string. Its accessors use explicit Combine and
		/// Remove with a cast, like ListNameCompleted.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<string> GetFileChecksumCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ab = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(ab, value); }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ab = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(ab, value); }
		}

		protected virtual void OnGetFileChecksumCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			ExtendedAsyncCompletedEventHandler<string> handler = ab;
			if (handler != null) handler(sender, e);
		}
		
		/// <summary>
		/// Checks the path first, then offset and length together through Util.CheckOffsetAndCount.
		/// Note that a bad length is reported under the parameter name "count". The array order is
		/// type, path, offset, length, with the code 22.
		/// </summary>
		public ExtendedAsyncResult<string> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			CheckAbsolutePath(path, "path");
			Util.CheckOffsetAndCount(offset, "offset", length, "count");
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 22, new object[] { type, path, offset, length });
		}

		public ExtendedAsyncResult<string> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length, object userState)
		{
			return GetFileChecksumAsync(type, path, offset, length, OnGetFileChecksumCompleted, userState);
		}

		public ExtendedAsyncResult<string> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length)
		{
			return GetFileChecksumAsync(type, path, offset, length, OnGetFileChecksumCompleted, null);
		}

		/// <summary>
		/// Supplies offset 0 and length -1. These pass through the same CheckOffsetAndCount call as
		/// values a caller gives to the full overload.
		/// </summary>
		public ExtendedAsyncResult<string> GetFileChecksumAsync(FileChecksumType type, string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return GetFileChecksumAsync(type, path, 0L, -1L, callback, userState);
		}

		public ExtendedAsyncResult<string> GetFileChecksumAsync(FileChecksumType type, string path, object userState)
		{
			return GetFileChecksumAsync(type, path, OnGetFileChecksumCompleted, userState);
		}

		public ExtendedAsyncResult<string> GetFileChecksumAsync(FileChecksumType type, string path)
		{
			return GetFileChecksumAsync(type, path, OnGetFileChecksumCompleted, null);
		}


		/// <summary>
		/// Both copy-to event accessors lock the instance and rebuild the delegate with Combine or
		/// Remove. The long result type matches the ExtendedAsyncResult&lt;long&gt; returned by
		/// every CopyToAsync overload.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<long> CopyToCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ac = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(ac, value); }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ac = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(ac, value); }
		}

		protected virtual void OnCopyToCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			ExtendedAsyncCompletedEventHandler<long> handler = ac;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// Static entry point that needs no FileSystem instance. It forwards a null owner, so no
		/// FileSystem acts as owner of the operation.
		/// </summary>
		public static ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, AbstractFileInfo destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return CopyToAsyncCore(null, sourceFile, destinationFile, callback, userState);
		}

		/// <summary>
		/// Both files must be non-null, or an ArgumentNullException is thrown before anything
		/// starts. The AsyncOperation comes from the source file's file system and falls back to
		/// the destination's only when the source value is null. For example, if only the
		/// destination system holds one, the destination's is used.
		/// </summary>
		internal static ExtendedAsyncResult<long> CopyToAsyncCore(IAsyncOwner owner, AbstractFileInfo sourceFile, AbstractFileInfo destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (destinationFile == null) throw new ArgumentNullException("destinationFile");
			AsyncOperation asyncOperation = sourceFile.FileSystem.c_ABA ?? destinationFile.FileSystem.c_ABA;
			// Builds a whole-file copy item: source file at offset 0, destination file at offset
			// 0, and length -1. The path and stream slots are null, because both ends are given as
			// file objects.
			ProgressFileItem progressFileItem = FileSystemTransferStatistics.CreateProgressFileItemStatic(asyncOperation, sourceFile.FileSystem, sourceFile, null, null, 0, destinationFile.FileSystem, destinationFile, null, null, 0, -1);
			// Because this method is static, ExecuteAsyncMethod must be static too. The given
			// owner, possibly null, goes in place of this, and the array holds the progress item
			// followed by a null.
			return AsyncHelper.InvokeSimpleAbstractAsync(owner, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 24, new object[] { progressFileItem, null });
		}

		/// <summary>
		/// Checks the destination name with the destination file system's own CheckAbsolutePath,
		/// because the name is resolved there, not in this instance. The source file itself gets
		/// only a null check.
		/// </summary>
		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, FileSystem destinationFileSystem, string destinationFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (destinationFileSystem == null) throw new ArgumentNullException("destinationFileSystem");
			destinationFileSystem.CheckAbsolutePath(destinationFileName, "destinationFileName");
			// Unlike the static overload, this uses this instance's AsyncOperation and names this
			// instance as the source system. The destination is given only by name, with no file
			// object.
			ProgressFileItem progressFileItem = FileSystemTransferStatistics.CreateProgressFileItemStatic(c_ABA, this, sourceFile, null, null, 0, destinationFileSystem, null, destinationFileName, null, 0, -1);
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 24, new object[] { progressFileItem, null });
		}

		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, FileSystem destinationFileSystem, string destinationFileName, object userState)
		{
			return CopyToAsync(sourceFile, destinationFileSystem, destinationFileName, OnCopyToCompleted, userState);
		}

		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, FileSystem destinationFileSystem, string destinationFileName)
		{
			return CopyToAsync(sourceFile, destinationFileSystem, destinationFileName, OnCopyToCompleted, null);
		}

		/// <summary>
		/// Checks the source path with this instance's rules and the destination path with the
		/// destination system's rules. The order matters: a bad source path is reported even when
		/// destinationFileSystem is null.
		/// </summary>
		public ExtendedAsyncResult<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			CheckAbsolutePath(sourceFilePath, "sourceFilePath");
			if (destinationFileSystem == null) throw new ArgumentNullException("destinationFileSystem");
			destinationFileSystem.CheckAbsolutePath(destinationFilePath, "destinationFilePath");
			// The source goes in the path slot, not the file slot. Offsets are 0 and length is -1,
			// as in the other whole-file overloads.
			ProgressFileItem progressFileItem = FileSystemTransferStatistics.CreateProgressFileItemStatic(c_ABA, this, null, sourceFilePath, null, 0, destinationFileSystem, null, destinationFilePath, null, 0, -1);
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 24, new object[] { progressFileItem, null });
		}

		public ExtendedAsyncResult<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, object userState)
		{
			return CopyToAsync(sourceFilePath, destinationFileSystem, destinationFilePath, OnCopyToCompleted, userState);
		}

		public ExtendedAsyncResult<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath)
		{
			return CopyToAsync(sourceFilePath, destinationFileSystem, destinationFilePath, OnCopyToCompleted, null);
		}

		/// <summary>
		/// The offsets are checked differently. sourceOffset only has to be non-negative, while
		/// destinationOffset and length are checked together by CheckOffsetAndCount. A negative
		/// destinationOffset is reported by that helper, not by the explicit sourceOffset test.
		/// </summary>
		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, long length, AbstractFileInfo destinationFile, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (destinationFile == null) throw new ArgumentNullException("destinationFile");
			if (sourceOffset < 0) throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
			Util.CheckOffsetAndCount(destinationOffset, "destinationOffset", length, "length");
			// Takes the destination file system from destinationFile. The offsets and length given
			// here replace the 0, 0, -1 of the whole-file overloads.
			ProgressFileItem progressFileItem = FileSystemTransferStatistics.CreateProgressFileItemStatic(c_ABA, this, sourceFile, null, null, sourceOffset, destinationFile.FileSystem, destinationFile, null, null, destinationOffset, length);
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 24, new object[] { progressFileItem, null });
		}

		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, long length, AbstractFileInfo destinationFile, long sourceOffset, long destinationOffset, object userState)
		{
			return CopyToAsync(sourceFile, length, destinationFile, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
		}

		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, long length, AbstractFileInfo destinationFile, long sourceOffset, long destinationOffset)
		{
			return CopyToAsync(sourceFile, length, destinationFile, sourceOffset, destinationOffset, OnCopyToCompleted, null);
		}

		/// <summary>
		/// Combines a file-object source with a path destination. The destination path is checked
		/// before the offsets, so a bad path is reported even when the offsets are also invalid.
		/// </summary>
		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (destinationFileSystem == null) throw new ArgumentNullException("destinationFileSystem");
			destinationFileSystem.CheckAbsolutePath(destinationFilePath, "destinationFilePath");
			if (sourceOffset < 0) throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
			Util.CheckOffsetAndCount(destinationOffset, "destinationOffset", length, "length");
			ProgressFileItem progressFileItem = FileSystemTransferStatistics.CreateProgressFileItemStatic(c_ABA, this, sourceFile, null, null, sourceOffset, destinationFileSystem, null, destinationFilePath, null, destinationOffset, length);
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 24, new object[] { progressFileItem, null });
		}

		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, object userState)
		{
			return CopyToAsync(sourceFile, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
		}

		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset)
		{
			return CopyToAsync(sourceFile, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, null);
		}

		/// <summary>
		/// Validation order: source path, then destination system, then destination path, then
		/// sourceOffset, then destinationOffset with length. The first failure stops the call
		/// before any ProgressFileItem is built.
		/// </summary>
		public ExtendedAsyncResult<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			CheckAbsolutePath(sourceFilePath, "sourceFilePath");
			if (destinationFileSystem == null) throw new ArgumentNullException("destinationFileSystem");
			destinationFileSystem.CheckAbsolutePath(destinationFilePath, "destinationFilePath");
			if (sourceOffset < 0) throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
			Util.CheckOffsetAndCount(destinationOffset, "destinationOffset", length, "length");
			ProgressFileItem progressFileItem = FileSystemTransferStatistics.CreateProgressFileItemStatic(c_ABA, this, null, sourceFilePath, null, sourceOffset, destinationFileSystem, null, destinationFilePath, null, destinationOffset, length);
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 24, new object[] { progressFileItem, null });
		}

		public ExtendedAsyncResult<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, object userState)
		{
			return CopyToAsync(sourceFilePath, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
		}

		public ExtendedAsyncResult<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset)
		{
			return CopyToAsync(sourceFilePath, length, destinationFileSystem, destinationFilePath, sourceOffset, destinationOffset, OnCopyToCompleted, null);
		}

		/// <summary>
		/// Writes into a caller-supplied stream. The destination file system, file and path slots
		/// are left null, and the stream takes the tenth slot together with destinationOffset and
		/// length.
		/// </summary>
		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (destStream == null) throw new ArgumentNullException("destStream");
			if (sourceOffset < 0) throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
			Util.CheckOffsetAndCount(destinationOffset, "destinationOffset", length, "length");
			ProgressFileItem progressFileItem = FileSystemTransferStatistics.CreateProgressFileItemStatic(c_ABA, this, sourceFile, null, null, sourceOffset, null, null, null, destStream, destinationOffset, length);
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 24, new object[] { progressFileItem, null });
		}

		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset, object userState)
		{
			return CopyToAsync(sourceFile, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
		}

		public ExtendedAsyncResult<long> CopyToAsync(AbstractFileInfo sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset)
		{
			return CopyToAsync(sourceFile, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, null);
		}

		/// <summary>
		/// Same as the stream overload above, except that the source is a path checked by this
		/// instance. Whether the stream is at the right position is left to the worker that
		/// receives destinationOffset.
		/// </summary>
		public ExtendedAsyncResult<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			CheckAbsolutePath(sourceFilePath, "sourceFilePath");
			if (destStream == null) throw new ArgumentNullException("destStream");
			if (sourceOffset < 0) throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
			Util.CheckOffsetAndCount(destinationOffset, "destinationOffset", length, "length");
			ProgressFileItem progressFileItem = FileSystemTransferStatistics.CreateProgressFileItemStatic(c_ABA, this, null, sourceFilePath, null, sourceOffset, null, null, null, destStream, destinationOffset, length);
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 24, new object[] { progressFileItem, null });
		}

		public ExtendedAsyncResult<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset, object userState)
		{
			return CopyToAsync(sourceFilePath, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, userState);
		}

		public ExtendedAsyncResult<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset)
		{
			return CopyToAsync(sourceFilePath, length, destStream, sourceOffset, destinationOffset, OnCopyToCompleted, null);
		}


		/// <summary>
		/// Separate event for copies that read from a stream into a file system, with the same
		/// locking and Combine and Remove pattern as CopyToCompleted.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<long> CopyFromCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ad = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(ad, value); }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ad = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(ad, value); }
		}

		/// <summary>
		/// Raised with the long result of a copy-from operation whenever an overload falls back to
		/// it. The snapshot keeps it free of races with unsubscribing threads.
		/// </summary>
		protected virtual void OnCopyFromCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			ExtendedAsyncCompletedEventHandler<long> handler = ad;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// Builds no ProgressFileItem. The raw values go straight into the array with the code 23,
		/// in this order: source stream, source offset 0, destination file system, destination
		/// file, a null, destination offset 0, length -1.
		/// </summary>
		public ExtendedAsyncResult<long> CopyFromAsync(Stream source, AbstractFileInfo destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (destinationFile == null) throw new ArgumentNullException("destinationFile");
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 23, new object[] { source, 0L, destinationFile.FileSystem, destinationFile, null, 0L, -1L });
		}

		public ExtendedAsyncResult<long> CopyFromAsync(Stream source, AbstractFileInfo destinationFile, object userState)
		{
			return CopyFromAsync(source, destinationFile, OnCopyFromCompleted, userState);
		}

		public ExtendedAsyncResult<long> CopyFromAsync(Stream source, AbstractFileInfo destinationFile)
		{
			return CopyFromAsync(source, destinationFile, OnCopyFromCompleted, null);
		}

		/// <summary>
		/// Here the offset roles are the reverse of CopyToAsync. destinationOffset only has to be
		/// non-negative, while sourceOffset and length are checked as a pair. The parameter order
		/// also differs: sourceOffset directly follows source, and length comes last.
		/// </summary>
		public ExtendedAsyncResult<long> CopyFromAsync(Stream source, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (destinationFile == null) throw new ArgumentNullException("destinationFile");
			if (destinationOffset < 0) throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");
			Util.CheckOffsetAndCount(sourceOffset, "sourceOffset", length, "length");
			// Uses the same array layout as the whole-stream overload, so the worker can read both
			// the same way. Only the offset and length slots carry the caller's values instead of
			// 0, 0 and -1.
			return AsyncHelper.InvokeSimpleAbstractAsync(this, callback, userState, new AsyncMethodHandler(ExecuteAsyncMethod), 23, new object[] { source, sourceOffset, destinationFile.FileSystem, destinationFile, null, destinationOffset, length });
		}

	}
}
#pragma warning restore 1591
