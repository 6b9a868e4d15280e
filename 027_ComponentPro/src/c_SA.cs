using System;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// The socket contract shared by the proxy socket, the TLS socket and the tunnelled SSH channel
/// (the members their implementations hold, in this build's names).
/// </summary>
internal interface c_SA
{
    c_RA c_AEB { get; }
    int c_Q7A { get; set; }
    int c_SUB { get; }
    bool c_BEB { get; }
    EndPoint c_CEB { get; }
    EndPoint c_DEB { get; }
    bool c_ODB(int microSeconds, SelectMode mode);
    void c_QDB(EndPoint remoteEndPoint);
    void c_QDB(string host, int port);
    EndPoint c_AKC(c_SA controlSocket);
    c_SA c_CKC();
    int c_UDB(byte[] buffer, int offset, int count, SocketFlags flags);
    int c_WDB(byte[] buffer, int offset, int count, SocketFlags flags);
    void c_XDB(SocketShutdown how);
    void c_ZDB();
}

/// <summary>
/// Creates sockets of one kind (a proxy setting, or a TLS socket factory).
/// </summary>
internal interface c_RA
{
    c_SA c_NDB();
}
