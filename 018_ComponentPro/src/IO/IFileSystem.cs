#pragma warning disable
namespace ComponentPro.IO {
	using System;
	using System.IO;
	using ComponentPro.IO;
	using System.ComponentModel;
	using System.Threading.Tasks;
	using Cs = System.Collections;
	
	/// <summary>
	/// Operations that return a value pair with ExtendedAsyncCompletedEventHandler&lt;T&gt; and
	/// Task&lt;T&gt;, where T is the blocking method's return type. Void operations such as Rename,
	/// DeleteFile and CreateSymlink use the plain AsyncCompletedEventHandler and Task. Many
	/// overload families differ only in a trailing callback or object userState, so C# overload
	/// resolution decides which member a call reaches. Some argument choices therefore land in a
	/// different overload than the parameter names suggest.
	/// </summary>
	public interface IFileSystem {
		/// <summary>
		/// Returns a string, while DeleteDirectory(string) returns nothing; CreateDirectoryAsync
		/// delivers the same string through Task&lt;string&gt; and a handler typed on string.
		/// </summary>
		string CreateDirectory(string path);
		/// <summary>
		/// The one-argument form returns void, yet DeleteDirectoryAsync(path) yields
		/// FileSystemTransferStatistics like the recursive DeleteDirectory(path, recursive). The
		/// blocking and async results therefore differ for the one-argument case.
		/// </summary>
		void DeleteDirectory(string path);
		/// <summary>
		/// This is the fullest bool form, taking a path, a filter and a recursion flag, and the
		/// shorter overloads drop parameters from the right. ListDirectoryAsync has no form taking
		/// a bool recursive; it copies only the int flags sibling.
		/// </summary>
		FileInfoCollection ListDirectory(string path, SearchCondition searchCondition, bool recursive);
		/// <summary>
		/// Takes no path, so the directory it lists is chosen by the implementation. The only
		/// members here that name a current directory are GetCurrentDirectory and
		/// SetCurrentDirectory.
		/// </summary>
		FileInfoCollection ListDirectory();
		FileInfoCollection ListDirectory(SearchCondition searchCondition);
		FileInfoCollection ListDirectory(string path);
		FileInfoCollection ListDirectory(string path, SearchCondition searchCondition);
		/// <summary>
		/// Replaces the bool recursive with an int flags value whose meaning this interface does
		/// not define; the widest ListDirectoryAsync overloads copy this shape.
		/// </summary>
		FileInfoCollection ListDirectory(string path, SearchCondition searchCondition, int flags);
		/// <summary>
		/// Returns names as a string array instead of a FileInfoCollection, and no ListName
		/// overload takes a recursion flag or a flags value.
		/// </summary>
		string[] ListName();
		string[] ListName(string path);
		string[] ListName(string path, SearchCondition searchCondition);
		bool DirectoryExists(string directoryPath);
		/// <summary>
		/// With exactly two string arguments C# binds here rather than to the params overload,
		/// since a normal-form match beats an expanded params match. A call such as CombinePath(a,
		/// b, c) reaches the params form instead.
		/// </summary>
		string CombinePath(string path1, string path2);
		/// <summary>
		/// Because of params, CombinePath() with no arguments compiles and passes an empty array,
		/// while an explicit string[] argument is passed through as the array itself.
		/// </summary>
		string CombinePath(params string[] paths);
		/// <summary>
		/// None of the path helpers from GetDirectoryName through GetFullPath, nor CombinePath or
		/// NormalizePath, has an Async overload or a Completed event. They are called directly even
		/// from asynchronous code.
		/// </summary>
		string GetDirectoryName(string path);
		string GetFileName(string path);
		bool IsPathRooted(string path);
		string GetFullPath(string path);
		bool FileExists(string filePath);
		/// <summary>
		/// Tests a directory against a SearchCondition instead of naming one file. FileExistsAsync
		/// offers both shapes, and a SearchCondition passed as its second argument selects the
		/// directory form rather than being taken as userState.
		/// </summary>
		bool FileExists(string directoryPath, SearchCondition searchCondition);
		/// <summary>
		/// Rename has no return value, so RenameCompleted is a plain AsyncCompletedEventHandler and
		/// RenameAsync returns a non-generic Task.
		/// </summary>
		void Rename(string path, string newPath);
		/// <summary>
		/// SetLastWriteTimeAsync names this parameter newDateTime, so a named argument written as
		/// lastWriteTime: compiles here but not on the async form.
		/// </summary>
		void SetLastWriteTime(string path, DateTime lastWriteTime);
		DateTime GetLastWriteTime(string path);
		long GetFileLength(string filePath);
		FileInfoBase GetItemInfo(string path);
		void DeleteFile(string path);
		/// <summary>
		/// Takes the same type that GetItemInfo and CreateFileInfo return, so a looked-up item can
		/// be passed straight in instead of its path string.
		/// </summary>
		void DeleteFile(FileInfoBase fileInfo);
		Checksum GetFileChecksum(FileChecksumType type, string path);
		/// <summary>
		/// Checksums a slice given by offset and count. GetFileChecksumAsync takes its arguments in
		/// the same order but names the last one length, which matters only for named arguments.
		/// </summary>
		Checksum GetFileChecksum(FileChecksumType type, string path, long offset, long count);
		/// <summary>
		/// CreateSymlink and CreateSymlinkAsync both take path before target. Swapping the two
		/// strings still compiles, so the order has to be kept by hand.
		/// </summary>
		void CreateSymlink(string path, string target);
		string ResolveSymlink(string path);
		string NormalizePath(string path);
		/// <summary>
		/// This overload takes no separator array, while the longest one below adds explicit
		/// separators. Both encode the leading and trailing separator choices as OptionValue rather
		/// than as a bool like normalizeSpecialDirs.
		/// </summary>
		string NormalizePath(string path, bool normalizeSpecialDirs, OptionValue persistLeadingSeparator, OptionValue persistEndSeparator);
		string NormalizePath(string path, char[] separators, bool normalizeSpecialDirs, OptionValue persistLeadingSeparator, OptionValue persistEndSeparator);
		/// <summary>
		/// Copies to another file system type the destination as the FileSystem class, not
		/// IFileSystem, so only FileSystem instances can be targets. Every CopyTo and CopyFrom
		/// overload returns a long.
		/// </summary>
		long CopyTo(FileInfoBase sourceFile, FileSystem destinationFileSystem, string destinationFileName);
		long CopyTo(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath);
		/// <summary>
		/// CopyTo overloads with offsets put length right after the source and both offsets last.
		/// For example, copying length 100 from source offset 10 to destination offset 0 is written
		/// CopyTo(src, 100, dest, 10, 0).
		/// </summary>
		long CopyTo(FileInfoBase sourceFile, long length, FileInfoBase destinationFile, long sourceOffset, long destinationOffset);
		long CopyTo(FileInfoBase sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset);
		long CopyTo(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset);
		/// <summary>
		/// Stream destinations keep the length-then-offsets order of the file overloads, with
		/// destStream in place of a destination file.
		/// </summary>
		long CopyTo(FileInfoBase sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset);
		long CopyTo(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset);
		/// <summary>
		/// CopyFrom runs the other way, reading a Stream into a file, and its two-argument forms
		/// take no offsets or length.
		/// </summary>
		long CopyFrom(Stream source, FileInfoBase destinationFile);
		/// <summary>
		/// Unlike CopyTo, each offset sits next to its own target and length comes last. The CopyTo
		/// example above, length 100 from source offset 10 to destination offset 0, becomes
		/// CopyFrom(stream, 10, dest, 0, 100). Mixing up the two orders still compiles, because
		/// every one of these values is a long.
		/// </summary>
		long CopyFrom(Stream source, long sourceOffset, FileInfoBase destinationFile, long destinationOffset, long length);
		long CopyFrom(Stream source, string destFilePath);
		long CopyFrom(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length);
		/// <summary>
		/// Uses a plain EventHandler&lt;TransferConfirmEventArgs&gt; rather than an async
		/// completion event. Unlike the Completed events, it carries no attributes hiding it from
		/// editors or designers.
		/// </summary>
		event EventHandler<TransferConfirmEventArgs> TransferConfirm;
		/// <summary>
		/// Both Cancel members return bool. The object overloads of Cancel and IsCanceling take the
		/// same type as the userState parameters of the Async methods, but nothing in the
		/// signatures links a given value to a given call.
		/// </summary>
		bool Cancel();
		bool Cancel(object userState);
		bool IsCanceling();
		bool IsCanceling(object userState);
		int UniqueId {get;}
		int ThreadId {get;}
		/// <summary>
		/// DirectorySeparators and InvalidPathChars are get-only, while InvalidFileNameChars below
		/// can be replaced by the caller.
		/// </summary>
		char[] DirectorySeparators {get;}
		char[] InvalidPathChars {get;}
		char[] InvalidFileNameChars {get;set;}
		/// <summary>
		/// This is a nullable char, so null is a value distinct from every character, including
		/// '\0'.
		/// </summary>
		char? InvalidFileNameCharsSubstitution {get;set;}
		/// <summary>
		/// The property shares its name with its type. In implementing code C# lets
		/// FileSystemFeatures.X reach instance members through the property and static members
		/// through the type, so renaming either one can change what such expressions bind to.
		/// </summary>
		FileSystemFeatures FileSystemFeatures {get;}
		string GetCurrentDirectory();
		void SetCurrentDirectory(string path);
		FileChecksumType[] GetSupportedChecksumTypes();
		/// <summary>
		/// The three overloads build a FileInfoBase in different ways: with an isFile flag, with an
		/// extra originalPath beside path, or from the path alone. The path-only form leaves the
		/// choice between file and directory to the implementation.
		/// </summary>
		FileInfoBase CreateFileInfo(string path, bool isFile);
		FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile);
		FileInfoBase CreateFileInfo(string path);
		bool InvokeFromCurrentThreads {get;set;}
		/// <summary>
		/// EditorBrowsable Never hides the event from code completion, and Browsable false keeps it
		/// out of the Properties window. DesignerSerializationVisibility Hidden stops the designer
		/// writing it into generated code, but code can still subscribe to the event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<string> CreateDirectoryCompleted;
		/// <summary>
		/// A call with only a path binds to the overload below. Passing a handler as the second
		/// argument selects this one, since the identity conversion to the handler type beats the
		/// conversion to object.
		/// </summary>
		Task<string> CreateDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null);
		Task<string> CreateDirectoryAsync(string path, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event AsyncCompletedEventHandler SetCurrentDirectoryCompleted;
		Task SetCurrentDirectoryAsync(string path, System.ComponentModel.AsyncCompletedEventHandler callback, object userState = null);
		Task SetCurrentDirectoryAsync(string path, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<string> GetCurrentDirectoryCompleted;
		/// <summary>
		/// GetCurrentDirectoryAsync has no path parameter, so a single argument is taken as the
		/// callback if it is an ExtendedAsyncCompletedEventHandler&lt;string&gt;, and as userState
		/// otherwise.
		/// </summary>
		Task<string> GetCurrentDirectoryAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState = null);
		Task<string> GetCurrentDirectoryAsync(object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event AsyncCompletedEventHandler DeleteFileCompleted;
		/// <summary>
		/// Each DeleteFile shape has a callback form and a plain form, and a path string or a
		/// FileInfoBase selects its overload by static type.
		/// </summary>
		Task DeleteFileAsync(string path, AsyncCompletedEventHandler callback, object userState = null);
		Task DeleteFileAsync(string path, object userState = null);
		Task DeleteFileAsync(FileInfoBase fileInfo, AsyncCompletedEventHandler callback, object userState = null);
		Task DeleteFileAsync(FileInfoBase fileInfo, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<bool> DirectoryExistsCompleted;
		Task<bool> DirectoryExistsAsync(string directoryPath, ExtendedAsyncCompletedEventHandler<bool> callback, object userState = null);
		Task<bool> DirectoryExistsAsync(string directoryPath, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<bool> FileExistsCompleted;
		Task<bool> FileExistsAsync(string filePath, ExtendedAsyncCompletedEventHandler<bool> callback, object userState = null);
		Task<bool> FileExistsAsync(string filePath, object userState = null);
		Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<bool> callback, object userState = null);
		Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<DateTime> GetLastWriteTimeCompleted;
		Task<DateTime> GetLastWriteTimeAsync(string path, ExtendedAsyncCompletedEventHandler<DateTime> callback, object userState = null);
		Task<DateTime> GetLastWriteTimeAsync(string path, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<long> GetFileLengthCompleted;
		Task<long> GetFileLengthAsync(string filePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> GetFileLengthAsync(string filePath, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<FileInfoBase> GetItemInfoCompleted;
		Task<FileInfoBase> GetItemInfoAsync(string path, ExtendedAsyncCompletedEventHandler<FileInfoBase> callback, object userState = null);
		Task<FileInfoBase> GetItemInfoAsync(string path, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<FileInfoCollection> ListDirectoryCompleted;
		/// <summary>
		/// This is the widest listing form, taking int flags. The overloads below drop flags, then
		/// searchCondition, then path, each with and without a callback.
		/// </summary>
		Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, int flags, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);
		Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, int flags, object userState = null);
		Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);
		Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, object userState = null);
		Task<FileInfoCollection> ListDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);
		/// <summary>
		/// A lone string argument binds here as path, never as the userState of
		/// ListDirectoryAsync(object), because string to string beats string to object.
		/// ListDirectoryAsync("x") lists x, so passing x as state needs the named form userState:
		/// "x".
		/// </summary>
		Task<FileInfoCollection> ListDirectoryAsync(string path, object userState = null);
		Task<FileInfoCollection> ListDirectoryAsync(ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);
		/// <summary>
		/// A call with no arguments reaches this overload, since every other ListDirectoryAsync
		/// needs at least one argument. A single SearchCondition argument binds to the overload
		/// below instead.
		/// </summary>
		Task<FileInfoCollection> ListDirectoryAsync(object userState = null);
		Task<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);
		Task<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<string[]> ListNameCompleted;
		Task<string[]> ListNameAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState = null);
		Task<string[]> ListNameAsync(string path, SearchCondition searchCondition, object userState = null);
		Task<string[]> ListNameAsync(string path, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState = null);
		/// <summary>
		/// ListNameAsync follows the same rule as ListDirectoryAsync, so a single string argument
		/// is taken as path, not as userState.
		/// </summary>
		Task<string[]> ListNameAsync(string path, object userState = null);
		Task<string[]> ListNameAsync(ExtendedAsyncCompletedEventHandler<string[]> callback, object userState = null);
		Task<string[]> ListNameAsync(object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event AsyncCompletedEventHandler RenameCompleted;
		Task RenameAsync(string path, string newPath, AsyncCompletedEventHandler callback, object userState = null);
		Task RenameAsync(string path, string newPath, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event AsyncCompletedEventHandler SetLastWriteTimeCompleted;
		Task SetLastWriteTimeAsync(string path, DateTime newDateTime, AsyncCompletedEventHandler callback, object userState = null);
		Task SetLastWriteTimeAsync(string path, DateTime newDateTime, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<Checksum> GetFileChecksumCompleted;
		Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length, ExtendedAsyncCompletedEventHandler<Checksum> callback, object userState = null);
		Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length, object userState = null);
		Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path, ExtendedAsyncCompletedEventHandler<Checksum> callback, object userState = null);
		Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event AsyncCompletedEventHandler CreateSymlinkCompleted;
		Task CreateSymlinkAsync(string path, string target, AsyncCompletedEventHandler callback, object userState = null);
		Task CreateSymlinkAsync(string path, string target, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<string> ResolveSymlinkCompleted;
		Task<string> ResolveSymlinkAsync(string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null);
		Task<string> ResolveSymlinkAsync(string path, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<long> CopyToCompleted;
		/// <summary>
		/// Each CopyTo overload appears here twice, with and without a callback, in the same
		/// parameter order as the blocking call. The length-then-offsets order traced above
		/// therefore carries over unchanged.
		/// </summary>
		Task<long> CopyToAsync(FileInfoBase sourceFile, FileSystem destinationFileSystem, string destinationFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyToAsync(FileInfoBase sourceFile, FileSystem destinationFileSystem, string destinationFileName, object userState = null);
		Task<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, object userState = null);
		Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileInfoBase destinationFile, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileInfoBase destinationFile, long sourceOffset, long destinationOffset, object userState = null);
		Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, object userState = null);
		Task<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, object userState = null);
		Task<long> CopyToAsync(FileInfoBase sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyToAsync(FileInfoBase sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset, object userState = null);
		Task<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<long> CopyFromCompleted;
		/// <summary>
		/// Each CopyFrom overload is mirrored the same way, keeping the order of stream offset,
		/// file offset and then length.
		/// </summary>
		Task<long> CopyFromAsync(Stream source, FileInfoBase destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyFromAsync(Stream source, FileInfoBase destinationFile, object userState = null);
		Task<long> CopyFromAsync(Stream source, long sourceOffset, FileInfoBase destinationFile, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyFromAsync(Stream source, long sourceOffset, FileInfoBase destinationFile, long destinationOffset, long length, object userState = null);
		Task<long> CopyFromAsync(Stream source, string destFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyFromAsync(Stream source, string destFilePath, object userState = null);
		Task<long> CopyFromAsync(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> CopyFromAsync(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length, object userState = null);
		/// <summary>
		/// The recursive overload returns FileSystemTransferStatistics rather than void, matching
		/// the Delete family below and both DeleteDirectoryAsync shapes.
		/// </summary>
		FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool recursive);
		/// <summary>
		/// Cs.IEnumerable is the non-generic System.Collections.IEnumerable, so the element type of
		/// filesToDelete is not constrained. Because string itself implements IEnumerable,
		/// Delete("dir", true, false, cond) binds to the string overload below through the better
		/// identity conversion, not to this one.
		/// </summary>
		FileSystemTransferStatistics Delete(Cs.IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition);
		FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition);
		FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory);
		FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive, SearchCondition searchCondition);
		FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive);
		/// <summary>
		/// Takes only the base path, leaving recursion, the handling of empty directories and
		/// filtering to the implementation.
		/// </summary>
		FileSystemTransferStatistics Delete(string baseDirectoryPath);
		/// <summary>
		/// This is the widest boolean form, adding includeBaseDirectory and buildTree beside an
		/// explicit item list. The next overload replaces buildTree, recursive and searchCondition
		/// with a MultiFileOperationOptions value.
		/// </summary>
		FileSystemTransferStatistics Delete(string baseDirectoryPath, bool includeBaseDirectory, Cs.IEnumerable filesToDelete, bool buildTree, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition);
		FileSystemTransferStatistics Delete(string baseDirectoryPath, bool includeBaseDirectory, Cs.IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteDirectoryCompleted;
		Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		/// <summary>
		/// DeleteDirectoryAsync(path, true) binds here, not to DeleteDirectoryAsync(path,
		/// userState), because bool to bool beats boxing to object. A bool state must therefore be
		/// passed by name, as userState: true.
		/// </summary>
		Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath, bool recursive, object userState = null);
		Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string path, object userState = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteCompleted;
		Task<FileSystemTransferStatistics> DeleteAsync(Cs.IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(Cs.IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState = null);
		/// <summary>
		/// Has no userState parameter, so a call with exactly four arguments binds here rather than
		/// to the overload above. C# ranks that one lower because its default userState would have
		/// to be filled in.
		/// </summary>
		Task<FileSystemTransferStatistics> DeleteAsync(Cs.IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, SearchCondition searchCondition, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, Cs.IEnumerable filesToDelete, bool buildTree, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, Cs.IEnumerable filesToDelete, bool buildTree, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, Cs.IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, Cs.IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options, object userState = null);
		/// <summary>
		/// Passes no recursion flag; the overloads below add recursive and then a SearchCondition
		/// named searchConditions.
		/// </summary>
		long GetDirectorySize(string directoryPath);
		long GetDirectorySize(string directoryPath, bool recursive, SearchCondition searchConditions);
		long GetDirectorySize(string directoryPath, bool recursive);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<long> GetDirectorySizeCompleted;
		Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions, object userState = null);
		Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, object userState = null);
		/// <summary>
		/// As with DeleteAsync above, GetDirectorySizeAsync(path, true) binds here without filling
		/// a default. A bool in second position is always read as recursive, never as userState.
		/// </summary>
		Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive);
		Task<long> GetDirectorySizeAsync(string directoryPath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
		Task<long> GetDirectorySizeAsync(string directoryPath, object userState = null);
		/// <summary>
		/// Takes no FileSystem, while the next overload names the destination file system first; in
		/// both, sourceIsMaster is a plain bool placed before the options.
		/// </summary>
		void QuickSynchronize(string sourceDirectory, string localDirectory, bool sourceIsMaster, QuickSyncOptions options);
		void QuickSynchronize(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster, QuickSyncOptions options);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event AsyncCompletedEventHandler QuickSynchronizeCompleted;
		/// <summary>
		/// QuickSynchronizeAsync names its state parameter userToken instead of userState, so a
		/// named argument written as userState: does not compile here.
		/// </summary>
		Task QuickSynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster, QuickSyncOptions options, AsyncCompletedEventHandler callback, object userToken = null);
		Task QuickSynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster, QuickSyncOptions options, object userToken = null);
		Task QuickSynchronizeAsync(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster, QuickSyncOptions options, AsyncCompletedEventHandler callback, object userToken = null);
		Task QuickSynchronizeAsync(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster, QuickSyncOptions options, object userToken = null);
		/// <summary>
		/// Progress and ThreadStateChanged are ordinary EventHandler events, without the hiding
		/// attributes used on the Completed events.
		/// </summary>
		event EventHandler<FileSystemProgressEventArgs> Progress;
		event EventHandler<TransferThreadStateChangedEventArgs> ThreadStateChanged;
		/// <summary>
		/// No Copy, Move or Delete signature has a parameter matching these four settable
		/// properties, so any effect they have comes from state held on the instance rather than
		/// from per-call arguments.
		/// </summary>
		GetItemInfoParts FileInfoPartsToGetBeforeTransferring {get;set;}
		int ProgressInterval {get;set;}
		TimeSpan ServerTimeZoneOffset {get;set;}
		bool RestoreFileProperties {get;set;}
		/// <summary>
		/// fileFound defaults to null in both Search overloads, but no SearchAsync overload gives
		/// it a default, so async callers must pass it explicitly, null included.
		/// </summary>
		FileInfoCollection Search(string directoryPath, bool recursive, SearchConditionFileTypes searchFor, FileFoundDelegate fileFound = null);
		FileInfoCollection Search(string directoryPath, bool recursive, SearchConditionFileTypes searchFor, SearchCondition searchCondition, FileFoundDelegate fileFound = null);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<FileInfoCollection> SearchCompleted;
		/// <summary>
		/// SearchAsync names the item-type parameter itemTypes where Search calls it searchFor,
		/// which matters only for named arguments.
		/// </summary>
		Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);
		Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes, FileFoundDelegate fileFound, object userState = null);
		Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes, SearchCondition searchCondition, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);
		Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes, SearchCondition searchCondition, FileFoundDelegate fileFound, object userState = null);
		/// <summary>
		/// Only these Move overloads take a thread count and waitForThreads, and no MoveAsync
		/// overload takes either parameter.
		/// </summary>
		FileSystemTransferStatistics Move(string sourcePath, Cs.IEnumerable itemsToMove, string destinationPath, TransferOptions options, int threads, bool waitForThreads);
		FileSystemTransferStatistics Move(Cs.IEnumerable itemsToMove, string destinationPath, TransferOptions options, int threads, bool waitForThreads);
		FileSystemTransferStatistics Move(string sourcePath, string destinationPath, TransferOptions options, int threads, bool waitForThreads);
		FileSystemTransferStatistics Move(string sourcePath, string destinationPath, int threads, bool waitForThreads);
		/// <summary>
		/// Takes recursion, overwrite mode and symlink handling as separate arguments instead of a
		/// TransferOptions value.
		/// </summary>
		FileSystemTransferStatistics Move(string sourcePath, string destinationPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction);
		FileSystemTransferStatistics Move(string sourcePath, string destinationPath, SearchCondition searchCondition);
		FileSystemTransferStatistics Move(string sourcePath, Cs.IEnumerable itemsToMove, string destinationPath, TransferOptions options);
		/// <summary>
		/// Because string implements IEnumerable, Move("a", "b", options) binds to the string
		/// overload below through its identity conversion, rather than treating "a" as itemsToMove.
		/// </summary>
		FileSystemTransferStatistics Move(Cs.IEnumerable itemsToMove, string destinationPath, TransferOptions options);
		FileSystemTransferStatistics Move(string sourcePath, string destinationPath, TransferOptions options);
		FileSystemTransferStatistics Move(string sourcePath, string destinationPath);
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> MoveCompleted;
		/// <summary>
		/// MoveAsync mirrors each Move overload that has no thread parameters, with and without a
		/// callback.
		/// </summary>
		Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, Cs.IEnumerable itemsToMove, string destinationPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, Cs.IEnumerable itemsToMove, string destinationPath, TransferOptions options, object userState = null);
		Task<FileSystemTransferStatistics> MoveAsync(Cs.IEnumerable itemsToMove, string destinationPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> MoveAsync(Cs.IEnumerable itemsToMove, string destinationPath, TransferOptions options, object userState = null);
		Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, TransferOptions options, object userState = null);
		Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		/// <summary>
		/// A third argument that is a TransferOptions, a SearchCondition or a matching callback
		/// selects one of those overloads through identity conversion. Any other third value falls
		/// through to this overload as userState, a bool or a plain string included.
		/// </summary>
		Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, object userState = null);
		Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction, object userState = null);
		Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
		Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, SearchCondition searchCondition, object userState = null);
	}
}
