using System;
using System.Collections.Generic;

internal partial class SshChannel : IChannel, IChannelInfo 
{
    /// <summary>
    /// Channel state flags, guarded by te. Different members set distinct bits: a marks started, b
    /// marks closing, c marks EOF sent, d marks close sent, e marks EOF received and f marks close
    /// received.
    /// </summary>
    private ChannelFlags a;
    private long sv;
    private long b;
    private string sw;
    private int sx;
    private int sy;
    private IChannelHandler sz;
    private readonly ChannelServiceBase ta;
    private readonly DateTime tb;
    private readonly ChannelPacket tc;
    private readonly SshTransport td;
    private readonly object te;
    private readonly Queue<PendingReply> tf;
    private readonly int c;
    private readonly int d;
    private long tg;
    private readonly uint th;
    private long ti;


    /// <summary>
    /// Which packet supplies each ID and window size depends on which side opened the channel.
    /// </summary>
    internal SshChannel(SshTransport session, ChannelServiceBase manager, ChannelOpenPacket openRequest, ChannelOpenConfirmationPacket confirmation, bool isInitiator)
    {
        this.te = new object();
        this.tb = DateTime.Now.ToUniversalTime();
        if (isInitiator)
        {
            this.d = confirmation.SenderChannel;
            this.ti = confirmation.InitialWindowSize;
            this.c = openRequest.SeldaniaInt321;
            this.tg = openRequest.SeldaniaUInt32;
            // The peer's maximum packet size is clamped to the range 256 to 32768. For example,
            // 0x10 becomes 0x100, and 0x100000 becomes 0x8000.
            this.th = Math.Min(0x8000u, Math.Max(confirmation.MaximumPacketSize, 0x100u));
        }
        else
        {
            this.d = openRequest.SeldaniaInt321;
            this.ti = openRequest.SeldaniaUInt32;
            this.c = confirmation.SenderChannel;
            this.tg = confirmation.InitialWindowSize;
            this.th = Math.Min(0x8000u, Math.Max(openRequest.SeldaniaUInt321, 0x100u));
        }
        // A single reusable outgoing packet that is always addressed to the remote channel ID d.
        // Sends lock on it so they do not overwrite each other.
        this.tc = new ChannelPacket(this.d);
        this.td = session;
        this.ta = manager;
        this.tf = new Queue<PendingReply>();
    }

    private void DeliverData(byte[] buffer, int offset, int count)
    {
        this.sz.OnData(buffer, offset, count);
        // After data is handed to the subsystem, the window may need to be replenished.
        this.AdjustWindow();
    }

    public int Send(byte[] buffer, int offset, int count)
    {
        return this.SendExtended(-1, buffer, offset, count);
    }

    private void SendMessage(SshMessageType packetType)
    {
        lock (this.tc)
        {
            this.tc.SetPacketType(packetType);
            this.td.SendPacket(this.tc);
        }
    }

    private void SendMessage(PacketData message)
    {
        lock (this.tc)
        {
            this.tc.SetMessage(message);
            this.td.SendPacket(this.tc);
        }
    }


    internal void Terminate()
    {
        lock (this.te)
        {
            ChannelFlags a = this.a;
            ChannelFlags iflag = ChannelFlags.b;
            // The closing flag is set under the lock, but the subsystem is notified outside it so
            // that a callback cannot deadlock on te.
            this.a = a | iflag;
            if (this.sz == null)
            {
                return;
            }
        }
        this.sz.OnClose();
    }

    internal bool StartHandler(IChannelHandler subsystem)
    {
        if (subsystem == null)
        {
            throw new ArgumentNullException("subsystem");
        }
        lock (this.te)
        {
            // The subsystem can attach only to a channel with no state flags set and no subsystem
            // already attached.
            if (this.a != 0)
            {
                return false;
            }
            if (this.sz != null)
            {
                return false;
            }
        }
        // sz is assigned outside the lock, so two concurrent callers could both pass the checks
        // above.
        this.sz = subsystem;
        lock (this.te)
        {
            ChannelFlags a = this.a;
            ChannelFlags iflag = ChannelFlags.a;
            this.a = a | iflag;
            this.sz.Start();
            this.AdjustWindow();
        }
        return true;
    }

    public void Exit(int? exitStatus)
    {
        lock (this.te)
        {
            // Close is sent at most once, and never after local closing has begun. The exit status
            // goes out before the close packet.
            if ((this.a & ChannelFlags.d) != ChannelFlags.d && (this.a & ChannelFlags.b) != ChannelFlags.b)
            {
                ChannelFlags a = this.a;
                ChannelFlags iflag = ChannelFlags.d;
                this.a = a | iflag;
                if (exitStatus.HasValue)
                {
                    this.SendMessage(new ChannelRequestData("exit-status", exitStatus.Value));
                }
                this.SendMessage(SshMessageType.ChannelClose);
            }
        }
    }

    internal void HandlePacket(SshMessageType packetType, SshDataBuffer reader)
    {
        if ((this.a & ChannelFlags.b) == ChannelFlags.b)
        {
            throw new SshServerKeyExchangeException(true, DisconnectReason.ByApplication, "Received packet in an unsuitable channel state.");
        }
        
        switch (packetType)
        {
            case SshMessageType.ChannelWindowAdjust:
                {
                    uint bytesToAdd = reader.ReadUInt32();
                    this.ti += bytesToAdd;
                    // The sum is kept in a long so that overflow beyond the 32-bit window limit is
                    // detected instead of wrapping.
                    if (this.ti > 4294967295L)
                    {
                        throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Remote window size overflow.");
                    }
                }
                return;

            case SshMessageType.ChannelData:
            case SshMessageType.ChannelExtendedData:
                {
                    // Extended data carries a type code before the length, and this code skips the
                    // type code.
                    if (packetType == SshMessageType.ChannelExtendedData)
                    {
                        reader.ReadInt32();
                    }
                    int length = reader.ReadInt32();
                    // Zero-length data is ignored without checking state or window.
                    if (length == 0)
                    {
                        return;
                    }
                    lock (this.te)
                    {
                        // Data is accepted only on a started channel that has not yet received
                        // EOF.
                        if ((this.a & (ChannelFlags.a | ChannelFlags.e)) != ChannelFlags.a)
                        {
                            throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Received data in an unsuitable channel state.");
                        }
                        // The peer must not send more than the window we advertised. Each accepted
                        // payload shrinks the local window.
                        if (length > this.tg)
                        {
                            throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Received too much data, exceeding the local window size.");
                        }
                        this.tg -= length;
                        this.b += length;
                    }
                    this.DeliverData(reader.GetBuffer(), reader.Index, length);
                    reader.Skip(length);
                }
                return;

            case SshMessageType.ChannelEof:
                lock (this.te)
                {
                    if ((this.a & ChannelFlags.e) == ChannelFlags.e)
                    {
                        throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Received EOF in an unsuitable channel state.");
                    }
                    ChannelFlags a = this.a;
                    ChannelFlags iflag = ChannelFlags.e;
                    this.a = a | iflag;
                    if (this.sz == null)
                    {
                        // With no subsystem attached, a received EOF closes the channel
                        // immediately.
                        this.Exit(null);
                        return;
                    }
                }
                this.sz.OnEof();
                return;

            case SshMessageType.ChannelClose:
                lock (this.te)
                {
                    if ((this.a & ChannelFlags.f) == ChannelFlags.f)
                    {
                        throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Received EOF in an unsuitable channel state.");
                    }
                    ChannelFlags a = this.a;
                    ChannelFlags iflag = ChannelFlags.f;
                    this.a = a | iflag;
                    if (this.sz == null)
                    {
                        return;
                    }
                }
                this.sz.OnClose();
                return;

            case SshMessageType.ChannelRequest:
                {
                    ChannelRequestData request = new ChannelRequestData(reader);
                    string requestType = request.SeldaniaString;
                    if (requestType == "shell")
                    {
                        if (this.TryStartSession(null, null, request.SeldaniaBoolean))
                        {
                            return;
                        }
                    }
                    else if (requestType == "exec")
                    {
                        if (this.TryStartSession(null, request.SeldaniaString1, request.SeldaniaBoolean))
                        {
                            return;
                        }
                    }
                    else if (requestType == "subsystem")
                    {
                        if (this.TryStartSession(request.SeldaniaString1, null, request.SeldaniaBoolean))
                        {
                            return;
                        }
                    }
                    else if (requestType == "pty-req")
                    {
                        // A terminal request is accepted only before a subsystem is attached, and
                        // its values are stored for later use. Note that sy holds the first number
                        // and sx the second.
                        if (this.sz == null)
                        {
                            this.sw = request.SeldaniaString1;
                            this.sy = request.SeldaniaInt32;
                            this.sx = request.SeldaniaInt321;
                            if (request.SeldaniaBoolean)
                            {
                                this.SendMessage(SshMessageType.ChannelSuccess);
                            }
                            return;
                        }
                    }
                    else if (requestType == "window-change" && this.sw != null)
                    {
                        this.sy = request.SeldaniaInt32;
                        this.sx = request.SeldaniaInt321;
                        if (this.sz != null)
                        {
                            this.sz.SetTerminal(this.sw, this.sy, this.sx);
                        }
                        if (request.SeldaniaBoolean)
                        {
                            this.SendMessage(SshMessageType.ChannelSuccess);
                        }
                        return;
                    }
                    // Unhandled or failed requests are refused only when the peer asked for a
                    // reply.
                    if (request.SeldaniaBoolean)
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
                    lock (this.te)
                    {
                        if (this.tf.Count > 0)
                        {
                            pending = this.tf.Dequeue();
                        }
                    }
                    if (pending != PendingReply.Request)
                    {
                        throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
                    }
                    if (packetType == SshMessageType.ChannelSuccess)
                    {
                        lock (this.te)
                        {
                            ChannelFlags a = this.a;
                            ChannelFlags iflag = ChannelFlags.a;
                            this.a = a | iflag;
                        }
                        // A success reply starts the subsystem and opens the window. A failure
                        // reply closes it.
                        this.sz.Start();
                        this.AdjustWindow();
                        return;
                    }
                    this.sz.OnClose();
                    return;
                }

            default:
                throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unknown packet received.");
        }
    }

    /// <summary>
    /// The window is refilled only after it falls below half of the subsystem size. For example,
    /// with a size of 65536 and tg at 30000, the adjustment is 35536. This avoids sending many tiny
    /// adjustments.
    /// </summary>
    public void AdjustWindow()
    {
        lock (this.te)
        {
            uint windowAdjustment = 0;
            int windowSize = this.sz.SeldaniaInt32;
            if ((windowSize >= this.tg) && (this.tg < (windowSize / 2)))
            {
                windowAdjustment = (uint)(windowSize - this.tg);
                this.tg = windowSize;
            }
            if (windowAdjustment > 0)
            {
                this.SendMessage(new WindowAdjustData(windowAdjustment));
            }
        }
    }

    public void SendEof()
    {
        lock (this.te)
        {
            // EOF is sent at most once, and never after closing has begun.
            if ((this.a & ChannelFlags.c) != ChannelFlags.c && (this.a & ChannelFlags.b) != ChannelFlags.b)
            {
                ChannelFlags a = this.a;
                ChannelFlags iflag = ChannelFlags.c;
                this.a = a | iflag;
                this.SendMessage(SshMessageType.ChannelEof);
            }
        }
    }

    void IChannelInfo.RequestSubsystem(IChannelHandler subsystem, string command)
    {
        lock (this.te)
        {
            if (this.a != 0)
            {
                throw new SshServerKeyExchangeException(true, DisconnectReason.ByApplication, "Subsystem cannot be requested in the current state.");
            }
            if (this.sz != null)
            {
                throw new SshServerKeyExchangeException(true, DisconnectReason.ByApplication, "Subsystem was already requested.");
            }
            this.sz = subsystem;
        }
        this.sz.SetTerminal(this.sw, this.sy, this.sx);
        string name = subsystem.Name;
        string subsystemName = name;
        // A null, exec or shell name becomes an exec request when there is a command and a shell
        // request otherwise. Any other name is sent as a subsystem request named after the
        // subsystem.
        if ((subsystemName == null) || (subsystemName == "exec") || (subsystemName == "shell"))
        {
            this.sz.Initialize(this, command);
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
            this.sz.Initialize(this, null);
            command = subsystem.Name;
            name = "subsystem";
        }
        lock (this.te)
        {
            ChannelRequestData request = new ChannelRequestData(name, command);
            this.SendMessage(request);
            // The expected reply is queued under the same lock as the send, so the order of
            // replies matches the order of requests.
            this.tf.Enqueue(PendingReply.Request);
        }
    }

    string IChannel.ClientName
    {
        get
        {
            return this.td.SeldaniaString;
        }
    }

    bool IChannel.SeldaniaBoolean
    {
        get
        {
            return (this.a & ChannelFlags.f) == ChannelFlags.f;
        }
    }

    DateTime IChannelInfo.SeldaniaDateTime
    {
        get
        {
            return this.tb;
        }
    }

    int IChannel.SeldaniaInt321
    {
        get
        {
            return this.c;
        }
    }

    public int SeldaniaInt322
    {
        get
        {
            return this.c;
        }
    }

    public int SeldaniaInt323
    {
        get
        {
            return this.d;
        }
    }


    long IChannelInfo.SeldaniaInt64
    {
        get
        {
            return this.b;
        }
    }

    long IChannelInfo.SeldaniaInt641
    {
        get
        {
            return this.sv;
        }
    }

    string IChannelInfo.SeldaniaString
    {
        get
        {
            if (this.sz == null)
            {
                return "none";
            }
            return this.sz.Name;
        }
    }

    IChannelHandler IChannelInfo.Manager
    {
        get
        {
            return this.sz;
        }
    }

    private partial class ChannelPacket : SshPacket
    {
        private PacketData message;
        private int dataOffset;
        private int dataLength;
        private int dataTypeCode;
        private byte[] data;
        private readonly int recipientChannel;

        /// <summary>
        /// The packet type is a placeholder until one of the setters assigns the real type.
        /// </summary>
        public ChannelPacket(int recipientChannel) : base(default(SshMessageType))
        {
            this.recipientChannel = recipientChannel;
        }

        /// <summary>
        /// Setting a message clears any raw data, so exactly one payload is written.
        /// </summary>
        public void SetMessage(PacketData message)
        {
            this.message = message;
            this.data = null;
            this.PacketType = message.SeldaniaSftpAuthPacketType;
        }

        public void SetPacketType(SshMessageType packetType)
        {
            this.message = null;
            this.data = null;
            this.PacketType = packetType;
        }

        protected override void WriteFields(SshDataBuffer writer)
        {
            writer.Write(this.recipientChannel);
            if (this.message != null)
            {
                this.message.WriteTo(writer);
            }
            else if (this.data != null)
            {
                // A data type code of -1 means ordinary data, so no type code is written.
                if (this.dataTypeCode != -1)
                {
                    writer.Write(this.dataTypeCode);
                }
                writer.WriteBinary(this.data, this.dataOffset, this.dataLength);
            }
        }

        /// <summary>
        /// Bare packets and non-request messages may be dropped. A request may be dropped only if
        /// its flag is set.
        /// </summary>
        public override bool Ignorable
        {
            get
            {
                if (this.message == null)
                {
                    return true;
                }
                ChannelRequestData request = this.message as ChannelRequestData;
                return ((request == null) || request.SeldaniaBoolean);
            }
        }
    }

    private enum PendingReply
    {
        None,
        Request
    }
}
