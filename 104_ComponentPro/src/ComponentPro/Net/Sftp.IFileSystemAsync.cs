/*
 * Routes the IFileSystem members declared here straight to the matching members of the FileSystem
 * base class. Code holding an Sftp through an IFileSystem reference therefore reaches the shared
 * base implementation. Every member is an explicit interface implementation, so it can be called
 * only through an IFileSystem-typed reference, not through a variable typed as Sftp. Each body is
 * one base call that passes its arguments unchanged and in the same order and returns the base
 * result as is. No body keeps state, locks or validates anything. Because the calls use base
 * rather than this, they bind non-virtually to FileSystem's members, so an override of the same
 * name in Sftp or a subclass is not reached by this route.
 */
namespace ComponentPro.Net
{
    public partial class Sftp : ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem, ComponentPro.IO.IFileSystem, System.IDisposable, ISecureShellClient
    {
        /// <summary>
        /// Asks whether a file exists at path, passing the path, the search condition and the
        /// caller's user state to FileSystem.FileExistsAsync. The Task&lt;bool&gt; handed back is
        /// the same object the base produced, so awaiting it or adding continuations acts on the
        /// base operation directly.
        /// </summary>
        System.Threading.Tasks.Task<bool> ComponentPro.IO.IFileSystem.FileExistsAsync(string path, ComponentPro.IO.SearchCondition searchCondition, object userState)
        {
            // These methods are not async and do not await. An exception the base throws before it
            // returns a task therefore reaches the caller synchronously at this call, instead of
            // being stored in a faulted task.
            return base.FileExistsAsync(path, searchCondition, userState);
        }

        /// <summary>
        /// Same existence check without a user state. It binds to the two-argument base overload.
        /// </summary>
        System.Threading.Tasks.Task<bool> ComponentPro.IO.IFileSystem.FileExistsAsync(string path, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.FileExistsAsync(path, searchCondition);
        }
        /// <summary>
        /// Fetches the last write time of path through the base. The callback is an
        /// ExtendedAsyncCompletedEventHandler&lt;DateTime&gt;; this layer never invokes it or reads
        /// userState. It only passes both on, so when and on which thread the callback runs is
        /// decided by FileSystem.GetLastWriteTimeAsync.
        /// </summary>
        System.Threading.Tasks.Task<System.DateTime> ComponentPro.IO.IFileSystem.GetLastWriteTimeAsync(string path, ComponentPro.ExtendedAsyncCompletedEventHandler<System.DateTime> callback, object userState)
        {
            return base.GetLastWriteTimeAsync(path, callback, userState);
        }
        /// <summary>
        /// Passes path and userState with no callback, so the caller takes the DateTime from the
        /// returned task.
        /// </summary>
        System.Threading.Tasks.Task<System.DateTime> ComponentPro.IO.IFileSystem.GetLastWriteTimeAsync(string path, object userState)
        {
            return base.GetLastWriteTimeAsync(path, userState);
        }
        /// <summary>
        /// Path-only form. Any default for the user state is chosen by the base overload this binds
        /// to, not here.
        /// </summary>
        System.Threading.Tasks.Task<System.DateTime> ComponentPro.IO.IFileSystem.GetLastWriteTimeAsync(string path)
        {
            return base.GetLastWriteTimeAsync(path);
        }
        /// <summary>
        /// Requests the length of the file at path as a long through the base. It has the same
        /// callback-plus-state shape as GetLastWriteTimeAsync, with the handler typed to long to
        /// match the task's result.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetFileLengthAsync(string path, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.GetFileLengthAsync(path, callback, userState);
        }
        /// <summary>
        /// State-only variant. No callback is supplied from this layer.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetFileLengthAsync(string path, object userState)
        {
            return base.GetFileLengthAsync(path, userState);
        }
        /// <summary>
        /// Bare path variant of the length request.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetFileLengthAsync(string path)
        {
            return base.GetFileLengthAsync(path);
        }
        /// <summary>
        /// Resolves path to an AbstractFileInfo through the base. The object returned is whatever
        /// FileSystem builds; nothing here adds to it or changes it before it reaches the caller.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.AbstractFileInfo> ComponentPro.IO.IFileSystem.GetFileInfoAsync(string path, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.AbstractFileInfo> callback, object userState)
        {
            return base.GetFileInfoAsync(path, callback, userState);
        }
        /// <summary>
        /// Same lookup with a user state and no callback.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.AbstractFileInfo> ComponentPro.IO.IFileSystem.GetFileInfoAsync(string path, object userState)
        {
            return base.GetFileInfoAsync(path, userState);
        }
        /// <summary>
        /// Path-only lookup.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.AbstractFileInfo> ComponentPro.IO.IFileSystem.GetFileInfoAsync(string path)
        {
            return base.GetFileInfoAsync(path);
        }
        /// <summary>
        /// Fullest listing form: directoryPath, a SearchCondition filter, the recursive flag, the
        /// callback and the user state all go to the base unchanged, and the result is a
        /// FileInfoCollection. How recursion proceeds is up to the base; this layer only relays the
        /// flag.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(string directoryPath, ComponentPro.IO.SearchCondition searchCondition, bool recursive, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> callback, object userState)
        {
            return base.ListDirectoryAsync(directoryPath, searchCondition, recursive, callback, userState);
        }
        /// <summary>
        /// Same listing with user state but no callback.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(string directoryPath, ComponentPro.IO.SearchCondition searchCondition, bool recursive, object userState)
        {
            return base.ListDirectoryAsync(directoryPath, searchCondition, recursive, userState);
        }
        /// <summary>
        /// Same listing with neither callback nor user state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(string directoryPath, ComponentPro.IO.SearchCondition searchCondition, bool recursive)
        {
            return base.ListDirectoryAsync(directoryPath, searchCondition, recursive);
        }
        /// <summary>
        /// The listing overloads from here on drop the recursive flag. They call base overloads
        /// that also lack it, so any default recursion choice lives in FileSystem, not here.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(string directoryPath, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> callback, object userState)
        {
            return base.ListDirectoryAsync(directoryPath, searchCondition, callback, userState);
        }
        /// <summary>
        /// Path and filter plus user state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(string directoryPath, ComponentPro.IO.SearchCondition searchCondition, object userState)
        {
            return base.ListDirectoryAsync(directoryPath, searchCondition, userState);
        }
        /// <summary>
        /// Path and filter only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(string directoryPath, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.ListDirectoryAsync(directoryPath, searchCondition);
        }
        /// <summary>
        /// Path with callback and state, but no filter. Any default filtering is the base
        /// overload's choice.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(string directoryPath, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> callback, object userState)
        {
            return base.ListDirectoryAsync(directoryPath, callback, userState);
        }
        /// <summary>
        /// Path and state only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(string directoryPath, object userState)
        {
            return base.ListDirectoryAsync(directoryPath, userState);
        }
        /// <summary>
        /// Path only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(string directoryPath)
        {
            return base.ListDirectoryAsync(directoryPath);
        }
        /// <summary>
        /// No directoryPath at all. The base overload decides which directory is listed; nothing
        /// here supplies a path.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> callback, object userState)
        {
            return base.ListDirectoryAsync(callback, userState);
        }
        /// <summary>
        /// Pathless listing with a user state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(object userState)
        {
            return base.ListDirectoryAsync(userState);
        }
        /// <summary>
        /// Pathless listing with no arguments; every choice is made by the base.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync()
        {
            return base.ListDirectoryAsync();
        }
        /// <summary>
        /// Filter without a path. The SearchCondition is applied by the base to the directory it
        /// chooses.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileInfoCollection> callback, object userState)
        {
            return base.ListDirectoryAsync(searchCondition, callback, userState);
        }
        /// <summary>
        /// Filter and user state, no path and no callback.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(ComponentPro.IO.SearchCondition searchCondition, object userState)
        {
            return base.ListDirectoryAsync(searchCondition, userState);
        }
        /// <summary>
        /// Filter only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileInfoCollection> ComponentPro.IO.IFileSystem.ListDirectoryAsync(ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.ListDirectoryAsync(searchCondition);
        }
        /// <summary>
        /// Lists entries under directoryPath as a string[] of names rather than a
        /// FileInfoCollection. None of the ListNameAsync overloads takes a recursive flag, so
        /// whether nested entries appear depends entirely on the base.
        /// </summary>
        System.Threading.Tasks.Task<string[]> ComponentPro.IO.IFileSystem.ListNameAsync(string directoryPath, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
        {
            return base.ListNameAsync(directoryPath, searchCondition, callback, userState);
        }
        /// <summary>
        /// Names with a filter and user state.
        /// </summary>
        System.Threading.Tasks.Task<string[]> ComponentPro.IO.IFileSystem.ListNameAsync(string directoryPath, ComponentPro.IO.SearchCondition searchCondition, object userState)
        {
            return base.ListNameAsync(directoryPath, searchCondition, userState);
        }
        /// <summary>
        /// Names with a filter only.
        /// </summary>
        System.Threading.Tasks.Task<string[]> ComponentPro.IO.IFileSystem.ListNameAsync(string directoryPath, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.ListNameAsync(directoryPath, searchCondition);
        }
        /// <summary>
        /// Names for a path, with callback and state but no filter.
        /// </summary>
        System.Threading.Tasks.Task<string[]> ComponentPro.IO.IFileSystem.ListNameAsync(string directoryPath, ComponentPro.ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
        {
            return base.ListNameAsync(directoryPath, callback, userState);
        }
        /// <summary>
        /// Names for a path with user state.
        /// </summary>
        System.Threading.Tasks.Task<string[]> ComponentPro.IO.IFileSystem.ListNameAsync(string directoryPath, object userState)
        {
            return base.ListNameAsync(directoryPath, userState);
        }
        /// <summary>
        /// Names for a path only.
        /// </summary>
        System.Threading.Tasks.Task<string[]> ComponentPro.IO.IFileSystem.ListNameAsync(string directoryPath)
        {
            return base.ListNameAsync(directoryPath);
        }
        /// <summary>
        /// Pathless name listing with callback and state. The directory is chosen by the base.
        /// </summary>
        System.Threading.Tasks.Task<string[]> ComponentPro.IO.IFileSystem.ListNameAsync(ComponentPro.ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
        {
            return base.ListNameAsync(callback, userState);
        }
        /// <summary>
        /// Pathless name listing with user state.
        /// </summary>
        System.Threading.Tasks.Task<string[]> ComponentPro.IO.IFileSystem.ListNameAsync(object userState)
        {
            return base.ListNameAsync(userState);
        }
        /// <summary>
        /// Pathless name listing with no arguments.
        /// </summary>
        System.Threading.Tasks.Task<string[]> ComponentPro.IO.IFileSystem.ListNameAsync()
        {
            return base.ListNameAsync();
        }
        /// <summary>
        /// Renames oldPath to newPath through the base. The callback is the plain
        /// System.ComponentModel.AsyncCompletedEventHandler and the return is a non-generic Task,
        /// because this operation yields no value.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.RenameAsync(string oldPath, string newPath, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
        {
            return base.RenameAsync(oldPath, newPath, callback, userState);
        }
        /// <summary>
        /// Rename with user state only.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.RenameAsync(string oldPath, string newPath, object userState)
        {
            return base.RenameAsync(oldPath, newPath, userState);
        }
        /// <summary>
        /// Rename with just the two paths. Both strings reach the base unchanged and are not
        /// normalised here.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.RenameAsync(string oldPath, string newPath)
        {
            return base.RenameAsync(oldPath, newPath);
        }
        /// <summary>
        /// Sets the last write time of path to newTime through the base. The DateTime is not
        /// converted between local and UTC here, so its Kind reaches the base exactly as the caller
        /// set it.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SetLastWriteTimeAsync(string path, System.DateTime newTime, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
        {
            return base.SetLastWriteTimeAsync(path, newTime, callback, userState);
        }
        /// <summary>
        /// Same update with user state but no callback.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SetLastWriteTimeAsync(string path, System.DateTime newTime, object userState)
        {
            return base.SetLastWriteTimeAsync(path, newTime, userState);
        }
        /// <summary>
        /// Same update with only path and time.
        /// </summary>
        System.Threading.Tasks.Task ComponentPro.IO.IFileSystem.SetLastWriteTimeAsync(string path, System.DateTime newTime)
        {
            return base.SetLastWriteTimeAsync(path, newTime);
        }
        /// <summary>
        /// Requests a checksum of the given type over the range of path starting at offset for
        /// length bytes; the base returns it as a string. Offset and length are not checked here,
        /// so any range validation is left to the base method.
        /// </summary>
        System.Threading.Tasks.Task<string> ComponentPro.IO.IFileSystem.GetFileChecksumAsync(ComponentPro.IO.FileChecksumType checksumType, string path, long offset, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            return base.GetFileChecksumAsync(checksumType, path, offset, length, callback, userState);
        }
        /// <summary>
        /// Copies sourceFile to destinationPath on destinationFileSystem, which can be any
        /// FileSystem instance. The Task&lt;long&gt; carries the long value the base produces.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourceFile, destinationFileSystem, destinationPath, callback, userState);
        }
        /// <summary>
        /// Same whole-file copy with user state and no callback.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath, object userState)
        {
            return base.CopyToAsync(sourceFile, destinationFileSystem, destinationPath, userState);
        }
        /// <summary>
        /// Same copy with only source, target system and path.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath)
        {
            return base.CopyToAsync(sourceFile, destinationFileSystem, destinationPath);
        }
        /// <summary>
        /// The same copy, with the source given as a string path instead of an AbstractFileInfo.
        /// The path is not resolved here; turning it into a file is the base's work.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(string sourcePath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourcePath, destinationFileSystem, destinationPath, callback, userState);
        }
        /// <summary>
        /// Path-based copy with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(string sourcePath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath, object userState)
        {
            return base.CopyToAsync(sourcePath, destinationFileSystem, destinationPath, userState);
        }
        /// <summary>
        /// Path-based copy with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(string sourcePath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath)
        {
            return base.CopyToAsync(sourcePath, destinationFileSystem, destinationPath);
        }
        /// <summary>
        /// Ranged copy between two AbstractFileInfo objects. sourceOffset, destinationOffset and
        /// length pass straight through with no range checks in this layer. For example,
        /// sourceOffset 100, destinationOffset 0 and length 50 reach the base as exactly those
        /// three numbers.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, long sourceOffset, ComponentPro.IO.AbstractFileInfo destinationFile, long destinationOffset, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFile, destinationOffset, length, callback, userState);
        }
        /// <summary>
        /// Ranged file-to-file copy with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, long sourceOffset, ComponentPro.IO.AbstractFileInfo destinationFile, long destinationOffset, long length, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFile, destinationOffset, length, userState);
        }
        /// <summary>
        /// Ranged file-to-file copy with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, long sourceOffset, ComponentPro.IO.AbstractFileInfo destinationFile, long destinationOffset, long length)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFile, destinationOffset, length);
        }
        /// <summary>
        /// Ranged copy to a path on another FileSystem. The argument order (source, offset, file
        /// system, path, offset, length) must match the base overload. Swapping the two long
        /// offsets would still compile and would change which bytes are copied, so keep the order
        /// exactly when editing.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, long sourceOffset, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath, long destinationOffset, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFileSystem, destinationPath, destinationOffset, length, callback, userState);
        }
        /// <summary>
        /// Ranged copy to another system with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, long sourceOffset, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath, long destinationOffset, long length, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFileSystem, destinationPath, destinationOffset, length, userState);
        }
        /// <summary>
        /// Ranged copy to another system without callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, long sourceOffset, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath, long destinationOffset, long length)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationFileSystem, destinationPath, destinationOffset, length);
        }
        /// <summary>
        /// Ranged copy that names its source by string path. The base call passes a string, so
        /// overload resolution binds it to the base's string-source overload, not the
        /// AbstractFileInfo one.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath, long destinationOffset, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourcePath, sourceOffset, destinationFileSystem, destinationPath, destinationOffset, length, callback, userState);
        }
        /// <summary>
        /// String-source ranged copy with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath, long destinationOffset, long length, object userState)
        {
            return base.CopyToAsync(sourcePath, sourceOffset, destinationFileSystem, destinationPath, destinationOffset, length, userState);
        }
        /// <summary>
        /// String-source ranged copy with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, ComponentPro.IO.FileSystem destinationFileSystem, string destinationPath, long destinationOffset, long length)
        {
            return base.CopyToAsync(sourcePath, sourceOffset, destinationFileSystem, destinationPath, destinationOffset, length);
        }
        /// <summary>
        /// Ranged copy into a caller-supplied System.IO.Stream. This layer does not open, seek,
        /// flush or dispose the stream, so its position and lifetime stay with the caller and the
        /// base.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, long sourceOffset, System.IO.Stream destinationStream, long destinationOffset, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, length, callback, userState);
        }
        /// <summary>
        /// Stream-target copy with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, long sourceOffset, System.IO.Stream destinationStream, long destinationOffset, long length, object userState)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, length, userState);
        }
        /// <summary>
        /// Stream-target copy with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(ComponentPro.IO.AbstractFileInfo sourceFile, long sourceOffset, System.IO.Stream destinationStream, long destinationOffset, long length)
        {
            return base.CopyToAsync(sourceFile, sourceOffset, destinationStream, destinationOffset, length);
        }
        /// <summary>
        /// Stream-target copy whose source is a string path.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, System.IO.Stream destinationStream, long destinationOffset, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourcePath, sourceOffset, destinationStream, destinationOffset, length, callback, userState);
        }
        /// <summary>
        /// String source to stream, with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, System.IO.Stream destinationStream, long destinationOffset, long length, object userState)
        {
            return base.CopyToAsync(sourcePath, sourceOffset, destinationStream, destinationOffset, length, userState);
        }
        /// <summary>
        /// String source to stream, no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyToAsync(string sourcePath, long sourceOffset, System.IO.Stream destinationStream, long destinationOffset, long length)
        {
            return base.CopyToAsync(sourcePath, sourceOffset, destinationStream, destinationOffset, length);
        }
        /// <summary>
        /// Copies in the other direction: data read from sourceStream is written to destinationFile
        /// by the base. The stream is handed over without rewinding, so reading starts wherever the
        /// stream and the base put it.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, ComponentPro.IO.AbstractFileInfo destinationFile, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyFromAsync(sourceStream, destinationFile, callback, userState);
        }
        /// <summary>
        /// Stream to file with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, ComponentPro.IO.AbstractFileInfo destinationFile, object userState)
        {
            return base.CopyFromAsync(sourceStream, destinationFile, userState);
        }
        /// <summary>
        /// Stream to file with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, ComponentPro.IO.AbstractFileInfo destinationFile)
        {
            return base.CopyFromAsync(sourceStream, destinationFile);
        }
        /// <summary>
        /// Ranged form of stream-to-file copy. The three long values keep the same order as the
        /// base signature and are not checked here.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, long sourceOffset, ComponentPro.IO.AbstractFileInfo destinationFile, long destinationOffset, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, length, callback, userState);
        }
        /// <summary>
        /// Ranged stream-to-file copy with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, long sourceOffset, ComponentPro.IO.AbstractFileInfo destinationFile, long destinationOffset, long length, object userState)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, length, userState);
        }
        /// <summary>
        /// Ranged stream-to-file copy with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, long sourceOffset, ComponentPro.IO.AbstractFileInfo destinationFile, long destinationOffset, long length)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationFile, destinationOffset, length);
        }
        /// <summary>
        /// Stream to a destination given as a string path, which the base interprets.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, string destinationPath, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyFromAsync(sourceStream, destinationPath, callback, userState);
        }
        /// <summary>
        /// Stream to path with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, string destinationPath, object userState)
        {
            return base.CopyFromAsync(sourceStream, destinationPath, userState);
        }
        /// <summary>
        /// Stream to path with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, string destinationPath)
        {
            return base.CopyFromAsync(sourceStream, destinationPath);
        }
        /// <summary>
        /// Ranged stream-to-path copy. Offsets and length go through untouched.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, long sourceOffset, string destinationPath, long destinationOffset, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationPath, destinationOffset, length, callback, userState);
        }
        /// <summary>
        /// Ranged stream-to-path copy with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, long sourceOffset, string destinationPath, long destinationOffset, long length, object userState)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationPath, destinationOffset, length, userState);
        }
        /// <summary>
        /// Ranged stream-to-path copy with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.CopyFromAsync(System.IO.Stream sourceStream, long sourceOffset, string destinationPath, long destinationOffset, long length)
        {
            return base.CopyFromAsync(sourceStream, sourceOffset, destinationPath, destinationOffset, length);
        }
        /// <summary>
        /// Unlike the members around them, the DeleteDirectory overloads are synchronous. They
        /// block the calling thread until the base returns and hand back
        /// FileSystemTransferStatistics directly rather than a Task.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.DeleteDirectory(string path, bool recursive)
        {
            return base.DeleteDirectory(path, recursive);
        }
        /// <summary>
        /// Synchronous delete restricted by a SearchCondition.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.DeleteDirectory(string path, bool recursive, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.DeleteDirectory(path, recursive, searchCondition);
        }
        /// <summary>
        /// The string searchPattern form. Because the argument is a string, overload resolution
        /// binds it to the base's searchPattern overload rather than the SearchCondition one, and
        /// changing this parameter's type would silently rebind it.
        /// </summary>
        ComponentPro.IO.FileSystemTransferStatistics ComponentPro.IO.IFileSystem.DeleteDirectory(string path, bool recursive, string searchPattern)
        {
            return base.DeleteDirectory(path, recursive, searchPattern);
        }
        /// <summary>
        /// Requests a long size for the directory at path, with recursion and a SearchCondition
        /// filter, plus callback and state, all passed to the base.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, bool recursive, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, searchCondition, callback, userState);
        }
        /// <summary>
        /// Size with filter and user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, bool recursive, ComponentPro.IO.SearchCondition searchCondition, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, searchCondition, userState);
        }
        /// <summary>
        /// Size with filter only.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, bool recursive, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.GetDirectorySizeAsync(path, recursive, searchCondition);
        }
        /// <summary>
        /// Size filtered by a string pattern. As with DeleteDirectory, the string type selects the
        /// base's pattern overload.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, bool recursive, string searchPattern, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, searchPattern, callback, userState);
        }
        /// <summary>
        /// Pattern-filtered size with user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, bool recursive, string searchPattern, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, searchPattern, userState);
        }
        /// <summary>
        /// Pattern-filtered size with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, bool recursive, string searchPattern)
        {
            return base.GetDirectorySizeAsync(path, recursive, searchPattern);
        }
        /// <summary>
        /// Size with recursion flag, callback and state but no filter.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, bool recursive, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, callback, userState);
        }
        /// <summary>
        /// Size with recursion flag and user state.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, bool recursive, object userState)
        {
            return base.GetDirectorySizeAsync(path, recursive, userState);
        }
        /// <summary>
        /// Size with only path and recursion flag.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, bool recursive)
        {
            return base.GetDirectorySizeAsync(path, recursive);
        }
        /// <summary>
        /// Size with no recursion flag, so any default recursion choice is the base overload's.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.GetDirectorySizeAsync(path, callback, userState);
        }
        /// <summary>
        /// Path and user state only.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path, object userState)
        {
            return base.GetDirectorySizeAsync(path, userState);
        }
        /// <summary>
        /// Path only.
        /// </summary>
        System.Threading.Tasks.Task<long> ComponentPro.IO.IFileSystem.GetDirectorySizeAsync(string path)
        {
            return base.GetDirectorySizeAsync(path);
        }
        /// <summary>
        /// Fullest asynchronous delete: recursive, a RecursionMode, removeEmptyDirectories and a
        /// SearchCondition all pass to the base, and the task yields FileSystemTransferStatistics.
        /// This layer does not reconcile the bool recursive with the RecursionMode; how they
        /// combine is settled in the base.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, ComponentPro.IO.RecursionMode recursionMode, bool removeEmptyDirectories, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, recursionMode, removeEmptyDirectories, searchCondition, callback, userState);
        }
        /// <summary>
        /// Full delete options with user state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, ComponentPro.IO.RecursionMode recursionMode, bool removeEmptyDirectories, ComponentPro.IO.SearchCondition searchCondition, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, recursionMode, removeEmptyDirectories, searchCondition, userState);
        }
        /// <summary>
        /// Full delete options with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, ComponentPro.IO.RecursionMode recursionMode, bool removeEmptyDirectories, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.DeleteDirectoryAsync(path, recursive, recursionMode, removeEmptyDirectories, searchCondition);
        }
        /// <summary>
        /// Delete with only the recursive flag, callback and state. Mode, empty-directory handling
        /// and filtering are left to base defaults.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, callback, userState);
        }
        /// <summary>
        /// Recursive-flag delete with user state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, userState);
        }
        /// <summary>
        /// Recursive-flag delete with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive)
        {
            return base.DeleteDirectoryAsync(path, recursive);
        }
        /// <summary>
        /// Delete with recursive flag and SearchCondition filter.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, searchCondition, callback, userState);
        }
        /// <summary>
        /// Filtered delete with user state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, ComponentPro.IO.SearchCondition searchCondition, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, searchCondition, userState);
        }
        /// <summary>
        /// Filtered delete with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.DeleteDirectoryAsync(path, recursive, searchCondition);
        }
        /// <summary>
        /// Delete filtered by a string pattern, bound to the base's string overload.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, string searchPattern, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, searchPattern, callback, userState);
        }
        /// <summary>
        /// Pattern delete with user state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, string searchPattern, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursive, searchPattern, userState);
        }
        /// <summary>
        /// Pattern delete with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, bool recursive, string searchPattern)
        {
            return base.DeleteDirectoryAsync(path, recursive, searchPattern);
        }
        /// <summary>
        /// Takes a RecursionMode but no bool recursive, matching a base overload of the same shape.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, ComponentPro.IO.RecursionMode recursionMode, bool removeEmptyDirectories, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursionMode, removeEmptyDirectories, searchCondition, callback, userState);
        }
        /// <summary>
        /// RecursionMode delete with user state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, ComponentPro.IO.RecursionMode recursionMode, bool removeEmptyDirectories, ComponentPro.IO.SearchCondition searchCondition, object userState)
        {
            return base.DeleteDirectoryAsync(path, recursionMode, removeEmptyDirectories, searchCondition, userState);
        }
        /// <summary>
        /// RecursionMode delete with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, ComponentPro.IO.RecursionMode recursionMode, bool removeEmptyDirectories, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.DeleteDirectoryAsync(path, recursionMode, removeEmptyDirectories, searchCondition);
        }
        /// <summary>
        /// Path-only delete with callback and state. All delete options are the base's defaults.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
        {
            return base.DeleteDirectoryAsync(path, callback, userState);
        }
        /// <summary>
        /// Path and user state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path, object userState)
        {
            return base.DeleteDirectoryAsync(path, userState);
        }
        /// <summary>
        /// Path only.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteDirectoryAsync(string path)
        {
            return base.DeleteDirectoryAsync(path);
        }
        /// <summary>
        /// Deletes the items in a non-generic IEnumerable, passed as the same reference and not
        /// enumerated here. Which element types are accepted and when the sequence is read are
        /// decided by the base.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable files, bool recursive, ComponentPro.IO.RecursionMode recursionMode, bool removeEmptyDirectories, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
        {
            return base.DeleteFilesAsync(files, recursive, recursionMode, removeEmptyDirectories, searchCondition, callback, userState);
        }
        /// <summary>
        /// Same multi-item delete with user state and no callback.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable files, bool recursive, ComponentPro.IO.RecursionMode recursionMode, bool removeEmptyDirectories, ComponentPro.IO.SearchCondition searchCondition, object userState)
        {
            return base.DeleteFilesAsync(files, recursive, recursionMode, removeEmptyDirectories, searchCondition, userState);
        }
        /// <summary>
        /// Same multi-item delete with no callback or state.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable files, bool recursive, ComponentPro.IO.RecursionMode recursionMode, bool removeEmptyDirectories, ComponentPro.IO.SearchCondition searchCondition)
        {
            return base.DeleteFilesAsync(files, recursive, recursionMode, removeEmptyDirectories, searchCondition);
        }
        /// <summary>
        /// Multi-item delete that takes a RecursionMode but no bool recursive. It forwards every
        /// argument unchanged to the base overload of the same shape and returns its task as is.
        /// </summary>
        System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> ComponentPro.IO.IFileSystem.DeleteFilesAsync(System.Collections.IEnumerable files, ComponentPro.IO.RecursionMode recursionMode, bool removeEmptyDirectories, ComponentPro.IO.SearchCondition searchCondition, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
        {
            return base.DeleteFilesAsync(files, recursionMode, removeEmptyDirectories, searchCondition, callback, userState);
        }
    }
}
