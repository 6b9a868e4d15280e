/*
 * Dispatches connection-layer messages for one server session, replying through the transport that
 * Attach stores. Global requests are always refused, and success, failure and open-confirmation
 * messages are treated as protocol errors. A channel open of type session is confirmed at once,
 * while direct-tcpip first goes through TryOpenForwarding with a callback. Per-channel messages
 * are routed by recipient number to their SshChannel, and the number is freed once a close has
 * been handled.
 */
using System;

internal class ConnectionService : ChannelServiceBase 
{
    /// <summary>
    /// Set by Attach and null until then, so HandleMessage and the open helpers depend on Attach
    /// having run first.
    /// </summary>
    private SshTransport session;

    public ConnectionService(IUserSession settings) : base(settings)
    {
    }

    /// <summary>
    /// The reply is addressed to the peer's sender channel taken from the request, since no local
    /// channel exists for it.
    /// </summary>
    private void SendOpenFailure(ChannelOpenPacket request, ChannelOpenFailureReason reason, string description)
    {
        ChannelOpenFailurePacket failure = new ChannelOpenFailurePacket(request.SenderChannel, reason, description);
        this.session.SendPacket(failure);
    }

    /// <summary>
    /// A false return means no attempt was started, and the peer gets AdministrativelyProhibited
    /// right away. A started attempt that yields no handler is answered later, from the callback,
    /// with ConnectFailed.
    /// </summary>
    private void OpenDirectTcpIp(ChannelOpenPacket request)
    {
        TunnelRequest state = new TunnelRequest();
        state.request = request;
        state.owner = this;
        if (!this.TryOpenForwarding(state.request.TargetHost, state.request.TargetPort, new Action<IChannelHandler>(state.OnTunnelStarted)))
        {
            this.SendOpenFailure(state.request, ChannelOpenFailureReason.AdministrativelyProhibited, "Unable to start tunnel.");
        }
    }

    protected internal override void Attach(SshTransport session)
    {
        base.Attach(session);
        this.session = session;
    }

    protected internal override void HandleMessage(SshMessageType packetType, SshDataBuffer reader)
    {
        switch (packetType)
        {
            case SshMessageType.GlobalRequest:
                {
                    GlobalRequestPacket request = new GlobalRequestPacket(reader);
                    // A reply goes out only when the peer asked for one; either way the request is
                    // refused.
                    if (request.WantReply)
                    {
                        RequestFailurePacket reply = new RequestFailurePacket();
                        this.session.SendPacket(reply);
                    }
                    return;
                }
            case SshMessageType.RequestSuccess:
            case SshMessageType.RequestFailure:
            case SshMessageType.ChannelOpenConfirmation:
            case SshMessageType.ChannelOpenFailure:
                throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");

            case SshMessageType.ChannelOpen:
                {
                    // Parse failures inside ChannelOpenPacket surface as protocol-error exceptions
                    // before any channel number is reserved.
                    ChannelOpenPacket openRequest = new ChannelOpenPacket(reader);
                    string channelType = openRequest.Name;
                    if (channelType == "session")
                    {
                        this.OpenSessionChannel(openRequest);
                        return;
                    }
                    if (channelType == "direct-tcpip")
                    {
                        this.OpenDirectTcpIp(openRequest);
                        return;
                    }
                    this.SendOpenFailure(openRequest, ChannelOpenFailureReason.UnknownChannelType, "Unsupported channel type.");
                    return;
                }
            case SshMessageType.ChannelWindowAdjust:
            case SshMessageType.ChannelData:
            case SshMessageType.ChannelExtendedData:
            case SshMessageType.ChannelEof:
            case SshMessageType.ChannelClose:
            case SshMessageType.ChannelRequest:
            case SshMessageType.ChannelSuccess:
            case SshMessageType.ChannelFailure:
                {
                    int channelNumber;
                    try
                    {
                        // The first field of every per-channel message is the recipient channel
                        // number; the reader is left at the rest of the payload for
                        // SshChannel.HandlePacket.
                        channelNumber = reader.ReadInt32();
                    }
                    catch (Exception exception)
                    {
                        throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
                    }
                    SshChannel channel = this.GetChannel(channelNumber);
                    channel.HandlePacket(packetType, reader);
                    if (packetType == SshMessageType.ChannelClose)
                    {
                        // Released only after HandlePacket returns without throwing, so a rejected
                        // close keeps the id reserved.
                        this.ReleaseChannelId(channelNumber);
                    }
                    return;
                }
            default:
                throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unknown packet received.");
        }
    }

    /// <summary>
    /// Reserves a local id and builds the channel as the non-initiating side. It registers the
    /// channel before sending the confirmation, so packets that follow the confirmation can be
    /// routed to it, and it frees the id if any step throws.
    /// </summary>
    private SshChannel OpenSessionChannel(ChannelOpenPacket openRequest)
    {
        int channelNumber = this.ReserveChannelId();
        bool flag = false;
        SshChannel result;
        try
        {
            ChannelOpenConfirmationPacket confirmation = new ChannelOpenConfirmationPacket(openRequest.SenderChannel, channelNumber, 0);
            SshChannel channel = new SshChannel(this.session, this, openRequest, confirmation, false);
            this.SetChannel(channelNumber, channel);
            this.session.SendPacket(confirmation);
            flag = true;
            result = channel;
        }
        finally
        {
            if (!flag)
            {
                this.ReleaseChannelId(channelNumber);
            }
        }
        return result;
    }

    private sealed class TunnelRequest
    {
        public ConnectionService owner;
        public ChannelOpenPacket request;

        public void OnTunnelStarted(IChannelHandler subsystem)
        {
            // A null handler means the tunnel could not start; no channel id has been reserved
            // yet, so only a failure reply is sent.
            if (subsystem == null)
            {
                this.owner.SendOpenFailure(this.request, ChannelOpenFailureReason.ConnectFailed, "Unable to start tunnel.");
            }
            else
            {
                // The handler is initialized with the new channel and no command before
                // StartHandler marks the channel started and grants the first window.
                SshChannel channel = this.owner.OpenSessionChannel(this.request);
                subsystem.Initialize(channel, null);
                channel.StartHandler(subsystem);
            }
        }
    }
}
