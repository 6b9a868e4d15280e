/*
 * Represents the channel-open message in both directions. The reading constructor parses the
 * channel type, sender channel, initial window and maximum packet size. When the type is
 * direct-tcpip it also reads a target host and port, and it turns any read failure into a
 * protocol-error exception. The sending constructor fixes the maximum packet size, and WriteFields
 * writes only the four common fields, so host and port are never serialized.
 */
using System;

internal class ChannelOpenPacket : SshPacket 
{
    // Fields
    private int targetPort;
    private uint maximumPacketSize;
    private int senderChannel;
    private string targetHost;
    private uint initialWindowSize;
    private string channelType;

    // Methods
    public ChannelOpenPacket(SshDataBuffer reader) : base(SshMessageType.ChannelOpen)
    {
        try
        {
            this.channelType = reader.ReadString();
            this.senderChannel = reader.ReadInt32();
            this.initialWindowSize = reader.ReadUInt32();
            this.maximumPacketSize = reader.ReadUInt32();
            // Only direct-tcpip carries the extra host and port; for other types TargetHost stays
            // null and TargetPort stays 0.
            if (this.channelType == "direct-tcpip")
            {
                this.targetHost = reader.ReadString();
                this.targetPort = reader.ReadInt32();
            }
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public ChannelOpenPacket(string channelType, int senderChannel, uint initialWindowSize) : base(SshMessageType.ChannelOpen)
    {
        this.channelType = channelType;
        this.senderChannel = senderChannel;
        this.initialWindowSize = initialWindowSize;
        // 0x10000 is 65536 bytes; callers of this constructor cannot choose it.
        this.maximumPacketSize = 0x10000u;
    }

    protected override void WriteFields(SshDataBuffer writer)
    {
        // The order must match the reading constructor: type, sender channel, window, then maximum
        // packet size.
        writer.Write(this.channelType);
        writer.Write(this.senderChannel);
        writer.WriteUInt32(this.initialWindowSize);
        writer.WriteUInt32(this.maximumPacketSize);
    }

    public int TargetPort
    {
        get
        {
            return this.targetPort;
        }
    }

    public int SenderChannel
    {
        get
        {
            return this.senderChannel;
        }
    }

    public string TargetHost
    {
        get
        {
            return this.targetHost;
        }
    }

    public uint InitialWindowSize
    {
        get
        {
            return this.initialWindowSize;
        }
    }

    public uint MaximumPacketSize
    {
        get
        {
            return this.maximumPacketSize;
        }
    }

    public string Name
    {
        get
        {
            return this.channelType;
        }
    }
}
