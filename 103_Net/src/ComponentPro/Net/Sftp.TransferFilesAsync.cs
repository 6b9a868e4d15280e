using System;
using System.Collections;
using System.IO;

using ComponentPro.IO;
using ComponentPro.ComponentModel;

namespace ComponentPro.Net {
    /// <summary>
    /// Implements an SFTP (SSH File Transfer Protocol) protocol client.
    /// </summary>
    public partial class Sftp : ComponentPro.IO.FileSystem, ISecureShellClient {
        #region Async Methods
        #region UploadFilesAsync
        /// <summary>
        /// Uploads selected files and directories in a local directory to a specified directory on
        /// the server, using the specified settings.
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="localFilesToTransfer">A collection of relative paths of the files and directories in
        /// the local directory to be uploaded. To specify that all the files in the directory are to be uploaded,
        /// pass <see langword="null"/> for this parameter. If this parameter is not <see langword="null"/> then the symbols '*' (asterisk) and '?'
        /// (question mark) are not interpreted as wildcards even if they are in the file path list. However, for example
        /// you can upload all the files in a local directory and its subdirectories using the following code:
        ///<code>
        ///using (DiskFileSystem diskFileSystem = new DiskFileSystem()) 
        ///    localFiles = diskFileSystem.GetFiles(sourceUploadDir, "*", true);
        ///sftp1.UploadFilesAsync(diskFileSystem, sourceUploadDir, localFiles, targetUploadDir, new TransferOptions(false, true), null);
        /// </code>
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies uploading options.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.
        /// The value of its <see cref="ExtendedAsyncResult{Object}.Value"/> property is a <see cref="ComponentPro.IO.FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
            IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState) {
            // This overload supplies OnUploadFilesCompleted as the callback. Completion is
            // reported through that handler, which the documentation ties to the UploadCompleted
            // event, instead of through a caller-supplied delegate.
            return UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options,
                OnUploadFilesCompleted, userState);
        }

        /// <summary>
        /// Uploads selected files and directories in a local directory to a specified directory on
        /// the server, using the specified settings.<para/>
        /// This method is equivalent to calling <see cref="UploadFilesAsync(String, IEnumerable, String, TransferOptions, Object)"/>,
        /// setting the <paramref name="userState"/> parameter to <see langword="null"/>.
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="localFilesToTransfer">A collection of relative paths of the files and directories in
        /// the local directory to be uploaded. To specify that all the files in the directory are to be uploaded,
        /// pass <see langword="null"/> for this parameter. If this parameter is not <see langword="null"/> then the symbols '*' (asterisk) and '?'
        /// (question mark) are not interpreted as wildcards even if they are in the file path list. However, for example
        /// you can upload all the files in a local directory and its subdirectories using the following code:
        ///<code>
        ///using (DiskFileSystem diskFileSystem = new DiskFileSystem()) 
        ///    localFiles = diskFileSystem.GetFiles(sourceUploadDir, "*", true);
        ///sftp1.UploadFilesAsync(diskFileSystem, sourceUploadDir, localFiles, targetUploadDir, new TransferOptions(false, true));
        /// </code>
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies uploading options.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.
        /// The value of its <see cref="ExtendedAsyncResult{Object}.Value"/> property is a <see cref="ComponentPro.IO.FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath,
            IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options) {
            // Same as the overload above, with the user state fixed to null. The completion
            // handler therefore receives no caller object.
            return UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options,
                OnUploadFilesCompleted, null);
        }
        /// <summary>
        /// Uploads all the local files in a local directory that match a search condition to a specified
        /// directory on the server.<para/>
        /// The file transfer operation is performed asynchronously. The <paramref name="callback"/> parameter
        /// specifies the method that is called when the operation completes. 
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="searchCondition">An optional <see cref="SearchCondition"/> delegate that will be invoked for each file.
        /// The file will only be uploaded if this delegate returns <see langword="true"/>. When <see langword="null"/>
        /// no filtering based on a predicate is employed, and the files will match the search only if they match the <paramref name="searchPattern"/>.
        /// </param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation. The value of its <see cref="ExtendedAsyncResult{Object}.Value"/>
        /// property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The operations that are performed as if <see cref="FileExistsResolveAction"/> is set to <b>Overwrite</b> and uses the <see cref="TransferOptions.DefaultTransferOptions"/>
        /// as transfer options. Therefore for example, if the file attribute, modified time and directory structure preservation is not required, you should consider using the
        /// <see cref="UploadFilesAsync(String, String, SearchCondition, Object)">first overload</see> of <see cref="UploadFilesAsync(String, String, SearchCondition, Object)"/>.
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Overwrite is fixed here, so this family of overloads always replaces files that
            // already exist on the server. A caller who wants another rule must build a
            // TransferOptions and use an options overload.
            TransferOptions op = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            // Null as the file list means every entry in the local directory is a candidate. The
            // search condition in the options decides which entries are transferred.
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, op, callback, userState);
        }

        /// <summary>
        /// Uploads all the local files in a local directory that match a search condition to a specified
        /// directory on the server.<para/>
        /// The file transfer operation is performed asynchronously. The <see cref="UploadCompleted"/> event
        /// is raised when the operation completes. 
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="searchCondition">An optional <see cref="SearchCondition"/> delegate that will be invoked for each file.
        /// The file will only be uploaded if this delegate returns <see langword="true"/>. When <see langword="null"/>
        /// no filtering based on a predicate is employed, and the files will match the search only if they match the <paramref name="searchPattern"/>.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation. The value of its <see cref="ExtendedAsyncResult{Object}.Value"/>
        /// property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The operations that are performed as if <see cref="FileExistsResolveAction"/> is set to <b>Overwrite</b> and uses the <see cref="TransferOptions.DefaultTransferOptions"/>
        /// as transfer options. Therefore for example, if the file attribute, modified time and directory structure preservation is not required, you should consider using the
        /// <see cref="UploadFilesAsync(String, String, SearchCondition, Object)">first overload</see> of <see cref="UploadFilesAsync(String, String, SearchCondition, Object)"/>.
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            SearchCondition searchCondition, object userState) {
            // The default upload completion handler is substituted, and the caller's user state is
            // passed through unchanged.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition, OnUploadFilesCompleted, userState);
        }

        /// <summary>
        /// Transfers all the local files in a local directory that match a search condition to a specified directory on the server.<para/>
        /// This method is equivalent to calling <see cref="UploadFilesAsync(String, String, SearchCondition, Object)"/>,
        /// setting the <paramref name="userState"/> parameter to <see langword="null"/>.
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="searchCondition">An optional <see cref="SearchCondition"/> delegate that will be invoked for each file.
        /// The file will only be uploaded if this delegate returns <see langword="true"/>. When <see langword="null"/>
        /// no filtering based on a predicate is employed, and the files will match the search only if they match the <paramref name="searchPattern"/>.
        /// </param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation. The value of its <see cref="ExtendedAsyncResult{Object}.Value"/>
        /// property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The operations that are performed as if <see cref="FileExistsResolveAction"/> is set to <b>Overwrite</b> and uses the <see cref="TransferOptions.DefaultTransferOptions"/>
        /// as transfer options. Therefore for example, if the file attribute, modified time and directory structure preservation is not required, you should consider using the
        /// <see cref="UploadFilesAsync(String, String, SearchCondition, Object)">first overload</see> of <see cref="UploadFilesAsync(String, String, SearchCondition, Object)"/>.
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            SearchCondition searchCondition) {
            // Both defaults apply here: the upload completion handler and a null user state.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition, OnUploadFilesCompleted, null);
        }

        /// <summary>
        /// Transfers all the local files in a local directory that match a search pattern to a specified directory on the server.<para/>
        /// The file transfer operation is performed asynchronously. The <paramref name="callback"/> parameter
        /// specifies the method that is called when the operation completes.
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="searchPattern">
        /// An optional string that specifies a search pattern. The file will only be transferred if it matches the pattern.
        /// When <paramref name="searchCondition"/> is <see langword="null"/> no filtering based on the contents of the file
        /// is employed, and the file will match the search only if it matches the <paramref name="searchPattern"/>.
        /// <para/>
        /// Any leading or trailing spaces present in the search pattern string are automatically removed.<para/>
        /// The <paramref name="searchPattern"/> may contain a combination of valid literal characters that are valid as file path
        /// characters and wildcard characters. The supported wildcard characters are:
        /// <list type="table">
        /// <listheader>
        /// <term>WildCard Character</term>
        /// <description>Description</description>
        /// </listheader>
        /// <item>
        /// <term>*</term>
        /// <description>The asterisk matches zero or more occurrences of any character.</description>
        /// </item>
        /// <item>
        /// <term>?</term>
        /// <description>The question mark matches zero or one occurrences of any character.</description>
        /// </item>
        /// </list>
        /// </param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation. The value of its <see cref="ExtendedAsyncResult{Object}.Value"/>
        /// property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The operations that are performed as if <see cref="FileExistsResolveAction"/> is set to <b>Overwrite</b> and uses the <see cref="TransferOptions.DefaultTransferOptions"/>
        /// as transfer options. Therefore for example, if the file attribute, modified time and directory structure preservation is not required, you should consider using the
        /// <see cref="UploadFilesAsync(String, String, SearchCondition, Object)">first overload</see> of <see cref="UploadFilesAsync(String, String, SearchCondition, Object)"/>.
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Overwrite is forced just as in the condition-based overload. The pattern goes into
            // the options, and trimming and wildcard handling are left to TransferOptions.
            TransferOptions op = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
            // Null as the file list means enumeration of the whole local directory, filtered only
            // by the pattern.
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, op, callback, userState);
        }

        /// <summary>
        /// Transfers all the local files in a local directory that match a search pattern to a specified directory on the server.<para/>
        /// The file transfer operation is performed asynchronously. The <see cref="UploadCompleted"/> event
        /// is raised when the operation completes. 
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="searchPattern">
        /// An optional string that specifies a search pattern. The file will only be transferred if it matches the pattern.
        /// When <paramref name="searchCondition"/> is <see langword="null"/> no filtering based on the contents of the file
        /// is employed, and the file will match the search only if it matches the <paramref name="searchPattern"/>.
        /// <para/>
        /// Any leading or trailing spaces present in the search pattern string are automatically removed.<para/>
        /// The <paramref name="searchPattern"/> may contain a combination of valid literal characters that are valid as file path
        /// characters and wildcard characters. The supported wildcard characters are:
        /// <list type="table">
        /// <listheader>
        /// <term>WildCard Character</term>
        /// <description>Description</description>
        /// </listheader>
        /// <item>
        /// <term>*</term>
        /// <description>The asterisk matches zero or more occurrences of any character.</description>
        /// </item>
        /// <item>
        /// <term>?</term>
        /// <description>The question mark matches zero or one occurrences of any character.</description>
        /// </item>
        /// </list>
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation. The value of its <see cref="ExtendedAsyncResult{Object}.Value"/>
        /// property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The operations that are performed as if <see cref="FileExistsResolveAction"/> is set to <b>Overwrite</b> and uses the <see cref="TransferOptions.DefaultTransferOptions"/>
        /// as transfer options. Therefore for example, if the file attribute, modified time and directory structure preservation is not required, you should consider using the
        /// <see cref="UploadFilesAsync(String, String, SearchCondition, Object)">first overload</see> of <see cref="UploadFilesAsync(String, String, SearchCondition, Object)"/>.
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            string searchPattern, object userState) {
            // The pattern path with the default upload completion handler.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern, OnUploadFilesCompleted, userState);
        }

        /// <summary>
        /// Transfers all the local files in a local directory that match a search pattern to a specified directory on the server.<para/>
        /// This method is equivalent to calling <see cref="UploadFilesAsync(String, String, String, Object)"/>,
        /// setting the <paramref name="userState"/> parameter to <see langword="null"/>.
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="searchPattern">
        /// An optional string that specifies a search pattern. The file will only be transferred if it matches the pattern.
        /// When <paramref name="searchCondition"/> is <see langword="null"/> no filtering based on the contents of the file
        /// is employed, and the file will match the search only if it matches the <paramref name="searchPattern"/>.
        /// <para/>
        /// Any leading or trailing spaces present in the search pattern string are automatically removed.<para/>
        /// The <paramref name="searchPattern"/> may contain a combination of valid literal characters that are valid as file path
        /// characters and wildcard characters. The supported wildcard characters are:
        /// <list type="table">
        /// <listheader>
        /// <term>WildCard Character</term>
        /// <description>Description</description>
        /// </listheader>
        /// <item>
        /// <term>*</term>
        /// <description>The asterisk matches zero or more occurrences of any character.</description>
        /// </item>
        /// <item>
        /// <term>?</term>
        /// <description>The question mark matches zero or one occurrences of any character.</description>
        /// </item>
        /// </list>
        /// </param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation. The value of its <see cref="ExtendedAsyncResult{Object}.Value"/>
        /// property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The operations that are performed as if <see cref="FileExistsResolveAction"/> is set to <b>Overwrite</b> and uses the <see cref="TransferOptions.DefaultTransferOptions"/>
        /// as transfer options. Therefore for example, if the file attribute, modified time and directory structure preservation is not required, you should consider using the
        /// <see cref="UploadFilesAsync(String, String, SearchCondition, Object)">first overload</see> of <see cref="UploadFilesAsync(String, String, SearchCondition, Object)"/>.
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            string searchPattern) {
            // The pattern path with the default handler and a null user state.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern, OnUploadFilesCompleted, null);
        }

        /// <summary>
        /// Uploads all the local files and subdirectories in a local directory to a specified directory on the server.<para/>
        /// The file upload operation is performed asynchronously. The <paramref name="callback"/> parameter
        /// specifies the method that is called when the operation completes. 
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation. The value of its <see cref="ExtendedAsyncResult{Object}.Value"/>
        /// property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The operations that are performed as if <see cref="FileExistsResolveAction"/> is set to <b>Overwrite</b> and uses the <see cref="TransferOptions.DefaultTransferOptions"/>
        /// as transfer options. Therefore for example, if the file attribute, modified time and directory structure preservation is not required, you should consider using the
        /// <see cref="UploadFilesAsync(String, String, SearchCondition, Object)">first overload</see> of <see cref="UploadFilesAsync(String, String, SearchCondition, Object)"/>.
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // The cast to SearchCondition is required. A bare null literal would match both the
            // string-pattern and the SearchCondition constructors, and the call would not compile.
            // The null condition means no predicate filter, so every entry is considered.
            TransferOptions op = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            // Null as the file list together with no filter means everything under the local
            // directory is uploaded with overwrite.
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, op, callback, userState);
        }

        /// <summary>
        /// Uploads all the local files and subdirectories in a local directory to a specified directory on the server.<para/>
        /// The file upload operation is performed asynchronously. The <see cref="UploadCompleted"/> event
        /// is raised when the operation completes. 
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation. The value of its <see cref="ExtendedAsyncResult{Object}.Value"/>
        /// property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            object userState) {
            // This forwards to the unfiltered, overwrite-forcing overload with the default upload
            // completion handler.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, OnUploadFilesCompleted, userState);
        }

        /// <summary>
        /// Uploads all the local files and subdirectories in a local directory to a specified directory on the server.<para/>
        /// This method is equivalent to calling <see cref="UploadFilesAsync(String, String, Object)"/>,
        /// setting the <paramref name="userState"/> parameter to <see langword="null"/>.
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation. The value of its <see cref="ExtendedAsyncResult{Object}.Value"/>
        /// property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The operations that are performed as if <see cref="FileExistsResolveAction"/> is set to <b>Overwrite</b> and uses the <see cref="TransferOptions.DefaultTransferOptions"/>
        /// as transfer options. Therefore for example, if the file attribute, modified time and directory structure preservation is not required, you should consider using the
        /// <see cref="UploadFilesAsync(String, String, SearchCondition, Object)">first overload</see> of <see cref="UploadFilesAsync(String, String, SearchCondition, Object)"/>.
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath) {
            // Unfiltered upload with the default handler and no user state.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, OnUploadFilesCompleted, null);
        }

        /// <summary>
        /// Uploads all the matching local files in a local directory and, optionally, its subdirectories to a specified directory on the server.<para/>
        /// This method is equivalent to calling <see cref="UploadFilesAsync(String, String, Boolean, FileExistsResolveAction, SymlinksResolveAction, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, Object)"/>,
        /// setting the <paramref name="userState"/> parameter to <see langword="null"/>.
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="recursive">
        /// A bool that specifies whether all the subdirectories of the source directory should be recursively uploaded.
        /// regardless of the values of <paramref name="searchPattern"/> and <paramref name="searchCondition"/>.
        /// A conclusion of whether a directory should be uploaded is reached only after uploading has already started,
        /// and only after all the child elements have been completely enumerated.<para/> 
        /// <example>
        /// Entering:
        /// <code>sftp1.UploadFilesAsync("/root", "Upload", "*xxxxxx*", null).AsyncWaitHandle.WaitOne();</code>
        /// The client could enter a recursive uploading loop that could go on indefinitely and raising a stack overflow exception.
        /// </example>
        /// </param>
        /// <param name="fileExistsResolveAction">By setting the parameter to <see cref="FileExistsResolveAction.Overwrite"/> or to <see cref="FileExistsResolveAction.Preserve"/>, <see cref="UploadFilesAsync(String, String, Boolean, FileExistsResolveAction, SymlinksResolveAction, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, Object)"/> will overwrite or preserve the matching files respectively.
        /// The <see cref="FileExistsResolveAction.OverwriteIfNewer"/> and <see cref="FileExistsResolveAction.PreserveIfNewer"/> options affect upload as <see cref="FileExistsResolveAction.OverwriteIfNewer"/> and <see cref="FileExistsResolveAction.Preserve"/>.
        /// The <see cref="FileExistsResolveAction.ThrowException"/> option is ignored.</param>
        /// <param name="symlinksResolveAction">Specifies how symbolic links will be handled. Setting this parameter
        /// to <see cref="SymlinksResolveAction.CheckLoopsAndResolveAllInLocalTree"/> affects only how loops
        /// are detected, and all symbolic links are resolved.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.
        /// The value of its <see cref="ExtendedAsyncResult{Object}.Value"/> property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The file upload operation is performed asynchronously. The <paramref name="callback"/> parameter
        /// specifies the method that is called when the operation completes. 
        /// ComponentPro.Sftp passes the value of <paramref name="userState"/> to the callback method.
        /// <para/>
        /// If the local directory has subdirectories and <paramref name="recursive"/> is <see langword="true"/> the subdirectories will also be uploaded to the provided <paramref name="remoteDirectoryPath"/>.<para/>
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Recursion is the only part derived from the boolean argument: true maps to
            // Recursive, false to NotRecursive. The null in the fourth position means no search
            // filter is built from this overload. The caller's overwrite and symbolic-link actions
            // pass through unchanged.
            TransferOptions op = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NotRecursive,
                true, null, fileExistsResolveAction, symlinksResolveAction);
            // Null as the file list means the whole local directory is enumerated. Which entries
            // are taken is then governed only by the options built above.
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, op, callback, userState);
        }

        /// <summary>
        /// Uploads all the matching local files in a local directory and, optionally, its subdirectories to a specified directory on the server.<para/>
        /// This method is equivalent to calling <see cref="UploadFilesAsync(String, String, Boolean, FileExistsResolveAction, SymlinksResolveAction, Object)"/>,
        /// setting the <paramref name="userState"/> parameter to <see langword="null"/>.
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="recursive">
        /// A bool that specifies whether all the subdirectories of the source directory should be recursively uploaded.
        /// regardless of the values of <paramref name="searchPattern"/> and <paramref name="searchCondition"/>.
        /// A conclusion of whether a directory should be uploaded is reached only after uploading has already started,
        /// and only after all the child elements have been completely enumerated.<para/> 
        /// <example>
        /// Entering:
        /// <code>sftp1.UploadFilesAsync(disk, "/root", "Upload", "*xxxxxx*", null).AsyncWaitHandle.WaitOne();</code>
        /// The client could enter a recursive uploading loop that could go on indefinitely and raising a stack overflow exception.
        /// </example>
        /// </param>
        /// <param name="fileExistsResolveAction">By setting the parameter to <see cref="FileExistsResolveAction.Overwrite"/> or to <see cref="FileExistsResolveAction.Preserve"/>, <see cref="UploadFilesAsync(String, String, Boolean, FileExistsResolveAction, SymlinksResolveAction, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, Object)"/> will overwrite or preserve the matching files respectively.
        /// The <see cref="FileExistsResolveAction.OverwriteIfNewer"/> and <see cref="FileExistsResolveAction.PreserveIfNewer"/> options affect upload as <see cref="FileExistsResolveAction.OverwriteIfNewer"/> and <see cref="FileExistsResolveAction.Preserve"/>.
        /// The <see cref="FileExistsResolveAction.ThrowException"/> option is ignored.</param>
        /// <param name="symlinksResolveAction">Specifies how symbolic links will be handled. Setting this parameter
        /// to <see cref="SymlinksResolveAction.CheckLoopsAndResolveAllInLocalTree"/> affects only how loops
        /// are detected, and all symbolic links are resolved.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.
        /// The value of its <see cref="ExtendedAsyncResult{Object}.Value"/> property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The file upload operation is performed asynchronously. The <see cref="UploadCompleted"/> event
        /// is raised when the operation completes. 
        /// ComponentPro.Sftp passes the value of <paramref name="userState"/> to the callback method.
        /// <para/>
        /// If the local directory has subdirectories and <paramref name="recursive"/> is <see langword="true"/> the subdirectories will also be uploaded to the provided <paramref name="remoteDirectoryPath"/>.<para/>
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState) {
            // The caller's recursion, overwrite and symbolic-link choices are kept. Only the
            // callback is replaced by the default upload completion handler.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction,
                OnUploadFilesCompleted, userState);
        }

        /// <summary>
        /// Uploads all the matching local files in a local directory and, optionally, its subdirectories to a specified directory on the server.<para/>
        /// This method is equivalent to calling <see cref="UploadFilesAsync(String, String, Boolean, FileExistsResolveAction, SymlinksResolveAction, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, Object)"/>,
        /// setting the <paramref name="callback"/> parameter to a method that raises <see cref="UploadCompleted"/> event when the operation completes,
        /// and setting the <paramref name="userState"/> parameter to <see langword="null"/>.
        /// </summary>
        /// <param name="localDirectoryPath">
        /// The path of the local directory to be uploaded.
        /// The directory must exist in this client's file system.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="recursive">
        /// A bool that specifies whether all the subdirectories of the source directory should be recursively uploaded.
        /// regardless of the values of <paramref name="searchPattern"/> and <paramref name="searchCondition"/>.
        /// A conclusion of whether a directory should be uploaded is reached only after uploading has already started,
        /// and only after all the child elements have been completely enumerated.<para/> 
        /// <example>
        /// Entering:
        /// <code>sftp1.UploadFilesAsync("/root", "/Download", "*xxxxxx*", null).AsyncWaitHandle.WaitOne();</code>
        /// The client could enter a recursive uploading loop that could go on indefinitely and raising a stack overflow exception.
        /// </example>
        /// </param>
        /// <param name="fileExistsResolveAction">By setting the parameter to <see cref="FileExistsResolveAction.Overwrite"/> or to <see cref="FileExistsResolveAction.Preserve"/>, <see cref="UploadFilesAsync(String, String, Boolean, FileExistsResolveAction, SymlinksResolveAction, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, Object)"/> will overwrite or preserve the matching files respectively.
        /// The <see cref="FileExistsResolveAction.OverwriteIfNewer"/> and <see cref="FileExistsResolveAction.PreserveIfNewer"/> options affect upload as <see cref="FileExistsResolveAction.OverwriteIfNewer"/> and <see cref="FileExistsResolveAction.Preserve"/>.
        /// The <see cref="FileExistsResolveAction.ThrowException"/> option is ignored.</param>
        /// <param name="symlinksResolveAction">Specifies how symbolic links will be handled. Setting this parameter
        /// to <see cref="SymlinksResolveAction.CheckLoopsAndResolveAllInLocalTree"/> affects only how loops
        /// are detected, and all symbolic links are resolved.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.
        /// The value of its <see cref="ExtendedAsyncResult{Object}.Value"/> property is a <see cref="FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// If the local directory has subdirectories and <paramref name="recursive"/> is <see langword="true"/> the subdirectories will also be uploaded to the provided <paramref name="remoteDirectoryPath"/>.<para/>
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive,
            FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction) {
            // Same choices as the overload above, with the default handler and a null user state.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction,
                symlinksResolveAction, OnUploadFilesCompleted, null);
        }
        #endregion UploadFilesAsync
        /// <summary>
        /// Uploads the specified files in a local directory to a specified directory on the server, using the specified settings.
        /// </summary>
        /// <param name="localFilesToTransfer">The paths of the local files to be uploaded. You should only use full
        /// path names.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies uploading options.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.
        /// The value of its <see cref="ExtendedAsyncResult{Object}.Value"/> property is a <see cref="ComponentPro.IO.FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The file transfer operation is performed asynchronously. The <paramref name="callback"/> parameter
        /// specifies the method that is called when the operation completes. 
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(IEnumerable localFilesToTransfer, string remoteDirectoryPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // A null directory path is passed along with the list. Here the list entries stand on
            // their own rather than being relative to a base directory, which is why the
            // documentation asks for full path names.
            return UploadFilesAsync(null, localFilesToTransfer, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Uploads the specified files in a local directory to a specified directory on the server, using the specified settings.<para/>
        /// The file transfer operation is performed asynchronously. The <see cref="UploadCompleted"/> event
        /// is raised when the operation completes. 
        /// </summary>
        /// <param name="localFilesToTransfer">The paths of the local files to be uploaded. You should only use full
        /// path names.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies uploading options.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.
        /// The value of its <see cref="ExtendedAsyncResult{Object}.Value"/> property is a <see cref="ComponentPro.IO.FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The file transfer operation is performed asynchronously. The <see cref="UploadCompleted"/> event
        /// is raised when the operation completes. 
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(IEnumerable localFilesToTransfer, string remoteDirectoryPath,
            TransferOptions options, object userState) {
            // Full-path list upload that completes through the default upload handler.
            return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, userState); 
        }

        /// <summary>
        /// Uploads the specified files in a local directory to a specified directory on the server, using the specified settings.<para/>
        /// This method is equivalent to calling <see cref="UploadFilesAsync(IEnumerable, String, TransferOptions, Object)"/>,
        /// setting the <paramref name="userState"/> parameter to <see langword="null"/>.
        /// </summary>
        /// <param name="localFilesToTransfer">The paths of the local files to be uploaded. You should only use full
        /// path names.
        /// </param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to. The directory must exist on the server.
        /// </param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies uploading options.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.
        /// The value of its <see cref="ExtendedAsyncResult{Object}.Value"/> property is a <see cref="ComponentPro.IO.FileSystemTransferStatistics"/> object, that provides grouped counters about the transferred and the
        /// skipped files and directories.</returns>
        /// <remarks>
        /// The file transfer operation is performed asynchronously. The <see cref="UploadCompleted"/> event
        /// is raised when the operation completes. 
        /// </remarks>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(IEnumerable localFilesToTransfer, string remoteDirectoryPath,
            TransferOptions options) {
            // Full-path list upload with the default handler and no user state.
            return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, null);        
        }

        /// <summary>
        /// Uploads selected files and directories in a directory of the given source file system to a specified directory on
        /// the server, using the specified settings.
        /// </summary>
        /// <param name="sourceFileSystem">The file system that contains the files to be uploaded.</param>
        /// <param name="sourceDirectoryPath">The path of the source directory to be uploaded.</param>
        /// <param name="sourceFilesToTransfer">A collection of relative paths of the files and directories in
        /// the source directory to be uploaded, or <see langword="null"/> to upload all of them.</param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies uploading options.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath,
            IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Arguments are checked before the operation is queued, so invalid input fails
            // synchronously. The string "sourceDirectoryPath" is the name the check reports for
            // the directory argument. It has to match the parameter if that parameter is renamed.
            CheckUploadParameters(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToTransfer, remoteDirectoryPath, options, 0);
            // The argument array is positional: source file system, source directory, source list,
            // destination file system, destination directory, options. For an upload this client
            // is the destination, so it sits fourth. Reordering the entries changes which side is
            // read and which is written.
            return AsyncHelper.StartOperation<FileSystemTransferStatistics>(this, callback, userState,
                new AsyncMethodHandler(FileSystem.TransferFilesCore), 0,
                new object[] { sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, this, remoteDirectoryPath, options });
        }

        /// <summary>
        /// Uploads selected files and directories in a directory of the given source file system to a specified directory on
        /// the server, using the specified settings.<para/>
        /// The <see cref="UploadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="sourceFileSystem">The file system that contains the files to be uploaded.</param>
        /// <param name="sourceDirectoryPath">The path of the source directory to be uploaded.</param>
        /// <param name="sourceFilesToTransfer">A collection of relative paths of the files and directories in
        /// the source directory to be uploaded, or <see langword="null"/> to upload all of them.</param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies uploading options.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath,
            IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState) {
            // Upload from a caller-supplied file system that completes through
            // OnUploadFilesCompleted.
            return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options,
                OnUploadFilesCompleted, userState);
        }

        /// <summary>
        /// Uploads selected files and directories in a directory of the given source file system to a specified directory on
        /// the server, using the specified settings.<para/>
        /// The <see cref="UploadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="sourceFileSystem">The file system that contains the files to be uploaded.</param>
        /// <param name="sourceDirectoryPath">The path of the source directory to be uploaded.</param>
        /// <param name="sourceFilesToTransfer">A collection of relative paths of the files and directories in
        /// the source directory to be uploaded, or <see langword="null"/> to upload all of them.</param>
        /// <param name="remoteDirectoryPath">The directory on the server to be uploaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies uploading options.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous upload operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath,
            IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options) {
            // Upload from a caller-supplied file system with the default handler and a null user
            // state.
            return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options,
                OnUploadFilesCompleted, null);
        }

        #region DownloadFilesAsync
        /// <summary>
        /// Downloads the files in a remote directory to a local directory, using the specified settings.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // The whole remote directory is selected, since the list is null, and the transfer
            // goes to the disk-based overload, which creates its own local file system.
            return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Downloads the files in a remote directory to a local directory, using the specified settings.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            TransferOptions options, object userState) {
            // Options-based download that completes through OnDownloadFilesCompleted.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, options, OnDownloadFilesCompleted, userState);
        }

        /// <summary>
        /// Downloads the files in a remote directory to a local directory, using the specified settings.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            TransferOptions options) {
            // Options-based download with the default download handler and a null user state.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, options, OnDownloadFilesCompleted, null);
        }

        /// <summary>
        /// Downloads the specified remote files to a local directory, using the specified settings.
        /// </summary>
        /// <param name="remoteFilesToTransfer">The paths of the remote files to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(IEnumerable remoteFilesToTransfer, string localDirectoryPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // As with the upload counterpart, the directory is null, so the remote entries in the
            // list are used as given and should be full paths.
            return DownloadFilesAsync(null, remoteFilesToTransfer, localDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Downloads the specified remote files to a local directory, using the specified settings.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteFilesToTransfer">The paths of the remote files to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(IEnumerable remoteFilesToTransfer, string localDirectoryPath,
            TransferOptions options, object userState) {
            // Full-path remote list download using the default download handler.
            return DownloadFilesAsync(remoteFilesToTransfer, localDirectoryPath, options, OnDownloadFilesCompleted, userState);
        }

        /// <summary>
        /// Downloads the specified remote files to a local directory, using the specified settings.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteFilesToTransfer">The paths of the remote files to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(IEnumerable remoteFilesToTransfer, string localDirectoryPath,
            TransferOptions options) {
            // Full-path remote list download with the default handler and no user state.
            return DownloadFilesAsync(remoteFilesToTransfer, localDirectoryPath, options, OnDownloadFilesCompleted, null);
        }

        /// <summary>
        /// Downloads selected files and directories in a remote directory to a local directory, using the specified settings.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="remoteFilesToTransfer">A collection of relative paths of the files and directories in
        /// the remote directory to be downloaded, or <see langword="null"/> to download all of them.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer,
            string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Every call to this overload creates a fresh DiskFileSystem, so the local side of
            // these downloads is always the disk. The same instance is passed both to the check
            // and to the background operation. A caller who needs another target must use the
            // overload that takes a FileSystem.
            FileSystem localFileSystem = new DiskFileSystem();
            // The check receives the disk file system as the destination. Its name argument is
            // "localDirectoryPath" because that is the parameter this overload exposes, even
            // though the general check calls it a destination.
            CheckDownloadParameters(remoteDirectoryPath, remoteFilesToTransfer, localFileSystem, localDirectoryPath, "localDirectoryPath", options, 0);
            // For a download this client is the source, so it comes first in the positional array
            // and the local file system fourth. This is the mirror of the upload layout, and the
            // same order must be kept.
            return AsyncHelper.StartOperation<FileSystemTransferStatistics>(this, callback, userState,
                new AsyncMethodHandler(FileSystem.TransferFilesCore), 0,
                new object[] { this, remoteDirectoryPath, remoteFilesToTransfer, localFileSystem, localDirectoryPath, options });
        }

        /// <summary>
        /// Downloads selected files and directories in a remote directory to a local directory, using the specified settings.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="remoteFilesToTransfer">A collection of relative paths of the files and directories in
        /// the remote directory to be downloaded, or <see langword="null"/> to download all of them.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer,
            string localDirectoryPath, TransferOptions options, object userState) {
            // Selected remote entries go to disk, and completion is reported through the default
            // download handler.
            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options, OnDownloadFilesCompleted, userState);
        }

        /// <summary>
        /// Downloads selected files and directories in a remote directory to a local directory, using the specified settings.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="remoteFilesToTransfer">A collection of relative paths of the files and directories in
        /// the remote directory to be downloaded, or <see langword="null"/> to download all of them.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer,
            string localDirectoryPath, TransferOptions options) {
            // Selected remote entries go to disk with the default handler and a null user state.
            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options, OnDownloadFilesCompleted, null);
        }

        /// <summary>
        /// Downloads all the remote files in a remote directory that match a search condition to a local directory.
        /// Existing files are overwritten.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="searchCondition">An optional <see cref="SearchCondition"/> delegate that will be invoked for each file.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // The condition-based download fixes Overwrite, so local files with the same name are
            // replaced without a check.
            TransferOptions op = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            // Null as the remote list means the whole remote directory is enumerated, with the
            // condition as the only filter.
            return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, op, callback, userState);
        }

        /// <summary>
        /// Downloads all the remote files in a remote directory that match a search condition to a local directory.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="searchCondition">An optional <see cref="SearchCondition"/> delegate that will be invoked for each file.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            SearchCondition searchCondition, object userState) {
            // Condition-based download with the default handler. Overwrite is still forced by the
            // overload it calls.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchCondition, OnDownloadFilesCompleted, userState);
        }

        /// <summary>
        /// Downloads all the remote files in a remote directory that match a search condition to a local directory.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="searchCondition">An optional <see cref="SearchCondition"/> delegate that will be invoked for each file.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            SearchCondition searchCondition) {
            // Condition-based download with the default handler and no user state.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchCondition, OnDownloadFilesCompleted, null);
        }

        /// <summary>
        /// Downloads all the remote files in a remote directory that match a search pattern to a local directory.
        /// Existing files are overwritten.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="searchPattern">An optional string that specifies a search pattern.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // The pattern-based download also forces Overwrite, so matching local files are always
            // replaced.
            TransferOptions op = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
            // Null selects every entry of the remote directory, and the pattern in the options
            // narrows the selection.
            return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, op, callback, userState);
        }

        /// <summary>
        /// Downloads all the remote files in a remote directory that match a search pattern to a local directory.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="searchPattern">An optional string that specifies a search pattern.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            string searchPattern, object userState) {
            // Pattern-based download with the default handler. Overwrite is forced further down
            // the chain.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchPattern, OnDownloadFilesCompleted, userState);
        }

        /// <summary>
        /// Downloads all the remote files in a remote directory that match a search pattern to a local directory.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="searchPattern">An optional string that specifies a search pattern.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            string searchPattern) {
            // Pattern-based download with the default handler and a null user state.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchPattern, OnDownloadFilesCompleted, null);
        }

        /// <summary>
        /// Downloads all the remote files and subdirectories in a remote directory to a local directory.
        /// Existing files are overwritten.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Same cast as in the upload counterpart. Without it a null literal is ambiguous
            // between the pattern and the condition constructors. With a null condition and forced
            // Overwrite, existing local files are always replaced.
            TransferOptions op = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            // Null as the file list with no filter means everything in the remote directory is
            // downloaded with overwrite.
            return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, op, callback, userState);
        }

        /// <summary>
        /// Downloads all the remote files and subdirectories in a remote directory to a local directory.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            object userState) {
            // Unfiltered, overwriting download with the default handler.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, OnDownloadFilesCompleted, userState);
        }

        /// <summary>
        /// Downloads all the remote files and subdirectories in a remote directory to a local directory.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath) {
            // Unfiltered, overwriting download with the default handler and no user state.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, OnDownloadFilesCompleted, null);
        }

        /// <summary>
        /// Downloads all the remote files in a remote directory and, optionally, its subdirectories to a local directory.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="recursive">A bool that specifies whether all the subdirectories should be recursively downloaded.</param>
        /// <param name="fileExistsResolveAction">Specifies how existing files are handled.</param>
        /// <param name="symlinksResolveAction">Specifies how symbolic links will be handled.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Same construction as the upload overload. The boolean picks Recursive or
            // NotRecursive, there is no filter, and the caller's existing-file and symbolic-link
            // choices are kept as given.
            TransferOptions op = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NotRecursive,
                true, null, fileExistsResolveAction, symlinksResolveAction);
            // Null as the remote file list means the whole remote directory is enumerated, subject
            // to the recursion mode chosen above.
            return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, op, callback, userState);
        }

        /// <summary>
        /// Downloads all the remote files in a remote directory and, optionally, its subdirectories to a local directory.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="recursive">A bool that specifies whether all the subdirectories should be recursively downloaded.</param>
        /// <param name="fileExistsResolveAction">Specifies how existing files are handled.</param>
        /// <param name="symlinksResolveAction">Specifies how symbolic links will be handled.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState) {
            // The caller's recursion and resolution choices are kept, and the callback becomes the
            // default download handler.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction,
                OnDownloadFilesCompleted, userState);
        }

        /// <summary>
        /// Downloads all the remote files in a remote directory and, optionally, its subdirectories to a local directory.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="recursive">A bool that specifies whether all the subdirectories should be recursively downloaded.</param>
        /// <param name="fileExistsResolveAction">Specifies how existing files are handled.</param>
        /// <param name="symlinksResolveAction">Specifies how symbolic links will be handled.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction) {
            // Same choices as the overload above, with the default handler and a null user state.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction,
                OnDownloadFilesCompleted, null);
        }

        /// <summary>
        /// Downloads selected files and directories in a remote directory to a directory of the given destination file system,
        /// using the specified settings.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="remoteFilesToTransfer">A collection of relative paths of the files and directories in
        /// the remote directory to be downloaded, or <see langword="null"/> to download all of them.</param>
        /// <param name="destinationFileSystem">The file system to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The destination directory.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer,
            FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // The destination file system comes from the caller here and is passed to the check
            // unchanged, so any FileSystem implementation can be the target. The reported
            // parameter name is "destinationDirectoryPath".
            CheckDownloadParameters(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, 0);
            // The remote side (this client) comes first and the caller-supplied file system
            // fourth, matching the order expected by the shared transfer core.
            return AsyncHelper.StartOperation<FileSystemTransferStatistics>(this, callback, userState,
                new AsyncMethodHandler(FileSystem.TransferFilesCore), 0,
                new object[] { this, remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options });
        }

        /// <summary>
        /// Downloads selected files and directories in a remote directory to a directory of the given destination file system,
        /// using the specified settings.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="remoteFilesToTransfer">A collection of relative paths of the files and directories in
        /// the remote directory to be downloaded, or <see langword="null"/> to download all of them.</param>
        /// <param name="destinationFileSystem">The file system to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The destination directory.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer,
            FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState) {
            // Download to a caller-supplied file system that completes through
            // OnDownloadFilesCompleted.
            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options,
                OnDownloadFilesCompleted, userState);
        }

        /// <summary>
        /// Downloads selected files and directories in a remote directory to a directory of the given destination file system,
        /// using the specified settings.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteDirectoryPath">The directory on the server to be downloaded.</param>
        /// <param name="remoteFilesToTransfer">A collection of relative paths of the files and directories in
        /// the remote directory to be downloaded, or <see langword="null"/> to download all of them.</param>
        /// <param name="destinationFileSystem">The file system to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The destination directory.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer,
            FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {
            // Download to a caller-supplied file system with the default handler and no user
            // state.
            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options,
                OnDownloadFilesCompleted, null);
        }
        #endregion DownloadFilesAsync

        #region DownloadAsync
        /// <summary>
        /// Downloads a remote file or directory to a directory of the given destination file system, using the specified settings.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The path of the remote file or directory to be downloaded.</param>
        /// <param name="destinationFileSystem">The file system to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The destination directory.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem,
            string destinationDirectoryPath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Validation runs on the calling thread before any background work starts. A bad
            // argument therefore throws straight from this call instead of reaching the completion
            // callback. The literal "destinationDirectoryPath" must stay equal to the actual
            // parameter name, because the check receives it as the name to report.
            CheckDownloadItemParameters(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, 0);
            // Both outputs are filled by SplitPath through out parameters. They are read only
            // after the call returns.
            string directoryPath, name;
            // The path is split so the transfer core gets a parent directory plus a list of entry
            // names, the same shape the multi-file overloads use. For example, "/data/report.txt"
            // becomes the directory "/data" and the name "report.txt". The name becomes the
            // one-item list below.
            FileSystemPath.SplitPath(remoteFileOrDirectoryPath, DirectorySeparators, out directoryPath, out name);
            // When the split yields an empty name, null goes in place of a one-item list. The
            // overloads taking a file list document null as "transfer everything in the
            // directory", so a path with no final name transfers the whole directory. A list
            // holding an empty string would not do that.
            return AsyncHelper.StartOperation<FileSystemTransferStatistics>(this, callback, userState,
                new AsyncMethodHandler(FileSystem.TransferFilesCore), 0,
                new object[] { this, directoryPath, !string.IsNullOrEmpty(name) ? new object[] { name } : null,
                    destinationFileSystem, destinationDirectoryPath, options });
        }

        /// <summary>
        /// Downloads a remote file or directory to a directory of the given destination file system, using the specified settings.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The path of the remote file or directory to be downloaded.</param>
        /// <param name="destinationFileSystem">The file system to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The destination directory.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem,
            string destinationDirectoryPath, TransferOptions options, object userState) {
            // Single-item downloads complete through OnDownloadCompleted. The multi-file overloads
            // use OnDownloadFilesCompleted instead, so the two paths report through different
            // handlers.
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, OnDownloadCompleted, userState);
        }

        /// <summary>
        /// Downloads a remote file or directory to a directory of the given destination file system, using the specified settings.<para/>
        /// The <see cref="DownloadCompleted"/> event is raised when the operation completes.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The path of the remote file or directory to be downloaded.</param>
        /// <param name="destinationFileSystem">The file system to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The destination directory.</param>
        /// <param name="options">The <see cref="TransferOptions"/> object that specifies downloading options.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem,
            string destinationDirectoryPath, TransferOptions options) {
            // Single-item download with OnDownloadCompleted and a null user state.
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, OnDownloadCompleted, null);
        }

        /// <summary>
        /// Downloads a remote file or directory and its content to a local directory.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The path of the remote file or directory to be downloaded.</param>
        /// <param name="localDirectoryPath">The local directory to be downloaded to.</param>
        /// <param name="callback">
        /// An optional asynchronous callback, to be called when the operation is completed.
        /// </param>
        /// <param name="userState">
        /// A user-defined object that is passed to the callback procedure.
        ///</param>
        /// <returns>An <see cref="ExtendedAsyncResult{Object}"/> that represents the asynchronous download operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // This forwards to the overload that takes a boolean, passing true, and keeps the
            // caller's callback and user state unchanged.
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, true, callback, userState);
        }
        #endregion DownloadAsync
        #endregion
    }
}
