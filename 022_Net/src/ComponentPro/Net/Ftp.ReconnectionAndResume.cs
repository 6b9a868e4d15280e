using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net {
	#region Ftp

	/// <summary>
	/// Allows you to transfer files and directories directly from your application using FTP/SSL.
	/// </summary>
	public partial class Ftp : FileSystem, IRemoteFileSystem {

        #region Events

        #region Reconnecting

        /// <summary>
        /// Occurs when the file system has encountered an error and trying to reconnect to the server.
        /// </summary>
        [Description("Occurs when the file system has encountered an error and trying to reconnect to the server.")]
        public event ReconnectingEventHandler Reconnecting {
            add { u += value; }
            remove { u -= value; }
        }

        /// <summary>
        /// Raises the <see cref="E:Reconnecting"/> event. 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ReconnectingEventArgs"/> instance containing the event data.</param>
        protected internal virtual void OnReconnecting(Object sender, ReconnectingEventArgs e) {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            ReconnectingEventHandler handler = u;
            if (handler != null) {
                // if async.
                if (e.AsyncOp == null) {
                    handler(sender, e);
                } else {
                    // Invoke the event handler on the correct thread. 
                    e.AsyncOp.SynchronizationContext.Send(delegate { handler(sender, e); }, null);
                }
            }
        }

        #endregion

        #region Reconnected

        /// <summary>
        /// Occurs when the file system encountered an error and reconnected to the server.
        /// </summary>
        [Description("Occurs when the file system encountered an error and reconnected to the server.")]
        public event ReconnectedEventHandler Reconnected {
            add { v += value; }
            remove { v -= value; }
        }

        /// <summary>
        /// Raises the <see cref="E:Reconnected"/> event. 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ReconnectedEventArgs"/> instance containing the event data.</param>
        protected internal virtual void OnReconnected(Object sender, ReconnectedEventArgs e) {
            // The delegate is copied to a local first, so a concurrent unsubscribe cannot null it
            // between the check and the call.
            ReconnectedEventHandler handler = v;
            if (handler != null) {
                // if async.
                if (e.AsyncOp == null) {
                    handler(sender, e);
                } else {
                    // Invoke the event handler on the correct thread. 
                    e.AsyncOp.SynchronizationContext.Send(delegate { handler(sender, e); }, null);
                }
            }
        }

        #endregion

        #endregion

        #region Methods

        #region IsFatalError

        /// <summary>
        /// Returns a value indicating whether the specified <see cref="Exception"/> was caused by a fatal exception.
        /// </summary>
        /// <param name="ex">The <see cref="Exception"/> to check.</param>
        /// <returns></returns>
        public bool IsFatalError(Exception ex) {
            // The public check delegates to the private overload, which first raises
            // ReconnectionErrorChecking.
            return IsFatalError(ex, c_BMB);
        }

        #endregion

        #region EncounteredFatalError

        /// <summary>
        /// Gets a value indicating whether the component has encountered a fatal error.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EncounteredFatalError {
            get { return c_O2K; }
        }

        #endregion

        #region IsFatalError

        /// <summary>
        /// Returns a value indicating whether the specified <see cref="Exception"/> was caused by a fatal exception.
        /// </summary>
        /// <param name="ex">The <see cref="Exception"/> to check.</param>
        /// <param name="asyncOp">The asynchronous operation.</param>
        /// <returns></returns>
        private bool IsFatalError(Exception ex, AsyncOperation asyncOp) {
            // allow user to change the value if he desires.
            ReconnectionErrorCheckingEventArgs e = new ReconnectionErrorCheckingEventArgs(c_BMB, ex);
            OnReconnectionErrorChecking(this, e);
            switch (e.ReconnectionRequired) {
                case OptionValue.False:
                    return false;

                case OptionValue.True:
                    return true;
            }
            
            // get the innermost exception.
            while (ex.InnerException != null) {
                ex = ex.InnerException;
            }

            SocketException se = ex as SocketException;
            if (se != null) {
                return true;
            }
            InvalidOperationException ioe = ex as InvalidOperationException;
            if (ioe != null) {
                return true;
            }
            AuthenticationException ae = ex as AuthenticationException;
            if (ae != null) {
                return true;
            }
            FtpException fe = ex as FtpException;
            if (fe != null) {
                // FTP reply 421 means the service is closing the control connection, 425 means a
                // data connection could not be opened, and 426 means the connection closed and the
                // transfer was aborted. All three, together with a timeout or closed-connection
                // status, are treated as needing a reconnect.
                if (fe.Status == FtpExceptionStatus.Timeout
                    || fe.Status == FtpExceptionStatus.ConnectionClosed
                    || (fe.Response != null 
                            && (fe.Response.Code == 421 
                                    || fe.Response.Code == 425 
                                    || fe.Response.Code == 426))) {
                        return true;
                }
            }

            // This is the last check, made only after none of the exception types above matched.
            if (c_S2K.IsFatalError(ex)) {
                return true;
            }

            // Anything not recognised above is not fatal, so the retry wrappers rethrow it
            // unchanged.
            return false;
        }

        #endregion
        
        #region DoReconnect

        private void DoReconnect(Exception ex, AsyncOperation asyncOp) {
            int count = 1;
            // The directory is read once, before the loop. Every successful attempt then restores
            // the directory that was current before the first disconnect.
            string currentDirectory = c_X2K;
            while (true) {
                // throw error if canceling.
                ReconnectingEventArgs e = new ReconnectingEventArgs(asyncOp, ex, count, false, 0);
                // Reconnecting is raised before any waiting. A handler that sets Cancel stops
                // reconnection at once, and the original exception is thrown.
                OnReconnecting(this, e);
                if (e.Cancel) {
                    XTrace.WriteLine(this, TraceEventType.Stop, "Info", "Reconnection canceled. Error: " + ex.Message);
                    throw ex;
                }

                XTrace.WriteLine(this, TraceEventType.Error, "Info", "Connection to the server has been lost");

                // wait a little if time between the last failure was less than ReconnectionFailureDelay.
                int lastRetryTime = Environment.TickCount;
                // Environment.TickCount counts milliseconds and wraps around. The default
                // unchecked int subtraction still gives the right interval across a wrap, for
                // intervals under about 24.9 days. A wait happens only when the last recorded
                // failure was at most ReconnectionFailureDelay ms ago.
                if ((lastRetryTime - c_L2K <= this.ReconnectionFailureDelay)) {
                    XTrace.WriteLine(this, TraceEventType.Stop, "Info", string.Format("Waiting for {0} seconds to reconnect...", (float)ReconnectionFailureDelay / (float)1000));

                    int waitingTime;
                    // This polls every 50 ms rather than sleeping the whole delay in one call, so
                    // a cancellation, or a Reconnecting handler setting Cancel, takes effect
                    // within about 50 ms. Each poll raises Reconnecting again with the time waited
                    // so far.
                    while ((waitingTime = (Environment.TickCount - lastRetryTime)) < ReconnectionFailureDelay) {
                        // throw error if canceling.
                        if (IsCancelling()) {
                            XTrace.WriteLine(this, TraceEventType.Stop, "Info", "Reconnection canceled. Error: " + ex.Message);
                            throw ex;
                        }
                        Thread.Sleep(50);

                        e = new ReconnectingEventArgs(asyncOp, ex, count, true, waitingTime);
						OnReconnecting(this, e); 
                        if (e.Cancel) {
                            XTrace.WriteLine(this, TraceEventType.Stop, "Info", "Reconnection canceled. Error: " + ex.Message);
                            throw ex;
                        }
                    }
                }
                // Cancellation is checked once more after the wait, because the wait loop is
                // skipped when no delay is due.
                if (IsCancelling()) {
                    XTrace.WriteLine(this, TraceEventType.Stop, "Info", "Reconnection canceled. Error: " + ex.Message);
                    throw ex;
                }

				XTrace.WriteLine(this, TraceEventType.Stop, "Info", "Trying to reconnect...");
                
                // disconnect.
                DoDisconnect(DisconnectOption.CloseControlAndDataSocket, asyncOp);
                try {
                    ((IRemoteFileSystem)this).Connect(((IRemoteFileSystem)this).GetConnectionParameters());
                    ((IRemoteFileSystem)this).Authenticate(((IRemoteFileSystem)this).GetAuthenticationParameters());
                } catch (Exception ex2) {
                    UpdateLastFailureTime();
                    count++;
                    // count starts at 1 and goes up before this test. With ReconnectionMaxRetries
                    // = 3, failures raise it to 2, 3 and then 4, so the third failed attempt ends
                    // the loop. A failure that IsFatalError does not treat as fatal ends it at
                    // once, however many retries are left.
                    if (count > this.ReconnectionMaxRetries || !IsFatalError(ex2, asyncOp)) {
                        // This set happens before the rethrow, so the EncounteredFatalError
                        // property reports true once reconnection has given up.
                        c_O2K = true;
                        XTrace.WriteLine(this, TraceEventType.Error, "Info", "Reconnection fails. Error: " + ex2.Message);
                        throw;
                    }
                    // A failed attempt goes back to the top, where Reconnecting is raised again
                    // and the failure-delay check runs against the time UpdateLastFailureTime just
                    // recorded.
                    continue;
                }
                break;
            }

            // set current directory.
            if (currentDirectory != null) {
                // Restoring the directory is best effort. A failure here is swallowed, so the
                // reconnect still counts as successful and Reconnected is still raised.
                try {
                    SetWorkingDirectoryCore(currentDirectory, asyncOp);
                } catch { }
            }

            // throw reconnected event.
            ReconnectedEventArgs args = new ReconnectedEventArgs(asyncOp, ex, count);
            OnReconnected(this, args);
        }

        #endregion

        #region DoTransferFile

        /// <summary>
        /// Transfers a file, reconnecting to the server when a fatal error occurs.
        /// </summary>
        /// <param name="sourcePath">The path of a remote source file.</param>
        /// <param name="progressItem">Describes the transferring process of the current file.</param>
        /// <param name="asyncOp">The asynchronous operation.</param>
        internal override void DoTransferFile(String sourcePath, ProgressFileItem progressItem, AsyncOperation asyncOp) {
            // ReconnectionMaxRetries of 0 turns off reconnection. The core operation runs once,
            // and any exception goes straight to the caller.
            if (ReconnectionMaxRetries == 0) {
                TransferFileCore(sourcePath, progressItem, asyncOp);
                return;
            }

            while (true) {
                try {
                    TransferFileCore(sourcePath, progressItem, asyncOp);
                } catch (Exception ex) {
                    // Non-fatal errors are rethrown unchanged. Fatal ones reconnect and repeat the
                    // whole operation. The loop ends only on success or when DoReconnect throws
                    // after giving up or being cancelled.
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }                

        }

        #endregion
        
        #region DoSetWorkingDirectory

        internal override void DoSetWorkingDirectory(String actualSourcePath, AsyncOperation asyncOp) {
            // With no retries allowed, the directory change runs once without the reconnect loop.
            if (ReconnectionMaxRetries == 0) {
                SetWorkingDirectoryCore(actualSourcePath, asyncOp);
                return;
            }

            while (true) {
                try {
                    SetWorkingDirectoryCore(actualSourcePath, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }
        }

        #endregion
                
        #region DoDirectoryExists

        internal override bool DoDirectoryExists(String actualSourcePath, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                return DirectoryExistsCore(actualSourcePath, asyncOp);
            }

            // The return inside try leaves the loop on success. Only a fatal error followed by a
            // successful reconnect loops again.
            while (true) {
                try {
                    return DirectoryExistsCore(actualSourcePath, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
            }
        }

        #endregion

        #region DoFileExists

        internal override bool DoFileExists(String actualSourcePath, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                return FileExistsCore(actualSourcePath, asyncOp);
            }
            
            // The pattern is the same as DoDirectoryExists: success returns from inside the loop,
            // and a fatal error reconnects and retries.
            while (true) {
                try {
                    return FileExistsCore(actualSourcePath, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
            }
        }

        #endregion

        #region DoCreateDirectory

        internal override void DoCreateDirectory(String actualSourcePath, ProgressFileItem progressItem, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                CreateDirectoryCore(actualSourcePath, progressItem, asyncOp);
                return;
            }

            while (true) {
                try {
                    CreateDirectoryCore(actualSourcePath, progressItem, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);

                    // After a reconnect, the directory may already have been created before the
                    // connection dropped. If it exists, the operation counts as done and is not
                    // repeated.
                    if (DirectoryExistsCore(actualSourcePath, asyncOp)) {
                        break;
                    }

                    continue;
                }
                break;
            }
        }

        #endregion

        #region DoChangeAttributes

        internal override void DoChangeAttributes(String actualSourcePath, ProgressFileItem progressItem, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                ChangeAttributesCore(actualSourcePath, progressItem, asyncOp);
                return;
            }

            while (true) {
                try {
                    ChangeAttributesCore(actualSourcePath, progressItem, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);

                    // After a reconnect, the file's existence does not show whether the attributes
                    // were applied, so ChangeAttributesCore is run again.
                    continue;
                }
                break;
            }
        }

        #endregion

        #region DoGetFileInfo

        internal override AbstractFileInfo DoGetFileInfo(string actualSourcePath, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                return GetFileInfoCore(actualSourcePath, asyncOp);
            }

            // fileInfo is assigned only on the successful path that reaches break, so it is always
            // set by the return.
            AbstractFileInfo fileInfo;
            while (true) {
                try {
                    fileInfo = GetFileInfoCore(actualSourcePath, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }

            return fileInfo;
        }

        #endregion

        #region DoGetFileLastWriteTime

        internal override DateTime DoGetFileLastWriteTime(String actualSourcePath, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                return GetFileLastWriteTimeCore(actualSourcePath, asyncOp);
            }

            DateTime lastWriteTime;
            while (true) {
                try {
                    lastWriteTime = GetFileLastWriteTimeCore(actualSourcePath, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }

            return lastWriteTime;
        }

        #endregion

        #region DoSetFileLastWriteTime

        internal override void DoSetFileLastWriteTime(String actualSourcePath, DateTime value, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                SetFileLastWriteTimeCore(actualSourcePath, value, asyncOp);
                return;
            }

            while (true) {
                try {
                    SetFileLastWriteTimeCore(actualSourcePath, value, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }
        }

        #endregion

        #region DoGetFileSize

        internal override long DoGetFileSize(String actualSourcePath, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                return GetFileSizeCore(actualSourcePath, asyncOp);
            }

            // fileSize is set only by a successful call. Every failure either rethrows or loops.
            long fileSize;
            while (true) {
                try {
                    fileSize = GetFileSizeCore(actualSourcePath, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }

            return fileSize;
        }

        #endregion

        #region DoListDir

        internal override FileInfoCollection DoListDir(String actualSourcePath, SearchCondition searchCondition, bool fileOnly, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                return ListDirCore(actualSourcePath, searchCondition, fileOnly, asyncOp);
            }

            FileInfoCollection fileInfos;
            while (true) {
                try {
                    fileInfos = ListDirCore(actualSourcePath, searchCondition, fileOnly, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }

            return fileInfos;
        }

        #endregion

        #region DoRename

        internal override void DoRename(String sourcePath, String targetPath, ProgressFileItem progressItem, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                RenameCore(sourcePath, targetPath, progressItem, asyncOp);
                return;
            }

            // The whole rename is retried after a reconnect. There is no check of whether the
            // first attempt already took effect.
            while (true) {
                try {
                    RenameCore(sourcePath, targetPath, progressItem, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }
        }

        #endregion

        #region DoExecTransferOperation

        internal override long DoExecTransferOperation(bool IsUpload, ProgressFileItem progressItem, Stream srcStream, AsyncOperation asyncOp) {
            // With no retries allowed, there is no offset recovery, and a failure leaves the
            // transfer where it stopped.
            if (ReconnectionMaxRetries == 0) {
                return ExecTransferOperationCore(IsUpload, progressItem, srcStream, asyncOp);
            }

            long currentRemoteFileSize, packetSize;
            long returnValue;
            while (true) {
                try {
                    returnValue = ExecTransferOperationCore(IsUpload, progressItem, srcStream, asyncOp);
                }
                catch (Exception ex) {

                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }

                    DoReconnect(ex, asyncOp);

                    // flush datastream.
                    if (srcStream != null) {
                        try {
                            srcStream.Flush();
                        }
                        catch { }
                    }

                    // get file size on the remote server.
                    try {
                        // The size is asked of the destination's own file system. Its
                        // DoGetFileSize does its own reconnect-and-retry when it is this class.
                        currentRemoteFileSize = progressItem.DestinationFileInfo.FileSystem.DoGetFileSize(progressItem.DestinationFileInfo.FullName, asyncOp);
                    } catch {
                        // When the remote size cannot be read, the offsets stay where they were.
                        // The bytes counted by the failed attempt are taken back out of the
                        // totals, and the transfer is retried from the same offsets.
                        progressItem.TransferStatistics.TotalBytesTransferred -= progressItem.BytesTransferred;
                        progressItem.BytesTransferred = 0;
                        continue;
                    }
                    // The server's file size shows how far the failed attempt really got. For
                    // example, DestinationOffset 1000 and a remote size of 1500 give packetSize
                    // 500, so both offsets move to 1500. If BytesTransferred had counted 800,
                    // TotalBytesTransferred changes by 500 - 800 = -300. Only bytes that reached
                    // the server stay counted.
                    packetSize = currentRemoteFileSize - progressItem.DestinationOffset;
                    progressItem.DestinationOffset += packetSize;
                    progressItem.SourceOffset += packetSize;
                    progressItem.TransferStatistics.TotalBytesTransferred += packetSize - progressItem.BytesTransferred;
                    progressItem.BytesTransferred = 0;
                    continue;
                }
                break;
            }

            return returnValue;
        }

        #endregion
        #region DoTransferMemory
        internal override long DoTransferMemory(ProgressFileItem progressItem, Stream srcStream, AsyncOperation asyncOp) {
            // With no retries allowed, the stream position is not recorded and the transfer runs
            // once.
            if (ReconnectionMaxRetries == 0) {
                return TransferMemoryCore(progressItem, srcStream, asyncOp);
            }

            long sourcePos, currentRemoteFileSize;
            long packetSize, returnValue;
            while (true) {

                // get datastream position.
                if (srcStream != null && srcStream.CanSeek) {
                    sourcePos = srcStream.Position;
                }
                else {
                    sourcePos = -1;
                }
                try {
                    returnValue = TransferMemoryCore(progressItem, srcStream, asyncOp);
                }
                catch (Exception ex) {

                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }

                    DoReconnect(ex, asyncOp);

                    // get file size on the remote server.
                    try {
                        // Unlike DoExecTransferOperation, this asks this connection directly
                        // through GetFileSizeCore. That call has no retry wrapper, and its failure
                        // is handled by the catch below.
                        currentRemoteFileSize = GetFileSizeCore(progressItem.DestinationFileInfo.FullName, asyncOp);
                    } catch {
                        // Without a remote size, the stream is rewound to where the attempt
                        // started, so the same data is sent again.
                        if (sourcePos != -1) {
                            srcStream.Position = sourcePos;
                        }
                        progressItem.TransferStatistics.TotalBytesTransferred -= progressItem.BytesTransferred;
                        progressItem.BytesTransferred = 0;
                        continue;
                    }
                    packetSize = currentRemoteFileSize - progressItem.DestinationOffset;
                    if (sourcePos != -1) {
                        // The stream moves forward by the bytes the server already holds. For
                        // example, sourcePos 200 and packetSize 300 put the next read at 500.
                        srcStream.Position = sourcePos + packetSize;
                    }
                    progressItem.DestinationOffset += packetSize;
                    progressItem.SourceOffset += packetSize;
                    progressItem.TransferStatistics.TotalBytesTransferred += packetSize - progressItem.BytesTransferred;
                    progressItem.BytesTransferred = 0;
                    continue;
                }
                break;
            }
            return returnValue;
        }
        #endregion

        #region DoGetWorkingDirectory

        internal override string DoGetWorkingDirectory(AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                return GetWorkingDirectoryCore(asyncOp);
            }

            string workingDirectory;
            while (true) {
                try {
                    workingDirectory = GetWorkingDirectoryCore(asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }

            return workingDirectory;
        }

        #endregion

        #region DelegateExecCommandWithRetries

        /// <summary>
        /// Each command runs again in full after a reconnect, so a command that had already reached
        /// the server may be executed twice.
        /// </summary>
        private void DelegateExecCommandWithRetries(String command, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                DelegateExecCommand(command, asyncOp);
                return;
            }

            while (true) {
                try {
                    DelegateExecCommand(command, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }
        }

        #endregion

        #region DelegateExecFileCommandWithRetries

        private void DelegateExecFileCommandWithRetries(String remotePath, String argument, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                DelegateExecFileCommand(remotePath, argument, asyncOp);
                return;
            }

            while (true) {
                try {
                    DelegateExecFileCommand(remotePath, argument, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }
        }

        #endregion

        #region DelegateFileInfoListFormatterWithRetries

        private string[] DelegateFileInfoListFormatterWithRetries(String actualSourcePath, FtpListingCommand cmd, SearchCondition searchCondition, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                return DelegateFileInfoListFormatter(actualSourcePath, cmd, searchCondition, asyncOp);
            }

            string[] fileList;
            while (true) {
                try {
                    fileList = DelegateFileInfoListFormatter(actualSourcePath, cmd, searchCondition, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }

            return fileList;
        }

        #endregion
        
        #region DoComputeFileChecksum

        /// <summary>
        /// The checksum is recomputed from scratch after a reconnect over the same startRange and
        /// endRange.
        /// </summary>
        internal override string DoComputeFileChecksum(FileChecksumType checksumType, String sourcePath, long startRange, long endRange, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                return ComputeFileChecksumCore(checksumType, sourcePath, startRange, endRange, asyncOp);
            }

            String checksumString;
            while (true) {
                try {
                    checksumString = ComputeFileChecksumCore(checksumType, sourcePath, startRange, endRange, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }

            return checksumString;
        }

        #endregion

        #region DelegateExecSiteCommandWithRetries

        private FtpResponse DelegateExecSiteCommandWithRetries(String command, AsyncOperation asyncOp) {
            if (ReconnectionMaxRetries == 0) {
                return DelegateExecSiteCommand(command, asyncOp);
            }

            FtpResponse response;
            while (true) {
                try {
                    response = DelegateExecSiteCommand(command, asyncOp);
                } catch (Exception ex) {
                    if (!IsFatalError(ex, asyncOp)) {
                        throw;
                    }
                    // try reconnect.
                    DoReconnect(ex, asyncOp);
                    continue;
                }
                break;
            }

            return response;
        }

        #endregion

        #region R0

        #region ResumeUploadFile

        /// <summary>
        /// Synchronously resume uploads a from stream <paramref name="sourceStream"/> to the remote location specified by <paramref name="remotePath"/>.
        /// </summary>
        /// <param name="sourceStream">A <see cref="System.IO.Stream"/> object from which to read the file data.</param>
        /// <param name="remotePath">The path of the remote target file.</param>
        /// <returns>The total number of bytes transferred.</returns>
        public long ResumeUploadFile(Stream sourceStream, String remotePath) {
            // The stream is checked here because the overload it calls gets it without a path to
            // validate.
            if (sourceStream == null) {
                throw new ArgumentNullException("sourceStream");
            }

            return ResumeUploadFile(sourceStream, this, remotePath, c_BMB);
        }

        /// <summary>
        /// Synchronously resume uploads the file specified by <paramref name="localPath"/> to the remote location specified by <paramref name="remotePath"/>.
        /// </summary>
        /// <param name="localPath">The path of the local source file.</param>
        /// <param name="remotePath">The path of the remote target file.</param>
        /// <returns>The total number of bytes transferred.</returns>
        public long ResumeUploadFile(String localPath, String remotePath) {
            ValidateRemotePath(remotePath, "remotePath");
            long totalBytesTransferred;
            // The local side is a fresh DiskFileSystem. The out total from ResumeTransferFile is
            // discarded, and only its return value is passed back.
            return ResumeTransferFile(new DiskFileSystem(), null, localPath, this, remotePath, out totalBytesTransferred, c_BMB);
        }

        #endregion

        #region ResumeDownloadFile

        /// <summary>
        /// Synchronously resume downloads the file specified by <paramref name="remotePath"/> to the local location specified by <paramref name="localPath"/>.
        /// </summary>
        /// <param name="remotePath">The path of the remote source file.</param>
        /// <param name="localPath">The path of the local target file.</param>
        /// <returns>The total number of bytes transferred.</returns>
        public long ResumeDownloadFile(String remotePath, String localPath) {
            long remoteSize;
            return ResumeDownloadFile(remotePath, localPath, out remoteSize);
        }

        /// <summary>
        /// Synchronously resume downloads the file specified by <paramref name="remotePath"/> to the local location specified by <paramref name="localPath"/>.
        /// </summary>
        /// <param name="remotePath">The path of the remote source file.</param>
        /// <param name="localPath">The path of the local target file.</param>
        /// <param name="remoteSize">Size of source file in remote server.</param>
        /// <returns>The total number of bytes transferred.</returns>
        public long ResumeDownloadFile(String remotePath, String localPath, out long remoteSize) {
            // Here the direction is reversed: this connection is the source, and a new
            // DiskFileSystem is the target.
            return ResumeTransferFile(this, null, remotePath, new DiskFileSystem(), localPath, out remoteSize, c_BMB);
        }

        #endregion

        #endregion

        #region R1

        #region ResumeUploadFileAsync

        #region ResumeUploadFileCompleted

        /// <summary>
        /// Occurs when an asynchronous <see cref="ResumeUploadFileAsync(Stream, String)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ResumeUploadFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> ResumeUploadFileCompleted {
            add { w += value; }
            remove { w -= value; }
        }

        /// <summary>
        /// Raises the <see cref="E:ResumeUploadFileCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ExtendedAsyncCompletedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnResumeUploadFileCompleted(Object sender, ExtendedAsyncCompletedEventArgs<long> e) {
            ExtendedAsyncCompletedEventHandler<long> handler = w;
            if (handler != null) {
                handler(sender, e);
            }
        }

        #endregion

        /// <summary>
        /// Asynchronously resume uploads from the specified source stream <paramref name="sourceStream"/> to the specified remote taget path <paramref name="remotePath"/>. 
        /// </summary>
        /// <param name="sourceStream">A <see cref="System.IO.Stream"/> object from which to read the file data.</param>
        /// <param name="remotePath">The path of the remote file.</param>
        /// <param name="callback">An optional <see cref="Action{Task}"/> callback delegate to be called when asynchronous operation is completed. The delegate will be called when an Exception is thrown, the async operation is canceled, or the async operation is completed successfully.</param>
        /// <param name="userToken">A user supplied token to be included in the event arguments of the Completed event.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task{T}"/> object whose <see cref="System.Threading.Tasks.Task{T}.Result"/> property gets set with the total number of bytes transferred.</returns>
        /// <remarks>The <paramref name="callback"/> will be executed at least once. If the operation finishes while the task is being started, then it will be executed synchronously. If the operation is still ongoing when the task is started, then it will be executed asynchronously once the operation ends.</remarks>
        public Task<long> ResumeUploadFileAsync(Stream sourceStream, String remotePath, ExtendedAsyncCompletedEventHandler<long> callback, Object userToken) {
            if (sourceStream == null) {
                throw new ArgumentNullException("sourceStream");
            }
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            // Both paths are validated before the task is created, so bad arguments throw
            // synchronously instead of faulting the task. The object array must keep the order
            // that operation 4 of ExecuteAsyncMethod reads.
            return AsyncOperationExecuter.CreateTask<long>(this, callback, userToken,
                ExecuteAsyncMethod, 4, new object[] { sourceStream, remotePath });
        }

        /// <summary>
        /// Asynchronously resume uploads from the specified source stream <paramref name="sourceStream"/> to the specified remote taget path <paramref name="remotePath"/>. 
        /// </summary>
        /// <param name="sourceStream">A <see cref="System.IO.Stream"/> object from which to read the file data.</param>
        /// <param name="remotePath">The path of the remote file.</param>
        /// <param name="userToken">A user supplied token to be included in the event arguments of the Completed event.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task{T}"/> object whose <see cref="System.Threading.Tasks.Task{T}.Result"/> property gets set with the total number of bytes transferred.</returns>
        public Task<long> ResumeUploadFileAsync(Stream sourceStream, String remotePath, Object userToken) {
            // Omitting the callback routes completion through OnResumeUploadFileCompleted, which
            // raises the ResumeUploadFileCompleted event.
            return ResumeUploadFileAsync(sourceStream, remotePath, OnResumeUploadFileCompleted, userToken);
        }

        /// <summary>
        /// Asynchronously resume uploads from the specified source stream <paramref name="sourceStream"/> to the specified remote taget path <paramref name="remotePath"/>. 
        /// </summary>
        /// <param name="sourceStream">A <see cref="System.IO.Stream"/> object from which to read the file data.</param>
        /// <param name="remotePath">The path of the remote file.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task{T}"/> object whose <see cref="System.Threading.Tasks.Task{T}.Result"/> property gets set with the total number of bytes transferred.</returns>
        public Task<long> ResumeUploadFileAsync(Stream sourceStream, String remotePath) {
            return ResumeUploadFileAsync(sourceStream, remotePath, OnResumeUploadFileCompleted, null);
        }

        /// <summary>
        /// Asynchronously resume uploads the local file specified by <paramref name="localPath"/> to the remote location specified by <paramref name="remotePath"/>. 
        /// </summary>
        /// <param name="localPath">The path of the local source file.</param>
        /// <param name="remotePath">The path of the remote file.</param>
        /// <param name="callback">An optional <see cref="Action{Task}"/> callback delegate to be called when asynchronous operation is completed. The delegate will be called when an Exception is thrown, the async operation is canceled, or the async operation is completed successfully.</param>
        /// <param name="userToken">A user supplied token to be included in the event arguments of the Completed event.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task{T}"/> object whose <see cref="System.Threading.Tasks.Task{T}.Result"/> property gets set with the total number of bytes transferred.</returns>
        /// <remarks>The <paramref name="callback"/> will be executed at least once. If the operation finishes while the task is being started, then it will be executed synchronously. If the operation is still ongoing when the task is started, then it will be executed asynchronously once the operation ends.</remarks>
        public Task<long> ResumeUploadFileAsync(String localPath, String remotePath, ExtendedAsyncCompletedEventHandler<long> callback, Object userToken) {
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            // The argument order here is local path first, then remote path, for operation 3.
            return AsyncOperationExecuter.CreateTask<long>(this, callback, userToken, 
                ExecuteAsyncMethod, 3, new object[] { localPath, remotePath });
        }

        /// <summary>
        /// Asynchronously resume uploads the local file specified by <paramref name="localPath"/> to the remote location specified by <paramref name="remotePath"/>. 
        /// </summary>
        /// <param name="localPath">The path of the local source file.</param>
        /// <param name="remotePath">The path of the remote file.</param>
        /// <param name="userToken">A user supplied token to be included in the event arguments of the Completed event.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task{T}"/> object whose <see cref="System.Threading.Tasks.Task{T}.Result"/> property gets set with the total number of bytes transferred.</returns>
        public Task<long> ResumeUploadFileAsync(String localPath, String remotePath, Object userToken) {
            return ResumeUploadFileAsync(localPath, remotePath, OnResumeUploadFileCompleted, userToken);
        }

        /// <summary>
        /// Asynchronously resume uploads the local file specified by <paramref name="localPath"/> to the remote location specified by <paramref name="remotePath"/>. 
        /// </summary>
        /// <param name="localPath">The path of the local source file.</param>
        /// <param name="remotePath">The path of the remote file.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task{T}"/> object whose <see cref="System.Threading.Tasks.Task{T}.Result"/> property gets set with the total number of bytes transferred.</returns>
        public Task<long> ResumeUploadFileAsync(String localPath, String remotePath) {
            return ResumeUploadFileAsync(localPath, remotePath,  OnResumeUploadFileCompleted, null);
        }

        #endregion

        #region ResumeDownloadFileAsync

        #region ResumeDownloadFileCompleted

        /// <summary>
        /// Occurs when an asynchronous <see cref="ResumeDownloadFileAsync(String, String)"/> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ResumeDownloadFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> ResumeDownloadFileCompleted {
            add { x += value; }
            remove { x -= value; }
        }

        /// <summary>
        /// Raises the <see cref="E:ResumeDownloadFileCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ExtendedAsyncCompletedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnResumeDownloadFileCompleted(Object sender, ExtendedAsyncCompletedEventArgs<long> e) {
            ExtendedAsyncCompletedEventHandler<long> handler = x;
            if (handler != null) {
                handler(sender, e);
            }
        }

        #endregion

        /// <summary>
        /// Asynchronously resume downloads a remote source file and saves it as a local path. 
        /// </summary>
        /// <param name="remotePath">The path of the remote file.</param>
        /// <param name="localPath">The path of the local file.</param>
        /// <param name="callback">An optional <see cref="Action{Task}"/> callback delegate to be called when asynchronous operation is completed. The delegate will be called when an Exception is thrown, the async operation is canceled, or the async operation is completed successfully.</param>
        /// <param name="userToken">A user supplied token to be included in the event arguments of the Completed event.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task{T}"/> object whose <see cref="System.Threading.Tasks.Task{T}.Result"/> property gets set with the total number of bytes transferred.</returns>
        /// <remarks>The <paramref name="callback"/> will be executed at least once. If the operation finishes while the task is being started, then it will be executed synchronously. If the operation is still ongoing when the task is started, then it will be executed asynchronously once the operation ends.</remarks>
        public Task<long> ResumeDownloadFileAsync(String remotePath, String localPath, ExtendedAsyncCompletedEventHandler<long> callback, Object userToken) {
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            // The argument order here is remote path first, then local path, for operation 5.
            return AsyncOperationExecuter.CreateTask<long>(this, callback, userToken, 
                ExecuteAsyncMethod, 5, new object[] { remotePath, localPath });
        }

        /// <summary>
        /// Asynchronously resume downloads a remote source file and saves it as a local path. 
        /// </summary>
        /// <param name="localPath">The path of the local file.</param>
        /// <param name="remotePath">The path of the remote file.</param>
        /// <param name="userToken">A user supplied token to be included in the event arguments of the Completed event.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task{T}"/> object whose <see cref="System.Threading.Tasks.Task{T}.Result"/> property gets set with the total number of bytes transferred.</returns>
        public Task<long> ResumeDownloadFileAsync(String localPath, String remotePath, Object userToken) {
            // Omitting the callback routes completion through OnResumeDownloadFileCompleted, which
            // raises ResumeDownloadFileCompleted.
            return ResumeDownloadFileAsync(remotePath, localPath, OnResumeDownloadFileCompleted, userToken);
        }

        /// <summary>
        /// Asynchronously resume downloads a remote source file and saves it as a local path. 
        /// </summary>
        /// <param name="localPath">The path of the local file.</param>
        /// <param name="remotePath">The path of the remote file.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task{T}"/> object whose <see cref="System.Threading.Tasks.Task{T}.Result"/> property gets set with the total number of bytes transferred.</returns>
        public Task<long> ResumeDownloadFileAsync(String localPath, String remotePath) {
            return ResumeDownloadFileAsync(remotePath, localPath, OnResumeDownloadFileCompleted, null);
        }

        #endregion

        #endregion

        #region OtherMethods

        private void ValidateParameters(string remotePath, string localPath, long remoteOffset, long localOffset, long length) {
            FileSystemPath.ValidateLocalPath(remotePath, "remotePath");
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            // A negative remote offset is rejected here. localOffset and length are checked
            // together by ArgumentValidator.
            if (remoteOffset < 0) {
                throw new System.ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            ArgumentValidator.ValidateNonNegativeValue(localOffset, "localOffset", length, "length");
        }
        #endregion

        #endregion
    }
    #endregion

}
