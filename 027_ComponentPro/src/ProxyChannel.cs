using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ComponentPro.Net;

/// <summary>
/// Base of the proxy channels (direct, SOCKS4/4a, SOCKS5, HTTP CONNECT): holds the proxy settings
/// and the inner socket, and runs one Begin/End operation at a time.
/// </summary>
internal abstract class ProxyChannel
{
    private Socket innerSocket;
    private OperationResult currentResult;
    private int timeout = int.MaxValue;
    private int sendBufferSize = 8192;
    private int receiveBufferSize = 8192;

    public string ProxyHost;                  // proxy host
    public int ProxyPort;                     // proxy port
    public string UserName = string.Empty;   // user name
    public string Password = string.Empty;
    public string Domain;
    public ProxyHttpConnectAuthMethod AuthenticationMethod;
    public Encoding TextEncoding = Encoding.Default;
    public PortRange LocalPortRange = PortRange.Any;

    /// <summary>
    /// Creates the channel for the proxy type; a bypassed destination gets a direct channel.
    /// </summary>
    public static ProxyChannel Create(WebProxyEx proxy, int timeout, bool bypassed)
    {
        ProxyChannel channel;
        switch (bypassed ? ProxyType.None : proxy.ProxyType)
        {
            case ProxyType.None: channel = new DirectProxySocket(); break;
            case ProxyType.Socks4: channel = new Socks4ProxySocket(); break;
            case ProxyType.Socks4A: channel = new Socks4aProxySocket(); break;
            case ProxyType.Socks5: channel = new Socks5ProxySocket(); break;
            case ProxyType.HttpConnect: channel = new HttpConnectProxySocket(); break;
            default: throw new ProxySocketException(ProxyMessages.UnsupportedProtocol, ProxySocketExceptionStatus.UnknownError);
        }
        channel.ProxyHost = proxy.Server;
        channel.ProxyPort = proxy.Port;
        channel.UserName = proxy.UserName ?? string.Empty;
        channel.Password = proxy.Password ?? string.Empty;
        channel.Domain = proxy.Domain;
        channel.AuthenticationMethod = proxy.AuthenticationMethod;
        if (proxy.Encoding != null)
            channel.TextEncoding = proxy.Encoding;
        if (proxy.LocalPortRange != null)
            channel.LocalPortRange = proxy.LocalPortRange;
        channel.Timeout = timeout;
        return channel;
    }

    public Socket InnerSocket
    {
        get { return innerSocket; }
    }

    /// <summary>
    /// Reads exactly count bytes of the proxy's reply; a proxy that closes before the reply is whole fails the read.
    /// </summary>
    protected void ReceiveExact(byte[] buffer, int offset, int count)
    {
        while (count > 0)
        {
            innerSocket.Poll(-1, SelectMode.SelectRead);
            int received = innerSocket.Receive(buffer, offset, count, SocketFlags.None);
            if (received == 0)
                throw new SocketException((int)SocketError.ConnectionReset);
            offset += received;
            count -= received;
        }
    }

    public int Available
    {
        get { return innerSocket == null ? 0 : innerSocket.Available; }
    }

    public int Timeout
    {
        get { return timeout; }
        set
        {
            timeout = value;
            if (innerSocket != null)
                ApplyTimeout(innerSocket);
        }
    }

    public int SendBufferSize
    {
        get { return sendBufferSize; }
        set { sendBufferSize = value; }
    }

    public int ReceiveBufferSize
    {
        get { return receiveBufferSize; }
        set { receiveBufferSize = value; }
    }

    public IAsyncResult CurrentResult
    {
        get { return currentResult; }
    }

    private void ApplyTimeout(Socket socket)
    {
        int value = (timeout <= 0 || timeout == int.MaxValue) ? 0 : timeout;
        socket.SendTimeout = value;
        socket.ReceiveTimeout = value;
    }

    public static Socket CreateSocket(AddressFamily family)
    {
        return new Socket(family, SocketType.Stream, ProtocolType.Tcp);
    }

    public void AttachSocket(Socket socket)
    {
        AttachSocket(socket, false);
    }

    /// <summary>
    /// Takes the socket as the inner socket; a new outgoing socket is bound within the local port range.
    /// </summary>
    public void AttachSocket(Socket socket, bool bind)
    {
        innerSocket = socket;
        socket.SendBufferSize = sendBufferSize;
        socket.ReceiveBufferSize = receiveBufferSize;
        ApplyTimeout(socket);
        if (bind && !LocalPortRange.IsAny)
            LocalPortRange.Bind(socket, socket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any);
    }

    public abstract IAsyncResult BeginConnect(string host, int port, AsyncCallback callback, object state);
    public abstract IAsyncResult BeginConnect(IPEndPoint remoteEndPoint, AsyncCallback callback, object state);
    public abstract IAsyncResult BeginListen(ProxyChannel controlSocket, AsyncCallback callback, object state);
    public abstract IAsyncResult BeginAccept(AsyncCallback callback, object state);

    public virtual void EndConnect(IAsyncResult asyncResult)
    {
        EndOperation(asyncResult, "Connect");
    }

    public virtual IPEndPoint EndListen(IAsyncResult asyncResult)
    {
        return EndOperation(asyncResult, "Listen").BoundEndPoint;
    }

    public virtual void EndAccept(IAsyncResult asyncResult)
    {
        EndOperation(asyncResult, "Accept");
    }

    public virtual void Close()
    {
        if (innerSocket != null)
        {
            innerSocket.Close();
            innerSocket = null;
        }
    }

    /// <summary>
    /// Starts an operation: its result is returned by CurrentResult until the next one starts.
    /// </summary>
    protected void StartOperation(string methodName, AsyncCallback callback, object state)
    {
        currentResult = new OperationResult(methodName, callback, state);
    }

    protected void SetError(Exception error)
    {
        currentResult.Error = error;
    }

    protected void SetBoundEndPoint(IPEndPoint boundEndPoint)
    {
        currentResult.BoundEndPoint = boundEndPoint;
    }

    protected void CompleteOperation()
    {
        currentResult.Complete();
    }

    protected Exception WrapError(Exception error)
    {
        if (error is ProxySocketException)
            return error;
        SocketException socketError = error as SocketException;
        if (socketError != null)
            return new ProxySocketException(socketError);
        return new ProxySocketException(error.Message, ProxySocketExceptionStatus.UnknownError, error);
    }

    /// <summary>
    /// Waits for the operation within the timeout.
    /// </summary>
    protected void WaitForOperation(IAsyncResult asyncResult)
    {
        int wait = (timeout <= 0 || timeout == int.MaxValue) ? System.Threading.Timeout.Infinite : timeout;
        if (!asyncResult.IsCompleted && !asyncResult.AsyncWaitHandle.WaitOne(wait, false))
        {
            Close();
            throw new ProxySocketException(ProxyMessages.OperationTimedOut, ProxySocketExceptionStatus.Timeout);
        }
    }

    private OperationResult EndOperation(IAsyncResult asyncResult, string methodName)
    {
        OperationResult result = asyncResult as OperationResult;
        if (result == null || result.MethodName != methodName)
            throw new ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", methodName), "asyncResult");
        WaitForOperation(result);
        if (result.Error != null)
            throw WrapError(result.Error);
        return result;
    }

    private sealed class OperationResult : IAsyncResult
    {
        private readonly AsyncCallback callback;
        private readonly object state;
        private readonly ManualResetEvent waitHandle = new ManualResetEvent(false);
        private volatile bool completed;

        public readonly string MethodName;
        public Exception Error;
        public IPEndPoint BoundEndPoint;

        public OperationResult(string methodName, AsyncCallback callback, object state)
        {
            MethodName = methodName;
            this.callback = callback;
            this.state = state;
        }

        public void Complete()
        {
            completed = true;
            waitHandle.Set();
            if (callback != null)
                callback(this);
        }

        public object AsyncState { get { return state; } }
        public WaitHandle AsyncWaitHandle { get { return waitHandle; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get { return completed; } }
    }
}
