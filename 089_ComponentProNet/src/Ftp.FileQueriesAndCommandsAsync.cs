/*
 * Starts FTP downloads, appends, authentication and other commands asynchronously, and works out
 * file sizes and whether a file or directory exists on the server. Most DownloadAsync,
 * AppendFileAsync and AuthenticateAsync overloads only fill in defaults and pass on to a fuller
 * overload. When no callback is given, they use the matching On...Completed method, which raises
 * the public event. The size and existence checks may switch the server's working directory and
 * then switch it back. They share the cached currentDirectory value and the serverFileSizeCommand
 * flag, so one call's result changes how later calls behave. InvokeAsyncMethod maps a numeric
 * method id and a packed argument array onto the synchronous operation that does the work.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using ComponentPro;
using ComponentPro.Net;
using ComponentPro.IO;
using ComponentPro.Exceptions;
using ComponentPro.Diagnostics;


namespace ComponentPro.Net
{
    /// <summary>
    /// The <see cref="Ftp"/> class allows you to communicate with standard ftp servers using the File Transfer Protocol (FTP). 
    /// </summary>
    ///<remarks>See [!STARTDOC]FTP Client Guide[!ENDDOC][!STARTDOCX]Ftp Internals[!ENDDOCX] for information about using this class.</remarks>
    ///<include file="Common/Examples.xml" path="examples/ftp/net/class[@name='Ftp']"/>
    public partial class Ftp : FileSystem, IRemoteFileSystem, ITraceSource
    {
        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @advanced='true' ]/*" />
    
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // RemovePathRoot can rewrite remotePath through its ref parameter, and its return
            // value becomes includeBaseDirectory, so it must run before the path is passed on.
            bool includeBaseDirectory = RemovePathRoot(ref remotePath);

            // A null file list means the transfer is driven by remotePath and the options alone.
            return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, options, callback, userState);
        }


        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=7 ]/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, TransferOptions options, object userState = null)
        {
            // Without an explicit callback, completion is routed to OnDownloadCompleted, so
            // DownloadCompleted subscribers are notified.
            return DownloadAsync(remotePath, localPath, options, OnDownloadCompleted, userState);
        }
    
        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=7 ]/*" />
        /// <include file="Common/Documentation.xml" path="documentation/methods/method[@name='DownloadAsync' and @overload=7]/paramList/param[@name='FileSystem.SymlinksResolveAction']/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, bool recursive, FileOverwriteMode fileExistsAction,
            SymlinksResolveAction symlinksResolveAction,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // Same path handling as the TransferOptions overload: the possibly rewritten
            // remotePath and the derived flag are both passed on.
            bool includeBaseDirectory = RemovePathRoot(ref remotePath);

            // Passes on to the flag-based overload, which packs these flags into a
            // TransferOptions.
            return DownloadAsync(remotePath, includeBaseDirectory, localPath, recursive, fileExistsAction, symlinksResolveAction, callback, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=7 ]/*" />
        /// <include file="Common/Documentation.xml" path="documentation/methods/method[@name='DownloadAsync' and @overload=7]/paramList/param[@name='FileSystem.SymlinksResolveAction']/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, bool recursive, FileOverwriteMode fileExistsAction,
            SymlinksResolveAction symlinksResolveAction, object userState = null)
        {
            // Same as the overload above, with OnDownloadCompleted supplied as the callback.
            return DownloadAsync(remotePath, localPath, recursive, fileExistsAction, symlinksResolveAction, OnDownloadCompleted, userState);
        }


        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @advanced='true' ]/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // With an explicit list of remote items there is no base path, so remotePath is null
            // and includeBaseDirectory is false.
            return DownloadAsync(null, false, remoteFilesToTransfer, localPath, options, callback, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=7 ]/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options, object userState = null)
        {
            // Uses the default completion handler and passes on to the list-based overload above.
            return DownloadAsync(remoteFilesToTransfer, localPath, options, OnDownloadCompleted, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=7 ]/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(SearchFileList fileList, string localPath, TransferOptions options, object userState = null)
        {
            // The search result list is passed on with OnDownloadCompleted as the callback.
            return DownloadAsync(fileList, localPath, options, OnDownloadCompleted, userState);
        }



        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @advanced='true' ]/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer,
            string localPath, TransferOptions options, object userState = null)
        {
            // Takes remotePath and includeBaseDirectory exactly as given; unlike the string-only
            // overloads, it does not call RemovePathRoot here.
            return DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, localPath, options, OnDownloadCompleted, userState);
        }




        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=3 ]/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // A search-condition download always overwrites existing local files; other transfer
            // settings come from the TransferOptions constructor.
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Overwrite);

            bool includeBaseDirectory = RemovePathRoot(ref remotePath);

            // Search filtering travels inside options; the file list is null, so items come from
            // remotePath.
            return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, options, callback, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=7 ]/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, SearchCondition searchCondition, object userState = null)
        {
            // Default-handler form of the search-condition overload.
            return DownloadAsync(remotePath, localPath, searchCondition, OnDownloadCompleted, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=4 ]/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, 
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // The cast to SearchCondition picks the constructor overload that takes a condition;
            // null means no filtering, with overwrite as the conflict rule.
            TransferOptions options = new TransferOptions((SearchCondition)null, FileOverwriteMode.Overwrite);

            bool includeBaseDirectory = RemovePathRoot(ref remotePath);

            // Same path stripping and forwarding as the search-condition overload, with no filter.
            return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, options, callback, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=7 ]/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, object userState = null)
        {
            // Simplest download form: no filter, overwrite on conflict, and the completion event.
            return DownloadAsync(remotePath, localPath, OnDownloadCompleted, userState);
        }


        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=9 ]/*" />
        /// <include file="Common/Documentation.xml" path="documentation/methods/method[@name='DownloadAsync' and @overload=9]/paramList/param[@name='FileSystem.SymlinksResolveAction']/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, string localPath, bool recursive, FileOverwriteMode fileExistsAction,
            SymlinksResolveAction symlinksResolveAction,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // Packs the separate flags into one TransferOptions; the arguments not given by the
            // caller are passed as OptionValue.NotSpecified and null.
            TransferOptions transferOptions = new TransferOptions(includeBaseDirectory, recursive, OptionValue.NotSpecified, null, fileExistsAction,
                symlinksResolveAction);

            // includeBaseDirectory is given twice, inside the options and as its own argument, and
            // the file list is null.
            return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, transferOptions, callback, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=9 ]/*" />
        /// <include file="Common/Documentation.xml" path="documentation/methods/method[@name='DownloadAsync' and @overload=9]/paramList/param[@name='FileSystem.SymlinksResolveAction']/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, string localPath, bool recursive, FileOverwriteMode fileExistsAction,
            SymlinksResolveAction symlinksResolveAction, object userState = null)
        {
            // Default-handler form of the flag-based overload; remotePath is not stripped here.
            return DownloadAsync(remotePath, includeBaseDirectory, localPath, recursive, fileExistsAction, symlinksResolveAction, OnDownloadCompleted, userState);
        }


        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='DownloadAsync' and @overload=15 ]/*" />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer,
            FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState = null)
        {
            // Download into any destination FileSystem rather than only the local disk, with
            // OnDownloadCompleted as the callback.
            return DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options,
                OnDownloadCompleted, userState);
        }

        #region GetRemoteFileSizeSync

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='GetRemoteFileSizeAsync' and @advanced='true' ]/*" />
        private long GetRemoteFileSizeSync(string remoteFilePath, AsyncOperation asyncOp)
        {
            // The current transfer type is saved so the outer finally can put it back if it is
            // switched for SIZE.
            FileTransferType prevType = TransferType;
            // Only true when this call actually switched the type; that limits the restore to
            // calls that changed it.
            bool changeType = false;

            // The outer finally covers both the SIZE path and the listing fallback.
            try
            {
                FtpResponse response;

                // serverFileSizeCommand remembers SIZE support across calls. Once it is
                // NotSupported, SIZE is never sent again and only the listing fallback remains.
                if (serverFileSizeCommand == ServerCommandState.NotSupported)
                {
                    // If the listing fallback is disabled, a server without SIZE support gives an
                    // immediate OperationFailed error.
                    if (!ftpOptions.UseListWhenSizeNotAvailable)
                    {
                        throw new FtpException("This FTP file system does not support necessary commands to determine the size of this FTP item.",
                            FtpExceptionStatus.OperationFailed);
                    }
                }
                else
                {
                    // SIZE is sent in ASCII mode. If the type was already ASCII, nothing is
                    // switched and nothing is restored.
                    changeType = TransferType != FileTransferType.Ascii;

                    if (changeType)
                    {
                        SetTransferType(FileTransferType.Ascii, asyncOp);
                    }

                    // call SIZE
                    SendCommandSync("SIZE " + remoteFilePath, asyncOp);
                    // The reply's group is checked below rather than assumed, so negative replies
                    // reach the branches that follow.
                    response = ReadResponseSync(ResponseGroup.PreliminaryPositive, asyncOp);
                    // A 2xx reply confirms SIZE support for later calls, and the number is parsed
                    // from the raw reply text.
                    if (response.Group == ResponseGroup.PositiveCompletion)
                    {
                        serverFileSizeCommand = ServerCommandState.Supported;
                        return ConvertDataHelper.GetInt64(response.RawResponse);
                    }
                    else if (response.Code == 500 || (response.Group == ResponseGroup.PermanentNegative &&
                        response.Description.IndexOf("is not support", StringComparison.Ordinal) != -1))
                    {
                        serverFileSizeCommand = ServerCommandState.NotSupported;

                        if (!ftpOptions.UseListWhenSizeNotAvailable)
                        {
                            throw new FtpException(response);
                        }
                    }
                    else
                    {
                        // Any other reply, such as a 5xx without the "is not support" phrase, is
                        // reported as an error rather than retried through listing.
                        throw new FtpException(response);
                    }
                }

                // Fallback: the path is split at its last separator so the parent directory can be
                // listed with a name filter.
                int index = remoteFilePath.LastIndexOfAny(FileSystemPath.DefaultDirectorySeparators);

                // wd stays null unless the working directory is actually changed, and only then
                // does the inner finally send CWD back.
                string wd = null;
                string remoteFileName;
                FtpFileInfoCollection list;

                try
                {
                    if (index == -1)
                    {
                        // No separator means a bare name, which is listed in the current working
                        // directory without any CWD.
                        remoteFileName = remoteFilePath;
                    }
                    else
                    {
                        // For "/pub/a.txt" the index is 4, giving fileDir "/pub" and name "a.txt".
                        // For "/a.txt" the index is 0, so fileDir is the single leading separator
                        // "/".
                        string fileDir = index == 0 ? remoteFilePath[0].ToString() : remoteFilePath.Substring(0, index);

                        remoteFileName = remoteFilePath.Substring(index + 1);

                        // The cached currentDirectory saves a PWD round trip; when it is unknown,
                        // PWD is asked once and the answer is cached.
                        if (currentDirectory == null)
                        {
                            SendCommandSync("PWD", asyncOp);
                            wd = ConvertDataHelper.GetPWDDirectory(ReadResponseSync(ResponseGroup.PermanentPositive, asyncOp).RawResponse);
                            currentDirectory = wd;
                        }
                        else
                            wd = currentDirectory;
                   
                        // A CWD is sent only when the parent differs from the working directory.
                        // Otherwise wd is reset to null so the finally block sends nothing.
                        if (fileDir != wd)
                        {
                            SendCommandSync("CWD " + fileDir, asyncOp);
                            ReadResponseSync(ResponseGroup.PermanentPositive, asyncOp);
                            // The cache follows the CWD so that later calls see the directory the
                            // server is really in.
                            currentDirectory = fileDir;
                        }
                        else
                            wd = null;
                        
                    }
                    try
                    {
                        // Lists the now-current directory, filtered to entries whose name matches
                        // the file name.
                        list = (FtpFileInfoCollection)ListDirectorySync(null, null, new NameSearchCondition(remoteFileName), ListDirFlags.None, asyncOp);
                    }
                    catch (FtpException e)
                    {
                        // A 5xx listing failure also marks serverFileSizeCommand as NotSupported,
                        // the same flag SIZE uses, so later calls skip SIZE too.
                        if (e.Response.Group == ResponseGroup.PermanentNegative)
                            serverFileSizeCommand = ServerCommandState.NotSupported;

                        // Whatever the listing error, the caller gets OperationFailed with the
                        // server's exception as the inner exception.
                        throw new FtpException("This FTP file system does not support necessary commands to determine the size of this FTP item.", e, FtpExceptionStatus.OperationFailed);
                    }
                }
                finally
                {
                    // Runs even when the listing throws, so the session goes back to the directory
                    // it had before this call.
                    if (wd != null)
                    {
                        SendCommandSync("CWD " + wd, asyncOp);
                        ReadResponseSync(ResponseGroup.PermanentPositive, asyncOp);

                        currentDirectory = wd;
                    }
                }
            
                // A successful but empty listing means the file does not exist, which is reported
                // as not found rather than as size 0.
                if (list.Count == 0)
                    throw new FileSystemItemNotFoundException(this, remoteFilePath, true);

                // With several matches, the first entry's length is returned.
                return list[0].Length;
            }
            finally
            {
                // Restore errors are swallowed so they cannot replace the size already computed or
                // an exception already thrown.
                if (changeType)
                {
                    try
                    {
                        SetTransferType(prevType, asyncOp);
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='FileExistsAsync' and @advanced='true' ]/*" />
        protected internal override bool FileExistsSync(string directoryPath, SearchCondition searchCondition, AsyncOperation asyncOp)
        {
            // The listing check temporarily makes directoryPath the working directory and restores
            // the previous one in finally, even when the listing fails.
            if (ftpOptions.UseListCommandForPathExistingCheck)
            {
                // The directory is read before the change so the finally block has something to
                // return to.
                string currentDir = GetCurrentDirectorySync(asyncOp);
                try
                {
                    SetCurrentDirectorySync(directoryPath, asyncOp);
                    // Any entry matching searchCondition counts as existing; only a count of zero
                    // gives false.
                    return ListDirectorySync(null, directoryPath, searchCondition,
                        ListDirFlags.None, asyncOp).Count > 0;
                }
                finally
                {
                    SetCurrentDirectorySync(currentDir, asyncOp);
                }
            }
            else
                return base.FileExistsSync(directoryPath, searchCondition, asyncOp);
        }

        #region DirectoryExistsSync

        /// <summary>
        /// The result values of command "CD path".
        /// </summary>
        private enum CD_Result
        {
            /// <summary>
            /// Failed to change the directory.
            /// </summary>
            Failed,
            /// <summary>
            /// Succeeded in changing the directory.
            /// </summary>
            Succeeded,
            /// <summary>
            /// Possibly settled into the expected case sensitivity directory.
            /// </summary>
            Ambiguous
        }

        /// <summary>
        /// Changes current directory to path argument. It always gets the actual case current directory from server for second argument ambiguous case,
        /// then compares it with the parameter directoryPath. The directoryPath parameter is case insensitive.
        /// If the expected case directory does not exist, the case right directory is resolved case insensitive, as the server searches in case insensitive manner.  
        /// </summary>
        /// <param name="resolvedNameCase">The case right equivalent of parameter directoryPath.</param>
        private CD_Result ChangeCurrentDirectorySync(string directoryPath, out string resolvedNameCase, AsyncOperation asyncOp)
        {
            // An empty path means the cached current directory.
            if (directoryPath.Length == 0)
                directoryPath = currentDirectory;

            // when the path equals the current directory, the real directory does not need to be resolved.
            if (directoryPath == currentDirectory)
            {
                SendCommandSync("CWD " + directoryPath, asyncOp);
                // Any reply outside 2xx counts as failure; nothing is thrown, and resolvedNameCase
                // stays null.
                if (ReadResponseSync(asyncOp).Group != ResponseGroup.PositiveCompletion)
                {
                    resolvedNameCase = null;
                    return CD_Result.Failed;
                }

                resolvedNameCase = null;
                return CD_Result.Succeeded;
            }

            string oldPath;
            // With no cached directory, the real one is fetched first so the method can return to
            // it later; if that fails, the whole call fails.
            if (currentDirectory == null)
            {
                oldPath = GetRealCurrentDirectorySync(asyncOp, false);
                if (oldPath == null)
                {
                    resolvedNameCase = null;
                    return CD_Result.Failed;
                }

                currentDirectory = oldPath;
            }
            else
                oldPath = currentDirectory;

            string destinationDir;

            // A relative target is joined to the current directory only to build the expected full
            // path for the later comparison. CWD itself is still sent with directoryPath as given.
            if (!FileSystemPath.IsPathRooted(directoryPath, DirectorySeparators))
            {
                destinationDir = FileSystemPath.CombinePath(currentDirectory, directoryPath, DirectorySeparators);
            }
            else
                destinationDir = directoryPath;
     

            // A failed CWD leaves the working directory and the cache as they were.
            SendCommandSync("CWD " + directoryPath, asyncOp);
            if (ReadResponseSync(asyncOp).Group != ResponseGroup.PositiveCompletion)
            {
                resolvedNameCase = null;
                return CD_Result.Failed;
            }

            currentDirectory = null; // must be cleared to get real current directory from server

            // After the cache is cleared, this reads the directory the server reports having
            // entered, in the server's own spelling.
            string currentRealDir = GetRealCurrentDirectorySync(asyncOp, false);
            if (currentRealDir == null)
            {
                resolvedNameCase = null;
                return CD_Result.Failed;
            }

            // The cache is set to the server's answer, so it matches reality even if the move back
            // below fails.
            currentDirectory = currentRealDir;

            // The method is a probe. If the directory moved, it sends CWD back to oldPath, and
            // only a 2xx reply puts the cache back to oldPath.
            if (oldPath != currentRealDir)
            {
                SendCommandSync("CWD " + oldPath, asyncOp);
                if (ReadResponseSync(asyncOp).Group == ResponseGroup.PositiveCompletion)
                    currentDirectory = oldPath;
            }

            // An ordinal, case-sensitive comparison. If the normalized destination is "/home/Docs"
            // and the server reports "/home/docs", the result is Ambiguous and resolvedNameCase is
            // "/home/docs".
            if (String.Compare(currentRealDir, FileSystemPath.NormalizeDirectoryPath(destinationDir, DirectorySeparators,
                    false, OptionValue.NotSpecified, OptionValue.NotSpecified),
                    StringComparison.Ordinal) != 0)
            {
                resolvedNameCase = currentRealDir;
                return CD_Result.Ambiguous;
            }

            // Exact match: the directory exists under the spelling given, so there is no
            // substitute name to report.
            resolvedNameCase = null;
            return CD_Result.Succeeded;

            
        }

        /// <summary>
        /// Determine whether a path refers to an existing directory on the server. The directoryPath parameter is case insensitive.
        /// </summary>
        /// <param name="directoryPath">The path to test.</param>
        /// <returns>true if path refers to an existing server directory; false if the directory does not exist or an error occurs when trying to
        ///  determine if the specified directory exists.</returns>
        private bool DirectoryExistsByList(string directoryPath, AsyncOperation asyncOp)
        {
            // Same split as the size fallback, but it uses this instance's DirectorySeparators
            // rather than FileSystemPath.DefaultDirectorySeparators.
            int index = directoryPath.LastIndexOfAny(DirectorySeparators);

            // Non-null only when a CWD was sent, which tells the finally block to send CWD back.
            string currentDir = null;
            string fileDir, name;
            FtpFileInfoCollection list;

            try
            {
                if (index == -1)
                {
                    name = directoryPath;
                }
                else
                {
                    // "/data/logs" gives fileDir "/data" and name "logs"; a path of one segment
                    // under the root, such as "/logs", gives fileDir "/".
                    fileDir = index == 0 ? directoryPath[0].ToString() : directoryPath.Substring(0, index);

                    name = directoryPath.Substring(index + 1);

                    if (this.currentDirectory == null)
                    {
                        SendCommandSync("PWD", asyncOp);
                        currentDir = ConvertDataHelper.GetPWDDirectory(ReadResponseSync(ResponseGroup.PermanentPositive, asyncOp).RawResponse);

                        currentDirectory = currentDir;
                    }
                    else
                        currentDir = currentDirectory;

                    // When the parent is already the working directory, currentDir is reset to
                    // null so nothing is restored.
                    if (fileDir != currentDir)
                    {
                        SendCommandSync("CWD " + fileDir, asyncOp);
                        ReadResponseSync(ResponseGroup.PermanentPositive, asyncOp);

                        // Unlike the size fallback, the cache is cleared here instead of being set
                        // to fileDir, so a later call has to fetch the directory again with PWD.
                        currentDirectory = null;
                    }
                    else
                        currentDir = null;
                        
                }
                try
                {
                    // Lists the parent directory filtered by the last path segment.
                    list = (FtpFileInfoCollection)ListDirectorySync(null, null, new NameSearchCondition(name), ListDirFlags.None, asyncOp);
                }
                catch (FtpException e)
                {
                    // A listing error is turned into false rather than thrown. A 5xx error also
                    // marks SIZE as unsupported through the shared flag.
                    if (e.Response.Group == ResponseGroup.PermanentNegative)
                        serverFileSizeCommand = ServerCommandState.NotSupported;

                    return false;
                }

                // Any listed entry with a matching name counts; its type is not checked.
                if (list.Count == 0)
                    return false;
            }
            finally
            {
                // Goes back to the original directory even on the early false returns, and clears
                // the cache again.
                if (currentDir != null)
                {
                    SendCommandSync("CWD " + currentDir, asyncOp);
                    ReadResponseSync(ResponseGroup.PermanentPositive, asyncOp);

                    currentDirectory = null;
                }
            }

            // Reached only when the listing found at least one matching entry.
            return true;
        }
        #endregion 

        /// <summary>
        /// Runs the synchronous operation identified by the given method id on behalf of an asynchronous call.
        /// </summary>
        private static object InvokeAsyncMethod(object target, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            // target must be an Ftp. The meaning of each args slot depends on the method id, and
            // each case unpacks its own layout.
            Ftp ftp = (Ftp)target;
            string infoString;
            // These locals exist only to satisfy the ref parameters of CopyFileSync; the byte
            // counts they receive are discarded.
            long uploadedBytes = 0, downloadedBytes = 0;

            switch ((AsyncMethod)methodId)
            {
                case AsyncMethod.ListRaw:
                    // Raw listing always uses the LIST command type; args[0] is the path and
                    // args[1] the search condition.
                    return ftp.GetRawListingSync((string)args[0], FtpListingType.List, (SearchCondition)args[1], asyncOp);
                case AsyncMethod.AppendFile:
                    // storeCommand is set to the FTP APPE verb before the copy starts; the remote
                    // offset is fixed at 0.
                    ftp.storeCommand = "APPE";
                    // args[0] is the local path and args[1] the remote path; args[2] goes with the
                    // source side, and args[3] is passed as the final long.
                    return new DiskFileSystem().CopyToSync(null, (string)args[0], (long)args[2], ftp, null, (string)args[1], 0L, (long)args[3], asyncOp);
                case AsyncMethod.AppendStream:
                    ftp.storeCommand = "APPE";
                    // Same as the file append, but reading from the stream in args[0].
                    return FileSystem.CopyStreamToSync((Stream)args[0], (long)args[2], ftp, null, (string)args[1], 0L, (long)args[3], asyncOp);
                case AsyncMethod.GetFeatures:
                    return ftp.GetFeaturesSync(asyncOp);
                case AsyncMethod.SetOption:
                    return ftp.SetOptionSync((int)args[0], asyncOp);
                case AsyncMethod.AuthenticateTls:
                    // Operations without a result return null, so the task's result object is
                    // meaningless for them.
                    ftp.AuthenticateTlsSync((SslConfigBase)args[0], (FtpSslExplicitAuthType)args[1], asyncOp);
                    return null;
                case AsyncMethod.Rename:
                    ftp.RenameSync((string)args[0], (string)args[1], asyncOp);
                    return null;
                case AsyncMethod.ProcessFiles:
                    // Only six args are read; the symlink action is fixed to Skip and the
                    // remaining arguments are fixed to 0 and false.
                    ftp.ProcessFilesSync((string)args[0], (IEnumerable)args[1], (string)args[2], (bool)args[3], (bool)args[4], (SearchCondition)args[5],
                        SymlinksResolveAction.Skip, 0, false, asyncOp);
                    return null;
                case AsyncMethod.QueryPath:
                    return ftp.QueryPathSync((string)args[0], (string)args[1], (string)args[2], asyncOp);
                case AsyncMethod.ClearCommandChannel:
                    ftp.ClearCommandChannelSync(asyncOp);
                    return null;
                case AsyncMethod.Connect:
                    // The explicit TLS auth type comes from the instance options, not from args;
                    // the third argument is passed as null.
                    ftp.ConnectSync((string)args[0], (int)args[1], null, (SslSecurityMode)args[2], ftp.ftpOptions.SslExplicitAuthType, asyncOp);
                    return null;
                case AsyncMethod.Disconnect:
                    ftp.DisconnectSync(asyncOp);
                    return null;
                case AsyncMethod.GetSystemInfo:
                    // The raw SYST reply is parsed into system info.
                    infoString = ftp.SendCommandReadResponseSync("SYST", asyncOp).RawResponse;
                    return ConvertDataHelper.GetSystemInfo(infoString);
                case AsyncMethod.Site:
                    // args[0] is appended after "SITE ", and the raw reply text is returned
                    // without checking its group.
                    return ftp.SendCommandReadResponseSync("SITE " + (string)args[0], asyncOp).RawResponse;
                case AsyncMethod.Seek:
                    return ftp.SeekSync((string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp);
                case AsyncMethod.SeekDirectory:
                    return ftp.SeekDirSync((string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp);
                case AsyncMethod.Noop:
                    // NOOP's reply is read and then dropped.
                    ftp.SendCommandReadResponseSync("NOOP", asyncOp);
                    return null;
                case AsyncMethod.UploadFile:
                    // Uploads from the local disk, with a new DiskFileSystem as the source.
                    return FileSystem.CopyFileSync(new DiskFileSystem(), null, (string)args[0], ftp, (string)args[1], ref uploadedBytes, asyncOp);
                case AsyncMethod.UploadStream:
                    return FileSystem.CopyStreamSync((Stream)args[0], ftp, (string)args[1], asyncOp);
                case AsyncMethod.DownloadFile:
                    // The mirror of UploadFile: ftp is the source and a new DiskFileSystem is the
                    // target.
                    return FileSystem.CopyFileSync(ftp, null, (string)args[0], new DiskFileSystem(), (string)args[1], ref downloadedBytes, asyncOp);
                case AsyncMethod.UploadFilePart:
                    // The part uploads take args in a different order from the append cases:
                    // args[0] is the remote path and args[1] the local one.
                    return new DiskFileSystem().CopyToSync(null, (string)args[1], (long)args[3], ftp, null, (string)args[0], (long)args[2], (long)args[4], asyncOp);
                case AsyncMethod.UploadStreamPart:
                    return FileSystem.CopyStreamToSync((Stream)args[1], 0L, ftp, null, (string)args[0], (long)args[2], (long)args[3], asyncOp);
                case AsyncMethod.DownloadFilePart:
                    // For a part download, args[0] is the remote path and args[1] the local one,
                    // and three longs follow.
                    return ftp.CopyToSync(null, (string)args[0], (long)args[2], new DiskFileSystem(), null, (string)args[1], (long)args[3], (long)args[4], asyncOp);
                case AsyncMethod.DownloadStreamPart:
                    return ftp.CopyToSync(null, (string)args[0], (Stream)args[1], (long)args[2], (long)args[3], asyncOp);
                case AsyncMethod.UploadUniqueFile:
                    ftp.storeCommand = "STOU";
                    // With STOU the server picks the name, so a placeholder remote path is passed.
                    // The chosen name is then parsed from the text of the last reply.
                    new DiskFileSystem().CopyToSync(null, (string)args[0], 0L, ftp, null, "/UndefinedName", 0L, -1L, asyncOp);
                    return ConvertDataHelper.GetUniqueFileName(ftp.lastResponse.Description);
                case AsyncMethod.UploadUniqueStream:
                    ftp.storeCommand = "STOU";
                    // Same as the unique-file upload, reading from a stream; the returned name
                    // again comes from lastResponse.
                    FileSystem.CopyStreamToSync((Stream)args[0], 0L, ftp, null, "/UndefinedName", 0L, -1L, asyncOp);
                    return ConvertDataHelper.GetUniqueFileName(ftp.lastResponse.Description);
                case AsyncMethod.ProcessPath:
                    ftp.ProcessPathSync((string)args[0], asyncOp);
                    return null;
                case AsyncMethod.GetStatus:
                    return ftp.GetStatusSync(asyncOp);
                case AsyncMethod.CopyBetweenServers:
                    // A static call: args[0] is the other Ftp instance and is passed after ftp.
                    CopyBetweenServersSync((string)args[1], (string)args[2], ftp, (Ftp)args[0], asyncOp);
                    return null;
                default:
                    // An unknown id fails fast instead of returning null.
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "Ftp"));
            }
        }

        #region "Upload"
        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AppendFileAsync' and @overload=4 ]/*" />
        public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            // Offset 0 and length -1 are the same pair that the unique-file cases in
            // InvokeAsyncMethod pass.
            return AppendFileAsync(sourceStream, remotePath, 0, -1, callback, userState);
        }

        /// <event cref="AppendFileCompleted">
        /// Occurs when an asynchronous AppendFileAsync operation completes. 
        /// </event>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Occurs when an asynchronous AppendFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> AppendFileCompleted;

        /// <summary>
        /// Raises the <see cref="AppendFileCompleted"/> event.
        /// </summary>
        /// <param name="sender">Indicates the object who raised the event.</param>
        /// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{Int64}"/> that contains the event data. </param>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnAppendFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // The null check skips raising the event when it has no subscribers.
            if (AppendFileCompleted != null) 
                AppendFileCompleted(sender, e);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AppendFileAsync' and @overload=6 ]/*" />
        public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, object userState = null)
        {
            // With no callback, completion raises AppendFileCompleted.
            return AppendFileAsync(sourceStream, remotePath, OnAppendFileCompleted, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AppendFileAsync' and @overload=5 ]/*" />
        public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, long length,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            // Only the length is given, so reading starts at offset 0 of the stream.
            return AppendFileAsync(sourceStream, remotePath, 0, length, callback, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AppendFileAsync' and @overload=7 ]/*" />
        public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, long length, object userState = null)
        {
            // Default-handler form of the length-limited stream append.
            return AppendFileAsync(sourceStream, remotePath, length, OnAppendFileCompleted, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AppendFileAsync' and @overload=9 ]/*" />
        public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, long localOffset, long length, object userState = null)
        {
            // Default-handler form taking both the offset and the length.
            return AppendFileAsync(sourceStream, remotePath, localOffset, length, OnAppendFileCompleted, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AppendFileAsync' and @overload=2 ]/*" />
        public Task<long> AppendFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            // The local-file form uses the same 0 and -1 defaults as the stream form.
            return AppendFileAsync(localPath, remotePath, 0, -1, callback, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AppendFileAsync' and @overload=3 ]/*" />
        public Task<long> AppendFileAsync(string localPath, string remotePath, object userState = null)
        {
            // With no callback, completion raises AppendFileCompleted.
            return AppendFileAsync(localPath, remotePath, OnAppendFileCompleted, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AppendFileAsync' and @overload=6 ]/*" />
        public Task<long> AppendFileAsync(string localPath, string remotePath, long localOffset, long length, object userState = null)
        {
            // Default-handler form of the local-file append with offset and length.
            return AppendFileAsync(localPath, remotePath, localOffset, length, OnAppendFileCompleted, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AuthenticateAsync' and @overload=3 ]/*" />
        public Task AuthenticateAsync(string userName, string password,
            AsyncCompletedEventHandler callback, object userState = null)
        {
            // The account argument is passed as null when the caller gives only a user name and
            // password.
            return AuthenticateAsync(userName, password, null, callback, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AuthenticateAsync' and @overload=6 ]/*" />
        public Task AuthenticateAsync(string userName, string password, object userState = null)
        {
            // With no callback, completion raises AuthenticateCompleted.
            return AuthenticateAsync(userName, password, OnAuthenticateCompleted, userState);
        }

        /// <include file="Common/Documentation.xml" path="documentation/methods[@name='AuthenticateAsync' and @overload=7 ]/*" />
        public Task AuthenticateAsync(string userName, string password, string account, object userState = null)
        {
            // Same as above, but with the caller's account passed on.
            return AuthenticateAsync(userName, password, account, OnAuthenticateCompleted, userState);
        }

        /// <event cref="AuthenticateCompleted">Occurs when an asynchronous AuthenticateAsync operation completes.</event>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous AuthenticateAsync operation completes.")]
        public event AsyncCompletedEventHandler AuthenticateCompleted;
        
        /// <summary>
        /// Default completion callback for the AuthenticateAsync overloads that take no handler.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Raised only when there is at least one subscriber.
            if (AuthenticateCompleted != null) 
                AuthenticateCompleted(sender, e);
        }
        #endregion
    }
}
