using System.Net;
using System.Net.Sockets;

internal interface ISocket
{
    ISocketFactory Factory
    {
        get;
    }

    int Timeout
    {
        get;
        set;
    }

    bool Connected
    {
        get;
    }
    
    EndPoint LocalEndPoint
    {
        get;
    }

    EndPoint RemoteEndPoint
    {
        get;
    }

    /// <summary>
    /// The wait is in microseconds, following System.Net.Sockets.Socket.Poll.
    /// </summary>
    bool Poll(int microSeconds, SelectMode mode);
    void Connect(EndPoint remoteEndPoint);
    /// <summary>
    /// Connect either to a resolved EndPoint or by host name and port.
    /// </summary>
    void Connect(string host, int port);
    int Receive(byte[] buffer, int offset, int count, SocketFlags flags);
    int Send(byte[] buffer, int offset, int count, SocketFlags flags);
    void Shutdown(SocketShutdown how);
    void Close();
}
