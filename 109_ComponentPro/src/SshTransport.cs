/*
 * Drives one SSH connection over a socket, for either the server or the client side. It owns the
 * receive and send buffers, the packet cipher and compression objects, the sequence counters, both
 * versions and KEXINIT messages, and the current authentication and service objects. Start calls
 * SendVersion, arms a once-a-minute timer and begins reading. ReceiveAtLeast collects bytes from
 * the socket and hands processing to the thread pool. ProcessPacket routes each packet by its
 * message number to transport handling, the key exchange negotiator, the authentication object or
 * the running service, and rewraps handler errors with the packet's name. Start, Close and Dispose
 * take syncRoot.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using ComponentPro.Diagnostics;
using System.Net;

internal abstract partial class SshTransport : IDisposable, IClientConnection
{
  private EventHandler firstEventHandlers;
  private EventHandler secondEventHandlers;
  private readonly SshDataBuffer sendBuffer;
  private readonly EndPoint remoteEndPoint;
  private readonly int index;
  /// <summary>
  /// Holds Environment.TickCount from construction and from the start of every ProcessPacket call.
  /// </summary>
  private int lastActivityTicks;
  private bool booleanOption;
  private KexInitPayloadPacket serverKexInit;
  private byte[] sessionId;
  private int inboundSequence;
  private int outboundSequence;
  private KexInitPayloadPacket clientKexInit;
  private byte[] serverVersion;
  private byte[] clientVersion;
  private string versionText;
  private ICompressor decompressor;
  private ICompressor compressor;
  private int settingA;
  private int settingB;
  private int settingC;
  private AuthSubsystemBase authentication;
  private SshService service;
  private SshTransport.TransportState sessionState;
  private KeyExchangeNegotiator keyExchange;
  private Thread processingThread;
  private long transferredBytes;
  private readonly ConnectionSocket connection;
  private string sessionName;
  private readonly object syncRoot;
  private readonly SshDataBuffer receiveBuffer;
  private IncomingPacketCipher inboundCipher;
  private readonly ConnectionSide kind;
  private SessionStatus connectionState;
  private OutgoingPacketCipher outboundCipher;
  private readonly DateTime startTime;
  private readonly EndPoint localEndPoint;
  private readonly int option;
  private readonly CryptoContext cryptoContext;
  private readonly System.Threading.Timer timer;
  private readonly Type sessionType;
  private EventHandler<ValueEventArgs<Exception>> errorHandlers;
  private object userState;

  internal object qv;

  internal XTrace qw;

  private int maxSessionDuration;

  private long maxSessionTransferredBytes;

  internal abstract AuthSubsystemBase CreateAuthentication();

  internal abstract KeyExchange CreateKeyExchange(string algorithm, string hostKeyAlgorithm);

  internal abstract KeyExchangeNegotiator CreateNegotiator();

  internal SshTransport(Socket socket, Type type, int optionValue, int sessionIndex, ConnectionSide sessionKind)
  {
    if (socket == null) {
      throw new ArgumentNullException("socket");
    }
    if (sessionKind != ConnectionSide.Server && sessionKind != ConnectionSide.Client) {
      throw new ArgumentOutOfRangeException("kind");
    }
    syncRoot = new object();
    // Stored in UTC and returned by ConnectedTime.
    startTime = DateTime.Now.ToUniversalTime();
    lastActivityTicks = Environment.TickCount;
    connection = new ConnectionSocket(socket);
    sessionType = type;
    option = optionValue;
    kind = sessionKind;
    localEndPoint = connection.LocalEndPoint;
    remoteEndPoint = connection.RemoteEndPoint;
    index = sessionIndex;
    receiveBuffer = new SshDataBuffer();
    inboundCipher = new IncomingPacketCipher();
    sendBuffer = new SshDataBuffer();
    outboundCipher = new OutgoingPacketCipher();
    cryptoContext = new CryptoContext(null);
    // The timer is created disabled (due time -1); only Start arms it, setting both due time and
    // period to 60000 ms.
    timer = new System.Threading.Timer(new TimerCallback(CheckLimits), null, -1, 60000);
    connectionState = SessionStatus.Initializing;
  }

  private void BeginKeyExchange()
  {
    SendKexInit();
    // This side's KEXINIT is sent before the negotiator is given both versions and both KEXINIT
    // messages.
    keyExchange.Negotiate(clientVersion, serverVersion, clientKexInit, serverKexInit);
  }

  private bool ProcessPacket(int offset, int length)
  {
    lastActivityTicks = Environment.TickCount;
    // The buffer's count and position are saved so the finally block can restore Count and move
    // the read cursor offset bytes past the starting position. This happens however much of the
    // packet a handler read, and even if it threw.
    int savedCount = receiveBuffer.Count;
    int savedIndex = receiveBuffer.Index + offset;
    // The first five bytes are stepped over and Count is cut to the index plus length, so the
    // decompressor and handlers see only this packet's payload and cannot read into what follows.
    receiveBuffer.Skip(5);
    receiveBuffer.Count = receiveBuffer.Index + length;
    SshDataBuffer payload;
    if (decompressor != null) {
      try {
        payload = decompressor.Decompress(receiveBuffer);
      }
      catch (Exception ex) {
        throw new SshServerKeyExchangeException(true, DisconnectReason.CompressionError, "Error while decompressing data packet.", ex);
      }
    }
    else {
      payload = receiveBuffer;
    }
    // The first payload byte is the message number.
    SshMessageType packetType = (SshMessageType) payload.ReadByte();
    switch (packetType) {
    case SshMessageType.Disconnect:
      // A disconnect message marks the connection as closing and is then still dispatched below
      // like any other transport message; an ignore message also falls through to dispatch.
      connectionState = SessionStatus.Closing;
      sessionState = SshTransport.TransportState.e;
      break;
    case SshMessageType.Ignore:
      break;
    }
    // Messages are routed in bands of ten: 0 to 29 go to transport handling, 30 to 49 to key
    // exchange, 50 to 79 to authentication, and 80 to 255 to the service. For example, message 52
    // gives 52 / 10 = 5 and goes to authentication.
    int packetGroup = (int) packetType / 10;
    // The handling thread is recorded for the duration of dispatch and cleared in the finally
    // block.
    processingThread = System.Threading.Thread.CurrentThread;
    bool result;
    try
    {
      switch (packetGroup)
      {
      case 0:
      case 1:
      case 2:
        result = HandleTransportMessage(packetType, payload);
        break;
      case 3:
      case 4:
        if (keyExchange == null)
        {
          throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "No negotiation in progress.");
        }
        keyExchange.HandlePacket(packetType, payload);
        result = true;
        break;
      case 5:
      case 6:
      case 7:
        if (authentication == null)
        {
          throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "No authentication in progress.");
        }
        if (keyExchange != null)
        {
          throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Authentication protocol packet received while negotiation was in progress.");
        }
        // A false return from the authentication object means it is finished, so the requested
        // service is started.
        if (!authentication.HandlePacket(packetType, payload))
        {
          StartService();
        }
        result = true;
        break;
      default:
        if (service == null)
        {
          throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "No service started yet.");
        }
        service.HandleMessage(packetType, payload);
        result = true;
        break;
      }
    }
    catch (Exception ex)
    {
      // Plain exceptions become protocol errors naming the packet, such as "Error while processing
      // packet SSH_MSG_CHANNEL_DATA.". SSH exceptions whose flag is set are rethrown as a copy.
      // Other SSH exceptions keep their status, and the packet text is put in front of their
      // message.
      string message = string.Format("Error while processing packet {0}.", GetPacketName(packetType));
      SshServerKeyExchangeException sshError = ex as SshServerKeyExchangeException;
      if (sshError == null)
      {
        throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, message, ex);
      }
      if (sshError.get_CproBoolean())
      {
        throw new SshServerKeyExchangeException(sshError);
      }
      throw new SshServerKeyExchangeException(false, sshError.Status, message + " " + sshError.Message, sshError);
    }
    finally
    {
      processingThread = null;
      receiveBuffer.Count = savedCount;
      receiveBuffer.Index = savedIndex;
    }
    return result;
  }

  private void ReceiveAtLeast(int required)
  {
    ReceiveContext context = new ReceiveContext();
    context.required = required;
    context.owner = this;
    context.count = receiveBuffer.Count;
    context.index = receiveBuffer.Index;
    // Enough unread bytes are already buffered, so no socket read is made and processing continues
    // on a thread pool thread.
    if (context.count - context.index >= context.required) {
      ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessOnThreadPool));
      return;
    }
    // Before reading, consumed space is reclaimed: a fully read buffer is cleared, and once more
    // than 36000 bytes have been consumed they are discarded from the front. With count 40000,
    // index 38000 and 5000 required, 38000 bytes are dropped, leaving count 2000 and index 0.
    if (context.index > 0) {
      if (context.count == context.index) {
        receiveBuffer.Clear();
        context.count = 0;
        context.index = 0;
      }
      else if (context.index > 36000) {
        receiveBuffer.DiscardFront(context.index);
        context.count = receiveBuffer.Count;
        context.index = 0;
      }
    }
    // Capacity must cover the read position plus the required amount. The receive then fills all
    // free space after the existing data, and the context carries the compacted index and count to
    // OnReceived.
    receiveBuffer.EnsureCapacity(context.index + context.required);
    byte[] data = receiveBuffer.GetBuffer();
    connection.Receive(data, context.count, data.Length - context.count, new Action<SocketException, int>(context.OnReceived));
  }

  private void ProcessOnThreadPool(object state)
  {
    // Exceptions are passed to Fail instead of escaping the pool thread.
    try {
      ProcessReceived();
    }
    catch (Exception ex) {
      Fail(ex);
    }
  }

  private static string GetPacketName(SshMessageType packetType)
  {
    switch (packetType) {
    case SshMessageType.Disconnect:
      return "SSH_MSG_DISCONNECT";
    case SshMessageType.Ignore:
      return "SSH_MSG_IGNORE";
    case SshMessageType.Unimplemented:
      return "SSH_MSG_UNIMPLEMENTED";
    case SshMessageType.Debug:
      return "SSH_MSG_DEBUG";
    case SshMessageType.ServiceRequest:
      return "SSH_MSG_SERVICE_REQUEST";
    case SshMessageType.ServiceAccept:
      return "SSH_MSG_SERVICE_ACCEPT";
    case SshMessageType.KexInit:
      return "SSH_MSG_KEXINIT";
    case SshMessageType.NewKeys:
      return "SSH_MSG_NEWKEYS";
    case SshMessageType.KexDhInit:
      return "SSH_MSG_KEXDH_INIT";
    case SshMessageType.KexDhReply:
      return "SSH_MSG_KEXDH_REPLY";
    case SshMessageType.UserAuthRequest:
      return "SSH_MSG_USERAUTH_REQUEST";
    case SshMessageType.UserAuthFailure:
      return "SSH_MSG_USERAUTH_FAILURE";
    case SshMessageType.UserAuthSuccess:
      return "SSH_MSG_USERAUTH_SUCCESS";
    case SshMessageType.UserAuthBanner:
      return "SSH_MSG_USERAUTH_BANNER";
    case SshMessageType.UserAuthInfoResponse:
      return "SSH_MSG_USERAUTH_INFO_RESPONSE";
    case SshMessageType.GlobalRequest:
      return "SSH_MSG_GLOBAL_REQUEST";
    case SshMessageType.RequestSuccess:
      return "SSH_MSG_REQUEST_SUCCESS";
    case SshMessageType.RequestFailure:
      return "SSH_MSG_REQUEST_FAILURE";
    case SshMessageType.ChannelOpen:
      return "SSH_MSG_CHANNEL_OPEN";
    case SshMessageType.ChannelOpenConfirmation:
      return "SSH_MSG_CHANNEL_OPEN_CONFIRMATION";
    case SshMessageType.ChannelOpenFailure:
      return "SSH_MSG_CHANNEL_OPEN_FAILURE";
    case SshMessageType.ChannelWindowAdjust:
      return "SSH_MSG_CHANNEL_WINDOW_ADJUST";
    case SshMessageType.ChannelData:
      return "SSH_MSG_CHANNEL_DATA";
    case SshMessageType.ChannelExtendedData:
      return "SSH_MSG_CHANNEL_EXTENDED_DATA";
    case SshMessageType.ChannelEof:
      return "SSH_MSG_CHANNEL_EOF";
    case SshMessageType.ChannelClose:
      return "SSH_MSG_CHANNEL_CLOSE";
    case SshMessageType.ChannelRequest:
      return "SSH_MSG_CHANNEL_REQUEST";
    case SshMessageType.ChannelSuccess:
      return "SSH_MSG_CHANNEL_SUCCESS";
    case SshMessageType.ChannelFailure:
      return "SSH_MSG_CHANNEL_FAILURE";
    }
    // Message numbers without a name fall back to a numbered one; for example 200 gives
    // "SSH_MSG_PACKET200".
    return "SSH_MSG_PACKET" + (int) packetType;
  }

  public void Dispose()
  {
    lock (syncRoot) {
      connectionState = SessionStatus.Closed;
      sessionState = SshTransport.TransportState.f;
      // The state fields are set before closing, and an ObjectDisposedException from Close is
      // ignored.
      try {
        connection.Close();
      }
      catch (ObjectDisposedException) {
      }
    }
  }

  public void Start()
  {
    object obj = syncRoot;
    lock (obj) {
      // Only a session still in its initial state can be started. The check is made under
      // syncRoot, but the startup steps below run outside it.
      if (sessionState != SshTransport.TransportState.a) {
        throw new InvalidOperationException("Session has already been started.");
      }
    }
    try {
      SendVersion();
      sessionState = SshTransport.TransportState.b;
      timer.Change(60000, 60000);
      ReceiveAtLeast(1);
    }
    catch (Exception ex) {
      connectionState = SessionStatus.Closed;
      sessionState = SshTransport.TransportState.f;
      connection.Close();
      timer.Dispose();
      if (ex as SocketException != null) {
        throw;
      }
      throw new SshServerKeyExchangeException(false, DisconnectReason.ByApplication, "Session initialization failure.", ex);
    }
  }

  public void Close()
  {
    object obj = syncRoot;
    lock (obj) {
      Disconnect("Session closed.", DisconnectReason.ByApplication);
    }
  }

  IChannelInfo[] IClientConnection.GetChannels()
  {
    // Before a service is running there are no channels, so an empty array is returned.
    if (service == null) {
      return new IChannelInfo[0];
    }
    return service.GetChannels();
  }
  
  public bool get_CproBoolean1()
  {
    return booleanOption;
  }
  
  public void set_CproBoolean1(bool value)
  {
    booleanOption = value;
  }
  
  public byte[] GetSessionId()
  {
    return sessionId;
  }

  SessionStatus IClientConnection.State {
    get {
      return connectionState;
    }
  }

  DateTime IClientConnection.ConnectedTime {
    get {
      return startTime;
    }
  }
  
  public int get_CproInt322()
  {
    return settingA;
  }
  
  public void set_CproInt322(int value)
  {
    settingA = value;
  }
  
  public int get_CproInt324()
  {
    return settingB;
  }
  
  public void set_CproInt324(int value)
  {
    settingB = value;
  }
  
  public int get_CproInt326()
  {
    return settingC;
  }
  
  public void set_CproInt326(int value)
  {
    settingC = value;
  }

  object IClientConnection.UserContext {
    get {
      // A user context is available only when the running service is a ConnectionService;
      // otherwise null is returned.
      ConnectionService connectionService = service as ConnectionService;
      if (connectionService == null) {
        return null;
      }
      return connectionService.GetUserContext();
    }
  }

  public object UserState {
    get {
      return userState;
    }

    set {
      userState = value;
    }
  }
  
  internal ConnectionSocket GetConnection()
  {
    return connection;
  }

  public string UserName {
    get {
      return sessionName;
    }
  }
  
  public string get_CproString2()
  {
    return versionText;
  }
  
  public void set_CproString2(string value)
  {
    versionText = value;
  }

  EndPoint IClientConnection.EndPoint {
    get {
      return remoteEndPoint;
    }
  }

  public int Index {
    get {
      return index;
    }
  }
  
  public int get_MaxSessionDuration()
  {
    return maxSessionDuration;
  }
  
  public void set_MaxSessionDuration(int value)
  {
    maxSessionDuration = value;
  }
  
  public long get_MaxSessionTransferredBytes()
  {
    return maxSessionTransferredBytes;
  }
  
  public void set_MaxSessionTransferredBytes(long value)
  {
    maxSessionTransferredBytes = value;
  }
  
  /// <summary>
  /// Adds the handler with a lock-free retry loop: the combined delegate is stored only if the
  /// field still holds the value it was built from, and otherwise the loop retries with the newer
  /// value. The other add and remove methods below follow the same pattern.
  /// </summary>
  public void add_Event_0(EventHandler value)
  {
    EventHandler current = firstEventHandlers;
    EventHandler original;
    do {
      original = current;
      EventHandler combined = (EventHandler)Delegate.Combine(original, value);
      current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref firstEventHandlers, combined, original);
    } while (current != original);
  }
  
  public void remove_Event_0(EventHandler value)
  {
    EventHandler current = firstEventHandlers;
    EventHandler original;
    do {
      original = current;
      EventHandler remaining = (EventHandler)Delegate.Remove(original, value);
      current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref firstEventHandlers, remaining, original);
    } while (current != original);
  }
  
  public void add_Event_1(EventHandler value)
  {
    EventHandler current = secondEventHandlers;
    EventHandler original;
    do {
      original = current;
      EventHandler combined = (EventHandler)Delegate.Combine(original, value);
      current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref secondEventHandlers, combined, original);
    } while (current != original);
  }
  
  public void remove_Event_1(EventHandler value)
  {
    EventHandler current = secondEventHandlers;
    EventHandler original;
    do {
      original = current;
      EventHandler remaining = (EventHandler)Delegate.Remove(original, value);
      current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref secondEventHandlers, remaining, original);
    } while (current != original);
  }
  
  public void add_OnError(EventHandler<ValueEventArgs<Exception>> value)
  {
    EventHandler<ValueEventArgs<Exception>> current = errorHandlers;
    EventHandler<ValueEventArgs<Exception>> original;
    do {
      original = current;
      EventHandler<ValueEventArgs<Exception>> combined = (EventHandler<ValueEventArgs<Exception>>)Delegate.Combine(original, value);
      current = System.Threading.Interlocked.CompareExchange<EventHandler<ValueEventArgs<Exception>>>(ref errorHandlers, combined, original);
    } while (current != original);
  }
  
  public void remove_OnError(EventHandler<ValueEventArgs<Exception>> value)
  {
    EventHandler<ValueEventArgs<Exception>> current = errorHandlers;
    EventHandler<ValueEventArgs<Exception>> original;
    do {
      original = current;
      EventHandler<ValueEventArgs<Exception>> remaining = (EventHandler<ValueEventArgs<Exception>>)Delegate.Remove(original, value);
      current = System.Threading.Interlocked.CompareExchange<EventHandler<ValueEventArgs<Exception>>>(ref errorHandlers, remaining, original);
    } while (current != original);
  }

  /// <summary>
  /// Captures the buffer count, position and required amount at the moment the receive is issued,
  /// so the completion callback reports them together with the bytes received and any socket error.
  /// </summary>
  private sealed class ReceiveContext
  {
    public int required;
    public SshTransport owner;
    public int count;
    public int index;

    public void OnReceived(SocketException error, int received)
    {
      owner.OnReceived(index, count, required, received, error);
    }
  }

  internal enum TransportState {
    a,

    b,

    c,

    d,

    e,

    f
  }
}
