/*
 * Runs the SOCKS4 and SOCKS4A client handshake for a proxy channel, covering the connect command
 * (0x01) and the bind command (0x02). A connect moves through a chain of callbacks: resolve the
 * proxy host if it is not an address, resolve the destination locally unless resolveRemotely is
 * set, connect to the proxy, send the request, then read the 8-byte reply. Each step stores its
 * results in the command and destination fields that SendRequest reads later. StartOperation has
 * to run before that chain starts, and every path ends in CompleteOperation, with SetError called
 * first on failure. The bound endpoint from a reply is read later by BeginListen on another
 * channel of this type.
 */
using System;
using System.Net;
using System.Threading;
using System.Net.Sockets;
using ComponentPro.Net;

internal abstract class Socks4ProxySocketBase: ProxyChannel {
    /// <summary>
    /// Address and port taken from the last successful reply; a later bind on a data channel reads
    /// it from its control channel.
    /// </summary>
    private IPEndPoint boundEndPoint;
    /// <summary>
    /// When true, a destination given by name is sent to the proxy in the SOCKS4A host-name form
    /// instead of being looked up locally.
    /// </summary>
    private bool resolveRemotely;
    private byte command;
    private int destinationPort;
    private long destinationAddress= 0x1000000;
    private string destinationHost;
    public Socks4ProxySocketBase(bool resolveOnServer): base() {
        resolveRemotely= resolveOnServer;
    }
    public override IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state) {
        if (serverName == null) {
            throw new ArgumentNullException("serverName");
        }
        command= 0x01;
        destinationAddress= 0x1000000;
        destinationPort= serverPort;
        destinationHost= serverName;
        StartOperation("Connect", callback, state);
        try {
            IPEndPoint proxyEndPoint= ProxySocket.GetEndPoint(ProxyHost, ProxyPort);
            if (proxyEndPoint != null) {
                // The resolved proxy endpoint goes along as the async state, so
                // OnServerHostResolved can connect to the proxy once the destination is known.
                if (!resolveRemotely) {
                    // Resolve IDN punycode before calling DNS methods.
                    string hostNameToResolve= serverName;
                    hostNameToResolve= ProxySocket.ToAsciiHostName(hostNameToResolve);
                    Dns.BeginGetHostEntry(hostNameToResolve, OnServerHostResolved, proxyEndPoint);
                } else {
                    // Remote resolution: destinationHost stays set, so the request carries the
                    // name itself.
                    AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
                    InnerSocket.BeginConnect(proxyEndPoint, OnConnected, null);
                }
            } else {
                // Resolve IDN punycode before calling DNS methods.
                string hostNameToResolve= ProxyHost;
                hostNameToResolve= ProxySocket.ToAsciiHostName(hostNameToResolve);
                // Resolve the hostname of the proxy.
                Dns.BeginGetHostEntry(hostNameToResolve, OnProxyHostResolved, null);
            }
            // Returns the pending operation result straight away; the callbacks complete it.
            return CurrentResult;
        } catch (Exception excp) {
            throw WrapError(excp);
        }
    }
    /// <summary>
    /// Only IPv4 targets are allowed because a SOCKS4 request carries exactly four address bytes;
    /// the host name is cleared so no name is appended.
    /// </summary>
    public override IAsyncResult BeginConnect(IPEndPoint remoteEP, AsyncCallback callback, object state) {
        if (remoteEP.AddressFamily != AddressFamily.InterNetwork) {
            throw new NotSupportedException(ProxyMessages.SocksIPv6NotSupported);
        }
        command= 0x01;
        destinationAddress= ProxySocket.ToAddressLong(remoteEP.Address);
        destinationPort= remoteEP.Port;
        destinationHost= null;
        StartOperation("Connect", callback, state);
        try {
            IPEndPoint proxyEndPoint= ProxySocket.GetEndPoint(ProxyHost, ProxyPort);
            if (proxyEndPoint != null) {
                AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
                InnerSocket.BeginConnect(proxyEndPoint, OnConnected, null);
            } else {
                // Resolve IDN punycode before calling DNS methods.
                string hostNameToResolve= ProxyHost;
                hostNameToResolve= ProxySocket.ToAsciiHostName(hostNameToResolve);
                // Resolve the hostname of the proxy.
                Dns.BeginGetHostEntry(hostNameToResolve, OnProxyHostResolved, null);
            }
            return CurrentResult;
        } catch (Exception excp) {
            throw WrapError(excp);
        }
    }
    public override IAsyncResult BeginListen(ProxyChannel controlSocket, AsyncCallback callback, object state) {
        Socks4ProxySocketBase controlChannel= (Socks4ProxySocketBase) controlSocket;
        if (controlChannel.boundEndPoint.AddressFamily != AddressFamily.InterNetwork) {
            throw new NotSupportedException(ProxyMessages.SocksIPv6NotSupported);
        }
        long serverAddress= ProxySocket.ToAddressLong(controlChannel.boundEndPoint.Address);
        // If any of the first three octets is nonzero, the control reply held a real address,
        // which is reused; otherwise (a 0.0.0.x form) the control channel's host name is sent with
        // the SOCKS4A marker address.
        if ((serverAddress & 0xFFFFFF) != 0) {
            command= 0x02;
            destinationAddress= serverAddress;
            destinationPort= controlChannel.boundEndPoint.Port;
            destinationHost= null;
        } else {
            command= 0x02;
            destinationAddress= 0x1000000;
            destinationPort= controlChannel.boundEndPoint.Port;
            destinationHost= controlChannel.destinationHost;
        }
        StartOperation("Listen", callback, state);
        try {
            // The bind request goes to the same proxy endpoint that the control connection uses.
            IPEndPoint proxyEndPoint= (IPEndPoint) controlSocket.InnerSocket.RemoteEndPoint;
            AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
            InnerSocket.BeginConnect(proxyEndPoint, OnConnected, null);
            return CurrentResult;
        } catch (Exception excp) {
            throw WrapError(excp);
        }
    }
    /// <summary>
    /// For a bind the proxy sends a second reply when the peer connects, so accepting only waits
    /// for another 8-byte reply on the socket that is already open.
    /// </summary>
    public override IAsyncResult BeginAccept(AsyncCallback callback, object state) {
        StartOperation("Accept", callback, state);
        try {
            BeginReceiveReply();
            return CurrentResult;
        } catch (Exception excp) {
            throw WrapError(excp);
        }
    }
    private void OnProxyHostResolved(IAsyncResult asyncResult) {
        try {
            IPHostEntry hostEntry;
            try {
                hostEntry= Dns.EndGetHostEntry(asyncResult);
            } catch (SocketException excp) {
                throw new ProxySocketException(ProxyMessages.UnableToResolveHostName, ProxySocketExceptionStatus.UnknownProxyHost, excp);
            }
            IPEndPoint proxyEndPoint= ProxySocket.GetEndPoint(hostEntry, ProxyPort);
            // A non-null destinationHost means a name-based connect; with local resolution it is
            // looked up now, and the proxy endpoint rides along as the state.
            if (!resolveRemotely && destinationHost != null) {
                try {
                    // Resolve IDN punycode before calling DNS methods.
                    string serverName= destinationHost;
                    serverName= ProxySocket.ToAsciiHostName(serverName);
                    Dns.BeginGetHostEntry(serverName, OnServerHostResolved, proxyEndPoint);
                } catch (SocketException excp) {
                    throw new ProxySocketException(ProxyMessages.UnableToResolveHostName, ProxySocketExceptionStatus.UnknownHost, excp);
                }
                return;
            }
            AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
            InnerSocket.BeginConnect(proxyEndPoint, OnConnected, null);
        } catch (Exception excp) {
            SetError(excp);
            CompleteOperation();
        }
    }
    private void OnServerHostResolved(IAsyncResult asyncResult) {
        try {
            IPEndPoint proxyEndPoint= (IPEndPoint) asyncResult.AsyncState;
            IPHostEntry hostEntry;
            try {
                hostEntry= Dns.EndGetHostEntry(asyncResult);
            } catch (SocketException excp) {
                throw new ProxySocketException(ProxyMessages.UnableToResolveHostName, ProxySocketExceptionStatus.UnknownHost, excp);
            }
            // Only the address of the result is used; the request port stays destinationPort.
            IPEndPoint serverEndPoint= ProxySocket.GetEndPoint(hostEntry, 1);
            if (serverEndPoint.AddressFamily != AddressFamily.InterNetwork) {
                throw new NotSupportedException(ProxyMessages.SocksIPv6NotSupported);
            }
            destinationAddress= ProxySocket.ToAddressLong(serverEndPoint.Address);
            destinationHost= null;
            AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
            InnerSocket.BeginConnect(proxyEndPoint, OnConnected, null);
        } catch (Exception excp) {
            SetError(excp);
            CompleteOperation();
        }
    }
    private void OnConnected(IAsyncResult asyncResult) {
        try {
            try {
                InnerSocket.EndConnect(asyncResult);
            } catch (Exception excp) {
                throw new ProxySocketException(excp.Message, ProxySocketExceptionStatus.ConnectionFailed, excp);
            }
            // The request is sent synchronously, and the reply is then read asynchronously on the
            // same socket.
            SendRequest();
            BeginReceiveReply();
        } catch (Exception excp) {
            SetError(excp);
            CompleteOperation();
        }
    }
    private void SendRequest() {
        // Base length 9 covers version, command, 2 port bytes, 4 address bytes and the null after
        // the user name; a host name adds its length plus its own null terminator.
        int packetLength= 9 + UserName.Length;
        if (destinationHost != null) {
            packetLength+= destinationHost.Length + 1;
        }
        byte[] packet= new byte[packetLength];
        // Build a packet.
        packet[0]= 0x04;
        packet[1]= command;
        // Destination port.
        packet[2]= (byte) (destinationPort >> 8);
        packet[3]= (byte) (destinationPort & 255);
        // Destination IP address.
        packet[4]= (byte) (destinationAddress & 255);
        packet[5]= (byte) ((destinationAddress >> 8) & 255);
        packet[6]= (byte) ((destinationAddress >> 16) & 255);
        packet[7]= (byte) ((destinationAddress >> 24) & 255);
        TextEncoding.GetBytes(UserName, 0, UserName.Length, packet, 8);
        if (destinationHost != null) {
            TextEncoding.GetBytes(destinationHost, 0, destinationHost.Length, packet, UserName.Length + 9);
        }
        InnerSocket.Send(packet);
    }
    private void BeginReceiveReply() {
        byte[] packet= new byte[8];
        InnerSocket.BeginReceive(packet, 0, 8, SocketFlags.None, OnReplyReceived, packet);
    }
    private void OnReplyReceived(IAsyncResult asyncResult) {
        try {
            try {
                byte[] packet= (byte[]) asyncResult.AsyncState;
                // The bytes already read and the count still missing (8 - dataRead) are handed to
                // ReceiveExact to fill the rest of the 8-byte reply.
                int dataRead= InnerSocket.EndReceive(asyncResult);
                ReceiveExact(packet, dataRead, 8 - dataRead);
                // Reply byte 1 is the status, and only 0x5A, the SOCKS4 "granted" code, is
                // accepted; any other code goes into the exception.
                if (packet[1] != 0x5A) {
                    throw new ProxySocketException(string.Format(ProxyMessages.Socks4RequestFailed, packet[1]), ProxySocketExceptionStatus.ProtocolError, packet[1]);
                }
                boundEndPoint= ParseEndPoint(packet, 2);
                SetBoundEndPoint(boundEndPoint);
            } catch (Exception excp) {
                SetError(excp);
            }
        } finally {
            // Runs on success and on failure alike, so the pending operation always finishes.
            CompleteOperation();
        }
    }
    private IPEndPoint ParseEndPoint(byte[] buffer, int offset) {
        int port= (buffer[offset] << 8) + buffer[offset + 1];
        long address= (uint) (
        (buffer[offset + 5] << 24) +
        (buffer[offset + 4] << 16) +
        (buffer[offset + 3] << 8) +
        buffer[offset + 2]);
        if (address == 0) {
            address= destinationAddress;
        }
        if (port == 0) {
            port= destinationPort;
        }
        return new IPEndPoint(address, port);
    }
}
