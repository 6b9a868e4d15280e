namespace ComponentPro.Net
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using ComponentPro;
    using ComponentPro.IO;
    using ComponentPro.Licensing.Sftp;


    /// <summary>
    /// Represents a client for the Secure Shell Copy to perform client file system operations on the SSH server.
    /// </summary>
    [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.ComponentModel.AsyncOperation",
        Justification = "This method is required for the SDK.")]
    [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.ComponentModel.BackgroundWorker",
        Justification = "This method is required for the SDK.")]
    public partial class Scp : FileSystem, IRemoteFileSystem, ISecureShellClient
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Scp"/> class.
        /// </summary>
        public Scp()
        {
            // All construction steps are kept in one method so that other code paths can reuse the
            // same initialisation.
            c_EHA();
        }

        void c_EHA()
        {
            UltimateLicenseManager.c_MFA();
            global::c_J.c_KCA();
            // Each instance starts with its own settings object. Clones share this reference
            // instead (see the cloning method).
            c_V2A = new SecureShellConfig();
            c_BRA();
        }

        #endregion

        #region File Information

        /// <summary>
        /// Asynchronously returns information about file or directory.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void GetFileInfoAsync()
        {
            throw new FileSystemNotSupportedException("GetFileInfo");
        }

        internal override AbstractFileInfo c_YFF(string path, AsyncOperation asyncOperation)
        {
            throw new FileSystemNotSupportedException("GetFileInfo");
        }

        #endregion

        #region SetLastWriteTime

        /// <summary>
        /// Modifies the last write time of the file or directory.
        /// </summary>
        /// <param name="path">The file or directory path.</param>
        /// <param name="lastWriteTime">The last write time.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetLastWriteTime(string path, DateTime lastWriteTime)
        {
            c_UHF(path, "path");
            c_LQF(path, lastWriteTime, c_KAA);
        }

        /// <summary>
        /// Occurs when an asynchronous file system operation to modify the last write time of the file or directory is completed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event AsyncCompletedEventHandler SetLastWriteTimeCompleted
        {
            add { ag += value; }
            remove { ag -= value; }
        }

        /// <summary>
        /// Asynchronously modifies the last write time of the file or directory.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetLastWriteTimeAsync()
        {
            throw new FileSystemNotSupportedException("SetLastWriteTime");
        }

        internal override void c_LQF(string path, DateTime lastWriteTime, AsyncOperation asyncOperation)
        {
            throw new FileSystemNotSupportedException("SetLastWriteTime");
        }

        #endregion

        #region GetFileLength

        /// <summary>
        /// Returns the length of the file in bytes.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The length of the file in bytes.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override long GetFileLength(string filePath)
        {
            c_UHF(filePath, "filePath");
            return c_QQF(filePath, c_KAA);
        }

        internal override long c_QQF(string filePath, AsyncOperation asyncOperation)
        {
            throw new FileSystemNotSupportedException("GetFileLength");
        }

        /// <summary>
        /// Asynchronously returns the length of the file in bytes.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>Task of the operation.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<long> GetFileLengthAsync(string filePath)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region GetLastWriteTime

        /// <summary>
        /// Returns the last write time of the file or directory.
        /// </summary>
        /// <param name="path">The file or directory path.</param>
        /// <returns>Last write time of the file or directory.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override DateTime GetLastWriteTime(string path)
        {
            c_UHF(path, "path");
            return c_PQF(path, c_KAA);
        }

        /// <summary>
        /// Occurs when an asynchronous file system operation to get the last write time of the file or directory is completed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<DateTime> GetLastWriteTimeCompleted
        {
            add { ah += value; }
            remove { ah -= value; }
        }

        /// <summary>
        /// Asynchronously returns the last write time of the file or directory.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void GetLastWriteTimeAsync()
        {
        }

        internal override DateTime c_PQF(string path, AsyncOperation asyncOperation)
        {
            throw new FileSystemNotSupportedException("GetLastWriteTime");
        }

        #endregion

        #region Features

        /// <summary>
        /// Gets the path separator characters specific to the file system.
        /// </summary>
        public override char[] DirectorySeparators
        {
            get { return FileSystemPath.c_K3F; }
        }

        /// <summary>
        /// Gets invalid characters for file and directory names that must never be used.
        /// </summary>
        public override char[] InvalidPathChars
        {
            get { return c_AFF; }
        }

        char[] c_YVG = c_ETG;

        /// <summary>
        /// Gets or sets invalid characters for file names that must never be used.
        /// </summary>
        /// <exception cref="ArgumentNullException">The parameter value is null.</exception>
        public override char[] InvalidFileNameChars
        {
            get
            {
                return c_YVG;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                c_YVG = value;
            }
        }

        #endregion

        #region File Stream

        internal override c_RT c_SHF { get { return c_RT.REVERSE_ONLY; } }
        internal override c_RT c_THF { get { return c_RT.REVERSE_ONLY; } }

        internal override Stream c_BRF(AbstractFileInfo fileInfo, long offset, AsyncOperation asyncOperation)
        {
            throw new FileSystemNotSupportedException("GetStreamForWriting");
        }

        internal override Stream c_CRF(AbstractFileInfo fileInfo, long offset, AsyncOperation asyncOperation)
        {
            throw new FileSystemNotSupportedException("GetStreamForReading");
        }

        #endregion

        #region File and Directory Information

        /// <summary>
        /// Creates an instance of the <see cref="AbstractFileInfo"/> associated with this file system and specified by the parameters.
        /// </summary>
        /// <param name="path">The file or directory path.</param>
        /// <param name="attrs">File attributes.</param>
        /// <param name="size">File size.</param>
        /// <param name="lastWriteTime">Last write time.</param>
        /// <returns>File information.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override AbstractFileInfo CreateFileInfo(string path, FileAttributes attrs, long size, DateTime lastWriteTime)
        {
            var fileInfo = new ScpFileInfo(this, path, attrs, size, lastWriteTime);
            return fileInfo;
        }

        internal override AbstractFileInfo c_VHF(string path, AsyncOperation asyncOperation)
        {
            // Builds file information without contacting the server. The size of -1 and the
            // minimum date show that size and time are unknown.
            return CreateFileInfo(path, FileAttributes.Normal, -1, DateTime.MinValue);
        }

        internal override FileInfoCollection c_WHF()
        {
            return new FileInfoCollection<ScpFileInfo>();
        }

        #endregion

        #region Current Directory Display

        /// <summary>
        /// Gets the file system capabilities.
        /// </summary>
        public override FileSystemFeatures FileSystemFeatures
        {
            get
            {
                // Only making and deleting directories on the server are advertised. The other
                // operations in this class throw FileSystemNotSupportedException.
                return FileSystemFeatures.SupportsServerMakeDirectory
                    | FileSystemFeatures.SupportsServerDeleteDirectory;
            }
        }

        /// <summary>
        /// Changing the directory is not supported. Reads always return false and writes always
        /// throw.
        /// </summary>
        internal override bool c_QGF { get { return false; } set { throw new FileSystemNotSupportedException("Change directory"); } }
        internal override bool c_RHF { get { return false; } set { throw new FileSystemNotSupportedException("Change directory"); } }

        #endregion

        #region Cloning

        /// <summary>
        /// Makes a new client with the same settings, proxy, encoding and timeout. The settings
        /// object and the proxy are shared by reference, not copied. The new client is not
        /// connected.
        /// </summary>
        internal override FileSystem c_T0B()
        {
            var scp = new Scp();

            c_HRF(scp);

            scp.c_VQG = c_VQG;
            scp.c_F0B = c_F0B;
            scp.c_EKB = c_EKB;
            scp.c_FKB = c_FKB;
            scp.c_REG = c_REG;

            scp.c_FTB = c_FTB;
            // The proxy object itself is shared, so a change made through one client is seen by
            // the other.
            scp.c_CUE = c_CUE;
            scp.c_AHA = c_AHA;

            scp.at = at;
            scp.ap = ap;
            scp.ar = ar;

            scp.c_V2A = c_V2A;

            return scp;
        }

        #endregion

        #region Checksum

        internal override string c_JRF(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOperation)
        {
            throw new FileSystemNotSupportedException("GetFileChecksum");
        }

        /// <summary>
        /// Returns the checksum of the file specified by path parameter.
        /// </summary>
        /// <param name="type">The checksum algorithm.</param>
        /// <param name="path">The file path.</param>
        /// <returns>Checksum of the file in a hexadecimal string.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string GetFileChecksum(FileChecksumType type, string path)
        {
            return base.GetFileChecksum(type, path);
        }

        /// <summary>
        /// Occurs when an asynchronous file system operation to get the file checksum is completed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<string> GetFileChecksumCompleted
        {
            add { ai += value; }
            remove { ai -= value; }
        }

        /// <summary>
        /// Asynchronously returns the checksum of the file specified by the path parameter.
        /// </summary>
        /// <param name="type">The checksum algorithm.</param>
        /// <param name="path">The file path.</param>
        /// <param name="offset">The zero-based byte offset in path at which to begin computing checksum.</param>
        /// <param name="length">The number of bytes to use to compute checksum. -1 for whole file.</param>
        /// <returns>Task of the operation.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<string> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the checksum of the file specified by the path parameter.
        /// </summary>
        /// <param name="type">The checksum algorithm.</param>
        /// <param name="path">The file or directory path.</param>
        /// <param name="offset">The zero-based byte offset in the path at which to begin computing the checksum.</param>
        /// <param name="count">The number of bytes to use to compute checksum. -1 for whole file.</param>
        /// <returns>The checksum of the file in a hexadecimal string.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetFileChecksum(FileChecksumType type, string path, long offset, long count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Asynchronously returns the checksum of the file specified by the path parameter.
        /// </summary>
        /// <param name="type">The checksum algorithm.</param>
        /// <param name="path">The file path.</param>
        /// <param name="offset">The zero-based byte offset in path at which to begin computing checksum.</param>
        /// <param name="length">The number of bytes to use to compute checksum. -1 for whole file.</param>
        /// <param name="userState">User-defined data passed to the operation.</param>
        /// <returns>Task of the operation.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<string> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Asynchronously returns the checksum of the file specified by the path parameter.
        /// </summary>
        /// <param name="type">The checksum algorithm.</param>
        /// <param name="path">The file path.</param>
        /// <param name="callback">A delegate that is invoked when the asynchronous operation is completed.</param>
        /// <param name="userState">User-defined data passed to the operation.</param>
        /// <returns>Task of the operation.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<string> GetFileChecksumAsync(FileChecksumType type, string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Asynchronously returns the whole checksum of the file specified by the path parameter.
        /// </summary>
        /// <param name="type">The checksum algorithm.</param>
        /// <param name="path">The file path.</param>
        /// <param name="userState">User-defined data passed to the operation.</param>
        /// <returns>Task of the operation.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<string> GetFileChecksumAsync(FileChecksumType type, string path, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Asynchronously returns the checksum of the file specified by the path parameter.
        /// </summary>
        /// <param name="type">The checksum algorithm.</param>
        /// <param name="path">The file path.</param>
        /// <returns>Task of the operation.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<string> GetFileChecksumAsync(FileChecksumType type, string path)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Upload and Download File

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        internal long c_M7F(ProgressFileItem item, Stream source, AsyncOperation asyncOperation)
        {
            String path = item.DestinationFileInfo.FullName;

            var remotePath = path;
            string remoteFileName;
            // Splits the destination into a file name and a "<dir>/." target. Example:
            // "/home/u/a.txt" gives file name "a.txt" and target "/home/u/.". A path without '/'
            // is sent as a file name relative to ".".
            int separatorIndex = path.LastIndexOf('/');
            if (separatorIndex >= 0)
            {
                remoteFileName = path.Substring(separatorIndex + 1);
                path = path.Substring(0, separatorIndex) + "/.";
                // A trailing '/' leaves an empty file name, so the destination names a directory
                // and is rejected before any connection is opened.
                if (remoteFileName.Length == 0)
                    throw new ArgumentException("File path was expected, but directory path was specified.", "remotePath");
            }
            else
            {
                remoteFileName = path;
                path = ".";
            }

            bool isPutdir;
            global::c_CW connection;

            try
            {
                lock (c_YDB)
                {
                    // Runs under the same lock as the server-identification read and the channel
                    // start, so the connection cannot be replaced between these steps.
                    c_LTG();

                    // Only for servers whose identification contains "WinSSHD", the file name is
                    // appended to the target, and the closing end-of-file exchange below is
                    // skipped.
                    isPutdir = c_KLE.ServerIdentification.IndexOf("WinSSHD", StringComparison.Ordinal) >= 0;
                    if (isPutdir)
                    {
                        path += "/" + remoteFileName;
                    }

                    // Start putting file
                    connection = c_RTG(c_EW.A, path, false, false, asyncOperation);
                }

                try
                {
                    var buffer = connection.c_WTG();
                    // The server must acknowledge the start of the transfer before any file data
                    // is written. Any other reply ends the upload with a protocol error.
                    if (buffer.c_VZB != c_FW.A)
                    {
                        throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError); // Unclassifiable error.
                    }

                    var fileLength = connection.c_QUG(asyncOperation, remoteFileName, remotePath, source, item);
                    // Unless the server matched the identification check above, the transfer is
                    // closed by sending end-of-file and requiring one more acknowledgement. Only
                    // then is the byte count returned.
                    if (!isPutdir)
                    {
                        connection.c_YTG(new c_DW(c_FW.E));   // Send end of file.

                        buffer = connection.c_WTG();
                        if (buffer.c_VZB != c_FW.A)
                        {
                            throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError); // Unclassifiable error.
                        }
                    }

                    return fileLength;
                }
                finally
                {
                    // The channel is closed on success and on failure alike, after the lock has
                    // already been released.
                    if (connection != null)
                        connection.c_ZUB();
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw c_NOE(ex);
            }
            catch (SecureShellException ex)
            {
                throw c_NOE(ex);
            }
            catch (Exception ex)
            {
                c_NOE(ex);
                throw;
            }
        }

        /// <summary>
        /// Downloads the source file into the destination stream and returns the value from the
        /// receive step. The first parameter is not read in this method.
        /// </summary>
        internal long c_J7F(bool flag, ProgressFileItem item, Stream destination, AsyncOperation asyncOperation)
        {
            var fileName = item.SourceFileInfo.FullName;
            global::c_CW connection;

            try
            {
                lock (c_YDB)
                {
                    // Start getting file
                    connection = c_RTG(c_EW.B, fileName, false, false, asyncOperation);
                }

                try
                {
                    // Ready to receive data.
                    connection.c_YTG(new c_DW(c_FW.A));

                    // Discard connect messages
                    c_DW buffer;

                    // Every reply is answered with another acknowledgement. Replies of kind G are
                    // skipped until a different kind arrives, and that reply must be of kind D,
                    // which is then passed on to the receive step.
                    do
                    {
                        buffer = connection.c_WTG();
                        connection.c_YTG(new c_DW(c_FW.A));   // Ready to receive data.
                    } while (buffer.c_VZB == c_FW.G);

                    if (buffer.c_VZB != c_FW.D)
                    {
                        throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError); // Unclassifiable error.
                    }

                    // The file name is passed by reference, so the receive step may update it.
                    return connection.c_RUG(asyncOperation, ref fileName, buffer, destination, item);
                }
                finally
                {
                    if (connection != null)
                        connection.c_ZUB();
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw c_NOE(ex);
            }
            catch (SecureShellException ex)
            {
                throw c_NOE(ex);
            }
            catch (Exception ex)
            {
                c_NOE(ex);
                throw;
            }
        }

        long IRemoteFileSystem.ResumeUploadFile(Stream source, string remotePath)
        {
            throw new NotSupportedException();
        }

        long IRemoteFileSystem.ResumeUploadFile(string localPath, string remotePath)
        {
            throw new NotSupportedException();
        }

        long IRemoteFileSystem.ResumeDownloadFile(string remotePath, string localPath)
        {
            throw new NotSupportedException();
        }

        long IRemoteFileSystem.ResumeDownloadFile(string remotePath, string localPath, out long transferred)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region File System Client

        /// <summary>
        /// Gets or sets the proxy server to use when opening a connection to the SSH server.
        /// </summary>
        public WebProxyEx Proxy
        {
            get
            {
                // Creates a default proxy the first time it is read, under the lock, so two
                // threads cannot both create one.
                lock (c_YDB)
                {
                    if (c_CUE == null)
                        c_CUE = new WebProxyEx();
                    // The field can also hold a proxy set through the internal setter below. If it
                    // is not a WebProxyEx, this getter returns null.
                    return c_CUE as WebProxyEx;
                }
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                lock (c_YDB)
                    c_CUE = value;
            }
        }

        /// <summary>
        /// Accepts a proxy of the base type, so the public Proxy getter may return null afterwards.
        /// </summary>
        internal void c_EWG(global::c_YF proxy)
        {
            lock (c_YDB)
                c_CUE = proxy;
        }

        int c_G6F = 5000;
        Encoding c_FTB = c_MC.c_DEB;

        /// <summary>
        /// Gets or sets the encoding of the strings sent and received from the SSH server.
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                return c_FTB;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                c_FTB = value;

                // The encoding is also pushed to a connection that already exists, so the change
                // applies right away and not only to later connections.
                SecureShellConnection connection = c_KLE;
                if (connection != null)
                    connection.Encoding = value;
            }
        }

        /// <summary>
        /// Kept in milliseconds. int.MaxValue stands for "no timeout" and is shown to callers as
        /// -1.
        /// </summary>
        int c_AHA = 60000;   // Default timeout value 1 minute.

        /// <summary>
        /// Gets the current state of the file system client.
        /// </summary>
        public RemoteFileSystemState State
        {
            get
            {
                return c_ZEA;
            }
        }

        /// <summary>
        /// Gets or sets the maximum time to spend waiting for the SSH server responds, in milliseconds.
        /// </summary>
        public int Timeout
        {
            get
            {
                if (c_AHA == int.MaxValue)
                    return -1;
                return c_AHA;
            }
            set
            {
                // Value rules: -1 and 0 mean no timeout (int.MaxValue). Values from 1 to 999 are
                // raised to 1000. Example: setting 250 stores 1000, and setting 0 makes the getter
                // return -1.
                if (value < -1)
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                if (value < 1)
                    value = int.MaxValue;
                else if (value < 1000)
                    value = 1000;

                lock (c_YDB)
                {
                    c_AHA = value;

                    // The new timeout also applies to a live connection. Because this is done
                    // under the lock, it cannot race with a connect or disconnect.
                    if (c_KLE != null)
                        c_KLE.Timeout = value;
                }
            }
        }

        /// <summary>
        /// Gets the end point of the SSH client.
        /// </summary>
        public EndPoint LocalEndPoint
        {
            get
            {
                lock (c_YDB)
                {
                    // Checked under the lock so that the connection found by the check is the one
                    // read on the next line.
                    c_JAG();
                    return c_KLE.c_NTB.c_TXB;
                }
            }
        }

        /// <summary>
        /// Gets the end point of the SSH server.
        /// </summary>
        public EndPoint RemoteEndPoint
        {
            get
            {
                lock (c_YDB)
                {
                    c_JAG();
                    return c_KLE.c_NTB.c_SXB;
                }
            }
        }

        /// <summary>
        /// Gets or sets the library settings.
        /// </summary>
        public SecureShellConfig Config
        {
            get
            {
                return c_V2A;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                c_V2A = value;
            }
        }

        #endregion

        #region Connecting

        /// <summary>
        /// Uses a connection that is already authenticated instead of opening a new one. It fails
        /// if this client is already connected.
        /// </summary>
        void c_LVG(SecureShellConnection connection, AsyncOperation asyncOperation)
        {
            lock (c_YDB)
            {
                c_MTG();
                if (c_GTG || (c_KLE != null))
                    throw new InvalidOperationException("Already connected to the server.");
                c_KLE = connection;
                // Marked as not owned by this client, so Dispose will not dispose a connection
                // that came from somewhere else.
                c_HTG = false;
                c_OTE = true;
            }

            // The state change is reported outside the lock, so event handlers can call back into
            // this client without a deadlock.
            c_A1F(RemoteFileSystemState.Connected, asyncOperation);
        }

        /// <summary>
        /// Trims the host name in place, so callers connect with the trimmed value. An empty or
        /// invalid name is rejected, and the port must be between 1 and 65535.
        /// </summary>
        void c_NEG(ref string serverName, int serverPort)
        {
            if (serverName == null)
                throw new ArgumentNullException("serverName");
            serverName = serverName.Trim();
            if (serverName.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "serverName");
            if (!c_LD.c_NYB(serverName))
                throw new ArgumentException("Hostname is invalid.", "serverName");
            if (serverPort < 1 || serverPort > 65535)
                throw new ArgumentOutOfRangeException("serverPort", serverPort, "Argument is out of range of valid values.");
        }

        internal void c_FWG(string serverName, int serverPort, SecureShellConfig config)
        {
            c_NEG(ref serverName, serverPort);
            c_QEG(serverName, serverPort, config, c_KAA);
        }

        void IRemoteFileSystem.Connect(params object[] parameters)
        {
            // A null parameter list throws SftpException, not an argument exception.
            if (parameters == null)
                throw new SftpException("Not connected to the server.");
            if (parameters.Length != 2 && parameters.Length != 3)
                throw new ArgumentException("Wrong connection parameters. This method is intentionally for internal use only. Please use other Connect methods.", "parameters");

            string serverName;
            int serverPort;
            SecureShellConfig config;
            // A cast failure or a wrong type becomes the same ArgumentException. A third element
            // that is null still passes and gives a null config.
            try
            {
                serverName = (string)parameters[0];
                serverPort = (int)parameters[1];
                config = parameters.Length == 3 ? (SecureShellConfig)parameters[2] : null;
            }
            catch
            {
                throw new ArgumentException("Wrong connection parameters. This method is intentionally for internal use only. Please use other Connect methods.", "parameters");
            }

            c_FWG(serverName, serverPort, config);
        }

        /// <summary>
        /// Connects to the SSH server and waits until connected, or until an exception is thrown. The target is address specified by serverName parameter and the default TCP port number.
        /// </summary>
        /// <param name="serverName">The server name or IP address</param>
        public void Connect(string serverName)
        {
            c_FWG(serverName, DefaultPort, this.c_V2A);
        }

        /// <summary>
        /// Connects to the SSH server and waits until connected, or until an exception is thrown. The target is address specified by serverName parameter and TCP port number specified by serverPort parameter.
        /// </summary>
        /// <param name="serverName">The server name or IP address</param>
        /// <param name="serverPort">The TCP port number</param>
        public void Connect(string serverName, int serverPort)
        {
            c_FWG(serverName, serverPort, this.c_V2A);
        }

        #endregion

        #region Disconnecting

        /// <summary>
        /// Disconnects from the SSH server.
        /// </summary>
        public void Disconnect()
        {
            c_HFG(c_KAA);
        }

        #endregion

        #region KeepAlive

        /// <summary>
        /// Sends a Keep alive message to the SSH server.
        /// </summary>
        public void KeepAlive()
        {
            c_USG(c_KAA);
        }

        /// <summary>
        /// The connection is read under the lock, but the keep-alive is sent outside it, so a slow
        /// round trip does not block other callers.
        /// </summary>
        void c_VSG(AsyncOperation asyncOperation)
        {
            SecureShellConnection connection;
            lock (c_YDB)
            {
                c_JAG();
                connection = c_KLE;
            }
            if (connection != null)
                connection.KeepAlive();
        }

        #endregion

        #region Logging In

        /// <summary>
        /// Changes the expired password for the user specified by the userName parameter. The user must be already connected.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="oldPassword">The current password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns>The result of the password change operation specified by one of the members of the <see cref="SecureShellChangePasswordResult"/> enumeration.</returns>
        public SecureShellChangePasswordResult ChangePassword(string userName, string oldPassword, string newPassword)
        {
            // ChangePassword performs the same check on the connection as other calls, but without
            // taking the lock.
            c_JAG();
            return c_KLE.ChangePassword(userName, oldPassword, newPassword);
        }

        void IRemoteFileSystem.Authenticate(params object[] parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            // Only the four-element form is handled here. A one-element list, although it appears
            // in the error message, ends up at the final throw.
            if (parameters.Length == 4)
            {
                string userName;
                string password;
                SecureShellPrivateKey privateKey;
                KeyboardInteractiveAuthenticationEventHandler handler;
                try
                {
                    userName = (string)parameters[0];
                    password = (string)parameters[1];
                    privateKey = (SecureShellPrivateKey)parameters[2];
                    handler = (KeyboardInteractiveAuthenticationEventHandler)parameters[3];
                }
                catch
                {
                    throw new ArgumentException("There is 4 parameters. Parameter list must contain user name, password, an instance of the SecureShellPrivateKey (can be null), and a KeyboardInteractiveAuthenticationEventHandler delegate (can be null).", "parameters");
                }

                c_QTG(userName, password, privateKey, handler, c_KAA);
                return;
            }

            throw new ArgumentException("Parameter list must have 1 or 4 parameters. If there is one parameter, the first parameter should be an instance of the GssApiAuthenticationSettings class. If there is 4 parameters, parameter list must contain user name, password, an instance of the SecureShellPrivateKey (can be null), and a KeyboardInteractiveAuthenticationEventHandler delegate (can be null).");
        }

        /// <summary>
        /// Authenticates the user with the specified password.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password.</param>
        public void Authenticate(string userName, string password)
        {
            // Only the password is checked here. Checks on the user name are left to the shared
            // authentication path.
            if (password == null)
                throw new ArgumentNullException("password");

            c_QTG(userName, password, null, null, c_KAA);
        }

        /// <summary>
        /// Authenticates the user with the keyboard-interactive method.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="keyboardInteractiveAuthenticationHandler">The handler that answers the server's prompts.</param>
        public void Authenticate(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
        {
            // The cast picks the overload that takes a password and a handler, with a null
            // password.
            Authenticate(userName, (string)null, keyboardInteractiveAuthenticationHandler);
        }

        /// <summary>
        /// Authenticates the user with the password and the keyboard-interactive method.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="keyboardInteractiveAuthenticationHandler">The handler that answers the server's prompts.</param>
        public void Authenticate(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userName.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "userName");
            if (keyboardInteractiveAuthenticationHandler == null)
                throw new ArgumentNullException("keyboardInteractiveAuthenticationHandler");

            c_QTG(userName, password, null, keyboardInteractiveAuthenticationHandler, c_KAA);
        }

        /// <summary>
        /// Authenticates the user with the specified private key.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="privateKey">The private key.</param>
        public void Authenticate(string userName, SecureShellPrivateKey privateKey)
        {
            if (privateKey == null)
                throw new ArgumentNullException("privateKey");

            c_QTG(userName, null, privateKey, null, c_KAA);
        }

        /// <summary>
        /// Authenticates the user with the password, the private key or both.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="privateKey">The private key.</param>
        public void Authenticate(string userName, string password, SecureShellPrivateKey privateKey)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userName.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "userName");
            // At least one credential is needed, but both may be given.
            if (password == null && privateKey == null)
                throw new ArgumentException("Either private key or password must be specified.");

            c_QTG(userName, password, privateKey, null, c_KAA);
        }

        /// <summary>
        /// Reuses the specified authenticated connection.
        /// </summary>
        /// <param name="connection">The authenticated connection.</param>
        public void ReuseConnection(SecureShellConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");
            if (!connection.IsAuthenticated)
                throw new InvalidOperationException("Not authenticated to the server.");

            c_LVG(connection, c_KAA);
        }

        /// <summary>
        /// Reuses the connection of the specified authenticated client.
        /// </summary>
        /// <param name="sshClient">The authenticated client.</param>
        public void ReuseConnection(ISecureShellClient sshClient)
        {
            if (sshClient == null)
                throw new ArgumentNullException("sshClient");
            if (!sshClient.IsAuthenticated)
                throw new InvalidOperationException("Not authenticated to the server.");

            c_LVG(sshClient.Connection, c_KAA);
        }

        #endregion

        #region ISecureShellClient Members

        /// <summary>
        /// Gets the identification of the connected server.
        /// </summary>
        public string ServerId
        {
            // This getter reads the connection without the lock or a null check, so it fails when
            // there is no connection.
            get { return this.c_KLE.ServerIdentification; }
        }

        /// <summary>
        /// Gets the host key fingerprint of the server.
        /// </summary>
        /// <exception cref="InvalidOperationException">Not connected to the server.</exception>
        public string HostKey
        {
            get
            {
                string fingerprint;
                // The fingerprint is read under the lock so that the connection cannot be replaced
                // or cleared during the read.
                lock (c_YDB)
                {
                    if (this.c_KLE == null)
                        throw new InvalidOperationException("Not connected to the server.");
                    fingerprint = this.c_KLE.Fingerprint.ToString();
                }
                return fingerprint;
            }
        }

        /// <summary>
        /// Gets or sets the client connection object. The connection to set must be authenticated to the server.
        /// </summary>
        public SecureShellConnection Connection
        {
            get
            {
                SecureShellConnection connection;
                lock (c_YDB)
                {
                    if (this.c_KLE == null)
                        throw new InvalidOperationException("Not connected to the server.");
                    connection = this.c_KLE;
                }
                return connection;
            }
            // Setting this behaves like ReuseConnection. An unauthenticated connection is
            // rejected.
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (!value.IsAuthenticated)
                    throw new InvalidOperationException("Not authenticated to the server.");

                c_LVG(value, c_KAA);
            }
        }

        #endregion

        #region Closing Connection

        /// <summary>
        /// Releases the resources associated with this object.
        /// </summary>
        /// <param name="disposing">True to release the managed resources also.</param>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "It is a readonly reference to the user made object that it creates.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void Dispose(bool disposing)
        {
            RemoteFileSystemState oldState;
            // The state changes to Disposed only once, under the lock. A second call finds it
            // already Disposed.
            lock (c_YDB)
            {
                oldState = c_ZEA;
                if (oldState != RemoteFileSystemState.Disposed)
                    c_ZEA = RemoteFileSystemState.Disposed;
            }

            // The connection is disposed only if this client owns it. A connection reused from
            // another client is left open for that client.
            if (disposing && c_HTG)
            {
                var connection = c_KLE;
                if (connection != null)
                    connection.Dispose();
            }

            // The same reset runs as during construction.
            c_BRA();

            base.Dispose(disposing);
        }

        #endregion

        #region ToString

        /// <summary>
        /// Returns a string representation of the current object.
        /// </summary>
        /// <returns>
        /// String representation of the current <see cref="ComponentPro.Net.Scp"/> object.
        /// </returns>
        public override string ToString()
        {
            return string.Format("Scp: {0}, Thread Id: {1}", UniqueId, ThreadId);
        }

        #endregion

        #region c_KAA & Thread Safety

        internal readonly object c_YDB = new object();

        string c_TSG = "";

        /// <summary>
        /// Setting the current operation also sets it on the live connection, so both use the same
        /// operation context.
        /// </summary>
        internal override AsyncOperation c_KAA
        {
            get { return c_PHA; }
            set
            {
                if (c_KLE != null)
                    c_KLE.c_PHA = value;
                c_PHA = value;
            }
        }

        #endregion
    }
}
