using ComponentPro.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;

namespace ComponentPro.IO
{
    /// <summary>
    /// Contract shared by every storage back end. Nearly every blocking member has Task-returning
    /// counterparts. One form takes a completion callback plus a userState, and another takes only
    /// the userState. Each group also has a matching Completed event. The userState passed to an
    /// async call is the same object type that Cancel(object) and IsCanceling(object) accept, so
    /// callers who want to cancel one particular operation should pass a distinct userState for it.
    /// Many async overloads default userState to null, so several calls made without one cannot be
    /// told apart through that argument.
    /// </summary>
    public interface IFileSystem
    {
		//
		// Creates all directories and subdirectories.
		//
 		string CreateDirectory(string path);

		//
		// Deletes an existing directory.
		//
		void DeleteDirectory(string path);

        //
        // Returns a list of files and directories in the connected server.
        FileInfoCollection ListDirectory(string path, SearchCondition searchCondition,
                                         bool recursive);

        /// <summary>
        /// The parameterless overload takes no path, so callers depend on whatever the current
        /// working directory is when the call runs. That directory is the one reported by
        /// GetCurrentDirectory and changed by SetCurrentDirectory.
        /// </summary>
        FileInfoCollection ListDirectory();
        /// <summary>
        /// Filters the current working directory by the search condition. No path is given, so the
        /// same dependence on the current directory applies.
        /// </summary>
        FileInfoCollection ListDirectory(SearchCondition searchCondition);
        /// <summary>
        /// Lists the given path with no search condition. Null is a legal value for the
        /// reference-type argument, so passing null binds to this overload only if the compiler can
        /// pick it unambiguously, and against the other single-argument overload it cannot.
        /// </summary>
        FileInfoCollection ListDirectory(string path);
        /// <summary>
        /// Two-argument form. The three-argument overloads differ only in the type of their last
        /// parameter, bool recursive or int flags. A literal true or false binds to the recursive
        /// overload and an integer literal binds to the flags overload, so changing either
        /// signature can silently redirect existing calls.
        /// </summary>
        FileInfoCollection ListDirectory(string path, SearchCondition searchCondition);
        /// <summary>
        /// The flags value is a plain int rather than an enum, so the compiler checks nothing about
        /// which values are accepted. The asynchronous ListDirectoryAsync overloads that take flags
        /// use the same int parameter.
        /// </summary>
        FileInfoCollection ListDirectory(string path, SearchCondition searchCondition, 
                                         int flags);

        /// <summary>
        /// Returns bare names as strings rather than FileInfoCollection entries. Callers needing
        /// lengths, times or the file/directory kind must use ListDirectory or GetItemInfo instead.
        /// With no path, the current working directory is used.
        /// </summary>
        string[] ListName();
        /// <summary>
        /// Same as above for an explicit path, with no search condition applied.
        /// </summary>
        string[] ListName(string path);
        /// <summary>
        /// Names in the given path are filtered by the search condition. ListNameAsync offers the
        /// same three shapes, each with and without a callback.
        /// </summary>
        string[] ListName(string path, SearchCondition searchCondition);

        //
        // Returns an indication whether the specified directory exists.
        //
        bool DirectoryExists(string directoryPath);

        //
        // Combines two paths into one generally accepted path.
        //
        string CombinePath(string path1, string path2);

        //
        // Gets a file or directory name from the specified path. 
        //
        string GetDirectoryName(string path);

        //
        // Gets the file or directory name without path information.
        //
        string GetFileName(string path);

        //
        // Gets an indication whether the specified path is a complete path.
        //
        bool IsPathRooted(string path);

        //
        // Returns the absolute path for the specified path string.
        //
        string GetFullPath(string path);

        //
        // Combines multiple paths into a generally accepted path.
        //
        string CombinePath(params string[] paths);

        //
        // Returning an indication whether the specified file exists.
        //
        bool FileExists(string filePath);

        /// <summary>
        /// Unlike FileExists(string filePath), the first argument here is a directory. The search
        /// condition decides which entries inside it count, so this answers whether any matching
        /// file exists there rather than whether one exact path exists. FileExistsAsync has the
        /// same pair of shapes.
        /// </summary>
        bool FileExists(string directoryPath, SearchCondition searchCondition);

        //
        // Renames a file on the connected server.
        //
        void Rename(string path, string newPath);

        //
        // Set the last write time of the directory or the file to the given value.
        //
        void SetLastWriteTime(string path, DateTime lastWriteTime);
        
        //
        // Gets the date and the time that the file was last modified.
        //
        DateTime GetLastWriteTime(string path);
        
        //
        // Get the length of the file in bytes.
        //
        long GetFileLength(string filePath);

        //
        // Gets information about the specified file.
        //
        FileInfoBase GetItemInfo(string path);
        
		//
		// Deletes the specified file.
		//
		void DeleteFile(string path);

        //
        // Deletes the file represented by the specified FileInfoBase instance.
        //
        void DeleteFile(FileInfoBase fileInfo);

        //
        // Compute the checksum value of the entire content of a file.
        //
        Checksum GetFileChecksum(FileChecksumType type, string path);

        //
        // Compute the checksum value of the specified bytes of the given file.
        //
        Checksum GetFileChecksum(FileChecksumType type, string path, long offset, long count);

        //
        // Creates a symlink.
        //
        void CreateSymlink(string path, string target);

        //
        // Resolves a symlink.
        //
        string ResolveSymlink(string path);

        //
        // Normalizes the specified path.
        //
        string NormalizePath(string path);

        //
        // Normalizes the specified path.
        //
        string NormalizePath(string path, bool normalizeSpecialDirs,
            OptionValue persistLeadingSeparator, OptionValue persistEndSeparator);

        //
        // Normalizes the specified path.
        //
        string NormalizePath(string path, char[] separators, bool normalizeSpecialDirs,
            OptionValue persistLeadingSeparator, OptionValue persistEndSeparator);

        //
        // Copies a file from this file system to the destination.
        //
        long CopyTo(FileInfoBase sourceFile, FileSystem destinationFileSystem, string destinationFileName);
    
        //
        // Copies a file from this file system to the destination.
        //
        long CopyTo(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath);

        //
        // Copies a file from this file system to the destination.
        //
        long CopyTo(FileInfoBase sourceFile, long length, FileInfoBase destinationFile, 
                    long sourceOffset, long destinationOffset);

        //
        // Copies a file from this file system to the destination.
        //
        long CopyTo(FileInfoBase sourceFile, long length, FileSystem destinationFileSystem,
                    string destinationFilePath, long sourceOffset, long destinationOffset);
    
        //
        // Copies a file from this file system to the destination.
        //
        long CopyTo(string sourceFilePath, long length, FileSystem destinationFileSystem,
                    string destinationFilePath, long sourceOffset, 
                    long destinationOffset);

        //
        // Copies a file from this file system to the destination.
        //
        long CopyTo(FileInfoBase sourceFile, long length, Stream destStream,
                    long sourceOffset, long destinationOffset);

        //
        // Copies a file from this file system to the destination.
        //
        long CopyTo(string sourceFilePath, long length, Stream destStream,
                    long sourceOffset, long destinationOffset);
        //
        // Copies a file to this file system from the source stream.
        //
        long CopyFrom(Stream source, FileInfoBase destinationFile);

        //
        // Copies a file to this file system from the source stream.
        //
        long CopyFrom(Stream source, long sourceOffset, FileInfoBase destinationFile, 
                      long destinationOffset, long length);

        //
        // Copies a file to this file system from the source stream.
        //
        long CopyFrom(Stream source, string destFilePath);

        //
        // Copies a file to this file system from the source stream.
        //
        long CopyFrom(Stream source, long sourceOffset, string destFilePath, 
                      long destinationOffset, long length);

        //
        // Occurs when a file system is about to confirm a file transfer.
        //
        event EventHandler<TransferConfirmEventArgs> TransferConfirm;

        //
        // Cancels the asynchronous operation of current thread.
        //
        bool Cancel();

        //
        // Cancels the asynchronous operation with user state specified.
        // 
        bool Cancel(object userState);
    
        //
        // Determines whether the current thread has a pending cancelation request.
        //
        bool IsCanceling();

        //
        // Determines whether there is a pending cancellation request of the operation
        // with the specified user state.
        //
        bool IsCanceling(object userState);

        /// <summary>
        /// Read-only integer identifier exposed by every implementation. Nothing in this contract
        /// ties its value to any other member.
        /// </summary>
        int UniqueId { get; }
        /// <summary>
        /// Read-only. Cancel() and IsCanceling() are described as acting on the current thread, as
        /// opposed to the overloads keyed by userState.
        /// </summary>
        int ThreadId { get; }
        /// <summary>
        /// An array, so one back end may accept more than one separator character. The
        /// NormalizePath overload that takes its own separators lets a caller override this set for
        /// a single call.
        /// </summary>
        char[] DirectorySeparators { get; }
        /// <summary>
        /// Read-only, unlike InvalidFileNameChars below, so callers can adjust which characters are
        /// invalid in file names but not in paths.
        /// </summary>
        char[] InvalidPathChars { get; }
        /// <summary>
        /// Settable, so the set of characters treated as invalid in file names can change at run
        /// time. Code that caches this value may go stale.
        /// </summary>
        char[] InvalidFileNameChars { get; set; }
        /// <summary>
        /// Nullable char, so "no substitution" is represented by null. This is distinct from every
        /// real character value, and callers must check HasValue before using it.
        /// </summary>
        char? InvalidFileNameCharsSubstitution { get; set; }
 		/// <summary>
 		/// The property shares its name with its type, which C# allows. Inside implementations the
 		/// name resolves to the property or the type depending on context.
 		/// </summary>
 		FileSystemFeatures FileSystemFeatures { get; }

        //
        // Get the current working directory.
        //
        string GetCurrentDirectory();

        //
        // Sets the current working directory.
        //
        void SetCurrentDirectory(string path);

        //
        // Gets the checksum hash algorithms supported by the server.
        //
        FileChecksumType[] GetSupportedChecksumTypes();

        //
        // Creates a FileInfoBase instance.
        //
        FileInfoBase CreateFileInfo(string path, bool isFile);

		//
		// Creates a FileInfoBase instance.
		//
		FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile);

        //
        // Creates a FileInfoBase instance.
        //
        FileInfoBase CreateFileInfo(string path);

        /// <summary>
        /// Settable boolean. Implementations may read it whenever callbacks or events are raised,
        /// so changing it while operations are running can affect work that is already in flight.
        /// </summary>
        bool InvokeFromCurrentThreads { get; set; }

        //
        // Occurs when an asynchronous directory creating operation completes.
        //
        event ExtendedAsyncCompletedEventHandler<string> CreateDirectoryCompleted;

        //
        // Creates all directories and subdirectories.
        //
        Task<string> CreateDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null);

        //
        // Creates all directories and subdirectories.
        //
        Task<string> CreateDirectoryAsync(string path, object userState = null);

        //
        // Occurs when an asynchronous current directory setting operation completes.
        //
        event AsyncCompletedEventHandler SetCurrentDirectoryCompleted;
    
        //
        // Sets the current working directory.
        //
        Task SetCurrentDirectoryAsync(string path, AsyncCompletedEventHandler callback, object userState = null);

        //
        // Sets the current working directory.
        //
        Task SetCurrentDirectoryAsync(string path, object userState = null);
    
        //
        // Occurs when an asynchronous operation of getting current directory completes.
        //
        event ExtendedAsyncCompletedEventHandler<string> GetCurrentDirectoryCompleted;

        //
        // Gets the current working directory asynchronously.
        //
        Task<string> GetCurrentDirectoryAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState = null);

        //
        // Gets the current working directory asynchronously.
        //
        Task<string> GetCurrentDirectoryAsync(object userState = null);

        //
        // Occurs when an asynchronous file-deleting operation completes.
        //
        event AsyncCompletedEventHandler DeleteFileCompleted;

        //
        // Deletes a file.
        //
        Task DeleteFileAsync(string path, AsyncCompletedEventHandler callback, object userState = null);

        //
        // Deletes a file.
        //
        Task DeleteFileAsync(string path, object userState = null);
    
        //
        // Deletes a file.
        //
        Task DeleteFileAsync(FileInfoBase fileInfo, AsyncCompletedEventHandler callback, object userState = null);

        //
        // Deletes a file.
        //
        Task DeleteFileAsync(FileInfoBase fileInfo, object userState = null);

        //
        // Occurs when an asynchronous operation of checking the existence of directory completes.
        //
        event ExtendedAsyncCompletedEventHandler<bool> DirectoryExistsCompleted;

        //
        // Determines whether a a directory exists asynchronously.
        //
        Task<bool> DirectoryExistsAsync(string directoryPath, ExtendedAsyncCompletedEventHandler<bool> callback, object userState = null);

        //
        // Determines whether a a directory exists asynchronously.
        //
        Task<bool> DirectoryExistsAsync(string directoryPath, object userState = null);

        //
        // Occurs when an asynchronous operation of checking the existence of a file completes.
        //
        event ExtendedAsyncCompletedEventHandler<bool> FileExistsCompleted;

        //
        // Determines whether a file exists asynchronously.
        //
        Task<bool> FileExistsAsync(string filePath, ExtendedAsyncCompletedEventHandler<bool> callback, object userState = null);

        //
        // Determines whether a file exists asynchronously.
        //
        Task<bool> FileExistsAsync(string filePath, object userState = null);

        //
        // Determines whether a file exists asynchronously.
        //
        Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<bool> callback, object userState = null);

        //
        // Determines whether a file exists asynchronously.
        //
        Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition, object userState = null);

        //
        // Occurs when an asynchronous operation of getting the time when the specified directory or file was last written to completes.
        //
        event ExtendedAsyncCompletedEventHandler<DateTime> GetLastWriteTimeCompleted;

        //
        // Gets the date and the time that the file or directory was last modified asynchronously.
        //
        Task<DateTime> GetLastWriteTimeAsync(string path, ExtendedAsyncCompletedEventHandler<DateTime> callback, object userState = null);

        //
        // Gets the date and the time that the file or directory was last modified asynchronously.
        //
        Task<DateTime> GetLastWriteTimeAsync(string path, object userState = null);

        //
        // Occurs when an asynchronous operation of getting the length of a file completes.
        //
        event ExtendedAsyncCompletedEventHandler<long> GetFileLengthCompleted;

        //
        // Get the length of the file in bytes asynchronously.
        //
        Task<long> GetFileLengthAsync(string filePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);

        //
        // Get the length of the file in bytes asynchronously.
        //
        Task<long> GetFileLengthAsync(string filePath, object userState = null);

        //
        // Occurs when an asynchronous operation of getting info about specified directory or file completes.
        //
        event ExtendedAsyncCompletedEventHandler<FileInfoBase> GetItemInfoCompleted;

        //
        // Gets information about the specified directory or file asynchronously.
        //
        Task<FileInfoBase> GetItemInfoAsync(string path, ExtendedAsyncCompletedEventHandler<FileInfoBase> callback, object userState = null);

        //
        // Gets information about the specified directory or file asynchronously.
        //
        Task<FileInfoBase> GetItemInfoAsync(string path, object userState = null);

        //
        // Occurs when an ListDirectoryAsync operation completes.
        //
        event ExtendedAsyncCompletedEventHandler<FileInfoCollection> ListDirectoryCompleted;

        //
        // Returns a list of files and directories in the connected server.
        //
        Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, int flags, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState);
    
        //
        // Returns a list of files and directories in the connected server.
        //
        Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, int flags, object userState = null);

        //
        // Returns a list of files and directories in the connected server.
        //
        Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);

        //
        // Returns a list of files and directories in the connected server.
        //
        Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, object userState = null);

        //
        // Returns a list of files and directories in the connected server.
        //
        Task<FileInfoCollection> ListDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);

        //
        // Returns a list of files and directories in the connected server.
        //
        Task<FileInfoCollection> ListDirectoryAsync(string path, object userState = null);
    
        //
        // Returns a list of files and directories in the connected server.
        //
        Task<FileInfoCollection> ListDirectoryAsync(ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);

        //
        // Returns a list of files and directories in the connected server.
        //
        Task<FileInfoCollection> ListDirectoryAsync(object userState = null);
    
        //
        // Returns a list of files and directories in the connected server.
        //
        Task<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);

        //
        // Returns a list of files and directories in the connected server.
        //
        Task<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition, object userState = null);

        //
        // Occurs when an asynchronous ListName operation completes.
        //
        event ExtendedAsyncCompletedEventHandler<string[]> ListNameCompleted;

        //
        // Returns a list of the names of files and directories in a directory.
        //
        Task<string[]> ListNameAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState = null);

        //
        // Returns a list of the names of files and directories in a directory.
        //
        Task<string[]> ListNameAsync(string path, SearchCondition searchCondition, object userState = null);

        //
        // Returns a list of the names of files and directories in a directory.
        //
        Task<string[]> ListNameAsync(string path, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState = null);

        //
        // Returns a list of the names of files and directories in a directory.
        //
        Task<string[]> ListNameAsync(string path, object userState = null);

        //
        // Returns a list of the names of files and directories in a directory.
        //
        Task<string[]> ListNameAsync(ExtendedAsyncCompletedEventHandler<string[]> callback, object userState = null);

        //
        // Returns a list of the names of files and directories in a directory.
        //
        Task<string[]> ListNameAsync(object userState = null);

        //
        // Occurs when an asynchronous renaming operation completes.
        //
        event AsyncCompletedEventHandler RenameCompleted;

        //
        // Renames a file asynchronously.
        //
        Task RenameAsync(string path, string newPath, AsyncCompletedEventHandler callback, object userState = null);

        //
        // Renames a file asynchronously.
        //
        Task RenameAsync(string path, string newPath, object userState = null);

        //
        // Occurs when an asynchronous operation of setting time completes.
        //
        event AsyncCompletedEventHandler SetLastWriteTimeCompleted;

        //
        // Sets the time when the specified file or directory was last written to.
        //
        Task SetLastWriteTimeAsync(string path, DateTime newDateTime, AsyncCompletedEventHandler callback, object userState = null);

        //
        // Sets the time when the specified file or directory was last written to.
        //
        Task SetLastWriteTimeAsync(string path, DateTime newDateTime, object userState = null);
    
        //
        // Occurs when an asynchronous operation of getting checksum completes.
        //
        event ExtendedAsyncCompletedEventHandler<Checksum> GetFileChecksumCompleted;

        //
        // Compute the checksum value of a file asynchronously.
        //
        Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length, ExtendedAsyncCompletedEventHandler<Checksum> callback, object userState = null);

        //
        // Compute the checksum value of a file asynchronously.
        //
        Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length, object userState = null);

        //
        // Compute the checksum value of a file asynchronously.
        //
        Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path, ExtendedAsyncCompletedEventHandler<Checksum> callback, object userState = null);

        //
        // Compute the checksum value of a file asynchronously.
        //
        Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path, object userState = null);

        //
        // Occurs when an asynchronous CreateSymlink operation completes.
        //
        event AsyncCompletedEventHandler CreateSymlinkCompleted;

        //
        // Creates a symlink.
        //
        Task CreateSymlinkAsync(string path, string target, AsyncCompletedEventHandler callback, object userState = null);

        //
        // Creates a symlink.
        //
        Task CreateSymlinkAsync(string path, string target, object userState = null);

        //
        // Occurs when an asynchronous ResolveSymlink operation completes.
        //
        event ExtendedAsyncCompletedEventHandler<string> ResolveSymlinkCompleted;

        //
        // Resolves a symlink.
        //
        Task<string> ResolveSymlinkAsync(string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null);

        //
        // Resolves a symlink.
        //
        Task<string> ResolveSymlinkAsync(string path, object userState = null);
    
        //
        // Occurs when an asynchronous operation of transferring files completes.
        //
 		event ExtendedAsyncCompletedEventHandler<long> CopyToCompleted;

         //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(FileInfoBase sourceFile, FileSystem destinationFileSystem, string destinationFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);

        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(FileInfoBase sourceFile, FileSystem destinationFileSystem, string destinationFileName, object userState = null);

        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
    
        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, object userState = null);

        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileInfoBase destinationFile, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);

        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileInfoBase destinationFile, long sourceOffset, long destinationOffset, object userState = null);

        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
    
        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(FileInfoBase sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset,  long destinationOffset, object userState = null);

        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
    
        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset, object userState = null);
    
        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(FileInfoBase sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
    
        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(FileInfoBase sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset, object userState = null);
    
        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
    
        //
        // Copies a file from this file system to the destination.
        //
       Task<long> CopyToAsync(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset, object userState = null);

        //
        // Occurs when an asynchronous transferring operation completes.
        //
        event ExtendedAsyncCompletedEventHandler<long> CopyFromCompleted;

        //
        // Copies a file to this file system from the source stream.
        //
        Task<long> CopyFromAsync(Stream source, FileInfoBase destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
    
        //
        // Copies a file to this file system from the source stream.
        //
        Task<long> CopyFromAsync(Stream source, FileInfoBase destinationFile, object userState = null);
    
        //
        // Copies a file to this file system from the source stream.
        //
        Task<long> CopyFromAsync(Stream source, long sourceOffset, FileInfoBase destinationFile, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
    
        //
        // Copies a file to this file system from the source stream.
        //
        Task<long> CopyFromAsync(Stream source, long sourceOffset, FileInfoBase destinationFile, long destinationOffset, long length, object userState = null);

        //
        // Copies a file to this file system from the source stream.
        //
        Task<long> CopyFromAsync(Stream source, string destFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
    
        //
        // Copies a file to this file system from the source stream.
        //
        Task<long> CopyFromAsync(Stream source, string destFilePath, object userState = null);
    
        //
        // Copies a file to this file system from the source stream.
        //
        Task<long> CopyFromAsync(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);
    
        //
        // Copies a file to this file system from the source stream.
        //
        Task<long> CopyFromAsync(Stream source, long sourceOffset, string destFilePath, long destinationOffset,  long length, object userState = null);

        //
        // Deletes a directory and all its subdirectories.
        //
        FileSystemTransferStatistics DeleteDirectory(string directoryPath, bool recursive);

        //
        // Deletes all the specified files.
        //
        FileSystemTransferStatistics Delete(IEnumerable filesToDelete, bool recursive,
                                           bool deleteEmptyDirectory, SearchCondition searchCondition);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive,
                                            bool deleteEmptyDirectory, SearchCondition searchCondition);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive,
                                            bool deleteEmptyDirectory);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive,
                                            SearchCondition searchCondition);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        FileSystemTransferStatistics Delete(string baseDirectoryPath, bool recursive);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        FileSystemTransferStatistics Delete(string baseDirectoryPath);

        //
        // Deletes a directory without any subdirectories and files in the base directory with specified conditions.
        //
        FileSystemTransferStatistics Delete(string baseDirectoryPath, bool includeBaseDirectory,
                                    IEnumerable filesToDelete, bool buildTree, bool recursive, bool deleteEmptyDirectory,
                                    SearchCondition searchCondition);

        //
        // Deletes a directory without any subdirectories and files in the base directory with specified conditions.
        //
        FileSystemTransferStatistics Delete(string baseDirectoryPath, bool includeBaseDirectory,
                                    IEnumerable filesToDelete, bool deleteEmptyDirectory,
				                    MultiFileOperationOptions options);

        //
        // Occurs when an asynchronous directory deleting operation completes.
        //
        event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteDirectoryCompleted;

        //
        // Deletes a directory and all its subdirectories.
        //
        Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Deletes a directory and all its subdirectories.
        //
        Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string directoryPath, bool recursive, object userState = null);
    
		//
		// Deletes a directory and all its subdirectories.
		//
        Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Deletes a directory and all its subdirectories.
        //
        Task<FileSystemTransferStatistics> DeleteDirectoryAsync(string path, object userState = null);

        //
        // Occurs when an asynchronous Delete operation completes.
        //
        event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteCompleted;

        //
        // Deletes all the specified files.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Deletes all the specified files.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState = null);

        //
        // Deletes all the specified files.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(IEnumerable filesToDelete, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition);
    
        //
        // Deletes all files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState = null);
    
        //
        // Deletes all files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, object userState = null);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,  object userState = null);
    
        //
        // Deletes all files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, SearchCondition searchCondition, object userState = null);
    
        //
        // Deletes all files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, object userState = null);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Deletes all files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, object userState = null);

        //
        // Deletes a directory without any subdirectories and files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, IEnumerable filesToDelete, bool buildTree, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Deletes a directory without any subdirectories and files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, IEnumerable filesToDelete, bool buildTree, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState = null);

        //
        // Deletes a directory without any subdirectories and files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Deletes a directory without any subdirectories and files in the base directory with specified conditions.
        //
        Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options, object userState = null);

        //
        // Gets the total size, in bytes, of all files in a directory.
        //
        long GetDirectorySize(string directoryPath);

        //
        // Gets the total size, in bytes, of all files in a directory with specified conditions.
        //
        long GetDirectorySize(string directoryPath, bool recursive, SearchCondition searchConditions);

        //
        // Gets the total size, in bytes, of all files in a directory.
        //
        long GetDirectorySize(string directoryPath, bool recursive);

        //
        // Occurs when an asynchronous operation of getting directory size completes.
        //
        event ExtendedAsyncCompletedEventHandler<long> GetDirectorySizeCompleted;

        //
        // Gets the total size, in bytes, of all files in a directory with specified conditions.
        //
        Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions, ExtendedAsyncCompletedEventHandler<long> callback,  object userState = null);

        //
        // Gets the total size, in bytes, of all files in a directory with specified conditions.
        //
        Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, SearchCondition searchConditions, object userState = null);

        //
        // Gets the total size, in bytes, of all files in a directory.
        //
        Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);

        //
        // Gets the total size, in bytes, of all files in a directory.
        //
        Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive, object userState = null);

        //
        // Gets the total size, in bytes, of all files in a directory.
        //
        Task<long> GetDirectorySizeAsync(string directoryPath, bool recursive);

        //
        // Gets the total size, in bytes, of all files in a directory.
        //
        Task<long> GetDirectorySizeAsync(string directoryPath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null);

        //
        // Gets the total size, in bytes, of all files in a directory.
        //
        Task<long> GetDirectorySizeAsync(string directoryPath, object userState = null);

        //
        // Synchronizes source and destination directories with quicker way.
        //
        void QuickSynchronize(string sourceDirectory, string localDirectory, 
                              bool sourceIsMaster, QuickSyncOptions options);

        //
        // Synchronizes specified source and destination directories with quicker way.
        //
        void QuickSynchronize(FileSystem destination, string sourceDirectory,
                              string destDirectory, bool sourceIsMaster, QuickSyncOptions options);

        //
        // Occurs when an asynchronous quick sync operation completes.
        //
        event AsyncCompletedEventHandler QuickSynchronizeCompleted;

        //
        // Synchronizes the destination directory with the specified source directory asynchronously.
        //
        Task QuickSynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster, QuickSyncOptions options, AsyncCompletedEventHandler callback, object userToken = null);

        //
        // Synchronizes the destination directory with the specified source directory asynchronously.
        //
        Task QuickSynchronizeAsync(string sourceDirectory, string localDirectory, bool sourceIsMaster, QuickSyncOptions options, object userToken = null);

        //
        // Synchronizes specified source and destination directories with quicker way asynchronously.
        //
        Task QuickSynchronizeAsync(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster, QuickSyncOptions options, AsyncCompletedEventHandler callback, object userToken = null);

        //
        // Synchronizes specified source and destination directories with quicker way asynchronously.
        //
        Task QuickSynchronizeAsync(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster, QuickSyncOptions options, object userToken = null);

        //
        // Occurs when a file system is about to perform a file transfer.
        //
        event EventHandler<FileSystemProgressEventArgs> Progress;

        //
        // Occurs when the state of a transfer thread has changed.
        //
        event EventHandler<TransferThreadStateChangedEventArgs> ThreadStateChanged;

        //
        // Informational items that can be made available to an event handler about to 
        // delete or replace a file.
        //
		GetItemInfoParts FileInfoPartsToGetBeforeTransferring { get; set; }
    
        //
        // Gets or sets a value, in milliseconds, of how often a file system
        // raises its Progress event.
        //
        int ProgressInterval { get; set; }
        
        //
        // Time zone offset of the server relative to the GMT (Greenwich Mean Time).
        //
		TimeSpan ServerTimeZoneOffset { get; set; }

        //
        // Gets or sets a value indicating whether to restore the last-write date of 
        // a file after transferring the file.
        //
		bool RestoreFileProperties { get; set; }

        //
        // Search for directories or files in the given directory.
        //
        FileInfoCollection Search(string directoryPath, bool recursive, SearchConditionFileTypes searchFor, FileFoundDelegate fileFound = null);
    
        //
        // Search for directories or files in the given directory.
        //
        FileInfoCollection Search(string directoryPath, bool recursive, SearchConditionFileTypes searchFor, SearchCondition searchCondition, FileFoundDelegate fileFound = null);

        //
        // Occurs when an asynchronous searching operation completes.
        //
        event ExtendedAsyncCompletedEventHandler<FileInfoCollection> SearchCompleted;

        //
        // Search for directories or files in the given directory.
        //
        Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);

        //
        // Search for directories or files in the given directory.
        //
        Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes, FileFoundDelegate fileFound, object userState = null);

        //
        // Search for directories or files in the given directory.
        //
        Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes, SearchCondition searchCondition, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState = null);

        //
        // Search for directories or files in the given directory.
        //
        Task<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, SearchConditionFileTypes itemTypes, SearchCondition searchCondition, FileFoundDelegate fileFound, object userState = null);

        //
        // Moves all items in the source directory to the destination directory.
        //
        FileSystemTransferStatistics Move(string sourcePath, IEnumerable itemsToMove,
            string destinationPath, TransferOptions options, int threads, bool waitForThreads);

        //
        // Moves all items in the source directory to the currend directory.
        //
        FileSystemTransferStatistics Move(IEnumerable itemsToMove, string destinationPath,
            TransferOptions options, int threads, bool waitForThreads);
    
        //
        // Moves files and directories from source path to destination path with specified conditions.
        //
        FileSystemTransferStatistics Move(string sourcePath, string destinationPath,
            TransferOptions options, int threads, bool waitForThreads);

        //
        // Moves files and directories from source path to destination path with specified conditions.
        //
        FileSystemTransferStatistics Move(string sourcePath, string destinationPath, 
            int threads, bool waitForThreads);

        //
        // Moves files and directories from source path to destination path with specified conditions.
        //
        FileSystemTransferStatistics Move(string sourcePath, string destinationPath, 
                                          bool recursive, FileOverwriteMode fileExistsAction, 
                                          SymlinksResolveAction symlinksResolveAction);
    
        //
        // Moves files and directories from source path to destination path with specified conditions.
        //
        FileSystemTransferStatistics Move(string sourcePath, string destinationPath,
                                          SearchCondition searchCondition);
    

        //
        // Moves all items in the source directory to the destination directory.
        //
        FileSystemTransferStatistics Move(string sourcePath, IEnumerable itemsToMove,
            string destinationPath, TransferOptions options);

        //
        // Moves all items in the source directory to the destination directory.
        //
        FileSystemTransferStatistics Move(IEnumerable itemsToMove, string destinationPath,
            TransferOptions options);

        //
        // Moves files and directories from source path to destination path with specified conditions.
        //
        FileSystemTransferStatistics Move(string sourcePath, string destinationPath,
            TransferOptions options);

        //
        // Moves files and directories from source path to destination path with specified conditions.
        //
        FileSystemTransferStatistics Move(string sourcePath, string destinationPath);

        //
        // Occurs when an asynchronous operation of moving files completes.
        //
        event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> MoveCompleted;

        //
        // Moves all items in the source directory to the destination directory asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, IEnumerable itemsToMove, string destinationPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Moves all items in the source directory to the destination directory asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, IEnumerable itemsToMove, string destinationPath, TransferOptions options, object userState = null);

        //
        // Moves all items in the source directory to the currend directory asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(IEnumerable itemsToMove, string destinationPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Moves all items in the source directory to the currend directory asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(IEnumerable itemsToMove, string destinationPath, TransferOptions options, object userState = null);

        //
        // Moves files and directories from source path to destination path with specified conditions asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Moves files and directories from source path to destination path with specified conditions asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, TransferOptions options, object userState = null);

        //
        // Moves files and directories from source path to destination path with specified conditions asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
    
        //
        // Moves files and directories from source path to destination path with specified conditions asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, object userState = null);

        //
        // Moves files and directories from source path to destination path with specified conditions asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);

        //
        // Moves files and directories from source path to destination path with specified conditions asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction, object userState = null);

        //
        // Moves files and directories from source path to destination path with specified conditions asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null);
    
        //
        // Moves files and directories from source path to destination path with specified conditions asynchronously.
        //
        Task<FileSystemTransferStatistics> MoveAsync(string sourcePath, string destinationPath, SearchCondition searchCondition, object userState = null);
    }
}
