using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

using ComponentPro.Compression;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
    /// <summary>
    /// Provides basic common functionality for archiving classes.
    /// </summary>
    /// <see cref="ComponentPro.IO.FileSystem" />
    /// <remarks>
    /// <para>The <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see> 
    /// class defines common API.</para> 
    /// <para> Since the <b>ArchiverBase</b> class implements the 
    /// <see cref="ComponentPro.IO.FileSystem">FileSystem</see> abstract class, 
    /// it inherits the methods for managing file system. </para>
    /// </remarks>
    public abstract partial class ArchiverBase : FileSystem, IDiskCompatibleFileSystem
    {
        #region Members
        internal const int c_MTK = 437;
        const int ArchiveTransferTag = 731;
        const int MoveFilesTag = 732;
        #endregion

        #region Async
        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> addFilesCompleted;

        /// <summary>
        /// Occurs after a <see cref="AddFilesAsync(System.Collections.IEnumerable, string, ComponentPro.IO.TransferOptions)">AddFilesAsync</see> call has been completed.
        /// </summary>
        [Description("Occurs after a AddFilesAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> AddFilesCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.addFilesCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)System.Delegate.Combine(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref this.addFilesCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.addFilesCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)System.Delegate.Remove(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref this.addFilesCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
        }

        protected virtual void OnAddFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.addFilesCompleted;
            if (extendedAsyncCompletedEventHandler != null)
            {
                extendedAsyncCompletedEventHandler(sender, e);
            }
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.AddFilesAsyncCore(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToAdd, archiveDirectoryPath, options, callback, userState);
        }

        private Task<FileSystemTransferStatistics> AddFilesAsyncCore(FileSystem sourceFileSystem, string sourceDirectoryPath, string paramName, IEnumerable sourceFiles, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            this.c_ELK();
            this.c_LLK();
            c_W5.c_FLK(sourceFileSystem, sourceDirectoryPath, paramName, sourceFiles, archiveDirectoryPath, options, 0);
            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, new c_NA(FileSystem.c_LHA), 0, new object[]
            {
                sourceFileSystem,
                sourceDirectoryPath,
                sourceFiles,
                this,
                archiveDirectoryPath,
                options
            });
        }

        /// <summary>
		///  Adds files and subdirectories in a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive with options.
        ///  </summary>
		///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceDirectoryPath">The path of the directory to get source files and subdirectories from.</param>
        ///<param name="sourceFilesToAdd">Specifies the names of files and subdirectories to add. To set it to <b>null</b>, to add all files and subdirectories to archvie.</param>
        ///<param name="archiveDirectoryPath">The archive directory, to which all files and subdirectories will be added. To set it to empty string or <b>null</b> to add all files and subdirectories to root directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return this.AddFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToAdd, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), userState);
        }

        /// <summary>
		///  Adds files and subdirectories in a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive with options.
        ///  </summary>
        ///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceDirectoryPath">The path of the directory to get source files and subdirectories from.</param>
        ///<param name="sourceFilesToAdd">Specifies the names of files and subdirectories to add. To set it to <b>null</b>, to add all files and subdirectories to archvie.</param>
        ///<param name="archiveDirectoryPath">The archive directory, to which all files and subdirectories will be added. To set it to empty string or <b>null</b> to add all files and subdirectories to root directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            return this.AddFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToAdd, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), null);
        }

        /// <summary>
		///  Adds files and subdirectories in a disk folder to the archive with options.
        ///  </summary>
        ///<param name="localDirectoryPath">The path of the directory to get files and subdirectories from.</param>
        ///<param name="sourceFilesToAdd">Specifies the names of files and subdirectories to add. To set it to <b>null</b>, to add all files and subdirectories to archvie.</param>
        ///<param name="archiveDirectoryPath">The archive directory, to which all files and subdirectories will be added. To set it to empty string or <b>null</b> to add all files and subdirectories to root directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.AddFilesAsyncCore(new DiskFileSystem(), localDirectoryPath, "localDirectoryPath", sourceFilesToAdd, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Adds files and subdirectories in a disk folder to the archive with options.
        ///  </summary>
        ///<param name="localDirectoryPath">The path of the directory to get files and subdirectories from.</param>
        ///<param name="sourceFilesToAdd">Specifies the names of files and subdirectories to add. To set it to <b>null</b>, to add all files and subdirectories to archvie.</param>
        ///<param name="archiveDirectoryPath">The archive directory, to which all files and subdirectories will be added. To set it to empty string or <b>null</b> to add all files and subdirectories to root directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return this.AddFilesAsync(localDirectoryPath, sourceFilesToAdd, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), userState);
        }

        /// <summary>
		///  Adds files and subdirectories in a disk folder to the archive with options.
        ///  </summary>
        ///<param name="localDirectoryPath">The path of the directory to get files and subdirectories from.</param>
        ///<param name="sourceFilesToAdd">Specifies the names of files and subdirectories to add. To set it to <b>null</b>, to add all files and subdirectories to archvie.</param>
        ///<param name="archiveDirectoryPath">The archive directory, to which all files and subdirectories will be added. To set it to empty string or <b>null</b> to add all files and subdirectories to root directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            return this.AddFilesAsync(localDirectoryPath, sourceFilesToAdd, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), null);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.AddFilesAsync((string)null, sourceFilesToAdd, archiveDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return this.AddFilesAsync((string)null, sourceFilesToAdd, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            return this.AddFilesAsync((string)null, sourceFilesToAdd, archiveDirectoryPath, options);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.AddFilesAsync(localDirectoryPath, (IEnumerable)null, archiveDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return this.AddFilesAsync(localDirectoryPath, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            return this.AddFilesAsync(localDirectoryPath, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), null);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
            return this.AddFilesAsync(localDirectoryPath, (IEnumerable)null, archiveDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, string searchPattern, object userState)
        {
            return this.AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, string searchPattern)
        {
            return this.AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), null);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return this.AddFilesAsync(localDirectoryPath, (IEnumerable)null, archiveDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition, object userState)
        {
            return this.AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition)
        {
            return this.AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), null);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true, RecursionMode.Recursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return this.AddFilesAsync(localDirectoryPath, (IEnumerable)null, archiveDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, object userState)
        {
            return this.AddFilesAsync(localDirectoryPath, archiveDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath)
        {
            return this.AddFilesAsync(localDirectoryPath, archiveDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), null);
        }

        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions();
            options.FileExistsResolveAction = FileExistsResolveAction.Overwrite;
            options.Recursive = ((recursive ? RecursionMode.Recursive : RecursionMode.NoRecursive));
            return this.AddFilesAsync(localDirectoryPath, (IEnumerable)null, this.c_UYJ, options, callback, userState);
        }

		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive, object userState)
        {
            return this.AddFilesAsync(localDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), userState);
        }

		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive)
        {
            return this.AddFilesAsync(localDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), null);
        }

		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.AddFilesAsync(localDirectoryPath, this.c_UYJ, callback, userState);
        }

		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, object userState)
        {
            return this.AddFilesAsync(localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted), userState);
        }

		public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath)
        {
            return this.AddFilesAsync(localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddFilesCompleted),null);
        }

        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> addCompleted;

        /// <summary>
        /// Occurs after a <see cref="AddAsync(string, bool)">AddAsync</see> call has been completed.
        /// </summary>
        [Description("Occurs after a AddAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> AddCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.addCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)System.Delegate.Combine(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref this.addCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.addCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)System.Delegate.Remove(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref this.addCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
        }

        protected virtual void OnAddCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.addCompleted;
            if (extendedAsyncCompletedEventHandler != null)
            {
                extendedAsyncCompletedEventHandler(sender, e);
            }
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from the disk to the archive with callback method and user state.
        ///  </summary>
        ///<param name="localFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.AddAsync(localFileOrDirectoryPath, this.c_UYJ, recursive, callback, userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from the disk to the archive with callback method and user state.
        ///  </summary>
        ///<param name="localFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, bool recursive, object userState)
        {
            return this.AddAsync(localFileOrDirectoryPath, this.c_UYJ, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from the disk to the archive.
        ///  </summary>
        ///<param name="localFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, bool recursive)
        {
            return this.AddAsync(localFileOrDirectoryPath, this.c_UYJ, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), null);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from the disk to the archive with callback method and user state.
        ///  </summary>
        ///<param name="localFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add localFileOrDirectoryPath to the root directory of the archive. To add localFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NoRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return this.AddAsync(localFileOrDirectoryPath, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from the disk to the archive.
        ///  </summary>
        ///<param name="localFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add localFileOrDirectoryPath to the root directory of the archive. To add localFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, bool recursive, object userState)
        {
            return this.AddAsync(localFileOrDirectoryPath, archiveDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from the disk to the archive.
        ///  </summary>
        ///<param name="localFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add localFileOrDirectoryPath to the root directory of the archive. To add localFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, bool recursive)
        {
            return this.AddAsync(localFileOrDirectoryPath, archiveDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), null);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from the disk to the archive with options, callback method, and user state.
        ///  </summary>
        ///<param name="localFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add localFileOrDirectoryPath to the root directory of the archive. To add localFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.AddAsyncCore(new DiskFileSystem(), localFileOrDirectoryPath, "localFileOrDirectoryPath", archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from the disk to the archive with options and user state.
        ///  </summary>
        ///<param name="localFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add localFileOrDirectoryPath to the root directory of the archive. To add localFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return this.AddAsync(localFileOrDirectoryPath, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from the disk to the archive with options.
        ///  </summary>
        ///<param name="localFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add localFileOrDirectoryPath to the root directory of the archive. To add localFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        public Task<FileSystemTransferStatistics> AddAsync(string localFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            return this.AddAsync(localFileOrDirectoryPath, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), null);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive with callback method and user state.
		/// <note type="note">The <b>OnAddCompleted</b> protected virtual method will be invoked when the batch process completed successfully.</note>
        /// </summary>
		///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, this.c_UYJ, recursive, callback, userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive with callback method and user state.
		/// <note type="note">The <b>OnAddCompleted</b> protected virtual method will be invoked when the batch process completed successfully.</note>
        /// </summary>
		///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive, object userState)
        {
            return this.AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive.
		/// <note type="note">The <b>OnAddCompleted</b> protected virtual method will be invoked when the batch process completed successfully.</note>
        /// </summary>
		///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive)
        {
            return this.AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), null);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive with callback method and user state.
        /// </summary>
		///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add sourceFileOrDirectoryPath to the root directory of the archive. To add sourceFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NoRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return this.AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive.
        /// </summary>
		///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add sourceFileOrDirectoryPath to the root directory of the archive. To add sourceFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, bool recursive, object userState)
        {
            return this.AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive.
        /// </summary>
		///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add sourceFileOrDirectoryPath to the root directory of the archive. To add sourceFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="recursive">True to recusively add subdirectories under the root directory; otherwise, false.</param>
        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, bool recursive)
        {
            return this.AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), null);
        }

        private Task<FileSystemTransferStatistics> AddAsyncCore(FileSystem sourceFileSystem, string sourcePath, string paramName, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            this.c_ELK();
            this.c_LLK();
            c_W5.c_GLK(sourceFileSystem, sourcePath, paramName, archiveDirectoryPath, options, 0);
            string path;
            string item;
            FileSystemPath.c_KAA(sourcePath, sourceFileSystem.DirectorySeparators, out path, out item);
            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, new c_NA(FileSystem.c_LHA), 0, new object[]
            {
                sourceFileSystem,
                path,
                string.IsNullOrEmpty(item) ? null : new object[]
                {
                    item
                },
                this,
                archiveDirectoryPath,
                options
            });
        }

		/// <summary>
		///  Adds a file, empty directory, or the entire directory tree from a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive with options, callback method and user state.
		/// <note type="note">The <b>OnAddCompleted</b> protected virtual method will be invoked when the batch process completed successfully.</note>
		/// </summary>
		///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add sourceFileOrDirectoryPath to the root directory of the archive. To add sourceFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.AddAsyncCore(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath", archiveDirectoryPath, options, callback, userState);
        }

		/// <summary>
		///  Adds a file, empty directory, or the entire directory tree from a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive with options and user state.
		/// <note type="note">The <b>OnAddCompleted</b> protected virtual method will be invoked when the batch process completed successfully.</note>
		/// </summary>
		///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add sourceFileOrDirectoryPath to the root directory of the archive. To add sourceFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return this.AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), userState);
        }

        /// <summary>
		///  Adds a file, empty directory, or the entire directory tree from a <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance to the archive with options.
		/// <note type="note">The <b>OnAddCompleted</b> protected virtual method will be invoked when the batch process completed successfully.</note>
        /// </summary>
		///<param name="sourceFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the source files to add.</param>
		///<param name="sourceFileOrDirectoryPath">The path of the file or directory to add to the archive.</param>
        /// <param name="archiveDirectoryPath">The path in the archive to add the file or directory. set it to <b>null</b> or empty
        /// string to add sourceFileOrDirectoryPath to the root directory of the archive. To add sourceFileOrDirectoryPath to
        /// the current directory of the archive, use the <see cref="ComponentPro.Compression.ArchiverBase.CurrentDirectory" /> 
        /// property to get the current directory.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when copying files.</param>
        public Task<FileSystemTransferStatistics> AddAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            return this.AddAsync(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnAddCompleted), null);
        }


        #endregion

        #region Methods

        private AsyncOperation asyncOperation;

        internal override AsyncOperation c_FAA
        {
            get { return asyncOperation; }
            set { asyncOperation = value; }
        }

        /// <summary>
        /// Dispatch target for the background runner. Argument order must match the object arrays
        /// built by the callers below.
        /// </summary>
        private static object RunAsyncMethod(object instance, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            ArchiverBase archiver = (ArchiverBase)instance;
            switch ((AsyncMethod)methodId)
            {
                case AsyncMethod.Close:
                    archiver.Close();
                    return null;
                case AsyncMethod.Open:
                    archiver.Open((Stream)args[0], (bool)args[1]);
                    return null;
                case AsyncMethod.AddBuffer:
                    return archiver.c_OLK((byte[])args[0], (int)args[1], (string)args[2], asyncOp);
                case AsyncMethod.AddStream:
                    // The stream arguments are packed as stream, name, offset, count, so offset is
                    // args[2] and name is args[1].
                    return FileSystem.c_QGA((Stream)args[0], (long)args[2], archiver, null, (string)args[1], 0L, (long)args[3], asyncOp);
                case AsyncMethod.ExtractAll:
                    return archiver.ExtractAll((FileSystem)args[0], (string)args[1], (TransferOptions)args[2]);
                default:
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "ArchiverBase"));
            }
        }

        /// <summary>
        /// The numbers are the method ids passed to c_WHA, so changing them breaks the callers.
        /// </summary>
        private enum AsyncMethod
        {
            Open = 0,
            Close = 1,
            AddBuffer = 2,
            AddStream = 3,
            ExtractAll = 4,
        }

        #endregion

        #region Async Members

        private AsyncCompletedEventHandler closeCompleted;

        /// <summary>
        /// Occurs when an asynchronous CloseAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous CloseAsync operation completes.")]
        public event AsyncCompletedEventHandler CloseCompleted
        {
            add
            {
                AsyncCompletedEventHandler asyncCompletedEventHandler = this.closeCompleted;
                AsyncCompletedEventHandler asyncCompletedEventHandler2;
                do
                {
                    asyncCompletedEventHandler2 = asyncCompletedEventHandler;
                    AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)System.Delegate.Combine(asyncCompletedEventHandler2, value);
                    asyncCompletedEventHandler = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.closeCompleted, value2, asyncCompletedEventHandler2);
                }
                while (asyncCompletedEventHandler != asyncCompletedEventHandler2);
            }
            remove
            {
                AsyncCompletedEventHandler asyncCompletedEventHandler = this.closeCompleted;
                AsyncCompletedEventHandler asyncCompletedEventHandler2;
                do
                {
                    asyncCompletedEventHandler2 = asyncCompletedEventHandler;
                    AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)System.Delegate.Remove(asyncCompletedEventHandler2, value);
                    asyncCompletedEventHandler = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.closeCompleted, value2, asyncCompletedEventHandler2);
                }
                while (asyncCompletedEventHandler != asyncCompletedEventHandler2);
            }
        }

        protected virtual void OnCloseCompleted(object sender, AsyncCompletedEventArgs e)
        {
            AsyncCompletedEventHandler asyncCompletedEventHandler = this.closeCompleted;
            if (asyncCompletedEventHandler != null)
            {
                asyncCompletedEventHandler(sender, e);
            }
        }

        public Task CloseAsync(AsyncCompletedEventHandler callback, object userState)
        {
            return c_RU.c_WHA(this, callback, userState, new c_NA(RunAsyncMethod), 1, new object[0]);
        }

        public Task CloseAsync(object userState)
        {
            return this.CloseAsync(new AsyncCompletedEventHandler(this.OnCloseCompleted), userState);
        }

        public Task CloseAsync()
        {
            return this.CloseAsync(new AsyncCompletedEventHandler(this.OnCloseCompleted), null);
        }
        #endregion

        #region Async Members

        private ExtendedAsyncCompletedEventHandler<long> addFileCompleted;

        /// <summary>
        /// Occurs when an asynchronous AddFileAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous AddFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> AddFileCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<long> extendedAsyncCompletedEventHandler = this.addFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<long> value2 = (ExtendedAsyncCompletedEventHandler<long>)System.Delegate.Combine(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this.addFileCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<long> extendedAsyncCompletedEventHandler = this.addFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<long> value2 = (ExtendedAsyncCompletedEventHandler<long>)System.Delegate.Remove(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this.addFileCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
        }

        protected virtual void OnAddFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> extendedAsyncCompletedEventHandler = this.addFileCompleted;
            if (extendedAsyncCompletedEventHandler != null)
            {
                extendedAsyncCompletedEventHandler(sender, e);
            }
        }

        /// <summary>
        /// Adds a disk file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(string localFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            FileSystemPath.ValidateLocalPath(localFileName, "localFileName");
            return this.AddFileAsync(localFileName, this.c_PLK(localFileName), callback, userState);
        }

        /// <summary>
        /// Adds a disk file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(string localFileName, object userState)
        {
            return this.AddFileAsync(localFileName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), userState);
        }

        /// <summary>
        /// Adds a disk file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(string localFileName)
        {
            return this.AddFileAsync(localFileName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), null);
        }

        /// <summary>
        /// Adds a disk file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(string localFileName, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            DiskFileSystem diskFileSystem = new DiskFileSystem();
            diskFileSystem.c_KDA(localFileName, "localFileName");
            this.c_KDA(archiveItemName, "archiveItemName");
            return diskFileSystem.CopyToAsync(localFileName, -1L, this, archiveItemName, 0L, 0L, callback, userState);
        }

        /// <summary>
        /// Adds a disk file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(string sourceFileName, string archiveItemName, object userState)
        {
            return this.AddFileAsync(sourceFileName, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), userState);
        }

        /// <summary>
        /// Adds a disk file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(string sourceFileName, string archiveItemName)
        {
            return this.AddFileAsync(sourceFileName, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), null);
        }

        /// <summary>
        /// Adds a file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(FileSystem sourceFileSystem, string sourceFileName, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFileSystem == null)
            {
                throw new ArgumentNullException("sourceFileSystem");
            }
            sourceFileSystem.c_KDA(sourceFileName, "sourceFileName");
            this.c_KDA(archiveItemName, "archiveItemName");
            return sourceFileSystem.CopyToAsync(sourceFileName, -1L, this, archiveItemName, 0L, 0L, callback, userState);
        }

        /// <summary>
        /// Adds a file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(FileSystem sourceFileSystem, string sourceFileName, string archiveItemName, object userState)
        {
            return this.AddFileAsync(sourceFileSystem, sourceFileName, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), userState);
        }

        /// <summary>
        /// Adds a file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(FileSystem sourceFileSystem, string sourceFileName, string archiveItemName)
        {
            return this.AddFileAsync(sourceFileSystem, sourceFileName, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), null);
        }

        /// <summary>
        /// Adds a file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(FileSystem sourceFileSystem, string sourceFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFileSystem == null)
            {
                throw new ArgumentNullException("sourceFileSystem");
            }
            sourceFileSystem.c_KDA(sourceFileName, "sourceFileName");
            return this.AddFileAsync(sourceFileSystem, sourceFileName, this.c_PLK(sourceFileName), callback, userState);
        }

        /// <summary>
        /// Adds a file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(FileSystem sourceFileSystem, string sourceFileName, object userState)
        {
            return this.AddFileAsync(sourceFileSystem, sourceFileName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), userState);
        }

        /// <summary>
        /// Adds a file to the archive asynchronoulsy.
        /// </summary>
        public Task<long> AddFileAsync(FileSystem sourceFileSystem, string sourceFileName)
        {
            return this.AddFileAsync(sourceFileSystem, sourceFileName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), null);
        }

        /// <summary>
        /// Adds a byte array (a file that is from memory) to the archive.
        /// </summary>
        public Task<long> AddFileAsync(byte[] buffer, int count, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            this.c_ELK();
            this.c_LLK();

            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // Same checks as the blocking overload, run on the calling thread, so bad input throws
            // at once and never reaches the task.
            if (count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count", "Argument is out of range of valid values.");
            }

            if (count == -1)
            {
                count = buffer.Length;
            }

            c_KDA(archiveItemName, "archiveItemName");

            return c_RU.c_WHA<long>(this, callback, userState, new c_NA(RunAsyncMethod), 2, new object[]
            {
                buffer,
                count,
                archiveItemName
            });
        }

        /// <summary>
        /// Adds a byte array (a file is from memory) to the archive.
        /// </summary>
        public Task<long> AddFileAsync(byte[] buffer, int count, string archiveItemName, object userState)
        {
            return this.AddFileAsync(buffer, count, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), userState);
        }

        /// <summary>
        /// Adds a byte array (a file is from memory) to the archive.
        /// </summary>
        public Task<long> AddFileAsync(byte[] buffer, int count, string archiveItemName)
        {
            return this.AddFileAsync(buffer, count, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), null);
        }

        /// <summary>
        /// Adds a stream, whose data is copied starting from the current position of the stream.
        /// </summary>
        /// <param name="stream">A stream object which provides file data to be added to the archive.</param>
        /// <param name="archiveItemName">The archive path of the file.</param>
        /// <param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        /// <param name="userState">User state that is passes to the callback method.</param>
        public Task<long> AddFileAsync(Stream stream, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return this.c_QLK(stream, archiveItemName, 0L, -1L, callback, userState);
        }

        /// <summary>
        /// Adds a stream, whose data is copied starting from the current position of the stream.
        /// </summary>
        /// <param name="stream">A stream object which provides file data to be added to the archive.</param>
        /// <param name="archiveItemName">The archive path of the file.</param>
        public Task<long> AddFileAsync(Stream stream, string archiveItemName, object userState)
        {
            return this.AddFileAsync(stream, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), userState);
        }

        /// <summary>
        /// Adds a stream, whose data is copied starting from the current position of the stream.
        /// </summary>
        /// <param name="stream">A stream object which provides file data to be added to the archive.</param>
        /// <param name="archiveItemName">The archive path of the file.</param>
        public Task<long> AddFileAsync(Stream stream, string archiveItemName)
        {
            return this.AddFileAsync(stream, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), null);
        }

        internal Task<long> c_QLK(Stream stream, string archiveItemName, long offset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return this.c_QLK(stream, archiveItemName, offset, -1L, callback, userState);
        }

        internal Task<long> c_QLK(Stream stream, string archiveItemName, long offset, object userState)
        {
            return this.c_QLK(stream, archiveItemName, offset, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), userState);
        }

        internal Task<long> c_QLK(Stream stream, string archiveItemName, long offset)
        {
            return this.c_QLK(stream, archiveItemName, offset, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), null);
        }

        /// <summary>
        /// Validation runs before the task is queued. The arguments are packed in the order
        /// RunAsyncMethod reads them for AddStream.
        /// </summary>
        internal Task<long> c_QLK(Stream stream, string archiveItemName, long offset, long count, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            this.c_ELK();
            this.c_LLK();

            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            c_KDA(archiveItemName, "archiveItemName");
            c_QU.c_OEA(offset, "offset", count, "count");
            return c_RU.c_WHA<long>(this, callback, userState, new c_NA(RunAsyncMethod), 3, new object[]
            {
                stream,
                archiveItemName,
                offset,
                count
            });
        }

        internal Task<long> c_QLK(Stream stream, string archiveItemName, long offset, long count, object userState)
        {
            return this.c_QLK(stream, archiveItemName, offset, count, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), userState);
        }

        internal Task<long> c_QLK(Stream stream, string archiveItemName, long offset, long count)
        {
            return this.c_QLK(stream, archiveItemName, offset, count, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), null);
        }

        /// <summary>
        /// Adds a file, or an empty folder, 
        /// whose data is copied starting from the current position of the stream, to the archive.
        /// </summary>
        /// <param name="sourceFile">A <see cref="AbstractFileInfo">AbstractFileInfo</see> instance from which the data will be copied to the archive.</param>
        /// <param name="archiveItemName">The archive path of the file.</param>
        /// <param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        /// <param name="userState">User state that is passes to the callback method.</param>
        public Task<long> AddFileAsync(AbstractFileInfo sourceFile, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFile == null)
            {
                throw new ArgumentNullException("sourceFile");
            }
            this.c_KDA(archiveItemName, "archiveItemName");
            return sourceFile.FileSystem.CopyToAsync(sourceFile, this, archiveItemName, callback, userState);
        }

        /// <summary>
        /// Adds a file, or an empty folder, 
        /// whose data is copied starting from the current position of the stream, to the archive.
        /// </summary>
        /// <param name="sourceFile">A <see cref="AbstractFileInfo">AbstractFileInfo</see> instance from which the data will be copied to the archive.</param>
        /// <param name="archiveItemName">The archive path of the file.</param>
        public Task<long> AddFileAsync(AbstractFileInfo sourceFile, string archiveItemName, object userState)
        {
            return this.AddFileAsync(sourceFile, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), userState);
        }

        /// <summary>
        /// Adds a file, or an empty folder, 
        /// whose data is copied starting from the current position of the stream, to the archive.
        /// </summary>
        /// <param name="sourceFile">A <see cref="AbstractFileInfo">AbstractFileInfo</see> instance from which the data will be copied to the archive.</param>
        /// <param name="archiveItemName">The archive path of the file.</param>
        public Task<long> AddFileAsync(AbstractFileInfo sourceFile, string archiveItemName)
        {
            return this.AddFileAsync(sourceFile, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), null);
        }

        /// <summary>
        /// Adds all properties of a file from a <see cref="AbstractFileInfo">AbstractFileInfo</see> instance to the archive asynchronously.
        /// </summary>
        /// <param name="sourceFile">A <see cref="AbstractFileInfo">AbstractFileInfo</see> instance which represents a file contents to be added to the archive.</param>
        /// <param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        /// <param name="userState">User state that is passes to the callback method.</param>
        public Task<long> AddFileAsync(AbstractFileInfo sourceFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (sourceFile == null)
            {
                throw new ArgumentNullException("sourceFile");
            }
            return this.AddFileAsync(sourceFile, this.c_PLK(sourceFile.FullName), callback, userState);
        }

        /// <summary>
        /// Adds all properties of a file from a <see cref="AbstractFileInfo">AbstractFileInfo</see> instance to the archive asynchronously.
        /// </summary>
        /// <param name="sourceFile">A <see cref="AbstractFileInfo">AbstractFileInfo</see> instance which represents a file contents to be added to the archive.</param>
        public Task<long> AddFileAsync(AbstractFileInfo sourceFile, object userState)
        {
            return this.AddFileAsync(sourceFile, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), userState);
        }

        /// <summary>
        /// Adds all properties of a file from a <see cref="AbstractFileInfo">AbstractFileInfo</see> instance to the archive asynchronously.
        /// </summary>
        /// <param name="sourceFile">A <see cref="AbstractFileInfo">AbstractFileInfo</see> instance which represents a file contents to be added to the archive.</param>
        public Task<long> AddFileAsync(AbstractFileInfo sourceFile)
        {
            return this.AddFileAsync(sourceFile, new ExtendedAsyncCompletedEventHandler<long>(this.OnAddFileCompleted), null);
        }
        #endregion

        #region Async Members (extract)

        private ExtendedAsyncCompletedEventHandler<long> extractFileCompleted;

        /// <summary>
        /// Occurs when an asynchronous ExtractFileAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ExtractFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> ExtractFileCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<long> extendedAsyncCompletedEventHandler = this.extractFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<long> value2 = (ExtendedAsyncCompletedEventHandler<long>)System.Delegate.Combine(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this.extractFileCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<long> extendedAsyncCompletedEventHandler = this.extractFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<long> value2 = (ExtendedAsyncCompletedEventHandler<long>)System.Delegate.Remove(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this.extractFileCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
        }

        protected virtual void OnExtractFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> extendedAsyncCompletedEventHandler = this.extractFileCompleted;
            if (extendedAsyncCompletedEventHandler != null)
            {
                extendedAsyncCompletedEventHandler(sender, e);
            }
        }

        /// <summary>
        /// Extracts a file form a archive to a destination stream, asynchronously.
        /// </summary>
        public virtual Task<long> ExtractFileAsync(string sourceFilePath, Stream destStream, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourceFilePath, -1L, destStream, 0L, 0L, callback, userState);
        }

        /// <summary>
        /// Extracts a file form a archive to a destination stream, asynchronously.
        /// </summary>
        public virtual Task<long> ExtractFileAsync(string sourceFilePath, Stream destStream, object userState)
        {
            return this.ExtractFileAsync(sourceFilePath, destStream, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), userState);
        }

        /// <summary>
        /// Extracts a file form a archive to a destination stream, asynchronously.
        /// </summary>
        public virtual Task<long> ExtractFileAsync(string sourceFilePath, Stream destStream)
        {
            return this.ExtractFileAsync(sourceFilePath, destStream, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), null);
        }

        /// <summary>
        /// Extracts a file form a archive to a disk file, asynchronously.
        /// </summary>
        public virtual Task<long> ExtractFileAsync(string sourceFilePath, string destinationFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourceFilePath, -1L, new DiskFileSystem(), destinationFilePath, 0L, 0L, callback, userState);
        }

        /// <summary>
        /// Extracts a file form a archive to a disk file, asynchronously.
        /// </summary>
        public virtual Task<long> ExtractFileAsync(string sourceFilePath, string destinationFilePath, object userState)
        {
            return this.ExtractFileAsync(sourceFilePath, destinationFilePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), userState);
        }

        /// <summary>
        /// Extracts a file form a archive to a disk file, asynchronously.
        /// </summary>
        public virtual Task<long> ExtractFileAsync(string sourceFilePath, string destinationFilePath)
        {
            return this.ExtractFileAsync(sourceFilePath, destinationFilePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), null);
        }

        /// <summary>
        /// Extracts a file form a archive to a file system, asynchronously.
        /// </summary>
        public Task<long> ExtractFileAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourceFilePath, -1L, destinationFileSystem, destinationFilePath, 0L, 0L, callback, userState);
        }

        /// <summary>
        /// Extracts a file form a archive to a file system, asynchronously.
        /// </summary>
        public Task<long> ExtractFileAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, object userState)
        {
            return this.ExtractFileAsync(sourceFilePath, destinationFileSystem, destinationFilePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), userState);
        }

        /// <summary>
        /// Extracts a file form a archive to a file system, asynchronously.
        /// </summary>
        public Task<long> ExtractFileAsync(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath)
        {
            return this.ExtractFileAsync(sourceFilePath, destinationFileSystem, destinationFilePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), null);
        }
        /// <summary>
        /// Extracts a file, or an empty folder from a archive to a disk file, asynchronously.
        /// </summary>
        public Task<long> ExtractFileAsync(AbstractFileInfo sourceFile, string destinationFileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourceFile, new DiskFileSystem(), destinationFileName, callback, userState);
        }

        /// <summary>
        /// Extracts a file, or an empty folder from a archive to a disk file, asynchronously.
        /// </summary>
        public Task<long> ExtractFileAsync(AbstractFileInfo sourceFile, string destinationFileName, object userState)
        {
            return this.ExtractFileAsync(sourceFile, destinationFileName, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), userState);
        }

        /// <summary>
        /// Extracts a file, or an empty folder from a archive to a disk file, asynchronously.
        /// </summary>
        public Task<long> ExtractFileAsync(AbstractFileInfo sourceFile, string destinationFileName)
        {
            return this.ExtractFileAsync(sourceFile, destinationFileName, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), null);
        }

        /// <summary>
        /// Extracts a file, or an empty folder, from a archive to a destination stream, asynchronously.
        /// </summary>
        public Task<long> ExtractFileAsync(AbstractFileInfo sourceFile, Stream destStream, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return base.CopyToAsync(sourceFile, -1L, destStream, 0L, 0L, callback, userState);
        }

        /// <summary>
        /// Extracts a file, or an empty folder, from a archive to a destination stream, asynchronously.
        /// </summary>
        public Task<long> ExtractFileAsync(AbstractFileInfo sourceFile, Stream destStream, object userState)
        {
            return this.ExtractFileAsync(sourceFile, destStream, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), userState);
        }

        /// <summary>
        /// Extracts a file, or an empty folder, from a archive to a destination stream, asynchronously.
        /// </summary>
        public Task<long> ExtractFileAsync(AbstractFileInfo sourceFile, Stream destStream)
        {
            return this.ExtractFileAsync(sourceFile, destStream, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), null);
        }

        /// <summary>
        /// Extracts a file from a source file to a destination file.
        /// </summary>
        public Task<long> ExtractFileAsync(AbstractFileInfo file, AbstractFileInfo destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return FileSystem.c_XHA(this, file, destinationFile, callback, userState);
        }

        /// <summary>
        /// Extracts a file from a source file to a destination file.
        /// </summary>
        public Task<long> ExtractFileAsync(AbstractFileInfo file, AbstractFileInfo destinationFile, object userState)
        {
            return this.ExtractFileAsync(file, destinationFile, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), userState);
        }

        /// <summary>
        /// Extracts a file from a source file to a destination file.
        /// </summary>
        public Task<long> ExtractFileAsync(AbstractFileInfo file, AbstractFileInfo destinationFile)
        {
            return this.ExtractFileAsync(file, destinationFile, new ExtendedAsyncCompletedEventHandler<long>(this.OnExtractFileCompleted), null);
        }
        #endregion

        #region Async Members (extract all)

        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extractFilesCompleted;

        /// <summary>
        /// Occurs when an asynchronous ExtractFilesAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ExtractFilesAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> ExtractFilesCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.extractFilesCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)System.Delegate.Combine(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref this.extractFilesCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.extractFilesCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)System.Delegate.Remove(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref this.extractFilesCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
        }

        protected virtual void OnExtractFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.extractFilesCompleted;
            if (extendedAsyncCompletedEventHandler != null)
            {
                extendedAsyncCompletedEventHandler(sender, e);
            }
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            c_W5.c_SLK(archiveDirectoryPath, filesToExtract, destinationFileSystem, destinationDirectoryPath, options, 0);
            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, new c_NA(FileSystem.c_LHA), 0, new object[]
            {
                this,
                archiveDirectoryPath,
                filesToExtract,
                destinationFileSystem,
                destinationDirectoryPath,
                options
            });
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, filesToExtract, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, filesToExtract, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), null);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.ExtractFilesAsync((string)null, filesToExtract, destinationFileSystem, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return this.ExtractFilesAsync(filesToExtract, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            return this.ExtractFilesAsync(filesToExtract, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), null);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            FileSystem fileSystem = new DiskFileSystem();
            c_W5.c_SLK(archiveDirectoryPath, filesToExtract, fileSystem, destinationDirectoryPath, options, 0);
            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, new c_NA(FileSystem.c_LHA), 0, new object[]
            {
                this,
                archiveDirectoryPath,
                filesToExtract,
                fileSystem,
                destinationDirectoryPath,
                options
            });
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, filesToExtract, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, filesToExtract, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), null);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.ExtractFilesAsync((string)null, filesToExtract, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return this.ExtractFilesAsync(filesToExtract, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="filesToExtract">Specifies the names of files and subdirectories to extract. To set it to <b>null</b>, to extract all files and subdirectories to archvie.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options)
        {
            return this.ExtractFilesAsync(filesToExtract, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), null);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, (IEnumerable)null, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, TransferOptions options)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), null);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory using the wildcard search pattern.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        /// <param name="searchPattern">
        /// The search string to match against the names of the items, 
        /// that supports two wildcard characters: the asterisk (*) and the 
        /// question mark (?).</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, (searchPattern != null) ? (SearchCondition)new NameSearchCondition(searchPattern) : null, callback, userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory using the wildcard search pattern.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        /// <param name="searchPattern">
        /// The search string to match against the names of the items, 
        /// that supports two wildcard characters: the asterisk (*) and the 
        /// question mark (?).</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, string searchPattern, object userState)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory using the wildcard search pattern.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        /// <param name="searchPattern">
        /// The search string to match against the names of the items, 
        /// that supports two wildcard characters: the asterisk (*) and the 
        /// question mark (?).</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, string searchPattern)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), null);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory with search conditions.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="searchCondition">An instance of <see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> class representing the conditions that determine what files to extract.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return this.ExtractFilesAsync(archiveDirectoryPath, (IEnumerable)null, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory with search conditions.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="searchCondition">An instance of <see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> class representing the conditions that determine what files to extract.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, SearchCondition searchCondition, object userState)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory with search conditions.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="searchCondition">An instance of <see cref="ComponentPro.IO.SearchCondition">SearchCondition</see> class representing the conditions that determine what files to extract.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, SearchCondition searchCondition)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), null);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return this.ExtractFilesAsync(archiveDirectoryPath, (IEnumerable)null, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath, object userState)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), userState);
        }

        /// <summary>
		///  Extracts multiple files and subdirecoroies from a specified directory to a local directory.
        ///  </summary>
        ///<param name="archiveDirectoryPath">The archive directory to extract from.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, string destinationDirectoryPath)
        {
            return this.ExtractFilesAsync(archiveDirectoryPath, destinationDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractFilesCompleted), null);
        }
        #endregion

        #region Async Members (extract)

        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extractCompleted;

        /// <summary>
        /// Occurs when an asynchronous ExtractAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ExtractAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> ExtractCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.extractCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)System.Delegate.Combine(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref this.extractCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.extractCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)System.Delegate.Remove(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref this.extractCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
        }

        protected virtual void OnExtractCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.extractCompleted;
            if (extendedAsyncCompletedEventHandler != null)
            {
                extendedAsyncCompletedEventHandler(sender, e);
            }
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to the local file system.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		/// <param name="destinationDirectoryPath">The path of the directory on a local file system for storing extracted files and subdirectories.</param>
		/// <param name="recursive">True to recursively extract subdirectories under the root directory; otherwise, false.</param>
		/// <param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
		/// <param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, string destinationDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NoRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return this.ExtractAsync(archiveItemPath, destinationDirectoryPath, options, callback, userState);
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to the local file system.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		/// <param name="destinationDirectoryPath">The path of the directory on a local file system for storing extracted files and subdirectories.</param>
		/// <param name="recursive">True to recursively extract subdirectories under the root directory; otherwise, false.</param>
		/// <param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, string destinationDirectoryPath, bool recursive, object userState)
        {
            return this.ExtractAsync(archiveItemPath, destinationDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractCompleted), userState);
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to the local file system.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		/// <param name="destinationDirectoryPath">The path of the directory on a local file system for storing extracted files and subdirectories.</param>
		/// <param name="recursive">True to recursively extract subdirectories under the root directory; otherwise, false.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, string destinationDirectoryPath, bool recursive)
        {
            return this.ExtractAsync(archiveItemPath, destinationDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractCompleted), null);
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to the local file system with options, callback method, and user state.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		/// <param name="destinationDirectoryPath">The path of the directory on a local file system for storing extracted files and subdirectories.</param>
		///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
		///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
		///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            FileSystem dfs = new DiskFileSystem();
            c_W5.c_TLK(archiveItemPath, dfs, destinationDirectoryPath, "destinationDirectoryPath", options, 0);
            string path;
            string item;
            // The source is split into folder and leaf, as in the blocking Extract, so a single
            // item or a whole folder can be transferred.
            FileSystemPath.c_KAA(archiveItemPath, DirectorySeparators, out path, out item);
            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, new c_NA(FileSystem.c_LHA), 0, new object[]
            {
                this,
                path,
                string.IsNullOrEmpty(item) ? null : new object[]
                {
                    item
                },
                dfs,
                destinationDirectoryPath,
                options
            });
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to the local file system with options and user state.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		/// <param name="destinationDirectoryPath">The path of the directory on a local file system for storing extracted files and subdirectories.</param>
		///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
		///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return this.ExtractAsync(archiveItemPath, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractCompleted), userState);
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to the local file system with options.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		/// <param name="destinationDirectoryPath">The path of the directory on a local file system for storing extracted files and subdirectories.</param>
		///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, string destinationDirectoryPath, TransferOptions options)
        {
            return this.ExtractAsync(archiveItemPath, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractCompleted), null);
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance with callback method and user state.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the destination files.</param>
		/// <param name="destinationDirectoryPath">The directory on a destination file system for storing extracted files and subdirectories.</param>
		/// <param name="recursive">True to recursively extract subdirectories under the root directory; otherwise, false.</param>
		///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
		///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NoRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return this.ExtractAsync(archiveItemPath, destinationFileSystem, destinationDirectoryPath, options, callback, userState);
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance with user state.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the destination files.</param>
		/// <param name="destinationDirectoryPath">The directory on a destination file system for storing extracted files and subdirectories.</param>
		/// <param name="recursive">True to recursively extract subdirectories under the root directory; otherwise, false.</param>
		///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, object userState)
        {
            return this.ExtractAsync(archiveItemPath, destinationFileSystem, destinationDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractCompleted), userState);
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the destination files.</param>
		/// <param name="destinationDirectoryPath">The directory on a destination file system for storing extracted files and subdirectories.</param>
		/// <param name="recursive">True to recursively extract subdirectories under the root directory; otherwise, false.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive)
        {
            return this.ExtractAsync(archiveItemPath, destinationFileSystem, destinationDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractCompleted), null);
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance with options and callback method.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the destination files.</param>
		/// <param name="destinationDirectoryPath">The directory on a destination file system for storing extracted files and subdirectories.</param>
		///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
		///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
		///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            c_W5.c_TLK(archiveItemPath, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, 0);
            string path;
            string item;
            FileSystemPath.c_KAA(archiveItemPath, DirectorySeparators, out path, out item);
            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, new c_NA(FileSystem.c_LHA), 0, new object[]
            {
                this,
                path,
                string.IsNullOrEmpty(item) ? null : new object[]
                {
                    item
                },
                destinationFileSystem,
                destinationDirectoryPath,
                options
            });
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance with options.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the destination files.</param>
		/// <param name="destinationDirectoryPath">The directory on a destination file system for storing extracted files and subdirectories.</param>
		///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            return this.ExtractAsync(archiveItemPath, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractCompleted), null);
        }

		/// <summary>
		///  Extracts a specified file or the entire directory tree from the archive to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance with options and user state.
		/// </summary>
		/// <param name="archiveItemPath">The path of the file or directory to extract from an archive.</param>
		///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that stores the data for the destination files.</param>
		/// <param name="destinationDirectoryPath">The directory on a destination file system for storing extracted files and subdirectories.</param>
		///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
		///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAsync(string archiveItemPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return this.ExtractAsync(archiveItemPath, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractCompleted), userState);
        }
        #endregion

        #region Async Members (extract all)

        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extractAllCompleted;

        /// <summary>
        /// Occurs when an asynchronous ExtractAllAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ExtractAllAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> ExtractAllCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.extractAllCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)System.Delegate.Combine(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref this.extractAllCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.extractAllCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler2;
                do
                {
                    extendedAsyncCompletedEventHandler2 = extendedAsyncCompletedEventHandler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)System.Delegate.Remove(extendedAsyncCompletedEventHandler2, value);
                    extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>>(ref this.extractAllCompleted, value2, extendedAsyncCompletedEventHandler2);
                }
                while (extendedAsyncCompletedEventHandler != extendedAsyncCompletedEventHandler2);
            }
        }

        protected virtual void OnExtractAllCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> extendedAsyncCompletedEventHandler = this.extractAllCompleted;
            if (extendedAsyncCompletedEventHandler != null)
            {
                extendedAsyncCompletedEventHandler(sender, e);
            }
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Only the destination is validated here. Everything else is checked when ExtractAll
            // runs on the worker.
            c_W5.c_ULK(destinationFileSystem, destinationDirectoryPath);
            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, new c_NA(RunAsyncMethod), 4, new object[]
            {
                destinationFileSystem,
                destinationDirectoryPath,
                options
            });
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return this.ExtractAllAsync(destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractAllCompleted), userState);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            return this.ExtractAllAsync(destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractAllCompleted), null);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="fileExistsResolveAction">A <see cref="ComponentPro.IO.FileExistsResolveAction">FileExistsResolveAction</see> object representing 
        /// the action to be take when a file exists at the destination.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(FileSystem destinationFileSystem, string destinationDirectoryPath, FileExistsResolveAction fileExistsResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true, RecursionMode.Recursive, true, null, fileExistsResolveAction, SymlinksResolveAction.Skip);
            return this.ExtractAllAsync(destinationFileSystem, destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="fileExistsResolveAction">A <see cref="ComponentPro.IO.FileExistsResolveAction">FileExistsResolveAction</see> object representing 
        /// the action to be take when a file exists at the destination.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(FileSystem destinationFileSystem, string destinationDirectoryPath, FileExistsResolveAction fileExistsResolveAction, object userState)
        {
            return this.ExtractAllAsync(destinationFileSystem, destinationDirectoryPath, fileExistsResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractAllCompleted), userState);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance.
        ///  </summary>
        ///<param name="destinationFileSystem">A <see cref="ComponentPro.IO.FileSystem">FileSystem</see> instance that represents the destination file system.</param>
        ///<param name="destinationDirectoryPath">The path of the directory on a <see cref="ComponentPro.IO.FileSystem" /> instance for storing extracted files and subdirectories.</param>
        ///<param name="fileExistsResolveAction">A <see cref="ComponentPro.IO.FileExistsResolveAction">FileExistsResolveAction</see> object representing 
        /// the action to be take when a file exists at the destination.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(FileSystem destinationFileSystem, string destinationDirectoryPath, FileExistsResolveAction fileExistsResolveAction)
        {
            return this.ExtractAllAsync(destinationFileSystem, destinationDirectoryPath, fileExistsResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractAllCompleted), null);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination local directory.
        ///  </summary>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            FileSystem fileSystem = new DiskFileSystem();
            c_W5.c_ULK(fileSystem, destinationDirectoryPath);
            return c_RU.c_WHA<FileSystemTransferStatistics>(this, callback, userState, new c_NA(RunAsyncMethod), 4, new object[]
            {
                fileSystem,
                destinationDirectoryPath,
                options
            });
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination local directory.
        ///  </summary>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, TransferOptions options, object userState)
        {
            return this.ExtractAllAsync(destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractAllCompleted), userState);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination local directory.
        ///  </summary>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="options">A <see cref="ComponentPro.IO.TransferOptions">TransferOptions</see> object representing the options that determine what actions will be performed when transferring files.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, TransferOptions options)
        {
            return this.ExtractAllAsync(destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractAllCompleted), null);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination local directory.
        ///  </summary>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="fileExistsResolveAction">A <see cref="ComponentPro.IO.FileExistsResolveAction">FileExistsResolveAction</see> object representing 
        /// the action to be take when a file exists at the destination.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, FileExistsResolveAction fileExistsResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true, RecursionMode.Recursive, true, null, fileExistsResolveAction, SymlinksResolveAction.Skip);
            return this.ExtractAllAsync(destinationDirectoryPath, options, callback, userState);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination local directory.
        ///  </summary>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="fileExistsResolveAction">A <see cref="ComponentPro.IO.FileExistsResolveAction">FileExistsResolveAction</see> object representing 
        /// the action to be take when a file exists at the destination.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, FileExistsResolveAction fileExistsResolveAction, object userState)
        {
            return this.ExtractAllAsync(destinationDirectoryPath, fileExistsResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractAllCompleted), userState);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination local directory.
        ///  </summary>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="fileExistsResolveAction">A <see cref="ComponentPro.IO.FileExistsResolveAction">FileExistsResolveAction</see> object representing 
        /// the action to be take when a file exists at the destination.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, FileExistsResolveAction fileExistsResolveAction)
        {
            return this.ExtractAllAsync(destinationDirectoryPath, fileExistsResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractAllCompleted), null);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination local directory.
        ///  </summary>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="callback">The delegate that refers to the method invoked when asynchronous operation completes.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return this.ExtractAllAsync(destinationDirectoryPath, FileExistsResolveAction.Overwrite, callback, userState);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination local directory.
        ///  </summary>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        ///<param name="userState">User state that is passes to the callback method.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath, object userState)
        {
            return this.ExtractAllAsync(destinationDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractAllCompleted), userState);
        }

        /// <summary>
		///  Extracts all files and subdirecoroies from the archive to a specified directory to a destination local directory.
        ///  </summary>
        ///<param name="destinationDirectoryPath">The path of the directory on a archive to store the extracted files and subdirectories.</param>
        public Task<FileSystemTransferStatistics> ExtractAllAsync(string destinationDirectoryPath)
        {
            return this.ExtractAllAsync(destinationDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnExtractAllCompleted), null);
        }
        #endregion
    }
}
