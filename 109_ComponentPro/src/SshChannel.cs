/*
 * Tracks one connection-layer channel: its local and remote ids, both flow-control windows, the
 * lifecycle flags in state and the attached handler. The connection service feeds incoming packets
 * to HandlePacket, which updates windows and flags under syncRoot and notifies the handler after
 * leaving the lock. A handler is attached either directly by StartHandler or by RequestSubsystem,
 * which sends a channel request and matches the success or failure reply through pendingReplies.
 * Received data reduces localWindow, AdjustWindow re-grants credit once it falls below half the
 * handler's window size, and outgoing control messages all go through one reused ChannelPacket.
 */
using System;
using System.Collections.Generic;

internal partial class SshChannel : IChannel, IChannelInfo 
{
    /// <summary>
    /// Channel state flags, guarded by syncRoot. Different members set distinct bits.
    /// </summary>
    private ChannelFlags state;
    private long bytesSent;
    /// <summary>
    /// Counted under syncRoot as data packets are accepted.
    /// </summary>
    private long bytesReceived;
    /// <summary>
    /// Null until a pty-req is accepted; window-change requests are refused while it is null.
    /// </summary>
    private string terminalType;
    private int terminalHeight;
    private int terminalWidth;
    private IChannelHandler channelHandler;
    private readonly ChannelServiceBase manager;
    private readonly DateTime createdTime;
    private readonly ChannelPacket outgoingPacket;
    private readonly SshTransport session;
    private readonly object syncRoot;
    /// <summary>
    /// One entry for each channel request this side sent, in send order; replies are matched first
    /// in, first out.
    /// </summary>
    private readonly Queue<PendingReply> pendingReplies;
    private readonly int localChannel;
    private readonly int remoteChannel;
    /// <summary>
    /// Bytes the peer may still send before more credit is granted; each data packet reduces it and
    /// AdjustWindow refills it.
    /// </summary>
    private long localWindow;
    /// <summary>
    /// Clamped by the constructor to the range 256 to 32768 bytes.
    /// </summary>
    private readonly uint remoteMaxPacketSize;
    /// <summary>
    /// Held in a long so that adding a uint32 adjustment can be compared with 2^32-1 without
    /// wrapping.
    /// </summary>
    private long remoteWindow;


    internal SshChannel(SshTransport session, ChannelServiceBase manager, ChannelOpenPacket openRequest, ChannelOpenConfirmationPacket confirmation, bool isInitiator)
    {
        this.syncRoot = new object();
        this.createdTime = DateTime.Now.ToUniversalTime();
        // When this side opened the channel, openRequest describes the local end and the
        // confirmation describes the remote end; otherwise the roles swap.
        if (isInitiator)
        {
            this.remoteChannel = confirmation.SenderChannel;
            this.remoteWindow = confirmation.InitialWindowSize;
            this.localChannel = openRequest.SenderChannel;
            this.localWindow = openRequest.InitialWindowSize;
            // Limits the peer's maximum packet size to 256 to 32768 bytes: an advertised 65536
            // becomes 32768, and an advertised 100 becomes 256.
            this.remoteMaxPacketSize = Math.Min(0x8000u, Math.Max(confirmation.MaximumPacketSize, 0x100u));
        }
        else
        {
            this.remoteChannel = openRequest.SenderChannel;
            this.remoteWindow = openRequest.InitialWindowSize;
            this.localChannel = confirmation.SenderChannel;
            this.localWindow = confirmation.InitialWindowSize;
            this.remoteMaxPacketSize = Math.Min(0x8000u, Math.Max(openRequest.MaximumPacketSize, 0x100u));
        }
        // A single reusable outgoing packet that is always addressed to the remote channel ID.
        // Sends lock on it so they do not overwrite each other.
        this.outgoingPacket = new ChannelPacket(this.remoteChannel);
        this.session = session;
        this.manager = manager;
        this.pendingReplies = new Queue<PendingReply>();
    }

    /// <summary>
    /// The handler gets the bytes before the window is re-evaluated, so credit is re-granted only
    /// after delivery.
    /// </summary>
    private void DeliverData(byte[] buffer, int offset, int count)
    {
        this.channelHandler.OnData(buffer, offset, count);
        this.AdjustWindow();
    }

    public int Send(byte[] buffer, int offset, int count)
    {
        return this.SendExtended(-1, buffer, offset, count);
    }

    private void SendMessage(SshMessageType packetType)
    {
        lock (this.outgoingPacket)
        {
            // SetPacketType drops any earlier message or data, so only the recipient channel
            // follows the type.
            this.outgoingPacket.SetPacketType(packetType);
            this.session.SendPacket(this.outgoingPacket);
        }
    }

    private void SendMessage(PacketData message)
    {
        lock (this.outgoingPacket)
        {
            this.outgoingPacket.SetMessage(message);
            this.session.SendPacket(this.outgoingPacket);
        }
    }


    /// <summary>
    /// Once Closing is set, HandlePacket rejects every further packet with a disconnect, and Exit
    /// and SendEof do nothing.
    /// </summary>
    internal void Terminate()
    {
        lock (this.syncRoot)
        {
            // The closing flag is set under the lock, but the subsystem is notified outside it so
            // that a callback cannot deadlock on syncRoot.
            this.state |= ChannelFlags.Closing;
            if (this.channelHandler == null)
            {
                return;
            }
        }
        this.channelHandler.OnClose();
    }

    /// <summary>
    /// Returns false instead of throwing when any state flag is already set or a handler already
    /// exists.
    /// </summary>
    internal bool StartHandler(IChannelHandler subsystem)
    {
        if (subsystem == null)
        {
            throw new ArgumentNullException("subsystem");
        }
        lock (this.syncRoot)
        {
            if (this.state != 0)
            {
                return false;
            }
            if (this.channelHandler != null)
            {
                return false;
            }
        }
        // channelHandler is assigned outside the lock, so two concurrent callers could both pass the checks
        // above.
        this.channelHandler = subsystem;
        lock (this.syncRoot)
        {
            // Start runs under syncRoot, and AdjustWindow then grants the first credit; with
            // localWindow at 0 and a WindowSize of 65536, the adjustment is 65536.
            this.state |= ChannelFlags.Started;
            this.channelHandler.Start();
            this.AdjustWindow();
        }
        return true;
    }

    public void Exit(int? exitStatus)
    {
        lock (this.syncRoot)
        {
            // At most one close is sent, and none after Terminate; checking and setting the flag
            // under syncRoot keeps two callers from both sending.
            if ((this.state & ChannelFlags.CloseSent) != ChannelFlags.CloseSent && (this.state & ChannelFlags.Closing) != ChannelFlags.Closing)
            {
                this.state |= ChannelFlags.CloseSent;
                if (exitStatus.HasValue)
                {
                    // The exit-status request goes out before the close, so the peer receives it
                    // while the channel is still open.
                    this.SendMessage(new ChannelRequestData("exit-status", exitStatus.Value));
                }
                this.SendMessage(SshMessageType.ChannelClose);
            }
        }
    }

    /// <summary>
    /// The caller has already read the recipient channel number; reader stands at the rest of the
    /// payload.
    /// </summary>
    internal void HandlePacket(SshMessageType packetType, SshDataBuffer reader)
    {
        if ((this.state & ChannelFlags.Closing) == ChannelFlags.Closing)
        {
            throw new SshServerKeyExchangeException(true, DisconnectReason.ByApplication, "Received packet in an unsuitable channel state.");
        }
        
        switch (packetType)
        {
            case SshMessageType.ChannelWindowAdjust:
                {
                    // Example: a remoteWindow of 4294000000 plus an adjustment of 1000000 gives
                    // 4295000000, which is above 4294967295, so the connection is dropped.
                    uint bytesToAdd = reader.ReadUInt32();
                    this.remoteWindow += bytesToAdd;
                    if (this.remoteWindow > 4294967295L)
                    {
                        throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Remote window size overflow.");
                    }
                }
                return;

            case SshMessageType.ChannelData:
            case SshMessageType.ChannelExtendedData:
                {
                    // The data type code is read and discarded, so extended data reaches the
                    // handler exactly like ordinary data.
                    if (packetType == SshMessageType.ChannelExtendedData)
                    {
                        reader.ReadInt32();
                    }
                    int length = reader.ReadInt32();
                    // An empty payload returns before any state or window check.
                    if (length == 0)
                    {
                        return;
                    }
                    lock (this.syncRoot)
                    {
                        // The mask passes only when Started is set and EofReceived is not, so data
                        // before start or after EOF is a protocol error.
                        if ((this.state & (ChannelFlags.Started | ChannelFlags.EofReceived)) != ChannelFlags.Started)
                        {
                            throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Received data in an unsuitable channel state.");
                        }
                        if (length > this.localWindow)
                        {
                            throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Received too much data, exceeding the local window size.");
                        }
                        // The window and the counter are updated under the lock, and delivery
                        // happens after it is released.
                        this.localWindow -= length;
                        this.bytesReceived += length;
                    }
                    // The handler reads straight from the reader's buffer at the current index,
                    // and Skip then moves past the data.
                    this.DeliverData(reader.GetBuffer(), reader.Index, length);
                    reader.Skip(length);
                }
                return;

            case SshMessageType.ChannelEof:
                lock (this.syncRoot)
                {
                    // A second EOF is a protocol error.
                    if ((this.state & ChannelFlags.EofReceived) == ChannelFlags.EofReceived)
                    {
                        throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Received EOF in an unsuitable channel state.");
                    }
                    this.state |= ChannelFlags.EofReceived;
                    if (this.channelHandler == null)
                    {
                        // Without a handler the channel closes its own side; Exit takes syncRoot
                        // again, which Monitor allows on the same thread.
                        this.Exit(null);
                        return;
                    }
                }
                this.channelHandler.OnEof();
                return;

            case SshMessageType.ChannelClose:
                lock (this.syncRoot)
                {
                    // A second close is a protocol error; after this returns, ConnectionService
                    // releases the local id.
                    if ((this.state & ChannelFlags.CloseReceived) == ChannelFlags.CloseReceived)
                    {
                        throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Received EOF in an unsuitable channel state.");
                    }
                    this.state |= ChannelFlags.CloseReceived;
                    if (this.channelHandler == null)
                    {
                        return;
                    }
                }
                this.channelHandler.OnClose();
                return;

            case SshMessageType.ChannelRequest:
                {
                    ChannelRequestData request = new ChannelRequestData(reader);
                    string requestType = request.RequestType;
                    // If TryStartSession returns false, the request falls through to the failure
                    // reply at the end.
                    if (requestType == "shell")
                    {
                        if (this.TryStartSession(null, null, request.WantReply))
                        {
                            return;
                        }
                    }
                    else if (requestType == "exec")
                    {
                        if (this.TryStartSession(null, request.Text, request.WantReply))
                        {
                            return;
                        }
                    }
                    else if (requestType == "subsystem")
                    {
                        if (this.TryStartSession(request.Text, null, request.WantReply))
                        {
                            return;
                        }
                    }
                    else if (requestType == "pty-req")
                    {
                        // A terminal request is accepted only before a subsystem is attached, and
                        // its values are stored for later use. Note that terminalWidth holds the first number
                        // and terminalHeight the second.
                        if (this.channelHandler == null)
                        {
                            this.terminalType = request.Text;
                            this.terminalWidth = request.Width;
                            this.terminalHeight = request.Height;
                            if (request.WantReply)
                            {
                                this.SendMessage(SshMessageType.ChannelSuccess);
                            }
                            return;
                        }
                    }
                    else if (requestType == "window-change" && this.terminalType != null)
                    {
                        // Honoured only after a pty-req stored a terminal type. The new size is
                        // kept even when no handler is attached yet, and RequestSubsystem passes
                        // it on later.
                        this.terminalWidth = request.Width;
                        this.terminalHeight = request.Height;
                        if (this.channelHandler != null)
                        {
                            this.channelHandler.SetTerminal(this.terminalType, this.terminalWidth, this.terminalHeight);
                        }
                        if (request.WantReply)
                        {
                            this.SendMessage(SshMessageType.ChannelSuccess);
                        }
                        return;
                    }
                    // Unknown request types and start requests that TryStartSession declined end
                    // here, and get a reply only if one was wanted.
                    if (request.WantReply)
                    {
                        this.SendMessage(SshMessageType.ChannelFailure);
                    }
                    return;
                }

            case SshMessageType.ChannelSuccess:
            case SshMessageType.ChannelFailure:
                {
                    // Each reply must match a request we sent, in order. A reply with no matching
                    // request leaves pending as None, which is rejected.
                    PendingReply pending = PendingReply.None;
                    lock (this.syncRoot)
                    {
                        if (this.pendingReplies.Count > 0)
                        {
                            pending = this.pendingReplies.Dequeue();
                        }
                    }
                    if (pending != PendingReply.Request)
                    {
                        throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
                    }
                    // RequestSubsystem set the handler before queuing its request, so the handler
                    // is non-null here. Success marks the channel started and grants the first
                    // window, and failure closes the handler.
                    if (packetType == SshMessageType.ChannelSuccess)
                    {
                        lock (this.syncRoot)
                        {
                            this.state |= ChannelFlags.Started;
                        }
                        this.channelHandler.Start();
                        this.AdjustWindow();
                        return;
                    }
                    this.channelHandler.OnClose();
                    return;
                }

            default:
                throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unknown packet received.");
        }
    }

    /// <summary>
    /// The window is refilled only after it falls below half of the subsystem size. For example,
    /// with a size of 65536 and localWindow at 30000, the adjustment is 35536. This avoids sending many tiny
    /// adjustments.
    /// </summary>
    public void AdjustWindow()
    {
        lock (this.syncRoot)
        {
            uint windowAdjustment = 0;
            // Requires an attached handler; WindowSize is read on every call, so the handler's
            // current value sets the target.
            int windowSize = this.channelHandler.WindowSize;
            // Nothing is sent when WindowSize is below localWindow; with an odd size the half
            // rounds down, so 65535 gives 32767.
            if ((windowSize >= this.localWindow) && (this.localWindow < (windowSize / 2)))
            {
                windowAdjustment = (uint)(windowSize - this.localWindow);
                this.localWindow = windowSize;
            }
            if (windowAdjustment > 0)
            {
                this.SendMessage(new WindowAdjustData(windowAdjustment));
            }
        }
    }

    public void SendEof()
    {
        lock (this.syncRoot)
        {
            // At most one EOF is sent, and none after Terminate.
            if ((this.state & ChannelFlags.EofSent) != ChannelFlags.EofSent && (this.state & ChannelFlags.Closing) != ChannelFlags.Closing)
            {
                this.state |= ChannelFlags.EofSent;
                this.SendMessage(SshMessageType.ChannelEof);
            }
        }
    }

    /// <summary>
    /// Unlike StartHandler, this throws a disconnect exception when any state flag is set or a
    /// handler already exists.
    /// </summary>
    void IChannelInfo.RequestSubsystem(IChannelHandler subsystem, string command)
    {
        lock (this.syncRoot)
        {
            if (this.state != 0)
            {
                throw new SshServerKeyExchangeException(true, DisconnectReason.ByApplication, "Subsystem cannot be requested in the current state.");
            }
            if (this.channelHandler != null)
            {
                throw new SshServerKeyExchangeException(true, DisconnectReason.ByApplication, "Subsystem was already requested.");
            }
            this.channelHandler = subsystem;
        }
        // Passes the stored pty values, which are null and 0 when no pty-req was received.
        this.channelHandler.SetTerminal(this.terminalType, this.terminalWidth, this.terminalHeight);
        string name = subsystem.Name;
        string subsystemName = name;
        // A handler named null with command "ls" sends exec "ls", and one named "shell" with a
        // null command sends shell. Any other name, such as "sftp", sends subsystem with that name
        // as the command and initializes the handler without a command.
        if ((subsystemName == null) || (subsystemName == "exec") || (subsystemName == "shell"))
        {
            this.channelHandler.Initialize(this, command);
            if (command != null)
            {
                name = "exec";
            }
            else
            {
                name = "shell";
            }
        }
        else
        {
            this.channelHandler.Initialize(this, null);
            command = subsystem.Name;
            name = "subsystem";
        }
        // Sending and queuing happen under one lock, and reply handling dequeues under the same
        // lock, so a reply cannot be matched before its entry exists.
        lock (this.syncRoot)
        {
            ChannelRequestData request = new ChannelRequestData(name, command);
            this.SendMessage(request);
            this.pendingReplies.Enqueue(PendingReply.Request);
        }
    }

    string IChannel.ClientName
    {
        get
        {
            return this.session.ClientVersion;
        }
    }

    /// <summary>
    /// Reflects only a close received from the peer, not one this side sent.
    /// </summary>
    bool IChannel.IsClosed
    {
        get
        {
            return (this.state & ChannelFlags.CloseReceived) == ChannelFlags.CloseReceived;
        }
    }

    DateTime IChannelInfo.CreatedTime
    {
        get
        {
            return this.createdTime;
        }
    }

    int IChannel.ChannelId
    {
        get
        {
            return this.localChannel;
        }
    }

    public int LocalChannel
    {
        get
        {
            return this.localChannel;
        }
    }

    public int RemoteChannel
    {
        get
        {
            return this.remoteChannel;
        }
    }


    long IChannelInfo.BytesReceived
    {
        get
        {
            return this.bytesReceived;
        }
    }

    long IChannelInfo.BytesSent
    {
        get
        {
            return this.bytesSent;
        }
    }

    string IChannelInfo.HandlerName
    {
        get
        {
            if (this.channelHandler == null)
            {
                return "none";
            }
            return this.channelHandler.Name;
        }
    }

    IChannelHandler IChannelInfo.Manager
    {
        get
        {
            return this.channelHandler;
        }
    }

    private partial class ChannelPacket : SshPacket
    {
        /// <summary>
        /// When set, this message body is written instead of any raw data.
        /// </summary>
        private PacketData message;
        private int dataOffset;
        private int dataLength;
        private int dataTypeCode;
        private byte[] data;
        private readonly int recipientChannel;

        /// <summary>
        /// The default type is replaced by SetMessage or SetPacketType before each send.
        /// </summary>
        public ChannelPacket(int recipientChannel) : base(default(SshMessageType))
        {
            this.recipientChannel = recipientChannel;
        }

        public void SetMessage(PacketData message)
        {
            this.message = message;
            this.data = null;
            this.PacketType = message.PacketType;
        }

        public void SetPacketType(SshMessageType packetType)
        {
            this.message = null;
            this.data = null;
            this.PacketType = packetType;
        }

        protected override void WriteFields(SshDataBuffer writer)
        {
            // The recipient channel always comes first, followed by the message body or the data.
            writer.Write(this.recipientChannel);
            if (this.message != null)
            {
                this.message.WriteTo(writer);
            }
            else if (this.data != null)
            {
                // A type code of -1 leaves out the code field, giving the ordinary data layout;
                // any other value gives the extended-data layout.
                if (this.dataTypeCode != -1)
                {
                    writer.Write(this.dataTypeCode);
                }
                writer.WriteBinary(this.data, this.dataOffset, this.dataLength);
            }
        }

        public override bool Ignorable
        {
            get
            {
                // Bare messages and raw data report true, as does any message body other than
                // ChannelRequestData; a channel request reports true only when it wants a reply.
                if (this.message == null)
                {
                    return true;
                }
                ChannelRequestData request = this.message as ChannelRequestData;
                return ((request == null) || request.WantReply);
            }
        }
    }

    private enum PendingReply
    {
        None,
        Request
    }
}
