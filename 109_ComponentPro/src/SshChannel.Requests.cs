using System;
using System.Threading;

/// <summary>
/// The data send and the start of a shell, exec or subsystem of SshChannel (RFC 4254 sections 5.2 and 6.5).
/// </summary>
internal partial class SshChannel
{
    /// <summary>
    /// Sends data in packets no larger than the peer's maximum packet size and its window, waiting for window
    /// adjustments; a data type of -1 is ordinary data, any other extended data of that type.
    /// </summary>
    public int SendExtended(int dataType, byte[] buffer, int offset, int count)
    {
        int sent = 0;
        while (sent < count)
        {
            int chunk;
            lock (this.syncRoot)
            {
                if ((this.state & (ChannelFlags.Closing | ChannelFlags.CloseSent | ChannelFlags.CloseReceived)) != 0)
                {
                    throw new SshServerKeyExchangeException(false, DisconnectReason.ByApplication, "The channel is closed.");
                }
                if (this.remoteWindow <= 0)
                {
                    Monitor.Wait(this.syncRoot, 50);
                    continue;
                }
                chunk = (int)Math.Min(Math.Min(count - sent, this.remoteWindow), this.remoteMaxPacketSize - 64);
                this.remoteWindow -= chunk;
                this.bytesSent += chunk;
            }
            lock (this.outgoingPacket)
            {
                this.outgoingPacket.SetData(dataType, buffer, offset + sent, chunk);
                this.session.SendPacket(this.outgoingPacket);
            }
            sent += chunk;
        }
        return sent;
    }

    /// <summary>
    /// Asks the user's session for the handler of a shell (no names), an exec (a command) or a subsystem (its name),
    /// answers the request and starts the handler. False when there is none.
    /// </summary>
    private bool TryStartSession(string subsystemName, string command, bool wantReply)
    {
        if (this.channelHandler != null)
        {
            return false;
        }
        string name = subsystemName ?? (command != null ? "exec" : "shell");
        string error;
        IChannelHandler handler = this.manager.OpenSubsystem(name, command, out error);
        if (handler == null)
        {
            return false;
        }
        handler.SetTerminal(this.terminalType, this.terminalWidth, this.terminalHeight);
        handler.Initialize(this, command);
        if (wantReply)
        {
            this.SendMessage(SshMessageType.ChannelSuccess);
        }
        return this.StartHandler(handler);
    }

    private partial class ChannelPacket
    {
        public void SetData(int typeCode, byte[] buffer, int offset, int length)
        {
            this.message = null;
            this.data = buffer;
            this.dataOffset = offset;
            this.dataLength = length;
            this.dataTypeCode = typeCode;
            this.PacketType = typeCode == -1 ? SshMessageType.ChannelData : SshMessageType.ChannelExtendedData;
        }
    }
}

/// <summary>
/// A channel request (RFC 4254): its type and want-reply flag, then pty-req's terminal and size, window-change's
/// size, exec's command, subsystem's name, or exit-status's code.
/// </summary>
internal class ChannelRequestData : PacketData
{
    private readonly string requestType;
    private readonly bool wantReply;
    private readonly string text;
    private readonly int first;
    private readonly int second;
    private readonly int? exitStatus;

    public ChannelRequestData(SshDataBuffer reader) : base(SshMessageType.ChannelRequest)
    {
        try
        {
            requestType = reader.ReadString();
            wantReply = reader.ReadBoolean();
            switch (requestType)
            {
                case "pty-req":
                    text = reader.ReadString();
                    first = reader.ReadInt32();
                    second = reader.ReadInt32();
                    break;
                case "window-change":
                    first = reader.ReadInt32();
                    second = reader.ReadInt32();
                    break;
                case "exec":
                case "subsystem":
                    text = reader.ReadString();
                    break;
            }
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public ChannelRequestData(string requestType, int exitStatus) : base(SshMessageType.ChannelRequest)
    {
        this.requestType = requestType;
        this.exitStatus = exitStatus;
    }

    public ChannelRequestData(string requestType, string command) : base(SshMessageType.ChannelRequest)
    {
        this.requestType = requestType;
        this.text = command;
        this.wantReply = true;
    }

    public override void WriteTo(SshDataBuffer writer)
    {
        writer.Write(requestType);
        writer.Write(wantReply);
        if (exitStatus.HasValue)
        {
            writer.Write(exitStatus.Value);
        }
        else if (text != null)
        {
            writer.Write(text);
        }
    }

    public string RequestType { get { return requestType; } }
    public bool WantReply { get { return wantReply; } }
    public string Text { get { return text; } }
    public int Width { get { return first; } }
    public int Height { get { return second; } }
}
