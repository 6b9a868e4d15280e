/*
 * Runs the socket side of an SMTP session: an asynchronous connect that calls the client's c_YKD
 * between 1 ms sleeps, an optional c_U2D secure wrapper that then carries all sends and receives,
 * and reply parsing. ReadLine decodes bytes with the client's Encoding and splits them at CRLF.
 * ReadResponse joins lines into replies with a state machine kept in fields; it returns null when
 * a 1 ms poll finds no data and resumes the same reply on the next call.
 */
using System;
using System.Net;
using System.Net.Sockets;
using ComponentPro.Diagnostics;
using ComponentPro.Net.Mail;

internal class SmtpConnection {

    /// <summary>
    /// Checked after each receive and before the new text is searched, so an overlong buffer throws
    /// even when it holds a CRLF.
    /// </summary>
    private const int MaxResponseLength = 65536;    // 2^16;
    private const int BufferSize = 4096;

    private bool _disposed;
    private byte[] _buffer = new byte[BufferSize];
    private string _leftOver = "";
    private c_S1 _socket;
    private EndPoint _remoteEndPoint;
    private string _response;
    private SmtpResponse _smtpResponse = new SmtpResponse();
    private Smtp _client;
    private c_H1D _secureOptions = c_H1D.Tls;              // TLS only
    private c_U2D _secureSocket;
    private c_M1D _certificateHandler;
    private int _firstLineEnd;
    private string _lastLinePrefix;
    /// <summary>
    /// 0: no reply in progress; 1: first line just read; 2: multi-line reply awaiting its final
    /// line.
    /// </summary>
    private int _state;
    private c_M1D _certificateEventHandler; // Secure connection event handler that activates client's one

    public c_S1 BaseSocket {
        get { return _socket; }
    }

    public EndPoint LocalEndPoint {
        get { return _socket.c_U2; }
    }

    public EndPoint RemoteEndPoint {
        get { return _remoteEndPoint; }
    }

    public c_U2D SecureSocket {
        get { return _secureSocket; }
    }

    public SmtpConnection( Smtp client, c_R1 socketFactory ) {
        socketFactory = c_YEA.c_Q3C( socketFactory );
        _client = client;
        c_S1 socket = socketFactory.c_T1();
        _socket = socket;
    }

    /// <summary>
    /// Polls instead of blocking so c_YKD runs while waiting; any failure, including one from
    /// c_YKD, closes the socket before rethrowing.
    /// </summary>
    public void Connect( string host, int port ) {
        IAsyncResult _AsyncResult = _socket.c_B2( host, port, (AsyncCallback)null, (object)null );

        try {
            WaitForCompletion( _AsyncResult );
            _socket.c_C2( _AsyncResult );
            _remoteEndPoint = _socket.c_V2;
        }
        catch {
            _socket.c_Q2();
            throw;
        }

        _client.c_NCA(TraceEventType.Verbose, c_LCA.c_ZGA, "Connection established.");
    }

    /// <summary>
    /// Repeat calls do nothing; c_Q2 goes to the secure socket if one exists, else to the plain
    /// one.
    /// </summary>
    public void Close() {
        if ( _disposed ) {
            return;
        }
        if ( _secureSocket != null ) {
            _secureSocket.c_Q2();
            _disposed = true;
            GC.SuppressFinalize( this );
            return;
        }

        _socket.c_Q2();
        _disposed = true;
        GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Options and handler are always stored for Secure to reuse. With a secure socket, the first
    /// non-null handler subscribes OnCertificateReceived, later ones only reapply options, and a
    /// null handler after subscription sets c_H1D.None and unsubscribes.
    /// </summary>
    public void SetSecureOptions( c_H1D options, c_M1D handler ) {
        _certificateHandler = handler;
        _secureOptions = options;
        if ( _secureSocket == null ) {
            return;
        }

        if ( _certificateEventHandler == null ) {
            if ( handler == null ) {
                return;
            }
            _certificateEventHandler = new c_M1D( this.OnCertificateReceived );
            _secureSocket.c_LJE = options;
            _secureSocket.c_UT += _certificateEventHandler;
            return;
        }
        if ( handler != null ) {
            _secureSocket.c_LJE = options;
            return;
        }
        _secureSocket.c_LJE = c_H1D.None;
        _secureSocket.c_UT -= _certificateEventHandler;
        _certificateEventHandler = null;
    }

    /// <summary>
    /// Reads the handler when the event fires, so a later replacement is the one called, and passes
    /// the Smtp client as sender.
    /// </summary>
    private void OnCertificateReceived( object sender, c_E1D e ) {
        c_M1D _Handler = _certificateHandler;
        if ( _Handler == null ) {
            return;
        }
        _Handler( _client, e );
    }

    /// <summary>
    /// _secureSocket is assigned before SetSecureOptions, which does nothing while it is null; if
    /// c_CRD throws, the secure socket is closed and cleared.
    /// </summary>
    public void Secure( ComponentPro.Net.SslConfig sslConfig ) {
        this._secureSocket = new c_U2D( _socket );
        this.SetSecureOptions( _secureOptions, _certificateHandler );
        this._secureSocket.c_UVA = sslConfig;
        this._secureSocket.c_S2 = this._client.Timeout;

        try {
            this._secureSocket.c_CRD();
        }
        catch {
            this._secureSocket.c_Q2();
            this._secureSocket = null;
            throw;
        }
    }


    private void WaitForCompletion( IAsyncResult asyncResult ) {
        while ( !asyncResult.IsCompleted ) {
            _client.c_YKD();
            System.Threading.Thread.Sleep( 1 );
        }
    }

    /// <summary>
    /// E.g. if c_L2 reports 10 of 25 bytes written, the loop calls again for 15 bytes at offset +
    /// 10.
    /// </summary>
    public void Send( byte[] buffer, int offset, int count ) {
        byte[] _StreamByte = buffer;
        while ( count > 0 ) {
            int _WR = 0;

            if ( _secureSocket != null ) {
                _WR = _secureSocket.c_L2( _StreamByte, offset, count, SocketFlags.None );
            }
            else {
                _WR = _socket.c_L2( _StreamByte, offset, count, SocketFlags.None );
            }

            offset += _WR;
            count -= _WR;
        }
        return;
    }

    /// <summary>
    /// Overwrites _buffer from index 0 each time; zero bytes means the peer closed, reported with
    /// ConnectionClosed.
    /// </summary>
    private int Receive() {
        int _ReceivedByteSize;
        if ( _secureSocket != null ) {
            _ReceivedByteSize =
                _secureSocket.c_O2( _buffer, 0, _buffer.Length, SocketFlags.None );
        }
        else {
            _ReceivedByteSize =
                _socket.c_O2( _buffer, 0, _buffer.Length, SocketFlags.None );
        }
        if ( _ReceivedByteSize == 0 ) {
            throw new SmtpException(
                "The server has closed the connection.",
                MailClientExceptionStatus.ConnectionClosed );
        }
        return _ReceivedByteSize;
    }

    private bool Poll() {
        c_S1 _Socket = _socket;
        if ( _secureSocket != null ) {
            _Socket = _secureSocket;
        }

        bool _SocketIsData = _Socket.c_V1( 1000 /*us*/, SelectMode.SelectRead );
        return _SocketIsData;
    }

    /// <summary>
    /// Buffered text is searched before polling, so several lines from one receive come out over
    /// successive calls; false means no data arrived within the poll, and any partial line stays
    /// buffered.
    /// </summary>
    private bool ReadLine( ref string response ) {

        do {
            // Try to find a full response in the partial buffer by searching for a \r\n
            if ( _leftOver.Length > 0 ) {
                int _NewLine = _leftOver.IndexOf( "\r\n" );
                if ( _NewLine >= 0 ) {
                    String _HasData = _leftOver.Substring( 0, _NewLine );
                    _client.c_CLE(_HasData);

                    response = response + _HasData + "\r\n";
                    // Get rid of the \r\n after the response.
                    _leftOver = _leftOver.Substring( _NewLine + 2 );

                    if ( _state == 0 ) {
                        _state = 1;
                    }
                    return true;
                }
            }

            if ( !this.Poll() ) {
                return false;
            }

            int _HasReadSize = this.Receive();
            _leftOver = _leftOver + _client.Encoding.GetString( _buffer, 0, _HasReadSize );

        } while ( _leftOver.Length <= MaxResponseLength );

        throw new SmtpException(
            "Response from the server is too long.",
            MailClientExceptionStatus.InvalidResponse );
    }

    public SmtpResponse ReadResponse() {
        // Reset only at state 0, so a reply interrupted by a null return resumes with its earlier
        // lines.
        if ( _state == 0 ) {
            _response = "";
            _firstLineEnd = 0;
            _lastLinePrefix = null;
            _smtpResponse.c_NS();
        }

        while ( true ) {
            bool _HasLine = ReadLine( ref _response );
            if ( _HasLine == false ) {
                return null;
            }

            // The fourth character of a first line with at least four characters before CRLF
            // decides: a space ends a single-line reply, a hyphen starts a multi-line one. E.g.
            // "250-first" sets the prefix to CRLF + "250 ".
            if ( _state == 1) {
                _firstLineEnd = _response.IndexOf( "\r\n" );
                if ( _firstLineEnd >= 4 ) {
                    _smtpResponse.c_SUJ( _response, _firstLineEnd );

                    char _MetaChar = _response[3];
                    switch ( _MetaChar ) {
                        case ' ':
                            _state = 0;
                            return _smtpResponse;
                        case '-':
                            _lastLinePrefix = "\r\n" + _smtpResponse.Code + " ";
                            _state = 2;
                            break;
                        default:
                            throw new SmtpException(
                                "Invalid response.",
                                MailClientExceptionStatus.InvalidResponse);
                    }
                }
                else {
                    throw new SmtpException(
                        "Invalid response.",
                        MailClientExceptionStatus.InvalidResponse);
                }
            }

            if ( _state == 2 ) {
                // Only whole lines are appended, so a match means the final line is complete;
                // c_VUJ gets the index just after its leading CRLF.
                int _MultiLine = _response.IndexOf( _lastLinePrefix, _firstLineEnd );
                if ( _MultiLine >= 0 ) {
                    _state = 0;
                    _smtpResponse.c_VUJ( _response, _MultiLine + 2 );
                    return _smtpResponse;
                }
            }
        }
    }
}
