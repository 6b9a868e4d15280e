using System;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// The socket contract shared by the proxy socket, the TLS socket and the tunnelled SSH channel
/// (the members their implementations hold, in this build's names).
/// </summary>
internal interface IStreamSocket
{
    IStreamSocketFactory Factory { get; }
    int Timeout { get; set; }
    int Available { get; }
    bool Connected { get; }
    EndPoint LocalEndPoint { get; }
    EndPoint RemoteEndPoint { get; }
    bool Poll(int microSeconds, SelectMode mode);
    void Connect(EndPoint remoteEndPoint);
    void Connect(string host, int port);
    EndPoint Listen(IStreamSocket controlSocket);
    IStreamSocket Accept();
    int Send(byte[] buffer, int offset, int count, SocketFlags flags);
    int Receive(byte[] buffer, int offset, int count, SocketFlags flags);
    void Shutdown(SocketShutdown how);
    void Close();
}

/// <summary>
/// Creates sockets of one kind (a proxy setting, or a TLS socket factory).
/// </summary>
internal interface IStreamSocketFactory
{
    IStreamSocket CreateSocket();
}
