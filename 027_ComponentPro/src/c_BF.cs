/*
 * Adapts an SSH connection to the c_SA socket interface by sending and receiving through a
 * SecureShellChannel. Built from a connection alone, it has no channel until c_QDB opens a TCP/IP
 * tunnel; built from a channel, it reuses that channel's connection. Endpoints, accept, shutdown
 * and socket flags are not carried over: the endpoint properties return null, c_AKC and c_CKC
 * throw, and c_XDB does nothing.
 */
using System;
using System.Net;
using ComponentPro.Net;
using System.Threading;

class c_BF : c_SA, ComponentPro.c_SU
{
    private readonly SecureShellConnection connection;
    private SecureShellChannel channel;

    /// <summary>
    /// Always reads as null and discards assignments.
    /// </summary>
    System.ComponentModel.AsyncOperation ComponentPro.c_SU.c_FAA { get { return null; } set { } }

    internal c_BF(SecureShellConnection connection)
    {
        this.connection = connection;
    }

    internal c_BF(SecureShellChannel channel)
    {
        this.connection = channel.c_YSB;
        this.channel = channel;
    }

    public c_RA c_AEB
    {
        get
        {
            return this.connection.c_OGC();
        }
    }

    public int c_Q7A
    {
        get
        {
            // The setter discards values, so the timeout always follows the connection's Timeout.
            return this.connection.Timeout;
        }
        set
        { }
    }

    public int c_SUB
    {
        get
        {
            // Loops until data is buffered or until the channel or connection can no longer
            // deliver any. Each pass calls c_UBC and then c_FJC(false) on the channel before
            // Available is checked again.
            while (true)
            {
                int available = this.channel.Available;
                if (available > 0) return available;
                if (this.channel.State != SecureShellChannelState.Connected) return 0;
                if (!this.connection.c_RUB) return 0;
                this.channel.c_UBC();
                this.channel.c_FJC(false);
            }
        }
    }

    public bool c_BEB
    {
        get
        {
            if (channel == null) return false;
            // Pending data counts as connected even after the channel has left the Connected
            // state, so buffered bytes can still be read.
            if (c_SUB > 0) return true;
            return channel.State == SecureShellChannelState.Connected;
        }
    }

    public EndPoint c_CEB
    {
        get { return null; }
    }

    public EndPoint c_DEB
    {
        get { return null; }
    }

    public bool c_ODB(int microSeconds, System.Net.Sockets.SelectMode mode)
    {
        return channel.Poll(microSeconds, mode);
    }

    public void c_QDB(EndPoint remoteEndPoint)
    {
        // Only an IPEndPoint is accepted. Its address is turned into a string so that the same
        // tunnel call as the host-name overload can be used.
        IPEndPoint ipEndPoint = remoteEndPoint as IPEndPoint;

        if (ipEndPoint == null)
        {
            throw new ArgumentException("Only IPEndPoint is supported at the moment.");
        }

        this.channel = this.connection.OpenTcpIpTunnel(ipEndPoint.Address.ToString(), ipEndPoint.Port);
    }

    public void c_QDB(string host, int port)
    {
        this.channel = this.connection.OpenTcpIpTunnel(host, port);
    }

    public EndPoint c_AKC(c_SA socket)
    {
        throw new NotSupportedException("The method or operation is not implemented.");
    }

    public c_SA c_CKC()
    {
        throw new NotSupportedException("The method or operation is not implemented.");
    }

    public int c_UDB(byte[] buffer, int offset, int count, System.Net.Sockets.SocketFlags flags)
    {
        // NOTE: We do not support socket flags at the moment, so we ignore flags.

        if (this.channel == null)
        {
            throw new InvalidOperationException("Socket is not connected.");
        }

        return this.channel.Send(buffer, offset, count);
    }

    public int c_WDB(byte[] buffer, int offset, int count, System.Net.Sockets.SocketFlags flags)
    {
        // NOTE: We do not support socket flags at the moment, so we ignore flags.

        if (this.channel == null)
        {
            throw new InvalidOperationException("Socket is not connected.");
        }

        return this.channel.Receive(buffer, offset, count);
    }

    public void c_XDB(System.Net.Sockets.SocketShutdown how)
    {
    }

    /// <summary>
    /// The channel field is not cleared, so it still refers to the closed channel afterwards.
    /// </summary>
    public void c_ZDB()
    {
        if (this.channel != null)
        {
            this.channel.Close();
        }
    }
}
