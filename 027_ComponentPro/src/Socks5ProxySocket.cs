/*
 * Opens a connection through a SOCKS version 5 proxy and reports the outcome through the
 * asynchronous result started by StartOperation. Each Begin method stores the command, destination
 * address, port and host in fields, then connects to the proxy. When GetEndPoint yields no
 * endpoint, it first resolves the proxy name by DNS. Once connected, OnConnected runs the method
 * negotiation, an optional user name and password exchange and the request as blocking calls, then
 * reads the reply asynchronously. OnReplyReceived parses that reply, stores the bound endpoint and
 * completes the operation. For a bind, BeginListen reuses a control channel's destination and
 * proxy endpoint, and BeginAccept then reads one more reply on the same socket.
 */
using System;
using ComponentPro.Net;
internal class Socks5ProxySocket : ProxyChannel {
    /// <summary>
    /// SOCKS command byte sent in the request: 1 for a connect, 2 for a bind.
    /// </summary>
    private byte command;
    private int destinationPort;
    /// <summary>
    /// When non-null, SendRequest sends this name as a domain address instead of
    /// destinationAddress.
    /// </summary>
    private string destinationHost;
    public override IAsyncResult BeginConnect(string host, int port, AsyncCallback callback, object state) {
        command = 1;
        // SendRequest does not use this address on this path because destinationHost is set below,
        // unless host is null.
        destinationAddress = 16777216;
        destinationPort = port;
        destinationHost = host;
        StartOperation("Connect", callback, state);
        try {
            var proxyEndPoint = ProxySocket.GetEndPoint(ProxyHost, ProxyPort);
            // The cast to object makes this a reference null check, bypassing any overloaded
            // equality operator; a null endpoint sends the proxy name through DNS.
            if ((object)proxyEndPoint != null) {
                AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
                InnerSocket.BeginConnect(proxyEndPoint, OnConnected, null);
            }
            else {
                string proxyHost = ProxyHost;
                proxyHost = ProxySocket.ToAsciiHostName(proxyHost);
                System.Net.Dns.BeginGetHostEntry(proxyHost, OnHostResolved, null);
            }
            return CurrentResult;
        }
        catch (Exception ex) {
            // Failures before any callback is queued reach the caller synchronously, wrapped by
            // WrapError. Failures inside callbacks are stored with SetError instead.
            throw WrapError(ex);
        }
    }
    public override IAsyncResult BeginConnect(System.Net.IPEndPoint remoteEndPoint, AsyncCallback callback, object state) {
        // Only IPv4 destinations are accepted because SendRequest writes the address as exactly
        // four bytes taken from destinationAddress.
        if (remoteEndPoint.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork) {
            throw new NotSupportedException("Socks4/Socks5 does not support IPv6 protocol.");
        }
        command = 1;
        destinationAddress = ProxySocket.ToAddressLong(remoteEndPoint.Address);
        destinationPort = remoteEndPoint.Port;
        // A null host makes SendRequest use the IPv4 address form.
        destinationHost = null;
        StartOperation("Connect", callback, state);
        try {
            var proxyEndPoint = ProxySocket.GetEndPoint(ProxyHost, ProxyPort);
            if ((object)proxyEndPoint != null) {
                AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
                InnerSocket.BeginConnect(proxyEndPoint, OnConnected, null);
            }
            else {
                string proxyHost = ProxyHost;
                proxyHost = ProxySocket.ToAsciiHostName(proxyHost);
                System.Net.Dns.BeginGetHostEntry(proxyHost, OnHostResolved, null);
            }
            return CurrentResult;
        }
        catch (Exception ex) {
            throw WrapError(ex);
        }
    }
    public override IAsyncResult BeginListen(ProxyChannel controlSocket, AsyncCallback callback, object state) {
        // The control channel must be a Socks5ProxySocket; any other type makes this cast throw
        // before an operation is started.
        var control = (Socks5ProxySocket)controlSocket;
        command = 2;
        destinationAddress = control.destinationAddress;
        destinationPort = control.destinationPort;
        destinationHost = control.destinationHost;
        StartOperation("Listen", callback, state);
        try {
            // The second socket connects to the same proxy endpoint the control channel uses, so
            // no name resolution is repeated.
            var remoteEndPoint = (System.Net.IPEndPoint)control.InnerSocket.RemoteEndPoint;
            AttachSocket(CreateSocket(remoteEndPoint.AddressFamily), true);
            InnerSocket.BeginConnect(remoteEndPoint, OnConnected, null);
            return CurrentResult;
        }
        catch (Exception ex) {
            throw WrapError(ex);
        }
    }
    public override IAsyncResult BeginAccept(AsyncCallback callback, object state) {
        StartOperation("Accept", callback, state);
        try {
            // Only reads the next reply on the socket already negotiated by BeginListen, with no
            // connect or negotiation of its own, so a listen must have completed first.
            BeginReceiveReply();
            return CurrentResult;
        }
        catch (Exception ex) {
            throw WrapError(ex);
        }
    }
    private void OnHostResolved(IAsyncResult result) {
        try {
            System.Net.IPHostEntry hostEntry;
            try {
                hostEntry = System.Net.Dns.EndGetHostEntry(result);
            }
            catch (System.Net.Sockets.SocketException socketException) {
                // A DNS failure is reported with status UnknownProxyHost, which separates it from
                // a failed connection.
                throw new ComponentPro.Net.ProxySocketException("Unable to resolve hostname.", ComponentPro.Net.ProxySocketExceptionStatus.UnknownProxyHost, socketException);
            }
            var proxyEndPoint = ProxySocket.GetEndPoint(hostEntry, ProxyPort);
            AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
            InnerSocket.BeginConnect(proxyEndPoint, OnConnected, null);
        }
        catch (Exception ex) {
            // Exceptions in a callback cannot reach the caller, so they are stored and the
            // operation is completed to release anyone waiting on it.
            SetError(ex);
            CompleteOperation();
        }
    }
    private void OnConnected(IAsyncResult result) {
        try {
            InnerSocket.EndConnect(result);
        }
        catch (Exception e) {
            SetError(new ComponentPro.Net.ProxySocketException(e.Message, ComponentPro.Net.ProxySocketExceptionStatus.ConnectionFailed, e));
            CompleteOperation();
            return;
        }
        try {
            // Order matters: the request is valid only after method negotiation, and the reply
            // only after the request. The first two steps block on the callback thread; only the
            // reply is awaited asynchronously.
            NegotiateAuthentication();
            SendRequest();
            BeginReceiveReply();
        }
        catch (Exception ex) {
            SetError(ex);
            CompleteOperation();
        }
    }
    private void NegotiateAuthentication() {
        // Version 5, a method count of 2, then the two offered methods: no authentication (0x00)
        // and user name/password (0x02).
        var greeting = new[]
        {
            (byte)0x05,
            (byte)0x02,
            (byte)0x00,
            (byte)0x02
        };
        InnerSocket.Send(greeting);
        var response = new byte[2];
        ReceiveExact(response, 0, 2);
        // The first byte is the server's version. 0x00 is treated as a server without SOCKS5
        // support, and any value other than 0x05 as malformed.
        switch (response[0]) {
            case 0x00:
                throw new ComponentPro.Net.ProxySocketException("Socks5 not supported by the Socks server.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError);
            default:
                throw new ComponentPro.Net.ProxySocketException("Invalid Socks5 response.", ComponentPro.Net.ProxySocketExceptionStatus.InvalidResponse);
            case 0x05:
                switch (response[1]) {
                    case 0x02: {
                        // Subnegotiation layout: version 0x01, name length, name, password length,
                        // password. For user "bob" and password "pw" the array is 3+3+2 = 8 bytes:
                        // the name length sits at 1, the name at 2..4, the password length at 5
                        // and the password at 6..7.
                        var authRequest = new byte[3 + UserName.Length + Password.Length];
                        TextEncoding.GetBytes(UserName, 0, UserName.Length, authRequest, 2);
                        TextEncoding.GetBytes(Password, 0, Password.Length, authRequest, 3 + UserName.Length);
                        authRequest[0] = 0x01;
                        authRequest[1] = (byte)UserName.Length;
                        authRequest[2 + UserName.Length] = (byte)Password.Length;
                        InnerSocket.Send(authRequest);
                        var authResponse = new byte[2];
                        ReceiveExact(authResponse, 0, 2);
                        // The reply must carry version 0x01 and status 0x00; any other value fails
                        // the connection.
                        if (authResponse[0] != 0x01) {
                            throw new ComponentPro.Net.ProxySocketException("Authentication failed.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError);
                        }
                        if (authResponse[1] != 0x00) {
                            throw new ComponentPro.Net.ProxySocketException("Authentication failed.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError);
                        }
                        return;
                    }
                    case 0xFF:
                        throw new ComponentPro.Net.ProxySocketException("No acceptable authentication method found.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError);
                    default:
                        throw new ComponentPro.Net.ProxySocketException("Invalid Socks5 response.", ComponentPro.Net.ProxySocketExceptionStatus.InvalidResponse);
                    // 0x00 means the server chose no authentication, so nothing more is exchanged.
                    case 0x00:
                        return;
                }
        }
    }
    private void SendRequest() {
        byte[] request;
        // Layout: version, command, reserved zero, address type, address, then port. The IPv4 form
        // is 4+4+2 = 10 bytes. The domain form adds a length byte before the name, so
        // "example.com" (11 chars) gives 4+1+11+2 = 18 bytes.
        if (destinationHost == null) {
            request = new byte[10];
            request[3] = (byte)0x01;
            // The low byte of destinationAddress is sent first.
            request[4] = (byte)((destinationAddress)&0xff);
            request[5] = (byte)((destinationAddress >> 8)&0xff);
            request[6] = (byte)((destinationAddress >> 16)&0xff);
            request[7] = (byte)((destinationAddress >> 24)&0xff);
        }
        else {
            request = new byte[7 + destinationHost.Length];
            request[3] = (byte)0x03;
            request[4] = (byte)destinationHost.Length;
            TextEncoding.GetBytes(destinationHost, 0, destinationHost.Length, request, 5);
        }
        request[0] = (byte)0x05;
        request[1] = command;
        request[2] = (byte)0x00;
        // The port goes high byte first, so 1080 (0x0438) becomes 0x04 then 0x38, always in the
        // last two bytes.
        request[request.Length - 2] = (byte)(destinationPort >> 8);
        request[request.Length - 1] = (byte)((destinationPort)&0xff);
        InnerSocket.Send(request);
    }
    private void BeginReceiveReply() {
        // Only the fixed head is read here: version, status, reserved and address type. The rest
        // of the reply depends on the address type.
        var reply = new byte[4];
        InnerSocket.BeginReceive(reply, 0, 4, System.Net.Sockets.SocketFlags.None, OnReplyReceived, reply);
    }
    private void OnReplyReceived(IAsyncResult result) {
        try {
            try {
                var reply = (byte[])result.AsyncState;
                var received = InnerSocket.EndReceive(result);
                // A short asynchronous read is completed with a blocking ReceiveExact. For
                // example, if 1 byte arrives, 3 more are read into offset 1.
                if (received < 4) {
                    ReceiveExact(reply, received, 4 - received);
                }
                if (reply[0] != 0x05) {
                    throw new ComponentPro.Net.ProxySocketException("Invalid Socks5 response.", ComponentPro.Net.ProxySocketExceptionStatus.InvalidResponse);
                }
                // Each nonzero status maps to a fixed message and is also passed to the exception.
                var status = reply[1];
                switch (status) {
                    case 0x01:
                        throw new ComponentPro.Net.ProxySocketException("General server failure.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError, status);
                    case 0x02:
                        throw new ComponentPro.Net.ProxySocketException("Connection not allowed by ruleset.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError, status);
                    case 0x03:
                        throw new ComponentPro.Net.ProxySocketException("Network unreachable.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError, status);
                    case 0x04:
                        throw new ComponentPro.Net.ProxySocketException("Host unreachable.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError, status);
                    case 0x05:
                        throw new ComponentPro.Net.ProxySocketException("Connection refused.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError, status);
                    case 0x06:
                        throw new ComponentPro.Net.ProxySocketException("TTL expired.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError, status);
                    case 0x07:
                        throw new ComponentPro.Net.ProxySocketException("Command not supported.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError, status);
                    case 0x08:
                        throw new ComponentPro.Net.ProxySocketException("Address type not supported.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError, status);
                    default:
                        throw new ComponentPro.Net.ProxySocketException("Unknown error.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError, status);
                    case 0x00:
                        // Only address type 0x01 (IPv4) is accepted. Domain, IPv6 and unknown
                        // types fail even though the status reported success.
                        switch (reply[3]) {
                            case 0x03:
                                throw new ComponentPro.Net.ProxySocketException("Server returned domain name, but IPv4 address was expected.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError);
                            case 0x04:
                                throw new ComponentPro.Net.ProxySocketException("Server returned IPv6 address, which is not supported yet.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError);
                            default:
                                throw new ComponentPro.Net.ProxySocketException("Unknown address type.", ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError);
                            case 0x01: {
                                var addressBytes = new byte[6];
                                // Six more bytes follow: four address bytes and a two-byte port.
                                ReceiveExact(addressBytes, 0, 6);
                                var boundEndPoint = ParseEndPoint(addressBytes, 0);
                                SetBoundEndPoint(boundEndPoint);
                                break;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex) {
                SetError(ex);
            }
        }
        finally {
            // This runs on every path, so a reply completes the operation whether it succeeded or
            // set an error.
            CompleteOperation();
        }
    }
    private System.Net.IPEndPoint ParseEndPoint(byte[] buffer, int offset) {
        var port = (buffer[offset + 4] << 8) + buffer[offset + 5];
        long address = (uint)(buffer[offset + 3] << 24) + (buffer[offset + 2] << 16) + (buffer[offset + 1] << 8) + buffer[offset];
        // An all-zero address is replaced by the proxy's own remote address, keeping the reported
        // port.
        if (address != 0) {
            return new System.Net.IPEndPoint(address, port);
        }
        return new System.Net.IPEndPoint(((System.Net.IPEndPoint)InnerSocket.RemoteEndPoint).Address, port);
    }
    /// <summary>
    /// Same initial value as BeginConnect(string, ...) sets; it reaches the wire only when
    /// destinationHost is null.
    /// </summary>
    private long destinationAddress = 16777216;
}
