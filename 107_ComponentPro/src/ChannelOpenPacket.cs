/*
 * Models a channel open request: a channel type name, the sender's channel number, a window size
 * and a maximum packet size. After the four common fields are parsed, a host string and a port
 * follow only when the name is "direct-tcpip". For any other name, Host stays null and Port stays
 * 0. Requests built locally fix the maximum packet size at 65536.
 */
using System;



using ComponentPro;

using ComponentPro.Net;


internal class ChannelOpenPacket : SshPacket
{
    private int port;

    private uint maximumPacketSize;

    private int senderChannel;

    private string host;

    private uint initialWindowSize;

    private string name;

    public ChannelOpenPacket(c_dq reader) : base(c_cr.bj)
    {
        try {
            this.name = reader.c_c451aec8();
            this.senderChannel = reader.c_fe98c5a6();
            this.initialWindowSize = reader.c_69beebce();
            this.maximumPacketSize = reader.c_69beebce();
            // The match is exact and case-sensitive; any other type name leaves the extra fields
            // unread in the reader.
            if (this.name == "direct-tcpip")
            {
                this.host = reader.c_c451aec8();
                this.port = reader.c_fe98c5a6();
            }
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public ChannelOpenPacket(string name, int senderChannel, uint initialWindowSize) : base(c_cr.bj)
    {
        this.name = name;
        this.senderChannel = senderChannel;
        this.initialWindowSize = initialWindowSize;
        // The same fixed limit that ChannelOpenConfirmationPacket uses for locally built packets.
        this.maximumPacketSize = 65536;
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_759a07c9(this.name);
        writer.c_759a07c9(this.senderChannel);
        writer.c_25a5bb06(this.initialWindowSize);
        writer.c_25a5bb06(this.maximumPacketSize);
    }

    public int Port
    {
        get {
            return this.port;
        }
    }

    public int SenderChannel
    {
        get {
            return this.senderChannel;
        }
    }

    public string Host
    {
        get {
            return this.host;
        }
    }

    public uint InitialWindowSize
    {
        get {
            return this.initialWindowSize;
        }
    }

    public uint MaximumPacketSize
    {
        get {
            return this.maximumPacketSize;
        }
    }

    public string Name
    {
        get {
            return this.name;
        }
    }
}
