/// <summary>
/// Performs the SOCKS4 CONNECT (command 1) and BIND (command 2) handshakes, driven by chained
/// asynchronous callbacks. The public begin methods store the request in _command, _address, _port
/// and _hostName, then start work. They resolve the proxy host if needed, may resolve the target
/// locally, connect to the proxy, send one request and read an 8-byte reply. The callbacks then
/// read these fields. A BIND data socket needs a control socket whose reply has already arrived,
/// because it reuses that socket's bound endpoint and proxy. Any failure inside a callback goes to
/// c_C3, followed by c_HV.
/// </summary>
internal abstract class Socks4ProxySocketBase : c_F3 {
    /// <summary>
    /// Set only from a successful reply. A BIND started on another instance reads it from this
    /// control socket.
    /// </summary>
    private System.Net.IPEndPoint _boundEndPoint;

    private bool _remoteResolve;

    private byte _command;

    private int _port;

    private string _hostName;

    private long _address = 16777216L;

    public Socks4ProxySocketBase(bool remoteResolve) {
        _remoteResolve = remoteResolve;
    }

    public override System.IAsyncResult c_J5(string hostName, int port, System.AsyncCallback callback, object state) {
        if (hostName == null) {
            throw new System.ArgumentNullException("serverName");
        }
        _command = 1;
        // Resets any address left over from an earlier request, so the host-name form is sent
        // unless local resolution later replaces it.
        _address = 16777216L;
        _port = port;
        _hostName = hostName;
        c_A5("Connect", callback, state);
        try {
            System.Net.IPEndPoint proxyEndPoint = c_JNC.c_E6(c_V3, c_W3);
            if (proxyEndPoint == null) {
                // If the proxy address is not a literal, it is resolved first. OnProxyHostResolved
                // then decides whether the target also needs resolving.
                System.Net.Dns.BeginGetHostEntry(c_V3, new System.AsyncCallback(OnProxyHostResolved), null);
            } else if (_remoteResolve) {
                // In remote-resolve mode the proxy receives the host name itself, so no target
                // lookup takes place.
                c_E4(c_C4(proxyEndPoint.AddressFamily), true);
                c_T5.BeginConnect(proxyEndPoint, new System.AsyncCallback(OnConnected), null);
            } else {
                // The proxy endpoint travels as the async state, so OnTargetHostResolved can
                // connect once it has the target address.
                System.Net.Dns.BeginGetHostEntry(hostName, new System.AsyncCallback(OnTargetHostResolved), proxyEndPoint);
            }
            return c_Z3;
        } catch (System.Exception ex) {
            throw c_G5(ex);
        }
    }

    public override System.IAsyncResult c_J5(System.Net.IPEndPoint remoteEndPoint, System.AsyncCallback callback, object state) {
        if (remoteEndPoint.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork) {
            throw new System.NotSupportedException(ProxyMessages.SocksIPv6NotSupported);
        }
        _command = 1;
        _address = c_JNC.c_H9(remoteEndPoint.Address);
        _port = remoteEndPoint.Port;
        // Without a host name, SendRequest appends no name after the user id.
        _hostName = null;
        c_A5("Connect", callback, state);
        try {
            c_U5();
            System.Net.IPEndPoint proxyEndPoint = c_JNC.c_E6(c_V3, c_W3);
            if (proxyEndPoint == null) {
                System.Net.Dns.BeginGetHostEntry(c_V3, new System.AsyncCallback(OnProxyHostResolved), null);
            } else {
                c_E4(c_C4(proxyEndPoint.AddressFamily), true);
                c_T5.BeginConnect(proxyEndPoint, new System.AsyncCallback(OnConnected), null);
            }
            return c_Z3;
        } catch (System.Exception ex) {
            throw c_G5(ex);
        }
    }

    public override System.IAsyncResult c_N5(c_F3 controlSocket, System.AsyncCallback callback, object state) {
        // The cast fails unless the control socket is also of this type. _boundEndPoint is only
        // set after that socket's reply has succeeded.
        Socks4ProxySocketBase control = (Socks4ProxySocketBase)controlSocket;
        if (control._boundEndPoint.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork) {
            throw new System.NotSupportedException(ProxyMessages.SocksIPv6NotSupported);
        }
        long boundAddress = c_JNC.c_H9(control._boundEndPoint.Address);
        _command = 2;
        _port = control._boundEndPoint.Port;
        // Tests the three bytes SendRequest writes first. When they are all zero, the bound
        // address has the 0.0.0.x form, so the marker and the control socket's host name are sent
        // in its place.
        if ((boundAddress & 16777215L) != 0L) {
            _address = boundAddress;
            _hostName = null;
        } else {
            _address = 16777216L;
            _hostName = control._hostName;
        }
        c_A5("Listen", callback, state);
        try {
            // The data socket reaches the same proxy that the control socket is connected to.
            System.Net.IPEndPoint proxyEndPoint = (System.Net.IPEndPoint)controlSocket.c_T5.RemoteEndPoint;
            c_E4(c_C4(proxyEndPoint.AddressFamily), true);
            c_T5.BeginConnect(proxyEndPoint, new System.AsyncCallback(OnConnected), null);
            return c_Z3;
        } catch (System.Exception ex) {
            throw c_G5(ex);
        }
    }

    public override System.IAsyncResult c_O5(System.AsyncCallback callback, object state) {
        c_A5("Accept", callback, state);
        try {
            // This path sends nothing. It waits for the proxy's second BIND reply on a socket that
            // c_N5 has already connected.
            BeginReceiveReply();
            return c_Z3;
        } catch (System.Exception ex) {
            throw c_G5(ex);
        }
    }

    private void OnProxyHostResolved(System.IAsyncResult result) {
        try {
            System.Net.IPHostEntry proxyHost;
            try {
                proxyHost = System.Net.Dns.EndGetHostEntry(result);
            } catch (System.Net.Sockets.SocketException ex) {
                throw new ComponentPro.Net.ProxySocketException(ProxyMessages.UnableToResolveHostname, ComponentPro.Net.ProxySocketExceptionStatus.UnknownProxyHost, ex);
            }
            System.Net.IPEndPoint proxyEndPoint = c_JNC.c_E6(proxyHost, c_W3);
            // Only the host-name CONNECT without remote resolution still needs a target lookup.
            // The endpoint overload clears _hostName, so it goes straight to connecting.
            if (!_remoteResolve && _hostName != null) {
                try {
                    System.Net.Dns.BeginGetHostEntry(_hostName, new System.AsyncCallback(OnTargetHostResolved), proxyEndPoint);
                } catch (System.Net.Sockets.SocketException ex) {
                    throw new ComponentPro.Net.ProxySocketException(ProxyMessages.UnableToResolveHostname, ComponentPro.Net.ProxySocketExceptionStatus.UnknownHost, ex);
                }
                return;
            }
            c_E4(c_C4(proxyEndPoint.AddressFamily), true);
            c_T5.BeginConnect(proxyEndPoint, new System.AsyncCallback(OnConnected), null);
        } catch (System.Exception ex) {
            c_C3(ex);
            c_HV();
        }
    }

    private void OnTargetHostResolved(System.IAsyncResult result) {
        try {
            System.Net.IPEndPoint proxyEndPoint = (System.Net.IPEndPoint)result.AsyncState;
            System.Net.IPHostEntry targetHost;
            try {
                targetHost = System.Net.Dns.EndGetHostEntry(result);
            } catch (System.Net.Sockets.SocketException ex) {
                throw new ComponentPro.Net.ProxySocketException(ProxyMessages.UnableToResolveHostname, ComponentPro.Net.ProxySocketExceptionStatus.UnknownHost, ex);
            }
            // Only the address of this endpoint is used; the request port comes from _port.
            System.Net.IPEndPoint targetEndPoint = c_JNC.c_E6(targetHost, 1);
            if (targetEndPoint.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork) {
                throw new System.NotSupportedException(ProxyMessages.SocksIPv6NotSupported);
            }
            _address = c_JNC.c_H9(targetEndPoint.Address);
            // Clearing the name makes SendRequest send the resolved address with no SOCKS4a host
            // name.
            _hostName = null;
            c_E4(c_C4(proxyEndPoint.AddressFamily), true);
            c_T5.BeginConnect(proxyEndPoint, new System.AsyncCallback(OnConnected), null);
        } catch (System.Exception ex) {
            c_C3(ex);
            c_HV();
        }
    }

    private void OnConnected(System.IAsyncResult result) {
        try {
            try {
                c_T5.EndConnect(result);
            } catch (System.Exception ex) {
                // Connection failures are wrapped with status ConnectionFailed so callers can tell
                // them apart from protocol errors.
                throw new ComponentPro.Net.ProxySocketException(ex.Message, ComponentPro.Net.ProxySocketExceptionStatus.ConnectionFailed, ex);
            }
            // The request is sent synchronously before the asynchronous reply read starts.
            SendRequest();
            BeginReceiveReply();
        } catch (System.Exception ex) {
            c_C3(ex);
            c_HV();
        }
    }

    private void SendRequest() {
        // The 9 fixed bytes are version, command, two port bytes, four address bytes and the user
        // id's zero terminator. For a 4-character user id and a 9-character host, the length is
        // 9+4+9+1 = 23. Lengths are character counts, so each character must encode to one byte.
        int length = 9 + c_S3.Length;
        if (_hostName != null) {
            length += _hostName.Length + 1;
        }
        byte[] request = new byte[length];
        request[0] = 4;
        request[1] = _command;
        // The port goes out high byte first, so 1080 is sent as 0x04, 0x38.
        request[2] = (byte)(_port >> 8);
        request[3] = (byte)(_port & 255);
        request[4] = (byte)(_address & 255L);
        request[5] = (byte)(_address >> 8 & 255L);
        request[6] = (byte)(_address >> 16 & 255L);
        request[7] = (byte)(_address >> 24 & 255L);
        // The zero terminators come from the fresh array, which starts filled with zeros.
        c_Y3.GetBytes(c_S3, 0, c_S3.Length, request, 8);
        if (_hostName != null) {
            c_Y3.GetBytes(_hostName, 0, _hostName.Length, request, c_S3.Length + 9);
        }
        c_T5.Send(request);
    }

    private void BeginReceiveReply() {
        byte[] reply = new byte[8];
        c_T5.BeginReceive(reply, 0, 8, System.Net.Sockets.SocketFlags.None, new System.AsyncCallback(OnReplyReceived), reply);
    }

    private void OnReplyReceived(System.IAsyncResult result) {
        try {
            try {
                byte[] reply = (byte[])result.AsyncState;
                int received = c_T5.EndReceive(result);
                int count = received;
                // BeginReceive may return fewer than 8 bytes, so the rest is read synchronously. A
                // read that returns 0 means the proxy closed the connection, which is reported as
                // ConnectionReset.
                while (received < 8) {
                    if (count == 0) {
                        throw new System.Net.Sockets.SocketException((int)System.Net.Sockets.SocketError.ConnectionReset);
                    }
                    // Waits for readable data, checking every millisecond, while c_W5 is zero.
                    while (c_W5 == 0 && !c_T5.Poll(0, System.Net.Sockets.SelectMode.SelectRead)) {
                        System.Threading.Thread.Sleep(1);
                    }
                    count = c_T5.Receive(reply, received, 8 - received, System.Net.Sockets.SocketFlags.None);
                    received += count;
                }
                // Code 90 is the SOCKS4 "request granted" reply, and any other code is raised
                // together with its number.
                if (reply[1] != 90) {
                    throw new ComponentPro.Net.ProxySocketException(string.Format(ProxyMessages.Socks4RequestFailed, reply[1]), ComponentPro.Net.ProxySocketExceptionStatus.ProtocolError, (int)reply[1]);
                }
                _boundEndPoint = ParseEndPoint(reply, 2);
                c_B3(_boundEndPoint);
            } catch (System.Exception ex) {
                c_C3(ex);
            }
        } finally {
            // Unlike the other callbacks, this one calls c_HV on success too, because it ends the
            // operation.
            c_HV();
        }
    }

    private System.Net.IPEndPoint ParseEndPoint(byte[] buffer, int offset) {
        int port = (buffer[offset] << 8) + buffer[offset + 1];
        long address = (uint)(buffer[offset + 5] << 24) + (buffer[offset + 4] << 16) + (buffer[offset + 3] << 8) + buffer[offset + 2];
        // A zero address or port in the reply falls back to the value that was sent in the
        // request.
        if (address == 0L) {
            address = _address;
        }
        if (port == 0) {
            port = _port;
        }
        return new System.Net.IPEndPoint(address, port);
    }
}
