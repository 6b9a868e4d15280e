using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ComponentPro.Net;

/// <summary>
/// HTTP proxy channel: tunnels the connection with a CONNECT request (Basic credentials when a user
/// name is set). Listen and Accept are not available through an HTTP proxy.
/// </summary>
internal class HttpConnectProxySocket : ProxyChannel
{
    public override IAsyncResult BeginConnect(string host, int port, AsyncCallback callback, object state)
    {
        StartOperation("Connect", callback, state);
        ThreadPool.QueueUserWorkItem(delegate { Run(ProxySocket.ToAsciiHostName(host), port); });
        return CurrentResult;
    }

    public override IAsyncResult BeginConnect(IPEndPoint remoteEndPoint, AsyncCallback callback, object state)
    {
        string host = remoteEndPoint.AddressFamily == AddressFamily.InterNetworkV6 ? "[" + remoteEndPoint.Address + "]" : remoteEndPoint.Address.ToString();
        StartOperation("Connect", callback, state);
        ThreadPool.QueueUserWorkItem(delegate { Run(host, remoteEndPoint.Port); });
        return CurrentResult;
    }

    public override IAsyncResult BeginListen(ProxyChannel controlSocket, AsyncCallback callback, object state)
    {
        throw new NotSupportedException(ProxyMessages.NotSupportedByHttpProxy);
    }

    public override IAsyncResult BeginAccept(AsyncCallback callback, object state)
    {
        throw new NotSupportedException(ProxyMessages.NotSupportedByHttpProxy);
    }

    private void Run(string host, int port)
    {
        try
        {
            IPEndPoint proxyEndPoint = ProxySocket.GetEndPoint(ProxyHost, ProxyPort);
            if (proxyEndPoint == null)
            {
                IPHostEntry hostEntry;
                try
                {
                    hostEntry = Dns.GetHostEntry(ProxySocket.ToAsciiHostName(ProxyHost));
                }
                catch (SocketException ex)
                {
                    throw new ProxySocketException(ProxyMessages.UnableToResolveHostName, ProxySocketExceptionStatus.UnknownProxyHost, ex);
                }
                proxyEndPoint = ProxySocket.GetEndPoint(hostEntry, ProxyPort);
            }
            AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
            try
            {
                InnerSocket.Connect(proxyEndPoint);
            }
            catch (Exception ex)
            {
                throw new ProxySocketException(ex.Message, ProxySocketExceptionStatus.ConnectionFailed, ex);
            }
            SendRequest(host + ":" + port.ToString(CultureInfo.InvariantCulture));
            ReadResponse();
        }
        catch (Exception ex)
        {
            SetError(ex);
        }
        finally
        {
            CompleteOperation();
        }
    }

    private void SendRequest(string authority)
    {
        StringBuilder request = new StringBuilder();
        request.Append("CONNECT ").Append(authority).Append(" HTTP/1.1\r\n");
        request.Append("Host: ").Append(authority).Append("\r\n");
        if (!string.IsNullOrEmpty(UserName))
        {
            if (AuthenticationMethod != ProxyHttpConnectAuthMethod.Basic && AuthenticationMethod != ProxyHttpConnectAuthMethod.Any)
                throw new NotSupportedException(ProxyMessages.NotSupportedByHttpProxy);
            string credentials = Convert.ToBase64String(TextEncoding.GetBytes(UserName + ":" + Password));
            request.Append("Proxy-Authorization: Basic ").Append(credentials).Append("\r\n");
        }
        request.Append("\r\n");
        byte[] bytes = Encoding.ASCII.GetBytes(request.ToString());
        InnerSocket.Send(bytes);
    }

    /// <summary>
    /// Reads the response head byte by byte, so no byte of the tunnelled stream is taken.
    /// </summary>
    private void ReadResponse()
    {
        StringBuilder head = new StringBuilder();
        byte[] one = new byte[1];
        while (!head.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
        {
            if (InnerSocket.Receive(one, 0, 1, SocketFlags.None) == 0 || head.Length > 16384)
                throw new ProxySocketException(ProxyMessages.InvalidHttpResponse, ProxySocketExceptionStatus.InvalidResponse);
            head.Append((char)one[0]);
        }
        string statusLine = head.ToString(0, head.ToString().IndexOf("\r\n", StringComparison.Ordinal));
        string[] parts = statusLine.Split(new[] { ' ' }, 3);
        int code;
        if (parts.Length < 2 || !parts[0].StartsWith("HTTP/", StringComparison.Ordinal) || !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out code))
            throw new ProxySocketException(ProxyMessages.InvalidHttpResponse, ProxySocketExceptionStatus.InvalidResponse);
        if (code / 100 != 2)
            throw new ProxySocketException(string.Format(ProxyMessages.HttpProxyError, parts.Length > 2 ? parts[2] : string.Empty, code), ProxySocketExceptionStatus.ProtocolError, code);
    }
}
