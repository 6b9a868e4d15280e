using System;
using System.IO;
using System.Net;
using ComponentPro.Net;
using ComponentPro.Net.Mail;

/// <summary>
/// One POP3 connection (written from Pop3's calls, in the manner of 024's SmtpChannel): a socket made by the proxy
/// settings' factory, secured in place by TLS on request; it sends command lines and reads response lines and message
/// data with its own buffer. Once Secure succeeds all I/O goes through the TLS socket.
/// </summary>
internal class Pop3Channel
{
    private const int BufferSize = 8192;

    private readonly Pop3 client;
    private readonly IStreamSocket socket;
    private TlsSocket secureSocket;
    private readonly byte[] buffer = new byte[BufferSize];
    private int bufferOffset;
    private int bufferCount;
    private bool closed;

    public Pop3Channel(Pop3 client, IStreamSocketFactory proxy, string host, int port)
    {
        this.client = client;
        IStreamSocketFactory factory = proxy ?? new WebProxyEx();
        IStreamSocket s = factory.CreateSocket();
        s.Timeout = client.Timeout;
        s.Connect(host, port);
        socket = s;
    }

    private IStreamSocket Channel
    {
        get { return (secureSocket != null) ? (IStreamSocket)secureSocket : socket; }
    }

    /// <summary>The local end point.</summary>
    public EndPoint LocalEndPoint
    {
        get { return socket.LocalEndPoint; }
    }

    /// <summary>The remote end point.</summary>
    public EndPoint RemoteEndPoint
    {
        get { return socket.RemoteEndPoint; }
    }

    /// <summary>Secures the connection with TLS, with the given settings.</summary>
    public void Secure(SslConfig sslConfig)
    {
        TlsSocket tls = new TlsSocket(socket);
        tls.Parameters = sslConfig;
        tls.Timeout = client.Timeout;
        tls.Secure();
        secureSocket = tls;
    }

    /// <summary>Closes the connection; a second call does nothing.</summary>
    public void Close()
    {
        if (closed)
            return;
        closed = true;
        try
        {
            Channel.Close();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>Sends the whole buffer.</summary>
    public void Send(byte[] data)
    {
        int offset = 0;
        while (offset < data.Length)
        {
            int sent = Channel.Send(data, offset, data.Length - offset, System.Net.Sockets.SocketFlags.None);
            if (sent <= 0)
                throw new Pop3Exception("The connection was closed by the server.", MailClientExceptionStatus.ConnectionClosed);
            offset += sent;
        }
    }

    private bool Fill()
    {
        if (bufferCount > 0)
            return true;
        client.CheckTimeout();
        int read = Channel.Receive(buffer, 0, buffer.Length, System.Net.Sockets.SocketFlags.None);
        if (read <= 0)
            throw new Pop3Exception("The connection was closed by the server.", MailClientExceptionStatus.ConnectionClosed);
        bufferOffset = 0;
        bufferCount = read;
        return true;
    }

    /// <summary>
    /// Reads one raw line, its line feed included, into the stream; returns the number of bytes read.
    /// </summary>
    private int ReadRawLine(Stream output)
    {
        int total = 0;
        while (true)
        {
            Fill();
            int end = Array.IndexOf(buffer, (byte)'\n', bufferOffset, bufferCount);
            int count = (end < 0) ? bufferCount : end - bufferOffset + 1;
            output.Write(buffer, bufferOffset, count);
            bufferOffset += count;
            bufferCount -= count;
            total += count;
            if (end >= 0)
                return total;
        }
    }

    /// <summary>
    /// Reads a response or data line; returns it without its line ending, with the bytes read in length.
    /// </summary>
    public string ReadLine(out int length)
    {
        MemoryStream line = new MemoryStream();
        length = ReadRawLine(line);
        byte[] bytes = line.GetBuffer();
        int count = (int)line.Length;
        if (count > 0 && bytes[count - 1] == '\n')
            count--;
        if (count > 0 && bytes[count - 1] == '\r')
            count--;
        return client.Encoding.GetString(bytes, 0, count);
    }

    /// <summary>
    /// Reads the next line of a multi-line data block into the data stream, which takes the dot-stuffing off and
    /// notes the block's end. A line ending with a bare line feed is taken as ending with CRLF when
    /// acceptInvalidEndings is set. Returns the bytes read.
    /// </summary>
    public int ReadDataLine(Pop3DownloadStream stream, bool acceptInvalidEndings)
    {
        MemoryStream line = new MemoryStream();
        int length = ReadRawLine(line);
        stream.WriteLine(line.GetBuffer(), (int)line.Length, acceptInvalidEndings);
        return length;
    }
}
