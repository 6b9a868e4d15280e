/*
 * Adds automatic reconnection to the SFTP client's synchronous operations and provides the public
 * upload, download and resume entry points. Each ...Sync wrapper calls its low-level counterpart.
 * When ReconnectionMaxRetries is nonzero, a thrown exception goes to HandleReconnecting, which
 * first asks ReconnectionErrorChecking subscribers and then inspects the innermost exception type.
 * A reconnectable error sends control to HandleReconnection, which raises Reconnecting, waits if
 * needed, connects and authenticates again, restores the working directory, raises Reconnected,
 * and then the wrapper reissues the call. Transfer wrappers also rebase offsets and byte counters
 * on the destination's real length so a retry continues where data stopped. The event accessors
 * use lock-free compare-and-swap loops instead of locks.
 */
namespace ComponentPro.Net
{
    using ComponentPro;
    using ComponentPro.Diagnostics;
    using ComponentPro.IO;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class Sftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
    {
        /// <summary>
        /// Raised by HandleReconnecting before its built-in rules run; a subscriber that sets
        /// ReconnectionRequired to Yes or No decides the outcome outright.
        /// </summary>
        public event EventHandler<ReconnectionErrorCheckingEventArgs> ReconnectionErrorChecking
        {
            // Lock-free add: combine the handler with a snapshot of the field, then publish the
            // result only if the field still holds that snapshot.
            add
            {
                EventHandler<ReconnectionErrorCheckingEventArgs> handler2;
                EventHandler<ReconnectionErrorCheckingEventArgs> current = this._reconnectionErrorChecking;
                do
                {
                    handler2 = current;
                    EventHandler<ReconnectionErrorCheckingEventArgs> handler3 = (EventHandler<ReconnectionErrorCheckingEventArgs>)Delegate.Combine(handler2, value);
                    // CompareExchange returns the value it found in the field; if that differs
                    // from the snapshot, another thread changed the list and the loop retries with
                    // the newer value.
                    current = Interlocked.CompareExchange<EventHandler<ReconnectionErrorCheckingEventArgs>>(ref this._reconnectionErrorChecking, handler3, handler2);
                }
                while (current != handler2);
            }
            // Same compare-and-swap loop as add, using Delegate.Remove; removing a handler that is
            // not subscribed leaves the list unchanged.
            remove
            {
                EventHandler<ReconnectionErrorCheckingEventArgs> handler2;
                EventHandler<ReconnectionErrorCheckingEventArgs> current = this._reconnectionErrorChecking;
                do
                {
                    handler2 = current;
                    EventHandler<ReconnectionErrorCheckingEventArgs> handler3 = (EventHandler<ReconnectionErrorCheckingEventArgs>)Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler<ReconnectionErrorCheckingEventArgs>>(ref this._reconnectionErrorChecking, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        /// <summary>
        /// Raised by HandleReconnection once at the start of each attempt, and again on every 50 ms
        /// poll while it waits; setting Cancel on any of them stops reconnection and rethrows the
        /// original error.
        /// </summary>
        public event EventHandler<ReconnectingEventArgs> Reconnecting
        {
            add
            {
                EventHandler<ReconnectingEventArgs> handler2;
                EventHandler<ReconnectingEventArgs> current = this._reconnecting;
                do
                {
                    handler2 = current;
                    EventHandler<ReconnectingEventArgs> handler3 = (EventHandler<ReconnectingEventArgs>)Delegate.Combine(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler<ReconnectingEventArgs>>(ref this._reconnecting, handler3, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                EventHandler<ReconnectingEventArgs> handler2;
                EventHandler<ReconnectingEventArgs> current = this._reconnecting;
                do
                {
                    handler2 = current;
                    EventHandler<ReconnectingEventArgs> handler3 = (EventHandler<ReconnectingEventArgs>)Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler<ReconnectingEventArgs>>(ref this._reconnecting, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        /// <summary>
        /// Raised once, after connect and authenticate succeed and the working directory has been
        /// restored, carrying the number of the attempt that succeeded.
        /// </summary>
        public event EventHandler<ReconnectedEventArgs> Reconnected
        {
            add
            {
                EventHandler<ReconnectedEventArgs> handler2;
                EventHandler<ReconnectedEventArgs> current = this._reconnected;
                do
                {
                    handler2 = current;
                    EventHandler<ReconnectedEventArgs> handler3 = (EventHandler<ReconnectedEventArgs>)Delegate.Combine(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler<ReconnectedEventArgs>>(ref this._reconnected, handler3, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                EventHandler<ReconnectedEventArgs> handler2;
                EventHandler<ReconnectedEventArgs> current = this._reconnected;
                do
                {
                    handler2 = current;
                    EventHandler<ReconnectedEventArgs> handler3 = (EventHandler<ReconnectedEventArgs>)Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler<ReconnectedEventArgs>>(ref this._reconnected, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        /// <summary>
        /// Returns the same verdict the retry wrappers act on: true means the error is treated as a
        /// lost connection that warrants reconnecting. The event args carry no AsyncOperation here.
        /// </summary>
        public bool IsFatalError(Exception ex)
        {
            return this.HandleReconnecting(ex, null);
        }

        /// <summary>
        /// Set to true only in HandleReconnection, when retries run out or a reconnect error is not
        /// reconnectable; nothing in this file sets it back to false.
        /// </summary>
        public bool EncounteredFatalError
        {
            get
            {
                return this.encounteredFatalError;
            }
        }

        /// <summary>
        /// Classifies an error as reconnectable (true) or ordinary (false). Example: an IOException
        /// wrapping a SocketException is unwrapped to the SocketException and yields true. An
        /// SftpException with a status other than Timeout or ConnectionClosed yields false, so the
        /// wrapper rethrows it.
        /// </summary>
        private bool HandleReconnecting(Exception ex, AsyncOperation asyncOp)
        {
            ReconnectionErrorCheckingEventArgs args = new ReconnectionErrorCheckingEventArgs(asyncOp, ex);
            this.OnReconnectionErrorChecking(args);
            // Any ReconnectionRequired value other than Yes or No falls through to the built-in
            // type checks below.
            switch (args.ReconnectionRequired)
            {
                case OptionValue.Yes:
                    return true;

                case OptionValue.No:
                    return false;
            }
            // Classification uses the root cause, so wrapper exceptions from higher layers do not
            // hide a socket or protocol failure.
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            if ((ex as System.Net.Sockets.SocketException) != null)
            {
                return true;
            }
            // Any InvalidOperationException at the root counts as a lost connection.
            if ((ex as InvalidOperationException) != null)
            {
                return true;
            }
            // Only a SecureShellException flagged Fatal qualifies; non-fatal ones fall through and
            // end as false unless later checks match.
            SecureShellException item = ex as SecureShellException;
            if ((item != null) && item.Fatal)
            {
                return true;
            }
            SftpException sftpException = ex as SftpException;
            if (sftpException != null)
            {
                SftpExceptionStatus status = sftpException.Status;
                switch (status)
                {
                    case SftpExceptionStatus.Timeout:
                    case SftpExceptionStatus.ConnectionClosed:
                        return true;
                }
            }
            // Everything else is an ordinary operation failure that the wrappers rethrow
            // unchanged.
            return false;
        }

        /// <summary>
        /// Repeats reconnect attempts until one succeeds or the code gives up. retryCount starts at
        /// 1 and grows with each failed attempt. Example: with ReconnectionMaxRetries = 3, attempts
        /// run with counts 1, 2 and 3. The third failure makes the count 4, which is greater than
        /// 3, so that attempt's exception propagates. Cancellation instead rethrows the original
        /// ex.
        /// </summary>
        private void HandleReconnection(Exception ex, AsyncOperation asyncOp)
        {
            int retryCount = 1;
            // Saved before reconnecting so the session can be returned to the same directory once
            // the new connection is authenticated.
            string text = this.currentDirectory;
            while (true)
            {
                ReconnectingEventArgs e = new ReconnectingEventArgs(asyncOp, ex, retryCount, false, 0);
                this.OnReconnecting(e);
                if (e.Cancel)
                {
                    this.WriteTrace(TraceEventType.Information, TraceCategory.General, "Reconnection canceled. Error: " + ex.Message);
                    throw ex;
                }
                this.WriteTrace(TraceEventType.Error, TraceCategory.General, "Connection to the server has been lost");
                // Start time of this attempt, used both to decide whether to wait and to measure
                // the wait.
                int startTickCount = Environment.TickCount;
                // The wait applies only when less than ReconnectionFailureDelay milliseconds have
                // passed since the tick count stored in lastReconnectionTick. Environment.TickCount wraps around, and
                // the subtraction stays correct across the wrap.
                if (startTickCount - this.lastReconnectionTick <= this.ReconnectionFailureDelay)
                {
                    // The delay is in milliseconds; dividing by 1000f gives fractional seconds for
                    // the trace, for example 2500 ms traces as 2.5.
                    this.WriteTrace(TraceEventType.Information, TraceCategory.General, $"Waiting for {this.ReconnectionFailureDelay / 1000f} seconds to reconnect...");
                    int num;
                    // Polls every 50 ms until the delay has elapsed or cancellation is requested.
                    // Each poll raises Reconnecting with true and the elapsed milliseconds, so a
                    // 5000 ms delay means about 100 events, any of which can cancel.
                    while (((num = Environment.TickCount - startTickCount) < this.ReconnectionFailureDelay) && !base.IsCanceling())
                    {
                        Thread.Sleep(0x32);
                        e = new ReconnectingEventArgs(asyncOp, ex, retryCount, true, num);
                        this.OnReconnecting(e);
                        if (e.Cancel)
                        {
                            this.WriteTrace(TraceEventType.Information, TraceCategory.General, "Reconnection canceled. Error: " + ex.Message);
                            throw ex;
                        }
                    }
                }
                // Cancellation requested during the wait, or before it, aborts with the original
                // error rather than attempting a connection.
                if (base.IsCanceling())
                {
                    this.WriteTrace(TraceEventType.Information, TraceCategory.General, "Reconnection canceled. Error: " + ex.Message);
                    throw ex;
                }
                this.WriteTrace(TraceEventType.Information, TraceCategory.General, "Trying to reconnect...");
                // Opened per attempt; the failure path closes it with FinishAsyncOp before
                // deciding whether to retry.
                this.StartAsyncOp(asyncOp, false);
                try
                {
                    ((IRemoteFileSystem)this).Connect(((IRemoteFileSystem)this).GetConnectionParameters());
                    ((IRemoteFileSystem)this).Authenticate(((IRemoteFileSystem)this).GetAuthenticationParameters());
                }
                catch (Exception exception2)
                {
                    // Closed before retryCount and the limit are checked, so a failed attempt
                    // never leaves its async operation open, whether the loop continues or throws.
                    this.FinishAsyncOp();
                    retryCount++;
                    // The new error goes through the same classification, including the
                    // ReconnectionErrorChecking event, so a subscriber can stop retries early by
                    // answering No.
                    if ((retryCount > this.ReconnectionMaxRetries) || !this.HandleReconnecting(exception2, asyncOp))
                    {
                        this.encounteredFatalError = true;
                        this.WriteTrace(TraceEventType.Error, TraceCategory.General, "Reconnection fails. Error: " + exception2.Message);
                        // Rethrows the reconnect failure, not the error that triggered
                        // reconnection; callers see why reconnecting failed.
                        throw;
                    }
                    // Starts the next attempt, which raises Reconnecting again with the higher
                    // count and may wait again.
                    continue;
                }
                break;
            }
            // Skipped when no current directory was known. A failure to restore it is swallowed so
            // that a removed directory does not undo a successful reconnection.
            if (text != null)
            {
                try
                {
                    this.SetCurrentDirectoryLowLevel(text, asyncOp);
                }
                catch
                {
                }
            }
            // retryCount here is the number of the successful attempt; 1 means the first try
            // worked.
            ReconnectedEventArgs args2 = new ReconnectedEventArgs(asyncOp, ex, retryCount);
            this.OnReconnected(args2);
        }

        /// <summary>
        /// Retry wrapper. When ReconnectionMaxRetries is 0 the call goes straight through and any
        /// error propagates as is. Otherwise a reconnectable error triggers HandleReconnection and
        /// the same call is reissued. The loop keeps no count of its own; it ends when the call
        /// returns or an exception escapes, either from the classification or from
        /// HandleReconnection giving up.
        /// </summary>
        protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                return this.CreateDirectoryLowLevel(path, item, asyncOp);
            }
            while (true)
            {
                try
                {
                    return this.CreateDirectoryLowLevel(path, item, asyncOp);
                }
                catch (Exception exception)
                {
                    if (!this.HandleReconnecting(exception, asyncOp))
                    {
                        throw;
                    }
                    this.HandleReconnection(exception, asyncOp);
                }
            }
        }

        /// <summary>
        /// Same retry pattern; break leaves the loop after success. HandleReconnection first
        /// restores the previous directory, then this call changes to the requested path.
        /// </summary>
        protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                this.SetCurrentDirectoryLowLevel(path, asyncOp);
            }
            else
            {
                while (true)
                {
                    try
                    {
                        this.SetCurrentDirectoryLowLevel(path, asyncOp);
                        break;
                    }
                    catch (Exception exception)
                    {
                        if (!this.HandleReconnecting(exception, asyncOp))
                        {
                            throw;
                        }
                        this.HandleReconnection(exception, asyncOp);
                    }
                }
            }
        }

        /// <summary>
        /// Same retry pattern; a reconnectable error while checking reissues the existence check on
        /// the new connection.
        /// </summary>
        protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                return this.FileExistsLowLevel(filePath, asyncOp);
            }
            while (true)
            {
                try
                {
                    return this.FileExistsLowLevel(filePath, asyncOp);
                }
                catch (Exception exception)
                {
                    if (!this.HandleReconnecting(exception, asyncOp))
                    {
                        throw;
                    }
                    this.HandleReconnection(exception, asyncOp);
                }
            }
        }

        /// <summary>
        /// Same retry pattern as FileExistsSync, for directories.
        /// </summary>
        protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                return this.DirectoryExistsLowLevel(path, asyncOp);
            }
            while (true)
            {
                try
                {
                    return this.DirectoryExistsLowLevel(path, asyncOp);
                }
                catch (Exception exception)
                {
                    if (!this.HandleReconnecting(exception, asyncOp))
                    {
                        throw;
                    }
                    this.HandleReconnection(exception, asyncOp);
                }
            }
        }

        /// <summary>
        /// Retry pattern with a check after reconnecting: the delete may already have taken effect
        /// on the server before the connection dropped. It is reissued only if the file still
        /// exists; otherwise the delete counts as done. Retrying blindly could fail on a missing
        /// file.
        /// </summary>
        protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                this.DeleteFileLowLevel(path, item, asyncOp);
            }
            else
            {
                while (true)
                {
                    try
                    {
                        this.DeleteFileLowLevel(path, item, asyncOp);
                        break;
                    }
                    catch (Exception exception)
                    {
                        if (!this.HandleReconnecting(exception, asyncOp))
                        {
                            throw;
                        }
                        this.HandleReconnection(exception, asyncOp);
                        // If this existence check throws, the exception leaves the method
                        // directly; it is not classified or retried.
                        if (this.FileExistsLowLevel(path, asyncOp))
                        {
                            continue;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same logic as DeleteFileSync: after reconnecting, retry only if the directory is still
        /// present.
        /// </summary>
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                this.DeleteDirectoryLowLevel(path, item, asyncOp);
            }
            else
            {
                while (true)
                {
                    try
                    {
                        this.DeleteDirectoryLowLevel(path, item, asyncOp);
                        break;
                    }
                    catch (Exception exception)
                    {
                        if (!this.HandleReconnecting(exception, asyncOp))
                        {
                            throw;
                        }
                        this.HandleReconnection(exception, asyncOp);
                        if (this.DirectoryExistsLowLevel(path, asyncOp))
                        {
                            continue;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same retry pattern; the item info is fetched again from scratch after each reconnection.
        /// </summary>
        protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                return this.GetItemInfoLowLevel(path, asyncOp);
            }
            while (true)
            {
                try
                {
                    return this.GetItemInfoLowLevel(path, asyncOp);
                }
                catch (Exception exception)
                {
                    if (!this.HandleReconnecting(exception, asyncOp))
                    {
                        throw;
                    }
                    this.HandleReconnection(exception, asyncOp);
                }
            }
        }

        /// <summary>
        /// Same retry pattern for reading the modification time.
        /// </summary>
        protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                return this.GetLastWriteTimeLowLevel(path, asyncOp);
            }
            while (true)
            {
                try
                {
                    return this.GetLastWriteTimeLowLevel(path, asyncOp);
                }
                catch (Exception exception)
                {
                    if (!this.HandleReconnecting(exception, asyncOp))
                    {
                        throw;
                    }
                    this.HandleReconnection(exception, asyncOp);
                }
            }
        }

        /// <summary>
        /// Same retry pattern; reissuing sets the same time again, which yields the same result as
        /// one call.
        /// </summary>
        protected internal override void SetLastWriteTimeSync(string path, DateTime time, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                this.SetLastWriteTimeLowLevel(path, time, asyncOp);
            }
            else
            {
                while (true)
                {
                    try
                    {
                        this.SetLastWriteTimeLowLevel(path, time, asyncOp);
                        break;
                    }
                    catch (Exception exception)
                    {
                        if (!this.HandleReconnecting(exception, asyncOp))
                        {
                            throw;
                        }
                        this.HandleReconnection(exception, asyncOp);
                    }
                }
            }
        }

        /// <summary>
        /// Same retry pattern. The upload wrapper below calls GetFileLengthLowLevel directly rather
        /// than this method.
        /// </summary>
        protected internal override long GetFileLengthSync(string path, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                return this.GetFileLengthLowLevel(path, asyncOp);
            }
            while (true)
            {
                try
                {
                    return this.GetFileLengthLowLevel(path, asyncOp);
                }
                catch (Exception exception)
                {
                    if (!this.HandleReconnecting(exception, asyncOp))
                    {
                        throw;
                    }
                    this.HandleReconnection(exception, asyncOp);
                }
            }
        }

        /// <summary>
        /// Same retry pattern; a listing cut off mid-way is discarded and the whole listing is
        /// requested again.
        /// </summary>
        protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                return this.ListDirectoryLowLevel(path, basePath, searchCondition, flags, asyncOp);
            }
            while (true)
            {
                try
                {
                    return this.ListDirectoryLowLevel(path, basePath, searchCondition, flags, asyncOp);
                }
                catch (Exception exception)
                {
                    if (!this.HandleReconnecting(exception, asyncOp))
                    {
                        throw;
                    }
                    this.HandleReconnection(exception, asyncOp);
                }
            }
        }

        /// <summary>
        /// Same retry pattern; the rename is reissued unconditionally after reconnecting, with no
        /// existence check like the delete wrappers have.
        /// </summary>
        protected internal override void RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                this.RenameLowLevel(path, newPath, item, asyncOp);
            }
            else
            {
                while (true)
                {
                    try
                    {
                        this.RenameLowLevel(path, newPath, item, asyncOp);
                        break;
                    }
                    catch (Exception exception)
                    {
                        if (!this.HandleReconnecting(exception, asyncOp))
                        {
                            throw;
                        }
                        this.HandleReconnection(exception, asyncOp);
                    }
                }
            }
        }

        /// <summary>
        /// Download retry. After reconnecting, it reads the destination's current length and moves
        /// both offsets to that point, so the next call resumes instead of restarting. Example:
        /// DestinationOffset 1000 and BytesTransferred 500 when the link dropped, destination
        /// length 1400. The delta is 400, both offsets advance by 400, and TotalBytesTransferred
        /// changes by 400 - 500 = -100, counting only bytes that actually landed.
        /// </summary>
        protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream outputStream, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                return this.TransferDataFromFileToStreamLowLevel(forComparison, currentProgressFileItem, outputStream, asyncOp);
            }
            while (true)
            {
                try
                {
                    return this.TransferDataFromFileToStreamLowLevel(forComparison, currentProgressFileItem, outputStream, asyncOp);
                }
                catch (Exception exception)
                {
                    if (!this.HandleReconnecting(exception, asyncOp))
                    {
                        throw;
                    }
                    this.HandleReconnection(exception, asyncOp);
                    // Flushed first so buffered bytes reach the destination before its length is
                    // read; flush errors are ignored because the length query decides what to
                    // keep.
                    if (outputStream != null)
                    {
                        try
                        {
                            outputStream.Flush();
                        }
                        catch
                        {
                        }
                    }
                    long length;
                    try
                    {
                        // Asked through the destination's own file system. If that is an Sftp,
                        // this file's retrying GetFileLengthSync handles it.
                        length = currentProgressFileItem.DestinationFileInfo.FileSystem.GetFileLengthSync(currentProgressFileItem.DestinationFileInfo.FullName, asyncOp);
                    }
                    catch
                    {
                        // With no known length, this attempt's counted bytes are dropped from the
                        // totals and the transfer retries from the unchanged offsets.
                        currentProgressFileItem.TransferStatistics.TotalBytesTransferred -= currentProgressFileItem.BytesTransferred;
                        currentProgressFileItem.BytesTransferred = 0L;
                        continue;
                    }
                    // Bytes that reached the destination beyond the offset this attempt started
                    // from.
                    long num3 = length - currentProgressFileItem.DestinationOffset;
                    currentProgressFileItem.DestinationOffset += num3;
                    currentProgressFileItem.SourceOffset += num3;
                    currentProgressFileItem.TransferStatistics.TotalBytesTransferred += num3 - currentProgressFileItem.BytesTransferred;
                    currentProgressFileItem.BytesTransferred = 0L;
                }
            }
        }

        /// <summary>
        /// Upload retry. The source position is recorded before each attempt so the stream can be
        /// rewound or advanced after a failure. Example: position 2000, DestinationOffset 2000,
        /// remote length 2600 after reconnecting. The delta is 600, the stream moves to 2600 and
        /// both offsets advance by 600.
        /// </summary>
        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream sourceStream, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                return this.TransferDataFromStreamToFileLowLevel(currentProgressFileItem, sourceStream, asyncOp);
            }
            while (true)
            {
                long position;
                if ((sourceStream != null) && sourceStream.CanSeek)
                {
                    position = sourceStream.Position;
                }
                else
                {
                    // -1 marks a null or non-seekable stream; its position is then never adjusted,
                    // only the offsets and counters are.
                    position = -1L;
                }
                try
                {
                    long num2 = this.TransferDataFromStreamToFileLowLevel(currentProgressFileItem, sourceStream, asyncOp);
                    return num2;
                }
                catch (Exception exception)
                {
                    if (!this.HandleReconnecting(exception, asyncOp))
                    {
                        throw;
                    }
                    this.HandleReconnection(exception, asyncOp);
                    long length;
                    try
                    {
                        length = this.GetFileLengthLowLevel(currentProgressFileItem.DestinationFileInfo.FullName, asyncOp);
                    }
                    catch
                    {
                        // Rewinds to where the attempt began, matching the unchanged offsets, so
                        // the same data is sent again.
                        if (position != -1L)
                        {
                            sourceStream.Position = position;
                        }
                        currentProgressFileItem.TransferStatistics.TotalBytesTransferred -= currentProgressFileItem.BytesTransferred;
                        currentProgressFileItem.BytesTransferred = 0L;
                        continue;
                    }
                    long num3 = length - currentProgressFileItem.DestinationOffset;
                    if (position != -1L)
                    {
                        // Skips the source past the bytes the server already holds, keeping stream
                        // position and remote offset aligned.
                        sourceStream.Position = position + num3;
                    }
                    currentProgressFileItem.DestinationOffset += num3;
                    currentProgressFileItem.SourceOffset += num3;
                    currentProgressFileItem.TransferStatistics.TotalBytesTransferred += num3 - currentProgressFileItem.BytesTransferred;
                    currentProgressFileItem.BytesTransferred = 0L;
                }
            }
        }

        /// <summary>
        /// Same retry pattern as the other wrappers, using context as the AsyncOperation.
        /// </summary>
        protected internal override string[] ListNameSync(string path, SearchCondition searchCondition, AsyncOperation context)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                return this.ListNameLowLevel(path, searchCondition, context);
            }
            while (true)
            {
                try
                {
                    return this.ListNameLowLevel(path, searchCondition, context);
                }
                catch (Exception exception)
                {
                    if (!this.HandleReconnecting(exception, context))
                    {
                        throw;
                    }
                    this.HandleReconnection(exception, context);
                }
            }
        }

        /// <summary>
        /// Same retry pattern for attribute changes; the same attributes are applied again after
        /// reconnecting.
        /// </summary>
        private void SetAttributesInternal(string path, SftpFileAttributes attributes, AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                this.SetAttributesLowLevel(path, attributes, asyncOp);
            }
            else
            {
                while (true)
                {
                    try
                    {
                        this.SetAttributesLowLevel(path, attributes, asyncOp);
                        break;
                    }
                    catch (Exception exception)
                    {
                        if (!this.HandleReconnecting(exception, asyncOp))
                        {
                            throw;
                        }
                        this.HandleReconnection(exception, asyncOp);
                    }
                }
            }
        }

        /// <summary>
        /// Same retry pattern around CloseSuperSftpLowLevel.
        /// </summary>
        internal void CloseSuperSftpSync(AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                this.CloseSuperSftpLowLevel(asyncOp);
            }
            else
            {
                while (true)
                {
                    try
                    {
                        this.CloseSuperSftpLowLevel(asyncOp);
                        break;
                    }
                    catch (Exception exception)
                    {
                        if (!this.HandleReconnecting(exception, asyncOp))
                        {
                            throw;
                        }
                        this.HandleReconnection(exception, asyncOp);
                    }
                }
            }
        }

        /// <summary>
        /// Rejects a null stream up front, then passes it with this client as the destination file
        /// system.
        /// </summary>
        public long ResumeUploadFile(Stream sourceStream, string remotePath)
        {
            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }
            return ResumeCopyFromStream(sourceStream, this, remotePath, null);
        }

        /// <summary>
        /// Only remotePath is validated here; the local file is read through a new DiskFileSystem,
        /// and the reported total size is discarded.
        /// </summary>
        public long ResumeUploadFile(string localPath, string remotePath)
        {
            base.ValidatePath(remotePath, "remotePath");
            long totalSize = 0L;
            return ResumeCopySync(new DiskFileSystem(), null, localPath, this, remotePath, out totalSize, null);
        }

        /// <summary>
        /// Convenience overload that discards the remote size.
        /// </summary>
        public long ResumeDownloadFile(string remotePath, string localPath)
        {
            long remoteSizeToUse;
            return this.ResumeDownloadFile(remotePath, localPath, out remoteSizeToUse);
        }

        /// <summary>
        /// this is the source file system and a new DiskFileSystem the destination; remoteSize
        /// receives the size ResumeCopySync reports.
        /// </summary>
        public long ResumeDownloadFile(string remotePath, string localPath, out long remoteSize)
        {
            remoteSize = 0L;
            return ResumeCopySync(this, null, remotePath, new DiskFileSystem(), localPath, out remoteSize, null);
        }

        /// <summary>
        /// Hidden from designers and IntelliSense by its attributes; raised by
        /// OnResumeUploadFileCompleted, which the Async overloads pass as their completion
        /// callback.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<long> ResumeUploadFileCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<long> handler2;
                ExtendedAsyncCompletedEventHandler<long> current = this._resumeUploadFileCompleted;
                do
                {
                    handler2 = current;
                    ExtendedAsyncCompletedEventHandler<long> handler3 = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(handler2, value);
                    current = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this._resumeUploadFileCompleted, handler3, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<long> handler2;
                ExtendedAsyncCompletedEventHandler<long> current = this._resumeUploadFileCompleted;
                do
                {
                    handler2 = current;
                    ExtendedAsyncCompletedEventHandler<long> handler3 = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this._resumeUploadFileCompleted, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnResumeUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // Copied to a local first, so a concurrent remove between the null check and the call
            // cannot null the delegate being invoked.
            ExtendedAsyncCompletedEventHandler<long> handler = this._resumeUploadFileCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Routes completion through OnResumeUploadFileCompleted, so ResumeUploadFileCompleted
        /// subscribers are notified alongside the returned Task.
        /// </summary>
        public Task<long> ResumeUploadFileAsync(Stream sourceStream, string remotePath, object userToken = null)
        {
            return this.ResumeUploadFileAsync(sourceStream, remotePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnResumeUploadFileCompleted), userToken);
        }

        /// <summary>
        /// Path-based counterpart of the stream overload, with the same completion routing.
        /// </summary>
        public Task<long> ResumeUploadFileAsync(string localPath, string remotePath, object userToken = null)
        {
            return this.ResumeUploadFileAsync(localPath, remotePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnResumeUploadFileCompleted), userToken);
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<long> ResumeDownloadFileCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<long> handler2;
                ExtendedAsyncCompletedEventHandler<long> current = this._resumeDownloadFileCompleted;
                do
                {
                    handler2 = current;
                    ExtendedAsyncCompletedEventHandler<long> handler3 = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(handler2, value);
                    current = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this._resumeDownloadFileCompleted, handler3, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<long> handler2;
                ExtendedAsyncCompletedEventHandler<long> current = this._resumeDownloadFileCompleted;
                do
                {
                    handler2 = current;
                    ExtendedAsyncCompletedEventHandler<long> handler3 = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this._resumeDownloadFileCompleted, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnResumeDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // Same snapshot-then-invoke pattern as OnResumeUploadFileCompleted.
            ExtendedAsyncCompletedEventHandler<long> handler = this._resumeDownloadFileCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Forwards localPath then remotePath in that order to the overload taking a completion
        /// handler, with OnResumeDownloadFileCompleted as the callback.
        /// </summary>
        public Task<long> ResumeDownloadFileAsync(string localPath, string remotePath, object userToken = null)
        {
            return this.ResumeDownloadFileAsync(localPath, remotePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnResumeDownloadFileCompleted), userToken);
        }

        /// <summary>
        /// Validates all arguments, then copies from a new DiskFileSystem into this client. The
        /// public overloads pass -1 as length when the caller gives none.
        /// </summary>
        private long CopyFileFromLocalToRemote(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            this.ValidateUploadArguments(remotePath, localPath, remoteOffset, localOffset, length);
            return ((FileSystem) new DiskFileSystem()).CopyToSync(null, localPath, localOffset, this, null, remotePath, remoteOffset, length, null);
        }

        /// <summary>
        /// The stream is read from offset 0 of its own; remoteOffset only positions the write on
        /// the server.
        /// </summary>
        private long CopyFileFromLocalToRemote(string remotePath, Stream sourceStream, long remoteOffset, long length)
        {
            this.ValidateUploadArguments(remotePath, sourceStream, remoteOffset, length);
            return FileSystem.CopyFromStream(sourceStream, 0L, this, null, remotePath, remoteOffset, length, null);
        }

        /// <summary>
        /// Downloads through the base CopyToSync, with this client as the source and a new
        /// DiskFileSystem as the destination.
        /// </summary>
        private long CopyFileFromRemoteToLocal(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            this.ValidateDownloadArguments(remotePath, localPath, remoteOffset, localOffset, length);
            return base.CopyToSync(null, remotePath, remoteOffset, new DiskFileSystem(), null, localPath, localOffset, length, null);
        }

        /// <summary>
        /// Stream variant: data goes from remoteOffset on the server into outputStream.
        /// </summary>
        private long CopyFileFromRemoteToLocal(string remotePath, Stream outputStream, long remoteOffset, long length)
        {
            this.ValidateDownloadArguments(remotePath, outputStream, remoteOffset, length);
            return base.CopyToSync(null, remotePath, outputStream, remoteOffset, length, null);
        }

        public long UploadFile(Stream sourceStream, string remotePath)
        {
            return this.CopyFileFromLocalToRemote(remotePath, sourceStream, 0L, -1L);
        }

        public long UploadFile(string localPath, string remotePath)
        {
            return this.CopyFileFromLocalToRemote(remotePath, localPath, 0L, 0L, -1L);
        }

        public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
        {
            return this.CopyFileFromLocalToRemote(remotePath, sourceStream, remoteOffset, length);
        }

        public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset)
        {
            return this.CopyFileFromLocalToRemote(remotePath, sourceStream, remoteOffset, -1L);
        }

        public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length)
        {
            // The public signature takes localOffset before remoteOffset, but the helper takes
            // remoteOffset first, so the two are swapped here.
            return this.CopyFileFromLocalToRemote(remotePath, localPath, remoteOffset, localOffset, length);
        }

        public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset)
        {
            // Same reordering of offsets as the overload above, with -1 for the length.
            return this.CopyFileFromLocalToRemote(remotePath, localPath, remoteOffset, localOffset, -1L);
        }

        public long DownloadFile(string remotePath, string localPath)
        {
            return this.CopyFileFromRemoteToLocal(remotePath, localPath, 0L, 0L, -1L);
        }

        /// <summary>
        /// Remote and local offsets pass through in the same order the helper expects.
        /// </summary>
        public long DownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset)
        {
            return this.CopyFileFromRemoteToLocal(remotePath, localPath, remoteOffset, localOffset, -1L);
        }

        public long DownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            return this.CopyFileFromRemoteToLocal(remotePath, localPath, remoteOffset, localOffset, length);
        }

        public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset)
        {
            return this.CopyFileFromRemoteToLocal(remotePath, outputStream, remoteOffset, -1L);
        }

        public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset, long length)
        {
            return this.CopyFileFromRemoteToLocal(remotePath, outputStream, remoteOffset, length);
        }

        public long DownloadFile(string remotePath, Stream outputStream)
        {
            // Downloads the whole file from offset 0 into the caller's stream.
            return this.CopyFileFromRemoteToLocal(remotePath, outputStream, 0L, -1L);
        }
    }
}
