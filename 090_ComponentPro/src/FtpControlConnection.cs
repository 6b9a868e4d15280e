using System;
using System.Net.Sockets;
using System.Net;
using System.Text;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.Net;
using System.Threading;

// Ftp command and response processing logic

internal class FtpControlConnection
{
	/// <summary>
	/// This caps the unparsed text for one reply line; ReadLine throws once the remainder grows
	/// past it.
	/// </summary>
	private const int _ControlResponseBufferSize = 1024 * 64; 
	private const int _MaxLine  = 4096;

	FtpResponse _response = new FtpResponse();

    internal FtpResponse GetResponse()
    {
        // A copy is returned so callers never see the shared response object change while later
        // replies are parsed.
        return _response.Copy();
    }

    private byte[] _buffer = new byte[_MaxLine];
	private Ftp _client;
	private c_EP _channel;
	private c_T0 _sslChannel;
	private c_EP _activeChannel;
	private c_EZ _debugMask = c_EZ.Low;
	private c_QF _debugHandler = null;

	private bool _disposed = false;
	private bool _secure = false;
	// set once the first server response has been checked
	private bool _greetingReceived = false;

	internal bool IsGreetingReceived
	{
		get
		{
			return _greetingReceived;
		}
	}

	/// <summary>
	/// This accumulates every line of the current reply, each ending in CR LF, across calls to
	/// GetResponse.
	/// </summary>
	private string _lines;

	// that's where responses are read
	string _remainder = "";
	// index of the first line break in the current response
	int _break;
	// we're waiting to find this string to end a response
	string _wait;
	// number of bytes currently held in the receive buffer
	int _recChars;
	// response state: 0 = idle, 1 = a line was read, 2 = waiting for the end of a multi-line response
	int _status;
	/// <summary>
	/// This holds the tick count of the last completed send or receive on the control channel.
	/// </summary>
	int _lastOperationCompleteToken;

	internal int GetChunkLength
	{
		get
		{
			return _recChars;
		}
	}

	internal int ResponseState
	{
		get
		{
			return _status;
		}
	}

	internal int GetLastOperationTimeToken
	{
		get
		{
			return _lastOperationCompleteToken;
		}
	}

	public EndPoint LocalEndPoint
	{
		get
		{
			return _channel.LocalEndPoint;
		}
	}

	public EndPoint RemoteEndPoint
	{
		get
		{
			return _channel.RemoteEndPoint;
		}
	}

	internal c_EP ControlConnection
	{
		get
		{
			return _channel;
		}
	}

	internal c_T0 SslConnection
    {
        get
        {
            return _sslChannel;
        }
	}

    public FtpControlConnection(Ftp client, c_DP activeConnection, string cmdServer, int cmdPort)
	{
		// start up connection
		if (activeConnection != null)
		{
		    _channel = activeConnection.c_ZQA();
		    
		}
		else
		{
			_channel = client.ProxyInfo.c_ZQA(null);
		} 

		_activeChannel = _channel;
		_client = client;

        string chost;
        int cport;

        // For these proxy types the control connection goes to the proxy itself, not to the FTP
        // server.
        switch(client.ProxyInfo.ProxyType)
        {
            case FtpProxyType.Site:
            case FtpProxyType.User:
            case FtpProxyType.Open:
            case FtpProxyType.DoubleLogin:            
                chost = client.ProxyInfo.Server;
                cport = client.ProxyInfo.Port;
                break;        
            default:
                chost = cmdServer;
                cport = cmdPort;
                break;
        }

		client.c_LUC();
		IAsyncResult ar = _channel.c_GSA(chost, cport, null, null);

		try
		{
			// The wait pumps the client between polls; the socket is closed if the connect fails
			// so it does not leak.
			WaitForCompletion(ar);
			_channel.c_NSA(ar);
		}
		catch
		{
			_channel.c_QSA();
			throw;
		}

        
		_client.c_FJA(TraceEventType.Information, c_DB.N, "Connection established.");
		_lastOperationCompleteToken = Environment.TickCount;
	}


	public void Dispose()
	{
		if (_disposed == true)
		{
			return;
		}
		// Once secured, closing the encrypted channel is the only close done; the plain channel is
		// not closed separately here.
		if (_secure == true)
		{
			_sslChannel.c_QSA();
			_disposed = true;
			_secure = false;
			GC.SuppressFinalize(this);
			return;
		}
		_channel.c_QSA();
		_disposed = true;
		GC.SuppressFinalize(this);
	}

	// handler attached to the debug event of the secure channel
	private c_FZ _secureConnectionCallback;
	internal void AddInternalHandler(c_EZ debugMask, c_QF debugHandler)
	{
		// save the tracing mask and the event
		_debugHandler = debugHandler;
		_debugMask = debugMask;

		// if we are not in a secure connection
		if (_secure == false)
		{
			return;
		}

		// if the delegate for the secure channel is not prepared, prepare it
		if (_secureConnectionCallback == null)
		{
			// if we are initializing and no debug handler is added
			if (debugHandler == null)
			{
				return;
			}
			_secureConnectionCallback = new c_FZ(this.OnSecureChannelDebug);
			_sslChannel.DebugMask = debugMask;
			_sslChannel.Debug += _secureConnectionCallback;
			return;
		}

		// if we are adding a handler
		if (debugHandler != null)
		{
			_sslChannel.DebugMask = debugMask;
			return;
		}
		// if we are removing a handler
		_sslChannel.Debug -= _secureConnectionCallback;
		_secureConnectionCallback = null;
		_sslChannel.DebugMask = 0;
	}

	/// <summary>
	/// Handles the debugging event of the secure control connection by raising a user event.
	/// </summary>
	private void OnSecureChannelDebug(object sender, c_AZ e)
	{
		c_QF handler = _debugHandler;
		if (handler == null)
		{
			return;
		}
		byte[] data = e.c_T3C();
		FtpNetworkEventArgs networkEventData;
		if (data == null)
        {
            // save memory in simple cases
            networkEventData = new FtpNetworkEventArgs(c_PF.A, e);
        }
        else
        {
            networkEventData = new FtpNetworkEventArgs(c_PF.A, e, data);
        }
        handler(_client, networkEventData);
	}

	public void Secure(SslConfig config)
	{
		_client.c_FJA(TraceEventType.Information, c_DB.N, "Securing control connection.");
		// secure the connection
		_sslChannel = new c_T0(_channel);
		_activeChannel = _sslChannel;
		_secure = true;
		// This must run after _secure is set, or the debug hookup would return early and miss the
		// new channel.
		AddInternalHandler(_debugMask, _debugHandler);
		_sslChannel.c_XZC = config;

		_sslChannel.c_WQA = _client.Timeout;
		try
		{
			_sslChannel.c_YZC();
		}
		catch
		{
			// On handshake failure the connection is marked unsecure and the channel closed before
			// the exception propagates.
			_secure = false;
			_sslChannel.c_QSA();
			throw;
		}
		_client.c_FJA(TraceEventType.Information, c_DB.N, "Control connection secured.");
	}

	public void Unsecure()
	{
		_client.c_FJA(TraceEventType.Information, c_DB.N, "Downgrading control connection from TLS/SSL.");
		_secure = false;
		_sslChannel.c_WQA = _client.Timeout;
		_sslChannel.c_A0C();
		_sslChannel = null;
		_secureConnectionCallback = null;
		_activeChannel = _channel;
		_client.c_FJA(TraceEventType.Information, c_DB.N, "Control connection downgraded to unsecure.");
	}

	private void WaitForCompletion(IAsyncResult ar)
	{
	    while (!ar.IsCompleted)
		{
			_client.c_NUC();
			Thread.Sleep(1);
		}
	}

	public void Abort(bool sendAbortSequence)
	{
        if (Environment.OSVersion.Platform == PlatformID.WinCE)
        {
            sendAbortSequence = false;
        }
		// byte arrays help us to send IAC codes to the server.
		// if the protection mode is secure, no need to send abort sequence.
		// the bytes might get encrypted anyway, and will be useless.
	    if (sendAbortSequence == true && _secure == false)
	    {
            _channel.c_OWA(_abortSequence, 0, 4, SocketFlags.OutOfBand);
            _client.c_FJA(TraceEventType.Verbose, c_DB.N, "Data sent: ", _abortSequence, 0, 4);
		}

        // Bytes 4 to 9 are the ABOR command, sent on whichever channel is active.
        _activeChannel.c_OWA(_abortSequence, 4, 6, SocketFlags.None);
        _client.c_FJA(TraceEventType.Verbose, c_DB.N, "Data sent: ", _abortSequence, 4, 6);
	}

	public void Noop()
	{
        _activeChannel.c_OWA(_noop, 0, 6, SocketFlags.None);
        _client.c_FJA(TraceEventType.Verbose, c_DB.N, "Data sent: ", _noop, 0, 6);
	}
		
	public void ResetResponseTimers()
	{
		_status = 0;
		_response.ResetTimers();
	}

	public bool PingServer()
	{
		if (_channel.c_V3C() != c_CP.Connected)
		{
			return false;
		}

		// Nothing readable within the poll window still counts as alive.
		if (_channel.c_W3C(1000, SelectMode.SelectRead) == false)
		{
			return true;
		}
		return ReceiveAvailable();
	}

	// read all data queued in control connection data buffer, if any. return false if socket closes
	private bool ReceiveAvailable()
	{
		int fsize = _buffer.Length - _recChars;
		// A full buffer reports success without reading, so the queued data waits until the buffer
		// is drained.
		if (fsize == 0)
		{
			return true;
		}
        int rc = _activeChannel.c_UWA(_buffer, _recChars, fsize, SocketFlags.None);
        _lastOperationCompleteToken = Environment.TickCount;
		
		if (rc == 0)
		{
			_client.c_FJA(TraceEventType.Information, c_DB.N, "Control connection closed.");
			return false;
		}

		// count received characters
		_recChars += rc;
        // The logged offset is _recChars after the addition, so it points past the newly received
        // bytes rather than at them.
        _client.c_FJA(TraceEventType.Verbose, c_DB.N, "Data received: ", _buffer, _recChars, rc);
		return true;
	}

    public void Command(byte[] data, AsyncOperation async)
	{
		if (_client.EnableControlConnectionFlushing)
		{
			// Flushing first reads any stray reply with a short timeout, so it is not mistaken for
			// the answer to this command.
			GetResponse(50000, async);
		}
        _activeChannel.c_OWA(data, 0, data.Length, SocketFlags.None);
        _client.c_FJA(TraceEventType.Verbose, c_DB.N, "Data sent: ", data, 0, data.Length);
	}

	// polls the socket until there is data to read. throws an exception if socket closes....
	private int ReceiveData(int del)
	{
		try
		{
			if (_recChars > 0)
			{
				// When unread bytes are already buffered, the poll does not wait.
				del = 0;
			}
			if (PollRead(del))
			{
				bool pingResult = ReceiveAvailable();
				if (pingResult == false)
				{
					throw new FtpException("The server has closed the connection.", FtpExceptionStatus.ConnectionClosed);
				}
				if (_recChars == 0)
				{
					_client.c_FJA(TraceEventType.Verbose, c_DB.N, "No more response available.");
				}
			}
			return _recChars;
		} 
		catch (c_Q0 ex)
		{
			if (ex.Status == NetworkExceptionStatus.ConnectionClosed)
			{
				_client.c_FJA(TraceEventType.Information, c_DB.N, "Control connection closed forcibly.");
				throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
			}
			throw;
		}
	}

	private bool PollRead(int del)
	{
		if (_secure == true)
		{
			return _sslChannel.c_W3C(del, SelectMode.SelectRead);
		}
		return _channel.c_W3C(del, SelectMode.SelectRead);
	}
	public bool IsDataAvailable(int del)
	{
		try
		{
			if (_remainder.Length > 0)
			{
				return true;
			}
			return PollRead(del);
		}
		catch (c_Q0 ex)
		{
			if (ex.Status == NetworkExceptionStatus.ConnectionClosed)
			{
				_client.c_FJA(TraceEventType.Information, c_DB.N, "Control connection closed forcibly.");
				throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
			}
			throw;
		}
	}

	// read a line from the control connection, putting it into lines string (including the CR/LF)
	// return false if it doesn't break before socket closes
	private bool ReadLine(ref string lines, int del, AsyncOperation async)
	{
		do
		{
			// find eol, break if not found
			if (_remainder.Length > 0)
			{
				// find terminator "\r\n" but also handle '\n' only, occurs in Unix sub systems where Cygwin based proxies are used
				int i = _remainder.IndexOf('\n');
				if (i >= 0)
				{
					//verbose junk to handle null string
					string t;
					// An empty line still yields a reported line, and the bare newline is
					// consumed.
					if (i == 0)
					{
						t = "";
					}
					else if (_remainder[i-1] == '\r')
					{
						t = _remainder.Substring(0, i - 1);  // '\n' and '\r' not included in 'lne'
					}
					else
					{
						t = _remainder.Substring(0, i);  // 'i'-'\n' not included in 'lne'
					}

                    // For a reply line that embeds newlines, each part is reported separately, but
                    // the joined text is stored.
                    if (_client.IsMultiLineResponse(ref t))
                    {
					    // report each line separately
                        t = t.Replace("\r", "");
					    string[] sp = t.Split('\n');
					    for (int j = 0; j < sp.Length; j++)
					    {
                            _client.c_USC(sp[j], async);
					    }
                    }
                    else
                    {
					    // let the client know what we got
                        _client.c_USC(t, async);
                    }
					
					// update mult-line lines..
                    lines += t + "\r\n";

					// update the remainder
					_remainder = _remainder.Substring(i+1);  // rest of remainder, if any

					// a line has been read
					if (_status == 0)
					{
                        _status = 1;
					}

					return true;
				} 
			}

			// get more data
			int size = ReceiveData(del);
			if (size == 0)
			{
				return false;
			}

			// append the received data to the remainder
            _remainder += _client.c_KNA().GetString(_buffer, 0, size);
			// All decoded bytes now live in _remainder, so the buffer is treated as empty.
			_recChars = 0;

			// make sure the other side isn't going crazy on us
		} while (_remainder.Length <= _ControlResponseBufferSize);

        // protocol error so raise a exception
		throw new FtpException("FTP response is too long.", FtpExceptionStatus.InvalidResponse);
	}

	// blocking version of above, waits for FTP response
	public FtpResponse GetResponse(AsyncOperation async)
	{
		return GetResponse(1000000, async);
	}

    private FtpResponse GetResponse(int timeoutMicroseconds, AsyncOperation async)
	{
		// State resets only when idle. In states 1 and 2 a timed-out call resumes the partial
		// reply on the next call.
		if (_status == 0)
		{
			_lines = "";
			_break = 0;
			_wait = null;
            _response.ResetTimers();
		}

		int last;
		while (true)
		{
            if (this.ReadLine(ref _lines, timeoutMicroseconds, async) == false)
            {
                // Null means no complete line arrived in time; the partial state is kept.
                return null;
            }
            	
            if (_status == 1)
            {
                _break = _lines.IndexOf("\r\n", StringComparison.Ordinal);
                // A valid first line needs a three-digit code plus a separator, so the line break
                // must be at index 4 or later.
                if (_break >= 4)
                {
                    // check the first response of the server once
                    if (_greetingReceived == false)
                    {
                        _greetingReceived = true;
						if (_lines.StartsWith("SSH-", StringComparison.Ordinal))
						{
							throw new FtpException("You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. They are available at http://www.sftp-vendor.example/sftp/ and http://www.sftp-vendor.example/ssh/",  FtpExceptionStatus.InvalidResponse);
						}
                    }

                    _response.c_VOB(_lines, _break);

                    switch (_lines[3])
                    {
                        // response done
                        case ' ':
                            _status = 0;
                            return _response.Copy();

                        // multi-line response, keep waiting for the line that starts
                        // with the same 3 digit code followed by a space
                        case '-':
                            // The reply ends on a line starting with the same code and a space.
                            // The search includes the preceding CR LF, so the match is anchored to
                            // a line start.
                            _wait = _response.Code + " ";
                            _wait = "\r\n" + _wait;
							_status = 2;
                            break;

                        default:
                            throw new FtpException(string.Format("Invalid FTP response ({0}).", "A"), FtpExceptionStatus.InvalidResponse);
                    }
                }
                else
                {
                    throw new FtpException(string.Format("Invalid FTP response ({0}).", "B" + _break), FtpExceptionStatus.InvalidResponse);
                }
            }

            if (_status == 2)
            {
                // The search starts at the first line break so the opening line itself can never
                // match.
                last = _lines.IndexOf(_wait, _break, StringComparison.Ordinal);
                if (last >= 0)
                {
                    break;
                }
            }
		}

		_status = 0;
		// last + 2 skips the CR LF and points at the final line's code.
		_response.c_E4C(_lines, last + 2);
        return _response.Copy();
	}

	// IAC IP IAC DM followed by the ABOR command
	private static readonly byte[] _abortSequence = new byte[] { 255, 244, 255, 242, 65, 66, 79, 82, 13, 10 };
	// NOOP command
	private static readonly byte[] _noop = new byte[] { 78, 79, 79, 80, 13, 10 };
}
