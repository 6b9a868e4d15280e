using System;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// The other half of the transport (RFC 4253), written from the calls of SshTransport.cs and its subclasses: version
/// exchange, packet framing with decryption and MAC check, sending, the transport messages, the service request,
/// key switching, disconnect and errors.
/// </summary>
internal abstract partial class SshTransport
{
    private const string ServerVersion = "SSH-2.0-ComponentPro.SftpServer";
    private IncomingPacketCipher pendingInboundCipher;

    /// <summary>The client's version text (the channels give it as ClientName).</summary>
    public string ClientVersion
    {
        get { return clientVersion == null ? null : Encoding.ASCII.GetString(clientVersion); }
    }

    /// <summary>Starts the session: sends this side's version line (the reading starts in Start).</summary>
    private void SendVersion()
    {
        serverVersion = Encoding.ASCII.GetBytes(ServerVersion);
        byte[] line = Encoding.ASCII.GetBytes(ServerVersion + "\r\n");
        connection.Send(line, 0, line.Length);
    }

    /// <summary>Sends this side's KEXINIT once per exchange and gets the key exchange ready.</summary>
    private void SendKexInit()
    {
        if (keyExchange != null && serverKexInit != null)
            return;
        keyExchange = CreateNegotiator();
        serverKexInit = keyExchange.CreateKexInit();
        SendPacket(serverKexInit);
    }

    /// <summary>A receive has completed: counts the bytes and processes what is there, or reads on.</summary>
    private void OnReceived(int index, int count, int required, int received, SocketException error)
    {
        if (error != null || received <= 0)
        {
            Fail(error != null ? (Exception)error : new SshServerKeyExchangeException(false, DisconnectReason.ConnectionLost, "Connection closed by the client."));
            return;
        }
        receiveBuffer.Count = count + received;
        receiveBuffer.Index = index;
        transferredBytes += received;
        if (receiveBuffer.Count - index >= required)
            ProcessOnThreadPool(null);
        else
            ReceiveAtLeast(required);
    }

    /// <summary>
    /// Processes the version line and then each whole packet in the receive buffer: the first block is decrypted
    /// for the length, then the rest, and the MAC is checked before the packet is handled.
    /// </summary>
    private void ProcessReceived()
    {
        while (sessionState != TransportState.f)
        {
            byte[] data = receiveBuffer.GetBuffer();
            int start = receiveBuffer.Index;
            int available = receiveBuffer.Count - start;
            if (clientVersion == null)
            {
                int end = Array.IndexOf(data, (byte)'\n', start, available);
                if (end < 0)
                {
                    ReceiveAtLeast(available + 1);
                    return;
                }
                string line = Encoding.ASCII.GetString(data, start, end - start).TrimEnd('\r');
                receiveBuffer.Index = end + 1;
                if (!line.StartsWith("SSH-", StringComparison.Ordinal))
                    continue;
                if (!line.StartsWith("SSH-2.0-", StringComparison.Ordinal) && !line.StartsWith("SSH-1.99-", StringComparison.Ordinal))
                    throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolVersionNotSupported, "Protocol version not supported.");
                clientVersion = Encoding.ASCII.GetBytes(line);
                sessionState = TransportState.c;
                SendKexInit();
                continue;
            }
            int blockSize = inboundCipher.BlockSize;
            if (available < blockSize)
            {
                ReceiveAtLeast(blockSize);
                return;
            }
            if (pendingLength == 0)
            {
                inboundCipher.Transform(data, start, blockSize);
                pendingLength = (data[start] << 24) | (data[start + 1] << 16) | (data[start + 2] << 8) | data[start + 3];
                if (pendingLength < 5 || pendingLength > 256 * 1024 || (pendingLength + 4) % blockSize != 0)
                    throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Invalid packet length.");
            }
            int macLength = inboundCipher.MacLength;
            int total = 4 + pendingLength + macLength;
            if (available < total)
            {
                ReceiveAtLeast(total);
                return;
            }
            inboundCipher.Transform(data, start + blockSize, 4 + pendingLength - blockSize);
            if (macLength > 0)
            {
                byte[] mac = inboundCipher.ComputeMac(inboundSequence, data, start, 4 + pendingLength);
                for (int i = 0; i < macLength; i++)
                    if (mac[i] != data[start + 4 + pendingLength + i])
                        throw new SshServerKeyExchangeException(true, DisconnectReason.MacError, "Invalid message authentication code.");
            }
            inboundSequence++;
            int payloadLength = pendingLength - data[start + 4] - 1;
            pendingLength = 0;
            if (payloadLength < 1)
                throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Invalid packet padding.");
            if (!ProcessPacket(total, payloadLength))
                return;
        }
    }

    private int pendingLength;

    /// <summary>Sends one packet: padding, MAC and encryption, under the send lock (RFC 4253 section 6).</summary>
    public void SendPacket(ISshPayload packet)
    {
        lock (sendBuffer)
        {
            if (connectionState == SessionStatus.Closed)
                throw new SshServerKeyExchangeException(false, DisconnectReason.ConnectionLost, "The connection is closed.");
            sendBuffer.Clear();
            sendBuffer.WriteUInt32(0);
            sendBuffer.WriteByte(0);
            packet.WriteTo(sendBuffer);
            int blockSize = outboundCipher.BlockSize;
            int padding = blockSize - (sendBuffer.Count % blockSize);
            if (padding < 4)
                padding += blockSize;
            sendBuffer.Write(ComponentPro.Security.Cryptography.SecuritySettings.GetRandomBytes(padding));
            byte[] data = sendBuffer.GetBuffer();
            int length = sendBuffer.Count;
            int packetLength = length - 4;
            data[0] = (byte)(packetLength >> 24);
            data[1] = (byte)(packetLength >> 16);
            data[2] = (byte)(packetLength >> 8);
            data[3] = (byte)packetLength;
            data[4] = (byte)padding;
            byte[] mac = outboundCipher.ComputeMac(outboundSequence, data, 0, length);
            outboundSequence++;
            outboundCipher.Transform(data, 0, length);
            sendBuffer.Write(mac);
            connection.Send(sendBuffer.GetBuffer(), 0, sendBuffer.Count);
            transferredBytes += sendBuffer.Count;
        }
    }

    /// <summary>Installs the keys of a finished exchange for the sending side now, and for the receiving side at the client's NEWKEYS.</summary>
    internal void SetCiphers(IncomingPacketCipher inbound, OutgoingPacketCipher outbound, byte[] exchangeSessionId)
    {
        bool first = sessionId == null;
        if (first)
            sessionId = exchangeSessionId;
        lock (sendBuffer)
        {
            SendPacket(new NewKeysPacket());
            outboundCipher = outbound;
            // A client that asks for it (ext-info-c) learns the signature algorithms the logins accept (RFC 8308);
            // without it a current OpenSSH signs RSA keys only with SHA-1, which it no longer allows.
            string[] extInfo = { "ext-info-c" };
            if (first && new KexInitPacket(extInfo, extInfo, extInfo, extInfo, extInfo).FindKeyExchangeAlgorithm(clientKexInit) != null)
                SendPacket(new ExtInfoPacket());
        }
        pendingInboundCipher = inbound;
    }

    /// <summary>SSH_MSG_EXT_INFO with server-sig-algs.</summary>
    private class ExtInfoPacket : ISshPayload
    {
        void ISshPayload.WriteTo(SshDataBuffer storage)
        {
            storage.WriteByte(7);
            storage.Write(1);
            storage.Write("server-sig-algs");
            storage.Write("ssh-ed25519,ecdsa-sha2-nistp256,rsa-sha2-256,rsa-sha2-512");
        }
    }

    /// <summary>The transport layer messages (types 1-29).</summary>
    private bool HandleTransportMessage(SshMessageType packetType, SshDataBuffer payload)
    {
        switch (packetType)
        {
            case SshMessageType.Disconnect:
                Shutdown();
                return false;
            case SshMessageType.Ignore:
            case SshMessageType.Unimplemented:
            case SshMessageType.Debug:
                return true;
            case SshMessageType.ServiceRequest:
            {
                ServiceRequestPacket request = new ServiceRequestPacket(payload);
                if (request.ServiceName != "ssh-userauth" || authentication != null || service != null || sessionId == null)
                    throw new SshServerKeyExchangeException(true, DisconnectReason.ServiceNotAvailable, "Service not available.");
                authentication = CreateAuthentication();
                SendPacket(new ServiceAcceptPacket(request.ServiceName));
                return true;
            }
            case SshMessageType.KexInit:
                clientKexInit = new KexInitPayloadPacket(payload);
                BeginKeyExchange();
                return true;
            case SshMessageType.NewKeys:
                if (pendingInboundCipher == null)
                    throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unexpected NEWKEYS.");
                inboundCipher = pendingInboundCipher;
                pendingInboundCipher = null;
                keyExchange = null;
                serverKexInit = null;
                clientKexInit = null;
                return true;
        }
        SendPacket(new UnimplementedPacket((uint)(inboundSequence - 1)));
        return true;
    }

    /// <summary>Authentication has succeeded: the requested service starts.</summary>
    private void StartService()
    {
        sessionName = authentication.Name;
        service = authentication.CreateService();
        authentication = null;
        service.Attach(this);
        EventHandler handler = secondEventHandlers;
        if (handler != null)
            handler(this, EventArgs.Empty);
    }

    /// <summary>Sends a disconnect with the reason and closes the connection.</summary>
    private void Disconnect(string message, DisconnectReason reason)
    {
        if (connectionState == SessionStatus.Closed)
            return;
        try
        {
            SendPacket(new DisconnectPacket(reason, message));
        }
        catch (Exception)
        {
        }
        Shutdown();
    }

    /// <summary>Closes the connection once, then its channels (ending their shells and subsystems), and tells the listeners.</summary>
    private void Shutdown()
    {
        lock (syncRoot)
        {
            if (sessionState == TransportState.f)
                return;
            sessionState = TransportState.f;
            connectionState = SessionStatus.Closed;
        }
        timer.Dispose();
        try
        {
            connection.Close();
        }
        catch (ObjectDisposedException)
        {
        }
        foreach (IChannelInfo channel in ((IClientConnection)this).GetChannels())
            if (channel != null)
                ((SshChannel)channel).Terminate();
        EventHandler handler = firstEventHandlers;
        if (handler != null)
            handler(this, EventArgs.Empty);
    }

    /// <summary>A failure while reading or handling: the client is told the reason, the error raised, the connection closed.</summary>
    private void Fail(Exception error)
    {
        if (sessionState == TransportState.f)
            return;
        SshServerKeyExchangeException sshError = error as SshServerKeyExchangeException;
        EventHandler<ValueEventArgs<Exception>> handler = errorHandlers;
        if (handler != null && !(sshError != null && sshError.Status == DisconnectReason.ConnectionLost))
            handler(this, new ValueEventArgs<Exception>(error));
        if (sshError != null && sshError.Status != DisconnectReason.ConnectionLost)
            Disconnect(sshError.Message, sshError.Status);
        else
            Shutdown();
    }

    /// <summary>Every 60 seconds: ends sessions past their allowed duration or transfer.</summary>
    private void CheckLimits(object state)
    {
        if (maxSessionDuration > 0 && DateTime.UtcNow - startTime > TimeSpan.FromSeconds(maxSessionDuration))
            Disconnect("Session time limit reached.", DisconnectReason.ByApplication);
        else if (maxSessionTransferredBytes > 0 && transferredBytes > maxSessionTransferredBytes)
            Disconnect("Session transfer limit reached.", DisconnectReason.ByApplication);
    }
}
