using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;

using ComponentPro;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides the methods and properties for File Transfer Protocol (FTP) operations: connecting,
    /// renaming/moving, deleting, removing, uploading,
    /// downloading, and so on.
    /// </summary>
    public partial class Ftp : FileSystem
    {
        /// <summary>
        /// An asynchronous version of the <see cref="SetMultipleFilesPermissions" /> method.
        /// An optional callback method identifies the method to invoke when the asynchronous
        /// operation completes.
        /// If callback is null, no callback method is invoked.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        /// </summary>
        public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath,
            string permissions, RecursionMode recursive, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // The null IEnumerable cast picks the overload that takes a file list. buildTree
            // defaults to false here.
            return SetMultipleFilesPermissionsAsync(remotePath, (IEnumerable) null, permissions, false,
                recursive, searchCondition, callback, userState);
        }

        /// <summary>
        /// An asynchronous version of the <see cref="SetMultipleFilesPermissions" /> method.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        /// When the asynchronous operation starts, the <see cref="SetMultipleFilesPermissionsCompleted" />
        /// event is raised.
        /// </summary>
        public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath,
            string permissions, RecursionMode recursive, SearchCondition searchCondition, object userState)
        {
            // Passing OnSetMultipleFilesPermissionsCompleted as the callback makes completion
            // raise the SetMultipleFilesPermissionsCompleted event.
            return SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition,
                OnSetMultipleFilesPermissionsCompleted, userState);
        }

        /// <summary>
        /// An asynchronous version of the <see cref="SetMultipleFilesPermissions" /> method.
        /// When the asynchronous operation starts, the <see cref="SetMultipleFilesPermissionsCompleted" />
        /// event is raised.
        /// </summary>
        public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath,
            string permissions, RecursionMode recursive, SearchCondition searchCondition)
        {
            return SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition,
                OnSetMultipleFilesPermissionsCompleted, null);
        }

        /// <summary>
        /// An asynchronous version of the <see cref="SetMultipleFilesPermissions" /> method.
        /// An optional callback method identifies the method to invoke when the asynchronous
        /// operation completes.
        /// If callback is null, no callback method is invoked.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        ///</summary>
        public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath,
            string permissions, bool buildTree, RecursionMode recursive, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Same forwarding as the overload without buildTree, but buildTree is passed through
            // from the caller.
            return SetMultipleFilesPermissionsAsync(remotePath, (IEnumerable) null, permissions, buildTree,
                recursive, searchCondition, callback, userState);
        }

        /// <summary>
        /// An asynchronous version of the <see cref="SetMultipleFilesPermissions" /> method.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        /// When the asynchronous operation starts, the <see cref="SetMultipleFilesPermissionsCompleted" />
        /// event is raised.
        /// </summary>
        public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath,
            string permissions, bool buildTree, RecursionMode recursive, SearchCondition searchCondition, object userState)
        {
            return SetMultipleFilesPermissionsAsync(remotePath, permissions, buildTree, recursive, searchCondition,
                OnSetMultipleFilesPermissionsCompleted, userState);
        }

        /// <summary>
        /// An asynchronous version of the <see cref="SetMultipleFilesPermissions" /> method.
        /// When the asynchronous operation starts, the <see cref="SetMultipleFilesPermissionsCompleted" />
        /// event is raised.
        /// </summary>
        public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath,
            string permissions, bool buildTree, RecursionMode recursive, SearchCondition searchCondition)
        {
            return SetMultipleFilesPermissionsAsync(remotePath, permissions, buildTree, recursive, searchCondition,
                OnSetMultipleFilesPermissionsCompleted, null);
        }

        #region Properties

        /// <summary>
        /// Indicates whether to read any remaining data and set the Ftp state to Ready after encountering
        /// an FtpException error.
        /// </summary>
        [Description("Indicates whether to read any remaining data and set the Ftp state to Ready after encountering" +
                     " an FtpException error.")]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool ClearStateOnError { get { return c_XUE; } set { c_XUE = value; } }

        /// <summary>
        /// Indicates whether to enable features for high-speed network connection. This may improve
        /// the transfer speed.
        /// </summary>
        [Description("Indicates whether to enable features for high-speed network connection. This may improve " +
                     "the transfer speed.")]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool HighSpeedNetworkOptimization
        {
            get
            {
                return c_U2E;
            }
            set
            {
                c_U2E = value;
            }
        }

        /// <summary>
        /// Specifies the FTP command for uploading files. STOR is used by default.
        /// </summary>
        [DefaultValue("STOR")]
        [Description("Specifies the FTP command for uploading files. STOR is used by default.")]
        [Category("Behavior")]
        public string StorCommand { get { return c_V0E; } set { if (value == null) { throw new System.ArgumentNullException("value"); } if (value.Length == 0) { throw new System.ArgumentException("Argument cannot be empty.", "value"); } c_V0E = value; } }

        /// <summary>
        /// Specifies the interval, in seconds, at which a NOOP command is sent on the command channel during
        /// a file transfer. Default value is 0 - NOOP commands are not sent during a file transfer.
        /// </summary>
        [Description("Specifies the interval, in seconds, at which a NOOP command is sent on the " +
                     "command channel during a file transfer. Default value is 0 - NOOP commands are " +
                     "not sent during a file transfer.")]
        [Category("Behavior")]
        [DefaultValue(0)]
        public int KeepAliveDuringTransferInterval
        {
            get
            {
                return c_MUE / 1000;
            }
            set
            {
                // 2147483 is the largest whole-second count whose millisecond value fits in an
                // int: 2147483 * 1000 = 2,147,483,000, just under int.MaxValue (2,147,483,647).
                // Raising the limit would let the multiplication below overflow.
                if (value < 0 || value > 2147483)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                // The interval is stored in milliseconds and the getter divides by 1000, so 30
                // seconds is kept as 30000 and read back as 30. Zero stays zero and means no NOOP
                // during a transfer.
                c_MUE = value * 1000;
            }
        }

        /// <summary>
        /// Specifies the the length of interval, in seconds, between NOOP commands sent by
        /// <see cref="M:ComponentPro.Net.Ftp.GetConnectionState" />, <see cref="P:ComponentPro.Net.Ftp.IsConnected" />,
        /// or <see cref="M:ComponentPro.Net.Ftp.CheckSession" /> called while idle.
        /// Set to 0 to disable sending NOOP commands.
        /// </summary>
        [DefaultValue(0)]
        [Description("Specifies the the length of interval, in seconds, between NOOP commands sent by " +
                     "GetConnectionState, IsConnected, or CheckSession called while idle. Set to 0 to disable sending NOOP commands.")]
        [Category("Behavior")]
        public int KeepAliveDuringIdleInterval
        {
            get
            {
                return c_A3E / 1000;
            }
            set
            {
                // Same bound as KeepAliveDuringTransferInterval, so that value * 1000 never
                // overflows an int.
                if (value < 0 || value > 2147483)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                // Stored in milliseconds. For example, 15 seconds is kept as 15000. Zero turns the
                // idle NOOP off.
                c_A3E = value * 1000;
            }
        }

        /// <summary>
        /// Indicates whether to force MDTM command to be always used by <see cref="M:ComponentPro.Net.Ftp.GetLastWriteTime" />
        /// instead of MLST (which is used when available by default).
        /// </summary>
        [Description("Indicates whether to force MDTM command to be always used by GetLastWriteTime " +
                     "instead of MLST (which is used when available by default).")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool ForceMdtm
        {
            get
            {
                return c_V2E;
            }
            set
            {
                c_V2E = value;
            }
        }

        /// <summary>
        /// Specifies the listing date format on AS/400 like systems. Format is 'DMY' for day,month,year;
        /// 'MDY' for month, day, year; and so on.
        /// </summary>
        [DefaultValue(null)]
        [Description("Specifies the listing date format on AS/400 like systems. Format is 'DMY' for " +
                     "day,month,year; 'MDY' for month, day, year; and so on.")]
        [Category("Behavior")]
        public string As400DateFormat
        {
            get
            {
                return c_W2E;
            }
            set
            {
                // Null clears the format, which is also the default value.
                if (value == null)
                {
                    c_W2E = null;
                    return;
                }
                // The format must have exactly three letters. The weighted sum below then makes
                // sure each of y, m and d appears exactly once.
                if (value.Length != 3)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
                }
                // Each letter gets a distinct bit weight: d=1, m=2, y=4. Three letters add up to 7
                // only when all three are different. For example, "ymd" gives 4+2+1=7, "yyd" gives
                // 9, and "mmd" gives 5.
                int num = 0;
                // The check ignores case, but the value is stored as given, so "DMY" and "dmy" are
                // both accepted and kept with their own casing.
                string text = value.ToLower(CultureInfo.InvariantCulture);
                string array = text;
                for (int i = 0; i < array.Length; i++)
                {
                    char c = array[i];
                    switch (c)
                    {
                        case 'm':
                            num += 2;
                            continue;
                        case 'd':
                            num++;
                            continue;
                    }
                    // Any letter other than m, d or y is rejected here, before the sum is checked.
                    if (c != 'y')
                    {
                        throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
                    }
                    num += 4;
                }
                if (num != 7)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
                }
                c_W2E = value;
            }
        }

        /// <summary>
        /// Indicates whether the <code>SITE NAMEFMT 1</code> is used when AS/400 system
        /// is detected. Default is false, which means the <code>SITE NAMEFMT 1</code> is used.
        /// </summary>
        [DefaultValue(false)]
        [Description("Indicates whether the `SITE NAMEFMT 1` is used when AS/400 system is detected. " +
                     "Default is false, which means the `SITE NAMEFMT 1` is used.")]
        [Category("Behavior")]
        public bool DisableAs400NameFormatCommand
        {
            get
            {
                return c_K0E;
            }
            set
            {
                c_K0E = value;
            }
        }

        /// <summary>
        /// Specifies the type of TLS/SSL initialization for explicit TLS/SSL mode.
        /// </summary>
        [Category("Behavior")]
        [Description("Specifies the type of TLS/SSL initialization for explicit TLS/SSL mode.")]
        [DefaultValue(FtpSecureUpgradeType.Any)]
        public FtpSecureUpgradeType SslUpgradeType
        {
            get { return c_HYE; }
            set
            {
                // Only the three listed members are accepted. Any other integer cast to
                // FtpSecureUpgradeType throws instead of being stored.
                switch (value)
                {
                    case FtpSecureUpgradeType.TLS:
                    case FtpSecureUpgradeType.SSL:
                    case FtpSecureUpgradeType.Any:
                        c_HYE = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value", value, "Unsupported upgrade type.");
                }
            }
        }

        /// <summary>
        /// Indicates whether to reuse TLS/SSL sessions for data transfers. Default value is true.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Indicates whether to reuse TLS/SSL sessions for data transfers. Default value is true.")]
        public bool SslReuseSessions { get { return c_X2E; } set { c_X2E = value; } }

        /// <summary>
        /// Indicates whether to enable smart path mode.
        /// </summary>
        [Description("Indicates whether to enable smart path mode.")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool SmartPathResolving { get { return c_F2E; } set { c_F2E = value; } }

        /// <summary>
        /// Internal switch with no public surface; its value is only stored and returned here.
        /// </summary>
        internal bool InternalOptionA { get { return c_QSE; } set { c_QSE = value; } }

        /// <summary>
        /// Indicates whether to send Telnet interrupt signal to an FTP server before the QUIT command.
        /// </summary>
        [DefaultValue(true)]
        [Category("Data Transfer")]
        [Description("Indicates whether to send Telnet interrupt signal to an FTP server before the QUIT command.")]
        public bool SendTelnetInterruptSignal { get { return c_YVE; } set { c_YVE = value; } }

        /// <summary>
        /// Indicates whether to send the ABOR command when aborting download.
        /// </summary>
        [DefaultValue(OptionValue.Default)]
        [Category("Data Transfer")]
        [Description("Indicates whether to send the ABOR command when aborting download.")]
        public OptionValue SendAbortCommand { get { return c_BWE; } set { c_BWE = value; } }

        /// <summary>
        /// Indicates whether to re-use control connection session ID for data connections.
        /// </summary>
        [Description("Indicates whether to re-use control connection session ID for data connections.")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool ReuseControlConnectionSession
        {
            get { return c_WXE; }
            set { c_WXE = value; }
        }

        internal bool InternalOptionB
        {
            get
            {
                return c_D6E;
            }
            set
            {
                c_D6E = value;
            }
        }

        internal bool InternalOptionC
        {
            get
            {
                return c_A4E;
            }
            set
            {
                c_A4E = value;
            }
        }

        public bool DetectFeatures
        {
            get
            {
                return c_QYE;
            }
            set
            {
                c_QYE = value;
            }
        }

        public bool OverridePassiveModeIpAddress
        {
            get
            {
                return c_RVE;
            }
            set
            {
                c_RVE = value;
            }
        }

        [Description("Indicating whether to pause before closing the encrypted upload.")]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool PauseBeforeUploadClose
        {
            get
            {
                return c_EXE;
            }
            set
            {
                c_EXE = value;
            }
        }

        /// <summary>
        /// Indicates whether to Use "LIST -la" instead of "LIST" in <see cref="M:ComponentPro.Net.Ftp.ListDirectory" />
        /// and <see cref="M:ComponentPro.Net.Ftp.ListRawName" /> methods.
        /// </summary>
        [Description("Indicates whether to Use \"LIST -la\" instead of \"LIST\" in ListDirectory " +
                     "and ListRawName methods.")]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool ForceListHiddenFiles
        {
            get
            {
                return c_Y2E;
            }
            set
            {
                c_Y2E = value;
            }
        }

        /// <summary>
        /// Indicates whether to enable reading and throwing out any unexpected incoming
        /// responses when sending an FTP command.
        /// </summary>
        [Description("Indicates whether to enable reading and throwing out any unexpected incoming " +
                     "responses when sending an FTP command.")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool EnableControlConnectionFlushing
        {
            get
            {
                return c_Z2E;
            }
            set
            {
                c_Z2E = value;
            }
        }

        /// <summary>
        /// Indicates whether to make the passive mode transfer initialize the connection only
        /// after the LIST/NLST/RETR/STOR command has been sent.
        /// </summary>
        [Description("Indicates whether to make the passive mode transfer initialize the connection only after " +
                     "the LIST/NLST/RETR/STOR command has been sent.")]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool ConnectPassiveLater
        {
            get
            {
                return c_AXE;
            }
            set
            {
                c_AXE = value;
            }
        }

        /// <summary>
        /// Indicates whether to use "LIST" command to obtain file information when "SIZE" command is not supported.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Indicates whether to use \"LIST\" command to obtain file information when \"SIZE\" command is not supported.")]
        public bool UseListWhenSizeNotAvailable
        {
            get
            {
                return c_XZE;
            }
            set
            {
                c_XZE = value;
            }
        }

        #endregion

        #region Resume Operations - Synchronous Methods

        /// <summary>
        /// Resume uploading a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" />
        /// was called by using the length of the file on a remote server
        /// to skip the beginning of the <paramref name="sourceStream" />. Supports text mode for ASCII transfers.
        /// </summary>
        public long ResumeUploadFile(Stream sourceStream, string remotePath)
        {
            // A null stream is rejected here on the caller's thread, before any transfer starts.
            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }
            // The remote file's length decides how much of the stream is skipped before uploading
            // resumes.
            return c_VGA(sourceStream, this, remotePath, c_FAA);
        }

        /// <summary>
        /// Resume uploading a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" />.
        /// was called by using the length of the file on a remote server
        /// to skip the beginning of the file on the local <paramref name="localPath" />. Supports text mode for ASCII transfers.
        /// </summary>
        public long ResumeUploadFile(string localPath, string remotePath)
        {
            c_KDA(remotePath, "remotePath");
            long num;
            // The remote size reported through the out parameter is not returned from this
            // overload.
            return c_BFA(new DiskFileSystem(), null, localPath, this, remotePath, out num, c_FAA);
        }

        /// <summary>
        /// Resume downloads a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" /> was called
        /// by using the length of the file on <paramref name="localPath" /> to skip the beginning of the <paramref name="remotePath" />
        /// on a remote server. Supports text mode for ASCII transfers.
        /// </summary>
        public long ResumeDownloadFile(string remotePath, string localPath)
        {
            long num;
            // The remote size reported by the full overload is discarded here.
            return ResumeDownloadFile(remotePath, localPath, out num);
        }

        /// <summary>
        /// Resume downloads a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" />
        /// was called by using the length of the file on <paramref name="localPath" /> to skip
        /// the beginning of the <paramref name="remotePath" /> on a remote server. The <paramref
        /// name="remoteSize" /> returns the server-side size of the remote file. Supports text mode for ASCII transfers.
        /// </summary>
        public long ResumeDownloadFile(string remotePath, string localPath, out long remoteSize)
        {
            // Remote is the source and disk is the destination; the argument order is reversed
            // from the resume upload call.
            return c_BFA(this, null, remotePath, new DiskFileSystem(), localPath, out remoteSize, c_FAA);
        }

        #endregion

        #region Resume Operations - Asynchronous Methods

        /// <summary>
        /// Occurs when an asynchronous <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFileAsync" /> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ResumeUploadFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> ResumeUploadFileCompleted
        {
            add
            {
                // Lock-free subscription: the new combined delegate is published only if the field
                // has not changed since it was read. Otherwise the loop retries with the latest
                // value, so concurrent add and remove calls are never lost.
                ExtendedAsyncCompletedEventHandler<long> current = ai;
                ExtendedAsyncCompletedEventHandler<long> original;
                do
                {
                    original = current;
                    var updated = (ExtendedAsyncCompletedEventHandler<long>) Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref ai, updated, original);
                }
                while (current != original);
            }
            remove
            {
                // Same compare-and-swap retry as in add. Delegate.Remove returns null when the
                // last handler is removed, which leaves the event empty.
                ExtendedAsyncCompletedEventHandler<long> current = ai;
                ExtendedAsyncCompletedEventHandler<long> original;
                do
                {
                    original = current;
                    var updated = (ExtendedAsyncCompletedEventHandler<long>) Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref ai, updated, original);
                }
                while (current != original);
            }
        }
        /// <summary>
        /// Raises the <see cref="E:ComponentPro.Net.Ftp.ResumeUploadFileCompleted" /> event.
        /// </summary>
        protected virtual void OnResumeUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot cause a null invocation.
            ExtendedAsyncCompletedEventHandler<long> handler = ai;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        /// <summary>
        /// An asynchronous version of the <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFile" /> method.
        /// Resume uploading a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" />.
        /// was called by using the length of the file on a remote server
        /// to skip the beginning of the <paramref name="sourceStream" />. Supports text mode for ASCII transfers.
        /// An optional callback method identifies the method to invoke when the asynchronous
        /// operation completed.
        /// If callback is null, no callback method is invoked.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        ///</summary>
        public Task<long> ResumeUploadFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userToken)
        {
            // Arguments are validated before the task is scheduled, so bad input throws right away
            // instead of surfacing later as a faulted task.
            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            return c_RU.c_WHA<long>(this, callback, userToken, c_LHA, 4, new object[] { sourceStream, remotePath });
        }

        /// <summary>
        /// An asynchronous version of the <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFile" /> method.
        /// Resume uploading a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" />.
        /// was called by using the length of the file on a remote server
        /// to skip the beginning of the <paramref name="sourceStream" />. Supports text mode for ASCII transfers.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        /// When the asynchronous operation starts, the <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFileCompleted" /> event is raised.
        /// </summary>
        public Task<long> ResumeUploadFileAsync(Stream sourceStream, string remotePath, object userToken)
        {
            // Passing OnResumeUploadFileCompleted as the callback is what makes this overload
            // raise the ResumeUploadFileCompleted event.
            return ResumeUploadFileAsync(sourceStream, remotePath, OnResumeUploadFileCompleted, userToken);
        }

        /// <summary>
        /// An asynchronous version of the <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFile" /> method.
        /// Resume uploading a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" />.
        /// was called by using the length of the file on a remote server
        /// to skip the beginning of the <paramref name="sourceStream" />. Supports text mode for ASCII transfers.
        /// When the asynchronous operation starts, the <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFileCompleted" />.
        /// event is raised.
        /// </summary>
        public Task<long> ResumeUploadFileAsync(Stream sourceStream, string remotePath)
        {
            // A null user state is passed, and completion is reported through the
            // ResumeUploadFileCompleted event.
            return ResumeUploadFileAsync(sourceStream, remotePath, OnResumeUploadFileCompleted, null);
        }

        /// <summary>
        /// An asynchronous version of the <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFile" /> method.
        /// Resume uploading a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" />.
        /// was called by using the length of the file on a remote server
        /// to skip the beginning of the file on the local <paramref name="localPath" />. Supports text mode for ASCII transfers.
        /// An optional callback method identifies the method to invoke when the asynchronous
        /// operation completed.
        /// If callback is null, no callback method is invoked.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        ///</summary>
        public Task<long> ResumeUploadFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userToken)
        {
            // Both paths are validated before scheduling, so argument errors are raised
            // synchronously.
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            return c_RU.c_WHA<long>(this, callback, userToken, c_LHA, 3, new object[] { localPath, remotePath });
        }

        /// <summary>
        /// An asynchronous version of the <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFile" /> method.
        /// Resume uploading a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" />.
        /// was called by using the length of the file on a remote server
        /// to skip the beginning of the file on the local <paramref name="localPath" />. Supports text mode for ASCII transfers.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        /// When the asynchronous operation starts, the <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFileCompleted" />.
        /// event is raised.
        /// </summary>
        public Task<long> ResumeUploadFileAsync(string localPath, string remotePath, object userToken)
        {
            return ResumeUploadFileAsync(localPath, remotePath, OnResumeUploadFileCompleted, userToken);
        }

        /// <summary>
        /// An asynchronous version of the <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFile" /> method.
        /// Resume uploading a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" />.
        /// was called by using the length of the file on a remote server
        /// to skip the beginning of the file on the local <paramref name="localPath" />. Supports text mode for ASCII transfers.
        /// When the asynchronous operation starts, the <see cref="M:ComponentPro.Net.Ftp.ResumeUploadFileCompleted" />.
        /// event is raised.
        /// </summary>
        public Task<long> ResumeUploadFileAsync(string localPath, string remotePath)
        {
            return ResumeUploadFileAsync(localPath, remotePath, OnResumeUploadFileCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous <see cref="M:ComponentPro.Net.Ftp.ResumeDownloadFileAsync" /> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ResumeDownloadFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> ResumeDownloadFileCompleted
        {
            add
            {
                // Same lock-free compare-and-swap subscription as ResumeUploadFileCompleted, but
                // on its own field.
                ExtendedAsyncCompletedEventHandler<long> current = aj;
                ExtendedAsyncCompletedEventHandler<long> original;
                do
                {
                    original = current;
                    var updated = (ExtendedAsyncCompletedEventHandler<long>) Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref aj, updated, original);
                }
                while (current != original);
            }
            remove
            {
                // The remove loop retries until the swap succeeds against the current delegate
                // list.
                ExtendedAsyncCompletedEventHandler<long> current = aj;
                ExtendedAsyncCompletedEventHandler<long> original;
                do
                {
                    original = current;
                    var updated = (ExtendedAsyncCompletedEventHandler<long>) Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref aj, updated, original);
                }
                while (current != original);
            }
        }
        /// <summary>
        /// Raises the <see cref="E:ComponentPro.Net.Ftp.ResumeDownloadFileCompleted" /> event.
        /// </summary>
        protected virtual void OnResumeDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // The local copy guards against a concurrent unsubscribe between the check and the
            // call.
            ExtendedAsyncCompletedEventHandler<long> handler = aj;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        /// <summary>
        /// An asynchronous version of the <see cref="M:ComponentPro.Net.Ftp.ResumeDownloadFile" /> method.
        /// Resume downloads a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" /> was called
        /// by using the length of the file on <paramref name="localPath" /> to skip the beginning of the <paramref name="remotePath" />
        /// on a remote server. Supports text mode for ASCII transfers.
        /// An optional callback method identifies the method to invoke when the asynchronous
        /// operation completes.
        /// If callback is null, no callback method is invoked.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        ///</summary>
        public Task<long> ResumeDownloadFileAsync(string remotePath, string localPath, ExtendedAsyncCompletedEventHandler<long> callback, object userToken)
        {
            // Validation happens before scheduling, so bad paths throw on the caller's thread.
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            return c_RU.c_WHA<long>(this, callback, userToken, c_LHA, 5, new object[] { remotePath, localPath });
        }

        /// <summary>
        /// An asynchronous version of the <see cref="M:ComponentPro.Net.Ftp.ResumeDownloadFile" /> method.
        /// Resume downloads a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" /> was called
        /// by using the length of the file on <paramref name="localPath" /> to skip the beginning of the <paramref name="remotePath" />
        /// on a remote server. Supports text mode for ASCII transfers.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        /// When the asynchronous operation starts, the <see cref="M:ComponentPro.Net.Ftp.ResumeDownloadFileCompleted" /> event is raised.
        /// </summary>
        public Task<long> ResumeDownloadFileAsync(string localPath, string remotePath, object userToken)
        {
            return ResumeDownloadFileAsync(remotePath, localPath, OnResumeDownloadFileCompleted, userToken);
        }

        /// <summary>
        /// An asynchronous version of the <see cref="M:ComponentPro.Net.Ftp.ResumeDownloadFile" /> method.
        /// Resume downloads a file from where the <see cref="M:ComponentPro.Net.Ftp.AbortAsync" /> was called
        /// by using the length of the file on <paramref name="localPath" /> to skip the beginning of the <paramref name="remotePath" />
        /// on a remote server. Supports text mode for ASCII transfers.
        /// When the asynchronous operation starts, the <see cref="M:ComponentPro.Net.Ftp.ResumeDownloadFileCompleted" /> event is raised.
        /// </summary>
        public Task<long> ResumeDownloadFileAsync(string localPath, string remotePath)
        {
            return ResumeDownloadFileAsync(remotePath, localPath, OnResumeDownloadFileCompleted, null);
        }

        #endregion

        #region Data Transfer operations

        private void ValidateUploadArguments(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            FileSystemPath.ValidateLocalPath(remotePath, "remotePath");
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            // A negative remote offset is rejected before any connection work.
            if (remoteOffset < 0L)
            {
                throw new System.ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            // The local offset and the length are checked together here. A length of -1 is what
            // the public overloads pass to mean "to the end of the file".
            c_QU.c_OEA(localOffset, "localOffset", length, "length");
        }

        private long UploadFileCore(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            // Validation runs first so that no transfer starts with bad arguments.
            ValidateUploadArguments(remotePath, localPath, remoteOffset, localOffset, length);
            return new DiskFileSystem().c_WAA(null, localPath, localOffset, this, null, remotePath, remoteOffset, length, c_FAA);
        }

        private void ValidateUploadArguments(string remotePath, Stream sourceStream, long remoteOffset, long length)
        {
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            // A null stream is rejected here. The stream's own position is not used for the read
            // start; 0 is passed as the source offset below.
            if (sourceStream == null)
            {
                throw new System.ArgumentNullException("sourceStream");
            }
            c_QU.c_OEA(remoteOffset, "remoteOffset", length, "length");
        }

        private long UploadFileCore(string remotePath, Stream sourceStream, long remoteOffset, long length)
        {
            ValidateUploadArguments(remotePath, sourceStream, remoteOffset, length);
            return c_QGA(sourceStream, 0L, this, null, remotePath, remoteOffset, length, c_FAA);
        }

        private void ValidateDownloadArguments(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            // A negative remote offset is rejected before any transfer work.
            if (remoteOffset < 0L)
            {
                throw new System.ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            c_QU.c_OEA(localOffset, "localOffset", length, "length");
        }

        private long DownloadFileCore(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            // Validation runs first so that no local file is touched when the arguments are bad.
            ValidateDownloadArguments(remotePath, localPath, remoteOffset, localOffset, length);
            return base.c_WAA(null, remotePath, remoteOffset, new DiskFileSystem(), null, localPath, localOffset, length, c_FAA);
        }

        private void ValidateDownloadArguments(string remotePath, Stream outputStream, long remoteOffset, long length)
        {
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            if (outputStream == null)
            {
                throw new System.ArgumentNullException("outputStream");
            }
            c_QU.c_OEA(remoteOffset, "remoteOffset", length, "length");
        }

        private long DownloadFileCore(string remotePath, Stream outputStream, long remoteOffset, long length)
        {
            // Validation runs first so that nothing is written to the stream when the arguments
            // are bad.
            ValidateDownloadArguments(remotePath, outputStream, remoteOffset, length);
            return base.c_WAA(null, remotePath, outputStream, remoteOffset, length, c_FAA);
        }

        /// <summary>
        /// Uploads a file from the <paramref name="sourceStream" /> to a remote FTP server. Supports text mode for ASCII transfers.
        /// </summary>
        public long UploadFile(Stream sourceStream, string remotePath)
        {
            // Offset 0 and length -1 transfer the whole stream to the start of the remote file.
            return UploadFileCore(remotePath, sourceStream, 0L, -1L);
        }

        /// <summary>
        /// Uploads a file from the <paramref name="localPath" /> to a remote FTP server. Supports text mode for ASCII transfers.
        /// </summary>
        public long UploadFile(string localPath, string remotePath)
        {
            // Both offsets 0 and length -1 upload the whole local file.
            return UploadFileCore(remotePath, localPath, 0L, 0L, -1L);
        }

        /// <summary>
        /// Uploads a file from the <paramref name="sourceStream" /> to a remote FTP server. The stream
        /// is set to <paramref name="remoteOffset" /> position before
        /// the operation. If 'remoteOffset' is 0, the operation proceed in the same way as the <see cref="M:ComponentPro.Net.Ftp.UploadFile(System.IO.Stream,System.String)" />
        /// method. Supports text mode for ASCII transfers.
        /// </summary>
        public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
        {
            return UploadFileCore(remotePath, sourceStream, remoteOffset, length);
        }

        /// <summary>
        /// Uploads a file from the <paramref name="sourceStream" /> to a remote FTP server. The stream
        /// is set to <paramref name="remoteOffset" /> position before
        /// the operation. If 'remoteOffset' is 0, the operation proceed in the same way as the <see cref="M:ComponentPro.Net.Ftp.UploadFile(System.IO.Stream,System.String)" />
        /// method. Supports text mode for ASCII transfers.
        /// </summary>
        public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset)
        {
            // Length -1 means everything from the offset to the end of the stream.
            return UploadFileCore(remotePath, sourceStream, remoteOffset, -1L);
        }

        /// <summary>
        /// Uploads a file from the <paramref name="localPath" /> to a remote FTP server. The file is
        /// uploaded starting at <paramref name="localOffset" /> position
        /// and the <paramref name="remoteOffset" /> is set to <paramref name="remoteOffset" /> position before
        /// the operation. If 'remoteOffset' and 'localOffset' are both 0, the operation proceed in the
        /// same way as the <see cref="M:ComponentPro.Net.Ftp.UploadFile(System.String,System.String)" /> method. Supports text mode for ASCII transfers.
        /// </summary>
        public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length)
        {
            return UploadFileCore(remotePath, localPath, remoteOffset, localOffset, length);
        }

        /// <summary>
        /// Uploads a file from the <paramref name="localPath" /> to a remote FTP server. The file is
        /// uploaded starting at <paramref name="localOffset" /> position
        /// and the <paramref name="remoteOffset" /> is set to <paramref name="remoteOffset" /> position before
        /// the operation. If 'remoteOffset' and 'localOffset' are both 0, the operation proceed in the
        /// same way as the <see cref="M:ComponentPro.Net.Ftp.UploadFile(System.String,System.String)" /> method. Supports text mode for ASCII transfers.
        /// </summary>
        public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset)
        {
            // Length -1 means everything from localOffset to the end of the local file.
            return UploadFileCore(remotePath, localPath, remoteOffset, localOffset, -1L);
        }

        /// <summary>
        /// Downloads a file from a remote FTP server to the <paramref name="localPath" />. Supports text mode for ASCII transfers.
        /// </summary>
        public long DownloadFile(string remotePath, string localPath)
        {
            // Both offsets 0 and length -1 download the whole remote file.
            return DownloadFileCore(remotePath, localPath, 0L, 0L, -1L);
        }

        /// <summary>
        /// Downloads a file from a remote FTP server to the <paramref name="localPath" />, starting from <paramref
        /// name="localOffset" /> and <paramref name="remoteOffset" />. If <paramref name="localOffset"
        /// /> and <paramref name="remoteOffset" /> are both 0,
        /// the file is downloaded in the same manner as the <see cref="M:ComponentPro.Net.Ftp.DownloadFile(System.String,System.String)" /> method does.
        /// Supports text mode for ASCII transfers.
        /// </summary>
        public long DownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset)
        {
            // Length -1 downloads from remoteOffset to the end of the remote file.
            return DownloadFileCore(remotePath, localPath, remoteOffset, localOffset, -1L);
        }

        /// <summary>
        /// Downloads a file from a remote FTP server to the <paramref name="localPath" />, starting from <paramref
        /// name="localOffset" /> and <paramref name="remoteOffset" />.
        /// If length argument -1, the file is downloaded from the <paramref
        /// name="remoteOffset" /> to the end of the file in the same manner as the <see cref="M:ComponentPro.Net.Ftp.DownloadFile(System.String,System.String)" />
        /// method does. Supports text mode for ASCII transfers.
        /// </summary>
        public long DownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
        {
            return DownloadFileCore(remotePath, localPath, remoteOffset, localOffset, length);
        }

        /// <summary>
        /// Downloads a file from a remote FTP server to the <paramref name="outputStream" />, starting
        /// from <paramref name="remoteOffset" />. If <paramref name="remoteOffset" /> is 0, the file is
        /// downloaded in the same manner as the <see cref="M:ComponentPro.Net.Ftp.DownloadFile(System.String,System.IO.Stream)" /> method does. Supports
        /// text mode for ASCII transfers.
        /// </summary>
        public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset)
        {
            return DownloadFileCore(remotePath, outputStream, remoteOffset, -1L);
        }

        /// <summary>
        /// Downloads a file from a remote FTP server to the <paramref name="outputStream" />, starting
        /// from <paramref name="remoteOffset" />. If <paramref name="remoteOffset" /> is 0, the file is
        /// downloaded in the same manner as the <see cref="M:ComponentPro.Net.Ftp.DownloadFile(System.String,System.IO.Stream)" /> method does. Supports
        /// text mode for ASCII transfers.
        /// </summary>
        public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset, long length)
        {
            return DownloadFileCore(remotePath, outputStream, remoteOffset, length);
        }

        /// <summary>
        /// Downloads a file from a remote FTP server to the seekable <paramref name="outputStream" />. Supports
        /// text mode for ASCII transfers.
        /// </summary>
        public long DownloadFile(string remotePath, Stream outputStream)
        {
            // Offset 0 and length -1 download the whole remote file into the stream.
            return DownloadFileCore(remotePath, outputStream, 0L, -1L);
        }

        #endregion

        #region Data Transfer Operations - Asynchronous Methods

        /// <summary>
        /// Occurs when an asynchronous <see cref="M:ComponentPro.Net.Ftp.UploadFileAsync" /> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous UploadFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> UploadFileCompleted
        {
            add
            {
                // Same lock-free compare-and-swap subscription as the other completion events, on
                // its own field.
                ExtendedAsyncCompletedEventHandler<long> current = ak;
                ExtendedAsyncCompletedEventHandler<long> original;
                do
                {
                    original = current;
                    var updated = (ExtendedAsyncCompletedEventHandler<long>) Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref ak, updated, original);
                }
                while (current != original);
            }
            remove
            {
                // The remove loop retries until it swaps against an unchanged delegate list.
                ExtendedAsyncCompletedEventHandler<long> current = ak;
                ExtendedAsyncCompletedEventHandler<long> original;
                do
                {
                    original = current;
                    var updated = (ExtendedAsyncCompletedEventHandler<long>) Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref ak, updated, original);
                }
                while (current != original);
            }
        }
        /// <summary>
        /// Raises the <see cref="E:ComponentPro.Net.Ftp.UploadFileCompleted" /> event.
        /// </summary>
        protected virtual void OnUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // The local copy protects against a concurrent unsubscribe between the check and the
            // call.
            ExtendedAsyncCompletedEventHandler<long> handler = ak;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private Task<long> UploadFileAsyncCore(string remotePath, string localPath, long remoteOffset, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // These arguments are checked before the task is queued, so argument exceptions reach
            // the caller directly and not through the task.
            ValidateUploadArguments(remotePath, localPath, remoteOffset, localOffset, length);
            return c_RU.c_WHA<long>(this, callback, userState, c_LHA, 20, new object[] { remotePath, localPath, remoteOffset, localOffset, length });
        }

        private Task<long> UploadFileAsyncCore(string remotePath, Stream sourceStream, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // The stream is checked for null before the task is queued, so that error reaches the
            // caller directly and not through the task.
            ValidateUploadArguments(remotePath, sourceStream, remoteOffset, length);
            return c_RU.c_WHA<long>(this, callback, userState, c_LHA, 21, new object[] { remotePath, sourceStream, remoteOffset, length });
        }

        /// <summary>
        /// An asynchronous version of the <see cref="M:ComponentPro.Net.Ftp.UploadFile(System.IO.Stream,System.String)" />
        /// method. Uploads a file from the <paramref name="sourceStream" /> to a remote FTP server.
        /// An optional callback method identifies the method to invoke when the asynchronous
        /// operation completes.
        /// If callback is null, no callback method is invoked.
        /// An optional user-state object contains state information and any application specific data.
        /// You can retrieve the custom object in the callback method.
        /// Supports text mode for ASCII transfers.
        /// </summary>
        public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            // Offset 0 and length -1 upload the whole stream, and the caller's callback and state
            // are passed on unchanged.
            return UploadFileAsyncCore(remotePath, sourceStream, 0L, -1L, callback, userState);
        }

        #endregion
    }
}
