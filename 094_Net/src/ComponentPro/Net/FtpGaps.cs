using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.IO;

// Types the built Ftp parts (094's Ftp.cs, Ftp.PropertiesAndMethods.cs, Ftp.ControlChannelAndOptions.cs, FtpControlConnection.cs) name and no part holds,
// written from their callers.
namespace ComponentPro.Net
{
    /// <summary>How the FTP connection is secured: not at all, implicitly (TLS from the start) or explicitly (AUTH TLS).</summary>
    public enum SslSecurityMode
    {
        None,
        Implicit,
        Explicit,
    }

    /// <summary>The base of FtpConfig: the TLS settings of a client.</summary>
    public class SslConfigBase
    {
    }

    /// <summary>The category of a trace message of the FTP client.</summary>
    public enum TraceCategory
    {
        General,
        Connection,
    }

    /// <summary>Asks whether an error needs a reconnection (Auto: the client decides).</summary>
    public class ReconnectionErrorCheckingEventArgs : EventArgs
    {
        public ReconnectionErrorCheckingEventArgs(AsyncOperation asyncOp, Exception error) { Error = error; }
        public Exception Error { get; private set; }
        public OptionValue ReconnectionRequired { get; set; }
    }

    /// <summary>A reconnection is about to be tried (or is waiting); the handler may cancel it.</summary>
    public class ReconnectingEventArgs : EventArgs
    {
        public ReconnectingEventArgs(AsyncOperation asyncOp, Exception error, int attempt, bool waiting, int elapsed)
        {
            Error = error; Attempt = attempt; Waiting = waiting; Elapsed = elapsed;
        }
        public Exception Error { get; private set; }
        public int Attempt { get; private set; }
        public bool Waiting { get; private set; }
        public int Elapsed { get; private set; }
        public bool Cancel { get; set; }
    }

    /// <summary>The connection was made again after an error.</summary>
    public class ReconnectedEventArgs : EventArgs
    {
        public ReconnectedEventArgs(AsyncOperation asyncOp, Exception error, int attempts) { Error = error; Attempts = attempts; }
        public Exception Error { get; private set; }
        public int Attempts { get; private set; }
    }

    enum ConnectionCloseMode { Reconnect }

    /// <summary>The argument checks Ftp.PropertiesAndMethods.cs calls.</summary>
    static class Validate
    {
        internal static void NullOrEmptyString(string value, string paramName)
        {
            if (value == null)
                throw new ArgumentNullException(paramName);
            if (value.Length == 0)
                throw new ArgumentException("The value cannot be empty.", paramName);
        }

        internal static void OffsetAndLength(long offset, string offsetName, long length, string lengthName)
        {
            if (offset < 0)
                throw new ArgumentOutOfRangeException(offsetName, offset, "Argument is out of range of valid values.");
            if (length < -1)
                throw new ArgumentOutOfRangeException(lengthName, length, "Argument is out of range of valid values.");
        }

        internal static void SeekOriginAndOffset(SeekOrigin origin, long offset, string paramName)
        {
            if (origin == SeekOrigin.Begin && offset < 0)
                throw new ArgumentOutOfRangeException(paramName, offset, "Argument is out of range of valid values.");
        }
    }

    /// <summary>Parses the raw lines given to an FtpFileInfoCollection, adding each entry line.</summary>
    class TransferListParser
    {
        readonly FtpFileInfoCollection list;
        readonly FtpListingType listingType;
        static Ftp parsingContext;

        public TransferListParser(FtpFileInfoCollection list, FtpListingType listingType)
        {
            this.list = list;
            this.listingType = listingType;
        }

        public void ParseLine(string line)
        {
            // The items need a file system for their paths: a client that is never connected serves the raw lists.
            if (parsingContext == null)
                parsingContext = new Ftp();
            FtpFileInfo item = FtpFileInfo.Parse(parsingContext, line, listingType);
            if (item != null)
                list.Add(item);
        }
    }

    enum SocketState { Connected, Closed }

    static class SocketHelper
    {
        /// <summary>The state of a socket of the control connection (Connected: the inner socket is connected).</summary>
        internal static SocketState GetState(ISocket socket)
        {
            IStreamSocket inner = socket as IStreamSocket;
            return inner == null || inner.Connected ? SocketState.Connected : SocketState.Closed;
        }
    }

    // The fields of Ftp.cs's own (readable) naming that its other parts never read: declared so Ftp.cs compiles.
    class SocketChannel { }
    class ResponseReader { }
    class ControlStream { }
    class ListParser { }
    class TransferWorker { }
    class CertificateValidator { }
    enum ListingMode { Auto }
    /// <summary>The result of a multipart download: the bytes written and the errors of the parts that failed (null when none did).</summary>
    public class MultiPartDownloadResult
    {
        public MultiPartDownloadResult(long length, Exception[] exceptions) { Length = length; Exceptions = exceptions; }
        public long Length { get; private set; }
        public Exception[] Exceptions { get; private set; }
    }
    public enum MultiPartDownloadErrorType { LocalFile, Connecting, Reading }
    /// <summary>A part of a multipart download failed; Cancel stops the parts still running.</summary>
    public class MultiPartDownloadErrorEventArgs : EventArgs
    {
        public MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType type, Exception error, Ftp client, int part)
        {
            ErrorType = type; Error = error; Client = client; Part = part;
        }
        public MultiPartDownloadErrorType ErrorType { get; private set; }
        public Exception Error { get; private set; }
        public Ftp Client { get; private set; }
        public int Part { get; private set; }
        public bool Cancel { get; set; }
    }
    public delegate void MultiPartDownloadErrorEventHandler(MultiPartDownloadErrorEventArgs e);
    public delegate void MultiPartDownloadCompletedEventHandler(MultiPartDownloadResult result);

    partial class Ftp
    {
        // 090's TLS debug hook and debug mask, which FtpWebRequest hands on; the 094 engine has no use for them.
        internal event TlsDebugEventHandler TlsDebug { add { } remove { } }
        internal TlsDebugMask TlsDebugMask { get; set; }
    }
    internal delegate void TlsDebugEventHandler(object sender, TlsDebugEventArgs e);
    internal class TlsDebugEventArgs : EventArgs { }

    /// <summary>FtpWebRequest's asynchronous call: runs the work on a pool thread, then calls the callback.</summary>
    internal class WebRequestAsyncResult : IAsyncResult
    {
        readonly Func<object> work;
        readonly AsyncCallback callback;
        readonly System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false);
        object result;

        public WebRequestAsyncResult(Func<object> work, AsyncCallback callback, object state) { this.work = work; this.callback = callback; AsyncState = state; }
        public object AsyncState { get; private set; }
        public System.Threading.WaitHandle AsyncWaitHandle { get { return done; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get; private set; }

        /// <summary>Starts the work.</summary>
        public void Start()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(delegate
            {
                try { result = work(); }
                catch (Exception e) { result = e; }
                IsCompleted = true;
                done.Set();
                if (callback != null)
                    callback(this);
            });
        }

        /// <summary>Waits for the work; its result, or the exception it threw.</summary>
        public static object GetResult(WebRequestAsyncResult request)
        {
            request.done.WaitOne();
            return request.result;
        }
    }

    static class FtpExceptionWeb
    {
        /// <summary>The WebException FtpWebRequest throws for an FTP error.</summary>
        internal static System.Net.WebException ToWebException(this FtpException e)
        {
            return new System.Net.WebException(e.Message, e, e.Status == FtpExceptionStatus.ProtocolError ? System.Net.WebExceptionStatus.ProtocolError
                : e.Status == FtpExceptionStatus.ConnectionFailed ? System.Net.WebExceptionStatus.ConnectFailure : System.Net.WebExceptionStatus.UnknownError, null);
        }
    }

    partial class FtpFileInfo { protected internal override void ApplyPropertiesFromSync(FileInfoBase f, AsyncOperation a){} protected internal override bool RefreshSync(AsyncOperation a)=>false; }
}

namespace ComponentPro
{
    /// <summary>The thread helper FtpControlConnection waits with.</summary>
    static class Thread
    {
        internal static void Sleep(int milliseconds) { System.Threading.Thread.Sleep(milliseconds); }
    }
}

/// <summary>090's TLS debug mask (FtpWebRequest hands its value to Ftp.TlsDebugMask).</summary>
enum TlsDebugMask { }

/// <summary>The reply parser's member for the text of a reply without its code (Ftp.PropertiesAndMethods.cs's GetSystemName).</summary>
sealed partial class FtpResponseParser
{
    /// <summary>The name a STOU reply gives the stored file ("150 FILE: name", RFC 1123), else its last word.</summary>
    public static string ParseUniqueFileName(string description)
    {
        int file = description.IndexOf("FILE:", StringComparison.OrdinalIgnoreCase);
        string[] words = description.Substring(file < 0 ? 0 : file + 5).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        return file < 0 ? words[words.Length - 1] : words[0];
    }

    /// <summary>The words of the last line of a reply, after its three-digit code.</summary>
    public static string ExtractCommandWords(string response)
    {
        return GetLastLineText(response);
    }
}
