/*
 * Base for one FTP data connection, which owns the data socket (and possibly a secured socket) for
 * one transfer, or across transfers in Block mode. The constructor can take over a still-connected
 * socket, buffer and mode from a previous stream, and Prepare decides whether that socket is
 * reused or replaced by a new one from a factory or the session's active proxy. In active mode,
 * Listen, BeginAccept and EndAccept turn the socket into a listener and then swap in the accepted
 * connection; in passive mode, Connect dials out. CloseConnection is idempotent and ends every
 * path, and stream-level Read, Write and Seek are rejected here.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.ComponentModel;
using ComponentPro.Net;
using ComponentPro.Diagnostics;

abstract partial class FtpDataStream : c_dt {
   protected AsyncOperation asyncOperation;
   long length;
   protected byte[] buffer;
   protected string command;
   protected bool closed;
   protected Ftp ftp;
   /// <summary>
   /// An Environment.TickCount value for the connection; Prepare compares it with the current count
   /// to decide whether a Block mode socket is still fresh.
   /// </summary>
   protected int lastUsedTicks;
   protected bool active;
   protected string path;
   protected FtpResponse response;
   protected c_dv dataType;
   protected long expectedPosition;
   TlsSession session;
   protected ISocket socket;
   protected c_um secureSocket;
   protected long processedBytes;
   protected FtpTransferMode transferMode;
   public FtpDataStream(bool active, Ftp ftp, FtpDataStream clone, string command, long expectedPosition, string path, long streamLength, AsyncOperation asyncOp) {
      asyncOperation = asyncOp;
      length = streamLength;
      this.ftp = ftp;
      this.active = active;
      // Ownership of a connected socket moves to the new stream: the old stream loses its socket
      // references and is marked closed, so closing or disposing it cannot shut the connection now
      // in use. A clone whose socket is no longer connected is closed instead.
      if (clone != null) {
         if (clone.socket != null && clone.socket.Connected) {
            lastUsedTicks = clone.lastUsedTicks;
            transferMode = clone.transferMode;
            buffer = clone.buffer;
            dataType = clone.dataType;
            socket = clone.socket;
            clone.socket = null;
            secureSocket = clone.secureSocket;
            clone.secureSocket = null;
            clone.closed = true;
         }
         else {
            clone.CloseConnection(c_j.h);
         }
      }
      this.command = command;
      this.expectedPosition = expectedPosition;
      this.path = path;
   }
   public IAsyncResult BeginAccept() {
      var listener = socket as ISocketExt;
      if (listener == null) {
         throw new FtpException("Active mode not supported on this socket type.", FtpExceptionStatus.OperationFailed);
      }
      return listener.BeginAccept(null, null);
   }
   /// <summary>
   /// An endpoint address of IPAddress.None means only a port is known (as from the non-PASV branch
   /// of ParsePassiveEndPoint without an IP control endpoint), so the connection goes to the server
   /// by name.
   /// </summary>
   public void Connect(IPEndPoint endPoint) {
      ftp.c_aaa2aaab(TraceEventType.Verbose, 0, "Establishing data connection to {0}.", endPoint.Address != IPAddress.None ? endPoint.ToString() : "'" + ftp.ServerName + "'");
      ftp.c_287f89e2();
      try {
         socket.Timeout = ftp.Timeout;
         if (endPoint.Address != IPAddress.None) {
            socket.Connect(endPoint);
         }
         else {
            socket.Connect(ftp.ServerName, endPoint.Port);
         }
      }
      catch (ProxySocketException e1) {
         socket.Close();
         throw new FtpException(e1.Message, e1, FtpExceptionStatus.ConnectionFailed);
      }
      catch {
         socket.Close();
         throw;
      }
      ftp.c_aaa2aaab(TraceEventType.Verbose, 0, "Established data connection from {0}.", socket.LocalEndPoint);
   }
   /// <summary>
   /// True when either socket lacks the ISocketExt interface that listening and accepting need.
   /// </summary>
   internal bool SocketsIncompatible(ISocket isocket) {
      return !(socket is ISocketExt) || !(isocket is ISocketExt);
   }
   protected override void Dispose(bool disposing) {
      if (disposing) {
         c_24f487d8();
         CloseConnection(c_j.i);
      }
   }
   /// <summary>
   /// With doAbort, the listening socket is closed and no connection is taken. Otherwise the
   /// accepted connection replaces the socket field, so later I/O runs on it.
   /// </summary>
   public void EndAccept(IAsyncResult res, bool doAbort) {
      var listener = socket as ISocketExt;
      if (listener == null) {
         throw new FtpException("Active mode not supported on this socket type.", FtpExceptionStatus.OperationFailed);
      }
      try {
         if (doAbort) {
            socket.Close();
            ftp.c_aaa2aaab(TraceEventType.Verbose, 0, "Data connection not accepted.");
         }
         else {
            var conn = listener.EndAccept(res);
            socket = conn;
            ftp.c_aaa2aaab(TraceEventType.Verbose, 0, "Accepted data connection from {0}.", conn.RemoteEndPoint);
         }
      }
      catch {
         socket.Close();
         throw;
      }
   }
   public override void Flush() {
   }
   public EndPoint Listen(ISocket controlSocket) {
      var listener = socket as ISocketExt;
      if (listener == null) {
         throw new FtpException("Active mode not supported on this socket type.", FtpExceptionStatus.OperationFailed);
      }
      ftp.c_287f89e2();
      var listenRes = listener.BeginListen(controlSocket, null, null);
      EndPoint lep;
      try {
         // Polls completion every 1 ms instead of blocking, so the wait loop can call back into
         // the session between checks.
         WaitForCompletion(listenRes, 1);
         lep = listener.EndListen(listenRes);
      }
      catch (ProxySocketException pse) {
         listener.Close();
         throw new FtpException(pse.Message, pse, FtpExceptionStatus.ConnectionFailed);
      }
      catch {
         listener.Close();
         throw;
      }
      ftp.c_aaa2aaab(TraceEventType.Verbose, 0, "Listening for data connection at {0}.", lep);
      return lep;
   }
   public override Int32 Read(byte[] buffer, Int32 offset, Int32 count) {
      throw new NotSupportedException("This stream does not support reading.");
   }
   public override long Seek(long offset, SeekOrigin origin) {
      throw new NotSupportedException("This stream does not support seek operations.");
   }
   public override void SetLength(long value) {
      throw new NotSupportedException("This stream does not support seek operations.");
   }
   internal void SetResponse(FtpResponse response) {
      this.response = response;
   }
   /// <summary>
   /// The reason only selects the message text. The secured socket is closed in preference to the
   /// plain one, and closed is set in the finally block, so a failing Close still marks the stream
   /// closed and later calls return at once.
   /// </summary>
   internal void CloseConnection(c_j reason) {
      if (closed) {
         return;
      }
      string msg;
      switch (reason) {
      case c_j.b:
         msg = "Control connection was closed, closing current data connection as well.";
         break;
      case c_j.c:
      case c_j.d:
         msg = "Control connection failed, closing current data connection.";
         break;
      case c_j.f:
         msg = "Unable to abort, closing data connection instead.";
         break;
      case c_j.g:
         msg = "Error while initializing data connection.";
         break;
      case c_j.h:
         msg = "Closing currently open block mode data connection.";
         break;
      case c_j.j:
         msg = "Premature server response while transfering data. Closing data connection.";
         break;
      case c_j.k:
         msg = "Unexpected server response while transfering data. Closing data connection.";
         break;
      case c_j.l:
         msg = "Error received from the server while transfering data. Closing data connection.";
         break;
      default:
         msg = "Closing data connection.";
         break;
      }
      ftp.c_aaa2aaab(TraceEventType.Verbose, 0, msg);
      try {
         if (secureSocket != null) {
            secureSocket.Close();
         }
         else if (socket != null) {
            socket.Close();
         }
      }
      finally {
         closed = true;
      }
   }
   /// <summary>
   /// Returns true only when the existing socket can be kept: same mode and data type, Block mode,
   /// still connected, and last used less than 300000 ms (five minutes) ago. Otherwise any old
   /// socket is closed, a new one is created, and false tells the caller that a new connection must
   /// be set up.
   /// </summary>
   public bool Prepare(FtpTransferMode mode, ISocketFactory factory, c_dv type) {
      if (transferMode == mode && dataType == type && transferMode == FtpTransferMode.Block) {
         int NowTicks, DateTicks;
         NowTicks = Environment.TickCount;
         DateTicks = NowTicks - lastUsedTicks;
         if (socket.Connected && DateTicks < 5000 * 60) {
            return true;
         }
      }
      if (secureSocket != null) {
         secureSocket.Close();
         secureSocket = null;
         socket = null;
      }
      else if (socket != null) {
         socket.Close();
         socket = null;
      }
      transferMode = mode;
      dataType = type;
      if (factory != null) {
         socket = factory.CreateSocket();
      }
      else {
         socket = ftp.ActiveProxy.CreateSocket(ftp.DataPortRange);
      }
      socket.Timeout = ftp.Timeout;
      // The larger OS buffer sizes apply only when the socket is a ProxySocket.
      if (ftp.Config.HighSpeedNetworkOptimization) {
         var proxySocket = socket as ProxySocket;
         if (proxySocket != null) {
            proxySocket.SendBufferSize = 262144;
            proxySocket.ReceiveBufferSize = 4194304;
         }
      }
      // The Block mode buffer is allocated once and then survives reuse and hand-over between
      // streams.
      if (transferMode == FtpTransferMode.Block && buffer == null) {
         buffer = new byte[16387];
      }
      return false;
   }
   /// <summary>
   /// Each pass calls ftp.c_4d77c52 and sleeps cancelCheckMs milliseconds until the operation
   /// completes, so an exception from that call ends the wait.
   /// </summary>
   protected void WaitForCompletion(IAsyncResult e, int cancelCheckMs) {
      while (!e.IsCompleted) {
         ftp.c_4d77c52();
         ComponentPro.Thread.Sleep(cancelCheckMs);
      }
   }
   public override void Write(byte[] buffer, Int32 offset, Int32 count) {
      throw new NotSupportedException("This stream does not support writing.");
   }
   public override Boolean CanRead {
      get { return false; }
   }
   public override Boolean CanSeek {
      get { return false; }
   }
   public override Boolean CanWrite {
      get { return false; }
   }
   /// <summary>
   /// Reports the length given to the constructor, even though Position is unsupported.
   /// </summary>
   public override long Length {
      get { return length; }
   }
   public override Int64 Position {
      get { throw new NotSupportedException("This stream does not support seek operations."); }
      set { throw new NotSupportedException("This stream does not support seek operations."); }
   }
   public FtpResponse Response {
      get { return response; }
   }
   public TlsSession Session {
      get { return session; }
   }
}
