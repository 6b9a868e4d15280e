using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using System.Security;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.Security;
using ComponentPro.Security.Authentication;

namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Provides methods for communication with SMTP servers.
  /// </summary>
  [Description("Provides methods for communication with SMTP servers.")]
  [ToolboxItem(true)]
  [ToolboxBitmap(typeof(SmtpClient), "SmtpClient.bmp")]
  public class SmtpClient: Component {
    /// <summary>
    /// Holds the AllowNullSender and SendWithNoBuffer flags.
    /// </summary>
    private SmtpType _options;

    private WebProxyEx _proxy;

    private string _fromDomain = null;

    private DeliveryStatusNotificationReturnMessageMethod _dsnReturnMethod = DeliveryStatusNotificationReturnMessageMethod.Default;

    /// <summary>
    /// Default SMTP port number.
    /// </summary>
    public const int DefaultPort = 25;

    /// <summary>
    /// Default secure SMTP port number.
    /// </summary>
    public const int DefaultImplicitSslPort = 465;

    /// <summary>
    /// Alternative explicit secure SMTP port number.
    /// </summary>
    public const int AlternativeExplicitSslPort = 587;

    internal const string ComponentName = "SmtpClient";

    private SmtpConnection _connection = null;

    private MailClientState _state = MailClientState.Disconnected;

    private MailClientTransferState _transferState = MailClientTransferState.None;

    private long _transferTotal = 0;

    /// <summary>
    /// Set only while a Begin* call runs; it holds the thread allowed to run nested operations.
    /// </summary>
    private AsyncMethodResult _asyncResult = null;
    private bool _busy = false;
    private bool _cancelled = false;
    /// <summary>
    /// An Environment.TickCount value; both timeouts are measured from it.
    /// </summary>
    private int _lastActivity = 0;

    private bool _connected = false;
    private bool _authenticated = false;

    private string _extensions = null;

    /// <summary>
    /// Internal list of methods from the server's AUTH line, in fixed preference order; it is what
    /// the Authenticate checks use.
    /// </summary>
    private MailClientAuthenticationMethod[] _authMethods = new MailClientAuthenticationMethod[0];

    /// <summary>
    /// Copy handed out by SupportedAuthenticationMethods.
    /// </summary>
    private MailClientAuthenticationMethod[] _publicAuthMethods = new MailClientAuthenticationMethod[0];

    private SmtpFeatures _serverFeatures = SmtpFeatures.None;

    private string _serverDomain = null;

    /// <summary>
    /// 0 when SIZE was not advertised, -1 when advertised without a usable value, otherwise the
    /// server limit capped at int.MaxValue.
    /// </summary>
    private int _maxMailSize = 0;

    private bool _secured = false;

    private string _serverName = null;

    private int _serverPort = 0;

    private string _userName = null;

    private Encoding _encoding = Encoding.UTF8;

    /// <summary>
    /// Milliseconds; -1 disables the timeout.
    /// </summary>
    private int _timeout = 60000;

    /// <summary>
    /// Milliseconds allowed after Cancel before a pending read fails.
    /// </summary>
    private int _abortTimeout = 3000;

    private readonly object _syncRoot = new object();

    /// <summary>
    /// Features actually used are the intersection of this set with what the server advertised.
    /// </summary>
    private SmtpFeatures _enabledFeatures = SmtpFeatures.All;

    private DeliveryStatusNotificationType _dsnType = DeliveryStatusNotificationType.OnFailure;

    /// <summary>
    /// 3 * 32 * 1024 = 98304 bytes, the largest BDAT chunk. Non-chunked sending uses only its first
    /// 3 KiB.
    /// </summary>
    private readonly byte[] _buffer = new byte[3 * 32 * 1024];

    private readonly byte[] _terminator = new byte[] { 13, 10, 46, 13, 10 };

    private SecureProtocol _securityProtocol = SecureProtocol.Tls;

    private CertificateValidationHandler _certificateValidator = null;

    private int _instanceId = 0;

    private static int s_instanceCounter = 0;

    private ISynchronizeInvoke _synchronizingObject;

    #region Designer infrastructure.

    /// <summary>
    /// Initializes a new instance of the SmtpClient class.
    /// </summary>
    public SmtpClient() {
      Init();
    }

    /// <summary>
    /// Initializes a new instance of the SmtpClient class with the specified container.
    /// </summary>
    public SmtpClient(IContainer container) {
      if (container == null)
        throw new ArgumentNullException("container");

      Init();
      container.Add(this);
    }

    private void Init() {
      // We don't work in CE 1.0.
      if (Environment.OSVersion.Platform == PlatformID.WinCE)
        throw new NotSupportedException("This version of ComponentPro SMTP does not support .NET Compact Framework. Please use the CF version.");

      // The lower-cased local host name is what EHLO/HELO sends. "localhost" is used when the name
      // is empty.
      _fromDomain = Dns.GetHostName();
      if (string.IsNullOrEmpty(_fromDomain))
        _fromDomain = "localhost";
      else
        _fromDomain = _fromDomain.ToLower(CultureInfo.InvariantCulture);
      
      // Interlocked gives each instance a distinct id across threads; it tags trace lines and
      // ToString output.
      _instanceId = Interlocked.Increment(ref s_instanceCounter);
      ClearState();
    }

    /// <summary>
    /// Releases the resources used by the SmtpClient.
    /// </summary>
    protected override void Dispose(bool disposing) {
      MailClientState oldState;
      // Disposed is set under the lock first. DoDispose then sees Disposed and skips SetState and
      // ClearState, which could not move away from Disposed.
      lock (_syncRoot) {
        if (_state != MailClientState.Disposed) {
          oldState = _state;
          _state = MailClientState.Disposed;
          OnStateChanged(new MailClientStateChangedEventArgs(oldState, MailClientState.Disposed));
        }
      }
      // Only an explicit Dispose closes the connection. The finalizer path just clears fields.
      if (disposing) {
        DoDispose();
      }
      else {
        ClearState();
      }
    }

    private void DoDispose() {
      SmtpConnection connection = _connection;
      if (connection != null)
        connection.Close();

      _connected = false;
      // Progress reports the idle transfer state only if a transfer was in progress.
      SetTransferState(MailClientTransferState.None);

      if (_state != MailClientState.Disposed) {
        SetState(MailClientState.Disconnected);
        ClearState();
      }
    }

    /// <summary>
    /// ClearState also drops _asyncResult and _busy, so any failure that tears down the connection
    /// frees the client for the next operation.
    /// </summary>
    private void ClearState() {
      lock (_syncRoot) {
        _connection = null;
        _asyncResult = null;
        _busy = false;
        _cancelled = false;
        _lastActivity = 0;

        _connected = false;
        _authenticated = false;

        _extensions = null;

        _authMethods = new MailClientAuthenticationMethod[0];
        // The public array shares the empty instance; an empty array cannot be changed by callers.
        _publicAuthMethods = _authMethods;

        _serverFeatures = SmtpFeatures.None;

        _serverDomain = null;
        _maxMailSize = 0;

        _serverName = null;
        _serverPort = 0;
        _userName = null;
        _secured = false;
      }
    }
    #endregion

    #region Implementation.

    private void BeginOperation() {
      lock (_syncRoot) {
        if (_asyncResult != null) {
          // During a Begin* call, only the thread that owns the async result may start nested
          // operations. This lets the async worker call the public synchronous methods while any
          // other caller gets NotFinished. In that case _busy is not set again and the disposed
          // check is skipped.
          if (_asyncResult.OwnerThread != Thread.CurrentThread) {
            WriteTrace(TraceEventType.Error, TraceCategory.Info, "Another operation is pending.");
            throw new SmtpException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
          }
        }
        else {
          if (_busy) {
            WriteTrace(TraceEventType.Error, TraceCategory.Info, "Another operation is pending.");
            throw new SmtpException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
          }
          if (_state == MailClientState.Disposed)
            throw new ObjectDisposedException(ComponentName, "SmtpClient object was disposed.");
          _busy = true;
        }
      }
    }

    private void EndOperation() {
      lock (_syncRoot) {
        // EndOperation does nothing while an async call runs. EndAsync clears _busy and _cancelled
        // once the caller collects the result.
        if (_asyncResult != null)
          return;

        // After a failure has torn the connection down, ClearState has already cleared _busy and
        // the state is Disconnected. That case is allowed here, so the finally blocks can always
        // call EndOperation.
        if (!_busy && _state != MailClientState.Disconnected) {
          WriteTrace(TraceEventType.Error, TraceCategory.Info, "SmtpClient object is not locked.");
          throw new System.InvalidOperationException("SmtpClient object is not locked.");
        }
        _busy = false;
        _cancelled = false;
      }
    }

    private void SetTransferState(MailClientTransferState newState) {
      if (_transferState == newState)
        return;

      lock (_syncRoot) {
        _transferState = newState;
      }
      // Progress is raised only on a real change, with zero counts, to mark the start or end of a
      // transfer.
      OnProgress(new SmtpProgressEventArgs(_transferState, _transferTotal, 0, 0));
    }

    private void SetState(MailClientState newState) {
      MailClientState oldState;
      if (_state == newState)
        return;

      oldState = _state;
      // Transition rules. From Disconnected the only moves are to Connecting or Disposed. Disposed
      // is final. A connected client may not reconnect. Sending is allowed only after the previous
      // reply was read (Ready or Processing) or while pipelining. Every other change between
      // connected states is accepted.
      switch (oldState) {
        case MailClientState.Disconnected:
          switch (newState) {
            case MailClientState.Connecting:
            case MailClientState.Disposed:
              _state = newState;
              OnStateChanged(new MailClientStateChangedEventArgs(oldState, newState));
              return;
          }
          // This also rejects any command attempt after the connection was torn down.
          throw new System.InvalidOperationException("Not connected to the server.");
        case MailClientState.Disposed:
          throw new ObjectDisposedException(ComponentName);

        default:
          switch (newState) {
            case MailClientState.Connecting:
              throw new System.InvalidOperationException("Already connected to the server.");
            case MailClientState.Sending:
              if (oldState == MailClientState.Ready || oldState == MailClientState.Processing
                  || oldState == MailClientState.Pipelining) {
                _state = newState;
                OnStateChanged(new MailClientStateChangedEventArgs(oldState, newState));
                return;
              }
              // Thrown when a command is written while a reply is still unread, for example after
              // SendCommand without ReadResponse.
              throw new System.InvalidOperationException("Cannot send command to the server because the response for previous one was not received.");
          }
          _state = newState;
          OnStateChanged(new MailClientStateChangedEventArgs(oldState, newState));
          break;
      }
    }

    private void CheckConnected() {
      if (!_connected)
        throw new System.InvalidOperationException("Not connected to the server.");
    }

    private void ResetTimeout() {
      // Once cancelled, activity no longer resets the clock, so a chatty server cannot hold off
      // the abort timeout.
      if (!_cancelled)
        _lastActivity = Environment.TickCount;
    }

    internal void CheckTimeout() {
      int elapsedTicks;
      lock (_syncRoot) {
        // The int subtraction wraps, so the elapsed time stays correct across a TickCount
        // rollover, up to about 24.8 days.
        elapsedTicks = Environment.TickCount - _lastActivity;
        // A _timeout of -1 disables the overall timeout; the Timeout setter maps 0 and -1 to -1.
        if (_timeout > 0 && elapsedTicks > _timeout)
          throw new SmtpException("Timeout exceeded.", MailClientExceptionStatus.Timeout);

        // After Cancel, ResetTimeout no longer moves _lastActivity. The abort timeout therefore
        // counts from the moment Cancel was called. Example: AbortTimeout 3000 means an unanswered
        // read fails about 3 s after Cancel.
        if (_cancelled && _abortTimeout > 0 && elapsedTicks > _abortTimeout)
          throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
      }
    }

    internal void WaitForCompletion(IAsyncResult result) {
      // The wait is done in 50 ms slices so timeout and cancellation are checked while blocked.
      while (!result.AsyncWaitHandle.WaitOne(50, true))
        CheckTimeout();
    }

    private void HandleException(Exception exception) {
      WriteTrace(TraceEventType.Error, TraceCategory.Info, exception.ToString());
      // Only a dispose that happened during the operation changes the exception; in every other
      // case the caller rethrows the original.
      if (_state == MailClientState.Disposed && !(exception is ObjectDisposedException))
        throw new SmtpException("SmtpClient object was disposed while an operation was in progress.", exception, MailClientExceptionStatus.OperationFailure);
    }

    private IAsyncResult BeginAsync(AsyncCallback callback, object state, MethodInfo method, params object[] parameters) {
      AsyncMethodResult res;
      // A Begin call that passes no parameters arrives here as null. It is replaced by a
      // one-element array holding null so the invoker always receives an array.
      if (parameters == null)
        parameters = new object[] {null};

      // The lock is held until _asyncResult is assigned. A worker started by res.Start() that
      // enters BeginOperation must take the same lock, so it cannot see _asyncResult as null and
      // mistake itself for a foreign caller.
      lock (_syncRoot) {
        if (_busy)
          throw new SmtpException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
        if (_asyncResult != null)
          throw new SmtpException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
        if (_state == MailClientState.Disposed)
          throw new ObjectDisposedException(ComponentName, "SmtpClient object was disposed.");

        res = new AsyncMethodResult(this, method, callback, state, parameters);
        res.Start();
        _asyncResult = res;
        _busy = true;
        
        return _asyncResult;
      }
    }

    private object EndAsync(IAsyncResult asyncResult, MethodInfo method) {
      object res;
      Exception e;
      SmtpException se;
      AsyncMethodResult r = asyncResult as AsyncMethodResult;
      // The result must come from this class, and if an async call is recorded it must be that
      // same call.
      if (r == null || method == null || (_asyncResult != null && r != _asyncResult))
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", method.Name), "asyncResult");

      // End returns either the method's return value or the exception it threw. The pending state
      // is cleared before rethrowing so the client is usable again even when the call failed.
      res = r.End(this, method);

      lock (_syncRoot) {
        _asyncResult = null;
        _busy = false;
        _cancelled = false;
      }

      e = res as Exception;
      if (e != null) {
        se = e as SmtpException;
        // An SmtpException is rethrown as a new SmtpException built from it. Any other exception
        // is wrapped with AsyncCallError status, with the original kept as inner exception.
        if (se != null)
          throw new SmtpException(se);
        else
          throw new SmtpException("Asynchronous call exception.", e, MailClientExceptionStatus.AsyncCallError);
      }
      return res;
    }

    private SmtpResponse ExecuteCommand(string command) {
      BeginOperation();
      try {
        CheckConnected();
        WriteCommand(command);
        // Commands run this way must be answered with 2xx, otherwise the reply is thrown as an
        // SmtpException.
        return ReadResponseCore(2);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }

    private void WriteCommand(string command) {
      WriteCommand(command, null);
    }

    private void WriteCommand(string command, string logText) {
      try {
        // While pipelining, the state is not switched to Sending/Reading. This lets several
        // commands be written before their replies are read.
        if (_state != MailClientState.Pipelining)
          SetState(MailClientState.Sending);
        ResetTimeout();
        byte[] data = Encoding.GetBytes(command+"\r\n");
        _connection.Send(data, 0, data.Length);
        // logText replaces the command in the trace and CommandResponse event. Authentication uses
        // it to keep credentials out of the log.
        if (logText != null)
          RaiseCommandSent(logText);
        else
          RaiseCommandSent(command);
        if (_state != MailClientState.Pipelining)
          SetState(MailClientState.Reading);
      }
      catch (SmtpException ex) {
        // A closed or broken connection is torn down before rethrowing, so the client ends
        // Disconnected rather than stuck in Sending.
        if (ex.Status == MailClientExceptionStatus.ConnectionClosed)
          DoDispose();
        throw;
      }
      catch (SocketException e) {
        // A raw socket error is wrapped as SendFailure after the teardown.
        DoDispose();
        throw new SmtpException(e.Message, e, MailClientExceptionStatus.SendFailure);
      }
    }

    private SmtpResponse ReadResponseCore(int expectedGroup) {
      return ReadResponseCore(expectedGroup, true);
    }

    private SmtpResponse ReadResponseCore(int expectedGroup, bool wait) {
      SmtpResponse response;
      switch (_state) {
        case MailClientState.Disposed:
          throw new ObjectDisposedException(ComponentName);
        case MailClientState.Reading:
        case MailClientState.Pipelining:
          response = null;
          try {
            ResetTimeout();
            // ReadResponse returns null until a complete reply has arrived. With wait false that
            // null goes back to the caller, which is how pipelined replies are picked up without
            // blocking. With wait true the loop polls every millisecond and checks the timeout
            // each time.
            while ((response = _connection.ReadResponse()) == null) {
              if (!wait)
                return null;
              CheckTimeout();
              Thread.Sleep(1);
            }
          }
          catch (SmtpException ex) {
            // A closed connection returns the client to Disconnected before the error propagates,
            // so a later Connect is allowed.
            if (ex.Status == MailClientExceptionStatus.ConnectionClosed)
              DoDispose();
            throw;
          }
          catch (SocketException e) {
            DoDispose();
            throw new SmtpException(e.Message, e, MailClientExceptionStatus.SocketError);
          }
          // A 1xx reply leaves the state at Reading so the final reply can still be read. A 3xx
          // reply means the server expects more input (Processing); anything else returns to
          // Ready. While pipelining the state is left alone so more commands can be written before
          // replies arrive.
          if (_state != MailClientState.Pipelining && response.Group != 1)
            SetState(response.Group == 3 ? MailClientState.Processing : MailClientState.Ready);

          // Enhanced status codes are parsed only when the server advertised them and the client
          // has them enabled.
          if ((_serverFeatures & _enabledFeatures & SmtpFeatures.EnhancedStatusCodes) != 0)
            response.ParseEnhancedStatusCode();
          response = response.Clone();
          // An expectedGroup of 0 accepts any reply. Otherwise a reply from another group becomes
          // an SmtpException carrying that reply, after the state above has already been updated.
          if (response.Group != expectedGroup && expectedGroup != 0)
            throw new SmtpException(response);
          return response;
        default:
          throw new System.InvalidOperationException("No response from the server is expected.");
      }
    }

    private bool IsCancelled {
      get {
        lock (_syncRoot) {
          return _cancelled;
        }
      }
    }

    private void ResetTransaction() {
      SetState(MailClientState.Sending);
      // ResetTransaction forces Sending first, which SetState allows only from Ready, Processing
      // or Pipelining. The RSET reply must be 2xx.
      WriteCommand("RSET");
      ReadResponseCore(2);
    }

    private void SendChunk(MessageDataReader data, ref long totalSent) {
      // A chunk fills the whole 96 KiB buffer when enough data is left. Example: a 200,000-byte
      // message goes as BDAT 98304, BDAT 98304, BDAT 3392 LAST.
      int chunkSize = data.Read(_buffer, 0, _buffer.Length);
      string chunkHeader = "BDAT "+chunkSize;
      // LAST marks the chunk after which the reader reports the end of the data.
      if (data.IsEnd)
        chunkHeader += " LAST";

      WriteCommand(chunkHeader);

      int sizeToSend = 0;
      while (sizeToSend < chunkSize) {
        // The chunk goes out in 3 KiB pieces so Progress fires during large chunks. Example: a
        // full 98304-byte chunk gives 32 events of 3072 bytes.
        int bufferSize = Math.Min(3 * 1024, chunkSize - sizeToSend);
        _connection.Send(_buffer, sizeToSend, bufferSize);

        sizeToSend += bufferSize;
        totalSent += bufferSize;
        OnProgress(new SmtpProgressEventArgs(_transferState, _transferTotal, totalSent, bufferSize));
      }
    }

    private void SendData(MessageDataReader data) {
      if (_state != MailClientState.Pipelining)
        SetState(MailClientState.Sending);

      // The source stream must support Length; it sets the total reported in Progress events.
      _transferTotal = data.Source.Length;

      SetTransferState(MailClientTransferState.Sending);
      try {
        long totalSent = 0;
        do {
          // Non-chunked data is read and sent 3 KiB at a time, with one Progress event per piece.
          int bufferSize = data.Read(_buffer, 0, 3 * 1024);
          _connection.Send(_buffer, 0, bufferSize);

          totalSent += bufferSize;
          OnProgress(new SmtpProgressEventArgs(_transferState, _transferTotal, totalSent, bufferSize));
        } while (!data.IsEnd && !_cancelled);

        // A cancelled transfer closes the connection without the closing sequence, so the partial
        // message is not accepted by the server.
        if (IsCancelled) {
          DoDispose();
          throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
        }

        // The five-byte closing sequence goes out in full when the data did not end with a line
        // break. Otherwise sending starts at offset 2 and only its last three bytes are written.
        if (data.NeedsLineBreak)
          _connection.Send(_terminator, 0, 5);
        else
          _connection.Send(_terminator, 2, 3);
      }
      finally {
        SetTransferState(MailClientTransferState.None);
      }
      if (_state != MailClientState.Pipelining)
        SetState(MailClientState.Reading);
      // The reply to the message data must be 2xx.
      ReadResponseCore(2);
    }

    private void SendMailFrom(string from, string parameters) {
      // MAIL.
      WriteCommand("MAIL FROM:<"+from+">"+parameters);
      SmtpResponse response = ReadResponseCore(0);
      if (response.Group != 2) {
        // Abort transaction.
        if (response.Code == 452 || response.Code == 552)
          ResetTransaction();
        throw new SmtpException(response);
      }
    }

    private void SendRecipientsAndData(bool useChunking, string[] recipients, MessageDataReader data, string recipientParameters) {
      // RCPT.
      ArrayList rejected = new ArrayList();
      int successCount = 0;
      for (int i = 0; i < recipients.Length; i++) {
        if (IsCancelled) {
          ResetTransaction();
          throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
        }

        WriteCommand("RCPT TO:<"+recipients[i]+">"+recipientParameters);
        SmtpResponse response = ReadResponseCore(0);
        if (response.Group != 2) {
          // A RejectedRecipient handler that sets Ignore makes the rejection count neither as
          // rejected nor as accepted.
          if (!RaiseRejectedRecipient(recipients[i], response)) {
            rejected.Add(new SmtpRejectedRecipient(recipients[i], response.Clone()));
          }
        }
        else
          successCount++;
      }
      // Any rejection that no handler ignored aborts the whole transaction, even when other
      // recipients were accepted. All rejected addresses are reported together.
      if (rejected.Count > 0) {
        ResetTransaction();
        throw new SmtpException("One or more recipients rejected. Call SmtpException.GetRejectedRecipients() to get a collection of rejected email addresses.", MailClientExceptionStatus.OperationFailure, (SmtpRejectedRecipient[])rejected.ToArray(typeof(SmtpRejectedRecipient)));
      }
      // This is reached only when every rejection was ignored and no recipient was accepted. The
      // transaction is reset and the call returns without error, and no message data is sent.
      if (successCount == 0) {
        // Abort transaction.
        ResetTransaction();
        return;
      }
      if (IsCancelled) {
        ResetTransaction();
        throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
      }
      // DATA or BDAT.
      if (!useChunking) {
        WriteCommand("DATA");
        // DATA must be answered with a 3xx reply before the content is streamed.
        ReadResponseCore(3);
        SendData(data);
      }
      else {
        long totalSent = 0;
        SetTransferState(MailClientTransferState.Sending);
        try {
          do {
            SendChunk(data, ref totalSent);
            // Without pipelining, each BDAT is answered before the next chunk is read and sent.
            SmtpResponse response = ReadResponseCore(0);
            if (response.Group != 2) {
              ResetTransaction();
              throw new SmtpException(response);
            }
            if (IsCancelled) {
              ResetTransaction();
              throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
            }
          } while (!data.IsEnd);
        }
        finally {
          SetTransferState(MailClientTransferState.None);
        }
      }
    }

    private void SendRecipientsAndDataPipelined(bool useChunking, string[] recipients, MessageDataReader data, string recipientParameters) {
      // In Pipelining state WriteCommand and ReadResponseCore leave the state unchanged. RCPT
      // commands can then be written back to back with replies read as they come.
      SetState(MailClientState.Pipelining);

      // RCPT.
      ArrayList rejected = new ArrayList();
      int successCount = 0;
      int responseCount = 0;
      int sentCount = 0;
      for (int i = 0; i < recipients.Length; i++) {
        if (IsCancelled)
          break;

        WriteCommand("RCPT TO:<"+recipients[i]+">"+recipientParameters);
        sentCount++;
        // The reply check does not block; if nothing has arrived yet, the next RCPT is written
        // anyway.
        SmtpResponse response = ReadResponseCore(0, false);
        if (response == null)
          continue;

        responseCount++;
        if (response.Group != 2) {
          // Servers answer pipelined commands in order, so the n-th reply read belongs to
          // recipients[n-1], whichever loop reads it.
          if (!RaiseRejectedRecipient(recipients[responseCount-1], response)) {
            rejected.Add(new SmtpRejectedRecipient(recipients[responseCount-1], response.Clone()));
          }
        }
        else
          successCount++;
      }

      // The replies not yet seen are collected here, blocking. Example: with 5 recipients and 2
      // replies read in the first loop, 3 more are read here for recipients 3 to 5.
      while (responseCount < sentCount) {
        SmtpResponse response = ReadResponseCore(0);
        responseCount++;

        if (response.Group != 2) {
          if (!RaiseRejectedRecipient(recipients[responseCount-1], response)) {
            rejected.Add(new SmtpRejectedRecipient(recipients[responseCount-1], response.Clone()));
          }
        }
        else
          successCount++;
      }

      // Cancellation is checked only after the replies have been collected, so RSET is not mixed
      // up with outstanding RCPT replies.
      if (IsCancelled) {
        ResetTransaction();
        throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
      }

      if (rejected.Count > 0) {
        ResetTransaction();
        throw new SmtpException("One or more recipients rejected. Call SmtpException.GetRejectedRecipients() to get a collection of rejected email addresses.", MailClientExceptionStatus.OperationFailure, (SmtpRejectedRecipient[])rejected.ToArray(typeof(SmtpRejectedRecipient)));
      }
      if (successCount == 0) {
        // Abort transaction.
        ResetTransaction();
        return;
      }

      // DATA or BDAT.
      if (useChunking) {
        SetTransferState(MailClientTransferState.Sending);
        try {
          int pendingChunks = 0;
          long totalSent = 0;
          SmtpException e = null;
          while (true) {
            // After an error or cancel is recorded no more chunks are sent; the loop then only
            // drains outstanding replies.
            if (!data.IsEnd && e == null) {
              SendChunk(data, ref totalSent);
              // pendingChunks counts BDAT commands whose reply has not been read yet.
              pendingChunks++;
            }
            // Replies are waited for only once every chunk is out. Until then the read is a
            // non-blocking check, so chunks keep flowing while earlier replies arrive.
            SmtpResponse response = ReadResponseCore(0, data.IsEnd);
            if (response != null) {
              pendingChunks--;
              if (response.Group != 2) {
                // On the first non-2xx reply, the replies to every BDAT still in flight are read
                // at once, so the connection is in step before RSET. Example: 3 chunks sent, the
                // first reply fails with 2 pending, so 2 more replies are read here.
                for (; pendingChunks > 0; pendingChunks--)
                  ReadResponseCore(0);
                // Only the first failure is kept; later ones are read and dropped.
                if (e == null)
                  e = new SmtpException(response);
              }
            }
            if (data.IsEnd || e != null) {
              // The loop ends only when every sent chunk has been answered, whether the data
              // finished or an error stopped it.
              if (pendingChunks == 0)
                break;
              // The 10 ms pause avoids a busy loop while the last replies are outstanding.
              if (response == null)
                Thread.Sleep(10);
            }
            if (IsCancelled)
              e = new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
          }

          // The transaction is reset only after all pending replies are consumed, so the RSET
          // reply is not confused with a BDAT reply.
          if (e != null) {
            ResetTransaction();
            throw e;
          }
        }
        finally {
          SetTransferState(MailClientTransferState.None);
        }
        // Leaving Pipelining makes the next command go through the normal Sending/Reading checks
        // again.
        SetState(MailClientState.Ready);
      }
      else {
        // DATA is written while still in Pipelining state. The 354-style 3xx reply must arrive
        // before any message data is sent.
        WriteCommand("DATA");
        ReadResponseCore(3);
        if (IsCancelled) {
          ResetTransaction();
          throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
        }
        SendData(data);
        // State returns to Ready once the final reply to the message data has been read.
        SetState(MailClientState.Ready);
      }
    }
    #endregion

    #region Protocol commands and responses.

    internal string ConnectCore(string serverName, int serverPort, TlsParameters parameters, SecurityMode security) {
      if (serverName == null)
        throw new ArgumentNullException("serverName");
      serverName = serverName.Trim();
      if (serverName.Length == 0)
        throw new ArgumentException("Hostname cannot be empty.", "serverName");
      if (!SocketChannel.IsValidHostName(serverName))
        throw new ArgumentException("Hostname is invalid.", "serverName");
      if (serverPort < 1 || serverPort > IPEndPoint.MaxPort)
        throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");

      BeginOperation();
      try {
        try {
          SetState(MailClientState.Connecting);
          ResetTimeout();
          WriteTrace(TraceEventType.Information, TraceCategory.Common, "Connecting to {0}:{1} through proxy {4} [{2} v{3} (Production Version)].", new object[] { serverName, serverPort, "UltimateMail", this.GetType().Assembly.GetName().Version, _proxy != null ? _proxy.ToString() : "NONE" });
          _connection = new SmtpConnection(this, _proxy, serverName, serverPort);

          _serverName = serverName;
          _serverPort = serverPort;

          // With implicit security the TLS handshake happens before the greeting is read, because
          // the server speaks only TLS on such a port.
          if (security == SecurityMode.Implicit) {
            _connection.PrepareSecurity(_securityProtocol, _certificateValidator);
            // A caller's TlsParameters is cloned so the default TargetHost filled in below does
            // not change the caller's object.
            if (parameters == null)
              parameters = new TlsParameters();
            else
              parameters = parameters.Clone();
            if (String.IsNullOrEmpty(parameters.TargetHost))
              parameters.TargetHost = ServerName;
            _connection.Secure(parameters);
            _secured = true;
          }

          SetState(MailClientState.Reading);

          // The greeting must be 2xx; any other reply aborts the connect through the catch blocks
          // below.
          SmtpResponse greeting = ReadResponseCore(2);
          string response = greeting.RawResponse;
          SendHello();

          // _connected is set only after the greeting and EHLO/HELO succeeded, so earlier failures
          // leave the client not connected.
          _connected = true;

          // STARTTLS is sent after the first EHLO, because the server advertises it there.
          // StartTls then repeats EHLO over the secured channel.
          if (security == SecurityMode.Explicit)
            StartTls(parameters);

          // EndOperation is called only on success. On failure DoDispose runs ClearState, which
          // already clears _busy.
          EndOperation();
          return response;
        }
        catch (System.Net.Sockets.SocketException e) {
          DoDispose();
          throw new SmtpException(e.Message, e, MailClientExceptionStatus.SocketError);
        }
        catch (ProxySocketException e) {
          DoDispose();
          MailClientExceptionStatus status;
          // Proxy failures are mapped to the nearest client status; unlisted statuses become
          // SocketError.
          switch (e.Status) {
            case ProxySocketExceptionStatus.ConnectionRefused: status = MailClientExceptionStatus.ConnectionFailed; break;
            case ProxySocketExceptionStatus.UnknownHost: status = MailClientExceptionStatus.UnknownHost; break;
            case ProxySocketExceptionStatus.UnknownProxyHost: status = MailClientExceptionStatus.UnknownProxyHost; break;
            case ProxySocketExceptionStatus.ConnectionClosed: status = MailClientExceptionStatus.ConnectionClosed; break;
            default: status = MailClientExceptionStatus.SocketError; break;
          }
          throw new SmtpException(e.Message, e, status);
        }
        catch
        {
          // Any other failure also tears down the half-open connection before rethrowing.
          DoDispose();
          throw;
        }
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
    }

    private string GetExtension(string keyword) {
      // The keyword must start a line of the EHLO extension list, optionally followed by a space
      // and arguments. Example: with "SIZE 35882577\nPIPELINING", GetExtension("SIZE") gives
      // "35882577", GetExtension("PIPELINING") gives "" and GetExtension("DSN") gives null.
      string pattern = string.Format(CultureInfo.InvariantCulture, @"^{0}(?:\x20(.*))?$", keyword);
      Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
      Match match = regex.Match(_extensions);
      // An unmatched optional group yields "" from $1, so null means only that the keyword is
      // absent.
      return match.Success ? match.Result("$1") : null;
    }

    private void SendHello() {
      WriteCommand("EHLO "+_fromDomain);
      SmtpResponse response = ReadResponseCore(0);
      // On a 2xx EHLO reply, the first line of the description is the server domain and the
      // remaining lines are the extension list.
      if (response.Group == 2) {
        // Extensive SMTP (ESMTP).
        string description = SmtpResponseHelper.GetDescription(response);

        // _extensions starts as "" so GetExtension finds nothing when the reply has a single line.
        _extensions = "";
        if (description != null) {
          int n = description.IndexOf('\n');
          if (n > 0) {
            _serverDomain = description.Substring(0, n);
            _extensions = description.Substring(n+1);
          }
        }
      }
      else if (response.Group == 5) {
        // SMTP.
        WriteCommand("HELO "+_fromDomain);
        response = ReadResponseCore(2);

        // A multi-line HELO reply leaves the server domain unknown.
        if (response.Description.IndexOf('\n') < 0)
          _serverDomain = response.Description;
        else
          _serverDomain = null;

        _extensions = "";
      }
      else
        throw new SmtpException(response);

      SmtpFeatures features = SmtpFeatures.None;
      if (GetExtension("PIPELINING") != null)
        features |= SmtpFeatures.Pipelining;
      if (GetExtension("8BITMIME") != null)
        features |= SmtpFeatures.EightBitMime;
      if (GetExtension("BINARYMIME") != null)
        features |= SmtpFeatures.BinaryMime;
      if (GetExtension("CHUNKING") != null)
        features |= SmtpFeatures.Chunking;
      if (GetExtension("ETRN") != null)
        features |= SmtpFeatures.EnhancedTurnCommand;
      if (GetExtension("ENHANCEDSTATUSCODES") != null)
        features |= SmtpFeatures.EnhancedStatusCodes;
      if (GetExtension("DSN") != null)
        features |= SmtpFeatures.DeliveryStatusNotifications;
      if (GetExtension("STARTTLS") != null)
        features |= SmtpFeatures.ExplicitSecurity;
      // Detected features replace the previous set. This matters after STARTTLS, where EHLO is
      // sent again.
      _serverFeatures = features;

      string value = GetExtension("AUTH");
      if (value != null) {
        // Padding the upper-cased list with spaces lets each test match whole mechanism names
        // only. Example: " LOGIN " is not found in " XLOGIN PLAIN ".
        value = @" "+value.ToUpper(CultureInfo.InvariantCulture)+@" ";
        ArrayList m = new ArrayList();
        if (value.IndexOf(@" CRAM-MD5 ") >= 0)
          m.Add(MailClientAuthenticationMethod.SaslCramMd5);
        if (value.IndexOf(@" DIGEST-MD5 ") >= 0)
          m.Add(MailClientAuthenticationMethod.SaslDigestMd5);
        if (value.IndexOf(@" PLAIN ") >= 0)
          m.Add(MailClientAuthenticationMethod.SaslPlain);
        if (value.IndexOf(@" LOGIN ") >= 0)
          m.Add(MailClientAuthenticationMethod.SaslLogin);
        if (value.IndexOf(@" NTLM ") >= 0)
          m.Add(MailClientAuthenticationMethod.SaslNtlm);
        if (value.IndexOf(@" GSSAPI ") >= 0)
          m.Add(MailClientAuthenticationMethod.SaslKerberosGssApi);

        _authMethods = (MailClientAuthenticationMethod[])m.ToArray(typeof(MailClientAuthenticationMethod));
        // Callers get a copy through SupportedAuthenticationMethods, so changes to it do not
        // affect the list used for method checks.
        _publicAuthMethods = (MailClientAuthenticationMethod[])_authMethods.Clone();
      }
      else {
        _authMethods = new MailClientAuthenticationMethod[0];
        _publicAuthMethods = _authMethods;
      }

      string sizeValue = GetExtension("SIZE");
      if (sizeValue != null) {
        this._serverFeatures |= SmtpFeatures.MessageSizeDeclaration;
        // -1 records SIZE advertised without a usable limit. MaxMailSize reports it as 0, and
        // SendEnvelope still declares the size.
        _maxMailSize = -1;
        if (sizeValue.Length > 0) {
          try {
            // Limits above int.MaxValue are clamped. Example: "SIZE 5000000000" gives 2147483647.
            // A non-numeric value, or one beyond the long range, leaves -1.
            _maxMailSize = (int)Math.Min(int.MaxValue, Convert.ToInt64(sizeValue, CultureInfo.InvariantCulture));
          }
          catch (FormatException) { }
          catch (OverflowException) { }
        }
      }
    }

    private void StartTls(TlsParameters parameters) {
      // STARTTLS needs both the server's advertisement and the client-side switch.
      if ((_serverFeatures & SmtpFeatures.ExplicitSecurity)== 0)
        throw new SmtpException("Explicit TLS/SSL is not supported by the SMTP server.", MailClientExceptionStatus.OperationFailure);

      if ((_enabledFeatures & SmtpFeatures.ExplicitSecurity)== 0)
        throw new SmtpException("Explicit TLS/SSL is supported by the server, but was disabled at the client.", MailClientExceptionStatus.OperationFailure);

      if (parameters == null) {
        parameters = new TlsParameters();
        parameters.TargetHost = ServerName;
      }
      // Security is prepared before STARTTLS is written, so the connection is ready for the
      // handshake once the 2xx reply arrives.
      _connection.PrepareSecurity(_securityProtocol, _certificateValidator);
      WriteCommand("STARTTLS");
      ReadResponseCore(2);

      if (parameters.TargetHost == null || parameters.TargetHost.Length == 0)
        parameters.TargetHost = ServerName;
      _connection.Secure(parameters);
      // EHLO is repeated over TLS and the features and auth methods are rebuilt from the new
      // reply.
      SendHello();
      _secured = true;
    }

    private void SendEnvelope(string from, string[] recipients, string envelopeId, Stream message) {
      // Chunking is used only when the server offers it and it is enabled. The choice also decides
      // the second argument of MessageDataReader.
      bool useChunking = (_serverFeatures & _enabledFeatures & SmtpFeatures.Chunking) != 0;
      MessageDataReader data = new MessageDataReader(message, !useChunking);

      StringBuilder mailParameters = new StringBuilder();
      StringBuilder recipientParameters = new StringBuilder();

      // DSN parameters are added only when the server advertises DSN and it is enabled.
      if ((_serverFeatures & _enabledFeatures & SmtpFeatures.DeliveryStatusNotifications) != 0) {
        // The Default return method adds no RET parameter.
        switch (_dsnReturnMethod) {
          case DeliveryStatusNotificationReturnMessageMethod.FullMessage:
            mailParameters.Append(" RET=FULL");
            break;
          case DeliveryStatusNotificationReturnMessageMethod.HeadersOnly:
            mailParameters.Append(" RET=HDRS");
            break;
        }
         
        if (envelopeId != null && envelopeId.Length > 0) {
          mailParameters.Append(" ENVID=");
          // ENVID is encoded as xtext. Characters of 128 and above are dropped; controls, space,
          // DEL, '+' and '=' become '+' followed by two hex digits. Example: "id 1=a" becomes
          // "id+201+3Da".
          for (int i = 0; i < envelopeId.Length; i++) {
            if (envelopeId[i] >= 128)
              continue;
            if (envelopeId[i] < 33 || envelopeId[i] > 126 || envelopeId[i] == '+' || envelopeId[i] == '=')
              mailParameters.AppendFormat(CultureInfo.InvariantCulture, "+{0:X2}", (int)envelopeId[i]);
            else
              mailParameters.Append(envelopeId[i]);
          }
        }

        recipientParameters.Append(" NOTIFY=");
        bool never = true;
        if ((_dsnType & DeliveryStatusNotificationType.OnSuccess) != 0) {
          never = false;
          recipientParameters.Append("SUCCESS,");
        }
        if ((_dsnType & DeliveryStatusNotificationType.Delay) != 0) {
          never = false;
          recipientParameters.Append("DELAY,");
        }
        if ((_dsnType & DeliveryStatusNotificationType.OnFailure) != 0) {
          never = false;
          recipientParameters.Append("FAILURE,");
        }
        // NOTIFY lists the chosen conditions comma-separated, or NEVER when none is chosen.
        // Example: OnSuccess plus OnFailure gives " NOTIFY=SUCCESS,FAILURE".
        if (never) {
          recipientParameters.Append("NEVER");
        }
        else {
          // This drops the trailing comma left by the last appended condition.
          recipientParameters.Length = recipientParameters.Length - 1;
        }
      }

      // SIZE is declared only for seekable streams, since Length is needed. _maxMailSize is
      // non-zero whenever SIZE was advertised, either -1 or the limit.
      if (message.CanSeek && (_serverFeatures & _enabledFeatures & SmtpFeatures.MessageSizeDeclaration) != 0 && _maxMailSize != 0)
        mailParameters.AppendFormat(CultureInfo.InvariantCulture, " SIZE={0}", message.Length);

      SendMailFrom(from, mailParameters.ToString());
      // The pipelined path is taken only when the server offers PIPELINING and it is enabled.
      if ((_serverFeatures & _enabledFeatures & SmtpFeatures.Pipelining) == 0)
        SendRecipientsAndData(useChunking, recipients, data, recipientParameters.ToString());
      else
        SendRecipientsAndDataPipelined(useChunking, recipients, data, recipientParameters.ToString());
    }

    private static TransferEncoding GetRequiredEncoding(MimeEntityCore entity, TransferEncoding encoding) {
      // Children are visited first, and the result is the strictest encoding found in the whole
      // tree. Binary outranks EightBit, which outranks the 7-bit-safe encodings. Unknown, once
      // reached, is kept.
      if (entity.IsMultipart) {
        for (int i = 0; i < entity.Parts.Count; i++)
          encoding = GetRequiredEncoding(entity.Parts[i], encoding);
      }
      if (entity.EmbeddedMessage != null)
        encoding = GetRequiredEncoding(entity.EmbeddedMessage, encoding);

      switch (entity.TransferEncoding) {
        case TransferEncoding.EightBit:
          // EightBit neither overrides an Unknown nor downgrades a Binary found earlier.
          if (encoding != TransferEncoding.Unknown && encoding != TransferEncoding.Binary)
            encoding = TransferEncoding.EightBit;
          break;
        case TransferEncoding.Binary:
          if (encoding != TransferEncoding.Unknown)
            encoding = TransferEncoding.Binary;
          break;
        case TransferEncoding.QuotedPrintable:
        case TransferEncoding.Base64:
        case TransferEncoding.SevenBit:
          break;
        default:
          // Any unrecognised encoding marks the tree Unknown, which SendMessageCore then
          // re-encodes.
          encoding = TransferEncoding.Unknown;
          break;
      }
      return encoding;
    }

    private static void ReplaceEncoding(MimeEntityCore entity, TransferEncoding oldEncoding, TransferEncoding newEncoding) {
      // Parts are rewritten depth-first before the entity itself. Reassigning newEncoding below
      // therefore affects only this entity.
      if (entity.IsMultipart) {
        for (int i = 0; i < entity.Parts.Count; i++)
          ReplaceEncoding(entity.Parts[i], oldEncoding, newEncoding);
      }
      if (entity.EmbeddedMessage != null)
        ReplaceEncoding(entity.EmbeddedMessage, oldEncoding, newEncoding);
      if (entity.TransferEncoding != oldEncoding)
        return;

      // A part whose encoding may not change makes the whole send fail, since the server cannot
      // accept it as it is.
      if (entity.IsEncodingFixed)
        throw new SmtpException("A message part uses a content-transfer-encoding which is not accepted by the server and cannot be changed.", MailClientExceptionStatus.OperationFailure);

      // Multipart and message containers take 7bit rather than the target encoding, because MIME
      // allows only identity encodings on composite types; their content is re-encoded in the
      // children.
      if (entity.ContentType.MediaType.StartsWith("multipart/"))
        newEncoding = TransferEncoding.SevenBit;
      if (entity.ContentType.MediaType.StartsWith("message/"))
        newEncoding = TransferEncoding.SevenBit;

      entity.TransferEncoding = newEncoding;
    }

    private static void ParseEnvelope(string sender, string recipients, out MailAddress from, out MailAddressCollection to, bool allowNullSender) {
      try {
        // A null sender means the message's own addresses are used. An empty address also falls
        // back to them unless null senders are allowed.
        if (sender != null) {
          from = new MailAddress(sender);
          if (!allowNullSender && (from.Address == null || from.Address.Length == 0))
            from = null;
        }
        else
          from = null;
      }
      catch (MimeException e) {
        // Only header parse errors become ArgumentException naming the parameter; other MIME
        // errors propagate unchanged.
        if (e.Status != MimeExceptionStatus.HeaderParserError)
          throw;
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "sender", e.Message), "sender", e);
      }
      catch (ArgumentException e) {
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "sender", e.Message), "sender", e);
      }

      try {
        if (recipients != null)
          to = new MailAddressCollection(recipients);
        else
          to = null;
      }
      catch (MimeException e) {
        if (e.Status != MimeExceptionStatus.HeaderParserError)
          throw;
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "recipients", e.Message), "recipients", e);
      }
      catch (ArgumentException e) {
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "recipients", e.Message), "recipients", e);
      }
    }

    private static MimeMessageCore CreateMessage(string fromText, string toText, string subjectText, string body) {
      if (fromText == null)
        throw new ArgumentNullException("from");
      if (toText == null)
        throw new ArgumentNullException("to");
      // A missing subject or body becomes empty text, while from and to are required and must not
      // be empty.
      if (subjectText == null)
        subjectText = "";
      if (body == null)
        body = "";

      if (fromText.Length == 0)
        throw new ArgumentException("String cannot have zero length.", "from");
      if (toText.Length == 0)
        throw new ArgumentException("String cannot have zero length.", "to");

      MailAddressCollection from;
      try {
        from = new MailAddressCollection(fromText);
      }
      catch (MimeException e) {
        if (e.Status != MimeExceptionStatus.HeaderParserError)
          throw;
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "from", e.Message), "from", e);
      }
      catch (ArgumentException e) {
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "from", e.Message), "from", e);
      }

      MailAddressCollection to;
      try {
        to = new MailAddressCollection(toText);
      }
      catch (MimeException e) {
        if (e.Status != MimeExceptionStatus.HeaderParserError)
          throw;
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "to", e.Message), "to", e);
      }
      catch (ArgumentException e) {
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "to", e.Message), "to", e);
      }

      HeaderText subject;
      try {
        subject = new HeaderText(subjectText);
      }
      catch (MimeException e) {
        if (e.Status != MimeExceptionStatus.HeaderParserError)
          throw;
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "subject", e.Message), "subject", e);
      }
      catch (ArgumentException e) {
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "subject", e.Message), "subject", e);
      }

      MimeMessageCore message = new MimeMessageCore();

      message.Headers.Add(new MailHeader("From", from));
      message.Headers.Add(new MailHeader("To", to));
      // Date and Message-ID are always generated for messages built from plain strings.
      message.Date = new MailDateTime(DateTime.Now);
      message.MessageId = new MessageIdentifier();
      message.Headers.Add(new MailHeader("Subject", subject));
      try {
        message.SetBody(body);
      }
      catch (MimeException e) {
        // Only an OperationError from SetBody is reported as an invalid body argument.
        if (e.Status != MimeExceptionStatus.OperationError)
          throw;
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "body", e.Message), "body", e);
      }
      return message;
    }

    private void SendMessageCore(MimeMessageCore message, Stream input, MailAddress sender, MailAddressCollection recipients) {
      MailAddressCollection addresses;
      // Without explicit recipients, the envelope takes To, Cc and Bcc from the message.
      if (recipients == null) {
        addresses = new MailAddressCollection();
        addresses.AddRange(message.To);
        addresses.AddRange(message.Cc);
        addresses.AddRange(message.Bcc);
      }
      else
        addresses = recipients;

      ArrayList m = new ArrayList();
      for (int i = 0; i < addresses.Count; i++) {
        MailAddress a = addresses[i];
        // Entries with an empty address, such as group names, are skipped.
        if (a.Address.Length > 0)
          m.Add(a.Address);
      }
      // The exception names "mail" when recipients came from the message, and "to" when they were
      // passed in.
      if (m.Count == 0) {
        if (recipients == null)
          throw new ArgumentException("No recipients found in the message.", "mail");
        else
          throw new ArgumentException("No recipients found in the message.", "to");
      }
      bool allowNullSender = (_options & SmtpType.AllowNullSender) != 0;
      string[] to = (string[])m.ToArray(typeof(string));

      string from = null;
      // The sender is chosen in this order: explicit sender, then the Sender header, then the
      // first non-empty From address.
      if (sender == null) {
        if (message.Sender != null) {
          from = message.Sender.Address;
          if (from.Length == 0)
            from = null;
        }
        if (from == null) {
          for (int i = 0; i < message.From.Count; i++) {
            MailAddress a = message.From[i];
            if (a.Address != null && a.Address.Length > 0) {
              from = a.Address;
              // With several From addresses, the chosen one is written to the Sender header. This
              // changes the message, so callers pass a clone or a freshly built message.
              if (message.From.Count <= 1)
                break;
              else {
                message.Sender = a;
                break;
              }
            }
          }
        }
        // With AllowNullSender an empty sender becomes "" and produces MAIL FROM:<>; otherwise
        // sending is refused.
        if (from == null || from.Length == 0) {
          if (!allowNullSender)
            throw new ArgumentException("No sender found in the message.", "mail");
          else
            from = "";
        }
      }
      else {
        from = sender.Address;
        if (from == null || from.Length == 0) {
          if (!allowNullSender)
            throw new ArgumentException("No sender specified.", "sender");
          else
            from = "";
        }
      }

      TransferEncoding transferEncoding = GetRequiredEncoding(message, TransferEncoding.SevenBit);
      if (transferEncoding != TransferEncoding.SevenBit && transferEncoding != TransferEncoding.QuotedPrintable
          && transferEncoding != TransferEncoding.Base64 && transferEncoding != TransferEncoding.EightBit
          && transferEncoding != TransferEncoding.Binary) {
        // When input is a raw stream its bytes go out unchanged and cannot be re-encoded, so an
        // unsendable encoding fails here.
        if (input != null)
          throw new SmtpException("A message part uses a content-transfer-encoding which is not accepted by the server and cannot be changed.", MailClientExceptionStatus.OperationFailure);
        ReplaceEncoding(message, TransferEncoding.Unknown, TransferEncoding.Base64);
        // The required encoding is recomputed after the rewrite, because the parts now
        // base64-encoded no longer count.
        transferEncoding = GetRequiredEncoding(message, TransferEncoding.SevenBit);
      }

      if (transferEncoding == TransferEncoding.Binary) {
        // Binary content needs both CHUNKING and BINARYMIME offered and enabled; otherwise binary
        // parts are re-encoded as base64.
        const SmtpFeatures binaryFeatures = SmtpFeatures.Chunking | SmtpFeatures.BinaryMime;
        if ((_serverFeatures & _enabledFeatures & binaryFeatures) != binaryFeatures) {
          if (input != null)
            throw new SmtpException("A message part uses a content-transfer-encoding which is not accepted by the server and cannot be changed.", MailClientExceptionStatus.OperationFailure);
          ReplaceEncoding(message, TransferEncoding.Binary, TransferEncoding.Base64);
        }
        // The recompute can leave EightBit from other parts, which the next check then handles.
        transferEncoding = GetRequiredEncoding(message, TransferEncoding.SevenBit);
      }

      if (transferEncoding == TransferEncoding.EightBit) {
        // 8-bit content needs 8BITMIME offered and enabled; otherwise 8-bit parts become base64.
        if ((_serverFeatures & _enabledFeatures & SmtpFeatures.EightBitMime) != SmtpFeatures.EightBitMime) {
          if (input != null)
            throw new SmtpException("A message part uses a content-transfer-encoding which is not accepted by the server and cannot be changed.", MailClientExceptionStatus.OperationFailure);
          ReplaceEncoding(message, TransferEncoding.EightBit, TransferEncoding.Base64);
        }
      }

      if (input == null) {
        if (message.Date == null)
          message.Date = new MailDateTime(DateTime.Now);
        // By default the whole message is saved to memory first, which gives a seekable stream
        // whose size can be declared with SIZE. SendWithNoBuffer sends from the message's data
        // stream instead.
        if ((_options & SmtpType.SendWithNoBuffer) == 0) {
          MemoryStream buffer = new MemoryStream();
          message.Options |= MimeOptions.ForSending;
          message.Save(buffer);
          buffer.Position = 0;
          input = buffer;
        }
        else
          input = message.GetDataStream();
      }

      SendEnvelope(from, to, message.EnvelopeId, input);
    }

    private void AuthenticateCore(string userName, string password, MailClientAuthenticationMethod method, SspiCredentials credentials) {
      string user = userName;
      string challenge = "";
      string decodedChallenge = "";
      string prefix = "AUTH ";

      switch (method) {
        case MailClientAuthenticationMethod.SaslCramMd5: {
            WriteCommand(prefix+@"CRAM-MD5");
            // CRAM-MD5: the 3xx challenge is base64 text, decoded with the client Encoding.
            challenge = ReadResponseCore(3).Description.Trim();

            byte[] challengeBytes = Convert.FromBase64String(challenge);
            decodedChallenge = _encoding.GetString(challengeBytes, 0, challengeBytes.Length);

            // The password is the HMAC-MD5 key. The 16-byte digest is written as 32 lower-case hex
            // characters after the user name and a space.
            HmacMd5 hmac = new HmacMd5(_encoding.GetBytes(password));
            byte[] digest = hmac.ComputeHash(_encoding.GetBytes(decodedChallenge));
            string digestText = BitConverter.ToString(digest).Replace("-", "").ToLower(CultureInfo.InvariantCulture);

            byte[] responseBytes = _encoding.GetBytes(user+" "+digestText);
            string g1 = Convert.ToBase64String(responseBytes, 0, responseBytes.Length);
            WriteCommand(g1);
            ReadResponseCore(2);
            break;
          }

        case MailClientAuthenticationMethod.SaslDigestMd5:
          try {
            WriteCommand(prefix+@"DIGEST-MD5");
            challenge = ReadResponseCore(3).Description.Trim();
            DigestMd5Client digestClient = new DigestMd5Client(challenge, "smtp");
            string g1 = digestClient.CreateResponse(user, password);
            WriteCommand(g1);
            // DIGEST-MD5 needs two 3xx rounds. The second carries the server's proof, which is
            // checked before the empty line that ends the exchange.
            challenge = ReadResponseCore(3).Description.Trim();
            if (!digestClient.VerifyResponse(challenge))
              throw new SmtpException("Bad DIGEST-MD5 response was received from the server.", MailClientExceptionStatus.OperationFailure);
            WriteCommand("");
            ReadResponseCore(2);
          } catch (System.Security.Cryptography.CryptographicException e) {
            throw new SmtpException(e.Message, e, MailClientExceptionStatus.OperationFailure);
          }
          break;

        case MailClientAuthenticationMethod.SaslPlain: {
            // PLAIN sends an empty authorization identity, then the user and the password, each
            // preceded by a NUL character.
            string token = "\0"+user+"\0"+password;
            byte[] tokenBytes = _encoding.GetBytes(token);
            token = Convert.ToBase64String(tokenBytes, 0, tokenBytes.Length);
            // The logged form replaces the token with asterisks of the same length. Example: a
            // 20-character token is logged as "AUTH PLAIN " followed by 20 asterisks.
            WriteCommand(prefix+@"PLAIN "+token, prefix+@"PLAIN "+"".PadRight(token.Length, '*'));
            ReadResponseCore(2);
            break;
          }

        case MailClientAuthenticationMethod.SaslLogin: {
            WriteCommand(prefix+@"LOGIN");
            // LOGIN: the user name and the password are each sent base64-encoded after a 3xx
            // prompt.
            ReadResponseCore(3);

            byte[] userBytes = _encoding.GetBytes(user);
            user = Convert.ToBase64String(userBytes, 0, userBytes.Length);
            WriteCommand(user);
            ReadResponseCore(3);

            byte[] passwordBytes = _encoding.GetBytes(password);
            password = Convert.ToBase64String(passwordBytes, 0, passwordBytes.Length);
            // The password line is logged as spaces of the same length.
            WriteCommand(password, "".PadRight(password.Length));
            ReadResponseCore(2);
            break;
          }
        case MailClientAuthenticationMethod.SaslNtlm:
        case MailClientAuthenticationMethod.SaslKerberosGssApi: {
            WriteTrace(TraceEventType.Verbose, TraceCategory.Common, "Attempting {0} authentication.", method.ToString().ToUpper(CultureInfo.InvariantCulture));

            SspiContext context = null;

            try {
              if (method == MailClientAuthenticationMethod.SaslNtlm) {
                prefix = prefix+@"NTLM ";
                // NTLM uses the current server name as target and native data representation.
                context = new SspiContext(@"NTLM", DataRepresentation.Native, ServerName, ContextRequirements.None, user, password, null);
              }
              else {
                if (credentials == null)
                  credentials = SspiCredentials.Create("Negotiate", null, user, password, null);
                // The credential values are read by position in the order SspiCredentials.Create
                // receives them: package, target, user, password, domain.
                string package = credentials.GetValue(0) as string;
                string target = credentials.GetValue(1) as string;
                user = credentials.GetValue(2) as string;
                password = credentials.GetValue(3) as string;
                string domain = credentials.GetValue(4) as string;
                // Without an explicit target, a non-NTLM package gets "smtp/" plus the server name
                // as its target.
                if (target == null && package != "NTLM")
                  target = @"smtp/"+ServerName;
                context = new SspiContext(package, DataRepresentation.Network, target, ContextRequirements.Connection | ContextRequirements.Integrity, user, password, domain);
                prefix = prefix+@"GSSAPI ";
              }

              byte[] input = null;
              byte[] output;
              bool done = false;
              while (true) {
                // Only the first token carries the "AUTH <mechanism> " prefix; later tokens are
                // sent bare, and an empty line is sent when the context produces no output.
                output = context.InitializeContext(input, ref done);
                if (output != null)
                  WriteCommand(prefix+Convert.ToBase64String(output, 0, output.Length));
                else
                  WriteCommand(prefix);
                prefix = string.Empty;
                if (done)
                  break;

                // Each further round needs a 3xx reply carrying the next base64 challenge.
                challenge = ReadResponseCore(3).Description;
                input = Convert.FromBase64String(challenge);
              }

              SmtpResponse response = ReadResponseCore(0);
              // A 3xx reply after the context is complete starts the GSSAPI security-layer step.
              // The server's wrapped offer is unwrapped and answered with a four-byte wrapped
              // reply whose first byte is 1, the no-security-layer choice.
              if (response.Group != 2) {
                if (response.Group != 3)
                  throw new SmtpException(response);

                challenge = response.Description;
                input = Convert.FromBase64String(challenge);
                int size = 0;
                input = context.Unwrap(input, ref size);
                output = new byte[4];

                output[0] = 1;
                size = unchecked((int)0x80000001);
                output = context.Wrap(output, size, ref done);

                WriteCommand(Convert.ToBase64String(output, 0, output.Length));
                ReadResponseCore(2);
              }
            }
            finally {
              // The SSPI context is released whether or not authentication succeeded.
              if (context != null)
                context.Dispose();
            }

            break;
          }

        default:
          throw new ArgumentException("Unknown authentication method.", "method");
      }

      // The user name is stored only after success; it is null for integrated authentication
      // without credentials.
      _userName = userName;
      _authenticated = true;
    }

    internal void SendInternal(MimeMessageCore message, string sender, string recipients) {
      if (message == null)
        throw new ArgumentNullException("mail");

      BeginOperation();
      try {
        CheckConnected();
        MailAddress from;
        MailAddressCollection to;
        ParseEnvelope(sender, recipients, out from, out to, (_options & SmtpType.AllowNullSender) != 0);
        // A clone is sent because SendMessageCore may rewrite the Sender header and part
        // encodings.
        SendMessageCore((MimeMessageCore)message.Clone(), null, from, to);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }

    internal void SendInternal(MimeMessageCore message) {
      this.SendInternal(message, null, null);
    }

    internal void AuthenticateSspi(SspiCredentials credentials) {
      if (credentials == null)
        throw new ArgumentNullException("provider");

      BeginOperation();
      try {
        CheckConnected();
        if (_authenticated)
          throw new System.InvalidOperationException("Already authenticated.");
        // Authenticating with explicit SSPI credentials always goes through GSSAPI, which the
        // server must have advertised.
        if (Array.IndexOf(_authMethods, MailClientAuthenticationMethod.SaslKerberosGssApi, 0, _authMethods.Length) < 0)
          throw new SmtpException(string.Format(CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", MailClientAuthenticationMethod.SaslKerberosGssApi), MailClientExceptionStatus.OperationFailure);
        AuthenticateCore(null, null, MailClientAuthenticationMethod.SaslKerberosGssApi, credentials);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }
    #endregion

#region Overriden from Object.
    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
    /// </summary>
    /// <returns></returns>
    public override string ToString() {
      return string.Format("{0}:{1}", ComponentName, _instanceId);
    }
#endregion

    #region Support methods.

    internal static void SendInternal(MimeMessageCore message, string serverName, int serverPort) {
      if (message == null)
        throw new ArgumentNullException("message");

      SmtpClient client = new SmtpClient();
      try {
        // A throwaway client sends one message; it is disposed even when connecting, sending or
        // QUIT fails.
        client.Connect(serverName, serverPort);
        client.SendInternal(message);
        client.Disconnect();
      }
      finally {
        client.Dispose();
      }
    }

    internal static void SendInternal(MimeMessageCore message, SmtpSendOptions configuration) {
      if (message == null)
        throw new ArgumentNullException("message");
      
      if (configuration == null)
        throw new ArgumentNullException("configuration");

      if (String.IsNullOrEmpty(configuration.ServerName))
        throw new ArgumentException("Server name not specified in the configuration.", "configuration");

      using (SmtpClient client = new SmtpClient()) {
        // Client options such as AllowNullSender and SendWithNoBuffer are taken from the
        // configuration.
        client._options = configuration.ClientOptions;

        if (configuration.Proxy != null)
          client.Proxy = configuration.Proxy;

        client.Connect(configuration.ServerName, configuration.ServerPort, configuration.Security);
        // Default credentials use NTLM for the current account. Explicit credentials are used only
        // with a non-empty user name and a non-null password; otherwise no authentication is done.
        if (configuration.UseDefaultCredentials)
          client.Authenticate(MailClientAuthenticationMethod.SaslNtlm);
        else if (!string.IsNullOrEmpty(configuration.UserName) && configuration.Password != null)
          client.Authenticate(configuration.UserName, configuration.Password, configuration.AuthenticationMethod);

        // Even in pickup-directory mode, the connect and authentication above happen before the
        // file is written.
        if (configuration.UseIisPickupDirectory)
          PickupDirectory.Write(message, configuration.PickupDirectoryPath);
        else
          client.SendInternal(message);
        client.Disconnect();
      }
    }

    internal static SmtpRejectedRecipient[] SendDirectInternal(MimeMessageCore message) {
      if (message == null)
        throw new ArgumentNullException("message");

      MailAddressCollection addresses = new MailAddressCollection();
      addresses.AddRange(message.To);
      addresses.AddRange(message.Cc);
      addresses.AddRange(message.Bcc);

      // Recipients are grouped by host, case-insensitively, so each domain gets one connection and
      // one transaction. Addresses without a host are dropped.
      Hashtable domains = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
      for (int i = 0; i < addresses.Count; i++) {
        MailAddress r = addresses[i];
        if (!string.IsNullOrEmpty(r.Host)) {
          string domain = r.Host;
          MailAddressCollection domainAddresses = domains[domain] as MailAddressCollection;
          if (domainAddresses == null) {
            domainAddresses = new MailAddressCollection();
            domains[domain] = domainAddresses;
          }
          domainAddresses.AddInternal(new MailAddress(r.Address));
        }
      }

      DirectSendRecipients result = new DirectSendRecipients();
      foreach (string domain in domains.Keys) {
        addresses = domains[domain] as MailAddressCollection;
        StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
        addresses.Encode(writer);
        string recipients = writer.ToString();

        SmtpClient client = new SmtpClient();
        try {
          string[] servers = ResolveDomainMx(domain);
          bool connected = false;
          Exception error = null;
          if (servers != null && servers.Length > 0) {
            // MX hosts are tried in the order returned until one accepts a connection. Disconnect
            // after a failed attempt returns the client to a state where Connect is allowed again.
            for (int j = 0; j < servers.Length; j++) {
              try {
                client.Connect(servers[j]);
                connected = true;
                break;
              }
              catch (SmtpException e) {
                error = e;
                client.Disconnect();
              }
            }
          }
          else
            error = new SmtpException("Unable to resolve domain.", MailClientExceptionStatus.UnknownHost);

          // When no host of a domain could be reached, every address of that domain is reported
          // with the last connect error, or with an unresolved-domain error when no host was
          // found.
          if (!connected) {
            for (int j = 0; j < addresses.Count; j++)
              result.Add(addresses[j].Address, error);
          }
          else {
            // Per-recipient rejections are collected through the event rather than thrown.
            client.RejectedRecipient += new SmtpRejectedRecipientEventHandler(result.OnRejectedRecipient);
            // The same guard as the public Send methods is used around a call that the instance
            // API does not offer publicly.
            client.BeginOperation();
            try {
              client.CheckConnected();
              client.SendMessageCore((MimeMessageCore)message.Clone(), null, null, new MailAddressCollection(recipients));
            }
            catch (Exception e) {
              client.HandleException(e);
              // A send failure other than a connect error propagates, and the remaining domains
              // are not attempted.
              throw;
            }
            finally {
              client.EndOperation();
            }
            client.Disconnect();
          }
        }
        finally {
          client.Dispose();
        }
      }

      return result.RejectedRecipients;
    }

    internal static string ValidateMethods() {
      return MethodsValidator.Validate(typeof(SmtpClientMethods));
    }
    #endregion

    #region DNS resolver.

    [DllImport("iphlpapi.dll", CharSet=CharSet.Unicode, SetLastError=true)]
    public static extern int GetNetworkParams(IntPtr pFixedInfo, ref int pOutBufLen);

    [System.Security.SecuritySafeCritical]
    private static string[] GetDnsServers() {
      int bufferSize = 0;
      // This first call passes no buffer and only reports the size it needs in bufferSize. A size
      // of zero means no network parameters were returned, and the lookup gives up.
      GetNetworkParams(IntPtr.Zero, ref bufferSize);
      if (bufferSize == 0)
        throw new Exception("Unable to determine DNS servers.");
      IntPtr buffer = Marshal.AllocHGlobal(bufferSize);
      try {
        // The second call fills the buffer allocated above. Any non-zero return code is treated as
        // failure.
        if (GetNetworkParams(buffer, ref bufferSize) != 0)
          throw new Exception("Unable to determine DNS servers.");
        List<string> servers = new List<string>();
        // The first list entry sits at a fixed offset inside the buffer filled by
        // GetNetworkParams. Each entry holds the pointer to the next entry at its start and the
        // address text one pointer-width after it.
        IntPtr entry = new IntPtr(buffer.ToInt64() + 128 + 4 + 128 + 4 + IntPtr.Size);
        while (entry != IntPtr.Zero) {
          string server = Marshal.PtrToStringAnsi(new IntPtr(entry.ToInt64() + IntPtr.Size));
          // The next pointer is read before the address is added, so a zero pointer ends the walk
          // right after the last server.
          entry = Marshal.ReadIntPtr(entry, 0);
          servers.Add(server);
        }
        return servers.ToArray();
      }
      finally {
        // The unmanaged buffer is freed on every path, including when the list walk throws.
        Marshal.FreeHGlobal(buffer);
      }
    }
    #endregion

    #region Public interface.

    #region Common.

    #region Events and properties.

    /// <summary>
    /// Gets or sets the object used to marshal event-handler calls when they are rised.
    /// </summary>
    /// <value>
    /// This property is typically set by controls when adding client components to a form.
    /// </value>
    [Description("Specifies the object used to marshal event-handler calls when they are rised.")]
    [DefaultValue(null)]
    [Category("Behavior")]
    public ISynchronizeInvoke SynchronizingObject {
      get {
        // In the designer, a missing value is filled in from the root component when it can
        // marshal calls.
        if (_synchronizingObject == null && DesignMode)
        {
          IDesignerHost host = (IDesignerHost) GetService(typeof(IDesignerHost));
          if (host != null)
          {
            object baseComponent = host.RootComponent;
            if (baseComponent != null && baseComponent is ISynchronizeInvoke)
            {
              _synchronizingObject = (ISynchronizeInvoke) baseComponent;
            }
          }
        }
        return _synchronizingObject;
      } set {
        _synchronizingObject = value;
      }
    }
    #endregion

#region Asynchronous operations.
    #region Common.
    
    #region Disconnect operation (BeginDisconnect/EndDisconnect).
    /// <summary>
    /// Occurs after a BeginDisconnect call has been completed.
    /// </summary>
    [Description("Occurs after a BeginDisconnect call has been completed.")]
    public event EventHandler<AsyncMethodCompletedEventArgs> DisconnectCompleted;

    /// <summary>
    /// Raises the event.
    /// </summary>
    /// <param name="asyncResult">The result of the asynchronous operation.</param>
    protected virtual void OnDisconnectCompleted(IAsyncResult asyncResult) {
      if (DisconnectCompleted != null) {
        // With a synchronizing object the event is posted asynchronously to its thread; otherwise
        // it runs on the thread that completed the operation.
        if (_synchronizingObject != null) {
          _synchronizingObject.BeginInvoke(DisconnectCompleted, new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
        }
        else
          DisconnectCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
      }
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginDisconnect(AsyncCallback callback, object state) {
      return BeginAsync(callback, state, SmtpClientMethods.Disconnect);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginDisconnect(object state) {
      return BeginDisconnect(OnDisconnectCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginDisconnect() {
      return BeginDisconnect(OnDisconnectCompleted, null);
    }

    /// <summary>
    /// Ends a pending asynchronous operation. 
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult that references a pending asynchronous operation.</param>
    /// <returns>Bye message from the SMTP server.</returns>
    public string EndDisconnect(IAsyncResult asyncResult) {
      return (string)EndAsync(asyncResult, SmtpClientMethods.Disconnect);
    }
    #endregion
    
    #region Send operation (BeginSend/EndSend).
    /// <summary>
    /// Occurs after a BeginSend call has been completed.
    /// </summary>
    [Description("Occurs after a BeginSend call has been completed.")]
    public event EventHandler<AsyncMethodCompletedEventArgs> SendCompleted;

    /// <summary>
    /// Raises the event.
    /// </summary>
    /// <param name="asyncResult">The result of the asynchronous operation.</param>
    protected virtual void OnSendCompleted(IAsyncResult asyncResult) {
      if (SendCompleted != null) {
        if (_synchronizingObject != null) {
          _synchronizingObject.BeginInvoke(SendCompleted, new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
        }
        else
          SendCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
      }
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="mail">The MailMessage to send.</param>
    /// <param name="sender">A semicolon separated list of addresses to use in the ENVID ORCPT parameter.</param>
    /// <param name="recipients">A comma separated list of addresses to use in the To header instead of value from MailMessage.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(MailMessage mail, string sender, string recipients, AsyncCallback callback, object state) {
      if (mail == null)
        throw new ArgumentNullException("mail");

      return BeginAsync(callback, state, SmtpClientMethods.SendMessageWithEnvelope, mail, sender, recipients);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="mail">The MailMessage to send.</param>
    /// <param name="sender">A semicolon separated list of addresses to use in the ENVID ORCPT parameter.</param>
    /// <param name="recipients">A comma separated list of addresses to use in the To header instead of value from MailMessage.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(MailMessage mail, string sender, string recipients, object state) {
      return BeginSend(mail, sender, recipients, OnSendCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="mail">The MailMessage to send.</param>
    /// <param name="sender">A semicolon separated list of addresses to use in the ENVID ORCPT parameter.</param>
    /// <param name="recipients">A comma separated list of addresses to use in the To header instead of value from MailMessage.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(MailMessage mail, string sender, string recipients) {
      return BeginSend(mail, sender, recipients, OnSendCompleted, null);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="mail">The MailMessage to send.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(MailMessage mail, AsyncCallback callback, object state) {
      if (mail == null)
        throw new ArgumentNullException("mail");

      return BeginAsync(callback, state, SmtpClientMethods.SendMessage, mail);
    }
    
    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="mail">The MailMessage to send.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(MailMessage mail, object state) {
      return BeginSend(mail, OnSendCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="mail">The MailMessage to send.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(MailMessage mail) {
      return BeginSend(mail, OnSendCompleted, null);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="input">The stream containing the RFC 2822 formatted message to send.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(Stream input, AsyncCallback callback, object state) {
      if (input == null)
        throw new ArgumentNullException("input");
      return BeginAsync(callback, state, SmtpClientMethods.SendStream, input);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="input">The stream containing the RFC 2822 formatted message to send.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(Stream input, object state) {
      return BeginSend(input, OnSendCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="input">The stream containing the RFC 2822 formatted message to send.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(Stream input) {
      return BeginSend(input, OnSendCompleted, null);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="fileName">The file to open containing the RFC 2822 formatted message to send.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(string fileName, AsyncCallback callback, object state) {
      if (fileName == null)
        throw new ArgumentNullException("fileName");
      if (fileName.Length == 0)
        throw new ArgumentException("Path cannot be empty.", "fileName");
      return BeginAsync(callback, state, SmtpClientMethods.SendFile, fileName);
    }
    
    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="fileName">The file to open containing the RFC 2822 formatted message to send.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(string fileName, object state) {
      return BeginSend(fileName, OnSendCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="fileName">The file to open containing the RFC 2822 formatted message to send.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(string fileName) {
      return BeginSend(fileName, OnSendCompleted, null);
    }
    
    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="from">An RFC 2822 address of the sender.</param>
    /// <param name="to">An RFC 2822 address of the recipient.</param>
    /// <param name="subject">Message subject.</param>
    /// <param name="body">Message body.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(string from, string to, string subject, string body, AsyncCallback callback, object state) {
      if (from == null)
        throw new ArgumentNullException("from");
      if (to == null)
        throw new ArgumentNullException("to");
      if (subject == null)
        subject = "";
      if (body == null)
        body = "";
      if (from.Length == 0)
        throw new ArgumentException("String cannot have zero length.", "from");
      if (to.Length == 0)
        throw new ArgumentException("String cannot have zero length.", "to");

      return BeginAsync(callback, state, SmtpClientMethods.SendText, from, to, subject, body);
    }
    
    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="from">An RFC 2822 address of the sender.</param>
    /// <param name="to">An RFC 2822 address of the recipient.</param>
    /// <param name="subject">Message subject.</param>
    /// <param name="body">Message body.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(string from, string to, string subject, string body, object state) {
      return BeginSend(from, to, subject, body, OnSendCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="from">An RFC 2822 address of the sender.</param>
    /// <param name="to">An RFC 2822 address of the recipient.</param>
    /// <param name="subject">Message subject.</param>
    /// <param name="body">Message body.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSend(string from, string to, string subject, string body) {
      return BeginSend(from, to, subject, body, OnSendCompleted, null);
    }

    /// <summary>
    /// Ends a pending asynchronous operation. 
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult that references a pending asynchronous operation.</param>
    public void EndSend(IAsyncResult asyncResult) {
      EndAsync(asyncResult, SmtpClientMethods.SendStream);
    }
    #endregion
#endregion

#region Extended.
    #region Authenticate operation (BeginAuthenticate/EndAuthenticate).
    /// <summary>
    /// Occurs after a BeginAuthenticate call has been completed.
    /// </summary>
    [Description("Occurs after a BeginAuthenticate call has been completed.")]
    public event EventHandler<AsyncMethodCompletedEventArgs> AuthenticateCompleted;

    /// <summary>
    /// Raises the event.
    /// </summary>
    /// <param name="asyncResult">The result of the asynchronous operation.</param>
    protected virtual void OnAuthenticateCompleted(IAsyncResult asyncResult) {
      if (AuthenticateCompleted != null) {
        if (_synchronizingObject != null) {
          _synchronizingObject.BeginInvoke(AuthenticateCompleted, new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
        }
        else
          AuthenticateCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
      }
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="method">Authentication method.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(MailClientAuthenticationMethod method, AsyncCallback callback, object state) {
      // Without credentials only Auto and the integrated methods are accepted; other methods need
      // a user name and password.
      switch (method) {
        case MailClientAuthenticationMethod.Auto:
        case MailClientAuthenticationMethod.SaslNtlm:
        case MailClientAuthenticationMethod.SaslKerberosGssApi:
          break;
        default:
          throw new SmtpException(string.Format("You have to specify username and password for '{0}' authentication method.", method), MailClientExceptionStatus.OperationFailure);
      }

      return BeginAsync(callback, state, SmtpClientMethods.AuthenticateWithMethod, method);
    }
    
    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="method">Authentication method.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(MailClientAuthenticationMethod method, object state) {
      return BeginAuthenticate(method, OnAuthenticateCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="method">Authentication method.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(MailClientAuthenticationMethod method) {
      return BeginAuthenticate(method, OnAuthenticateCompleted, null);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="method">The authentication method to be used with the specified credentials.</param>
    /// <param name="targetName">Optional value that contains the Service Principal Name (SPN) of the remote host. The SPN is a unique identifier of a service instance.
    /// It must be specified when using the Kerberos protocol.</param>
    /// <param name="userName">A string that contains the user name credential to use for authenticating the user to the remote host.</param>
    /// <param name="password">A string that contains the password credential to use for authentication.</param>
    /// <param name="domain">A string that contains the name of the server or domain to use for authentication.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(SspiAuthenticationMethod method, string targetName, string userName, string password, string domain, AsyncCallback callback, object state) {
      return BeginAsync(callback, state, SmtpClientMethods.AuthenticateSspi, method, targetName, userName, password, domain);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="method">The authentication method to be used with the specified credentials.</param>
    /// <param name="targetName">Optional value that contains the Service Principal Name (SPN) of the remote host. The SPN is a unique identifier of a service instance.
    /// It must be specified when using the Kerberos protocol.</param>
    /// <param name="userName">A string that contains the user name credential to use for authenticating the user to the remote host.</param>
    /// <param name="password">A string that contains the password credential to use for authentication.</param>
    /// <param name="domain">A string that contains the name of the server or domain to use for authentication.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(SspiAuthenticationMethod method, string targetName, string userName, string password, string domain, object state) {
      return BeginAuthenticate(method, targetName, userName, password, domain, OnAuthenticateCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="method">The authentication method to be used with the specified credentials.</param>
    /// <param name="targetName">Optional value that contains the Service Principal Name (SPN) of the remote host. The SPN is a unique identifier of a service instance.
    /// It must be specified when using the Kerberos protocol.</param>
    /// <param name="userName">A string that contains the user name credential to use for authenticating the user to the remote host.</param>
    /// <param name="password">A string that contains the password credential to use for authentication.</param>
    /// <param name="domain">A string that contains the name of the server or domain to use for authentication.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(SspiAuthenticationMethod method, string targetName, string userName, string password, string domain) {
      return BeginAuthenticate(method, targetName, userName, password, domain, OnAuthenticateCompleted, null);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="userName">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="method">Authentication Method.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(string userName, string password, MailClientAuthenticationMethod method, AsyncCallback callback, object state) {
      if (userName == null)
        throw new ArgumentNullException("userName");
      // Whitespace-only user names and passwords are rejected before the async call starts.
      if (userName.Trim().Length == 0)
        throw new ArgumentException("String cannot have zero length.", "userName");
      if (password == null)
        throw new ArgumentNullException("password");
      if (password.Trim().Length == 0)
        throw new ArgumentException("String cannot have zero length.", "password");

      return BeginAsync(callback, state, SmtpClientMethods.AuthenticateWithCredentials, userName, password, method);
    }
    
    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="userName">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="method">Authentication Method.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(string userName, string password, MailClientAuthenticationMethod method, object state) {
      return BeginAuthenticate(userName, password, method, OnAuthenticateCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="userName">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="method">Authentication method.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(string userName, string password, MailClientAuthenticationMethod method) {
      return BeginAuthenticate(userName, password, method, OnAuthenticateCompleted, null);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="userName">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(string userName, string password, AsyncCallback callback, object state) {
      return BeginAuthenticate(userName, password, MailClientAuthenticationMethod.Auto, callback, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="userName">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(string userName, string password, object state) {
      return BeginAuthenticate(userName, password, MailClientAuthenticationMethod.Auto, OnAuthenticateCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="userName">Username.</param>
    /// <param name="password">Password.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginAuthenticate(string userName, string password) {
      return BeginAuthenticate(userName, password, MailClientAuthenticationMethod.Auto, OnAuthenticateCompleted, null);
    }

    /// <summary>
    /// Ends a pending asynchronous operation. 
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult that references a pending asynchronous operation.</param>
    public void EndAuthenticate(IAsyncResult asyncResult) {
      EndAsync(asyncResult, SmtpClientMethods.AuthenticateWithCredentials);
    }
    #endregion
#endregion
#endregion

#region Common.
    #region Connect operation (BeginConnect/EndConnect).
    /// <summary>
    /// Occurs after a BeginConnect call has been completed.
    /// </summary>
    [Description("Occurs after a BeginConnect call has been completed.")]
    public event EventHandler<AsyncMethodCompletedEventArgs> ConnectCompleted;

    /// <summary>
    /// Raises the event.
    /// </summary>
    /// <param name="asyncResult"></param>
    protected virtual void OnConnectCompleted(IAsyncResult asyncResult) {
      if (ConnectCompleted != null) {
        if (_synchronizingObject != null) {
          _synchronizingObject.BeginInvoke(ConnectCompleted, new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
        }
        else
          ConnectCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
      }
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginConnect(string serverName, AsyncCallback callback, object state) {
      if (serverName == null)
        throw new ArgumentNullException("serverName");
      if (serverName.Trim().Length == 0)
        throw new ArgumentException("Hostname cannot be empty.", "serverName");

      return BeginAsync(callback, state, SmtpClientMethods.Connect, serverName, DefaultPort, SecurityMode.None);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginConnect(string serverName, object state) {
      return BeginConnect(serverName, DefaultPort, OnConnectCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginConnect(string serverName) {
      return BeginConnect(serverName, DefaultPort, OnConnectCompleted, null);
    }
    
    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <param name="serverPort">Port number of the server to connect to.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state) {
      if (serverName == null)
        throw new ArgumentNullException("serverName");
      if (serverName.Trim().Length == 0)
        throw new ArgumentException("Hostname cannot be empty.", "serverName");
      if (serverPort < 1 || serverPort > IPEndPoint.MaxPort)
        throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");

      return BeginAsync(callback, state, SmtpClientMethods.Connect, serverName, serverPort, SecurityMode.None);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <param name="serverPort">Port number of the server to connect to.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginConnect(string serverName, int serverPort, object state) {
      return BeginConnect(serverName, serverPort, OnConnectCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <param name="serverPort">Port number of the server to connect to.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginConnect(string serverName, int serverPort) {
      return BeginConnect(serverName, serverPort, OnConnectCompleted, null);
    }
    
    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <param name="serverPort">Port number of the server to connect to.</param>
    /// <param name="security">Whether and how to use SSL.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginConnect(string serverName, int serverPort, SecurityMode security, AsyncCallback callback, object state) {
      if (serverName == null)
        throw new ArgumentNullException("serverName");
      if (serverName.Trim().Length == 0)
        throw new ArgumentException("Hostname cannot be empty.", "serverName");
      if (serverPort < 1 || serverPort > IPEndPoint.MaxPort)
        throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");

      return BeginAsync(callback, state, SmtpClientMethods.Connect, serverName, serverPort, security);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <param name="serverPort">Port number of the server to connect to.</param>
    /// <param name="security">Whether and how to use SSL.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginConnect(string serverName, int serverPort, SecurityMode security, object state) {
      return BeginConnect(serverName, serverPort, security, OnConnectCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <param name="serverPort">Port number of the server to connect to.</param>
    /// <param name="security">Whether and how to use SSL.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginConnect(string serverName, int serverPort, SecurityMode security) {
      return BeginConnect(serverName, serverPort, security, OnConnectCompleted, null);
    }

    /// <summary>
    /// Ends a pending asynchronous operation. 
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult that references a pending asynchronous operation.</param>
    /// <returns>Welcome message from the SMTP server.</returns>
    public string EndConnect(IAsyncResult asyncResult) {
      return (string)EndAsync(asyncResult, SmtpClientMethods.Connect);
    }
    #endregion

    #region SendCommand operation (BeginSendCommand/EndSendCommand).
    /// <summary>
    /// Occurs after a BeginSendCommand call has been completed.
    /// </summary>
    [Description("Occurs after a BeginSendCommand call has been completed.")]
    public event EventHandler<AsyncMethodCompletedEventArgs> SendCommandCompleted;

    /// <summary>
    /// Raises the event.
    /// </summary>
    /// <param name="asyncResult">The result of the asynchronous operation.</param>
    protected virtual void OnSendCommandCompleted(IAsyncResult asyncResult) {
      if (SendCommandCompleted != null) {
        if (_synchronizingObject != null) {
          _synchronizingObject.BeginInvoke(SendCommandCompleted, new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
        }
        else
          SendCommandCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
      }
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="command">Command to send.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSendCommand(string command, AsyncCallback callback, object state) {
      if (command == null)
        throw new ArgumentNullException("command");
      if (command.Length == 0)
        throw new ArgumentException("Command has zero length.", "command");

      return BeginAsync(callback, state, SmtpClientMethods.SendCommand, command);
    }
    
    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="command">Command to send.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSendCommand(string command, object state) {
      return BeginSendCommand(command, OnSendCommandCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="command">Command to send.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginSendCommand(string command) {
      return BeginSendCommand(command, OnSendCommandCompleted, null);
    }

    /// <summary>
    /// Ends a pending asynchronous operation. 
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult that references a pending asynchronous operation.</param>
    public void EndSendCommand(IAsyncResult asyncResult) {
      EndAsync(asyncResult, SmtpClientMethods.SendCommand);
    }
    #endregion

    #region ReadResponse operation (BeginReadResponse/EndReadResponse).
    /// <summary>
    /// Occurs after a BeginReadResponse call has been completed.
    /// </summary>
    [Description("Occurs after a BeginReadResponse call has been completed.")]
    public event EventHandler<AsyncMethodCompletedEventArgs> ReadResponseCompleted;

    /// <summary>
    /// Raises the event.
    /// </summary>
    /// <param name="asyncResult">The result of the asynchronous operation.</param>
    protected virtual void OnReadResponseCompleted(IAsyncResult asyncResult) {
      if (ReadResponseCompleted != null) {
        if (_synchronizingObject != null) {
          _synchronizingObject.BeginInvoke(ReadResponseCompleted, new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
        }
        else
          ReadResponseCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
      }
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginReadResponse(AsyncCallback callback, object state) {
      return BeginAsync(callback, state, SmtpClientMethods.ReadResponse);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginReadResponse(object state) {
      return BeginReadResponse(OnReadResponseCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginReadResponse() {
      return BeginReadResponse(OnReadResponseCompleted, null);
    }

    /// <summary>
    /// Ends a pending asynchronous operation.
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult that references a pending asynchronous operation.</param>
    /// <returns>Response from the server.</returns>
    public SmtpResponse EndReadResponse(IAsyncResult asyncResult) {
      return (SmtpResponse)EndAsync(asyncResult, SmtpClientMethods.ReadResponse);
    }
    #endregion

    #region KeepAlive operation (BeginKeepAlive/EndKeepAlive).
    /// <summary>
    /// Occurs after a BeginKeepAlive call has been completed.
    /// </summary>
    [Description("Occurs after a BeginKeepAlive call has been completed.")]
    public event EventHandler<AsyncMethodCompletedEventArgs> KeepAliveCompleted;
    
    /// <summary>
    /// Raises the event.
    /// </summary>
    /// <param name="asyncResult">The result of the asynchronous operation.</param>
    protected virtual void OnKeepAliveCompleted(IAsyncResult asyncResult) {
      if (KeepAliveCompleted != null) {
        if (_synchronizingObject != null) {
          _synchronizingObject.BeginInvoke(KeepAliveCompleted, new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
        }
        else
          KeepAliveCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
      }
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginKeepAlive(AsyncCallback callback, object state) {
      return BeginAsync(callback, state, SmtpClientMethods.KeepAlive);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginKeepAlive(object state) {
      return BeginKeepAlive(OnKeepAliveCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginKeepAlive() {
      return BeginKeepAlive(OnKeepAliveCompleted, null);
    }

    /// <summary>
    /// Ends a pending asynchronous operation.
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult that references a pending asynchronous operation.</param>
    public void EndKeepAlive(IAsyncResult asyncResult) {
      EndAsync(asyncResult, SmtpClientMethods.KeepAlive);
    }
    #endregion
#endregion

#region Extended.
    #region Verify operation (BeginVerify/EndVerify).
    /// <summary>
    /// Occurs after a BeginVerify call has been completed.
    /// </summary>
    [Description("Occurs after a BeginVerify call has been completed.")]
    public event EventHandler<AsyncMethodCompletedEventArgs> VerifyCompleted;

    /// <summary>
    /// Raises the event.
    /// </summary>
    /// <param name="asyncResult">The result of the asynchronous operation.</param>
    protected virtual void OnVerifyCompleted(IAsyncResult asyncResult) {
      if (VerifyCompleted != null) {
        if (_synchronizingObject != null) {
          _synchronizingObject.BeginInvoke(VerifyCompleted, new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
        }
        else
          VerifyCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
      }
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="to">Email address of the recipient to verify.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginVerify(string to, AsyncCallback callback, object state) {
      if (to == null)
        throw new ArgumentNullException("to");
      if (to.Length == 0)
        throw new ArgumentException("String cannot have zero length.", "to");

      return BeginAsync(callback, state, SmtpClientMethods.Verify, to);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="to">Email address of the recipient to verify.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginVerify(string to, object state) {
      return BeginVerify(to, OnVerifyCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="to">Email address of the recipient to verify.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginVerify(string to) {
      return BeginVerify(to, OnVerifyCompleted, null);
    }

    /// <summary>
    /// Ends a pending asynchronous operation. 
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult that references a pending asynchronous operation.</param>
    /// <returns>Result of verification.</returns>
    public SmtpResponse EndVerify(IAsyncResult asyncResult) {
      return (SmtpResponse)EndAsync(asyncResult, SmtpClientMethods.Verify);
    }
    #endregion

    #region EnhancedTurn operation (BeginEnhancedTurn/EndEnhancedTurn).
    /// <summary>
    /// Occurs after a BeginEnhancedTurn call has been completed.
    /// </summary>
    [Description("Occurs after a BeginEnhancedTurn call has been completed.")]
    public event EventHandler<AsyncMethodCompletedEventArgs> EnhancedTurnCompleted;

    /// <summary>
    /// Raises the event.
    /// </summary>
    /// <param name="asyncResult">The result of the asynchronous operation.</param>
    protected virtual void OnEnhancedTurnCompleted(IAsyncResult asyncResult) {
      if (EnhancedTurnCompleted != null) {
        if (_synchronizingObject != null) {
          _synchronizingObject.BeginInvoke(EnhancedTurnCompleted, new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
        }
        else
          EnhancedTurnCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
      }
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="nodeName">Message node name.</param>
    /// <param name="callback">Asynchronous callback.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginEnhancedTurn(string nodeName, AsyncCallback callback, object state) {
      if (nodeName == null)
        throw new ArgumentNullException("nodeName");
      if (nodeName.Length == 0)
        throw new ArgumentException("String cannot have zero length.", "nodeName");

      return BeginAsync(callback, state, SmtpClientMethods.EnhancedTurn, nodeName);
    }
    
    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="nodeName">Message node name.</param>
    /// <param name="state">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginEnhancedTurn(string nodeName, object state) {
      return BeginEnhancedTurn(nodeName, OnEnhancedTurnCompleted, state);
    }

    /// <summary>
    /// Begins an asynchronous operation.
    /// </summary>
    /// <param name="nodeName">Message node name.</param>
    /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
    public IAsyncResult BeginEnhancedTurn(string nodeName) {
      return BeginEnhancedTurn(nodeName, OnEnhancedTurnCompleted, null);
    }

    /// <summary>
    /// Ends a pending asynchronous operation. 
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult that references a pending asynchronous operation.</param>
    public void EndEnhancedTurn(IAsyncResult asyncResult) {
      EndAsync(asyncResult, SmtpClientMethods.EnhancedTurn);
    }
    #endregion
#endregion
#endregion

#region Events.
    /// <summary>
    /// Occurs when the mail client state changes.
    /// </summary>
    public event MailClientStateChangedEventHandler StateChanged;

    /// <summary>
    /// Occurs during mail transfer.
    /// </summary>
    public event SmtpProgressEventHandler Progress;

    /// <summary>
    /// Occurs for each recipient which was not accepted by the SMTP server.
    /// </summary>
    /// <remarks>
    /// Use SmtpClient.RejectedRecipient event to trap recipients which were not accepted by the SMTP
    /// server.
    /// </remarks>
    /// <para>
    /// To accept a recipient which was not accepted by the server anyway, set the <see cref="SmtpRejectedRecipientEventArgs.Ignore"/>
    /// property of the SmtpRejectedRecipientEventArgs object.
    /// </para>
    /// <example>
    ///   <para>
    ///     The following example shows how to use SmtpRejectedRecipientEventArgs to trap recipients
    ///     which was not accepted by the server:
    ///   </para>
    ///   <code>
    ///     public void Send(MailMessage m) {
    ///       SmtpClient client = new SmtpClient();
    ///       
    ///       // Define event handler.
    ///       client.RejectedRecipient += new SmtpRejectedRecipientEventHandler(this.OnRejected);
    ///       
    ///       // Connect and send mail.
    ///       client.Connect("mail.mydomain.com");
    ///       client.Send(m);
    ///       client.Disconnect();
    ///     }
    ///     
    ///     public void OnRejected(object sender, SmtpRejectedRecipientEventArgs args) {
    ///       Console.WriteLine("The notification message for the following recipient needs to be returned to the author.");
    ///       Console.WriteLine("Recipient: {0}", args.Recipient);
    ///       Console.WriteLine("Error {0}: {1}", args.Response.Code, args.Response.Description);
    ///    }
    ///   </code>
    /// </example>
    public event SmtpRejectedRecipientEventHandler RejectedRecipient;

    /// <summary>
    /// Occurs after each response is received from the SMTP server.
    /// </summary>
    public event CommandResponseEventHandler CommandResponse;

    /// <summary>
    /// Raises SmtpClient.CommandResponse event.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected virtual void OnCommandSent(CommandResponseEventArgs e) {
      if (CommandResponse != null)
        CommandResponse(this, e);
    }

    #region Our implementation.
    /// <summary>
    /// Raises SmtpClient.StateChanged event.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected virtual void OnStateChanged(MailClientStateChangedEventArgs e) {
      if (StateChanged != null)
        StateChanged(this, e);
    }

    /// <summary>
    /// Raises SmtpClient.Progress event.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected virtual void OnProgress(SmtpProgressEventArgs e) {
      if (Progress != null)
        Progress(this, e);
    }

    /// <summary>
    /// Initiates SmtpClient.RejectedRecipient event.
    /// </summary>
    /// <param name="recipient">Rejected recipient.</param>
    /// <param name="response">Server response.</param>
    /// <returns>True if the rejection should be ignored, false otherwise.</returns>
    private bool RaiseRejectedRecipient(string recipient, SmtpResponse response) {
      // Without a handler every rejection counts. A handler gets its own copy of the reply and can
      // set Ignore.
      if (this.RejectedRecipient == null)
        return false;

      SmtpRejectedRecipientEventArgs e = new SmtpRejectedRecipientEventArgs(recipient, response.Clone(), false);
      RejectedRecipient(this, e);
      return e.Ignore;
    }

    /// <summary>
    /// Initiates SmtpClient.CommandResponse event.
    /// </summary>
    /// <param name="command">Client command.</param>
    private void RaiseCommandSent(string command) {
      WriteTrace(TraceEventType.Information, TraceCategory.Command, command);
      if (this.CommandResponse != null)
        this.CommandResponse(this, new CommandResponseEventArgs(command, null));
    }

    /// <summary>
    /// Initiates SmtpClient.CommandResponse event.
    /// </summary>
    /// <param name="response">Server response.</param>
    internal void RaiseResponseReceived(string response) {
      WriteTrace(TraceEventType.Information, TraceCategory.Response, response);
      if (this.CommandResponse != null)
        this.CommandResponse(this, new CommandResponseEventArgs(null, response));
    }
#endregion
#endregion

#region Advanced.
#region Events and properties.
    internal void WriteTrace(TraceEventType eventType, TraceCategory category, string message) {
      XTrace.WriteLine(null, this, eventType, _instanceId, message, category.ToString());
    }

    internal void WriteTrace(TraceEventType eventType, TraceCategory category, string message, byte[] data, int offset, int count) {
      XTrace.WriteLine(null, this, eventType, _instanceId, message, category.ToString(), data, offset, count);
    }

    internal void WriteTrace(TraceEventType eventType, TraceCategory category, string format, params object[] args) {
      XTrace.WriteLine(null, this, eventType, category.ToString(), _instanceId, format, args);
    }

    internal virtual void OnCertificateValidation(CertificateValidationInfo info) {
      if (_certificateValidator != null)
        _certificateValidator(this, info);
    }

    /// <summary>
    /// Occurs when an IMAP server's certificate was received and verified.
    /// </summary>
    [Description("Occurs when an IMAP server's certificate was received and verified.")]
    public event CertificateReceivedEventHandler CertificateReceived;

    /// <summary>
    /// Raises CertificateReceived event.
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event data</param>
    protected virtual void OnCertificateReceived(object sender, CertificateReceivedEventArgs e) {
      if (CertificateReceived != null)
        CertificateReceived(this, e);
    }

    /// <summary>
    /// Occurs when a client certificate is required by the IMAP server, or the one provided was not accepted.
    /// </summary>
    [Description("Occurs when a client certificate is required by the IMAP server, or the one provided was not accepted.")]
    public event CertificateRequiredEventHandler CertificateRequired;

    /// <summary>
    /// Raises CertificateRequired event.
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event data</param>
    protected virtual void OnCertificateRequired(object sender, CertificateRequiredEventArgs e) {
      if (CertificateRequired != null)
        CertificateRequired(this, e);
    }

    /// <summary>
    /// Gets the port of the server the client is connected to.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int ServerPort {
      get {
        return _serverPort;
      }
    }

    /// <summary>
    /// Gets the username used for authentication.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string UserName {
      get {
        return _userName;
      }
    }

    /// <summary>
    /// Gets the name of the server the client is connected to.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ServerName {
      get {
        return _serverName;
      }
    }
#endregion

    /// <summary>
    /// Gets or sets a value indicating how long to wait for an operation to finish before timing out.
    /// </summary>
    /// <value>The length of time, in milliseconds, to wait before timing out.</value>
    [Description("Specifies the length of time in, milliseconds, before the operation times out.")]
    [DefaultValue(60000)]
    [Category("Behavior")]
    public int Timeout {
      get {
        return _timeout;
      }
      set {
        // Values below -1 are rejected; 0 and -1 mean no timeout; positive values under one second
        // are raised to 1000. Example: 500 becomes 1000.
        if (value < -1)
          throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");

        if (value < 1)
          value = -1;
        else if (value < 1000)
          value = 1000;

        // The value cannot change while another operation is running; BeginOperation throws
        // NotFinished then.
        BeginOperation();
        _timeout = value;
        EndOperation();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating how long to wait for the operation to abort before timing out.
    /// </summary>
    /// <value>The length of time, in milliseconds, to wait before timing out.</value>
    [Description("Specifies the length of time, in milliseconds, before the cancellation operation times out.")]
    [DefaultValue(3000)]
    [Category("Behavior")]
    public int AbortTimeout {
      get {
        return _abortTimeout;
      }
      set {
        // Values under one second, including zero and negatives, are raised to 1000.
        if (value < 1000)
          value = 1000;

        BeginOperation();
        _abortTimeout = value;
        EndOperation();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to allow using null sender &lt;&gt;.
    /// </summary>
    /// <remarks>
    /// If this property is true and no sender parameter is specified in call to Send, a NULL sender &lt;&gt; is used.
    /// If an error occurs when transferring such message, a delivery status notification (DSN) is sent to the return-path
    /// encoded in the envelope-from variable, but it is not sent to the domain postmaster as specified in RFC 1034.
    /// </remarks>
    [Description("Indicates whether to allow using null sender <>.")]
    [DefaultValue(false)]
    [Category("Options")]
    public bool AllowNullSender {
      get {
        return ((_options & SmtpType.AllowNullSender)) != 0;
      }
      set {
        if (value)
          _options |= SmtpType.AllowNullSender;
        else
          _options &= ~SmtpType.AllowNullSender;
      }
    }
    
    /// <summary>
    /// Gets or sets a value indicating whether to send message data directly from the input file or stream.
    /// </summary>
    /// <remarks>
    /// Set this property to false to minimize number of disk I/O operations and to allow encoding unencodable
    /// parts. Set this property to true to minimize used memory.
    /// </remarks>
    [Description("Indicates whether to send message data directly from the input file or stream.")]
    [DefaultValue(false)]
    [Category("Options")]
    public bool SendWithNoBuffer {
      get {
        return (_options & SmtpType.SendWithNoBuffer) != 0;
      }
      set {
        if (value)
          _options |= SmtpType.SendWithNoBuffer;
        else
          _options &= ~SmtpType.SendWithNoBuffer;
      }
    }

    /// <summary>
    /// Gets supported authentication methods.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MailClientAuthenticationMethod[] SupportedAuthenticationMethods {
      get {
        lock (_syncRoot) {
          CheckConnected();
          return _publicAuthMethods;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the connection is secured.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsSecured {
      get {
        lock (_syncRoot) {
          CheckConnected();
          return _secured;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether there is connection established to the server or not.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsConnected {
      get {
        return _connected;
      }
    }

    /// <summary>
    /// Gets the current state of the SmtpClient.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MailClientState State {
      get {
        return _state;
      }
    }

    /// <summary>
    /// Gets the EndPoint of the current local connection.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public EndPoint LocalEndPoint {
      get {
        lock (_syncRoot) {
          CheckConnected();
          return _connection.LocalEndPoint;
        }
      }
    }

    /// <summary>
    /// Gets the EndPoint of the peer at the opposite end of the transmission.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public EndPoint RemoteEndPoint {
      get {
        lock (_syncRoot) {
          CheckConnected();
          return _connection.RemoteEndPoint;
        }
      }
    }

    /// <summary>
    /// Gets value indicating whether the connection to the server was authenticated.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsAuthenticated {
      get {
        return _authenticated;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the conditions under which the SMTP server should generate
    /// and send a delivery status notification (DSN) messages.
    /// </summary>
    [Description("Specifies the conditions under which the SMTP server should generate and send a delivery status notification (DSN) messages.")]
    [DefaultValue(DeliveryStatusNotificationType.OnFailure)]
    [Category("Behavior")]
    public DeliveryStatusNotificationType DeliveryStatusNotificationType {
      get {
        return _dsnType;
      }
      set {
        BeginOperation();
        _dsnType = value;
        EndOperation();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the SMTP server should return entire original message or headers only.
    /// </summary>
    [Description("Specifies the value indicating to the SMTP server whether it should attach the entire original message or headers only.")]
    [DefaultValue(DeliveryStatusNotificationReturnMessageMethod.Default)]
    [Category("Behavior")]
    public DeliveryStatusNotificationReturnMessageMethod DeliveryStatusNotificationReturnMessageMethod {
      get {
        return _dsnReturnMethod;
      }
      set {
        BeginOperation();
        _dsnReturnMethod = value;
        EndOperation();
      }
    }

    /// <summary>
    /// Gets the maximum message size accepted by the SMTP server.
    /// </summary>
    /// <remarks>
    /// The client should check if the message size is less than or equal to value of this property
    /// to avoid SMTP_OPERATION_FAILURE error while sending message in a single operation.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int MaxMailSize {
      get {
        lock (_syncRoot) {
          CheckConnected();
          // The internal -1 for an advertised SIZE without a limit is reported as 0.
          return Math.Max(0, _maxMailSize);
        }
      }
    }

    /// <summary>
    /// Gets the canonical domain name of the SMTP server.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ServerDomain {
      get {
        lock (_syncRoot) {
          CheckConnected();
          return _serverDomain;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value used to identify the client to the server when it transmits the HELO or EHLO command.
    /// </summary>
    /// <remarks>
    /// This property is the canonical domain name of the client.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string FromDomain {
      get {
        return _fromDomain;
      }
      set {
        if (value == null)
          throw new ArgumentNullException("value");
        // The name is trimmed before the empty check, so whitespace-only values are rejected.
        value = value.Trim();
        if (value.Length == 0)
          throw new ArgumentException("String cannot have zero length.", "value");

        BeginOperation();
        _fromDomain = value;
        EndOperation();
      }
    }

    /// <summary>
    /// Gets a value indicating whether a client is currently busy with a synchronous or asynchronous operation.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsBusy {
      get {
        return _busy;
      }
    }

    /// <summary>
    /// Gets or sets a value containing proxy server address and credentials used to connect to the SMTP server.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public WebProxyEx Proxy {
      get {
        lock (_syncRoot) {
          // The proxy is created on first read, so the getter never returns null.
          if (_proxy == null)
            _proxy = new WebProxyEx();
          return _proxy as WebProxyEx;
        }
      }
      set {
        // The setter rejects null, so no proxy is configured by leaving the default instead.
        if (value == null)
          throw new ArgumentNullException("value");

        BeginOperation();
        _proxy = value;
        EndOperation();
      }
    }

    /// <summary>
    /// Gets or sets character encoding that is used when reading text.
    /// </summary>
    /// <remarks>
    /// This property is set to UTF-8 encoding by default.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Encoding Encoding {
      get {
        return _encoding;
      }
      set {
        if (value == null)
          throw new ArgumentNullException("value");

        BeginOperation();
        _encoding = value;
        EndOperation();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to enable Pipelining extension - Sending SMTP commands in groups.
    /// By default, this property is true.
    /// </summary>
    [Description("Indicates whether to enable Pipelining extension - Sending SMTP commands in groups. By default, this property is true.")]
    [DefaultValue(true)]
    [Category("Features")]
    public bool UsePipelining {
      get {
        return (_enabledFeatures & SmtpFeatures.Pipelining) != 0;
      }
      set {
        if (value)
          _enabledFeatures |= SmtpFeatures.Pipelining;
        else
          _enabledFeatures &= ~SmtpFeatures.Pipelining;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to enable Binary MIME extension.
    /// By default, this property is true.
    /// </summary>
    [Description("Indicates whether to enable Binary MIME extension. By default, this property is true.")]
    [DefaultValue(true)]
    [Category("Features")]
    public bool UseBinaryMime {
      get {
        return (_enabledFeatures & SmtpFeatures.BinaryMime) != 0;
      }
      set {
        if (value)
          _enabledFeatures |= SmtpFeatures.BinaryMime;
        else
          _enabledFeatures &= ~SmtpFeatures.BinaryMime;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to enable 8bit MIME extension.
    /// By default, this property is true.
    /// </summary>
    [Description("Indicates whether to enable 8bit MIME extension. By default, this property is true.")]
    [DefaultValue(true)]
    [Category("Features")]
    public bool UseEightBitMime {
      get {
        return (_enabledFeatures & SmtpFeatures.EightBitMime) != 0;
      }
      set {
        if (value)
          _enabledFeatures |= SmtpFeatures.EightBitMime;
        else
          _enabledFeatures &= ~SmtpFeatures.EightBitMime;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to enable Enhanced turn (ETRN) command extension.
    /// By default, this property is true.
    /// </summary>
    [Description("Indicates whether to enable Enhanced turn (ETRN) command extension. By default, this property is true.")]
    [DefaultValue(true)]
    [Category("Features")]
    public bool UseEnhancedTurnCommand {
      get {
        return (_enabledFeatures & SmtpFeatures.EnhancedTurnCommand) != 0;
      }
      set {
        if (value)
          _enabledFeatures |= SmtpFeatures.EnhancedTurnCommand;
        else
          _enabledFeatures &= ~SmtpFeatures.EnhancedTurnCommand;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to enable Enhanced Status Codes extension.
    /// By default, this property is true.
    /// </summary>
    [Description("Indicates whether to enable Enhanced Status Codes extension. By default, this property is true.")]
    [DefaultValue(true)]
    [Category("Features")]
    public bool UseEnhancedStatusCodes {
      get {
        return (_enabledFeatures & SmtpFeatures.EnhancedStatusCodes) != 0;
      }
      set {
        if (value)
          _enabledFeatures |= SmtpFeatures.EnhancedStatusCodes;
        else
          _enabledFeatures &= ~SmtpFeatures.EnhancedStatusCodes;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to enable Delivery Status Notifications extension.
    /// By default, this property is true.
    /// </summary>
    [Description("Indicates whether to enable Delivery Status Notifications extension. By default, this property is true.")]
    [DefaultValue(true)]
    [Category("Features")]
    public bool UseDeliveryStatusNotifications {
      get {
        return (_enabledFeatures & SmtpFeatures.DeliveryStatusNotifications) != 0;
      }
      set {
        if (value)
          _enabledFeatures |= SmtpFeatures.DeliveryStatusNotifications;
        else
          _enabledFeatures &= ~SmtpFeatures.DeliveryStatusNotifications;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to enable Message Size Declaration extension.
    /// By default, this property is true.
    /// </summary>
    [Description("Indicates whether to enable Message Size Declaration extension. By default, this property is true.")]
    [DefaultValue(true)]
    [Category("Features")]
    public bool UseMessageSizeDeclaration {
      get {
        return (_enabledFeatures & SmtpFeatures.MessageSizeDeclaration) != 0;
      }
      set {
        if (value)
          _enabledFeatures |= SmtpFeatures.MessageSizeDeclaration;
        else
          _enabledFeatures &= ~SmtpFeatures.MessageSizeDeclaration;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to enable Chunking extension - Enhanced method of
    /// sending message data.
    /// By default, this property is true.
    /// </summary>
    [Description("Indicates whether to enable Chunking extension - Enhanced method of sending message data. By default, this property is true.")]
    [DefaultValue(true)]
    [Category("Features")]
    public bool UseChunking {
      get {
        return (_enabledFeatures & SmtpFeatures.Chunking) != 0;
      }
      set {
        if (value)
          _enabledFeatures |= SmtpFeatures.Chunking;
        else
          _enabledFeatures &= ~SmtpFeatures.Chunking;
      }
    }

    /// <summary>
    /// Gets supported SMTP features.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SmtpFeatures SupportedFeatures {
      get {
        lock (_syncRoot) {
          CheckConnected();
          return _serverFeatures;
        }
      }
    }

    /// <summary>
    /// Cancels current operation.
    /// </summary>
    public void Cancel() {
      lock (_syncRoot) {
        // Cancel does nothing when no operation is running or a cancel is already pending.
        if (!_busy)
          return;
        if (_cancelled)
          return;
        // The clock is reset once before the flag is set, so AbortTimeout starts from this call.
        ResetTimeout();
        _cancelled = true;
      }
    }
#endregion

    /// <summary>
    /// <para>Starts transmission of email messages queued for delivery to the domain.</para>
    /// </summary>
    /// <param name="nodeName">Message node name.</param>
    public void EnhancedTurn(string nodeName) {
      if (nodeName == null)
        throw new ArgumentNullException("nodeName");
      if (nodeName.Length == 0)
        throw new ArgumentException("String cannot have zero length.", "nodeName");
      // ETRN must be answered with 2xx.
      ExecuteCommand("ETRN "+nodeName);
    }

    #region Synchronous operations.
    /// <summary>
    /// Connects to the SMTP server.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <param name="serverPort">Port number of the server to connect to.</param>
    /// <returns>Welcome message from the SMTP server.</returns>
    public string Connect(string serverName, int serverPort) {
      return ConnectCore(serverName, serverPort, null, SecurityMode.None);
    }

    /// <summary>
    /// Connects to the SMTP server.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <param name="serverPort">Port number of the server to connect to.</param>
    /// <param name="security">Whether and how to use SSL.</param>
    /// <returns>Welcome message from the SMTP server.</returns>
    public string Connect(string serverName, int serverPort, SecurityMode security) {
      // Only this overload wires the certificate events. The two-argument Connect passes no
      // parameters, and implicit TLS then uses fresh defaults.
      TlsParameters parameters = new TlsParameters();
      parameters.CertificateRequiredHandler = new CertificateRequiredHandlerAdapter(this, new CertificateRequiredEventHandler(OnCertificateRequired));
      parameters.CertificateReceivedHandler = new CertificateReceivedHandlerAdapter(this, new CertificateReceivedEventHandler(OnCertificateReceived));
      parameters.TargetHost = serverName;
      return ConnectCore(serverName, serverPort, parameters, security);
    }

    /// <summary>
    /// Connects to the SMTP server on the default port.
    /// </summary>
    /// <param name="serverName">Hostname of the server to connect to.</param>
    /// <returns>Welcome message from the SMTP server.</returns>
    public string Connect(string serverName) {
      return Connect(serverName, DefaultPort);
    }

    /// <summary>
    /// Authenticates the user using the best method supported by the server.
    /// </summary>
    /// <param name="userName">Username.</param>
    /// <param name="password">Password.</param>
    public void Authenticate(string userName, string password) {
      Authenticate(userName, password, MailClientAuthenticationMethod.Auto);
    }

    /// <summary>
    /// Authenticates the current user using the specified integrated method.
    /// </summary>
    /// <param name="method">Authentication method.</param>
    public void Authenticate(MailClientAuthenticationMethod method) {
      switch (method) {
        case MailClientAuthenticationMethod.Auto:
          // Auto without credentials prefers GSSAPI, then NTLM. _authMethods is read before the
          // operation guard is taken.
          if (Array.IndexOf(_authMethods, MailClientAuthenticationMethod.SaslKerberosGssApi, 0, _authMethods.Length) >= 0)
            method = MailClientAuthenticationMethod.SaslKerberosGssApi;
          else if (Array.IndexOf(_authMethods, MailClientAuthenticationMethod.SaslNtlm, 0, _authMethods.Length) >= 0)
            method = MailClientAuthenticationMethod.SaslNtlm;
          else
            throw new SmtpException("None of the supported authentication methods is accepted by the server.", MailClientExceptionStatus.OperationFailure);
          break;
        case MailClientAuthenticationMethod.SaslNtlm:
        case MailClientAuthenticationMethod.SaslKerberosGssApi:
          break;
        default:
          throw new SmtpException(string.Format("You have to specify username and password for '{0}' authentication method.", method), MailClientExceptionStatus.OperationFailure);
      }

      BeginOperation();
      try {
        CheckConnected();
        if (_authenticated)
          throw new System.InvalidOperationException("Already authenticated.");
        if (Array.IndexOf(_authMethods, method, 0, _authMethods.Length) < 0)
          throw new SmtpException(string.Format(CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", method), MailClientExceptionStatus.OperationFailure);
        AuthenticateCore(null, null, method, null);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }

    /// <summary>
    /// Authenticates the user using the specified method.
    /// </summary>
    /// <param name="userName">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="method">Authentication method.</param>
    public void Authenticate(string userName, string password, MailClientAuthenticationMethod method) {
      if (userName == null)
        throw new ArgumentNullException("userName");
      if (userName.Trim().Length == 0)
        throw new ArgumentException("String cannot have zero length.", "userName");
      if (password == null)
        throw new ArgumentNullException("password");
      if (password.Trim().Length == 0)
        throw new ArgumentException("String cannot have zero length.", "password");

      BeginOperation();
      try {
        CheckConnected();
        if (_authenticated)
          throw new System.InvalidOperationException("Already authenticated.");
        // Auto with credentials tries CRAM-MD5, DIGEST-MD5, PLAIN, LOGIN, GSSAPI, then NTLM, using
        // the first one the server advertised.
        if (method == MailClientAuthenticationMethod.Auto) {
          if (Array.IndexOf(_authMethods, MailClientAuthenticationMethod.SaslCramMd5, 0, _authMethods.Length) >= 0) {
            AuthenticateCore(userName, password, MailClientAuthenticationMethod.SaslCramMd5, null);
            return;
          }
          if (Array.IndexOf(_authMethods, MailClientAuthenticationMethod.SaslDigestMd5, 0, _authMethods.Length) >= 0) {
            AuthenticateCore(userName, password, MailClientAuthenticationMethod.SaslDigestMd5, null);
            return;
          }
          if (Array.IndexOf(_authMethods, MailClientAuthenticationMethod.SaslPlain, 0, _authMethods.Length) >= 0) {
            AuthenticateCore(userName, password, MailClientAuthenticationMethod.SaslPlain, null);
            return;
          }
          if (Array.IndexOf(_authMethods, MailClientAuthenticationMethod.SaslLogin, 0, _authMethods.Length) >= 0) {
            AuthenticateCore(userName, password, MailClientAuthenticationMethod.SaslLogin, null);
            return;
          }
          if (Array.IndexOf(_authMethods, MailClientAuthenticationMethod.SaslKerberosGssApi, 0, _authMethods.Length) >= 0) {
            AuthenticateCore(userName, password, MailClientAuthenticationMethod.SaslKerberosGssApi, null);
            return;
          }
          if (Array.IndexOf(_authMethods, MailClientAuthenticationMethod.SaslNtlm, 0, _authMethods.Length) >= 0) {
            AuthenticateCore(userName, password, MailClientAuthenticationMethod.SaslNtlm, null);
            return;
          }
          throw new SmtpException("None of the supported authentication methods is accepted by the server.", MailClientExceptionStatus.OperationFailure);
        }
        // An explicit method must be among those the server advertised.
        if (Array.IndexOf(_authMethods, method, 0, _authMethods.Length) < 0)
          throw new SmtpException(string.Format(CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", method), MailClientExceptionStatus.OperationFailure);
        AuthenticateCore(userName, password, method, null);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }

    /// <summary>
    /// Authenticates the user using the specified SSPI method.
    /// </summary>
    /// <param name="method">The authentication method to be used with the specified credentials.</param>
    /// <param name="targetName">Optional value that contains the Service Principal Name (SPN) of the remote host.</param>
    /// <param name="userName">A string that contains the user name credential to use for authenticating the user to the remote host.</param>
    /// <param name="password">A string that contains the password credential to use for authentication.</param>
    /// <param name="domain">A string that contains the name of the server or domain to use for authentication.</param>
    public void Authenticate(SspiAuthenticationMethod method, string targetName, string userName, string password, string domain) {
      // The enum name is passed as the SSPI package name.
      AuthenticateSspi(SspiCredentials.Create(method.ToString(), targetName, userName, password, domain));
    }

    /// <summary>
    /// Disconnects from the SMTP server.
    /// </summary>
    /// <returns>Bye message from the SMTP server.</returns>
    public string Disconnect() {
      BeginOperation();
      try {
        // Disconnect on a disconnected client returns "" and releases the guard itself, since this
        // path has no finally block.
        if (_state == MailClientState.Disconnected) {
          EndOperation();
          return "";
        }
        try {
          try {
            WriteCommand("QUIT");
            if (_state == MailClientState.Reading) {
              SmtpResponse response = ReadResponseCore(2);
              return response.Description;
            }
          }
          catch (System.InvalidOperationException) { }
          catch (SmtpException) { }
        }
        finally {
          // DoDispose resets state and clears _busy, so no EndOperation is needed on this path.
          DoDispose();
        }
        return "";
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
    }

    /// <summary>
    /// Sends a NOOP command to keep the connection alive.
    /// </summary>
    public void KeepAlive() {
      ExecuteCommand("NOOP");
    }

    /// <summary>
    /// Sends a message.
    /// </summary>
    /// <param name="mail">The MailMessage to send.</param>
    /// <param name="sender">Sender address to use in the envelope instead of value from MailMessage.</param>
    /// <param name="recipients">A comma separated list of recipient addresses to use instead of values from MailMessage.</param>
    public void Send(MailMessage mail, string sender, string recipients) {
      if (mail == null)
        throw new ArgumentNullException("mail");

      BeginOperation();
      try {
        CheckConnected();
        MailAddress from;
        MailAddressCollection to;
        ParseEnvelope(sender, recipients, out from, out to, (_options & SmtpType.AllowNullSender) != 0);
        SendMessageCore(mail.ToMimeMessage(), null, from, to);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }

    /// <summary>
    /// Sends a message.
    /// </summary>
    /// <param name="mail">The MailMessage to send.</param>
    public void Send(MailMessage mail) {
      this.Send(mail, null, null);
    }

    /// <summary>
    /// Sends a simple text message.
    /// </summary>
    /// <param name="from">An RFC 2822 address of the sender.</param>
    /// <param name="to">An RFC 2822 address of the recipient.</param>
    /// <param name="subject">Message subject.</param>
    /// <param name="body">Message body.</param>
    public void Send(string from, string to, string subject, string body) {
      MimeMessageCore message = CreateMessage(from, to, subject, body);
      BeginOperation();
      try {
        CheckConnected();
        SendMessageCore(message, null, null, null);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }

    /// <summary>
    /// Sends a message read from a stream.
    /// </summary>
    /// <param name="input">The stream containing the RFC 2822 formatted message to send.</param>
    public void Send(Stream input) {
      if (input == null)
        throw new ArgumentNullException("input");

      BeginOperation();
      try {
        CheckConnected();
        // In buffered mode the whole message is parsed, so its parts can be re-encoded if the
        // server requires it.
        if ((_options & SmtpType.SendWithNoBuffer) == 0) {
          MimeMessageCore message = new MimeMessageCore();
          message.Options = MimeOptions.Default;
          message.Load(input);
          SendMessageCore(message, null, null, null);
        }
        else {
          // Unbuffered mode parses only the headers, rewinds, then sends the original bytes, so
          // the stream must be seekable.
          if (!input.CanSeek)
            throw new System.InvalidOperationException("MIME message stream is not seekable.");
          long position = input.Position;
          MimeMessageCore message = new MimeMessageCore();
          message.Options = MimeOptions.HeadersOnly | MimeOptions.PreserveSource;
          message.Load(input);
          // The stream goes back to where the caller left it, not to its start.
          input.Seek(position, SeekOrigin.Begin);
          SendMessageCore(message, input, null, null);
        }
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }

    /// <summary>
    /// Sends a message read from a file.
    /// </summary>
    /// <param name="fileName">The file to open containing the RFC 2822 formatted message to send.</param>
    public void Send(string fileName) {
      if (fileName == null)
        throw new ArgumentNullException("fileName");
      if (fileName.Length == 0)
        throw new ArgumentException("Path cannot be empty.", "fileName");

      Stream input;
      try {
        CheckConnected();
        // The file is opened before the operation guard is taken, and it is closed even when
        // sending fails.
        input = File.OpenRead(fileName);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      try {
        this.Send(input);
      }
      finally {
        input.Close();
      }
    }

    /// <summary>
    /// Sends a command to the server.
    /// </summary>
    /// <param name="command">Command to send.</param>
    public void SendCommand(string command) {
      if (command == null)
        throw new ArgumentNullException("command");
      if (command.Length == 0)
        throw new ArgumentException("Command has zero length.", "command");

      BeginOperation();
      try {
        CheckConnected();
        // Only the command is written. The caller must read the reply with ReadResponse before the
        // next command, or the state check refuses to send.
        WriteCommand(command);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }

    /// <summary>
    /// Reads a response from the server.
    /// </summary>
    /// <returns>Response from the server.</returns>
    public SmtpResponse ReadResponse() {
      BeginOperation();
      try {
        CheckConnected();
        return ReadResponseCore(0);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }

    /// <summary>
    /// Verifies a recipient's mailbox.
    /// </summary>
    /// <param name="to">Email address of the recipient to verify.</param>
    /// <returns>Result of verification.</returns>
    public SmtpResponse Verify(string to) {
      if (to == null)
        throw new ArgumentNullException("to");
      if (to.Length == 0)
        throw new ArgumentException("String cannot have zero length.", "to");

      int firstAt = to.IndexOf('@');
      int lastAt = to.LastIndexOf('@');
      // More than one '@' is rejected before parsing.
      if (firstAt != lastAt)
        throw new ArgumentException("A specified mailbox is invalid.", "to");

      MailAddress address;
      try {
        address = new MailAddress(to);
      }
      catch (MimeException e) {
        throw new ArgumentException("A specified mailbox is invalid.", "to", e);
      }

      string host = address.Host;
      string user = address.User;
      if (host.Length == 0 || user.Length == 0)
        throw new ArgumentException("A specified mailbox is invalid.", "to");

      // Host names may contain only ASCII letters, digits, '-' and '.'.
      for (int i = 0; i < host.Length; i++) {
        char c = host[i];
        if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
          continue;
        if (c == '-' || c == '.')
          continue;
        throw new ArgumentException("A specified mailbox is invalid.", "to");
      }

      for (int i = 0; i < user.Length; i++) {
        char c = user[i];
        // The local part must be printable ASCII without '@'.
        if (c < ' ' || c >= 127 || c == '@')
          throw new ArgumentException("A specified mailbox is invalid.", "to");
      }

      BeginOperation();
      try {
        CheckConnected();
        WriteCommand("VRFY <"+address.Address+">");
        // Any reply group is returned, so a refusal or a "cannot verify" reply comes back as a
        // result rather than an exception.
        return ReadResponseCore(0);
      }
      catch (Exception e) {
        HandleException(e);
        throw;
      }
      finally {
        EndOperation();
      }
    }

    /// <summary>
    /// Sends a message using the specified configuration.
    /// </summary>
    /// <param name="message">The MailMessage to send.</param>
    /// <param name="configuration">Server and sending options.</param>
    public static void Send(MailMessage message, SmtpSendOptions configuration) {
      if (message == null)
        throw new ArgumentNullException("message");
      SendInternal(message.ToMimeMessage(), configuration);
    }

    /// <summary>
    /// Sends a message read from a file using the specified configuration.
    /// </summary>
    /// <param name="fileName">The file containing the RFC 2822 formatted message to send.</param>
    /// <param name="configuration">Server and sending options.</param>
    public static void Send(string fileName, SmtpSendOptions configuration) {
      if (fileName == null)
        throw new ArgumentNullException("fileName");
      if (fileName.Length == 0)
        throw new ArgumentException("Path cannot be empty.", "fileName");

      MimeMessageCore message = new MimeMessageCore();
      message.Options = MimeOptions.Default;
      message.Load(fileName);
      SendInternal(message, configuration);
    }

    /// <summary>
    /// Sends a message directly to the mail servers of the recipients' domains.
    /// </summary>
    /// <param name="message">The MailMessage to send.</param>
    /// <returns>Recipients that were rejected.</returns>
    public static SmtpRejectedRecipient[] SendDirect(MailMessage message) {
      if (message == null)
        throw new ArgumentNullException("message");
      return SendDirectInternal(message.ToMimeMessage());
    }

    /// <summary>
    /// Writes a message to the specified IIS pickup directory.
    /// </summary>
    /// <param name="message">The MailMessage to send.</param>
    /// <param name="pickupDirectory">Pickup directory path.</param>
    public static void IisSend(MailMessage message, string pickupDirectory) {
      PickupDirectory.Write(message, pickupDirectory);
    }

    /// <summary>
    /// Writes a message to the IIS pickup directory.
    /// </summary>
    /// <param name="message">The MailMessage to send.</param>
    public static void IisSend(MailMessage message) {
      PickupDirectory.Write(message);
    }
    #endregion

    #region Support routines.
    /// <summary>
    /// Returns SMTP servers responsible for a domain based on the domain's MX record.
    /// </summary>
    /// <param name="domain">Domain to look up.</param>
    /// <returns>Array of SMTP servers.</returns>
    public static string[] ResolveDomainMx(string domain) {
      IPEndPoint dnsServer;
      // An MX lookup is made only when ResolveEndPoint returns null for the domain itself. It asks
      // the first DNS server the system reports and waits up to 10 s (10*1000 ms).
      if ((dnsServer = SocketChannel.ResolveEndPoint(domain, DefaultPort)) == null) {
        string[] dnsServers;
        // Get DNS servers.
        try {
          dnsServers = GetDnsServers();
        } catch (Exception e) {
          throw new SmtpException("Unable to determine DNS servers.", e, MailClientExceptionStatus.UnknownHost);
        }

        if (dnsServers.Length > 0) {
          if ((dnsServer = SocketChannel.ResolveEndPoint(dnsServers[0], DefaultPort)) != null) {
            string[] hosts = MxResolver.Resolve(dnsServer.Address, domain, 10*1000);
            // An empty MX answer falls through to the host lookup below.
            if (hosts.Length > 0)
              return hosts;
          }
        }
      }

      IPHostEntry host;
      try {
        host = Dns.GetHostEntry(domain);
      }
      catch (SocketException e) {
        switch (e.ErrorCode) {
          case 10109:  // WSATYPE_NOT_FOUND
          case 11001:  // Host not found.
          case 11004:  // Valid name, no data record of requested type.
            // To behave like DIG - return empty array.
            return new string[0];
          default:
            throw new SmtpException(ProxySocketException.GetSocketExceptionMessage(e), e, MailClientExceptionStatus.UnknownHost);
        }
      }

      // Is there one ?
      if ((dnsServer = SocketChannel.ResolveEndPoint(host, DefaultPort)) == null)
        return new string[0];
      
      return new string[] {domain};
    }
    #endregion
    #endregion
  }
}
