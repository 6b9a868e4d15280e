/*
 * Adds automatic reconnection and the upload and download entry points to an SCP client. It also
 * exposes connection state flags and fixed answers for several IRemoteFileSystem settings. The
 * transfer wrappers (c_QMF, c_SCF, c_ZQF, RunWithReconnection) call their core step directly while
 * ReconnectionMaxRetries is 0. Otherwise they catch failures, ask ShouldReconnect whether the
 * error is recoverable, call Reconnect and repeat the step. ShouldReconnect lets
 * ReconnectionErrorChecking subscribers decide first and then falls back to the innermost
 * exception's type. Reconnect raises Reconnecting, waits out ReconnectionFailureDelay after a
 * recent failure, connects and authenticates again, then raises Reconnected, using
 * lastReconnectionFailureTick to carry timing between attempts.
 */
namespace ComponentPro.Net
{
    using ComponentPro;
    using ComponentPro.Diagnostics;
    using ComponentPro.IO;
    using ComponentPro.Net;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Security;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class Scp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
    {
        /// <summary>
        /// Backing delegate for KeepAliveCompleted. The accessors replace it only through
        /// compare-and-swap loops, and OnKeepAliveCompleted reads it once into a local.
        /// </summary>
        private AsyncCompletedEventHandler KeepAliveCompletedEventHandler;
        /// <summary>
        /// The well-known SSH port number.
        /// </summary>
        public const int DefaultPort = 22;
        internal const string FileAttributesFolderItemType = "Scp";
        internal const string DefaultFileAttributes = "0644";
        internal const string DefaultDirectoryAttributes = "0755";
        // Fields
        private int serverPort;
        private string userName;
        private string serverName;

        /// <summary>
        /// Retry limit shared by Reconnect and every reconnection wrapper. At 0 the wrappers call
        /// their core step with no catch, so errors reach the caller unchanged. The property setter
        /// keeps it within 0 to 100.
        /// </summary>
        private int reconnectionMaxRetries;
        /// <summary>
        /// Environment.TickCount value taken by MarkReconnectionFailure after a failed reconnect
        /// attempt. Reconnect subtracts it from the current tick to decide whether to wait before
        /// trying again. It stays 0 until the first failure.
        /// </summary>
        private int lastReconnectionFailureTick;
        /// <summary>
        /// Becomes true in Reconnect when it gives up, either because attemptCount passed
        /// ReconnectionMaxRetries or because the new error is not reconnectable.
        /// EncounteredFatalError exposes it.
        /// </summary>
        private bool encounteredFatalError;
        // Events
        [field: NonSerialized]
        private ReconnectionErrorCheckingEventHandler ReconnectionErrorCheckingEventHandler;
        [field: NonSerialized]
        private ReconnectingEventHandler ReconnectingEventHandler;
        [field: NonSerialized]
        private ReconnectedEventHandler ReconnectedEventHandler;
        [field: NonSerialized]
        private ExtendedAsyncCompletedEventHandler<long> UploadFileCompletedEventHandler;
        [field: NonSerialized]
        private ExtendedAsyncCompletedEventHandler<long> DownloadFileCompletedEventHandler;
        [field: NonSerialized]
        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadFileRangeCompletedEventHandler;
        [field: NonSerialized]
        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadFileRangeCompletedEventHandler;
        [field: NonSerialized]
        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> SynchronizeCompletedEventHandler;
        private SecureShellConfig config;
        private c_YF session;

        /// <summary>
        /// IsBusy, IsConnected and IsAuthenticated are all derived from this state value.
        /// </summary>
        private RemoteFileSystemState state;
        private bool isInitialized;
        private bool isDisposed;
        /// <summary>
        /// IsConnected and IsAuthenticated both return false while this is null, whatever the state
        /// says.
        /// </summary>
        private SecureShellConnection shellConnection;
        private bool isClosing;
        private object[] connectionParameters;
        private object[] authenticationParameters;
        private ExtendedAsyncCompletedEventHandler<FileInfoCollection> GetFilesCompletedEventHandler;
        private ExtendedAsyncCompletedEventHandler<string[]> GetFileNamesCompletedEventHandler;
        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteFilesCompletedEventHandler;
        private AsyncCompletedEventHandler DisconnectCompletedEventHandler;
        private AsyncCompletedEventHandler CancelCompletedEventHandler;
        private ExtendedAsyncCompletedEventHandler<AbstractFileInfo> GetFileInfoCompletedEventHandler;
        private AsyncCompletedEventHandler AbortCompletedEventHandler;
        private ExtendedAsyncCompletedEventHandler<DateTime> GetServerTimeCompletedEventHandler;
        private ExtendedAsyncCompletedEventHandler<string> GetCurrentDirectoryCompletedEventHandler;
        private AsyncOperation pendingAsyncOp;


        private ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> ChangePasswordCompletedEventHandler;
        private AsyncCompletedEventHandler CreateDirectoryCompletedEventHandler;
        private AsyncCompletedEventHandler DeleteFileCompletedEventHandler;
        private AsyncCompletedEventHandler ChangeDirectoryCompletedEventHandler;
        private AsyncCompletedEventHandler UploadSynchronizeCompletedEventHandler;
        private BannerEventHandler BannerEventHandler;
        private HostKeyVerifyingEventHandler HostKeyVerifyingEventHandler;
        private KeyboardInteractiveAuthenticationEventHandler KeyboardInteractiveAuthenticationEventHandler;
        private PasswordChangeRequestEventHandler PasswordChangeRequestEventHandler;
        private CommandResponseEventHandler CommandResponseEventHandler;
        private RemoteFileSystemStateChangedEventHandler StateChangedEventHandler;
        // Methods
        #region Asynchronous Operation Supports

        [Description("Occurs when an asynchronous KeepAliveAsync operation completes.")]
        public event AsyncCompletedEventHandler KeepAliveCompleted
        {
            // Lock-free subscribe. Snapshot the field and build the combined delegate.
            // CompareExchange stores it only if the field still equals the snapshot; otherwise the
            // loop retries with the value another thread just wrote, so no concurrent add or
            // remove is lost.
            add
            {
                AsyncCompletedEventHandler p;
                AsyncCompletedEventHandler read = this.KeepAliveCompletedEventHandler;
                do
                {
                    p = read;
                    AsyncCompletedEventHandler hs = (AsyncCompletedEventHandler)System.Delegate.Combine(p, value);
                    read = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref KeepAliveCompletedEventHandler, hs, p);
                }
                while (!ReferenceEquals(read, p));
            }
            // Same compare-and-swap loop as add. Delegate.Remove yields null once the last handler
            // is gone, which puts the field back to null so OnKeepAliveCompleted skips the call.
            remove
            {
                AsyncCompletedEventHandler p;
                AsyncCompletedEventHandler read = this.KeepAliveCompletedEventHandler;
                do
                {
                    p = read;
                    AsyncCompletedEventHandler hs = (AsyncCompletedEventHandler)System.Delegate.Remove(p, value);
                    read = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref KeepAliveCompletedEventHandler, hs, p);
                }
                while (!ReferenceEquals(read, p));
            }
        }

        protected virtual void OnKeepAliveCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Copies the delegate into a local so a concurrent remove cannot turn it null between
            // the check and the call.
            AsyncCompletedEventHandler handler = this.KeepAliveCompletedEventHandler;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Passes the callback, the user state, a c_C delegate over c_XAA and the code 5 to c_FBA,
        /// and returns the Task it gives back.
        /// </summary>
        public Task KeepAliveAsync(AsyncCompletedEventHandler callback, object userState)
        {
            return this.c_FBA(callback, userState, new c_C(this.c_XAA), 5);
        }

        public Task KeepAliveAsync(object userState)
        {
            // Without a caller callback, OnKeepAliveCompleted is passed instead, so completion is
            // reported through the KeepAliveCompleted event.
            return this.KeepAliveAsync(new AsyncCompletedEventHandler(this.OnKeepAliveCompleted), userState);
        }

        public Task KeepAliveAsync()
        {
            return this.KeepAliveAsync(new AsyncCompletedEventHandler(this.OnKeepAliveCompleted), null);
        }

        #endregion

        #region IRemoteFileSystem Members

        /// <summary>
        /// Fixed answers to IRemoteFileSystem settings. Each getter returns a constant and each
        /// setter discards its value.
        /// </summary>
        bool IRemoteFileSystem.RestoreFileProperties
        {
            get { return false; }
            set { }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsBusy
        {
            get
            {
                // Busy means any state other than Connected, Disconnected or Cancelling.
                // Disconnecting, for example, counts as busy.
                return state != RemoteFileSystemState.Connected &&
                       state != RemoteFileSystemState.Disconnected &&
                       state != RemoteFileSystemState.Cancelling;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsConnected
        {
            get
            {
                // Needs a live shellConnection plus a state outside Cancelling, Disconnecting and
                // Disconnected.
                return shellConnection != null &&
                       state != RemoteFileSystemState.Cancelling &&
                       state != RemoteFileSystemState.Disconnecting &&
                       state != RemoteFileSystemState.Disconnected;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsAuthenticated
        {
            get
            {
                // Unlike IsConnected, a Disconnecting state still counts as authenticated. Only
                // Disconnected and Cancelling, or a null shellConnection, make this false.
                return shellConnection != null &&
                       state != RemoteFileSystemState.Disconnected &&
                       state != RemoteFileSystemState.Cancelling;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ServerPort
        {
            get
            {
                return serverPort;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string UserName
        {
            get
            {
                return userName;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ServerName
        {
            get
            {
                return serverName;
            }

        }

        /// <summary>
        /// Returns null and ignores assignments.
        /// </summary>
        SearchCondition[] IRemoteFileSystem.AsciiFileSearchConditions
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Always reports a zero offset; assignments have no effect.
        /// </summary>
        TimeSpan IRemoteFileSystem.ServerTimeZoneOffset
        {
            get { return TimeSpan.Zero; }
            set { }
        }
        
        /// <summary>
        /// Always reports true; the setter discards its value.
        /// </summary>
        bool IRemoteFileSystem.DontGetFileInfoBeforeTransferring
        {
            get { return true; }
            set { }
        }

        #endregion

        #region Reconnection Events & Properties

        [DefaultValue(0), Category("Reconnection"),
         Description("Specifies the maximum number of retries for reconnection. Set to 0 to disable this feature.")]
        public int ReconnectionMaxRetries
        {
            get
            {
                return reconnectionMaxRetries;
            }
            set
            {
                // Valid range is 0 to 100 inclusive, so 101 or -1 throws and the stored value is
                // left unchanged.
                if (value < 0 || value > 100)
                {
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                }

                reconnectionMaxRetries = value;
            }
        }

        [DefaultValue(5000), Category("Reconnection"),
         Description("Specifies the delay in milliseconds between failed login attempts for reconnection.")]
        public int ReconnectionFailureDelay
        {
            get
            {
                return c_G6F;
            }
            set
            {
                // Only negative values are rejected; any non-negative int is accepted into c_G6F.
                if (value < 0 || value > Int32.MaxValue)
                {
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                }

                c_G6F = value;
            }
        }

        internal void MarkReconnectionFailure()
        {
            // Reconnect compares this stamp with the current tick to decide whether to wait
            // ReconnectionFailureDelay before the next attempt.
            lastReconnectionFailureTick = Environment.TickCount;
        }

        protected internal override void OnTransferConfirm(object sender, TransferConfirmEventArgs e)
        {
            // When the transfer failed with an error that ShouldReconnect accepts, the method
            // returns early and the base handling is skipped. That leaves the error to the
            // reconnection wrappers instead of the normal confirm path.
            if (e.Exception != null && ShouldReconnect(e.Exception, e.AsyncOp))
            {
                return;
            }

            base.OnTransferConfirm(sender, e);
        }

        [Description("Occurs when the file system has encountered an error and need to determine whether the it should reconnect to the server.")]
        public event ReconnectionErrorCheckingEventHandler ReconnectionErrorChecking
        {
            // Same lock-free compare-and-swap subscription as the other events.
            add
            {
                ReconnectionErrorCheckingEventHandler p;
                ReconnectionErrorCheckingEventHandler read = this.ReconnectionErrorCheckingEventHandler;
                do
                {
                    p = read;
                    ReconnectionErrorCheckingEventHandler hs = (ReconnectionErrorCheckingEventHandler)Delegate.Combine(p, value);
                    read = Interlocked.CompareExchange<ReconnectionErrorCheckingEventHandler>(ref ReconnectionErrorCheckingEventHandler, hs, p);
                }
                while (!ReferenceEquals(read, p));
            }
            remove
            {
                ReconnectionErrorCheckingEventHandler p;
                ReconnectionErrorCheckingEventHandler read = this.ReconnectionErrorCheckingEventHandler;
                do
                {
                    p = read;
                    ReconnectionErrorCheckingEventHandler hs = (ReconnectionErrorCheckingEventHandler)Delegate.Remove(p, value);
                    read = Interlocked.CompareExchange<ReconnectionErrorCheckingEventHandler>(ref ReconnectionErrorCheckingEventHandler, hs, p);
                }
                while (!ReferenceEquals(read, p));
            }
        }

        protected internal virtual void OnReconnectionErrorChecking(object sender, ReconnectionErrorCheckingEventArgs e)
        {
            // Local copy so a concurrent unsubscribe cannot null the delegate mid-call.
            ReconnectionErrorCheckingEventHandler handler = this.ReconnectionErrorCheckingEventHandler;
            if (handler != null)
            {
                // With no AsyncOperation the handlers run on the calling thread. Otherwise
                // SynchronizationContext.Send runs them on the operation's context and blocks
                // until they return, so ShouldReconnect reads ReconnectionRequired only after
                // every handler has set it.
                if (e.AsyncOp == null)
                {
                    handler(sender, e);
                    return;
                }
                e.AsyncOp.SynchronizationContext.Send(param0 => handler(sender, e), null);
            }
        }

        [Description("Occurs when the file system has encountered an error and trying to reconnect to the server.")]
        public event ReconnectingEventHandler Reconnecting
        {
            // Same lock-free compare-and-swap subscription as the other events.
            add
            {
                ReconnectingEventHandler p;
                ReconnectingEventHandler read = this.ReconnectingEventHandler;
                do
                {
                    p = read;
                    ReconnectingEventHandler hs = (ReconnectingEventHandler)Delegate.Combine(p, value);
                    read = Interlocked.CompareExchange<ReconnectingEventHandler>(ref ReconnectingEventHandler, hs, p);
                }
                while (!ReferenceEquals(read, p));
            }
            remove
            {
                ReconnectingEventHandler p;
                ReconnectingEventHandler read = this.ReconnectingEventHandler;
                do
                {
                    p = read;
                    ReconnectingEventHandler hs = (ReconnectingEventHandler)Delegate.Remove(p, value);
                    read = Interlocked.CompareExchange<ReconnectingEventHandler>(ref ReconnectingEventHandler, hs, p);
                }
                while (!ReferenceEquals(read, p));
            }
        }

        /// <summary>
        /// Uses the same synchronous marshaling as OnReconnectionErrorChecking, so Reconnect sees
        /// args.Cancel as soon as the handlers return.
        /// </summary>
        protected internal virtual void OnReconnecting(object sender, ReconnectingEventArgs e)
        {
            ReconnectingEventHandler handler = this.ReconnectingEventHandler;
            if (handler != null)
            {
                if (e.AsyncOp == null)
                {
                    handler(sender, e);
                    return;
                }
                e.AsyncOp.SynchronizationContext.Send(param0 => handler(sender, e), null);
            }
        }

        [Description("Occurs when the file system encountered an error and reconnected to the server.")]
        public event ReconnectedEventHandler Reconnected
        {
            // Same lock-free compare-and-swap subscription as the other events.
            add
            {
                ReconnectedEventHandler p;
                ReconnectedEventHandler read = this.ReconnectedEventHandler;
                do
                {
                    p = read;
                    ReconnectedEventHandler hs = (ReconnectedEventHandler)Delegate.Combine(p, value);
                    read = Interlocked.CompareExchange<ReconnectedEventHandler>(ref ReconnectedEventHandler, hs, p);
                }
                while (!ReferenceEquals(read, p));
            }
            remove
            {
                ReconnectedEventHandler p;
                ReconnectedEventHandler read = this.ReconnectedEventHandler;
                do
                {
                    p = read;
                    ReconnectedEventHandler hs = (ReconnectedEventHandler)Delegate.Remove(p, value);
                    read = Interlocked.CompareExchange<ReconnectedEventHandler>(ref ReconnectedEventHandler, hs, p);
                }
                while (!ReferenceEquals(read, p));
            }
        }

        /// <summary>
        /// Handlers run on the AsyncOperation's context when there is one, else on the calling
        /// thread, and the call returns only after they finish.
        /// </summary>
        protected internal virtual void OnReconnected(object sender, ReconnectedEventArgs e)
        {
            ReconnectedEventHandler handler = this.ReconnectedEventHandler;
            if (handler != null)
            {
                if (e.AsyncOp == null)
                {
                    handler(sender, e);
                    return;
                }
                e.AsyncOp.SynchronizationContext.Send(param0 => handler(sender, e), null);
            }
        }

        public bool IsFatalError(Exception ex)
        {
            // Returns the same verdict ShouldReconnect gives for c_KAA: true for the errors it
            // classifies as reconnectable.
            return this.ShouldReconnect(ex, this.c_KAA);
        }

        /// <summary>
        /// Reports whether Reconnect has given up at least once.
        /// </summary>
        public bool EncounteredFatalError
        {
            get
            {
                return this.encounteredFatalError;
            }
        }

        private bool ShouldReconnect(Exception exception, AsyncOperation asyncOp)
        {
            // The event arguments are built with c_KAA. Subscribers see the exception exactly as
            // thrown, before any unwrapping.
            ReconnectionErrorCheckingEventArgs e = new ReconnectionErrorCheckingEventArgs(this.c_KAA, exception);
            this.OnReconnectionErrorChecking(this, e);
            // A handler's True or False is final. Any other OptionValue falls through to the
            // built-in rules below.
            switch (e.ReconnectionRequired)
            {
                case OptionValue.True:
                    return true;

                case OptionValue.False:
                    return false;
            }

            // Only the innermost exception is tested. An IOException wrapping a SocketException
            // counts as reconnectable, while an ScpException with status Timeout that wraps some
            // other exception is judged by that inner exception.
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
            }

            // Any socket-level failure is treated as a lost connection.
            SocketException socketException = exception as SocketException;
            if (socketException != null)
            {
                return true;
            }

            // ObjectDisposedException derives from InvalidOperationException, so it matches here
            // too.
            InvalidOperationException invalidOp = exception as InvalidOperationException;
            if (invalidOp != null)
            {
                return true;
            }

            SecureShellException shellException = exception as SecureShellException;
            // A SecureShellException is reconnectable only when its c_RQE flag is set.
            if (shellException != null && shellException.c_RQE)
            {
                return true;
            }

            ScpException scpException = exception as ScpException;
            if (scpException != null)
            {
                // Of the ScpException statuses, only Timeout and ConnectionClosed lead to a
                // reconnect; everything else returns false below.
                if (scpException.Status == ScpExceptionStatus.Timeout ||
                    scpException.Status == ScpExceptionStatus.ConnectionClosed)
                {
                    return true;
                }
            }

            return false;
        }

        private void Reconnect(Exception error, AsyncOperation asyncOp)
        {
            // Counts the attempt in progress. With ReconnectionMaxRetries 3, attempts 1, 2 and 3
            // may fail; the third failure raises the count to 4, which passes the limit and ends
            // the loop with a throw.
            int attemptCount = 1;
            // The value in c_TSG is saved here and written back after a successful reconnect, so
            // it ends the same as before the connection dropped.
            string oldDir = c_TSG;

            while (true)
            {
                // Raised before each attempt with the waiting flag false and 0 elapsed ticks. A
                // handler setting Cancel makes the original error propagate.
                ReconnectingEventArgs args = new ReconnectingEventArgs(asyncOp, error, attemptCount, false, 0);
                this.OnReconnecting(this, args);
                if (args.Cancel)
                {
                    XTrace.WriteLine(this, TraceEventType.Information, "Info",
                       string.Format("Reconnection canceled. Error: {0}", error.Message));

                    throw error;
                }

                XTrace.WriteLine(this, TraceEventType.Error, "Info", "Connection to the server has been lost");

                // The wait only happens when the previous failure was at most
                // ReconnectionFailureDelay ago. With a 5000 ms delay and a failure 2000 ms ago,
                // 2000 <= 5000, so the loop waits a full 5000 ms counted from this moment.
                int timeout = Environment.TickCount;

                if ((timeout - this.lastReconnectionFailureTick) <= this.ReconnectionFailureDelay)
                {
                    XTrace.WriteLine(this, TraceEventType.Information, "Info",
                        string.Format("Waiting for {0} seconds to reconnect...", this.ReconnectionFailureDelay / 1000f));

                    int tickCount;
                    // Polls every 50 ms so a cancellation stops the wait early. Each round raises
                    // Reconnecting with the waiting flag true and the milliseconds elapsed so far,
                    // giving handlers a chance to cancel.
                    while ((tickCount = Environment.TickCount - timeout) < this.ReconnectionFailureDelay && !this.IsCancelling())
                    {
                        Thread.Sleep(50);
                        args = new ReconnectingEventArgs(asyncOp, error, attemptCount, true, tickCount);
                        this.OnReconnecting(this, args);
                        if (args.Cancel)
                        {
                            XTrace.WriteLine(this, TraceEventType.Information, "Info",
                               string.Format("Reconnection canceled. Error: {0}", error.Message));

                            throw error;
                        }
                    }
                }

                // Checked again after the wait so a cancellation that ended the polling early
                // aborts without trying to connect.
                if (this.IsCancelling())
                {
                    XTrace.WriteLine(this, TraceEventType.Information, "Info",
                        string.Format("Reconnection canceled. Error: {0}", error.Message));

                    throw error;
                }

                XTrace.WriteLine(this, TraceEventType.Information, "Info", "Trying to reconnect...");
                this.c_MYB(false, asyncOp);
                try
                {
                    (this as IRemoteFileSystem).Connect(((IRemoteFileSystem)this).GetConnectionParameters());
                    (this as IRemoteFileSystem).Authenticate(((IRemoteFileSystem)this).GetAuthenticationParameters());
                }
                catch (Exception e)
                {
                    // The failure is stamped first, so the next pass measures its delay from this
                    // point.
                    this.MarkReconnectionFailure();

                    attemptCount++;
                    // Gives up when the count passes the limit or when the new error itself is not
                    // reconnectable. A rethrow here reports the reconnect error, not the original
                    // one.
                    if (attemptCount > this.ReconnectionMaxRetries || !this.ShouldReconnect(e, asyncOp))
                    {
                        encounteredFatalError = true;
                        XTrace.WriteLine(this, TraceEventType.Error, "Info",
                            string.Format("Reconnection fails. Error: {0}", e.Message));
                        throw;
                    }
                    continue;
                }

                // Reached only when both Connect and Authenticate succeeded.
                break;
            }

            c_TSG = oldDir;

            // Reconnected carries the original error and the number of the attempt that succeeded.
            ReconnectedEventArgs e2 = new ReconnectedEventArgs(asyncOp, error, attemptCount);
            this.OnReconnected(this, e2);
        }

        internal override void c_QMF(string path, ProgressFileItem fileItem, AsyncOperation asyncOp)
        {
            // With reconnection disabled the core step runs once, with no catch.
            if (this.ReconnectionMaxRetries == 0)
            {
                this.c_V6F(path, fileItem, asyncOp);
                return;
            }

            // This loop has no count of its own. It ends on success, on a non-reconnectable error,
            // or when Reconnect throws; a step that keeps failing after successful reconnects
            // keeps being retried.
            while (true)
            {
                try
                {
                    this.c_V6F(path, fileItem, asyncOp);
                }
                catch (Exception e)
                {
                    if (!this.ShouldReconnect(e, asyncOp))
                    {
                        throw;
                    }

                    this.Reconnect(e, asyncOp);
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Download with reconnection. After a reconnect the whole transfer is repeated, so this
        /// file's bytes are removed from the running total and its counter is zeroed; otherwise the
        /// statistics would count them twice. A seekable output stream is moved back to where the
        /// attempt started.
        /// </summary>
        internal override long c_SCF(bool flag, ProgressFileItem fileItem, Stream outputStream, AsyncOperation asyncOp)
        {
            
            // Reconnection disabled: a single call whose exceptions reach the caller unchanged.
            if (this.ReconnectionMaxRetries == 0)
            {
                return c_J7F(flag, fileItem, outputStream, asyncOp);
            }

            long  oldBytesTransferred;
            long oldPos;

            while (true)
            {
                // The stream position is captured at the start of every attempt. -1 marks a null
                // or non-seekable stream, which cannot be rewound.
                if (outputStream != null && outputStream.CanSeek)
                {
                    oldPos = outputStream.Position;
                }
                else
                {
                    oldPos = -1L;
                }

                try
                {
                    oldBytesTransferred = this.c_J7F(flag, fileItem, outputStream, asyncOp);
                }
                catch (Exception e)
                {
                    if (!this.ShouldReconnect(e, asyncOp))
                    {
                        throw;
                    }

                    // Reconnect runs before anything is rolled back, so if it throws, the stream
                    // position and byte counters keep what the failed attempt left.
                    this.Reconnect(e, asyncOp);
                    if (oldPos != -1L)
                    {
                        outputStream.Position = oldPos;
                    }
                    // If the file had counted 400 bytes toward a running total of 1000, the total
                    // drops to 600 and the file's count restarts at 0 before the retry.
                    fileItem.TransferStatistics.TotalBytesTransferred -= fileItem.BytesTransferred;
                    fileItem.BytesTransferred = 0L;
                    continue;
                }

                break;
            }
            return oldBytesTransferred;
        }

        /// <summary>
        /// Upload counterpart of the download wrapper: it retries c_M7F after a reconnect,
        /// rewinding a seekable source stream to where the attempt began.
        /// </summary>
        internal override long c_ZQF(ProgressFileItem fileItem, Stream sourceStream, AsyncOperation asyncOp)
        {
            long result;
            long oldPos;
            

            // Reconnection disabled: c_M7F runs once and its exceptions propagate.
            if (this.ReconnectionMaxRetries == 0)
            {
                return c_M7F(fileItem, sourceStream, asyncOp);
            }

        
            while (true)
            {
                // Captured fresh on every attempt. -1 means the source is null or cannot seek, so
                // no rewind happens.
                if (sourceStream != null && sourceStream.CanSeek)
                {
                    oldPos = sourceStream.Position;
                }
                else
                {
                    oldPos = -1L;
                }

                try
                {
                    result = this.c_M7F(fileItem, sourceStream, asyncOp);
                }
                catch (Exception e)
                {
                    if (!this.ShouldReconnect(e, asyncOp))
                    {
                        throw;
                    }

                    // Reconnect may throw, which ends the upload with the stream and counters as
                    // the failed attempt left them.
                    this.Reconnect(e, asyncOp);

                    if (oldPos != -1L)
                    {
                        // Rewinds so the retried upload reads the same bytes again. A non-seekable
                        // source resumes from wherever the failed attempt stopped.
                        sourceStream.Position = oldPos;
                    }
                    // Removes this file's bytes from the running total and zeroes its count, so
                    // the repeated upload is not counted twice.
                    fileItem.TransferStatistics.TotalBytesTransferred -= fileItem.BytesTransferred;
                    fileItem.BytesTransferred = 0L;
                    continue;
                }

                break;
            }

            return result;
        }

        /// <summary>
        /// Runs c_VSG with the same retry-on-reconnect loop as the transfer wrappers. At
        /// ReconnectionMaxRetries 0 it is a plain call.
        /// </summary>
        internal void RunWithReconnection(AsyncOperation asyncOp)
        {
            if (this.ReconnectionMaxRetries == 0)
            {
                this.c_VSG(asyncOp);
                return;
            }

            while (true)
            {
                try
                {
                    this.c_VSG(asyncOp);
                }
                catch (Exception e)
                {
                    if (!this.ShouldReconnect(e, asyncOp))
                    {
                        throw;
                    }

                    this.Reconnect(e, asyncOp);
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Both paths go through FileSystemPath.ValidateLocalPath. A negative remoteOffset throws
        /// here, and localOffset and length are handed with their parameter names to c_L.c_MDA.
        /// </summary>
        private void ValidateUploadArguments(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            FileSystemPath.ValidateLocalPath(remotePath, "remotePath");
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            if (remoteOffset < 0L)
            {
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            c_L.c_MDA(localOffset, "localOffset", length, "length");
        }

        private long UploadFileCore(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            this.ValidateUploadArguments(remotePath, localPath, remoteOffset, localOffset, length);
            // A new DiskFileSystem drives the copy, with the local file as source and this
            // instance as destination, passing c_KAA along.
            return new DiskFileSystem().c_QXF(null, localPath, localOffset, this, null, remotePath, remoteOffset, length, this.c_KAA);
        }

        /// <summary>
        /// Checks the remote path, rejects a null stream, and passes remoteOffset and length with
        /// their names to c_L.c_MDA.
        /// </summary>
        private void ValidateUploadArguments(string remotePath, Stream sourceStream, long remoteOffset, long length)
        {
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }

            c_L.c_MDA(remoteOffset, "remoteOffset", length, "length");
        }

        private long UploadFileCore(string remotePath, Stream sourceStream, long remoteOffset, long length)
        {
            this.ValidateUploadArguments(remotePath, sourceStream, remoteOffset, length);
            // The stream is read from offset 0. remoteOffset and length apply to the remote side,
            // in the same argument shape as the path overload.
            return FileSystem.c_JYF(sourceStream, 0L, this, null, remotePath, remoteOffset, length, this.c_KAA);
        }

        /// <summary>
        /// Validates the local path first, then the remote path. A negative remoteOffset throws,
        /// and localOffset and length go to c_L.c_MDA.
        /// </summary>
        private void ValidateDownloadArguments(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            if (remoteOffset < 0L)
            {
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            c_L.c_MDA(localOffset, "localOffset", length, "length");
        }

        private long DownloadFileCore(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            this.ValidateDownloadArguments(remotePath, localPath, remoteOffset, localOffset, length);
            // Same argument shape as the upload with the roles swapped: this instance is the
            // source and a new DiskFileSystem the destination.
            return base.c_QXF(null, remotePath, remoteOffset, new DiskFileSystem(), null, localPath, localOffset, length, this.c_KAA);
        }

        /// <summary>
        /// Rejects a null output stream after checking the remote path; remoteOffset and length go
        /// to c_L.c_MDA.
        /// </summary>
        private void ValidateDownloadArguments(string remotePath, Stream outputStream, long remoteOffset, long length)
        {
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            if (outputStream == null)
            {
                throw new ArgumentNullException("outputStream");
            }

            c_L.c_MDA(remoteOffset, "remoteOffset", length, "length");
        }

        private long DownloadFileCore(string remotePath, Stream outputStream, long remoteOffset, long length)
        {
            this.ValidateDownloadArguments(remotePath, outputStream, remoteOffset, length);
            // Uses the base c_QXF overload that writes into a caller-owned stream.
            return base.c_QXF(null, remotePath, outputStream, remoteOffset, length, this.c_KAA);
        }

        /// <summary>
        /// Passes remote offset 0 and length -1.
        /// </summary>
        public long UploadFile(Stream sourceStream, string remotePath)
        {
            return this.UploadFileCore(remotePath, sourceStream, 0L, -1L);
        }

        /// <summary>
        /// Passes remote offset 0, local offset 0 and length -1.
        /// </summary>
        public long UploadFile(string localPath, string remotePath)
        {
            return this.UploadFileCore(remotePath, localPath, 0L, 0L, -1L);
        }

        /// <summary>
        /// Downloads with offsets of 0 and a length of -1.
        /// </summary>
        public long DownloadFile(string remotePath, string localPath)
        {
            return this.DownloadFileCore(remotePath, localPath, 0L, 0L, -1L);
        }

        /// <summary>
        /// Uses remote offset 0 and a length of -1 into the caller's stream.
        /// </summary>
        public long DownloadFile(string remotePath, Stream outputStream)
        {
            return this.DownloadFileCore(remotePath, outputStream, 0L, -1L);
        }

        #endregion

        #region Asynchronous Operation Supports


        /// <summary>
        /// Same lock-free compare-and-swap subscription as the other events.
        /// </summary>
        [Description("Occurs when an asynchronous UploadFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> UploadFileCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<long> handler2;
                ExtendedAsyncCompletedEventHandler<long> uploadFileCompleted = this.UploadFileCompletedEventHandler;
                do
                {
                    handler2 = uploadFileCompleted;
                    ExtendedAsyncCompletedEventHandler<long> handler3 = (ExtendedAsyncCompletedEventHandler<long>)System.Delegate.Combine(handler2, value);
                    uploadFileCompleted = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this.UploadFileCompletedEventHandler, handler3, handler2);
                }
                while (!System.Object.ReferenceEquals(uploadFileCompleted, handler2));
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<long> handler2;
                ExtendedAsyncCompletedEventHandler<long> uploadFileCompleted = this.UploadFileCompletedEventHandler;
                do
                {
                    handler2 = uploadFileCompleted;
                    ExtendedAsyncCompletedEventHandler<long> handler3 = (ExtendedAsyncCompletedEventHandler<long>)System.Delegate.Remove(handler2, value);
                    uploadFileCompleted = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this.UploadFileCompletedEventHandler, handler3, handler2);
                }
                while (!System.Object.ReferenceEquals(uploadFileCompleted, handler2));
            }
        }

        /// <summary>
        /// Reads the delegate once so a concurrent unsubscribe cannot null it between check and
        /// call.
        /// </summary>
        protected virtual void OnUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> handler = this.UploadFileCompletedEventHandler;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion
        /// <summary>
        /// Arguments are validated before c_FBA is called, so bad input throws straight from the
        /// call instead of arriving through the Task or callback.
        /// </summary>
        private Task<long> UploadFileAsyncCore(string remotePath, string localPath, long remoteOffset, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            this.ValidateUploadArguments(remotePath, localPath, remoteOffset, localOffset, length);
            // The path variant passes code 6 and the raw arguments to c_FBA.
            return this.c_FBA<long>(callback, userState, new c_C(this.c_XAA), 6, remotePath, localPath, remoteOffset, localOffset, length);
        }

        /// <summary>
        /// Same up-front validation as the path variant. The stream variant passes code 7 to c_FBA.
        /// </summary>
        private Task<long> UploadFileAsyncCore(string remotePath, Stream sourceStream, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            this.ValidateUploadArguments(remotePath, sourceStream, remoteOffset, length);
            return this.c_FBA<long>(callback, userState, new c_C(this.c_XAA), 7, remotePath, sourceStream, remoteOffset, length);
        }

        /// <summary>
        /// Uses remote offset 0 and length -1, the same defaults as the synchronous UploadFile.
        /// </summary>
        public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return this.UploadFileAsyncCore(remotePath, sourceStream, 0L, -1L, callback, userState);
        }

        public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, object userState)
        {
            // Routes completion through OnUploadFileCompleted, which raises the
            // UploadFileCompleted event.
            return this.UploadFileAsync(sourceStream, remotePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnUploadFileCompleted), userState);
        }

        public Task<long> UploadFileAsync(Stream sourceStream, string remotePath)
        {
            return this.UploadFileAsync(sourceStream, remotePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnUploadFileCompleted), null);
        }
        /// <summary>
        /// Local and remote offsets of 0 and a length of -1, matching the synchronous path
        /// overload.
        /// </summary>
        public Task<long> UploadFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return this.UploadFileAsyncCore(remotePath, localPath, 0L, 0L, -1L, callback, userState);
        }

        /// <summary>
        /// Substitutes OnUploadFileCompleted for the callback, so subscribers to
        /// UploadFileCompleted are notified.
        /// </summary>
        public Task<long> UploadFileAsync(string localPath, string remotePath, object userState)
        {
            return this.UploadFileAsync(localPath, remotePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnUploadFileCompleted), userState);
        }

        /// <summary>
        /// No user state is attached; completion goes to the UploadFileCompleted event.
        /// </summary>
        public Task<long> UploadFileAsync(string localPath, string remotePath)
        {
            return this.UploadFileAsync(localPath, remotePath, new ExtendedAsyncCompletedEventHandler<long>(this.OnUploadFileCompleted), null);
        }
    }
}
