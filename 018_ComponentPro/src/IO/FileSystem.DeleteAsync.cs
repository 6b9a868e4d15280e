using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections;
using System.ComponentModel;
using ComponentPro.Diagnostics;
using ComponentPro.Resources;
using ComponentPro.Util;
using Debug = ComponentPro.Diagnostics.Debug;
using ComponentPro.IO.Complementary;

namespace ComponentPro.IO {
    /// <summary>Provides common operations for creating, moving, and deleting files, folders, and subfolders.</summary>
    public abstract partial class FileSystem : IDisposable {

        #region Async GetDirectorySizeAsync

        /// <summary>
        /// Gets the path size of the specified directory. Asynchronous version of 
        /// <see cref="ComponentPro.IO.FileSystem.GetDirectorySize(String,Boolean,String)">GetDirectorySize</see> method.
        /// </summary>
        /// <param name="directoryPath">Directory whose path size is to be returned by this method.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchPattern">Specifies the condition that files must match to be counted. This parameter can contain valid literal path and 
        /// the wild-card characters (* and ?, but doesn't support regular expressions). It also supports special wildcard that would match any part of the file name. 
        /// This call can examine .NET framework regular expressions as well. If you need partial file name matching, use <see cref="GetDirectorySize(String,Boolean,SearchCondition)">the overload</see> overload that takes a <see cref="NameSearchCondition"/> argument.</param>
        public Task<long> GetDirectorySizeAsync(
            string directoryPath,
            bool recursive,
            string searchPattern) {

            // With no callback given, completion is reported through OnGetDirectorySizeCompleted.
            return GetDirectorySizeAsync(
                directoryPath,
                recursive,
                searchPattern,
                OnGetDirectorySizeCompleted,
                null);
        }

        /// <summary>
        /// Gets the path size of the specified directory. Asynchronous version of 
        /// <see cref="ComponentPro.IO.FileSystem.GetDirectorySize(String,Boolean,SearchCondition)">GetDirectorySize</see> method.
        /// </summary>
        /// <param name="directoryPath">Directory whose path size is to be returned by this method.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param> 
        public Task<long> GetDirectorySizeAsync(
            string directoryPath,
            bool recursive,
            ExtendedAsyncCompletedEventHandler<long> callback,
            object userState) {

            // The cast to SearchCondition picks the overload that takes a condition rather than
            // the one that takes a string pattern, because a bare null would be ambiguous between
            // them.
            return GetDirectorySizeAsync(
                directoryPath,
                recursive,
                (SearchCondition)null,
                callback,
                userState);
        }

        /// <summary>
        /// Gets the path size of the specified directory. Asynchronous version of 
        /// <see cref="ComponentPro.IO.FileSystem.GetDirectorySize(String,Boolean)">GetDirectorySize</see> method.
        /// </summary>
        /// <param name="directoryPath">Directory whose path size is to be returned by this method.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="userState">Optional user data object.</param> 
        public Task<long> GetDirectorySizeAsync(
            string directoryPath,
            bool recursive,
            object userState) {

            return GetDirectorySizeAsync(
                directoryPath,
                recursive,
                OnGetDirectorySizeCompleted,
                userState);
        }

        /// <summary>
        /// Gets the path size of the specified directory. Asynchronous version of 
        /// <see cref="ComponentPro.IO.FileSystem.GetDirectorySize(String,Boolean)">GetDirectorySize</see> method.
        /// </summary>
        /// <param name="directoryPath">Directory whose path size is to be returned by this method.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        public Task<long> GetDirectorySizeAsync(
            string directoryPath,
            bool recursive) {

            return GetDirectorySizeAsync(
                directoryPath,
                recursive,
                OnGetDirectorySizeCompleted,
                null);
        }

        /// <summary>
        /// Gets the path size of the specified directory. Asynchronous version of 
        /// <see cref="ComponentPro.IO.FileSystem.GetDirectorySize(String)">GetDirectorySize</see> method.
        /// </summary>
        /// <param name="directoryPath">Directory whose path size is to be returned by this method.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param> 
        public Task<long> GetDirectorySizeAsync(
            string directoryPath,
            ExtendedAsyncCompletedEventHandler<long> callback,
            object userState) {

            // Without a recursive argument, measuring defaults to all descendant folders and
            // applies no filter.
            return GetDirectorySizeAsync(
                directoryPath,
                true,
                (SearchCondition)null,
                callback,
                userState);
        }

        /// <summary>
        /// Gets the path size of the specified directory. Asynchronous version of 
        /// <see cref="ComponentPro.IO.FileSystem.GetDirectorySize(String)">GetDirectorySize</see> method.
        /// </summary>
        /// <param name="directoryPath">Directory whose path size is to be returned by this method.</param>
        /// <param name="userState">Optional user data object.</param> 
        public Task<long> GetDirectorySizeAsync(
            string directoryPath,
            object userState) {

            return GetDirectorySizeAsync(
                directoryPath,
                OnGetDirectorySizeCompleted,
                userState);
        }

        /// <summary>
        /// Gets the path size of the specified directory. Asynchronous version of 
        /// <see cref="ComponentPro.IO.FileSystem.GetDirectorySize(String)">GetDirectorySize</see> method.
        /// </summary>
        /// <param name="directoryPath">Directory whose path size is to be returned by this method.</param>
        public Task<long> GetDirectorySizeAsync(
            string directoryPath) {

            return GetDirectorySizeAsync(
                directoryPath,
                OnGetDirectorySizeCompleted,
                null);
        }

        #endregion

        #region Async DeleteDirectoryAsync

        /// <summary>
        /// Occurs when an asynchronous <see cref="ComponentPro.IO.FileSystem.DeleteDirectoryAsync(String,Object)">DeleteDirectoryAsync</see> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous DeleteDirectoryAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteDirectoryCompleted;

        /// <summary>
        /// Raises the <see cref="DeleteDirectoryCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        protected virtual void OnDeleteDirectoryCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {

            // Copy to local so no one messes it up.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> deleg = DeleteDirectoryCompleted;
            // Reading the event into a local first means a handler removed by another thread
            // between the null check and the call cannot cause a null reference.
            if(deleg != null)
                deleg(sender, e); // Raise the event.
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="buildTree">Specifies if the method considers files and folders that are locked by other processes as it resolves files to be deleted for this operation during the tree 
        /// building stage. When this parameter is set to <b>false</b>, the method determines which actual files/folders to delete and creates a tree of files and folders 
        /// before all files or folders are actually deleted.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">Not used.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param> 
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool buildTree,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // The path is checked on the calling thread so a null or empty path fails at once
            // instead of inside the background task.
            Util.Utilities.NotNullNotEmpty(directoryPath, "directoryPath");

            // Every argument is captured by the anonymous delegate, so the same values reach
            // DeleteDirectory when the queued work runs.
            return this.DelegateExecAsync(callback, userState,
                new ProcessMethodArgs<FileSystemTransferStatistics>[] { delegate() { return DeleteDirectory(directoryPath, buildTree, recursive, deleteEmptyDirectory, searchCondition); } });
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="buildTree">Specifies if the method considers files and folders that are locked by other processes as it resolves files to be deleted for this operation during the tree 
        /// building stage. When this parameter is set to <b>false</b>, the method determines which actual files/folders to delete and creates a tree of files and folders 
        /// before all files or folders are actually deleted.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">Not used.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="userState">Optional user data object.</param> 
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool buildTree,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            object userState) {

            // With no callback given, completion is reported through the DeleteDirectoryCompleted
            // event.
            return DeleteDirectoryAsync(
                directoryPath,
                buildTree,
                recursive,
                deleteEmptyDirectory,
                searchCondition,
                OnDeleteDirectoryCompleted,
                userState);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="buildTree">Specifies if the method considers files and folders that are locked by other processes as it resolves files to be deleted for this operation during the tree 
        /// building stage. When this parameter is set to <b>false</b>, the method determines which actual files/folders to delete and creates a tree of files and folders 
        /// before all files or folders are actually deleted.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">Not used.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool buildTree,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition) {

            return DeleteDirectoryAsync(
                directoryPath,
                buildTree,
                recursive,
                deleteEmptyDirectory,
                searchCondition,
                OnDeleteDirectoryCompleted,
                null);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool recursive,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // A convenience form with no filter: it deletes with tree building off and
            // deleteEmptyDirectory set to true.
            return DeleteDirectoryAsync(
                directoryPath,
                false,
                recursive ? RecursionMode.MultiFolder : RecursionMode.Off,
                true,
                null,
                callback,
                userState);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool recursive,
            object userState) {

            return DeleteDirectoryAsync(
                directoryPath,
                recursive,
                OnDeleteDirectoryCompleted,
                userState);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool recursive) {

            return DeleteDirectoryAsync(
                directoryPath,
                recursive,
                OnDeleteDirectoryCompleted,
                null);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool recursive,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // Maps the flag so that true becomes RecursionMode.MultiFolder and false becomes
            // RecursionMode.Off, with no tree building and deleteEmptyDirectory set to true.
            return DeleteDirectoryAsync(directoryPath, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, true, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool recursive,
            SearchCondition searchCondition,
            object userState) {

            return DeleteDirectoryAsync(
                directoryPath,
                recursive,
                searchCondition,
                OnDeleteDirectoryCompleted,
                userState);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool recursive,
            SearchCondition searchCondition) {

            return DeleteDirectoryAsync(
                directoryPath,
                recursive,
                searchCondition,
                OnDeleteDirectoryCompleted,
                null);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchPattern">Specifies the condition that files must match to be deleted. This parameter can contain valid literal path and 
        /// the wild-card characters (* and ?, but doesn't support regular expressions). It also supports special wildcard that would match any part of the file name. 
        /// This call can examine .NET framework regular expressions as well. If you need partial file name matching, use <see cref="DeleteDirectory(String,Boolean,SearchCondition)">the overload</see> overload that takes a <see cref="NameSearchCondition"/> argument.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool recursive,
            string searchPattern,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // A null pattern stays null so no name filter is applied; any other string, including
            // an empty one, is wrapped in a NameSearchCondition.
            return DeleteDirectoryAsync(directoryPath, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, true, searchPattern == null ? null : new NameSearchCondition(searchPattern), callback, userState);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchPattern">Specifies the condition that files must match to be deleted. This parameter can contain valid literal path and 
        /// the wild-card characters (* and ?, but doesn't support regular expressions). It also supports special wildcard that would match any part of the file name. 
        /// This call can examine .NET framework regular expressions as well. If you need partial file name matching, use <see cref="DeleteDirectory(String,Boolean,SearchCondition)">the overload</see> overload that takes a <see cref="NameSearchCondition"/> argument.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool recursive,
            string searchPattern,
            object userState) {

            return DeleteDirectoryAsync(
                directoryPath,
                recursive,
                searchPattern,
                OnDeleteDirectoryCompleted,
                userState);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchPattern">Specifies the condition that files must match to be deleted. This parameter can contain valid literal path and 
        /// the wild-card characters (* and ?, but doesn't support regular expressions). It also supports special wildcard that would match any part of the file name. 
        /// This call can examine .NET framework regular expressions as well. If you need partial file name matching, use <see cref="DeleteDirectory(String,Boolean,SearchCondition)">the overload</see> overload that takes a <see cref="NameSearchCondition"/> argument.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            bool recursive,
            string searchPattern) {

            return DeleteDirectoryAsync(
                directoryPath,
                recursive,
                searchPattern,
                OnDeleteDirectoryCompleted,
                null);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">Not used.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // Tree building is off by default when the caller does not choose a value.
            return DeleteDirectoryAsync(directoryPath, false, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">Not used.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            object userState) {

            return DeleteDirectoryAsync(
                directoryPath,
                recursive,
                deleteEmptyDirectory,
                searchCondition,
                OnDeleteDirectoryCompleted,
                userState);
        }

        /// <summary>
        /// Deletes folder recursively and asynchronously.
        /// </summary>
        /// <param name="directoryPath">Full path of the folder.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">Not used.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string directoryPath,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition) {

            return DeleteDirectoryAsync(
                directoryPath,
                recursive,
                deleteEmptyDirectory,
                searchCondition,
                OnDeleteDirectoryCompleted,
                null);
        }

        /// <summary>
        /// Deletes a folder and its contents into the Recycle Bin asynchronously (if the platform allows), or permanently deletes the folder.
        /// </summary>
        /// <param name="path">The full path to the folder to delete.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string path,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // Checked here for the same reason as the other overload: a null or empty path throws
            // before anything is scheduled.
            Util.Utilities.NotNullNotEmpty(path, "path");

            // This overload calls the single-argument DeleteDirectory, so none of the recursion,
            // tree-building or search options reach it.
            return this.DelegateExecAsync(callback, userState,
                new ProcessMethodArgs<FileSystemTransferStatistics>[] { delegate() { return DeleteDirectory(path); } });
        }

        /// <summary>
        /// Deletes a folder and its contents into the Recycle Bin asynchronously (if the platform allows), or permanently deletes the folder.
        /// </summary>
        /// <param name="path">The full path to the folder to delete.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string path,
            object userState) {

            return DeleteDirectoryAsync(
                path,
                OnDeleteDirectoryCompleted,
                userState);
        }

        /// <summary>
        /// Deletes a folder and its contents into the Recycle Bin asynchronously (if the platform allows), or permanently deletes the folder.
        /// </summary>
        /// <param name="path">The full path to the folder to delete.</param>
        public Task<FileSystemTransferStatistics> DeleteDirectoryAsync(
            string path) {

            return DeleteDirectoryAsync(
                path,
                OnDeleteDirectoryCompleted,
                null);
        }

        #endregion

        #region Async DeleteFilesAsync

        /// <summary>
        /// Occurs when an asynchronous <see cref="ComponentPro.IO.FileSystem.DeleteFilesAsync(String,Object)">DeleteFilesAsync</see> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous DeleteFilesAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteFilesCompleted;

        /// <summary>
        /// Raises the <see cref="DeleteFilesCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        protected virtual void OnDeleteFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
            
            // Copy to local so no one messes it up.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> deleg = DeleteFilesCompleted;
            // Same pattern as OnDeleteDirectoryCompleted: the local copy keeps the null check and
            // the invocation on the same delegate list.
            if(deleg != null)
                deleg(sender, e); // Raise the event.
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="buildTree">Specifies if the method considers files and folders that are locked by other processes as it resolves files to be deleted for this operation during the tree 
        /// building stage. When this parameter is set to <b>false</b>, the method determines which actual files/folders to delete and creates a tree of files and folders 
        /// before all files or folders are actually deleted.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            IEnumerable filesToDelete,
            bool buildTree,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // Passes null as the base directory because the work is described only by the file
            // list.
            return DeleteFilesAsync(null, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="buildTree">Specifies if the method considers files and folders that are locked by other processes as it resolves files to be deleted for this operation during the tree 
        /// building stage. When this parameter is set to <b>false</b>, the method determines which actual files/folders to delete and creates a tree of files and folders 
        /// before all files or folders are actually deleted.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            IEnumerable filesToDelete,
            bool buildTree,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            object userState) {

            // With no callback given, completion is reported through the DeleteFilesCompleted
            // event.
            return DeleteFilesAsync(null, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="buildTree">Specifies if the method considers files and folders that are locked by other processes as it resolves files to be deleted for this operation during the tree 
        /// building stage. When this parameter is set to <b>false</b>, the method determines which actual files/folders to delete and creates a tree of files and folders 
        /// before all files or folders are actually deleted.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            IEnumerable filesToDelete,
            bool buildTree,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition) {

            return DeleteFilesAsync(null, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param> 
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            IEnumerable filesToDelete,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            return DeleteFilesAsync(null, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="userState">Optional user data object.</param> 
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            IEnumerable filesToDelete,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            object userState) {

            return DeleteFilesAsync(null, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="filesToDelete">A list of files and/or folders to copy.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            IEnumerable filesToDelete,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition) {

            return DeleteFilesAsync(null, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // Passes a null file list because the work is described only by the base directory.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition) {

            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, deleteEmptyDirectory, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition) {

            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            bool deleteEmptyDirectory,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, deleteEmptyDirectory, null, callback, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            bool deleteEmptyDirectory,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, recursive, deleteEmptyDirectory, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            bool deleteEmptyDirectory) {

            return DeleteFilesAsync(baseDirectoryPath, recursive, deleteEmptyDirectory, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // When the caller does not specify otherwise, these overloads delete emptied folders,
            // because deleteEmptyDirectory is passed as true.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, true, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            SearchCondition searchCondition,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, true, searchCondition, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            SearchCondition searchCondition) {

            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, true, searchCondition, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchPattern">Specifies the condition that files must match to be deleted. This parameter can contain valid literal path and 
        /// the wild-card characters (* and ?, but doesn't support regular expressions). It also supports special wildcard that would match any part of the file name. 
        /// This call can examine .NET framework regular expressions as well. If you need partial file name matching, use <see cref="DeleteFiles(String,Boolean,SearchCondition)">the overload</see> overload that takes a <see cref="NameSearchCondition"/> argument.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            string searchPattern,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // A null pattern means no filter. Any other string becomes a NameSearchCondition, and
            // emptied folders are removed because deleteEmptyDirectory is passed as true.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, true, searchPattern == null ? null : new NameSearchCondition(searchPattern), callback, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchPattern">Specifies the condition that files must match to be deleted. This parameter can contain valid literal path and 
        /// the wild-card characters (* and ?, but doesn't support regular expressions). It also supports special wildcard that would match any part of the file name. 
        /// This call can examine .NET framework regular expressions as well. If you need partial file name matching, use <see cref="DeleteFiles(String,Boolean,SearchCondition)">the overload</see> overload that takes a <see cref="NameSearchCondition"/> argument.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            string searchPattern,
            object userState) {

            return DeleteFilesAsync(
                baseDirectoryPath,
                recursive,
                searchPattern,
                OnDeleteFilesCompleted,
                userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="searchPattern">Specifies the condition that files must match to be deleted. This parameter can contain valid literal path and 
        /// the wild-card characters (* and ?, but doesn't support regular expressions). It also supports special wildcard that would match any part of the file name. 
        /// This call can examine .NET framework regular expressions as well. If you need partial file name matching, use <see cref="DeleteFiles(String,Boolean,SearchCondition)">the overload</see> overload that takes a <see cref="NameSearchCondition"/> argument.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            string searchPattern) {

            return DeleteFilesAsync(
                baseDirectoryPath,
                recursive,
                searchPattern,
                OnDeleteFilesCompleted,
                null);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // With no search condition, every file found under the base directory is in scope for
            // deletion.
            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, true, null, callback, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, true, null, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            bool recursive) {

            return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.MultiFolder : RecursionMode.Off, true, null, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="options"><see cref="ComponentPro.IO.MultiFileOperationOptions">MultiFileOperationOptions</see> that specify how to traverse files.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            IEnumerable filesToDelete,
            bool deleteEmptyDirectory,
            MultiFileOperationOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // Rejects conflicting combinations of a base directory, an explicit file list and the
            // options before any work is queued, so the caller gets the error on the calling
            // thread instead of through the callback or completion event.
            Utilities.CheckMutuallyExclusiveMultiFileOperationArguments(baseDirectoryPath, filesToDelete, options);

            return this.DelegateExecAsync(callback, userState,
                new ProcessMethodArgs<FileSystemTransferStatistics>[] { delegate() { return DeleteFiles(baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options); } });
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="options"><see cref="ComponentPro.IO.MultiFileOperationOptions">MultiFileOperationOptions</see> that specify how to traverse files.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            IEnumerable filesToDelete,
            bool deleteEmptyDirectory,
            MultiFileOperationOptions options,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="options"><see cref="ComponentPro.IO.MultiFileOperationOptions">MultiFileOperationOptions</see> that specify how to traverse files.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            IEnumerable filesToDelete,
            bool deleteEmptyDirectory,
            MultiFileOperationOptions options) {

            return DeleteFilesAsync(baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="buildTree">Specifies if the method considers files and folders that are locked by other processes as it resolves files to be deleted for this operation during the tree 
        /// building stage. When this parameter is set to <b>false</b>, the method determines which actual files/folders to delete and creates a tree of files and folders 
        /// before all files or folders are actually deleted.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            IEnumerable filesToDelete,
            bool buildTree,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            // Create a MultiFileOperationOptions for this call.
            MultiFileOperationOptions options = new MultiFileOperationOptions(buildTree, recursive, searchCondition, SymlinksResolveAction.Skip);
            
            // Check default mutually exclusive arguments that can exist in parameters.
            Utilities.CheckMutuallyExclusiveMultiFileOperationArguments(baseDirectoryPath, filesToDelete, options);

            // Validation and the options object are built on the calling thread; only the
            // DeleteFiles call inside the delegate runs asynchronously, and its result becomes the
            // task result and the statistics passed to the callback.
            return this.DelegateExecAsync(callback, userState,
                new ProcessMethodArgs<FileSystemTransferStatistics>[] { delegate() { return DeleteFiles(baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options); } });
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="buildTree">Specifies if the method considers files and folders that are locked by other processes as it resolves files to be deleted for this operation during the tree 
        /// building stage. When this parameter is set to <b>false</b>, the method determines which actual files/folders to delete and creates a tree of files and folders 
        /// before all files or folders are actually deleted.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="userState">Optional user data object.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            IEnumerable filesToDelete,
            bool buildTree,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="filesToDelete">A list of files and/or folders to process.</param>
        /// <param name="buildTree">Specifies if the method considers files and folders that are locked by other processes as it resolves files to be deleted for this operation during the tree 
        /// building stage. When this parameter is set to <b>false</b>, the method determines which actual files/folders to delete and creates a tree of files and folders 
        /// before all files or folders are actually deleted.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            IEnumerable filesToDelete,
            bool buildTree,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition) {

            return DeleteFilesAsync(baseDirectoryPath, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, null);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="filesToDelete">A list of files and/or folders to copy.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="callback">A delegate that points to method that needs to be called when this method completes.</param>
        /// <param name="userState">Optional user data object.</param> 
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            IEnumerable filesToDelete,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="filesToDelete">A list of files and/or folders to copy.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        /// <param name="userState">Optional user data object.</param> 
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            IEnumerable filesToDelete,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition,
            object userState) {

            return DeleteFilesAsync(baseDirectoryPath, filesToDelete, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, userState);
        }

        /// <summary>
        /// Deletes files that match the specified criteria asynchronously.
        /// </summary>
        /// <param name="baseDirectoryPath">Full path of a base directory to traverse relative to.</param>
        /// <param name="filesToDelete">A list of files and/or folders to copy.</param>
        /// <param name="recursive">Specifies if this operation extends to all descendant folders or just to the child folders of the specified folder.</param>
        /// <param name="deleteEmptyDirectory">True to delete empty folders after the delete operation.</param>
        /// <param name="searchCondition"><see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> used to find files and/or directories before deleting them.</param>
        public Task<FileSystemTransferStatistics> DeleteFilesAsync(
            string baseDirectoryPath,
            IEnumerable filesToDelete,
            RecursionMode recursive,
            bool deleteEmptyDirectory,
            SearchCondition searchCondition) {

            return DeleteFilesAsync(baseDirectoryPath, filesToDelete, recursive, deleteEmptyDirectory, searchCondition, OnDeleteFilesCompleted, null);
        }

        #endregion
    }
}
