using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    /// <summary>
    /// Derives a one-time password from a seed and passphrase. The seed is lower-cased with the
    /// invariant culture, so "AbC12" and "abc12" give the same result.
    /// </summary>
    internal class OneTimePassword
    {
        // Methods
        public static string Compute(HashAlgorithm algorithm, int iterations, string passphrase, string seed)
        {
            // Encoding.Default follows the machine's ANSI code page, so a non-ASCII passphrase or
            // seed can give different bytes, and a different result, on machines with other code
            // pages.
            byte[] passphraseBytes = System.Text.Encoding.Default.GetBytes(passphrase);
            byte[] data = System.Text.Encoding.Default.GetBytes(seed.ToLower(CultureInfo.InvariantCulture));
            // The hash input is the seed bytes followed by the passphrase bytes, in that order.
            // Swapping them changes every result.
            byte[] combined = new byte[data.Length + passphraseBytes.Length];
            data.CopyTo(combined, 0);
            passphraseBytes.CopyTo(combined, data.Length);
            data = combined;
            // The loop runs iterations + 1 times because of "<=". With iterations = 0 the input is
            // still hashed and folded once.
            for (int i = 0; i <= iterations; i++)
            {
                // The algorithm must produce at least 16 bytes, since the fold reads hash[0] to
                // hash[15]. A shorter hash throws IndexOutOfRangeException.
                byte[] hash = algorithm.ComputeHash(data);
                // After the first pass the input is always the 8-byte folded value, not the seed
                // and passphrase.
                data = new byte[8];
                for (int j = 0; j < 8; j++)
                {
                    // Folds the first 16 hash bytes to 8 by XORing byte j with byte j + 8. Any
                    // hash bytes after index 15 are ignored.
                    data[j] = (byte) (hash[j] ^ hash[j + 8]);
                }
            }
            // Yields 16 lowercase hex digits with no separators. For example, bytes 0A-FF-...
            // become "0aff...".
            return BitConverter.ToString(data).Replace("-", "").ToLower(CultureInfo.InvariantCulture);
        }

    }
}

/// <summary>
/// Base stream class that handles FTP data transfers. It handles data connection opening and closing.
/// </summary>
/// <remarks>
/// This base class prepares the object to be used with either read or write operations.
/// </remarks>
internal abstract class FtpDataStream : Stream
{
    /// <summary>
    /// Maximum number of data bytes sent in one block mode block. 16KB.
    /// </summary>
    protected const int BlockSize = 16384;

    /// <summary>
    /// Set once the data connection has been closed or handed to another stream. CloseConnection
    /// then does nothing, which makes it safe to call more than once, including from Dispose.
    /// </summary>
    protected bool connectionClosed;
    /// <summary>
    /// The Ftp object that was used to initate this data transfer.
    /// </summary>
    protected Ftp ftp;
    /// <summary>
    /// The data connection.
    /// </summary>
    protected c_Y connection;
    /// <summary>
    /// The response received after the data transfer.
    /// </summary>
    protected ComponentPro.Net.FtpResponse response;
    /// <summary>
    /// The number of bytes transfered.
    /// </summary>
    protected long bytesTransferred;
    /// <summary>
    /// The type of this data transfer.
    /// </summary>
    protected string transferType;
    /// <summary>
    /// The initial position of the transfer.
    /// </summary>
    protected long initialPosition;
    /// <summary>
    /// The local path used with this data transfer.
    /// </summary>
    protected string localPath;

    /// <summary>
    /// Only Block mode lets a data connection outlive a single transfer. PrepareConnection and the
    /// constructor rely on this.
    /// </summary>
    protected FtpTransferMode transferMode;
    protected c_GV resumeMode;
    /// <summary>
    /// An Environment.TickCount stamp taken when a block mode transfer ends. It is compared by int
    /// subtraction, so the difference stays correct across the TickCount wrap-around.
    /// </summary>
    protected int lastActivity;
    /// <summary>
    /// Holds a 3-byte block header plus up to BlockSize data bytes, 16387 bytes in all. It is
    /// shared with later streams that adopt the connection.
    /// </summary>
    protected byte[] blockBuffer;
    protected long length;
    private c_TJ tlsSession;
    /// <summary>
    /// Wraps the connection when TLS is active. Close it in place of the connection, not in
    /// addition to it.
    /// </summary>
    protected c_UJ secureConnection;
    private ComponentPro.Net.c_PV debugHandler;
    private c_KI debugEventHandler;


    // Methods
    /// <summary>
    /// Reads a number of bytes from the stream 
    /// and advances the position within the stream by the number of bytes read. 
    /// This method always throws a NotSupportedException.
    /// </summary>
    /// <param name="buffer">An array of bytes. When this method returns, the buffer contains the specified byte array with the values between offset and (offset + count - 1) replaced by the bytes read from the current source.</param>
    /// <param name="offset">The zero-based byte offset in array at which to begin storing the data read from the current stream.</param>
    /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
    /// <returns></returns>
    public override int Read(byte[] buffer, int offset, int count)
    {
        throw new NotSupportedException("This stream does not support reading.");
    }

    /// <summary>
    /// Writes a sequence of bytes to the current stream and advances the current position within 
    /// this stream by the number of bytes written. 
    /// This method always throws a NotSupportedException.
    /// </summary>
    /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
    /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
    /// <param name="count">The number of bytes to be written to the current stream.</param>
    public override void Write(byte[] buffer, int offset, int count)
    {
        throw new NotSupportedException("This stream does not support writing.");
    }

    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether the current stream supports reading. 
    /// Always returns false on FtpDataStream instance.
    /// </summary>
    public override bool CanRead
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether the current stream supports writing. 
    /// Always returns false on FtpDataStream instance.
    /// </summary>
    public override bool CanWrite
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether the current stream supports seeking. 
    /// Always returns false on FtpDataStream instance.
    /// </summary>
    public override bool CanSeek
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// When overridden in a derived class, gets the length in bytes of the stream.
    /// </summary>
    public override long Length
    {
        get
        {
            return this.length;
        }
    }

    /// <summary>
    /// When overridden in a derived class, gets or sets the position within the current stream.
    /// All set and get operations on this property throw NotSupportedException
    /// </summary>
    public override long Position
    {
        get
        {
            throw new NotSupportedException("This stream does not support seek operations.");
        }
        set
        {
            throw new NotSupportedException("This stream does not support seek operations.");
        }
    }

    /// <summary>
    /// When overridden in a derived class, sets the length of the current stream.
    /// This method always throws a NotSupportedException.
    /// </summary>
    /// <param name="value">The desired length of the current stream in bytes.</param>
    public override void SetLength(long value)
    {
        throw new NotSupportedException("This stream does not support seek operations.");
    }

    /// <summary>
    /// When overridden in a derived class, sets the position within the current stream. 
    /// This method always throws a NotSupportedException.
    /// </summary>
    /// <param name="offset">A byte offset relative to the origin parameter.</param>
    /// <param name="origin">A value of type SeekOrigin indicating the reference point used to obtain the new position.</param>
    /// <returns></returns>
    public override long Seek(long offset, SeekOrigin origin)
    {
        throw new NotSupportedException("This stream does not support seek operations.");
    }

    /// <summary>
    /// When overridden in a derived class, clears all buffers for this stream and causes any buffered data to be written to the underlying device. This method does nothing on FtpDataStream instance.
    /// </summary>
    public override void Flush()
    {
    }

    /// <summary>
    /// Switches data connection parameters to the given ones. If the next 
    /// data connection has the same parameters as the currently open one, 
    /// then currently open one is left open and adopted. 
    /// Parameters are transfer mode, template and resume mode.
    /// </summary>
    /// <param name="mode">The new transfer mode.</param>
    /// <param name="template">The new template to be used for open connections.</param>
    /// <param name="newResumeMode">The resume mode for the next data connection.</param>
    /// <returns>True if the current data connection was adopted, 
    /// false if a new connection would be returned, or the current data connection was closed.</returns>
    public bool PrepareConnection(FtpTransferMode mode, c_X template, c_GV newResumeMode)
    {
        // A connection is reused only when mode and resume mode are unchanged and the mode is
        // Block. Stream mode ends each transfer by closing the connection.
        if (transferMode == mode && resumeMode == newResumeMode && transferMode == FtpTransferMode.Block)
        {
            // The int subtraction gives the correct difference even after TickCount wraps past
            // int.MaxValue.
            int elapsed = Environment.TickCount - lastActivity; // time difference
            // If more than 5 minutes have passed since the last transfer,
            // the connection is closed and a new one opened.
            if (connection.c_QWB() == c_V.C && elapsed < 300000)
            {
                return true;
            }
        }

        // When the TLS wrapper exists, only the wrapper is closed. Otherwise the plain connection
        // is closed.
        if (secureConnection != null)
            secureConnection.c_AUB();
        else if (connection != null)
            connection.c_AUB();
        // The old references are cleared before the replacement is built. If building it throws, no
        // closed connection is left referenced.
        connection = null;
        secureConnection = null;

        transferMode = mode;
        resumeMode = newResumeMode;
        // A template, when given, supplies the new connection. Otherwise the client's own factory
        // is used.
        if (template != null)
            connection = template.c_PWB();
        else
            connection = ftp.c_S1H.c_PWB(ftp.c_P0H);

        if ((ftp.c_RYB & c_TV.P) != 0)
        {
            c_MA socket = connection as c_MA;
            if (socket != null)
            {
                // These two values, 262144 (256 KB) and 4194304 (4 MB), are assigned only when the
                // client flag is set and the connection is a c_MA.
                socket.c_S1B = 262144;
                socket.c_T1B = 4194304;
            }
        }
        // The buffer is allocated lazily and kept. A stream that adopted one from a template never
        // allocates again.
        if (transferMode == FtpTransferMode.Block && blockBuffer == null)
            blockBuffer = new byte[16387];
        return false;
    }

    private c_JI debugLevel = c_JI.C;
    
    /// <summary>
    /// FtpDataStream class constructor.
    /// </summary>
    /// <param name="ftpClient">The FTP object that initiated this data transfer.</param>
    /// <param name="template">The previous transfer. Its open block mode connection is adopted;
    /// otherwise it is closed.</param>
    /// <param name="type">The transfer type of this transfer.</param>
    /// <param name="position">The initial file position in bytes.</param>
    /// <param name="fileLength">The length of the currently transferred file in bytes.</param>
    /// <param name="path">The local path for this transfer.</param>
    /// <exception cref="T:System.IO.IOException"/>
    public FtpDataStream(Ftp ftpClient, FtpDataStream template, string type, long position, long fileLength, string path)
    {
        this.ftp = ftpClient;
        if (template != null)
        {
            // Only a connection whose state is c_V.C is adopted. Any other state closes the
            // template's connection instead.
            if (template.connection != null && template.connection.c_QWB() == c_V.C)
            {
                this.lastActivity = template.lastActivity;
                this.transferMode = template.transferMode;
                this.blockBuffer = template.blockBuffer;
                this.resumeMode = template.resumeMode;
                this.connection = template.connection;
                // Ownership moves to the new stream. The template's references are cleared and it
                // is marked closed, so disposing the template cannot close the shared connection.
                template.connection = null;
                this.secureConnection = template.secureConnection;
                template.secureConnection = null;
                template.connectionClosed = true;
            }
            else
            {
                // The reason c_IV.H logs "Closing currently open block mode data connection."
                template.CloseConnection(c_IV.H);
            }
        }
        this.transferType = type;
        // initialPosition is added to bytesTransferred when the upload reports its final position.
        this.initialPosition = position;
        this.length = fileLength;
        this.localPath = path;
    }

    /// <summary>
    /// Stores the handler and level even before the connection is secured. SecureConnection calls
    /// this again to apply them once the TLS wrapper exists.
    /// </summary>
    public void SetDebugHandler(c_JI level, ComponentPro.Net.c_PV handler)
    {
        this.debugHandler = handler;
        this.debugLevel = level;
        if (this.secureConnection == null)
            return;
        // Subscribes at most once. A second call with a non-null handler only updates the level.
        if (this.debugEventHandler == null)
        {
            if (handler == null)
                return;
            // lazy subscription when needed
            this.debugEventHandler = new c_KI(OnSecureConnectionDebug);
            this.secureConnection.c_B7D = level;
            this.secureConnection.Debug += this.debugEventHandler;
        }
        else if (handler != null)
        {
            this.secureConnection.c_B7D = level;
        }
        else
        {
            // A null handler resets the level to c_JI.A and unsubscribes. The stream then holds no
            // event link to the wrapper.
            this.secureConnection.c_B7D = c_JI.A;
            this.secureConnection.Debug -= this.debugEventHandler;
            this.debugEventHandler = null;
        }
    }

    private void OnSecureConnectionDebug(object sender, c_FI e)
    {
        // The field is copied to a local so that a concurrent SetDebugHandler(null) cannot null it
        // between the check and the call.
        ComponentPro.Net.c_PV handler = this.debugHandler;
        if (handler == null)
            return;
        // Event data is attached only when the event carries bytes.
        byte[] data = e.c_AUD();
        ComponentPro.Net.c_NV args;
        if (data == null)
            args = new ComponentPro.Net.c_NV(ComponentPro.Net.c_OV.B, e);
        else
            args = new ComponentPro.Net.c_NV(ComponentPro.Net.c_OV.B, e, data);
        // The Ftp object, not this stream, is passed as the sender.
        handler(this.ftp, args);
    }

    public c_TJ TlsSession
    {
        get
        {
            return this.tlsSession;
        }
    }

    /// <summary>
    /// Used internally to secure the data connection.
    /// </summary>
    /// <param name="settings">The security settings.</param>
    /// <param name="session">The session to resume.</param>
    /// <param name="state">The transfer state.</param>
    /// <param name="delayShutdown">Whether to wait before shutting down an upload connection.</param>
    /// <exception cref="T:System.Net.WebException"/>
    public virtual void SecureConnection(c_SJ settings, c_TJ session, ComponentPro.IO.TransferState state, bool delayShutdown)
    {
        this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "Securing data connection.");
        // Wraps the current connection. Later reads and writes go through the wrapper, and closing
        // the wrapper also ends the connection.
        this.secureConnection = new c_UJ(this.connection);
        // Reapplies a debug handler that was set before the wrapper existed.
        this.SetDebugHandler(this.debugLevel, this.debugHandler);
        this.secureConnection.c_EYC = settings;
        // The session to resume is set only when the c_IK.D flag is clear.
        if ((settings.c_Y7A & c_IK.D) == 0)
            this.secureConnection.c_EYC.c_E5D = session;
        bool keepSession = true;
        switch (this.ftp.ServerType)
        {
            case FtpServerType.VsFtpd:
                // For this server type with c_T1H at or below 20, the negotiated session is not
                // stored, so TlsSession stays null after the handshake.
                if (this.ftp.c_T1H <= 20)
                {
                    keepSession = false;
                    break;
                }
                break;
            case FtpServerType.Servu:
                // For this server type the c_IK.u flag is added to the settings the wrapper
                // already holds.
                this.secureConnection.c_EYC.c_Y7A = this.secureConnection.c_EYC.c_Y7A | c_IK.u;
                break;
        }
        // The handshake uses the client's timeout.
        this.secureConnection.c_SXB = this.ftp.Timeout;
        try
        {
            this.secureConnection.c_N1D();
            if (keepSession)
                this.tlsSession = this.secureConnection.c_E5D;
            else
                this.tlsSession = null;
        }
        catch
        {
            this.secureConnection.c_AUB();
            this.secureConnection = null;
            throw;
        }
        this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "Data connection secured.");
    }

    /// <summary>
    /// Polls every sleepInterval ms instead of blocking. c_RIE runs on each pass, so the caller's
    /// checks run while the operation is pending.
    /// </summary>
    protected void WaitForCompletion(IAsyncResult result, int sleepInterval)
    {
        while (!result.IsCompleted)
        {
            this.ftp.c_RIE();
            Thread.Sleep(sleepInterval);
        }
    }

    /// <summary>
    /// Connects to the given endpoint which is extracted from a PORT, EPRT, or PASV response.
    /// Asynchronously waits for connection and keeps checking for abort with a very minimal delay,
    /// after the connection succeeds or aborted, simply return.
    /// If the connection fails, throw an error.
    /// </summary>
    /// <param name="endPoint">The end point to connect to.</param>
    /// <exception cref="T:ComponentPro.Net.FtpException"/>
    public void Connect(EndPoint endPoint)
    {
        this.ftp.c_C1D();
        // The connect runs asynchronously so that WaitForCompletion can keep polling with a 1 ms
        // sleep.
        IAsyncResult result = this.connection.c_XWB(endPoint, null, null);
        try
        {
            this.WaitForCompletion(result, 1);
            this.connection.c_YWB(result);
        }
        catch (ProxySocketException ex)
        {
            this.connection.c_AUB();
            throw new ComponentPro.Net.FtpException(ex.Message, ex, FtpExceptionStatus.ConnectionFailed);
        }
        catch
        {
            this.connection.c_AUB();
            throw;
        }
    }

    /// <summary>
    /// Starts accepting a data connection and returns the resulting end point.
    /// </summary>
    /// <param name="controlConnection">The control connection.</param>
    /// <returns>The end point.</returns>
    /// <exception cref="T:ComponentPro.Net.FtpException"/>
    public EndPoint StartAccepting(c_Y controlConnection)
    {
        this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "Accepting data connection.");
        this.ftp.c_C1D();
        // Begins listening against the control connection. The returned endpoint is what the
        // server is told to connect to.
        IAsyncResult result = this.connection.c_CXB(controlConnection, null, null);
        try
        {
            this.WaitForCompletion(result, 1);
            return this.connection.c_DXB(result);
        }
        catch (ProxySocketException ex)
        {
            this.connection.c_AUB();
            throw new ComponentPro.Net.FtpException(ex.Message, ex, FtpExceptionStatus.ConnectionFailed);
        }
        catch
        {
            this.connection.c_AUB();
            throw;
        }
    }

    /// <summary>
    /// Begins accepting the incoming data connection.
    /// </summary>
    /// <returns>An IAsyncResult instance that references the asynchronous operation.</returns>
    public IAsyncResult BeginAccept()
    {
        // Must follow StartAccepting on the same connection object.
        return this.connection.c_FXB(null, null);
    }

    /// <summary>
    /// Completes accepting the data connection, or closes it when it is refused.
    /// </summary>
    /// <param name="result">The IAsyncResult instance that was returned by a previous call to BeginAccept.</param>
    /// <param name="refuse">If true, the connection would be refused. If false, the connection would be accepted.</param>
    public void EndAccept(IAsyncResult result, bool refuse)
    {
        try
        {
            if (refuse)
            {
                // Refusing closes the listening connection without accepting.
                this.connection.c_AUB();
                this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "Data connection not accepted.");
            }
            else
            {
                // The accepted connection replaces the listener. The listener is closed because
                // the transfer uses only the accepted socket.
                c_Y accepted = this.connection.c_GXB(result);
                this.connection.c_AUB();
                this.connection = accepted;
                this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "Data connection accepted from {0}.", this.connection.c_WXB);
            }
        }
        catch
        {
            // After a failure the current connection is closed. If the swap already happened, that
            // is the accepted connection.
            this.connection.c_AUB();
            throw;
        }
    }

    /// <summary>
    /// Gets the response received after the data connection was closed.
    /// </summary>
    /// <value>The response received.</value>
    public ComponentPro.Net.FtpResponse Response
    {
        get
        {
            return this.response;
        }
    }

    internal void SetResponse(ComponentPro.Net.FtpResponse value)
    {
        this.response = value;
    }

    /// <summary>
    /// Used to close the connection without uploading/downloading entire file.
    /// </summary>
    /// <param name="reason">The reason for termination; it is not transmitted to the FTP server. Used for logging purposes.</param>
    internal void CloseConnection(c_IV reason)
    {
        // Makes repeated calls and calls after a handover to another stream do nothing.
        if (this.connectionClosed)
            return;
        string message;
        switch (reason)
        {
            case c_IV.B:
                message = "Control connection was closed, closing current data connection as well.";
                break;
            case c_IV.C:
            case c_IV.D:
                message = "Control connection failed, closing current data connection.";
                break;
            case c_IV.F:
                message = "Unable to abort, closing data connection instead.";
                break;
            case c_IV.G:
                message = "Error while initializing data connection.";
                break;
            case c_IV.H:
                message = "Closing currently open block mode data connection.";
                break;
            case c_IV.J:
                message = "Premature server response while transfering data. Closing data connection.";
                break;
            case c_IV.K:
                message = "Unexpected server response while transfering data. Closing data connection.";
                break;
            case c_IV.M:
                message = "Error received from the server while transfering data. Closing data connection.";
                break;
            default:
                message = "Closing data connection.";
                break;
        }
        this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, message);
        try
        {
            if (this.secureConnection != null)
                this.secureConnection.c_AUB();
            else if (this.connection != null)
                this.connection.c_AUB();
        }
        finally
        {
            // Set in finally, so the stream counts as closed even when closing throws.
            this.connectionClosed = true;
        }
    }
    
    /// <summary>
    /// Closes the data connection when disposing.
    /// </summary>
    /// <param name="disposing">True when called from Dispose.</param>
    protected override void Dispose(bool disposing)
    {
        // The connection is closed only for disposing == true. Finalizer-path calls leave it
        // alone.
        base.Dispose(disposing);
        if (disposing)
            this.CloseConnection(c_IV.I);
    }
}


/// <summary>
/// Handles uploading of files. Only write operations are supported.
/// </summary>
internal class FtpUploadStream : FtpDataStream
{
    /// <summary>
    /// Set by SecureConnection only for TransferState.Continued. Close then sleeps 500 ms before
    /// shutting down a plain connection.
    /// </summary>
    private bool delayShutdown;
    private bool streamClosed;
    /// <summary>
    /// TickCount of the last control-connection poll. It starts at 0, so the first check depends on
    /// the current TickCount value.
    /// </summary>
    private int lastResponseCheck;

    /// <summary>
    /// FtpUploadStream instance constructor method.
    /// </summary>
    /// <param name="ftpClient">The FTP object that called this method.</param>
    /// <param name="template">The transfer to be used as template.</param>
    /// <param name="type">The transfer type of this transfer.</param>
    /// <param name="position">The initial file position in bytes.</param>
    /// <param name="fileLength">The length of the currently transferred file in bytes.</param>
    /// <param name="path">The local path for this transfer.</param>
    public FtpUploadStream(Ftp ftpClient, FtpDataStream template, string type, long position, long fileLength, string path)
        : base(ftpClient, template, type, position, fileLength, path)
    {
    }

    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether the current stream supports writing. 
    /// Returns true on FtpUploadStream instance.
    /// </summary>
    public override bool CanWrite
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Used internally to secure the data connection.
    /// </summary>
    public override void SecureConnection(c_SJ settings, c_TJ session, ComponentPro.IO.TransferState state, bool delayShutdown)
    {
        base.SecureConnection(settings, session, state, delayShutdown);
        // The extra step after the handshake is taken only when the state is
        // TransferState.Continued.
        if (state == ComponentPro.IO.TransferState.Continued)
        {
            this.delayShutdown = delayShutdown;

            // some servers need an empty write or a short delay after the handshake
            switch (this.ftp.ServerType)
            {
                case FtpServerType.GlobalScape:
                    // An empty write follows the handshake for this server type.
                    this.secureConnection.c_HXB(new byte[0]);
                    break;
                case FtpServerType.Nofeel:
                    // A fixed 500 ms pause follows the handshake for this server type.
                    Thread.Sleep(500);
                    break;
            }
        }
    }

    private void Send(byte[] buffer, int offset, int count)
    {
        // A null connection means the stream was closed or the peer reset it.
        if (this.connection == null)
            throw new ObjectDisposedException("FtpStream");
        try
        {
            if (this.secureConnection != null)
            {
                this.secureConnection.c_HXB(buffer, offset, count, SocketFlags.None);

                // incoming data on the data connection during an upload is an error
                if (this.connection.c_RWB(1, c_W.D) && this.secureConnection.c_TXB > 0)
                    throw new FtpException("Incoming data detected during upload.", FtpExceptionStatus.SocketError);
            }
            else
                this.connection.c_HXB(buffer, offset, count, SocketFlags.None);
            // The count is added only after a successful send, so bytesTransferred counts only
            // data handed to the socket.
            this.bytesTransferred += count;
            // The stamp returned by c_C1D is ignored here.
            this.ftp.c_C1D();
        }
        catch (SocketException ex)
        {
            // 10054 and 10053 are the Winsock codes for a connection reset or aborted by the peer.
            // They end the upload and report it as finished instead of throwing.
            if (ex.ErrorCode == 10054 || ex.ErrorCode == 10053)
            {
                this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "Data connection closed: {0}", ex);
                this.connection.c_AUB();
                this.connection = null;
                this.streamClosed = true;
                // Reports the final position as bytesTransferred + initialPosition. For example, a
                // resume from 1000 that then sent 500 bytes reports 1500.
                this.ftp.c_Z3H(this, this.response, this.transferType, this.bytesTransferred + this.initialPosition, this.localPath, true, false);
            }
            else
            {
                // Other socket errors drop the connection and propagate.
                this.connection.c_AUB();
                this.connection = null;
                throw;
            }
        }
    }

    private void CheckResponse()
    {
        // a control connection response might be available during writing;
        // check only once in 5 secs
        int now = Environment.TickCount;
        int elapsed = now - this.lastResponseCheck;
        // Polls at most once per 5000 ms. A negative elapsed value, from TickCount wrapping,
        // forces a poll.
        if (elapsed >= 0 && elapsed <= 5000)
            return;
        this.lastResponseCheck = now;
        // A response on the control connection during an upload means the server ended the
        // transfer early.
        ComponentPro.Net.FtpResponse currentResponse = this.ftp.c_E2H(true);
        if (currentResponse == null)
            return; // no data available
        // The data connection is closed before throwing, so the caller does not keep writing into
        // a finished transfer.
        this.CloseConnection(c_IV.J);
        // Group 2 (success) gets its own message, because a success reply before all the data is
        // sent is premature.
        if (currentResponse.Group == 2)
            throw new FtpException("Premature success response was received from the server even though the upload is still in progress.", FtpExceptionStatus.OperationFailed);
        throw new FtpException(currentResponse);
    }

    /// <summary>
    /// When overridden in a derived class, writes a sequence of bytes to the current stream and advances the current position within 
    /// this stream by the number of bytes written. 
    /// Blocks until the specified number of bytes are written.
    /// </summary>
    /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
    /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
    /// <param name="count">The number of bytes to be written to the current stream.</param>
    /// <exception cref="System.ObjectDisposedException"/>
    /// <exception cref="System.ArgumentOutOfRangeException"/>
    /// <exception cref="System.ArgumentNullException"/>
    /// <exception cref="System.ArgumentException"/>
    /// <exception cref="System.IO.IOException"/>
    public override void Write(byte[] buffer, int offset, int count)
    {
        if (buffer == null)
            throw new ArgumentNullException("buffer");
        if (offset < 0)
            throw new ArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values.");
        if (count < 0)
            throw new ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");
        // Rejects ranges that pass the end of the buffer. For example, length 10, offset 8 and
        // count 3 fail.
        if (buffer.Length - offset < count)
            throw new ArgumentException("Invalid offset.", "offset");
        try
        {
            if (this.transferMode == FtpTransferMode.Block)
            {
                // block mode, data is sent in blocks of at most BlockSize bytes
                while (count > 0)
                {
                    // Splits the data into blocks of at most 16384 bytes. For example, 40000 bytes
                    // go as 16384 + 16384 + 7232.
                    int blockLength = Math.Min(count, BlockSize);
                    // Descriptor 0 marks an ordinary data block. The end-of-file block uses 64.
                    this.blockBuffer[0] = 0;
                    // The block length is big-endian in bytes 1 and 2. For example, 7232 = 0x1C40
                    // gives 0x1C then 0x40.
                    this.blockBuffer[1] = (byte) (blockLength >> 8 & 255);
                    this.blockBuffer[2] = (byte) (blockLength & 255);
                    // Data is copied after the 3-byte header, which is why the buffer holds
                    // BlockSize + 3 bytes.
                    Array.Copy(buffer, offset, this.blockBuffer, 3, blockLength);
                    this.Send(this.blockBuffer, 0, blockLength + 3);
                    this.ftp.c_D0D(TraceEventType.Transfer, c_YQ.Info, "Sent {0} bytes of data.", blockLength + 3);
                    count -= blockLength;
                    offset += blockLength;
                    // The control connection is checked after every block, subject to the 5-second
                    // limit.
                    this.CheckResponse();
                }
            }
            else
            {
                this.Send(buffer, offset, count);
                this.ftp.c_D0D(TraceEventType.Transfer, c_YQ.Info, "Sent {0} bytes of data.", count);
                this.CheckResponse();
            }
        }
        catch (Exception ex)
        {
            this.ftp.c_D0D(TraceEventType.Error, c_YQ.Info, "Error while writing data: {0}", ex);
            throw;
        }
    }

    /// <summary>
    /// If FtpTransferMode.Block is the transfer mode, sends the end-of-file block and keeps the connection open.
    /// Otherwise, closes the connection and cleans up itself.
    /// </summary>
    public override void Close()
    {
        // Makes a second Close do nothing. A peer reset in Send also sets this flag.
        if (this.streamClosed)
            return;
        this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "Closing uploading data connection.");
        try
        {
            try
            {
                if (this.transferMode == FtpTransferMode.Block)
                {
                    // The end-of-file block is descriptor 64 with length 0. The connection stays
                    // open for reuse by the next transfer.
                    this.blockBuffer[0] = 64;
                    this.blockBuffer[1] = 0;
                    this.blockBuffer[2] = 0;
                    this.Send(this.blockBuffer, 0, 3);
                    // Starts the 5-minute reuse window checked in PrepareConnection.
                    this.lastActivity = Environment.TickCount;
                    this.streamClosed = true;
                    // The block mode path returns before the finally below reports completion.
                    return;
                }
                else
                {
                    try
                    {
                        if (this.secureConnection == null)
                        {
                            // Only plain connections are half-closed for sending. A TLS connection
                            // is closed through its wrapper instead.
                            if (this.delayShutdown)
                                Thread.Sleep(500);
                            if (this.secureConnection == null && this.connection != null)
                                this.connection.c_PXB(SocketShutdown.Send);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.ftp.c_D0D(TraceEventType.Transfer, c_YQ.Info, "Error while closing data connection: {0}", ex);
                    }
                    if (this.secureConnection != null)
                    {
                        this.secureConnection.c_AUB();
                        this.secureConnection = null;
                        // The wrapper owns the connection, so both references are cleared.
                        this.connection = null;
                    }
                    else if (this.connection != null)
                    {
                        this.connection.c_AUB();
                        this.connection = null;
                    }
                    this.connectionClosed = true;
                }
            }
            finally
            {
                this.streamClosed = true;
                // The completion report runs even if closing failed. It passes bytesTransferred +
                // initialPosition as the final position.
                this.ftp.c_Z3H(this, this.response, this.transferType, this.bytesTransferred + this.initialPosition, this.localPath, false, false);
            }
            this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "Data connection closed.");
        }
        catch (Exception ex)
        {
            this.ftp.c_D0D(TraceEventType.Error, c_YQ.Info, "Error while closing data connection: {0}", ex);
            throw;
        }
    }
}


/// <summary>
/// Handles downloading of files. Only read operation is allowed.
/// </summary>
internal class FtpDownloadStream : FtpDataStream
{
    private bool endOfData;
    private bool streamClosed;
    private bool failed;
    /// <summary>
    /// Data bytes still unread in the current block. 0 means the next bytes are a block descriptor.
    /// </summary>
    private int blockRemaining;
    private int lastResponseCheck;

    /// <summary>
    /// FtpDownloadStream instance constructor method.
    /// </summary>
    /// <param name="ftpClient">The FTP object that called this method.</param>
    /// <param name="template">The transfer to be used as template.</param>
    /// <param name="type">The transfer type of this transfer.</param>
    /// <param name="position">The initial file position in bytes.</param>
    /// <param name="fileLength">The length of the currently transferred file in bytes.</param>
    public FtpDownloadStream(Ftp ftpClient, FtpDataStream template, string type, long position, long fileLength)
        : base(ftpClient, template, type, position, fileLength, null)
    {
    }

    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether the current stream supports reading. 
    /// Returns true on FtpDownloadStream instance.
    /// </summary>
    public override bool CanRead
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Any response while this.response is not in group 1 is unexpected. While it is in group 1,
    /// only group 1 or 2 replies are accepted. this.response must be set before reading starts.
    /// </summary>
    private void CheckResponse()
    {
        ComponentPro.Net.FtpResponse currentResponse = this.ftp.c_E2H(true);
        if (currentResponse != null)
        {
            if (this.response.Group != 1)
            {
                // The new response replaces the stored one before the throw, so callers see the
                // reply that ended the transfer.
                this.response = currentResponse;
                this.CloseConnection(c_IV.K);
                throw new FtpException(this.response);
            }
            else
            {
                this.response = currentResponse;
                if (this.response.Group != 1 && this.response.Group != 2)
                {
                    this.CloseConnection(c_IV.M);
                    throw new FtpException(this.response);
                }
            }
        }
    }

    internal int ReadData(byte[] buffer, int offset, int count)
    {
        try
        {
            if (this.connection == null)
                throw new ObjectDisposedException("FtpStream");
            // Once end of data is seen and its block is read, every later call returns 0 without
            // touching the socket.
            if (this.endOfData && this.blockRemaining == 0)
                return 0;
            c_Y source = this.connection;
            if (this.secureConnection != null)
                source = this.secureConnection;

            // The tick value comes from c_C1D. A negative difference, from TickCount wrapping,
            // forces a check.
            int now = this.ftp.c_C1D();
            int elapsed = now - this.lastResponseCheck;
            if (elapsed < 0 || elapsed > 5000)
            {
                this.lastResponseCheck = now;
                this.CheckResponse();
            }

            // Waits in 1000000-unit polls. Between polls it checks the control connection, so a
            // server error ends the wait.
            while (!source.c_RWB(1000000, c_W.D))
            {
                this.CheckResponse();
                this.ftp.c_RIE();
            }

            if (this.transferMode == FtpTransferMode.Block)
            {
                if (this.blockRemaining == 0)
                {
                    // The 3-byte descriptor may arrive in pieces, so the loop reads until all 3
                    // bytes are in.
                    byte[] descriptor = new byte[3];
                    int left = descriptor.Length;
                    do
                    {
                        int numBytes;
                        if (this.secureConnection != null)
                            numBytes = this.secureConnection.c_LXB(descriptor, descriptor.Length - left, left, SocketFlags.None);
                        else
                            numBytes = this.connection.c_LXB(descriptor, descriptor.Length - left, left, SocketFlags.None);
                        // A 0-byte read in the middle of a descriptor means the connection ended.
                        // It is reported as a bad descriptor.
                        if (numBytes == 0)
                            throw new FtpException("Unsupported block descriptor.", FtpExceptionStatus.InvalidResponse);
                        left -= numBytes;
                    }
                    while (left > 0);
                    int descriptorType = descriptor[0];
                    // Big-endian length. For example, bytes 0x1C and 0x40 give 7232.
                    this.blockRemaining = descriptor[1] * 256 + descriptor[2];

                    switch (descriptorType)
                    {
                        case 0:
                            break;
                        // Descriptor 64 is end of file. The connection is kept and stamped for
                        // reuse, and any data the block carries is still read.
                        case 64:
                            this.endOfData = true;
                            this.lastActivity = Environment.TickCount;
                            if (this.blockRemaining == 0)
                                return 0;
                            break;
                        // Other descriptor values are rejected, not skipped.
                        default:
                            throw new FtpException("Unsupported block descriptor.", FtpExceptionStatus.InvalidResponse);
                    }
                }
                // The read is capped at the bytes left in the block, so the next descriptor is
                // never read as data.
                count = Math.Min(this.blockRemaining, count);
            }
            if (this.secureConnection != null)
                count = this.secureConnection.c_LXB(buffer, offset, count, SocketFlags.None);
            else
                count = this.connection.c_LXB(buffer, offset, count, SocketFlags.None);

            if (count > 0)
                this.ftp.c_D0D(TraceEventType.Transfer, c_YQ.Info, "Received {0} bytes of data.", count);
            if (this.transferMode == FtpTransferMode.Block)
                this.blockRemaining -= count;
            this.bytesTransferred += count;
            // In stream mode, 0 bytes means the server closed the connection, which ends the data.
            if (count == 0)
            {
                this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "{0} bytes transferred.", this.bytesTransferred);
                this.endOfData = true;
            }
            return count;
        }
        catch
        {
            // failed is set only when a connection exists. Close then reports a failure instead of
            // sending an abort.
            if (this.connection != null)
            {
                this.failed = true;
                this.connection.c_AUB();
            }
            throw;
        }
    }

    /// <summary>
    /// When overridden in a derived class, reads a number of bytes from the current stream and advances the position within 
    /// this stream by the number of bytes read.
    /// </summary>
    /// <param name="buffer">An array of bytes. When this method returns, the buffer contains the specified byte array with the values between offset and (offset + count - 1) replaced by the bytes read from the current source.</param>
    /// <param name="offset">The zero-based byte offset in array at which to begin storing the data read from the current stream.</param>
    /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
    /// <returns>The total number of bytes read into the buffer. This might be less than the number of bytes requested if that many bytes are not currently available, or zero (0) if the end of the stream has been reached.</returns>
    /// <exception cref="T:System.ObjectDisposedException"/>
    /// <exception cref="T:System.ArgumentOutOfRangeException"/>
    /// <exception cref="T:System.ArgumentNullException"/>
    /// <exception cref="T:System.ArgumentException"/>
    /// <exception cref="T:System.IO.IOException"/>
    public override int Read(byte[] buffer, int offset, int count)
    {
        if (buffer == null)
            throw new ArgumentNullException("buffer");
        if (offset < 0)
            throw new ArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values.");
        if (count < 0)
            throw new ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");
        if (buffer.Length - offset < count)
            throw new ArgumentException("Invalid offset.");
        // A zero-length read returns early, so a 0 from ReadData always means end of data.
        if (count == 0)
            return 0;
        try
        {
            return this.ReadData(buffer, offset, count);
        }
        catch (Exception ex)
        {
            this.ftp.c_D0D(TraceEventType.Error, c_YQ.Info, "Error while reading data: {0}", ex);
            throw;
        }
    }

    /// <summary>
    /// Aborts the transfer if the download is still in progress, reports a failed data connection,
    /// or otherwise closes the connection and cleans up itself.
    /// </summary>
    public override void Close()
    {
        if (this.streamClosed)
            return;
        try
        {
            // A group 1 response with data unfinished means the server is still sending. The
            // transfer must be aborted or reported as failed, not just closed.
            if (!this.endOfData && this.response.Group == 1)
            {
                if (!this.failed)
                {
                    this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "Aborting downloading data connection.");
                    this.ftp.c_H3H(this, this.bytesTransferred);
                }
                else
                {
                    this.ftp.c_D0D(TraceEventType.Verbose, c_YQ.Info, "Data connection failed.");
                    this.ftp.c_Z3H();
                }
                // Switching to Stream mode and dropping the reference keeps a later stream from
                // adopting this connection.
                this.transferMode = FtpTransferMode.Stream;
                this.connection = null;
                this.streamClosed = true;
                return;
            }
            try
            {
                if (this.transferMode == FtpTransferMode.Block)
                {
                    // A block transfer that reached its end-of-file block keeps the connection
                    // open for reuse, and no completion is reported here.
                    if (this.endOfData)
                    {
                        this.streamClosed = true;
                        return;
                    }
                    // An unfinished block transfer can no longer be reused, so it is closed like a
                    // stream mode one.
                    this.transferMode = FtpTransferMode.Stream;
                }
                try
                {
                    if (this.secureConnection == null && this.connection != null)
                        this.connection.c_PXB(SocketShutdown.Both);
                }
                catch (Exception ex)
                {
                    this.ftp.c_D0D(TraceEventType.Transfer, c_YQ.Info, "Error while closing data connection: {0}", ex);
                }
                if (this.secureConnection != null)
                {
                    this.secureConnection.c_AUB();
                    this.secureConnection = null;
                    this.connection = null;
                    this.connectionClosed = true;
                }
                else if (this.connection != null)
                {
                    this.connection.c_AUB();
                    this.connection = null;
                    this.connectionClosed = true;
                }
            }
            finally
            {
                this.streamClosed = true;
                // The completion report always runs and passes 0 as the position.
                this.ftp.c_Z3H(this, this.response, this.transferType, 0L, this.localPath, false, true);
            }
        }
        catch (Exception ex)
        {
            this.ftp.c_D0D(TraceEventType.Error, c_YQ.Info, "Error while closing data connection: {0}", ex);
            throw;
        }
    }
}


/// <summary>
/// Holds the message strings used by the library.
/// </summary>
internal class FtpMessages
{
    /// <summary>
    /// The streams above throw literal texts equal to some of these constants. Editing a constant
    /// here does not change those messages.
    /// </summary>
    public const string ExistenceCheckNotSupported = "This FTP file system does not support necessary commands to determine whether this FTP item exists or not.";
    public const string CompactFrameworkNotSupported = "This version of Ultimate FTP does not support .NET Compact Framework. Please use the CF version instead.";
    public const string EmptyCommand = "Command cannot be empty.";
    public const string UnsupportedCredentialType = "Unsupported credential type.";
    public const string InvalidOffset = "Invalid offset.";
    public const string SshServerNotSupported = "You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. It is available at http://www.vendor.example/sftp/ and http://www.vendor.example/ssh/";
    public const string NoWelcomeMessage = "No welcome message received within the allowed time. It is possible that you have tried to connect to the server with wrong security settings, be sure that the server is an ordinary FTP or explicitly secured FTP/SSL server and your security settings are correct.";
    public const string ImplicitSecurityNotSupported = "You are trying to connect to an ordinary FTP or explicitly secured FTP/SSL server using the Implicit FTP/SSL mode. Please use Explicit security mode instead.";
    public const string InvalidHostname = "Hostname is invalid.";
    public const string PortOutOfRange = "Port is out of range of valid values.";
    public const string NullProxy = "Cannot set null proxy.";
    public const string UnknownListingType = "Unknown listing type.";
    public const string DifferentServerPorts = "Two different server ports specified.";
    public const string ResponseTooLong = "FTP response is too long.";
    /// <summary>
    /// {0} is filled in by a string.Format call.
    /// </summary>
    public const string InvalidResponse = "Invalid FTP response ({0}).";
    public const string InvalidCode = "Invalid FTP code.";
    public const string DisposedDuringOperation = "Ftp object was disposed while an operation was in progress.";
    public const string ObjectDisposed = "Ftp object was disposed.";
    public const string AbortTimeout = "Abort timeout exceeded.";
    public const string ActiveModeTimeout = "Timeout exceeded while waiting for server response. The server was probably unable to establish the active mode data connection.";
    public const string NonTcpControlChannel = "Unable to transfer data because the FTP control channel is running over a non-TCP socket.";
    public const string InvalidLocalPath = "Local path is not a file path or you do not have permission to access it.";
    public const string PrematureSuccessResponse = "Premature success response was received from the server even though the upload is still in progress.";
    public const string NotConnected = "Not connected to the server.";
    public const string AlreadyConnected = "Already connected to the server.";
    /// <summary>
    /// {0} is filled in by a string.Format call.
    /// </summary>
    public const string CannotFlush = "Cannot flush control connection because the Ftp object is {0}.";
    public const string ResponsePending = "Cannot send command to the server because the response for previous one was not received.";
    public const string NoResponseExpected = "No response from the server is expected.";
    public const string OperationPending = "Another operation is pending.";
    public const string NotLocked = "Ftp object is not locked.";
    public const string UnparsableResponse = "Unable to parse server response to {0} command.";
    public const string UnclassifiableError = "Unclassifiable FTP error.";
    public const string ConnectionClosedByServer = "The server has closed the connection.";
    public const string SeekNotSupported = "This stream does not support seek operations.";
    public const string ReadNotSupported = "This stream does not support reading.";
    public const string WriteNotSupported = "This stream does not support writing.";
    public const string WebRequestNotSupported = "FtpWebRequest does not support {0}.";
    public const string UnsupportedVerb = "Unsupported verb-type.";
    public const string CannotSendDataWithVerb = "Cannot send data with this verb-type.";
    public const string CannotSetWhilePending = "Cannot set the property while operation is pending.";
    public const string NotLoggedOn = "Not logged on.";
    public const string UnsupportedBlockDescriptor = "Unsupported block descriptor.";
    public const string TlsThroughProxyNotPossible = "TLS/SSL through FTP proxy is not possible.";
    public const string TlsNotInUse = "TLS/SSL is not currently in use.";
    public const string ReinitializeNotSupported = "Reinitialize is not supported by this server at this time.";
    public const string IncomingDataDuringUpload = "Incoming data detected during upload.";
    public const string SecureServerToServerNotSupported = "One or both servers do not support secure server-to-server transfers.";
    public const string SeekBeforeBeginning = "Cannot seek before the beginning of the file.";

    public const string NoTumbleweedServer = "No Tumbleweed server detected.";
    public const string TumbleweedBug = "Tumbleweed bug detected, cannot continue.";
}
