/*
 * Carries one SMTP connection: it connects a socket, can switch it to TLS, sends whole buffers and
 * reads server replies. Once StartTls succeeds, every send, receive, poll and close goes through
 * the TLS socket. ReadResponse can resume: when no data arrives within a short poll it returns
 * null, and the partial reply, unconsumed text and parse state stay in fields, so a later call
 * continues the same reply.
 */
using System;
using System.Net;
using System.Net.Sockets;
using ComponentPro.Net;
using ComponentPro.Net.Mail;

internal class SmtpChannel
{
    public IStreamSocket BaseSocket
    {
        get
        {
            return _socket;
        }
    }

    public EndPoint LocalEndPoint
    {
        get
        {
            return _socket.LocalEndPoint;
        }
    }

    public EndPoint RemoteEndPoint
    {
        get
        {
            return _remoteEndPoint;
        }
    }

    public TlsSocket SecureSocket
    {
        get
        {
            return _secureSocket;
        }
    }

    /// <summary>
    /// ReadLine throws when received but unconsumed text grows past this many characters.
    /// </summary>
    private const int MaxResponseLength = 65536;

    private const int BufferSize = 4096;

    private byte[] _buffer = new byte[BufferSize];

    private string _pending = "";

    /// <summary>
    /// Reused for every reply. ReadResponse resets it when a new reply starts, so a caller must
    /// read a returned response before asking for the next.
    /// </summary>
    private ComponentPro.Net.Mail.SmtpResponse _response = new ComponentPro.Net.Mail.SmtpResponse();

    private bool _disposed;

    private IStreamSocket _socket;

    private EndPoint _remoteEndPoint;

    private string _responseText;

    private int _firstLineEnd;

    private string _lastLinePrefix;

    /// <summary>
    /// 0 means no reply is in progress, 1 means the first line was just read, and 2 means a
    /// multiline reply is waiting for its last line.
    /// </summary>
    private int _state;

    private ComponentPro.Net.Mail.Smtp _client;

    private TlsSocket _secureSocket;

    /// <summary>
    /// The client's Timeout is applied to the socket before Connect(host, port) is called.
    /// </summary>
    public SmtpChannel(ComponentPro.Net.Mail.Smtp client, IStreamSocketFactory socketFactory, string host, int port)
    {
        socketFactory = NetworkHelpers.GetSocketFactory(socketFactory);
        _client = client;
        IStreamSocket socket = socketFactory.CreateSocket();
        socket.Timeout = _client.Timeout;
        socket.Connect(host, port);
        _remoteEndPoint = socket.RemoteEndPoint;
        _socket = socket;
    }

    /// <summary>
    /// Repeated calls do nothing. While TLS is active, this method closes only the TLS socket.
    /// </summary>
    public void Close()
    {
        if (_disposed)
        {
            return;
        }
        if (_secureSocket != null)
        {
            _secureSocket.Close();
            _disposed = true;
            GC.SuppressFinalize(this);
        }
        else
        {
            _socket.Close();
            _disposed = true;
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// On failure the TLS socket is closed and _secureSocket is reset to null, so later calls use
    /// the plain socket again; the error is then rethrown.
    /// </summary>
    public void StartTls(SslConfig sslConfig)
    {
        _secureSocket = new TlsSocket(_socket);
        _secureSocket.Parameters = sslConfig;
        _secureSocket.Timeout = _client.Timeout;
        try
        {
            _secureSocket.Secure();
        }
        catch
        {
            _secureSocket.Close();
            _secureSocket = null;
            throw;
        }
    }

    /// <summary>
    /// Checks for completion about once a millisecond and calls the client's CheckTimeout each time.
    /// </summary>
    private void WaitForCompletion(IAsyncResult asyncResult)
    {
        while (!asyncResult.IsCompleted)
        {
            _client.CheckTimeout();
            System.Threading.Thread.Sleep(1);
        }
    }

    public void Send(byte[] data, int offset, int count)
    {
        byte[] buffer = data;
        // Loops until all count bytes are accepted, since a single socket send may take only part
        // of them.
        while (count > 0)
        {
            int sent;
            if (_secureSocket != null)
            {
                sent = _secureSocket.Send(buffer, offset, count, SocketFlags.None);
            }
            else
            {
                sent = _socket.Send(buffer, offset, count, SocketFlags.None);
            }
            offset += sent;
            count -= sent;
        }
    }

    private int Receive()
    {
        int received;
        if (_secureSocket != null)
        {
            received = _secureSocket.Receive(_buffer, 0, _buffer.Length, SocketFlags.None);
        }
        else
        {
            received = _socket.Receive(_buffer, 0, _buffer.Length, SocketFlags.None);
        }
        if (received == 0)
        {
            throw new ComponentPro.Net.Mail.SmtpException("The server has closed the connection.", MailClientExceptionStatus.ConnectionClosed);
        }
        return received;
    }

    private bool Poll()
    {
        IStreamSocket socket = _socket;
        if (_secureSocket != null)
        {
            socket = _secureSocket;
        }
        // A false result means nothing was readable within the short wait, which lets ReadLine and
        // ReadResponse return without blocking.
        return socket.Poll(1000, SelectMode.SelectRead);
    }

    /// <summary>
    /// Appends one complete line plus CRLF to response and reports it to the client, receiving more
    /// data as needed. It returns false when no data is ready and keeps any partial line in
    /// _pending.
    /// </summary>
    private bool ReadLine(ref string response)
    {
        do
        {
            int lineEnd;
            string line;
            if (_pending.Length > 0)
            {
                lineEnd = _pending.IndexOf("\r\n");
                if (lineEnd >= 0)
                {
                    line = _pending.Substring(0, lineEnd);
                    _client.ReportResponse(line);
                    response = response + line + "\r\n";
                    _pending = _pending.Substring(lineEnd + 2);
                    if (_state == 0)
                    {
                        _state = 1;
                    }
                    return true;
                }
            }
            if (!Poll())
            {
                return false;
            }
            int bytesRead = Receive();
            _pending += _client.Encoding.GetString(_buffer, 0, bytesRead);
        }
        while (_pending.Length <= MaxResponseLength);
        throw new ComponentPro.Net.Mail.SmtpException("Response from the server is too long.", MailClientExceptionStatus.InvalidResponse);
    }

    public ComponentPro.Net.Mail.SmtpResponse ReadResponse()
    {
        // A new reply starts only from state 0. In states 1 and 2 the fields keep the reply that
        // an earlier call left unfinished.
        if (_state == 0)
        {
            _responseText = "";
            _firstLineEnd = 0;
            _lastLinePrefix = null;
            _response.Reset();
        }
        int lastLineStart;
        while (true)
        {
            if (!ReadLine(ref _responseText))
            {
                return null;
            }
            if (_state == 1)
            {
                _firstLineEnd = _responseText.IndexOf("\r\n");
                // The first line must have at least four characters before its CRLF, since index 3
                // holds the separator; a bare "250" is rejected.
                if (_firstLineEnd < 4)
                {
                    throw new ComponentPro.Net.Mail.SmtpException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
                }
                _response.ParseFirstLine(_responseText, _firstLineEnd);
                // A space ends a one-line reply. A hyphen starts a multiline reply, whose last
                // line begins with the same code followed by a space.
                switch (_responseText[3])
                {
                    case ' ':
                        {
                            _state = 0;
                            return _response;
                        }
                    case '-':
                        {
                            _lastLinePrefix = "\r\n" + _response.Code + " ";
                            _state = 2;
                            break;
                        }
                    default:
                        {
                            throw new ComponentPro.Net.Mail.SmtpException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
                        }
                }
            }
            if (_state == 2)
            {
                // Example: for "250-A" CRLF "250 B" CRLF, searching from the first CRLF finds CRLF
                // "250 ", and Complete gets the index just past that CRLF, where the last line
                // starts.
                lastLineStart = _responseText.IndexOf(_lastLinePrefix, _firstLineEnd);
                if (lastLineStart >= 0)
                {
                    break;
                }
            }
        }
        _state = 0;
        _response.Complete(_responseText, lastLineStart + 2);
        return _response;
    }
}
