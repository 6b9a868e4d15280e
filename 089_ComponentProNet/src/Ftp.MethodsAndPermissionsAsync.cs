/*
 * Drives FTP control-connection commands for one client: changing and caching the working
 * directory, reading and setting file times, deleting, appending, unique uploads, flushing pending
 * replies, measuring server clock skew and changing permissions with SITE CHMOD. Most command
 * methods share one pattern: call c_SSE, call c_ZSE, send with c_GUE, read the reply with c_UUE,
 * pass any exception to c_JHA and rethrow it, and call c_TSE in a finally block. The public
 * methods validate their arguments first and then hand off to internal c_ methods. The permission
 * operations also have Task-returning forms that queue work through AsyncHelper.c_WHA and report
 * completion through the two events declared here.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.ComponentModel;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net.Security;
using ComponentPro.IO.Net;
using ComponentPro.Diagnostics;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net {
	public partial class Ftp : ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem, ComponentPro.IO.IFileSystem, IDisposable {
        
        #region Events
        /// <summary>
        /// Handlers are stored in the field ag without a lock.
        /// </summary>
        [Description("Occurs after a SetFilePermissionsAsync call has been completed.")]
        public event AsyncCompletedEventHandler SetFilePermissionsCompleted {
            // Lock-free add: combine into a new delegate, then publish it only if ag still holds
            // the value that was read. If another thread changed ag in between, CompareExchange
            // returns that newer value and the loop retries with it, so no concurrent subscription
            // is lost.
            add {
                AsyncCompletedEventHandler h = this.ag;
                AsyncCompletedEventHandler h2;
                do {
                    h2 = h;
                    AsyncCompletedEventHandler h3 = (AsyncCompletedEventHandler)Delegate.Combine(h2, value);
                    h = Interlocked.CompareExchange(ref this.ag, h3, h2);
                } while (h != h2);
            }
            // Same compare-and-swap loop as add, using Delegate.Remove; removing a handler that is
            // not subscribed leaves the list unchanged.
            remove {
                AsyncCompletedEventHandler h = this.ag;
                AsyncCompletedEventHandler h2;
                do {
                    h2 = h;
                    AsyncCompletedEventHandler h3 = (AsyncCompletedEventHandler)Delegate.Remove(h2, value);
                    h = Interlocked.CompareExchange(ref this.ag, h3, h2);
                } while (h != h2);
            }
        }
        protected virtual void OnSetFilePermissionsCompleted(object sender, AsyncCompletedEventArgs e) {
            // Reading ag once into a local means the null check and the call use the same
            // delegate, even if another thread unsubscribes in between.
            AsyncCompletedEventHandler h = this.ag;
            if (h != null) {
                h(sender, e);
            }
        }
        
        [Description("Occurs after a SetMultipleFilesPermissionsAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> SetMultipleFilesPermissionsCompleted {
            add {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> h = this.ah;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> h2;
                do {
                    h2 = h;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> h3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(h2, value);
                    h = Interlocked.CompareExchange(ref this.ah, h3, h2);
                } while (h != h2);
            }
            remove {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> h = this.ah;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> h2;
                do {
                    h2 = h;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> h3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(h2, value);
                    h = Interlocked.CompareExchange(ref this.ah, h3, h2);
                } while (h != h2);
            }
        }
        protected virtual void OnSetMultipleFilesPermissionsCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> h = this.ah;
            if (h != null) {
                h(sender, e);
            }
        }
        #endregion
        #region FTP Commands
        /// <summary>
        /// Sets a remote file's modification time. When both c_GSE and c_HSE have bit 4 set, it
        /// sends MFMT with the time in UTC. Otherwise it uses the MDTM write form and, where MLST
        /// is usable, reads the time back and corrects it.
        /// </summary>
        internal void c_E5E(string path, DateTime lastWriteTime, AsyncOperation asyncOperation) {
            c_SSE();
            try {
                try {
                    c_ZSE();
                    // Rebuilding the DateTime drops sub-second ticks and keeps Kind, because the
                    // yyyyMMddHHmmss format cannot carry fractions. For example, 10:15:30.750
                    // becomes 10:15:30.
                    lastWriteTime = new DateTime(lastWriteTime.Year, lastWriteTime.Month, lastWriteTime.Day, lastWriteTime.Hour, lastWriteTime.Minute, lastWriteTime.Second, lastWriteTime.Kind);

                    string format = "yyyyMMddHHmmss";
                    FtpResponse response;
                    if (((long)c_FSE.c_GSE & (long)c_FSE.c_HSE & 4) != 0) {
                        c_GUE("MFMT " + lastWriteTime.ToUniversalTime().ToString(format) + " " + path, asyncOperation);
                        response = c_UUE(2, asyncOperation);
                    }
                    else {
                        // Read the current time first; FtpParser.c_UZE must accept the reply
                        // before any write is tried. The parsed value itself is discarded.
                        c_GUE("MDTM " + path, asyncOperation);
                        response = c_UUE(2, asyncOperation);
                        FtpParser.c_UZE(response.RawResponse);
                        // The MDTM write form sends lastWriteTime as it is, with no UTC
                        // conversion, unlike the MFMT branch.
                        c_GUE("MDTM " + lastWriteTime.ToString(format) + " " + path, asyncOperation);
                        response = c_UUE(0, asyncOperation);
                        // c_UUE is given 0 here, so the reply group is checked by hand, and any
                        // non-2xx reply is reported as unsupported.
                        if (response.Group != 2)
                            throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, response);

                        // Same test c_L5E uses to choose MLST. The time is read back to see how
                        // the server interpreted the MDTM value.
                        if (c_ESE && !c_V2E) {
                            c_GUE("MLST " + c_HZE(path), asyncOperation);
                            response = c_UUE(2, asyncOperation);
                            DateTime dateTime = c_H5E(response);
                            TimeSpan difference = lastWriteTime - dateTime;
                            // Drift of up to one minute is accepted. Larger drift is treated as a
                            // fixed offset and sent once more. Example: wanted 10:00, server shows
                            // 08:00, difference +2h, so 12:00 is sent, and the server lands on
                            // 10:00 if it shifts by the same amount again.
                            if (System.Math.Abs(difference.TotalMinutes) > 1) {
                                //correct the error.
                                lastWriteTime += difference;
                                c_GUE("MDTM " + lastWriteTime.ToString(format) + " " + path, asyncOperation);
                                response = c_UUE(0, asyncOperation);
                                if (response.Group != 2)
                                    throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, response);
                            }    
                        }
                        
                    }
                }
                catch (Exception e) {
                    c_JHA(e);
                    throw;
                }
            }
            finally {
                c_TSE();
            }
        }
        /// <summary>
        /// Extracts one line from an MLST reply with FtpParser.c_OZE and returns its last-write
        /// time. The line is parsed first as a machine-processing listing entry, then through
        /// FtpListParser.c_J5E. If neither yields an item, it throws "Invalid item format.".
        /// </summary>
        private DateTime c_H5E(FtpResponse response) {
            string line = FtpParser.c_OZE(response.RawResponse);
            FtpFileInfo info = FtpFileInfo.Parse(this, line, FtpListingCommand.MachineProcessingList);
            if (info == null)
                info = FtpListParser.c_J5E(this, line, true);
            if (info == null)
                throw new FtpException("Invalid item format.", FtpExceptionStatus.UnknownError, response);
            return info.LastWriteTime;
        }
        /// <summary>
        /// Sends one command and reads its reply with c_UUE(2, ...), wrapped in the shared
        /// c_SSE/c_ZSE/c_JHA/c_TSE pattern. Most single-command operations below go through it.
        /// </summary>
        private FtpResponse c_K4E(string command, AsyncOperation asyncOperation) {
            c_SSE();
            try {
                c_ZSE();
                c_GUE(command, asyncOperation);
                return c_UUE(2, asyncOperation);
            }
            catch (Exception e) {
                c_JHA(e);
                throw;
            }
            finally {
                c_TSE();
            }
        }
        public void KeepAlive() {
            // Sends NOOP through c_P1E; the reply is ignored.
            c_P1E("NOOP", c_B3A);
        }

        public string GetSystemName() {
            // The raw SYST reply is reduced to the system name by FtpParser.c_Q1E.
            string systemName = c_P1E("SYST", c_B3A).RawResponse;
            return FtpParser.c_Q1E(systemName);
        }
        public string Site(string command) {
            ParameterValidator.ValidateNotEmpty(command, "command");
            // The command text is sent after "SITE " unchanged, and the full raw reply text is
            // returned without any check of its code.
            return c_P1E("SITE " + command, c_B3A).RawResponse;
        }
        public override void SetCurrentDirectory(string path) {
            FileSystemPath.ValidateRemotePathCanBeEmpty(path, "path");
            c_YDA(path, c_B3A);
        }
        /// <summary>
        /// Changes the server's working directory and keeps c_YTE as a cached copy of it. Null in
        /// c_YTE means unknown. The cache is updated from the requested path only when the new
        /// directory can be derived locally; otherwise it is cleared, so that c_P5E asks the server
        /// next time.
        /// </summary>
        internal void c_M5E(string path, AsyncOperation asyncOperation) {
            // Asking for the cached directory sends nothing.
            if (path == c_YTE)
                return;
            // With c_F2E set, trailing separators are trimmed, so "/pub/" becomes "/pub". The
            // length check keeps a lone "/" intact.
            if (c_F2E && path.Length > 1)
                path = path.TrimEnd(FileSystemPath.DefaultDirectorySeparators);
            // An empty path sends a bare CWD; the server picks the directory, so the cache is cleared.
            if (path.Length == 0) {
                c_K4E("CWD", asyncOperation);
                c_YTE = null;
                return;
            }
            if (path.IndexOfAny(FileSystemPath.c_GCA) >= 0)
                throw new ArgumentException("Illegal characters in path.", "path");
            // "." means the current directory, so neither the server nor the cache changes.
            if (path != ".") {
                if (path == "..") {
                    c_K4E("CDUP", asyncOperation);
                    // CDUP moves to the parent, which can be computed from the cache only when
                    // c_F2E is set and the cache is known. For example, "/a/b" becomes the result
                    // of GetDirectoryName, typically "/a".
                    if (c_F2E && c_YTE != null)
                        c_YTE = GetDirectoryName(c_YTE);
                    else
                        c_YTE = null;
                }
                else {
                    // The command text is built by c_B0E. A rooted path becomes the cache
                    // directly; a relative one is combined with the cache when c_F2E allows it.
                    c_K4E(c_B0E(path), asyncOperation);
                    if (IsPathRooted(path))
                        c_YTE = path;
                    else if (c_F2E && c_YTE != null)
                        c_YTE = CombinePath(c_YTE, path);
                    else
                        c_YTE = null;
                }
            }
        }
        public override DateTime GetLastWriteTime(string path) {
            FileSystemPath.ValidateRemotePath(path, "path");
            return c_EEA(path, c_FAA);
        }
        /// <summary>
        /// Reads a file's modification time. It uses MLST when c_ESE is set and c_V2E is not,
        /// parsing the reply through c_H5E; otherwise it uses MDTM, parsed by FtpParser.c_UZE.
        /// </summary>
        internal DateTime c_L5E(string path, AsyncOperation asyncOperation) {
            path = c_MZE(path);
            bool useMLST = c_ESE && !c_V2E;
            FtpResponse response = c_K4E((useMLST ? "MLST " : "MDTM ") + c_HZE(path), asyncOperation);

            // The try covers only parsing. c_K4E already reports its own send and receive failures
            // through c_JHA.
            try {
                if (useMLST)
                    return c_H5E(response);
                else
                    return FtpParser.c_UZE(response.RawResponse);
            }
            catch (Exception e) {
                c_JHA(e);
                throw;
            }
        }
        public string UploadUniqueFile(Stream sourceStream) {
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream");
            // c_H1E is set to the command verb just before the shared transfer routine runs, as
            // the APPE overloads also do.
            c_H1E = "STOU";
            c_QGA(sourceStream, 0, this, null, "/UndefinedName", 0, -1, c_FAA);
            // After the transfer, the description of the reply stored in c_T1E is parsed by
            // FtpParser.c_E1E, and the result is returned as the uploaded file's name.
            FtpResponse cmdResponse = c_T1E;
            return FtpParser.c_E1E(cmdResponse.Description);
        }
        public string UploadUniqueFile(string localPath) {
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            c_H1E = "STOU";
            // Same flow as the stream overload, with a DiskFileSystem reading the local file as
            // the source.
            new DiskFileSystem().c_WAA(null, localPath, 0, this, null, "/UndefinedName", 0, -1, c_FAA);
            FtpResponse cmdResponse = c_T1E;
            return FtpParser.c_E1E(cmdResponse.Description);
        }
        public override void DeleteFile(string path) {
            FileSystemPath.ValidateRemotePath(path, "path");
            c_OAA(path, null, c_FAA);
        }
        internal void c_O5E(string path, ProgressFileItem item, AsyncOperation asyncOperation) {
            // Sends DELE for the path after c_MZE has processed it. The item argument is not used
            // here.
            c_K4E("DELE " + c_MZE(path), asyncOperation);
        }
        public override string GetCurrentDirectory() {
            return c_XDA(c_FAA);
        }
        /// <summary>
        /// Returns the cached directory when there is one; otherwise it sends PWD and caches the
        /// parsed result.
        /// </summary>
        internal string c_P5E(AsyncOperation asyncOperation) {
            if (c_YTE != null)
                return c_YTE;
            FtpResponse response = c_K4E("PWD", asyncOperation);
            // A 230 reply to PWD is taken to mean no directory name is available, so an empty
            // string is returned and nothing is cached.
            if (response.Code == 230)
                return string.Empty;
            var fineName = FtpParser.c_A0E(response.RawResponse);
            // A reply that FtpParser.c_A0E cannot parse raises InvalidResponse and leaves the
            // cache untouched.
            if (fineName == null)
                throw new FtpException(string.Format(CultureInfo.InvariantCulture, "Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse);
            c_YTE = fineName;
            return fineName;
        }
        public override void DeleteDirectory(string path) {
            FileSystemPath.ValidateRemotePath(path, "path");
            c_NAA(path, null, c_FAA);
        }
        internal void c_Q5E(string path, ProgressFileItem item, AsyncOperation asyncOperation) {
            c_K4E("RMD " + c_MZE(path), asyncOperation);
        }
        /// <summary>
        /// Shorter overloads default to local offset 0 and length -1.
        /// </summary>
        public long AppendFile(Stream sourceStream, string remotePath) {
            return AppendFile(sourceStream, remotePath, 0, -1);
        }
        public long AppendFile(string localPath, string remotePath) {
            return AppendFile(localPath, remotePath, 0, -1);
        }
        public long AppendFile(Stream sourceStream, string remotePath, long length) {
            return AppendFile(sourceStream, remotePath, 0, length);
        }
        public long AppendFile(string localPath, string remotePath, long localOffset, long length) {
            ParameterValidator.ValidateLengthParameters(localOffset, "localOffset", length, "length");
            FileSystemPath.ValidateRemotePath(localPath, "localPath");
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            // c_H1E is set to APPE right before the transfer, the same way the unique-upload
            // methods set STOU.
            c_H1E = "APPE";
            return new DiskFileSystem().c_WAA(null, localPath, localOffset, this, null, remotePath, 0, length, c_FAA);
        }
        public long AppendFile(Stream sourceStream, string remotePath, long localOffset, long length) {
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream");
            ParameterValidator.ValidateLengthParameters(localOffset, "localOffset", length, "length");
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            c_H1E = "APPE";
            return c_QGA(sourceStream, localOffset, this, null, remotePath, 0, length, c_FAA);
        }
        /// <summary>
        /// The timeout is in milliseconds, because c_S5E multiplies it by 1000 for Socket.Poll,
        /// which takes microseconds. For example, 500 waits up to 500000 µs. Negative values are
        /// rejected; null is returned when no reply arrives.
        /// </summary>
        public FtpResponse Flush(int timeout) {
            if (timeout < 0)
                throw new ArgumentOutOfRangeException("timeout", timeout, "Argument is out of range of valid values.");
            return c_K1E(timeout, c_FAA);
        }
        private FtpResponse c_K1E(int timeout, AsyncOperation asyncOperation) {
            c_SSE();
            try {
                c_ZSE();
                return c_S5E(timeout, asyncOperation);
            }
            catch (Exception e) {
                c_JHA(e);
                throw;
            }
            finally {
                c_TSE();
            }
        }
        /// <summary>
        /// Drains a pending reply from the control socket according to c_KWA. Busy only checks
        /// whether data is already waiting. Stopping and KeepAlive are first switched to Idle. Any
        /// other state except Idle throws.
        /// </summary>
        private FtpResponse c_S5E(int timeout, AsyncOperation asyncOperation) {
            Socket socket = c_CTE.c_FXE;
            switch (c_KWA) {
                case RemoteFileSystemState.Busy:
                    // Polling with 1 µs is effectively non-blocking, so a busy connection with
                    // nothing waiting returns null at once.
                    if (!socket.Poll(1, System.Net.Sockets.SelectMode.SelectRead))
                        return null;
                    break;

                case RemoteFileSystemState.Stopping:
                    c_T8A(RemoteFileSystemState.Idle, asyncOperation);
                    break;

                case RemoteFileSystemState.KeepAlive:
                    c_T8A(RemoteFileSystemState.Idle, asyncOperation);
                    break;

                case RemoteFileSystemState.Idle:
                    break;

                default:
                    throw new InvalidOperationException(String.Format("Cannot flush control connection because the Ftp object is in '{0}' state.", c_KWA.ToString().ToLower()));
            }
            // The non-busy states wait up to the timeout. If nothing arrives, the state is set to
            // Busy, so a later Flush takes the quick poll path.
            if (c_KWA != RemoteFileSystemState.Busy && !socket.Poll(timeout * 1000, System.Net.Sockets.SelectMode.SelectRead)) {
                this.c_T8A(RemoteFileSystemState.Busy, asyncOperation);
                return null;
            }
            FtpResponse response = c_UUE(0, asyncOperation);
            // A 1xx or 3xx reply is not final, so one more reply is read and returned. A 2xx, 4xx
            // or 5xx reply is returned as it is.
            if (response.Group != 1 && response.Group != 3)
                return response;
            return c_UUE(0, asyncOperation);
        }
        public override string ToString() {
            return String.Format("Ftp: {0}, Thread Id: {1}", base.UniqueId, base.ThreadId);
        }
        /// <summary>
        /// Unlike most command methods here, failures are not passed to c_JHA; only c_TSE in
        /// finally is guaranteed.
        /// </summary>
        public void SetActiveTransferType(FileTransferType transferType) {
            c_SSE();
            try {
                c_ZSE();
                c_ZUE(transferType, c_FAA);
            }
            finally {
                c_TSE();
            }
        }
        public TimeSpan GetServerTimeDifference() {
            return c_J1E(c_FAA);
        }
        /// <summary>
        /// Measures the server's clock offset by uploading an empty temporary file, reading its
        /// time with MDTM and subtracting it from the local time taken just before the request.
        /// Example: local 14:00:05 minus server 12:00:00 gives 02:00:05.
        /// </summary>
        private TimeSpan c_J1E(AsyncOperation asyncOperation) {
            c_ZSE();
            string path = Path.GetTempFileName();
            StreamWriter writer = new StreamWriter(path, true);
            c_TUB(TraceEventType.Verbose, TraceDirection.Undefined, "This is a temp file uploaded by the UltimateFtp component\r\nThe file is used to compute the time difference between this server and a client PC and should be deleted within seconds.\r\nThe user who uploaded it was ", c_J6B, " at ", DateTime.Now.ToLongTimeString(), " (client time).");
            writer.Close();
            // RestoreFileProperties is turned off for the upload, and the saved value is put back
            // in the outer finally.
            bool flag = RestoreFileProperties;
            TimeSpan result;
            try {
                RestoreFileProperties = false;
                string fileName = Path.GetFileName(path);
                // UploadFile and the later DeleteFile are public calls made outside the
                // c_SSE/c_TSE pair; only the MDTM exchange sits inside its own pair.
                UploadFile(path, fileName);
                try {
                    c_SSE();
                    DateTime now = DateTime.Now;
                    c_GUE("MDTM " + fileName, asyncOperation);
                    FtpResponse response = c_UUE(2, asyncOperation);
                    DateTime time2 = FtpParser.c_UZE(response.RawResponse);
                    result = now - time2;
                }
                finally {
                    c_TSE();
                    // The remote temp file is deleted after c_TSE, whether or not the MDTM reply
                    // parsed.
                    DeleteFile(fileName);
                }
            }
            catch {
                // Any failure, including a failed upload or parse, is reported as one "Operation
                // is not supported" FtpException, and the inner exception is lost.
                throw new FtpException("Operation is not supported", FtpExceptionStatus.OperationFailed);
            }
            finally {
                // The local temp file is deleted here even when the upload failed.
                File.Delete(path);
                RestoreFileProperties = flag;
            }
            return result;
        }
        //SetFilePermissions
        public void SetFilePermissions(string remotePath, string permissions) {
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            ParameterValidator.ValidateNotEmpty(permissions, "permissions");
            c_M1E(remotePath, permissions, c_FAA);
        }

        //SetFilePermissions
        public void SetFilePermissions(string remotePath, FtpFilePermissions permissions) {
            // Numeric permissions are sent as octal text; for example, 493 becomes "755".
            this.SetFilePermissions(remotePath, Convert.ToString((uint)permissions, 8));
        }
        public void SetFilePermissions(string remotePath, int permissions) {
            this.SetFilePermissions(remotePath, Convert.ToString(permissions, 8));
        }
        /// <summary>
        /// Sends SITE CHMOD with the permission text and path unchanged. Any reply outside the 2xx
        /// group is reported as an unsupported operation.
        /// </summary>
        private void c_Z5E(string remotePath, string permissions, AsyncOperation asyncOperation) {
            this.c_SSE();
            try {
                try {
                    this.c_ZSE();
                    this.c_GUE("SITE CHMOD " + permissions + " " + remotePath, asyncOperation);
                    if (this.c_UUE(0, asyncOperation).Group != 2)
                    {
                        throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed);
                    }
                }catch (Exception e) {
                    this.c_JHA(e);
                    throw;
                }
            }
            finally {
                this.c_TSE();
            }
        }
        //SetMultipleFilesPermissions
        public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, FtpFilePermissions permissions, RecursionMode recursive, SearchCondition searchCondition) {
            // The enum goes through the int overload, which converts it to octal text.
            int i = (int)permissions;
            return SetMultipleFilesPermissions(remotePath, i, recursive, searchCondition);
        }
        public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, string permissions, RecursionMode recursive, SearchCondition searchCondition) {
            return SetMultipleFilesPermissions(remotePath, permissions, false, recursive, searchCondition);
        }
        public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, int permissions, RecursionMode recursive, SearchCondition searchCondition) {
            return SetMultipleFilesPermissions(remotePath, Convert.ToString(permissions,8), false, recursive, searchCondition);
        }
        public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, string permissions, bool buildTree, RecursionMode recursive, SearchCondition searchCondition) {
            return SetMultipleFilesPermissions(remotePath, null, permissions, buildTree, recursive, searchCondition);
        }
        /// <summary>
        /// Shared argument check for the sync and async multi-file forms. A null remotePath is
        /// allowed only when filesToSet is given; a non-null remotePath may be empty. Permissions
        /// must not be empty in either case.
        /// </summary>
        private void c_A6E(string remotePath, IEnumerable filesToSet, string permissions) {
            if (remotePath == null) {
                if (filesToSet == null)
                    throw new ArgumentException("No directory path or files specified to set permissions.");
            }
            else
                FileSystemPath.ValidateRemotePathCanBeEmpty(remotePath, "remotePath");
            ParameterValidator.ValidateNotEmpty(permissions, "permissions");
        }
        public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, IEnumerable filesToSet, string permissions, bool buildTree, RecursionMode recursive, SearchCondition searchCondition) {
            c_A6E(remotePath, filesToSet, permissions);
            // The synchronous path always skips symlinks, starts at level 0 and passes isAsync as
            // false.
            return c_L1E(remotePath, filesToSet, permissions, buildTree, recursive, searchCondition, SymlinksResolveAction.Skip, 0, false, c_FAA);
        }
        /// <summary>
        /// Packs the options, builds one c_HQ processor for the permission text and passes that
        /// same object as all three processor arguments to c_MJA, with FileOperation.SetPermissions
        /// and ProcessingType.All.
        /// </summary>
        private FileSystemTransferStatistics c_L1E(string remotePath, IEnumerable filesToSet, string permissions, bool buildTree, RecursionMode recursive, SearchCondition searchCondition, SymlinksResolveAction symlinksResolveAction, int initialLevel, bool isAsync, AsyncOperation asyncOperation) {
            MultiFileOperationOptions options = new MultiFileOperationOptions(buildTree, recursive, searchCondition, symlinksResolveAction);
            c_HQ processor = new c_HQ(permissions, true, asyncOperation, this, null);
            return c_MJA(FileOperation.SetPermissions, this, remotePath, filesToSet, options, initialLevel, isAsync, processor, processor, processor, ProcessingType.All, asyncOperation);
        }
        #endregion
    #region Async Methods
    //Set-File-Permissions
    public Task SetFilePermissionsAsync(string remotePath, FtpFilePermissions permissions, AsyncCompletedEventHandler callback, object userState) {
        // Converts the enum to octal text, as the synchronous form does, before using the string
        // overload.
        return this.SetFilePermissionsAsync(remotePath, Convert.ToString((int)permissions, 8), callback, userState);
    }
    public Task SetFilePermissionsAsync(string remotePath, FtpFilePermissions permissions, object userState) {
        // Overloads without a callback use OnSetFilePermissionsCompleted, so completion is
        // reported through the SetFilePermissionsCompleted event.
        return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), userState);
    }
    public Task SetFilePermissionsAsync(string remotePath, FtpFilePermissions permissions) {
        return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), null);
    }

    public Task SetFilePermissionsAsync(string remotePath, int permissions, AsyncCompletedEventHandler callback, object userState) {
        return this.SetFilePermissionsAsync(remotePath, Convert.ToString((int)permissions, 8), callback, userState);
    }
    public Task SetFilePermissionsAsync(string remotePath, int permissions, object userState) {
        return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), userState);
    }
    public Task SetFilePermissionsAsync(string remotePath, int permissions) {
        return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), null);
    }
    /// <summary>
    /// Arguments are validated before the work is queued, so invalid input throws from this call
    /// rather than inside the returned Task.
    /// </summary>
    public Task SetFilePermissionsAsync(string remotePath, string permissions, AsyncCompletedEventHandler callback, object userState) {
        FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
        ParameterValidator.ValidateNotEmpty(permissions, "permissions");
        // c_LHA, the number 7 and the argument array, in the order remotePath then permissions,
        // are handed to AsyncHelper.c_WHA, which returns the Task.
        return AsyncHelper.c_WHA(this, callback, userState, new AsyncFileSystemMethod(c_LHA), 7, new object[]{remotePath, permissions});
    }
    public Task SetFilePermissionsAsync(string remotePath, string permissions, object userState) {
        return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), userState);
    }
    public Task SetFilePermissionsAsync(string remotePath, string permissions) {
        return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), null);
    }
    //SetMultipleFilesPermissions
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, FtpFilePermissions permissions, RecursionMode recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
        // Enum and int overloads pass no file list and buildTree false, and convert permissions to
        // octal text.
        return this.SetMultipleFilesPermissionsAsync(remotePath, null, Convert.ToString((int)permissions, 8), false, recursive, searchCondition, callback, userState);
    }
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, FtpFilePermissions permissions, RecursionMode recursive, SearchCondition searchCondition, object userState)
    {
        // Without a callback, completion is reported through the
        // SetMultipleFilesPermissionsCompleted event.
        return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), userState);
    }
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, FtpFilePermissions permissions, RecursionMode recursive, SearchCondition searchCondition) {
        return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), null);
    }

    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, int permissions, RecursionMode recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
        return this.SetMultipleFilesPermissionsAsync(remotePath, null, Convert.ToString((int)permissions, 8), false, recursive, searchCondition, callback, userState);
    }
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, int permissions, RecursionMode recursive, SearchCondition searchCondition, object userState) {
        return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), userState);
    }
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, int permissions, RecursionMode recursive, SearchCondition searchCondition) {
        return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), null);
    }

    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, IEnumerable filesToSet, string permissions, bool buildTree, RecursionMode recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
        // Same argument rules as the synchronous form, checked before queueing so errors throw
        // from this call.
        c_A6E(remotePath, filesToSet, permissions);
        // The argument array carries SymlinksResolveAction.Skip, matching the synchronous path,
        // and goes to c_WHA with the number 8.
        return AsyncHelper.c_WHA<FileSystemTransferStatistics>(this, callback, userState, new AsyncFileSystemMethod(c_LHA), 8, new object[]{remotePath, filesToSet, permissions, buildTree, recursive, searchCondition, SymlinksResolveAction.Skip});
    }
    public Task SetMultipleFilesPermissionsAsync(string remotePath, IEnumerable filesToSet, string permissions, bool buildTree, RecursionMode recursive, SearchCondition searchCondition, object userState) {
        // These overloads return the typed Task as a plain Task, so the statistics can be read
        // only from the completion event.
        return this.SetMultipleFilesPermissionsAsync(remotePath, filesToSet, permissions, buildTree, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), userState);
    }
    public Task SetMultipleFilesPermissionsAsync(string remotePath, IEnumerable filesToSet, string permissions, bool buildTree, RecursionMode recursive, SearchCondition searchCondition) {
        return this.SetMultipleFilesPermissionsAsync(remotePath, filesToSet, permissions, buildTree, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), null);
    }
    #endregion
}
}
