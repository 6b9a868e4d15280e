using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Text.RegularExpressions;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Security;
using ComponentPro.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace ComponentPro.Net
{
    #region Ftp class

    /// <summary>
    /// Represents an FTP file system.
    /// </summary>
    public partial class Ftp : FileSystem, ITraceSource, IRemoteFileSystem
    {
#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        /// <summary>
        /// Occurs when a listing operation makes progress.
        /// </summary>
        public event EventHandler<RemoteFileSystemListProgressEventArgs> ListProgress
        {
            add
            {
                // The handler is added without a lock. The combined delegate is swapped in with
                // CompareExchange, and the loop retries if another thread changed cq in the
                // meantime, so concurrent subscribers are not lost.
                EventHandler<RemoteFileSystemListProgressEventArgs> current = cq;
                EventHandler<RemoteFileSystemListProgressEventArgs> previous;
                do
                {
                    previous = current;
                    EventHandler<RemoteFileSystemListProgressEventArgs> combined = (EventHandler<RemoteFileSystemListProgressEventArgs>)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref cq, combined, previous);
                } while (current != previous);
            }
            remove
            {
                // This mirrors add. Delegate.Remove is retried until the swap applies to the value
                // that was just read.
                EventHandler<RemoteFileSystemListProgressEventArgs> current = cq;
                EventHandler<RemoteFileSystemListProgressEventArgs> previous;
                do
                {
                    previous = current;
                    EventHandler<RemoteFileSystemListProgressEventArgs> remaining = (EventHandler<RemoteFileSystemListProgressEventArgs>)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref cq, remaining, previous);
                } while (current != previous);
            }
        }
#endif

        object[] IRemoteFileSystem.GetConnectionParameters()
        {
            return cr;
        }

        object[] IRemoteFileSystem.GetAuthenticationParameters()
        {
            return cs;
        }

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        /// <summary>
        /// Returns the parts of the item information that need to be retrieved before a transfer.
        /// </summary>
        protected internal override GetItemInfoParts GetItemInfoPartsBeforeTransferring(FileSystem anotherFileSystem, bool copy)
        {
            // In None and Skip transfer-info modes no item information is fetched before a
            // transfer.
            if (av == TransferInfoMode.None || av == TransferInfoMode.Skip)
                return GetItemInfoParts.None;
            return base.GetItemInfoPartsBeforeTransferring(anotherFileSystem, copy);
        }
#endif

        /// <summary>
        /// Gets the characters used to separate directories in a path.
        /// </summary>
        public override char[] DirectorySeparators
        {
            get { return FileSystemPath.DefaultDirectorySeparators; }
        }

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        /// <summary>
        /// Gets the characters that are not allowed in a path.
        /// </summary>
        public override char[] InvalidPathChars
        {
            get { return FileSystemPath.DefaultInvalidPathChars; }
        }
#endif

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get { return CanGetStreamResult.SupportsOffset; }
        }
#endif

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get { return CanGetStreamResult.SupportsOffset; }
        }
#endif

        /// <summary>
        /// Creates a file information object for the specified path without contacting the server.
        /// </summary>
        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            string fullPath = IsPathRooted(path) ? path : CombinePath(dj, path);
            if (PathNormalization)
                fullPath = base.NormalizePath(fullPath, true, OptionValue.Auto, OptionValue.No);
            // No server round trip happens here. The length is -1 and the times are MinValue to
            // mark them as unknown.
            return new FtpFileInfo(this, fullPath, originalPath, -1L, isFile ? FtpFileType.File : FtpFileType.Directory, DateTime.MinValue, DateTime.MinValue);
        }

        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
        {
            FtpFileInfo info = (FtpFileInfo)GetItemInfoSync(path, infoParts, asyncOp);
            // When the item is not found on the server, a file entry is built from the path alone.
            // The original path is cleared for rooted paths, and for relative ones when the
            // current directory cannot be read.
            if (info == null)
            {
                string fullPath = path;
                if (!IsPathRooted(path))
                {
                    try
                    {
                        fullPath = CombinePath(GetCurrentDirectorySync(asyncOp), path);
                    }
                    catch
                    {
                        path = null;
                    }
                }
                else
                    path = null;
                info = new FtpFileInfo(this, fullPath, path, -1L, FtpFileType.File, DateTime.MinValue, DateTime.MinValue);
            }
            return info;
        }

        protected internal override FileInfoCollection CreateItemCollection()
        {
            return new FileInfoCollection<FtpFileInfo>();
        }

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            return BeginGetUploadStreamSync(NormalizeFileSystemPath(file.OriginalPath), SeekOrigin.Begin, offset, asyncOp);
        }
#endif

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            return BeginGetDownloadStreamSync(NormalizeFileSystemPath(file.OriginalPath), SeekOrigin.Begin, offset, asyncOp);
        }
#endif

        /// <summary>
        /// Gets the features of this file system.
        /// </summary>
        public override FileSystemFeatures FileSystemFeatures
        {
            get { return cu; }
        }

        /// <summary>
        /// Gets or sets whether to change the current directory before listing a directory.
        /// </summary>
        public bool ChangeDirectoryBeforeListing
        {
            get { return cv; }
            set { cv = value; }
        }

        /// <summary>
        /// Gets or sets whether to change the current directory before a file operation.
        /// </summary>
        public bool ChangeDirectoryBeforeFileOperation
        {
            get { return cw; }
            set { cw = value; }
        }

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        protected internal override FileSystem Clone()
        {
            Ftp clone = new Ftp();
            CopyMembersToAnotherSystem(clone);
            clone.cs = cs;
            // Field-by-field copy of the connection settings. Config is cloned so the copies do
            // not share one mutable FtpConfig. A field added to the class needs a line here as
            // well.
            clone.b = b;
            clone.c = c;
            clone.af = af;
            clone.cr = cr;
            clone.cv = cv;
            clone.cw = cw;
            clone.ah = ah;
            clone.ai = ai;
            clone.aj = aj;
            clone.ei = ei;
            clone.ek = ek;
            clone.eq = eq;
            clone.ev = ev;
            clone.q = q;
            clone.dk = dk;
            clone.eu = eu;
            clone.de = de;
            clone.df = df;
            clone.l = l;
            clone.m = m;
            clone.dd = dd;
            clone.dc = dc;
            clone.ep = ep;
            clone.ey = (FtpConfig)ey.Clone();
            clone.cm = cm;
            clone.cl = cl;
            clone.cn = cn;
            clone.co = co;
            clone.cp = cp;
            clone.cy = cy;
            return clone;
        }
#endif

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        protected internal override void EnsureFileSystem(FileSystem fileSystem, object[] conn, object[] authn)
        {
            cx = FileSystem.IsSameConnection(this, conn, authn);
        }
#endif

        /// <summary>
        /// Returns the current state of the Ftp object.
        /// </summary>
        public RemoteFileSystemState State
        {
            get { return ad; }
        }

        /// <summary>
        /// Gets the local network endpoint used to make FTP connection.
        /// </summary>
        /// <value>
        /// If the Ftp object has not made a connection to an FTP server, an exception is thrown.
        /// </value>
        public EndPoint LocalEndPoint
        {
            get
            {
                lock (fb)
                {
                    if (dy == null)
                        throw new InvalidOperationException("Not connected to the server.");
                    return dy.LocalEndPoint;
                }
            }
        }

        /// <summary>
        /// Gets the network endpoint of the FTP server.
        /// </summary>
        /// <value>
        /// If the Ftp object has not made a connection to an FTP server, an exception is thrown.
        /// </value>
        public EndPoint RemoteEndPoint
        {
            get
            {
                lock (fb)
                {
                    if (dy == null)
                        throw new InvalidOperationException("Not connected to the server.");
                    return dy.RemoteEndPoint;
                }
            }
        }

        /// <summary>
        /// Gets the state of the data transfer between this Ftp object and the remote file system.
        /// </summary>
        public TransferState TransferState { get { return fd; } }

        /// <summary>
        /// Gets the type of the remote FTP server.
        /// </summary>
        public FtpServerType ServerType { get { return ev; } }

        /// <summary>
        /// Gets or sets the time-out value in milliseconds for send and receive operations of FTP protocol.
        /// </summary>
        /// <value>
        /// The value -1 indicates waiting until send and receive operations are completed.
        /// The time-out value must be positive and cannot be less than one second, otherwise it will be set silently to one second.
        /// </value>
        public int Timeout
        {
            get { return q; }
            set
            {
                // -1 means no timeout and anything below -1 is rejected. 0 also becomes -1, and
                // values from 1 to 999 are raised to 1000, so 500 is stored as 1000.
                if (value < -1)
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                if (value < 1) value = -1;
                else if (value < 1000) value = 1000;
                q = value;
            }
        }

        /// <summary>
        /// Gets or sets the time-out value in milliseconds between issuing the ABOR command and before sending exception controlling the flow of the communications to the server.
        /// </summary>
        /// <value>
        /// A value less than one second is set silently to one second.
        /// </value>
        public int AbortTimeout
        {
            get { return dk; }
            set
            {
                // Values below one second are raised to 1000, including zero and negatives.
                if (value < 1000) value = 1000;
                dk = value;
            }
        }

        /// <summary>
        /// Gets a Boolean value specifying whether this connection is a secure connection.
        /// </summary>
        public bool IsConnectionSecured
        {
            get
            {
                lock (fb)
                {
                    if (dy == null)
                        throw new InvalidOperationException("Not connected to the server.");
                    return es;
                }
            }
        }

        /// <summary>
        /// If this property is true and the connection is made using SsleExplicitAuth or SslImplicit, the data connections are also secured.
        /// </summary>
        public bool SecureDataTransfers
        {
            get { return eu; }
            set { eu = value; }
        }

        internal PortRange DataPortRange
        {
            get { return null; }
        }

        /// <summary>
        /// Gets or sets the interval in seconds sends a keepalive message to keep FTP server waiting in a long data transfer operation open.
        /// </summary>
        /// <remarks>The value is in second. Assigned values must be positive or zero. If the value is zero no keepalive messages will be sent.</remarks>
        public int KeepAliveDuringTransferInterval
        {
            // The value is stored in milliseconds and exposed in seconds. The 2147483 upper bound
            // keeps value * 1000 within int range: 2147483 * 1000 = 2147483000, which is below
            // 2147483647.
            get { return dc / 1000; }
            set
            {
                if (value < 0 || value > 2147483)
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                dc = value * 1000;
            }
        }

        /// <summary>
        /// Gets or sets the interval in seconds sends a keepalive message to keep the control channel to the FTP server open when no transfer is being performed.
        /// </summary>
        /// <remarks>The value is in second. Assigned values must be positive or zero. If the value is zero no keepalive messages will be sent.</remarks>
        public int KeepAliveDuringIdleInterval
        {
            get { return dd / 1000; }
            set
            {
                if (value < 0 || value > 2147483)
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                dd = value * 1000;
            }
        }

        /// <summary>
        /// Gets or sets the maximum KB/sec speed for downloading.
        /// </summary>
        /// <remarks>Speed less than 1 KB/sec is ignored (no speed limit).</remarks>
        public int MaxDownloadSpeed
        {
            get { return l; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                // The lock makes the new limit apply to a counting stream that is already active,
                // so a running transfer is throttled straight away.
                lock (fb)
                {
                    l = value;
                    var countingStream = ed;
                    if (countingStream != null)
                        countingStream.MaximumReadKilobytesPerSecond = l;
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum KB/sec speed for uploading.
        /// </summary>
        /// <remarks>Speed less than 1 KB/sec is ignored (no speed limit).</remarks>
        public int MaxUploadSpeed
        {
            get { return m; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                lock (fb)
                {
                    m = value;
                    var countingStream = ed;
                    if (countingStream != null)
                        countingStream.MaximumWriteKilobytesPerSecond = m;
                }
            }
        }

        /// <summary>
        /// Indicates whether to try first passive mode in the data connection initiation.
        /// </summary>
        public bool Passive
        {
            get { return ep; }
            set { ep = value; }
        }

        /// <summary>
        /// Gets or sets the transfer mode of files sent to or from the file system.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The <b>value</b> parameter is not <b>Stream</b>,
        /// <b>Block</b> or <b>Zlib</b>.</exception>
        public FtpTransferMode TransferMode
        {
            get { return ee; }
            set
            {
                switch (value)
                {
                    case FtpTransferMode.Stream:
                    case FtpTransferMode.Zlib:
                    case FtpTransferMode.Block:
                        ee = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the file which is to be sent to this file system.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The <b>value</b> parameter is not <b>Binary</b> or <b>Text</b>.</exception>
        public FileTransferType TransferType
        {
            get { return ef; }
            set
            {
                switch (value)
                {
                    case FileTransferType.Binary:
                    case FileTransferType.Ascii:
                        ef = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
            }
        }

        /// <summary>
        /// Represents the encoding of the RemoteFileSystem.
        /// </summary>
        /// <value>
        /// <para>
        /// The value of this property is used to encode and decode the commands that
        /// the <b>Ftp</b> object sends to and receives from the FTP server.
        /// </para>
        /// <para>
        /// <b>Encoding</b> class is defined in the System.Text namespace. You can create a new encoding object by specifying a code page or set Ftp.Encoding property to an <b>Encoding</b> object fetched from <b>Encoding.GetEncoding</b>.
        /// </para>
        /// </value>
        /// <exception cref="ArgumentNullException">
        /// <para>
        ///	The value was null.
        ///	</para>
        ///	</exception>
        public Encoding Encoding
        {
            get { return ei; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                ei = value;
            }
        }

        /// <summary>
        /// Returns the configuration object for the FTP client.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <para>
        ///	The value was null.
        ///	</para>
        ///	<para>
        ///	This property cannot be set to be null value.
        ///	</para></exception>
        public FtpConfig Config
        {
            get { return ey; }
            set
            {
                if (value == null) throw new ArgumentNullException("value", "Value cannot be null.");
                lock (fb)
                    ey = value;
            }
        }

        /// <summary>
        /// Gets or sets write buffer size.
        /// </summary>
        /// <value>
        /// Specify the size in bytes. Negative value is not allowed.
		/// The minimum value is 1024 and the maximum value is 16777216.
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException">A value less than 1024 or greater than 16777216 is specified.</exception>
        public int UploadBufferSize
        {
            get { return de; }
            set
            {
                if (value < 1024 || value > 16777216)
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                // A shared buffer dq that already exists is grown when it is too small for the new
                // size, and it is never shrunk. The same applies to DownloadBufferSize.
                if (dq != null && value > dq.Length)
                    dq = new byte[value];
                de = value;
            }
        }

        /// <summary>
        /// Gets or sets read buffer size.
        /// </summary>
        /// <value>
        /// Specify the size in bytes. Negative value is not allowed.
		/// The minimum value is 1024 and the maximum value is 16777216.
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException">A value less than 1024 or greater than 16777216 is specified.</exception>
        public int DownloadBufferSize
        {
            get { return df; }
            set
            {
                if (value < 1024 || value > 16777216)
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                if (dq != null && value > dq.Length)
                    dq = new byte[value];
                df = value;
            }
        }

        /// <summary>
        /// Returns the features supported by the FTP server.
        /// </summary>
        /// <exception cref="InvalidOperationException">Not connected to the server or logged on yet.</exception>
        public FtpFeatures SupportedFeatures
        {
            get
            {
                FtpFeatures features;
                lock (fb)
                {
                    // Server features are known only after logon, so reading them before then
                    // throws.
                    if (!dx)
                        throw new InvalidOperationException("Not connected to the server.");
                    features = fa;
                }
                return features;
            }
        }

        /// <summary>
        /// Gets and sets the features supported by the Ftp object, i.e. the requested features.
        /// </summary>
        public FtpFeatures EnabledFeatures
        {
            get { return eh; }
            set
            {
                // The state change is bracketed with PrepareChangeState and OnStateChanged so
                // listeners see it as a single transition.
                PrepareChangeState();
                eh = value;
                OnStateChanged();
            }
        }
        #region FileSystem Members

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        /// <summary>
        /// Disposes this object.
        /// </summary>
        /// <param name="disposing">Value is true if this method is called by one of the overrides of the Close
        /// method, false if this method is called by the Finalize.</param>
        protected override void Dispose(bool disposing)
        {
            lock (fb)
            {
                // Disconnect errors are swallowed so disposal always completes, even when the
                // connection has already dropped.
                if (dx)
                {
                    try
                    {
                        this.Disconnect(null);
                    }
                    catch { }
                }
                if (ad != RemoteFileSystemState.Closed)
                {
                    RemoteFileSystemState oldState = ad;
                    ad = RemoteFileSystemState.Closed;
                    // The state change is raised only when disposing, because raising events from
                    // a finalizer could touch objects that are already finalized.
                    if (disposing)
                        OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, RemoteFileSystemState.Closed, null));
                }
            }
            // The finalizer path uses the non-blocking cache removal so it never waits on locks.
            if (disposing)
                RemoveOperationCache(OperationCacheScope.All, null);
            else
                RemoveOperationCacheNonBlocking();
            base.Dispose(disposing);
        }
#endif

        /// <summary>
        /// Cancels the data transfer operation in progress.
        /// </summary>
        /// <returns>Returns true if the asynchronous operation was found and is to be canceled, false otherwise.</returns>
        public override bool Cancel()
        {
            return base.Cancel();
        }

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        /// <include file='Docs.xml' path='LanbeRen_wNet/Cancel1/*'/>
        public override bool Cancel(object userState)
        {
            // A transfer in progress is stopped first, unless that user state is already being
            // canceled. A connected session is also disconnected.
            if (en && !IsCanceling(userState))
                this.CancelTransferSync();
            if (ad == RemoteFileSystemState.Connected)
                Disconnect();
            return base.Cancel(userState);
        }
#endif

        #endregion

        /// <include file='Docs.xml' path='LanbeRen_wNet/Connect1/*'/>
        void IRemoteFileSystem.Connect(params object[] parameters)
        {
            if (parameters == null)
                throw new FtpException("Not connected to the server or the connection parameters have not been set.");
            // The parameters are host, port and an optional SslSecurityMode. Wrong types are
            // reported as an ArgumentException rather than an InvalidCastException.
            if (parameters.Length < 2 || parameters.Length > 3)
                throw new ArgumentException("First item must be server address, the second item must be port number and the third parameter can optionally be the security mode.", "parameters");
            string hostName;
            int port;
            SslSecurityMode security;
            try
            {
                hostName = (string)parameters[0];
                port = (int)parameters[1];
                security = parameters.Length > 2 ? (SslSecurityMode)parameters[2] : SslSecurityMode.None;
            }
            catch
            {
                throw new ArgumentException("First item must be server address, the second item must be port number and the third parameter can optionally be the security mode.", "parameters");
            }
            Connect(hostName, port, security);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Ftp_Connect2/*'/>
        public void Connect(string serverName, int serverPort)
        {
            Connect(serverName, serverPort, SslSecurityMode.None);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Ftp_Connect3/*'/>
        public void Connect(string serverName)
        {
            Connect(serverName, DefaultPort, SslSecurityMode.None);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Ftp_Connect4/*'/>
        public void Connect(string serverName, SslSecurityMode security)
        {
            // Port 0 is passed here, and SetParametersForConnecting resolves the actual port for
            // the chosen security mode.
            Connect(serverName, 0, security);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Ftp_Connect/*'/>
        public void Connect(string serverName, int serverPort, SslSecurityMode security)
        {
            SetParametersForConnecting(ref serverName, ref serverPort, security);
            OpenConnection(serverName, serverPort, null, security, ey.SslExplicitAuthType, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Disconnect1/*'/>
        void IRemoteFileSystem.Disconnect()
        {
            Disconnect(null);
        }

        /// <summary>
        /// Disconnects from the FTP server.
        /// </summary>
        /// <returns>The response of the server.</returns>
        public string Disconnect()
        {
            return Disconnect(null);
        }

		internal void SetDirectory(string pathname, AsyncOperation asyncOp)
		{
			// An empty path or the base path cy resets to cy and clears the cached relative
			// directory cz. The next call then starts from a known location.
			if (String.IsNullOrEmpty(pathname) || pathname == cy)
			{
				SetCurrentDirectorySync(cy, asyncOp);
				cz = null;
				return;
			}
			// The server is already in this directory, so no command is sent.
			if (pathname == cz)
				return;

			string mappedPathname = pathname;
			// A path under cy is mapped to its part relative to cy. When that part also lies under
			// cz, only the remainder below cz is sent as the directory change.
			if (IsDescendant(pathname, cy))
			{
				mappedPathname = SubPath(pathname, cy);
				if (cz != null && IsDescendant(mappedPathname, cz))
					pathname = SubPath(mappedPathname, cz);
			}
			else if (cz != null && !IsPathRooted(pathname))
			{
				if (IsDescendant(pathname, cz))
					pathname = pathname.Substring(cz.Length + 1);
				else
				{
					// The first time a relative change from cy fails, da records it. Later calls
					// then skip the attempt and reset to cy instead.
					if (!da)
					{
						try
						{
							string descendant = CombinePath(cy, pathname);
							SetCurrentDirectorySync(descendant, asyncOp);
							cz = mappedPathname;
							return;
						}
						catch
						{
							da = true;
						}
					}
					// The server is reset to cy and cz is cleared, so the relative path below
					// resolves against cy.
					SetCurrentDirectorySync(cy, asyncOp);
					cz = null;
				}
			}
			// From here cz holds the path mapped against cy, not the shorter form that was sent.
			// Later comparisons in this method and in NormalizeFileSystemPath depend on that.
			SetCurrentDirectorySync(pathname, asyncOp);
			cz = mappedPathname;
		}

        string NormalizeFileSystemPath(string path)
        {
            // Paths are rewritten only when a base directory cy exists and one of the
            // change-directory options is on. In every other case the path is returned as given.
            if (cy != null)
            {
                if (cv || cw)
                {
                    string mappedPath = path;
                    if (IsPathRooted(path) && IsDescendant(path, cy))
                        mappedPath = SubPath(path, cy);
                    // No cached current directory means the server sits at cy, so a path relative
                    // to cy is enough.
                    if (String.IsNullOrEmpty(cz))
                        return mappedPath;
                    if (IsDescendant(mappedPath, cz))
                        return SubPath(mappedPath, cz);
                    // A relative path that is not under cz is made absolute against cy, because
                    // the server's current directory is not cy.
                    if (!IsPathRooted(mappedPath))
                        return CombinePath(cy, mappedPath);
                }
            }
            return path;
        }
        #region File transfer support

        /// <include file='Docs.xml' path='LanbeRen_wNet/Get_Download_Stream_12/*'/>
        public Stream GetDownloadStream(string remotePath)
        {
            return GetDownloadStream(remotePath, SeekOrigin.Begin, 0);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Get_Download_Stream_34/*'/>
        public Stream GetDownloadStream(string remotePath, SeekOrigin origin, long offset)
        {
            ValidatePath(remotePath, "remotePath");
            Validate.SeekOriginAndOffset(origin, offset, "offset");
            return BeginGetDownloadStreamSync(remotePath, origin, offset, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Get_Upload_Stream_12/*'/>
        /// <include file='Docs.xml' path='LanbeRen_wNet/Get_Upload_Stream_text/*'/>
        public Stream GetUploadStream(string remotePath)
        {
            ValidatePath(remotePath, "remotePath");
            return GetUploadStream(remotePath, SeekOrigin.Begin, 0);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Get_Upload_Stream_34/*'/>
        /// <include file='Docs.xml' path='LanbeRen_wNet/Get_Upload_Stream_text/*'/>
        public Stream GetUploadStream(string remotePath, SeekOrigin origin, long offset)
        {
            ValidatePath(remotePath, "remotePath");
            Validate.SeekOriginAndOffset(origin, offset, "offset");
            return BeginGetUploadStreamSync(remotePath, origin, offset, null);
        }
        #endregion
        #region File Transfer Methods

        #region Create Directory

        /// <include file='Docs.xml' path='LanbeRen_Network/DeleteDirectory_create/*'/>
        /// <returns>Path of the directory created.</returns>
        public override string CreateDirectory(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            return CreateDirectorySync(path, null, null);
        }
        #endregion
        #region Remote copy

        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_RemoteCopy/*'/>
        public void RemoteCopy(Ftp destinationFtpServer, string sourceFilePath, string destinationFilePath)
        {
            if (destinationFtpServer == null)
                throw new ArgumentNullException("destinationFtpServer");
            FileSystemPath.ValidateRemotePath(sourceFilePath, "sourceFilePath");
            FileSystemPath.ValidateRemotePath(destinationFilePath, "destinationFilePath");
            RemoteCopySync(destinationFtpServer, sourceFilePath, destinationFilePath, null);
        }
        #endregion
        /// <include file='Docs.xml' path='LanbeRen_Network/Flush/*'/>
        public void ClearCommandChannel()
        {
            CancelCommandChannelSync(null);
        }
        #region Connection management and Log On / Log Off

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        /// <include file='Docs.xml' path='LanbeRen_Network/UpgradeConnection/*'/>
        public void UpgradeConnection()
        {
            UpgradeConnectionSync(null, ey.SslExplicitAuthType, null);
        }
#endif
        #endregion
        #region Rename

        /// <include file='Docs.xml' path='LanbeRen_Network/Ftp_Rename/*'/>
        public override void Rename(string path, string newPath)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            FileSystemPath.ValidateRemotePath(newPath, "newPath");
            RenameSync(path, newPath, null, null);
        }
        #endregion
        #region List

        /// <include file='Docs.xml' path='LanbeRen_Network/ListRawName/*'/>
        /// <include file='Docs.xml' path='LanbeRen_Network/ListRawName_path/*'/>
        public string[] ListRawName()
        {
            return ListSync(null, FtpListingType.List, null, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_Network/ListRawName_wparameter/*'/>
        /// <include file='Docs.xml' path='LanbeRen_Network/ListRawName_path/*'/>
        public string[] ListRawName(string parameter)
        {
            return ListSync(parameter, FtpListingType.List, null, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_Network/ListRawName_searchCondition0/*'/>
        /// <include file='Docs.xml' path='LanbeRen_Network/ListRawName_path/*'/>
        public string[] ListRawName(string parameter, SearchCondition searchCondition)
        {
            if (searchCondition != null && !(searchCondition is NameSearchCondition))
                throw new ArgumentException("The function only accepts NameSearchCondition for the searchCondition parameter.", "searchCondition");
            return ListSync(parameter, FtpListingType.List, searchCondition, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_Network/ListName1/*'/>
        public override string[] ListName()
        {
            return ListSync(null, FtpListingType.NameList, null, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_Network/ListName2/*'/>
        public override string[] ListName(string parameter)
        {
            return ListSync(parameter, FtpListingType.NameList, null, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_Network/ListName3/*'/>
        public override string[] ListName(string parameter, SearchCondition searchCondition)
        {
            return ListSync(parameter, FtpListingType.NameList, searchCondition, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_Network/ListNameSync/*'/>
        protected internal override string[] ListNameSync(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
        {
            return ListSync(path, FtpListingType.NameList, searchCondition, asyncOp);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/List_Directory1/*'/>
        public override FileInfoCollection ListDirectory()
        {
            return ListDirectorySync(null, null, null, ListDirFlags.None, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/List_Directory2/*'/>
        public override FileInfoCollection ListDirectory(SearchCondition searchCondition)
        {
            return ListDirectorySync(null, null, searchCondition, ListDirFlags.None, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/List_Directory3/*'/>
        public override FileInfoCollection ListDirectory(string parameter)
        {
            return ListDirectorySync(parameter, parameter, null, ListDirFlags.None, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/List_Directory4/*'/>
        public override FileInfoCollection ListDirectory(string parameter, SearchCondition searchCondition)
        {
            return ListDirectorySync(parameter, parameter, searchCondition, ListDirFlags.None, null);
        }
        #endregion
        #region Authenticate
        /// <include file='Docs.xml' path='LanbeRen_wNet/Authenticate_1/*'/>
        void IRemoteFileSystem.Authenticate(params object[] parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");
            // The user name, password and account must all be present, though each may be null.
            if (parameters.Length != 3)
                throw new ArgumentException("Parameter list must contain user name, password and account name", "parameters");
            string userName, password, account;
            try
            {
                userName = (string)parameters[0];
                password = (string)parameters[1];
                account = (string)parameters[2];
            }
            catch
            {
                throw new ArgumentException("Parameter list must contain user name, password and account name", "parameters");
            }
            Authenticate(userName, password, account);
        }

        void IRemoteFileSystem.Authenticate(string userName, string password)
        {
            Authenticate(userName, password, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Authenticate_2/*'/>
        public string Authenticate(string userName, string password)
        {
            return Authenticate(userName, password, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Authenticate_3/*'/>
        public string Authenticate(string userName, string password, string account)
        {
            return AuthenticateSync(userName, password, account, null);
        }
        #endregion
        #region Reinitialize
        /// <include file='Docs.xml' path='LanbeRen_Network/Reinitialize/*'/>
        public void Reinitialize()
        {
            ReinitializeSync(null);
        }
        #endregion
        #region GetItemInfo

        /// <include file='Docs.xml' path='LanbeRen_wNet/Get_Item_Info/*'/>
        public override FileInfoBase GetItemInfo(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            return GetItemInfoSync(path, GetItemInfoParts.All, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Get_File_Length/*'/>
        public override long GetFileLength(string filePath)
        {
            FileSystemPath.ValidateRemotePath(filePath, "filePath");
            return GetFileLengthSync(filePath, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/File_Exists/*'/>
        public override bool FileExists(string filePath)
        {
            FileSystemPath.ValidateRemotePath(filePath, "filePath");
            return FileExistsSync(filePath, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_wNet/Directory_Exists/*'/>
        public override bool DirectoryExists(string directoryPath)
        {
            FileSystemPath.ValidateRemotePath(directoryPath, "directoryPath");
            return DirectoryExistsSync(directoryPath, null);
        }
        #endregion
        #region Get Supported Checksum Types

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        /// <include file='Docs.xml' path='LanbeRen_Network/GetSupportedChecksumTypes/*'/>
        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            lock (fb)
            {
                if (!dx)
                    throw new InvalidOperationException("Not logged on.");
                ArrayList checksumTypes = new ArrayList();
				// Only checksum types the server advertised at logon are listed, in the fixed
				// order CRC32, MD5, SHA1.
				if ((fa & FtpFeatures.CrcChecksum) != 0)
					checksumTypes.Add(FileChecksumType.CRC32);
				if ((fa & FtpFeatures.MD5Hash) != 0)
					checksumTypes.Add(FileChecksumType.Md5);
				if ((fa & FtpFeatures.SHA1Hash) != 0)
					checksumTypes.Add(FileChecksumType.Sha1);
                return (FileChecksumType[])checksumTypes.ToArray(typeof(FileChecksumType));
            }
        }
#endif
        #endregion
        #region Symbolic link
        /// <include file='Docs.xml' path='LanbeRen_wNet/Create_Symlink_12/*'/>
        protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        /// <include file='Docs.xml' path='LanbeRen_wpf/Resolve_Symlink_1/*'/>
        protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }
        #endregion
        #region Send and Receive Command

        /// <include file='Docs.xml' path='LanbeRen_Network/SendCommand/*'/>
        public void SendCommand(string command)
        {
            Validate.NullOrEmptyString(command, "command");
            SendCommandSync(command, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_Network/ReadResponse/*'/>
        public FtpResponse ReadResponse()
        {
            return ReadResponseSync(null);
        }
        #endregion
        #region Set Last Write Time

        /// <include file='Docs.xml' path='LanbeRen_wNet/Set_Last_Write_Time/*'/>
        public override void SetLastWriteTime(string path, DateTime newDateTime)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            SetLastWriteTimeSync(path, newDateTime, null);
        }
        #endregion
        #region Keep alive / Nop
        /// <include file='Docs.xml' path='LanbeRen_Network/KeepAlive/*'/>
        public void KeepAlive()
        {
            // NOOP keeps the control connection from timing out while idle.
            ExecuteCommandSync("NOOP", null);
        }
        #endregion
        #region System command / Site command and SystemInfo

        /// <include file='Docs.xml' path='LanbeRen_network/GetSystemName/*'/>
        public string GetSystemName()
        {
            // Only the words of the SYST reply are returned, without the status code.
            return FtpResponseParser.ExtractCommandWords(ExecuteCommandSync("SYST", null).RawResponse);
        }

        /// <include file='Docs.xml' path='LanbeRen_network/Site/*'/>
        public string Site(string command)
        {
            Validate.NullOrEmptyString(command, "command");
            return ExecuteCommandSync("SITE " + command, null).RawResponse;
        }
        #endregion
        #region Set Current Directory
        /// <summary>
        /// Changes the file system's current directory to another directory in the file system.
        /// </summary>
        /// <param name="path">The path of the directory that will become the new current directory.
        /// This path can be an absolute path or a subdirectory of the current directory.</param>
        public override void SetCurrentDirectory(string path)
        {
            FileSystemPath.ValidateRemotePathCanBeEmpty(path, "path");
            SetCurrentDirectorySync(path, null);
        }
        #endregion
        #region Get Last Write Time

        /// <include file='Docs.xml' path='LanbeRen_wNet/Get_Last_Write_Time/*'/>
        public override DateTime GetLastWriteTime(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            return GetLastWriteTimeSync(path, null);
        }
        #endregion
        #region Upload unique file

        /// <summary>
        /// Uploads the file data and returns the name of the uploaded file as generated by the remote server.
        /// </summary>
        /// <param name="sourceStream">The stream to read source file data during the upload operation.</param>
        /// <returns>The file name used by the file system.</returns>
        /// <remarks>
        /// The remote file system generates a new file name and returns the new name to the client.
        /// </remarks>
        public string UploadUniqueFile(Stream sourceStream)
        {
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream");
            // dh selects the upload command for the next transfer. "/UndefinedName" is only a
            // placeholder, because the server picks the name, and that name is taken from the
            // final reply ct.
            dh = "STOU";
            FileSystem.CopyStreamTo(sourceStream, 0L, (FileSystem)this, null, "/UndefinedName", 0L, -1L, null);
            return FtpResponseParser.ParseUniqueFileName(ct.Description);
        }

        /// <summary>
        /// Uploads the file and returns the name of the uploaded file as generated by the remote server.
        /// </summary>
        /// <param name="localPath">The path to the local file that will be uploaded.</param>
        /// <returns>The file name used by the file system.</returns>
        /// <remarks>
        /// The remote file system generates a new file name and returns the new name to the client.
        /// </remarks>
        public string UploadUniqueFile(String localPath)
        {
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            dh = "STOU";
            FileSystem localFileSystem = new DiskFileSystem();
            localFileSystem.CopyToSync(null, localPath, 0L, this, null, "/UndefinedName", 0L, -1L, null);
            return FtpResponseParser.ParseUniqueFileName(ct.Description);
        }
        #endregion
        #region Delete File

        /// <include file='Docs.xml' path='LanbeRen_wNet/Delete_File/*'/>
        public override void DeleteFile(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            DeleteFileSync(path, null, null);
        }
        #endregion
        #region Get Current Directory
        /// <summary>
        /// Gets the current directory in the file system.
        /// </summary>
        /// <returns>A string that is the name of the file system's current directory.</returns>
        public override string GetCurrentDirectory()
        {
            return GetCurrentDirectorySync(null);
        }
        #endregion
        #region Delete Directory

        /// <include file='Docs.xml' path='LanbeRen_network/DeleteDirectory/*'/>
        public override void DeleteDirectory(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            DeleteDirectorySync(path, null, null);
        }
        #endregion

        #region Append File

        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_AppendLF/*'/>
        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_ConfirmTransferred_return/*'/>
        /// <exception cref="MethodNotSupportedException">
        /// <para>The FTP server does not support the STOU and APPE SMNT commands.</para>
        /// <para>Source of the copy operation <b>Ftp</b> object does not support GET command.</para>
        /// <para>Destination of the copy operation <b>FileSystem</b> object does not support APPE command.</para>
        /// </exception>
        public long AppendFile(System.IO.Stream sourceStream, string remotePath)
        {
            return AppendFile(sourceStream, remotePath, 0L, -1L);
        }

        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_AppendLF_Init/*'/>
        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_ConfirmTransferred_return/*'/>
        /// <exception cref="MethodNotSupportedException">
        /// <para>The FTP server does not support the STOU and APPE SMNT commands.</para>
        /// <para>Source of the copy operation <b>Ftp</b> object does not support GET command.</para>
        /// <para>Destination of the copy operation <b>FileSystem</b> object does not support APPE command.</para>
        /// </exception>
        public long AppendFile(string localPath, string remotePath)
        {
            return AppendFile(localPath, remotePath, 0L, -1L);
        }

        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_AppendLFL/*'/>
        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_ConfirmTransferred_return/*'/>
        /// <exception cref="MethodNotSupportedException">
        /// <para>The FTP server does not support the STOU and APPE SMNT commands.</para>
        /// <para>Source of the copy operation <b>Ftp</b> object does not support GET command.</para>
        /// <para>Destination of the copy operation <b>FileSystem</b> object does not support APPE command.</para>
        /// </exception>
        public long AppendFile(System.IO.Stream sourceStream, string remotePath, long length)
        {
            return AppendFile(sourceStream, remotePath, 0L, length);
        }

        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_AppendLLFL/*'/>
        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_ConfirmTransferred_return/*'/>
        /// <exception cref="MethodNotSupportedException">
        /// <para>The FTP server does not support the STOU and APPE SMNT commands.</para>
        /// <para>Source of the copy operation <b>Ftp</b> object does not support GET command.</para>
        /// <para>Destination of the copy operation <b>FileSystem</b> object does not support APPE command.</para>
        /// </exception>
        public long AppendFile(string localPath, string remotePath, long localOffset, long length)
        {
            Validate.OffsetAndLength(localOffset, "localOffset", length, "length");
            // This checks localPath with the remote-path validator, and the local file is read
            // from disk.
            FileSystemPath.ValidateRemotePath(localPath, "localPath");
            ValidatePath(remotePath, "remotePath");
            // dh switches the next upload to APPE so data is added to the end of the remote file.
            // The remote offset is 0 because the server decides where appending starts.
            dh = "APPE";
            FileSystem localFileSystem = new DiskFileSystem();
            return localFileSystem.CopyToSync(null, localPath, localOffset, this, null, remotePath, 0L, length, null);
        }

        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_AppendLFLL/*'/>
        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_ConfirmTransferred_return/*'/>
        /// <exception cref="MethodNotSupportedException">
        /// <para>The FTP server does not support the STOU and APPE SMNT commands.</para>
        /// <para>Source of the copy operation <b>Ftp</b> object does not support GET command.</para>
        /// <para>Destination of the copy operation <b>FileSystem</b> object does not support APPE command.</para>
        /// </exception>
        public long AppendFile(System.IO.Stream sourceStream, string remotePath, long localOffset, long length)
        {
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream");
            Validate.OffsetAndLength(localOffset, "localOffset", length, "length");
            ValidatePath(remotePath, "remotePath");
            dh = "APPE";
            return FileSystem.CopyStreamTo(sourceStream, localOffset, this, null, remotePath, 0L, length, null);
        }
        #endregion
        #region Flush
#if FTP_UNBUILT // calls a member wrapped out above
        /// <include file='Docs.xml' path='LanbeRen_network/Ftp_Flush/*'/>
        public FtpResponse Flush(int timeout)
        {
            if (timeout < 0)
                throw new ArgumentOutOfRangeException("timeout", timeout, "Argument is out of range of valid values.");
            return FlushSync(timeout, null);
        }
#endif

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        FtpResponse FlushSync(int timeout, AsyncOperation asyncOp)
        {
            // The state transition is always closed in finally. Exceptions are passed to
            // ProcessException before being rethrown.
            PrepareChangeState();
            try
            {
                ValidateOperationState();
                return FlushCore(timeout, asyncOp);
            }
            catch (Exception exception)
            {
                ProcessException(exception);
                throw;
            }
            finally
            {
                OnStateChanged();
            }
        }
#endif

#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        FtpResponse FlushCore(int timeout, AsyncOperation asyncOp)
        {
            ISocket controlSocket = dy.ControlSocket;

            // Only Blocked, Cancelling, Cancelled and WaitingForConfirmation may be flushed, and
            // every other state throws. Cancelling and Cancelled move to WaitingForConfirmation
            // before the read.
            switch (ad)
            {
                case RemoteFileSystemState.Blocked:
                    // A Blocked object gets a 1 microsecond poll to see if data has arrived. It
                    // returns null at once without changing state when nothing is waiting.
                    if (!controlSocket.Poll(1, SocketSelectMode.Read))
                        return null;
                    break;
                case RemoteFileSystemState.Cancelling:
                case RemoteFileSystemState.Cancelled:
                    SetState(RemoteFileSystemState.WaitingForConfirmation, asyncOp);
                    break;
                case RemoteFileSystemState.WaitingForConfirmation:
                    break;
                default:
                    throw new InvalidOperationException(String.Format("Cannot flush control connection because the Ftp object is in '{0}' state.", ad.ToString().ToLower()));
            }

            // When the state was already Blocked, the socket was polled above with a 1 microsecond
            // wait, so it is not polled again here. Otherwise the wait is the caller's timeout in
            // milliseconds converted to microseconds for Poll, so a timeout of 5 waits 5000
            // microseconds. With no data the object is left Blocked and null is returned, so a
            // later Flush call can pick the reply up.
            if (ad != RemoteFileSystemState.Blocked && !controlSocket.Poll(timeout * 1000, SocketSelectMode.Read))
            {
                SetState(RemoteFileSystemState.Blocked, asyncOp);
                return null;
            }
            FtpResponse reply = ReadResponseSync(0, asyncOp);
            // A group 1 or group 3 reply is preliminary or intermediate, so the final reply is
            // read with a second call and returned in its place.
            if (reply.Group == 1 || reply.Group == 3)
                return ReadResponseSync(0, asyncOp);
            return reply;
        }
#endif
        #endregion
        #region Set Active Transfer Type
#if FTP_UNBUILT // rests on members of the parts out of the build (the other Ftp pieces of 094) or on FileSystem members the unit does not have
        /// <include file='Docs.xml' path='LanbeRen_Network/SetActiveTransferType/*'/>
        public void SetActiveTransferType(FileTransferType transferType)
        {
            PrepareChangeState();
            try
            {
                ValidateOperationState();
                SetActiveTransferTypeSync(transferType, null);
            }
            finally
            {
                OnStateChanged();
            }
        }
#endif
        #endregion
        #region Set File Permissions

        /// <include file='Docs.xml' path='LanbeRen_network/SetFilePermissions/*'/>
        public void SetFilePermissions(string remotePath, FtpFilePermissions permissions)
        {
            // The flags are reinterpreted as an unsigned 32-bit value and written in octal for the
            // server. For example, 0x1ED (493) becomes "755".
            SetFilePermissions(remotePath, Convert.ToString((long)(uint)(int)permissions, 8));
        }

        /// <include file='Docs.xml' path='LanbeRen_network/SetFilePermissions_2/*'/>
        public void SetFilePermissions(string remotePath, int permissions)
        {
            // An int is written in octal, so 493 becomes "755". Callers pass the numeric mode, not
            // octal digits.
            SetFilePermissions(remotePath, Convert.ToString(permissions, 8));
        }
        #endregion
        #endregion
    }
    #endregion
}
